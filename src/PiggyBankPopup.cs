/*
 * Shows the piggy bank popup, which opens only while the manager reports the bank available. It
 * animates coins earned since the last view and offers a play button, or a buy button for the
 * matching store bundle once the bank is full. ShowPopup sets the counter from the manager and
 * plays the open tween, and its completion picks one of three animations whose events drive the
 * coin counter and the final refresh. Buying runs the store purchase, then the server purchase,
 * then a coin effect, and ends by resetting the manager and closing. isTween and showingBeFull
 * block button input while a tween, animation or purchase sequence runs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;



public class PiggyBankPopup : PopupSingleton<PiggyBankPopup>
{
    /// <summary>
    /// Callers set this when the player opened the popup; analytics get its negation, and closing
    /// resets it to false.
    /// </summary>
    public static bool byUser = false;
    
    public GameObject   Switch;
    public GameObject   Main;
    public PopupTween   tween;
    public GameObject   goFullTalkBubble;
    public Text         txtCollectedCoins;
    public Text         txtDesc;
    public Text         txtPrice;
    public GameObject   goBtnBuy;
    public GameObject   goBtnPlay;
    public Animator     animPiggy;
    public AnimEventHandler animEvent;
    [SerializeField]
    private Transform   coinPivot;
    [SerializeField]
    private GameObject  goTutorial;
    /// <summary>
    /// Blocks overlapping open and close tweens, and stays true during the post-purchase wait so
    /// the popup can't be closed early.
    /// </summary>
    private bool        isTween = false;
    private PiggyBankManager    piggyBank;
    private Coroutine           coroutineTimer;
    /// <summary>
    /// Seconds since the open tween finished, sent with the close and button analytics.
    /// </summary>
    private float               elapsedTime;

    /// <summary>
    /// The count shown on screen, which lags behind the manager's SavedCoin while an earn animation
    /// plays.
    /// </summary>
    private int                 displayedCoin;
    /// <summary>
    /// True from the BeFull trigger until that animation's finishing event, and blocks the close
    /// and play buttons.
    /// </summary>
    private bool                showingBeFull = false;
    private int                 pid           = 0;
    private PackageList_Json    packageInfo   = null;

    private readonly String     ANIM_KEY_IsFull = "IsFull";
    private readonly String     ANIM_KEY_Earn = "Earn";
    private readonly String     ANIM_KEY_BeFull = "BeFull";
    private readonly String     ANIM_KEY_Refuse = "Refuse";
    #region public API
    protected PiggyBankPopup() 
    { 
    }

    /// <summary>
    /// Returns at once if a tween is running, the manager is missing, or the bank isn't in
    /// progress. The animator's full flag is set from the counter before the tween, so the piggy
    /// starts in the right pose.
    /// </summary>
    public void ShowPopup()
    {
        if(isTween)
        {
            return;
        }

        showingBeFull = false;
        if(Singleton<MetaContentsManager>.Instance == null || Singleton<MetaContentsManager>.Instance.piggyBank == null)
        {
            return;
        }

        piggyBank = Singleton<MetaContentsManager>.Instance.piggyBank;
        if(piggyBank.IsAvailable() == false)
        {
            return;
        }
        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 97;
        GameUtils.ShowPopupBlocker(true);
        Switch.SetActive(true);

        animPiggy.SetBool(ANIM_KEY_IsFull, IsDisplayFull());
        tween.ShowPopup(OnCompleteTweenShowPopup);
    }

    /// <summary>
    /// Counts frame time from zero until the close tween's completion stops it.
    /// </summary>
    IEnumerator Timer()
    {
        elapsedTime     = 0f;
        while(true)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Chooses the animation from the counter, which InitPopup set to PrevCoin when a local earn is
    /// pending. Already full plays Refuse, reaching the max with this earn plays BeFull, and
    /// anything else plays Earn; for example, counter 95, earn 10 and max 100 gives 105 &gt;= 100,
    /// so BeFull. With no pending earn, only the analytics event is sent.
    /// </summary>
    private void OnCompleteTweenShowPopup()
    {
        coroutineTimer = StartCoroutine(Timer());

        if(piggyBank.coinEarnedLocal)
        {
            if(IsDisplayFull())
            {
                Singleton<FacebookManager>.Instance.SendAppEventPiggyOpen(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), true);

                ShowRefuseCoin();
            }
            else if((displayedCoin + piggyBank.PiggInfo.earnCoin) >= piggyBank.MaximumCoin)
            {
                Singleton<FacebookManager>.Instance.SendAppEventPiggyOpen(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), true);
                ShowBeFull();
            }
            else
            {
                ShowEarn();
                Singleton<FacebookManager>.Instance.SendAppEventPiggyOpen(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), false);
            }
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventPiggyOpen(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), this.IsDisplayFull());
        }
        isTween = false;
    }

    /// <summary>
    /// In OnAnimEvtInt, animation event 0 starts the counter and event 1 finishes.
    /// </summary>
    private void ShowEarn()
    {
        animPiggy.SetTrigger(ANIM_KEY_Earn);
        animEvent.OnAnimEvtInt  = OnAnimEvtInt;
    }

    /// <summary>
    /// Uses its own handler so the animator's full flag is set before the refresh on event 1.
    /// </summary>
    private void ShowBeFull()
    {
        showingBeFull           = true;
        animPiggy.SetTrigger(ANIM_KEY_BeFull);
        animEvent.OnAnimEvtInt  = (int value) =>
        {
            if(value == 0)
            {
                ShowCoinIncrease();
            }
            else if(value == 1)
            {
                animPiggy.SetBool(ANIM_KEY_IsFull, true);
                OnAnimFinished();
                showingBeFull = false;
            }
        };
        
    }

    /// <summary>
    /// The counter still runs on event 0, but it stops at once because SavedCoin is already at the
    /// max.
    /// </summary>
    private void ShowRefuseCoin()
    {
        animPiggy.SetTrigger(ANIM_KEY_Refuse);
        animEvent.OnAnimEvtInt  = OnAnimEvtInt;
        piggyBank.SetCoinRefused();
    }
    #region 애니메이션
    private void OnAnimEvtInt(int evtID)
    {
        if(evtID == 0)
        {
            ShowCoinIncrease();
        }
        else if(evtID == 1)
        {
            OnAnimFinished();
        }
    }

    private void ShowCoinIncrease()
    {
        StartCoroutine(coinIncrease());
    }

    /// <summary>
    /// Spreads one earnCoin step over about 0.2 seconds; for example, earn 10 gives 0.02 s per
    /// coin. The count stops early and snaps to SavedCoin if it would pass it, which happens when
    /// EarnCoins clamped the total at the max.
    /// </summary>
    private IEnumerator coinIncrease()
    {
        float waitSec       = 0.2f / piggyBank.PiggInfo.earnCoin;
        WaitForSeconds wait = new WaitForSeconds(waitSec);
        for(int i = 0; i < piggyBank.PiggInfo.earnCoin; ++i)
        {
            yield return wait;

            ++displayedCoin;
            if(displayedCoin > piggyBank.SavedCoin)
            {
                displayedCoin = piggyBank.SavedCoin;
                break;
            }
            txtCollectedCoins.text = string.Format("{0}/{1}", displayedCoin, piggyBank.MaximumCoin);
        }
    }

    /// <summary>
    /// Clears the manager's pending-earn flag so the next open starts from SavedCoin.
    /// </summary>
    private void OnAnimFinished()
    {
        piggyBank.coinEarnedLocal = false;
        UpdateDisplayCoin();
    }

    /// <summary>
    /// Snaps the counter to the manager's value, then fires the manager's update callback directly
    /// before refreshing the buttons and text.
    /// </summary>
    private void UpdateDisplayCoin()
    {
        displayedCoin = piggyBank.SavedCoin;
        piggyBank.NotifierInfoUpdated();
        UpdateUI();
    }
    #endregion 애니메이션
    /// <summary>
    /// Uses the on-screen counter rather than the saved count, so the layout stays not-full until
    /// the animation catches up.
    /// </summary>
    private bool IsDisplayFull()
    {
        return displayedCoin >= piggyBank.MaximumCoin;
    }

    private void UpdateUI()
    {
        goFullTalkBubble.SetActive(IsDisplayFull());
        goBtnBuy.SetActive(IsDisplayFull());
        goBtnPlay.SetActive(!IsDisplayFull());

        if(IsDisplayFull())
        {
            txtDesc.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_PiggyBank2");
        }
        else
        {
            txtDesc.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_PiggyBank");
        }
                        
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);
        Singleton<LocaleManager>.Instance.UpdateLineSpacing(txtDesc);
        txtCollectedCoins.text = String.Format("{0}/{1}", displayedCoin, piggyBank.MaximumCoin);
    }

    /// <summary>
    /// Bank ids start at 1 while BUNDLE_ID starts at 0, hence the minus one: id 3 gives
    /// tp_piggy_999, and its name is the product id used to look up the price.
    /// </summary>
    private void InitPopup()
    {
        if(piggyBank.coinEarnedLocal)
        {
            displayedCoin           = piggyBank.PrevCoin;
        }
        else
        {
            displayedCoin           = piggyBank.SavedCoin;
        }

        PiggyBankManager.BUNDLE_ID bundleId = (PiggyBankManager.BUNDLE_ID)(piggyBank.PiggInfo.id - 1);
        txtPrice.text           = Singleton<InAppManager>.Instance.GetProductMoneyString(bundleId.ToString());

        UpdateUI();
    }

    /// <summary>
    /// Ignored during BeFull or a tween; otherwise it sends the close event with the time the popup
    /// was open.
    /// </summary>
    public void OnClickCloseButton()
    {
        if(showingBeFull)
        {
            return;
        }
        if(isTween)
        {
            return;
        }
        Singleton<FacebookManager>.Instance.SendAppEventPiggyClose(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), this.IsDisplayFull(), elapsedTime);
        ClosePopup();
    }

    /// <summary>
    /// Picks the level to start, normally the current game level. At max level it uses the champ
    /// league level if the player joined, the league is on and not all its levels are cleared, and
    /// otherwise the level below the current one. A force-start popup is then queued and this popup
    /// closes.
    /// </summary>
    public void OnClickPlayButton()
    {
        if(isTween)
        {
            return;
        }

        if(showingBeFull)
        {
            return;
        }
        Singleton<FacebookManager>.Instance.SendAppEventPiggyButton(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), this.IsDisplayFull(), elapsedTime);

        int gameLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        GameGlobalData.isChampLeagueLevel = false;
        if(GameUtils.IsUserReachedMaxLevel() == true)
        {
            ChampLeague.ChampManager cm = Singleton<MetaContentsManager>.Instance.champLeagueManager;
            if(cm.IsPlayerJoinedLeague() == true )
            {
                if(cm.IsLeagueOn() == true && cm.IsUserClearAllChampLevel() == false)
                {
                    GameGlobalData.isChampLeagueLevel = true;
                    gameLevel = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
                }
                else
                {
                    gameLevel = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
                }
            }
            else
            {
                gameLevel = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
            }
        }
        GameGlobalData.NowPlayLevel = gameLevel;
        POPUP_DEFINE.Add((int)Popup.POPUP_FORCE_START_LEVEL);
        ClosePopup();
    }

    /// <summary>
    /// If a local earn was never animated, the counter is synced and the flag cleared here, so the
    /// next open starts from the saved count.
    /// </summary>
    public void ClosePopup()
    {
        if(isTween)
        {
            return;
        }
        isTween = true;
        if(piggyBank.coinEarnedLocal)
        {
            piggyBank.coinEarnedLocal = false;
            UpdateDisplayCoin();
        }
        GetComponent<PopupTween>().ClosePopup( OnCompleteTweenClosePopup );
    }

    /// <summary>
    /// Hides the popup root and resets shared popup state; the blocker is hidden only when no other
    /// popups are queued.
    /// </summary>
    private void OnCompleteTweenClosePopup()
    {
        if(coroutineTimer != null)
        {
            StopCoroutine(coroutineTimer);
        }
        isTween = false;
        Switch.SetActive(false);
        PiggyBankPopup.byUser = false;
        POPUP_DEFINE.POPUP_STATE = 0;
        if (POPUP_DEFINE.IsEmpty() == true)
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }

    /// <summary>
    /// Maps the bank id to a bundle and then to a package id; for example, id 2 gives tp_piggy_399
    /// and pid 39. If either lookup fails, it logs an error and stops. Otherwise it records
    /// purchase info for analytics, with the price given in hundredths so 399 becomes "3.99", then
    /// starts the store purchase using the bundle name.
    /// </summary>
    public void OnClickBuyButton()
    {
        PiggyBankManager.BUNDLE_ID bundleID = (PiggyBankManager.BUNDLE_ID)(piggyBank.PiggInfo.id - 1);
        pid = BundleIdToPid(bundleID);
        if (pid == -1)
        {
            Debug.LogErrorFormat("[Error] 번들 ID {0}에 해당하는 Pid를 찾을 수 없습니다. ", bundleID.ToString());
            return;
        }

        packageInfo = Singleton<NetworkManager>.Instance.packageList.Find((PackageList_Json info) => { return info.pid == pid; });
        if (packageInfo == null)
        {
            Debug.LogErrorFormat("[Error] PID {0}에 해당하는 패키지 정보를 찾을 수 없습니다. ", pid);
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventPiggyButton(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), this.IsDisplayFull(), elapsedTime);
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        GameGlobalData.productID = bundleID.ToString();

        GameGlobalData.coinPurchaseInfo = null;
        string price = ((float)packageInfo.price * 0.01).ToString("#.##");
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(packageInfo.coin, price, pid, GameConstant.PURCHASE_COIN_USER_CLICK, false);

        GameGlobalData.productType = GameGlobalData.eProductType.PIGGY_BANK;
        GameGlobalData.productTypeSpecific = packageInfo.name;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.UI_CLICK);
        Singleton<InAppManager>.Instance.PurchaseItem(bundleID.ToString(),  OnCoinIAPSuccessed, OnCoinIAPFailed);
    }

    /// <summary>
    /// Store success only moves on to the server purchase, which reports back through
    /// OnBuyPiggyBankSuccess or OnBuyPiggyBankFail. pid is the value set when the buy button was
    /// pressed.
    /// </summary>
    private void OnCoinIAPSuccessed(PurchaseEventArgs e)
    {
        if(GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }
        Singleton<NetworkManager>.Instance.SendBuyPacakge(e, GameGlobalData.productID, pid, OnBuyPiggyBankSuccess, OnBuyPiggyBankFail);
    }

    private void OnCoinIAPFailed(Product item, PurchaseFailureReason r)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
        if(GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            GameGlobalData.coinPurchaseInfo = null;
        }
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }

    /// <summary>
    /// The number of coin sprites scales with the package coins: 10 or fewer gives 1, under 500
    /// gives a tenth (300 gives 30), and otherwise a fifteenth (600 gives 40). The effect plays
    /// only in the lobby scene, and isTween stays true until WaitAndClosePopup ends.
    /// </summary>
    private void OnBuyPiggyBankSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<Lobby>.Instance.SetTopUIDepth(6);
        GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
        Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase();
        GameGlobalData.coinPurchaseInfo = null;

        if (packageInfo != null)
        {
            isTween = true;
            int coinEffectCount = 1;
            if(packageInfo.coin <= 10)
            {
                coinEffectCount = 1;
            }
            else if(packageInfo.coin < 500)
            {
                coinEffectCount = packageInfo.coin / 10;
            }
            else
            {
                coinEffectCount = packageInfo.coin / 15;
            }
            float totalTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(coinEffectCount);
            if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, coinEffectCount,
                Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby, coinPivot.position, Singleton<Lobby>.Instance.CoinPos.position, totalTime,
                Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
            }
            Singleton<FacebookManager>.Instance.SendAppEventPiggyPurchased(piggyBank.PiggInfo.id, (!PiggyBankPopup.byUser), packageInfo.coin, ((float)packageInfo.price * 0.01).ToString("#.##"));
            StartCoroutine(WaitAndClosePopup());
        }
        else
        {
            Singleton<Lobby>.Instance.UpdateCoinUI();
            ResetPiggy();
        }
    }

    /// <summary>
    /// Waits 2 seconds for the coin effect, then clears isTween so ClosePopup can run.
    /// </summary>
    private IEnumerator WaitAndClosePopup()
    {
        Singleton<Lobby>.Instance.UpdateCoinUI();
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        yield return new WaitForSeconds(2f);
        isTween = false;
        ResetPiggy();
    }

    /// <summary>
    /// Reset puts the manager back in NOT_INIT, so it asks the server for the next bank.
    /// </summary>
    private void ResetPiggy()
    {
        piggyBank.Reset();
        ClosePopup();
    }

    /// <summary>
    /// Reached when the store purchase went through but the server step failed, so the fail popup
    /// reports a game server error.
    /// </summary>
    private void OnBuyPiggyBankFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        if(GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            GameGlobalData.coinPurchaseInfo = null;
        }
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }

    /// <summary>
    /// Maps the three piggy bundles to fixed package ids and returns -1 for anything else, which
    /// OnClickBuyButton treats as an error.
    /// </summary>
    private int BundleIdToPid(PiggyBankManager.BUNDLE_ID bundleID)
    {
        if (bundleID == PiggyBankManager.BUNDLE_ID.tp_piggy_199)
            return 38;
        if (bundleID == PiggyBankManager.BUNDLE_ID.tp_piggy_399)
            return 39;
        if (bundleID == PiggyBankManager.BUNDLE_ID.tp_piggy_999)
            return 40;

        return -1;
    }

    public void OnClickTutorialButton()
    {
        goTutorial.SetActive(true);
    }

    public void OnClickCloseTutorial()
    {
        goTutorial.SetActive(false);
    }
    #endregion public API
}
