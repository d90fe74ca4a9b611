/*
 * Runs the life shop, where the player can buy a life with coins, watch a rewarded video for one,
 * or ask friends for lives. ShowPopup sets the popup state, raises the lobby blocker and calls
 * InitPopup. InitPopup picks one of three frames: frame 0 has the coin buy button, and frames 1
 * and 2 offer an ad life to players who have never paid, have no lives and have a reward video
 * ready. While the popup is active, Update refreshes the counters every frame. Most exits call
 * Close and queue the next popups in POPUP_DEFINE, and TweenCompClose lowers the blocker only if
 * that queue is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class LifeShopPopup : PopupSingleton<LifeShopPopup> 
{
    /// <summary>
    /// Root of the popup; Update does its refreshing only while this is active.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    [HideInInspector]
	public bool isTween = false;
	public Text AskText;
	public Text messageCountText;
	public GameObject presentObj;
	/// <summary>
	/// Coin price taken from the lifeList entry with iid 1 in InitPopup; BuyLife compares the
	/// player's coins against it. If no such entry exists, it keeps its previous value, which
	/// starts at 0.
	/// </summary>
	int lifePrice;

	public Button fbButton;

    [Header("Frame Default")]
    public GameObject goButtonBuy;

    public Text lifeText;
    public Text lifeTimeText;
    public Text lifePriceText;
    public Text timeDescritionText;
    /// <summary>
    /// Shown in place of lifeText while free lives are active.
    /// </summary>
    public GameObject infiniteLifeObj;

    [Header("Frame 1")]
    public GameObject goShopFrame1;

    public Text lifePriceText1;
    public Text lifeCountFrame1;

    [Header("Frame 2")]
    public GameObject goShopFrame2;
    public Text lifeCountFrame2;

    [Header("EarnEffect")]
    public Transform EarnPos_0;
    public Transform EarnPos_1;
    public Transform EarnPos_1_AD;
    public Transform EarnPos_2_AD;
    /// <summary>
    /// Set by each click handler before buying or showing an ad, so the heart earn effect starts
    /// from the button that was pressed.
    /// </summary>
    Transform effectStartPos;

    /// <summary>
    /// Snapshot of NowPlayLevel taken in InitPopup and sent with every ad statistics call.
    /// </summary>
    int level = 0;

    [Header("STRING_ID")]
    [SerializeField] string strID_ASK = string.Empty;
    [SerializeField] string strID_FBLogin = string.Empty;
    [SerializeField] string strID_NextLife = string.Empty;

    /// <summary>
    /// Set when the player buys a life or starts an ad in a shop opened because of no lives; it
    /// stops TweenCompClose from queuing the cross promotion. InitPopup resets it on every open.
    /// </summary>
    bool nolifeAction = false;
    /// <summary>
    /// Blocks a second ad request until SHOW_AD_GAP seconds after one starts, through the
    /// TweenComple coroutine.
    /// </summary>
    bool isShowAd = false;

	protected LifeShopPopup () {
	}

	/// <summary>
	/// Runs every frame, but the whole body is skipped while the popup is hidden.
	/// </summary>
	void Update ()
	{
		if(Switch.activeSelf == true)
		{
			if(Singleton<NetworkManager>.Instance.messageList != null)
			{
				// Shows the size of the message list, forced to "0" while the player is not logged
				// in to Facebook.
				messageCountText.text = Singleton<NetworkManager>.Instance.messageList.Count.ToString();
				if(Singleton<FacebookManager>.Instance.isFBLogin == false)
				{
					messageCountText.text = "0";
				}
			}

            // With free lives active, the life count and buy button are hidden and the
            // infinite-life marker is shown. The activeSelf checks avoid calling SetActive again
            // when nothing changes.
            if (Singleton<LifeManager>.Instance.isFreeLife == GameConstant.IS_FREE_LIFE)
            {
				if(lifeText.gameObject.activeSelf == true) lifeText.gameObject.SetActive(false);
				if(infiniteLifeObj.activeSelf == false) infiniteLifeObj.SetActive(true);
				if(goButtonBuy.activeSelf == true) goButtonBuy.SetActive(false);
            }
            else
            {
				if(lifeText.gameObject.activeSelf == false) lifeText.gameObject.SetActive(true);
				if(infiniteLifeObj.activeSelf == true) infiniteLifeObj.SetActive(false);

				lifeText.text = Singleton<LifeManager>.Instance.life.ToString();
				// The buy button is only hidden here once a life arrives. It is shown again only
				// by InitShopFrame0, when the shop is reopened or a purchase succeeds.
				if(Singleton<LifeManager>.Instance.life > 0)
				{
					if(goButtonBuy.activeSelf == true) goButtonBuy.SetActive(false);
				}
            }
            
            lifeTimeText.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
        }
	}

    void InitPopup()
	{		
        nolifeAction = false;

        // The font is updated because lifeTimeText gets its text every frame from RefreshLifeTime.
        Singleton<LocaleManager>.Instance.UpdateFont(lifeTimeText);
        // The Facebook button works only for users whom CoppaGDPRChecker reports as over 13.
        fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;
        // Subscribed on every open and removed in Close, so each open and close pair leaves one
        // handler at most.
        RegisterAdEvent();

        level = GameGlobalData.NowPlayLevel;
        var regDay = Singleton<LocalDataManager>.Instance.GetRegSinceAgo();
        
        // Defaults used when adList is missing or has no entry with ad_type 2; if such an entry
        // exists, its registration-day and unlock-level values replace them.
        int REG_DAY = 28;
        int UNLOCK_LEVEL = 1;
        if(Singleton<NetworkManager>.Instance.adList != null)
        {
            var data = Singleton<NetworkManager>.Instance.adList.Find(Item => Item.ad_type == 2);
            if (data != null)
            {
                REG_DAY = data.reg_since_ago;
                UNLOCK_LEVEL = data.unlock_level;
            }
        }

        // The ad life is offered only when every condition holds: the user info is loaded, the
        // player has never paid, their game level is at least UNLOCK_LEVEL, no free lives are
        // active, ad lives remain, ads are not blocked, the player has no lives left, and a reward
        // video is ready. If any one fails, the coin frame is used.
        var isRvLife = (Singleton<NetworkManager>.Instance.userInfo != null &&
                     Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 &&
                     Singleton<NetworkManager>.Instance.userInfo.game_level >= UNLOCK_LEVEL &&
                     Singleton<LifeManager>.Instance.isFreeLife != GameConstant.IS_FREE_LIFE &&
                     GameDataManager.GameData.ad_life_available_cnt > 0 &&
                     !AdManager.Instance.IsAdBlocked() &&
                     Singleton<LifeManager>.Instance.life <= 0 &&
                     Singleton<AdManager>.Instance.IsRewardVideoReady());
        
        if (isRvLife)
        {
            // With frame 2 enabled, newer players get frame 1. For example, regDay 10 with REG_DAY
            // 28 gives frame 1, and regDay 30 gives frame 2.
            if (GameGlobalData.useLifeShopFrame2)
            {
                if (regDay < REG_DAY)
                {
                    InitShopFrame1();
                }
                else
                {
                    InitShopFrame2();
                }
            }
            else
            {
                InitShopFrame1();
            }
        }
        else
        {
            InitShopFrame0();
        }

        // In a dev build, the isShowLifeRV flag forces frame 2 once and is then cleared.
        if (Singleton<Version_TP>.Instance.isDevVersion && GameGlobalData.isShowLifeRV)
        {
            GameGlobalData.isShowLifeRV = false;
            InitShopFrame2();
        }

        // Both price labels are filled from the iid 1 entry; if several entries match, the last
        // one wins.
        for(int i = 0; i < Singleton<NetworkManager>.Instance.lifeList.Count; i++)
        {
            if(Singleton<NetworkManager>.Instance.lifeList[i].iid == 1)
            {
                lifePrice = Singleton<NetworkManager>.Instance.lifeList[i].price;
                lifePriceText.text = lifePrice.ToString();
                lifePriceText1.text = lifePrice.ToString();
            }
        }

        // Logged-out players see the login prompt and the present icon, and a login event is
        // logged for this screen.
        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
		{
			Singleton<LocaleManager>.Instance.SetString(AskText, strID_FBLogin);
			Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Life_Store", 0);
			presentObj.SetActive(true);
		}
		else
		{
			Singleton<LocaleManager>.Instance.SetString(AskText, strID_ASK);
			presentObj.SetActive(false);
		}
	}
    
    void RegisterAdEvent()
    {
        Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad += AdLoadFailed;
    }

    void UnregisterAdEvent()
    {
        Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad -= AdLoadFailed;
    }

    /// <summary>
    /// A failed reward video load closes the shop only when the failure is caused by ads being
    /// blocked; other failures leave the popup as it is.
    /// </summary>
    void AdLoadFailed()
    {
        if (AdManager.Instance.IsAdBlocked())
        {
            OnAdBlocked();
        }
    }

    /// <summary>
    /// Coin frame: the buy button appears only with zero or fewer lives, and the timer caption
    /// depends on whether free lives are active.
    /// </summary>
    void InitShopFrame0()
    {
		if(Singleton<LifeManager>.Instance.life <= 0)
		{
			goButtonBuy.SetActive(true);
		}
		else
		{
			goButtonBuy.SetActive(false);
		}

        if (Singleton<LifeManager>.Instance.isFreeLife == GameConstant.IS_FREE_LIFE)
        {
            Singleton<LocaleManager>.Instance.SetString(timeDescritionText, "Popup_Description_Expire_Life_Shop");
        }
        else
        {
            Singleton<LocaleManager>.Instance.SetString(timeDescritionText, strID_NextLife);
        }

        goShopFrame1.SetActive(false);
        goShopFrame2.SetActive(false);
    }

    /// <summary>
    /// Ad frame 1 hides the coin button and frame 2, shows the current life count and records an ad
    /// impression.
    /// </summary>
    void InitShopFrame1()
    {
		goButtonBuy.SetActive(false);

        goShopFrame1.SetActive(true);
        goShopFrame2.SetActive(false);

        lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();

        Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.IMPRESSION, level);
    }

    /// <summary>
    /// Ad frame 2 mirrors frame 1 with the frames swapped, and records the same impression type.
    /// </summary>
    void InitShopFrame2()
    {
		goButtonBuy.SetActive(false);

        goShopFrame1.SetActive(false);
        goShopFrame2.SetActive(true);

        lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();

        Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.IMPRESSION, level);
    }

    /// <summary>
    /// The top UI depth is set to 0 here and restored to 1 in TweenCompClose. Switch is activated
    /// before InitPopup, so the frame objects it toggles are set while the popup is visible.
    /// </summary>
    public void ShowPopup()
	{
		if(isTween == true) return;

        Singleton<Lobby>.Instance.SetTopUIDepth(0);
        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_LIFE_SHOP;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        isTween = true;
		Switch.SetActive(true);
		InitPopup();

        GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Sends close tracking, may queue the push permission popup, and unsubscribes the ad event
	/// before tweening out. While a tween is running, the call does nothing at all.
	/// </summary>
	public void Close()
	{
        if (isTween == true) return;
        
        Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(GameConstant.CLOSE_ON_LIFE_STORE);

        AskLocalPushWhenNoLife();
        
        isTween = true;
        UnregisterAdEvent();
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    void AskLocalPushWhenNoLife()
    {
        // Queues the push prompt with the NO_MORE_LIFE type only if free lives are off, the heart
        // count is at or below zero, and IosPushManager allows asking.
        if (Singleton<LifeManager>.Instance.isFreeLife == GameConstant.IS_NO_FREE_LIFE &&
            Singleton<LifeManager>.Instance.GetCurrentHeartCount() <= 0 &&
            Singleton<IosPushManager>.Instance.CheckNoMoreHeartPushAsking())
        {
            PopupSingleton<AskPushPopup>.Instance.popupType = AskPushPopup.Type.NO_MORE_LIFE;
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_ASK_PUSH);
        }
    }

    /// <summary>
    /// If the shop was opened because the player ran out of lives and they neither bought a life
    /// nor started an ad, the cross promotion popup is queued. The flag is cleared in every case.
    /// The blocker stays up while any popup remains queued.
    /// </summary>
    public void TweenCompClose()
	{
        Debug.LogFormat("[X_PROMO] LifeShop Close  lifeshopBecauseNoLife:{0} nolifeAction:{1}", GameGlobalData.lifeshopBecauseNoLife, nolifeAction);
        if (GameGlobalData.lifeshopBecauseNoLife && nolifeAction == false)
        {
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_X_PROMOTION);
        }
        GameGlobalData.lifeshopBecauseNoLife = false;

        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_NONE;
        isTween = false;
		Switch.SetActive(false);
        Singleton<Lobby>.Instance.SetTopUIDepth(1);

        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
	}

    /// <summary>
    /// Coin purchase from the default frame; the earn effect starts at EarnPos_0.
    /// </summary>
    public void OnClickBuyLife_0()
    {
        effectStartPos = EarnPos_0;
        BuyLife();
    }

    /// <summary>
    /// Coin purchase from frame 1; the earn effect starts at EarnPos_1.
    /// </summary>
    public void OnClickBuyLife_1()
    {
        effectStartPos = EarnPos_1;
        BuyLife();
    }

    /// <summary>
    /// Ad button on frame 1.
    /// </summary>
    public void OnClickAdForLife_1()
    {
        effectStartPos = EarnPos_1_AD;
        ShowAD();
    }

    /// <summary>
    /// Ad button on frame 2.
    /// </summary>
    public void OnClickAdForLife_2()
    {
        effectStartPos = EarnPos_2_AD;
        ShowAD();
    }

    /// <summary>
    /// Does nothing during a tween or within the ad gap. If ads are blocked, it hands off to
    /// OnAdBlocked. If no video is ready and ads are not blocked, nothing happens.
    /// </summary>
    void ShowAD()
    {
        if (isTween) return;

        if (isShowAd) return;

        if (Singleton<AdManager>.Instance.IsAdBlocked())
        {
            OnAdBlocked();
        }
        else if (Singleton<AdManager>.Instance.IsRewardVideoReady())
        {
            Dictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("ca_scene", "Life Popup");
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", parameter, true, true);
            
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.START, level);
            
            isShowAd = true;

            if (GameGlobalData.lifeshopBecauseNoLife)
            {
                nolifeAction = true;
            }

            Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(GameConstant.STATUS_OF_AD_LIFE_FREE);
            GameGlobalData.LastShowAdType = GameConstant.ADType.R_LIFE_ADD_1;
            Singleton<AdManager>.Instance.ShowRewardVideo(RewardVideoResult);
            // Starting the coroutine by name runs TweenComple, which clears isShowAd after
            // SHOW_AD_GAP seconds.
            StartCoroutine("TweenComple");
        }
    }

    IEnumerator TweenComple()
    {
        yield return new WaitForSeconds(GameConstant.SHOW_AD_GAP);
        isShowAd = false;
    }

    /// <summary>
    /// On success, the life is added locally first and the labels are updated. Then popups are
    /// queued in this order: MY_LIFE when in a level, the start booster offer when its conditions
    /// hold, and AD_REWARD. Next come the earn effect and Close, and finally the server report,
    /// which requeues the shop on failure.
    /// </summary>
    void RewardVideoResult(bool result)
    {
        if (result)
        {
            Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(GameConstant.STATUS_OF_AD_LIFE_SUCCESS);

            Dictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("ca_scene", "Life Popup");
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", parameter, true, true);

            PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.HEART;

            Singleton<LifeManager>.Instance.AddLife1();
			lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();
            lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();

            if (GameGlobalData.NowPlayLevel != 0)
            {
                POPUP_DEFINE.Add(GameConstant.POPUP_STATE_MY_LIFE);
            }

            // Booster example: with NowPlayLevel 20, start_item_use_level 15, recommed_retry_count
            // 3, start_item_use_buy_count 2 and exactly 1 life, the start booster popup is queued.
            if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
            {
                if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count)
                {
                    if (Singleton<LifeManager>.Instance.life == 1)
                    {
                        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_USE_ITEM_START_BOOSTER);
                    }
                }
            }

            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_AD_REWARD);
            Debug.Log("cdlec" + isTween);
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.HeartPos,
                                            Goods.Type.HEART,
                                            GameConstant.COUNTER_EARN_EFFECT_ONE,
                                            Singleton<LocalDataManager>.Instance.@var.EarnHeartScaleLobby,
                                            effectStartPos.position,
                                            Singleton<Lobby>.Instance.HeartPos.position,
                                            Singleton<LocalDataManager>.Instance.@var.EarnHeartShop.time,
                                            Singleton<LocalDataManager>.Instance.@var.EarnAroundTime,
                                            Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime
                                            );

            Close();
            Singleton<NetworkManager>.Instance.WatchingAdForLife(null, OnReportToServerFail);
        }
        else
        {
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.FAILED, level);

            if (AdManager.Instance.NeedToShowAdRemovePopup())
            {
                POPUP_DEFINE.Add(GameConstant.POPUP_STATE_AD_REMOVE);
            }
        }
    }

    /// <summary>
    /// Queues the life shop and one more popup state, then closes; because the queue is no longer
    /// empty, TweenCompClose keeps the blocker up.
    /// </summary>
    void OnAdBlocked()
    {
        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);

        POPUP_DEFINE.Add(44);
        Close();
    }

    /// <summary>
    /// Queues the same follow-up popups as the success branch of RewardVideoResult, then closes.
    /// </summary>
    void OnReportToServerSuccess()
    {
        if (GameGlobalData.NowPlayLevel != 0)
        {
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_MY_LIFE);
        }

        if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
        {
            if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count)
            {
                if (Singleton<LifeManager>.Instance.life == 1)
                {
                    POPUP_DEFINE.Add(GameConstant.POPUP_STATE_USE_ITEM_START_BOOSTER);
                }
            }
        }

        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_AD_REWARD);
        Close();
    }

    /// <summary>
    /// Queues the life shop and the basic popup, then closes.
    /// </summary>
    void OnReportToServerFail()
    {
        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_BASIC_POPUP);
        Close();
    }

    /// <summary>
    /// Takes one of three paths. Too few coins, for example 50 coins against a price of 100, leads
    /// to the coin shop. No network leads to the basic popup. Otherwise the buy request is sent,
    /// and the result comes back through OnPurchaseSuccessed or OnPurchaseFailed.
    /// </summary>
    void BuyLife()
    {
        if(isTween == true) return;
		
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(GameConstant.LIFE_NOW_PLAY_LEVEL);

		if(Singleton<NetworkManager>.Instance.userInfo.coin < lifePrice)
		{
			// Close only starts the tween, so the popups added right after it are already queued
			// when TweenCompClose checks whether the queue is empty.
			Close();
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
            GameGlobalData.CoinShopLocation = GameConstant.COIN_SHOP_IN_LIFE_POPUP;
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_COIN_SHOP);
			// The starter pack check uses a different location depending on whether the MY_LIFE
			// popup is already queued.
			if(POPUP_DEFINE.IsContain(GameConstant.POPUP_STATE_MY_LIFE) == false)
			{
				Singleton<NetworkManager>.Instance.CheckStarterPack(GameConstant.STARTER_PACK_LOCATION_SHOP_MY_LIFE_INFO);
			}
			else
			{
				Singleton<NetworkManager>.Instance.CheckStarterPack(GameConstant.STARTER_PACK_LOCATION_SHOP_ADD_LIFE_INFO);
			}
		}
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_BASIC_POPUP);
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendLifeBuy();
        }
    }

    /// <summary>
    /// Plays the heart earn effect with the configured count, refreshes every life label and resets
    /// to the coin frame. The shop closes only if other popups are waiting; otherwise it stays
    /// open.
    /// </summary>
    public void OnPurchaseSuccessed()
    {
        Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.HeartPos,
                Goods.Type.HEART,
                Singleton<LocalDataManager>.Instance.@var.EarnHeartShop.count,
                Singleton<LocalDataManager>.Instance.@var.EarnHeartScaleLobby,
                effectStartPos.position,
                Singleton<Lobby>.Instance.HeartPos.position,
                Singleton<LocalDataManager>.Instance.@var.EarnHeartShop.time,
                Singleton<LocalDataManager>.Instance.@var.EarnAroundTime,
                Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime
                );

        lifeText.text = Singleton<LifeManager>.Instance.life.ToString();
        lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();
        lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();

        if (GameGlobalData.lifeshopBecauseNoLife)
        {
            nolifeAction = true;
        }

        Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(GameConstant.LIFE_AFTER_PLAY_LEVEL);
        InitShopFrame0();

        if (!POPUP_DEFINE.IsEmpty())
        {
            Close();
        }
    }

    /// <summary>
    /// Reacts only when the device is offline; any other failure leaves the shop open unchanged.
    /// </summary>
    public void OnPurchaseFailed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_BASIC_POPUP);
        }
    }

	/// <summary>
	/// Closes the shop and queues it together with the message list.
	/// </summary>
	public void MessageButton()
	{
		if(isTween == true) return;
		
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		Close();
        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
        POPUP_DEFINE.Add(GameConstant.POPUP_STATE_MESSAGE_LIST);
	}
	
	/// <summary>
	/// When offline, shows the basic popup. When online but logged out, logs a login event and
	/// starts the Facebook login while the shop stays open. When logged in, queues the invite
	/// popup.
	/// </summary>
	public void AskLifeButton()
	{
		if(isTween == true) return;
		
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Close();
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
            POPUP_DEFINE.Add(GameConstant.POPUP_STATE_BASIC_POPUP);
        }
        else
        {
			if(Singleton<FacebookManager>.Instance.isFBLogin == false)
			{
				Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Life_Store", 1);
				Singleton<FacebookManager>.Instance.CallFBLogin(null);
			}
			else
			{
				Close();
                POPUP_DEFINE.Add(GameConstant.POPUP_STATE_LIFE_SHOP);
                POPUP_DEFINE.Add(GameConstant.POPUP_STATE_INVITE_POPUP);
            }
        }
    }
}
