/*
 * Runs the lobby gacha popup. It opens and closes with a PopupTween and lays out the free, coin
 * and sale buttons from NetworkManager state. A button sends a request through
 * NetworkManager.SetGatchStatus, and the success callback builds a capsule page whose rewards
 * appear as each capsule is tapped. Control runs ShowPopup, InitPopup, a button handler,
 * SuccessFreeGacha or SuccessCoinGacha, InitRewardPage, ClickCapculeBall with an open coroutine,
 * then InitResultReward and SetButton. The isTween flag is a lock shared by all of these: the
 * open, close, gacha and navigation handlers return early while it is set, and only the tween
 * callbacks, FailGacha, CloseInfo and InitResultReward clear it. Effects come from and go back to
 * the "PoolManager_Stage" pool, and buff rewards are written into LifeManager while the reward
 * page is built.
 */
using SharedCommunication;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
/// <summary>
/// Public fields are scene objects that the methods switch on and off or fill with sprites and
/// text. Private fields hold the state of one gacha run, and InitRewardPage resets that state
/// before each reward page.
/// </summary>
public class GachaPopup : PopupSingleton<GachaPopup>
{
    /// <summary>
    /// Root of the whole popup: ShowPopup turns it on and TweenCompClose turns it off, and Update
    /// only runs the free-gacha countdown while it is active.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    public GameObject InfoObject;
    /// <summary>
    /// Reward page container: the success callbacks and InitFreePremiumGachaPage show it, and
    /// InitPopup hides it again.
    /// </summary>
    public GameObject RewradObject;
    /// <summary>
    /// Input lock: set during the open or close tween, a pending server request, an unfinished
    /// capsule reveal and the info panel.
    /// </summary>
    public bool isTween = false;

    /// <summary>
    /// InitPopup fills at most three of these with reward icons.
    /// </summary>
    public Image[] freeItemImage;
    /// <summary>
    /// InitPopup fills at most six of these with reward icons.
    /// </summary>
    public Image[] coinItemImage;
    public Text CoinText;
    public GameObject FreeButtonObject;
    public GameObject FreeTimeObject;
    public GameObject MainCoinButtonObject;
    public GameObject MainFreeButtonObject;
    public GameObject MainCoustumeButtonObject;
    public GameObject MainSaleButtonObject;
    public Text MainoriginCoinText;
    public Text MainSalecoinText;
    public Text MainsaleRateText;
    public Text FreeTimeText;
    /// <summary>
    /// Machine animation for the single-capsule page (InitRewardPage idx 0); ShowNormalBallIdle
    /// hides it after 3.5 seconds.
    /// </summary>
    public GameObject BlueRewardAniObject;
    /// <summary>
    /// Machine animation for the three-capsule page (InitRewardPage idx 1); ShowGoldBallIdle hides
    /// it after 3.6 seconds.
    /// </summary>
    public GameObject GoldRewardAniObject;

    [Header("가챠 결과 UI")]
    public GameObject RewardResultObject;
    /// <summary>
    /// ShowGoldCapsuleOpenAni sets these three result buttons' visibility after the last capsule
    /// opens; a free premium run hides them unless the costume tutorial forces the closet button
    /// on.
    /// </summary>
    public GameObject goBtnJotceCloset;
    public GameObject goBtnPlay;
    public GameObject goBtnPremium;
    /// <summary>
    /// Parent for the spawned effects of the single capsule; ShowNormalBallIdle reveals it.
    /// </summary>
    public GameObject OneRewardObject;
    /// <summary>
    /// Parent for the spawned effects of the three capsules; ShowGoldBallIdle reveals it.
    /// </summary>
    public GameObject ThreeRewardObject;
    

    //보석
    public Image NormalOpenAniBallUpImage;
    public Image NormalOpenAniBallDownImage;
    /// <summary>
    /// Index i of each Gold array matches capsule i and reward i of myGachaRewardList.
    /// </summary>
    public Image[] GoldOpenAniBallUpImage;
    public Image[] GoldOpenAniBallDownImage;
    public Image NormalIdleBallUpImage;
    public Image NormalIdleBallDownImage;
    public Image[] GoldIdleBallUpImage;
    public Image[] GoldIdleBallDownImage;
    public GameObject NormalIdleBallObject;
    /// <summary>
    /// ShowGoldCapsuleOpenAni hides one entry when its capsule is opened, so a tapped capsule can't
    /// be tapped again visually.
    /// </summary>
    public GameObject[] GoldIdleBallObject;

    //터치해서 캡슐 열기 텍스트 오브젝트
    public GameObject TouchTextObject;

    //상단 코스츔 버튼 이펙트
    public GameObject[] CostumeButtonFX;
    /// <summary>
    /// InitPopup does not reset this, so the costume button effects stay lit across later InitPopup
    /// calls after a card reached its required count; only ShowPopup clears it.
    /// </summary>
    private bool isShowCostumeButtonFX = false;

    //튜토리얼 인포
    private bool isTutorial = false;    
    /// <summary>
    /// Set when a card opened in this run is the first one to reach its required count; it turns on
    /// the costume tutorial and keeps the closet result button visible.
    /// </summary>
    public bool isTutorialCostume = false;
    public GameObject TutorialObject;
    //가챠 튜토리얼 여부
    public bool isGachaTutorial = false;
    public GameObject TutorialObject_1;
    public GameObject TutorialObject_2;
    public GameObject TutorialCostumeObject;
    //코스츔 None 튜토리얼을 위한 코스츔 버튼 오브젝트
    public GameObject ResultCostumeButtonObject;

    /// <summary>
    /// Price sent with a paid gacha and checked against the user's coins. InitPopup and SetButton
    /// overwrite it with the normal or sale price, so this starting value is only used until
    /// InitPopup first runs.
    /// </summary>
    private int coinPrice = 42;
    
    //타입
    private GachaType clickGachaType = GachaType.NONE;

    //무료 프리미엄 가차 여부
    private bool isFreePremiumGacha = false;

    //AF
    private int originCoin;
    /// <summary>
    /// Coins after a paid gacha; SuccessCoinGacha subtracts this from originCoin to get the amount
    /// spent, so originCoin must be stored before each request.
    /// </summary>
    private int afterCoint;
    /// <summary>
    /// Only OnClickCoinButton sets this, and SuccessCoinGacha clears it after sending the "2-3.
    /// Coin Gacha" event once.
    /// </summary>
    private bool isSendAppevent = false;

    /// <summary>
    /// Values index ImageManager.GachaBallDownImage and GachaBallUpImage; the sprite code compares
    /// against the raw value 2 for CARD_S.
    /// </summary>
    public enum BallImageType
    {
        ITEM = 0,
        CARD_B_A = 1,
        CARD_S = 2
    };

    /// <summary>
    /// One sprite index per reward that produced one, in reward order; InitRewardPage clears and
    /// refills it.
    /// </summary>
    private List<int> ballImageIdxList;

    private CostumeInfo costumeInfo;
    /// <summary>
    /// Set when the same costume card id appears twice in one reward list.
    /// </summary>
    private bool isDuplicate;
    /// <summary>
    /// reward_num of the second copy of a duplicated card. The first capsule that shows that card
    /// takes this value and zeroes it, so the later copy sees 0.
    /// </summary>
    private int nextCardCount = 0;
    /// <summary>
    /// Card id that was duplicated, matched against each opened reward id.
    /// </summary>
    private int dupleCardIndex = 0;
    /// <summary>
    /// Per-capsule tap guards; ClickCapculeBall index 0 and index 3 both use isClickCapsule1.
    /// </summary>
    private bool isClickCapsule1 = false;
    private bool isClickCapsule2 = false;
    private bool isClickCapsule3 = false;

    /// <summary>
    /// Number of capsules opened so far; the gold open coroutine shows the result only once it
    /// reaches 3.
    /// </summary>
    private int clickCapsuleCount = 0;

    /// <summary>
    /// Currently spawned effect of the single capsule, kept so it can be despawned before the next
    /// one is spawned.
    /// </summary>
    private Transform normalTr;
    /// <summary>
    /// Currently spawned effect for each of the three capsules, by capsule index.
    /// </summary>
    private Transform[] goldTr = new Transform[3];
    /// <summary>
    /// Anchored positions of the three gold capsules: index 0 at (0, 182) on top, indexes 1 and 2
    /// at (-145, -128) and (145, -128) below.
    /// </summary>
    private int[] goldIdlePosX = new int[] {0, -145, 145 };
    private int[] goldIdlePosY = new int[] { 182, -128, -128 };

    /// <summary>
    /// Background effects spawned behind cards that reached their required count; InitRewardPage
    /// reparents them to the pool and despawns them.
    /// </summary>
    private List<Transform> listBackgroundIdle = new List<Transform>();

    /// <summary>
    /// Protected so the popup is only reached through PopupSingleton&lt;GachaPopup&gt;.Instance.
    /// </summary>
    protected GachaPopup() { } // guarantee this will be always a singleton only - can't use the constructor!

    /// <summary>
    /// Opens the popup: it sends the "0. Popup Opened" event, resets per-open flags, rebuilds the
    /// buttons and starts the tween, with TweenComp running when the tween ends.
    /// </summary>
    public void ShowPopup()
    {
        // A second call during a tween is ignored, so the open animation can't restart halfway.
        if(isTween)
        {
            return;
        }

        //with fa
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            // The last flag is true when the free gacha is ready (no remaining time); every event
            // call in this class uses this split.
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1.0f, true);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1.0f,false);
        }

        GameUtils.ShowPopupBlocker(true);
        MainCoustumeButtonObject.SetActive(false);
        isShowCostumeButtonFX = false;
        isFreePremiumGacha = false;

        // InitPopup must run before the tween so the correct buttons are visible while the popup
        // animates in.
        InitPopup();
        isTween = true;
        // Marks the gacha popup as the current popup; TweenCompClose puts it back to NONE.
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP_TYPE.GACHA;
        Singleton<Lobby>.Instance.SetTopUIDepth(6);
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);

        isTutorial = false;
        isGachaTutorial = false;
        isTutorialCostume = false;
        
        TutorialCostumeObject.SetActive(false);

        // The Lobby's gacha tutorial request is taken once: it is cleared here and kept as local
        // flags for TweenComp and InitResultReward.
        if (Singleton<Lobby>.Instance.IsActiveGachaTutorial)
        {
            Singleton<Lobby>.Instance.SetActiveGachaTutorial(false);
            isTutorial = true;
            isGachaTutorial = true;
        }

        TutorialObject.SetActive(false);
        TutorialObject_1.SetActive(false);
        TutorialObject_2.SetActive(false);
        GameGlobalData.isShowCostumeTutorial = false;
    }

    //팝업 열린 후 작동
    public void TweenComp()
    {
        // Unlocks input after the open tween; in tutorial mode the info panel opens at once, and
        // that panel keeps isTween set until CloseInfo.
        isTween = false;

        if(isTutorial)
        {
            ShowInfoAnimation();
        }
    }

    /// <summary>
    /// Starts the close tween unless a tween is already running, and locks input until
    /// TweenCompClose.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    //팝업 닫힌 후 작동
    public void TweenCompClose()
    {
        // Hides the popup, resets the popup state and top UI depth, and removes the blocker only
        // when no other popup is queued in POPUP_DEFINE.
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP_TYPE.NONE;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        
        if (POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);
    }

    /// <summary>
    /// Requests a free gacha at price 0. The lock stays set through the whole reveal and is cleared
    /// by InitResultReward or FailGacha.
    /// </summary>
    public void OnClickFreeButton()
    {
            if (isTween)
            return;

            isTween = true;
            clickGachaType = GachaType.FREE_GACHA;

            Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.FREE_GACHA, 0, SuccessFreeGacha, FailGacha);

            // Lowers the top UI depth for the request, and it stays lowered during the reveal;
            // InitResultReward sets it again.
            Singleton<Lobby>.Instance.SetTopUIDepth(1);

            TutorialObject.SetActive(false);
            isTutorial = false;
        
    }

    //무료 가챠 획득시
    void SuccessFreeGacha()
    {
        //last free gacha time
        Singleton<LocalDataManager>.Instance.SetFreeGachaCount();
        //AF
        Singleton<FacebookManager>.Instance.SendAppEventGachaRewardFree(Singleton<NetworkManager>.Instance.myGachaRewardList);

        // InitPopup hides the reward page, so RewradObject is turned on again right after it, and
        // InitRewardPage(0) builds the single-capsule page.
        InitPopup();
        RewradObject.SetActive(true);
        InitRewardPage(0);

        //with fa
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-2. Free Gacha", 0f, true);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-2. Free Gacha", 0f, false);
        }
    }

    /// <summary>
    /// Error path of SetGatchStatus: it unlocks, hides loading, closes the popup and queues the
    /// gacha popup and the sidebar again in POPUP_DEFINE.
    /// </summary>
    void FailGacha()
    {
        isTween = false;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Close();

        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GACHA);
        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.SIDEBAR);
    }

    /// <summary>
    /// Paid gacha button. If InitPopup showed the free-after-count button, the request goes out at
    /// price 0 without a coin check. Otherwise it is charged coinPrice, or the popup closes and the
    /// shop is queued when coins are short.
    /// </summary>
    public void OnClickCoinButton()
    {
        if (isTween)
            return;

        Singleton<Lobby>.Instance.SetTopUIDepth(1);

        // The active main button records which case InitPopup chose, so it is read here and not
        // worked out again.
        bool isFreeBtn = MainFreeButtonObject.activeSelf;
        if (isFreeBtn)
        {
            isTween = true;
            originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
            clickGachaType = GachaType.PAY_GACHA;
            Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, 0, SuccessCoinGacha, FailGacha);
        }
        else
        {
            // Example: coins 40 and coinPrice 50 fall through to the shop branch, and no request
            // is sent.
            if(Singleton<NetworkManager>.Instance.userInfo.coin >= coinPrice)
            {
                originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
                isTween = true;
                clickGachaType = GachaType.PAY_GACHA;
                Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, coinPrice, SuccessCoinGacha, FailGacha);
            }
            else
            {
                Close();
                // Passes the shop an entry location before it opens from the queue.
                GameGlobalData.CoinShopLocation = 6;
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GACHA);
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.SHOP);
            }
        }
        // Set on every path, including the shop path, so the next SuccessCoinGacha sends the coin
        // gacha event.
        isSendAppevent = true;
    }

    /// <summary>
    /// Success callback for every paid request, including GachaMoreBuntton and the free-after-count
    /// case. It records the spend for events, ends the sale and opens the three-capsule page.
    /// </summary>
    void SuccessCoinGacha()
    {
        //last coin time
        Singleton<LocalDataManager>.Instance.SetGachaCount();

        afterCoint = Singleton<NetworkManager>.Instance.userInfo.coin;

        // A difference of 0 means the request was the free-after-count one (price 0), so it is
        // reported under a different popup label.
        if((originCoin - afterCoint) == 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaReward((originCoin - afterCoint), "Free Gacha  Reward Popup", Singleton<NetworkManager>.Instance.myGachaRewardList);

        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaReward((originCoin - afterCoint), "Gacha Popup", Singleton<NetworkManager>.Instance.myGachaRewardList);

        }
        
        if(isSendAppevent)
        {
            isSendAppevent = false;
            //with fa
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-3. Coin Gacha", 0f, true);
            }
            else
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-3. Coin Gacha", 0f, false);
            }
        }

        //코인 할인 초기화
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            // A sale is one-shot: after a paid gacha the local sale flag is cleared, so InitPopup
            // below shows the normal price.
            if(clickGachaType != GachaType.NONE)
            {
                //할인 상태 종료
                Singleton<NetworkManager>.Instance.salePayGacha = 0;
            }
        }

        // InitPopup must run before the reward page is shown, because it hides RewradObject.
        InitPopup();
        RewradObject.SetActive(true);
        InitRewardPage(1);
    }

    /// <summary>
    /// Closes from the main page, sending the close event first; the lock check keeps the event
    /// from firing during a tween.
    /// </summary>
    public void OnClickClosetButton()
    {
        if (isTween)
            return;

        //with fa
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-1. Close Button", 0f, true);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-1. Close Button", 0f, false);
        }

        Close();
    }

    /// <summary>
    /// Opens the info panel, which sets isTween until CloseInfo.
    /// </summary>
    public void OnClickInfoButton()
    {
        ShowInfoAnimation();

        //with fa
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-3. Tutorial Popup", 0f, true);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-3. Tutorial Popup", 0f, false);
        }
    }

    public void OnClickCostumeButton()
    {
    }

    /// <summary>
    /// Rebuilds the main page from NetworkManager and GameGlobalData: it hides the sub-pages, picks
    /// the coin, free-after-count or sale button, picks the free button or its timer, fills the
    /// reward icons and sets the prices.
    /// </summary>
    void InitPopup()
    {
        InfoObject.SetActive(false);
        RewradObject.SetActive(false);
        MainCoinButtonObject.SetActive(false);
        MainFreeButtonObject.SetActive(false);
        MainSaleButtonObject.SetActive(false);


        //보상 버튼 이펙트 초기화
        if (isShowCostumeButtonFX)
        {
            CostumeButtonFX[0].SetActive(true);
            CostumeButtonFX[1].SetActive(true);
        }
        else
        {
            CostumeButtonFX[0].SetActive(false);
            CostumeButtonFX[1].SetActive(false);
        }

        // Every coin_gacha_free_available paid gachas make the next one free. Example:
        // paidGachaCount 10 and coin_gacha_free_available 5 give 10 % 5 == 0, so the free button
        // shows; 7 gives 2, so the coin button shows. A count of 0 always shows the coin button.
        if (Singleton<NetworkManager>.Instance.paidGachaCount > 0)
        {
            if (Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
            {
                MainFreeButtonObject.SetActive(true);
            }
            else
            {
                MainCoinButtonObject.SetActive(true);
            }
        }
        else
        {
            MainCoinButtonObject.SetActive(true);
        }

        //무료가챠 버튼 변경
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            // Once the free gacha is ready, the animators on the three main buttons are turned
            // off; while the timer runs they are turned on.
            FreeButtonObject.SetActive(true);
            FreeTimeObject.SetActive(false);

            MainCoinButtonObject.GetComponent<Animator>().enabled = false;
            MainSaleButtonObject.GetComponent<Animator>().enabled = false;
            MainFreeButtonObject.GetComponent<Animator>().enabled = false;
        }
        else
        {
            FreeButtonObject.SetActive(false);
            FreeTimeObject.SetActive(true);

            MainCoinButtonObject.GetComponent<Animator>().enabled = true;
            MainSaleButtonObject.GetComponent<Animator>().enabled = true;
            MainFreeButtonObject.GetComponent<Animator>().enabled = true;
        }

        //보상 목록 아템 아이콘 세팅

        //coin index
        int freeIndex = 0;
        // Separate write positions for the two icon arrays, so free and coin rewards can be mixed
        // in any order in the result list.
        int coinIndex = 0;
        
        // Only entries with tag 1 are shown, grouped by machine_type 1 or 2; other entries are
        // skipped.
        for(int i=0; i<Singleton<NetworkManager>.Instance.gachaRewardItemList.result.Count; i++)
        {
            if(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].machine_type == 1 && Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].tag == 1)
            {
                // Extra matches are skipped so writes stay within the three free icons (indexes 0
                // to 2).
                if (freeIndex > 2)
                    continue;
                freeItemImage[freeIndex].sprite = Singleton<ImageManager>.Instance.GetIconImage(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].reward_1);
                freeIndex++;
            }
            else if(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].machine_type == 2 && Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].tag == 1)
            {
                // The same cap for the coin icons: at most six, indexes 0 to 5.
                if (coinIndex > 5)
                    continue;
                coinItemImage[coinIndex].sprite = Singleton<ImageManager>.Instance.GetIconImage(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].reward_1);
                coinIndex++;
            }
        }

        CoinText.text = GameGlobalData.coin_gacha_price.ToString();
        // The normal price is set first, and the sale block below overrides it when a sale is
        // active.
        coinPrice = GameGlobalData.coin_gacha_price;

        //할인여부
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            // A sale replaces both the coin and the free-after-count button, so while salePayGacha
            // is 1 the sale button is the only main button.
            MainCoinButtonObject.SetActive(false);
            MainFreeButtonObject.SetActive(false);
            MainSaleButtonObject.SetActive(true);

            // The localized rate string is used as a format pattern with from_free_to_coin_rate as
            // its argument.
            MainsaleRateText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Discount_Rate_New"), GameGlobalData.from_free_to_coin_rate);
            Singleton<LocaleManager>.Instance.UpdateFont(MainsaleRateText);
            MainSalecoinText.text = GameGlobalData.from_free_to_coin_price.ToString();
            coinPrice = GameGlobalData.from_free_to_coin_price;
            MainoriginCoinText.text = GameGlobalData.coin_gacha_price.ToString();
        }
    }
    
    /// <summary>
    /// Builds the capsule page for one run. idx 0 is the single blue capsule of a free gacha, and
    /// any other value is the three gold capsules of a paid or free premium gacha. It resets tap
    /// state, despawns leftover effects, turns each reward into a sprite index, applies buff
    /// rewards to LifeManager and starts the idle coroutine.
    /// </summary>
    void InitRewardPage(int idx)
    {
        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        RewardResultObject.SetActive(false);
        ThreeRewardObject.SetActive(false);
        OneRewardObject.SetActive(false);
        TouchTextObject.SetActive(false);
        ResultCostumeButtonObject.SetActive(false);

        // Capsule guards and the opened count must be reset here, or taps from the last run would
        // block or end this one.
        isClickCapsule1 = false;
        isClickCapsule2 = false;
        isClickCapsule3 = false;

        clickCapsuleCount = 0;

        isDuplicate = false;
        nextCardCount = 0;

        // Background effects are reparented to the pool's transform before despawn, because they
        // were parented under the reward objects.
        for (int i = 0; i < listBackgroundIdle.Count; i++)
        {
            listBackgroundIdle[i].SetParent(PoolManager.Pools["PoolManager_Stage"].transform);
            PoolManager.Pools["PoolManager_Stage"].Despawn(listBackgroundIdle[i]);
        }
        listBackgroundIdle.Clear();

        // The list is created on first use and only cleared after that.
        if (ballImageIdxList == null)
            ballImageIdxList = new List<int>();
        else
            ballImageIdxList.Clear();


        // Fills costumeInfo by reference; the card lookups below and in the open coroutines read
        // specCostume and myCostumeList from it.
        if (Singleton<NetworkManager>.Instance.TryToGetCostumeData(ref costumeInfo))
        {
        }

        //배당되는 카드 이미지 설정
        if (Singleton<NetworkManager>.Instance.myGachaRewardList != null && Singleton<NetworkManager>.Instance.myGachaRewardList.Count > 0)
        {
            // dupleCheck lives only for this loop, while dupleCardIndex and nextCardCount carry
            // the duplicate case to the open coroutines.
            int rewardID = 0;
            List<int> dupleCheck = new List<int>();
            dupleCardIndex = 0;
            nextCardCount = 0;

            for (int i=0; i< Singleton<NetworkManager>.Instance.myGachaRewardList.Count; i++)
            {
                // Reward ids of 30 and above go through the costume lookup; the fixed lower ids
                // below each feed a LifeManager timer, and any other id gets the plain ITEM
                // sprite.
                rewardID = Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_id;

                if (rewardID >= 30 )
                {
                    //중복이 발생하는 경우
                    if (dupleCheck.Contains(rewardID))
                    {
                        // Example: ids [35, 40, 35]. The third entry finds 35 already seen, so
                        // isDuplicate is true, dupleCardIndex is 35 and nextCardCount is the third
                        // entry's reward_num.
                        isDuplicate = true;
                        nextCardCount = Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                        dupleCardIndex = rewardID;
                    }
                    // Added on every pass, so three copies of one id keep the values of the last
                    // copy.
                    dupleCheck.Add(rewardID);

                    // When no spec matches, nothing is added, so the sprite list ends up shorter
                    // than the reward list.
                    CostuemSpec cost = costumeInfo.specCostume.Find(x => x.iid == rewardID);

                    if (cost != null)
                    {
                        // Grade "S" gets the CARD_S sprite, and every other grade shares CARD_B_A.
                        if (cost.card_grade == "S")
                        {
                            ballImageIdxList.Add((int)BallImageType.CARD_S);
                        }
                        else
                        {
                            ballImageIdxList.Add((int)BallImageType.CARD_B_A);
                        }
                    }
                }
                else if (rewardID == 10 || rewardID == 11 || rewardID == 12)
                {
                    // The pattern is the same for each buff: if the buff is already on, reward_num
                    // is added to its time; if not, the tick is reset, the buff turned on and the
                    // time added. Rewards are applied here, before any capsule is opened.
                    if (Singleton<LifeManager>.Instance.isFreeLife == 1)
                    {
                        Singleton<LifeManager>.Instance.freeFeedTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    else
                    {
                        Singleton<LifeManager>.Instance.InitLifeTick();
                        Singleton<LifeManager>.Instance.isFreeLife = 1;
                        Singleton<LifeManager>.Instance.freeFeedTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    // Within each buff group one id is shown with the CARD_S sprite and the others
                    // with ITEM.
                    if (rewardID == 12)
                    {
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    }
                    else
                    {
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                    }
                }
                else if (rewardID == 16 || rewardID == 18 || rewardID == 20)
                {
                    //turtle
                    if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
                    {
                        // Turtle buff time is extended in the same way as the free life time
                        // above.
                        Singleton<LifeManager>.Instance.TurtleBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    else
                    {
                        Singleton<LifeManager>.Instance.InitTurtleTick();
                        Singleton<LifeManager>.Instance.isTurtleBuff = 1;
                        Singleton<LifeManager>.Instance.TurtleBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    if (rewardID == 20)
                    {
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    }
                    else
                    {
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                    }
                }
                else if (rewardID == 17 || rewardID == 19 || rewardID == 21)
                {
                    //ufo
                    if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
                    {
                        // UFO buff time is extended in the same way.
                        Singleton<LifeManager>.Instance.UFOBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    else
                    {
                        Singleton<LifeManager>.Instance.InitUFOTick();
                        Singleton<LifeManager>.Instance.isUFOBuff = 1;
                        Singleton<LifeManager>.Instance.UFOBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    if (rewardID == 21)
                    {
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    }
                    else
                    {
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                    }
                }
                else if (rewardID == 9 || rewardID == 22)
                {
                    //boost
                    if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
                    {
                        // The one-move buff has no CARD_S id; both its ids show the ITEM sprite.
                        Singleton<LifeManager>.Instance.OneMoveBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    else
                    {
                        Singleton<LifeManager>.Instance.InitOneMoveTick();
                        Singleton<LifeManager>.Instance.isOneMoveBuff = 1;
                        
                        Singleton<LifeManager>.Instance.OneMoveBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else
                {
                    // Any other reward id is shown as ITEM and applies nothing to LifeManager
                    // here.
                    ballImageIdxList.Add((int)BallImageType.ITEM);
                }
            }
        }

        // Single-capsule page. Sprites are only set when exactly one sprite index was produced;
        // otherwise the capsule keeps its previous sprites.
        if (idx == 0)
        {
            //보상 배너 및 버튼 on off설정
            if (ballImageIdxList.Count == 1)
            {
                // The opening animation and the idle capsule use the same sprite pair, so the
                // capsule looks the same before and after the machine animation.
                NormalOpenAniBallDownImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[0]];
                NormalOpenAniBallUpImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[0]];
                NormalIdleBallDownImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[0]];
                NormalIdleBallUpImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[0]];

                // The first child of each half is an extra effect for S capsules; the childCount
                // check skips halves that have no child.
                if (ballImageIdxList[0] == 2) //S
                {
                    if (NormalIdleBallDownImage.transform.childCount > 0)
                    {
                        NormalIdleBallDownImage.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    if (NormalIdleBallUpImage.transform.childCount > 0)
                    {
                        NormalIdleBallUpImage.transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (NormalIdleBallDownImage.transform.childCount > 0)
                    {
                        NormalIdleBallDownImage.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    if (NormalIdleBallUpImage.transform.childCount > 0)
                    {
                        NormalIdleBallUpImage.transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
            }

            AudioManager.PlayEffect(SoundCommon.GACHA_MACHINE, false);
            BlueRewardAniObject.SetActive(true);

            NormalIdleBallObject.SetActive(true);

            // A single-capsule effect left from the last run is despawned before the new run can
            // spawn its own.
            if(normalTr != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(normalTr))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(normalTr);
                normalTr = null;
            }

            // Started by name with a fixed delay, so the tap target only appears after the machine
            // animation.
            StartCoroutine("ShowNormalBallIdle");
        }
        else
        {
            AudioManager.PlayEffect(SoundCommon.GACHA_MACHINE, false);
            //원석 뽑은 개수
            int itemCount = ballImageIdxList.Count;

            //카드 3장 뽑앗을때만 세팅
            if (itemCount == 3)
            {
                // Gold capsules are only set up when exactly three sprite indexes exist; with any
                // other count the gold animation still plays with the sprites it already had.
                for (int i = 0; i < itemCount; i++)
                {
                    GoldOpenAniBallDownImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[i]];
                    GoldOpenAniBallUpImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[i]];
                    GoldIdleBallDownImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[i]];
                    GoldIdleBallUpImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[i]];

                    // Same S child-effect toggle as on the single capsule, applied to each of the
                    // three capsules.
                    if (ballImageIdxList[i] == 2) //S
                    {
                        if (GoldIdleBallDownImage[i].transform.childCount > 0)
                        {
                            GoldIdleBallDownImage[i].transform.GetChild(0).gameObject.SetActive(true);
                        }
                        if (GoldIdleBallUpImage[i].transform.childCount > 0)
                        {
                            GoldIdleBallUpImage[i].transform.GetChild(0).gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (GoldIdleBallDownImage[i].transform.childCount > 0)
                        {
                            GoldIdleBallDownImage[i].transform.GetChild(0).gameObject.SetActive(false);
                        }
                        if (GoldIdleBallUpImage[i].transform.childCount > 0)
                        {
                            GoldIdleBallUpImage[i].transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }

                    // Each idle capsule is turned on again because the last run's open coroutine
                    // hid it.
                    GoldIdleBallObject[i].SetActive(true);

                    // The effect left from the last run in this slot is despawned and the slot
                    // cleared, so the open coroutine starts from empty.
                    if (goldTr[i] != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(goldTr[i]))
                    {
                        PoolManager.Pools["PoolManager_Stage"].Despawn(goldTr[i]);
                        goldTr[i] = null;
                    }
                }
            }
            
            GoldRewardAniObject.SetActive(true);

            StartCoroutine("ShowGoldBallIdle");
        }
    }

    /// <summary>
    /// Waits out the 3.5-second machine animation, then swaps it for the tappable single capsule
    /// and the touch hint.
    /// </summary>
    IEnumerator ShowNormalBallIdle()
    {
        yield return new WaitForSeconds(3.5f);

        TouchTextObject.SetActive(true);
        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        OneRewardObject.SetActive(true);
    }

    /// <summary>
    /// Same as ShowNormalBallIdle for the three capsules, with a 3.6-second wait.
    /// </summary>
    IEnumerator ShowGoldBallIdle()
    {
        yield return new WaitForSeconds(3.6f);

        TouchTextObject.SetActive(true);
        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        ThreeRewardObject.SetActive(true);
    }
    
    public void OnClickFreeGachaInfo()
    {
        PopupSingleton<GachaInfoPopup>.Instance.ShowPopup(GachaInfoPopup.TYPE.FREE);
    }

    public void OnClickCoinGachaInfo()
    {
        PopupSingleton<GachaInfoPopup>.Instance.ShowPopup(GachaInfoPopup.TYPE.COIN);
    }

    /// <summary>
    /// Leaves the reward page. A free premium run closes the whole popup. Otherwise it sends the
    /// popup-opened event and goes back to the main page. Blocked by isTween, so it only works once
    /// InitResultReward has unlocked.
    /// </summary>
    public void CloseRewardObject()
    {
        if (isTween)
            return;

        if(isFreePremiumGacha)
        {
            CloseFreePremiumGachaRewardObject();
            return;
        }

        //with fa
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1.0f, true);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1.0f, false);
        }

        //할인 종료됫으면 버튼 다시 세팅 해줘야함
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            // With a sale still on after a gacha, the sale is cleared and InitPopup rebuilds the
            // buttons, which also hides the reward page.
            if (clickGachaType != GachaType.NONE)
            {
                Singleton<NetworkManager>.Instance.salePayGacha = 0;
                InitPopup();
            }
            else
            {
                // No gacha was clicked this time, so the sale buttons stay and only the reward
                // page is hidden.
                RewradObject.SetActive(false);
            }
        }
        else
        {
            RewradObject.SetActive(false);
        }
    }
    

    /// <summary>
    /// Tap handler for the capsules: 0 to 2 are the gold capsules and 3 is the single capsule. Each
    /// one plays the open sound, marks its guard and raises clickCapsuleCount once before starting
    /// its open coroutine.
    /// </summary>
    public void ClickCapculeBall(int idx)
    {
        // The gold coroutine receives idx directly as the reward index and slot index.
        if(idx == 0) //normal
        {
            if (isClickCapsule1)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN, false);

            isClickCapsule1 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if(idx == 1)
        {
            if (isClickCapsule2)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN, false);

            isClickCapsule2 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if(idx == 2)
        {
            if (isClickCapsule3)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN, false);

            isClickCapsule3 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if(idx == 3) //normal
        {
            // The single capsule uses the same guard as gold capsule 0, since both pages are never
            // built in the same run.
            if (isClickCapsule1)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN, false);
            TouchTextObject.SetActive(false);

            isClickCapsule1 = true;
            clickCapsuleCount++;
            StartCoroutine("ShowNormalCapsuleOpenAni");
        }
    }

    /// <summary>
    /// Spawns a card effect with its card turned off, used as a backdrop behind a card that reached
    /// its required count. It is tracked in listBackgroundIdle so InitRewardPage can despawn it.
    /// </summary>
    void SpawnBackgroundIdleFX(Transform parent,Vector2 anchoredPos)
    {
        Transform tr = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallCardIdle");
        tr.SetParent(parent);
        tr.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
        tr.GetComponent<RectTransform>().localScale = Vector3.one;
        tr.GetComponent<GachaBallCard>().SetActiveCard(false);
        listBackgroundIdle.Add(tr);
    }

    /// <summary>
    /// Opens gold capsule id. A costume card shows an opening card for 1.317 seconds and is then
    /// replaced by its idle or max effect; any other reward shows an item ball. After the third
    /// capsule the result buttons appear.
    /// </summary>
    IEnumerator ShowGoldCapsuleOpenAni(int id)
    {
        // The idle capsule is hidden first so the open effect replaces it in the same spot.
        GoldIdleBallObject[id].SetActive(false);

        bool isOpen = false;

        // clickCapsuleCount was raised before this coroutine started, so the third tap in any
        // order is the one that shows the result.
        if (clickCapsuleCount >= 3)
        {
            TouchTextObject.SetActive(false);
            isOpen = true;
        }

        // The capsule index is used straight as the index into myGachaRewardList.
        int rewardId = Singleton<NetworkManager>.Instance.myGachaRewardList[id].reward_id;
        int rewardCount = Singleton<NetworkManager>.Instance.myGachaRewardList[id].reward_num;

        Transform guageFx = null;

        if (rewardId >= 30)
        {
            // The spec gives grade and required count, and the owned entry gives item_cnt; both
            // must exist for the card path.
            CostuemSpec spec = costumeInfo.specCostume.Find(x => x.iid == rewardId);
            MyCostuemInfo myInfo = costumeInfo.myCostumeList.Find(x => x.iid == rewardId);

            int tempNextCardCount = 0;

            // The first opened copy of a duplicated card takes the saved count and zeroes it, so
            // the second copy gets 0.
            if (rewardId == dupleCardIndex)
            {
                tempNextCardCount = nextCardCount;
                nextCardCount = 0;
            }

            // If either lookup fails, the else branch closes the popup and queues the sidebar
            // instead of showing a card.
            if (spec != null && myInfo != null)
            {
                // Opening card effect, reparented under ThreeRewardObject and placed at this
                // capsule's position.
                goldTr[id] = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpenCard");
                goldTr[id].SetParent(ThreeRewardObject.transform);
                goldTr[id].gameObject.SetActive(true);
                goldTr[id].GetComponent<RectTransform>().anchoredPosition = new Vector2(goldIdlePosX[id], goldIdlePosY[id]);
                goldTr[id].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // The true flag marks the opening stage; the same call at the idle stage passes
                // false.
                goldTr[id].GetComponent<GachaBallCard>().SetCard(rewardId, rewardCount, spec.card_grade, myInfo.item_cnt, spec.require_card, ballImageIdxList[id], true, tempNextCardCount);
                
                string effectName = string.Empty;
                bool isMax = false;
                // A duplicated card's extra count is taken away before the check. Example:
                // item_cnt 10, tempNextCardCount 1, require_card 10 gives 9 < 10, so the first
                // copy shows idle; the second copy, with 0, gives 10 >= 10 and shows max.
                if((myInfo.item_cnt - tempNextCardCount) >= spec.require_card)
                {
                    ResultCostumeButtonObject.SetActive(true);
                    MainCoustumeButtonObject.SetActive(true);

                    effectName = "FX_GachaBallCardMax";
                    isMax = true;

                    //first max
                    if(IsFirstCostumeMax())
                    {
                        // The first max only counts when IsFirstCostumeMax agrees, and
                        // SetFirstCostumeMax stores that it happened, so it fires once.
                        isTutorialCostume = true;
                        SetFirstCostumeMax();
                        Singleton<FacebookManager>.Instance.SendAppEventCostumeFirstMax(rewardId, costumeInfo);
                    }
                }
                else
                {
                    effectName = "FX_GachaBallCardIdle";
                }

                // Waits for the opening card animation before swapping in its follow-up effect.
                yield return new WaitForSeconds(1.317f);

                // The opening effect is despawned so the slot can hold the follow-up effect.
                if (goldTr[id] != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(goldTr[id]))
                {
                    PoolManager.Pools["PoolManager_Stage"].Despawn(goldTr[id]);
                    goldTr[id] = null;
                }
                
                // A max card gets a background effect first, so it is drawn behind the card
                // spawned next.
                if(isMax)
                {
                    SpawnBackgroundIdleFX(ThreeRewardObject.transform, new Vector2(goldIdlePosX[id], goldIdlePosY[id]));
                }

                goldTr[id] = PoolManager.Pools["PoolManager_Stage"].Spawn(effectName);
                goldTr[id].SetParent(ThreeRewardObject.transform);
                goldTr[id].GetComponent<RectTransform>().anchoredPosition = new Vector2(goldIdlePosX[id], goldIdlePosY[id]);
                goldTr[id].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Same card data as the opening stage, with the opening flag false.
                goldTr[id].GetComponent<GachaBallCard>().SetCard(rewardId, rewardCount, spec.card_grade, myInfo.item_cnt, spec.require_card, ballImageIdxList[id], false, tempNextCardCount);

                // A max card turns on the costume button effects and keeps them on through
                // InitPopup, then waits 1.5 seconds before the result step.
                if (isMax)
                {
                    isShowCostumeButtonFX = true;
                    CostumeButtonFX[0].SetActive(true);
                    CostumeButtonFX[1].SetActive(true);
                    yield return new WaitForSeconds(1.5f);
                }
                else
                {
                    // Non-max cards get a gauge effect. It is a local object that this coroutine
                    // despawns one second later.
                    guageFx = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallCardGage");
                    guageFx.SetParent(ThreeRewardObject.transform);
                    guageFx.GetComponent<RectTransform>().anchoredPosition = new Vector2(goldIdlePosX[id], goldIdlePosY[id]);
                    guageFx.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                // The card data could not be found, so the popup closes and the sidebar is queued.
                Close();
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.SIDEBAR);
            }
        }
        else
        {
            // Any non-card reward shows an item ball with its id, count and sprite index.
            goldTr[id] = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpen");
            goldTr[id].SetParent(ThreeRewardObject.transform);
            goldTr[id].GetComponent<RectTransform>().anchoredPosition = new Vector2(goldIdlePosX[id], goldIdlePosY[id]);
            goldTr[id].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            goldTr[id].GetComponent<GachaBallItem>().SetBallItem(rewardId, rewardCount, ballImageIdxList[id]);
        }

        // A short pause after the reveal before the result title appears.
        yield return new WaitForSeconds(0.5f);

        //title
        if (isOpen)
        {
            // The costume tutorial lowers the top UI depth and shows its overlay before the result
            // panel.
            if(isTutorialCostume)
            {
                Singleton<Lobby>.Instance.SetTopUIDepth(1);
                TutorialCostumeObject.SetActive(true);
            }

            // InitResultReward(1) below unlocks isTween and sets the result buttons for the paid
            // page.
            RewardResultObject.SetActive(true);

            // During the costume tutorial the closet button must stay visible, even in a free
            // premium run.
            if(isTutorialCostume)
            {
                goBtnJotceCloset.SetActive(true);
            }
            else
            {
                goBtnJotceCloset.SetActive(!isFreePremiumGacha);
            }
            goBtnPlay.SetActive(!isFreePremiumGacha);
            goBtnPremium.SetActive(!isFreePremiumGacha);

            InitResultReward(1);
        }

        // The gauge stays on screen for another 0.5 seconds and is then returned to the pool.
        yield return new WaitForSeconds(0.5f);

        if (guageFx != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(guageFx))
        {
            PoolManager.Pools["PoolManager_Stage"].Despawn(guageFx);
            guageFx = null;
        }
    }

    /// <summary>
    /// Single-capsule form of ShowGoldCapsuleOpenAni for reward 0. It has no duplicate handling
    /// because there is only one reward.
    /// </summary>
    IEnumerator ShowNormalCapsuleOpenAni()
    {
        NormalIdleBallObject.SetActive(false);

        bool isOpen = false;

        // ClickCapculeBall raises the count before this starts, so the count is at least 1 and the
        // result always shows after this capsule.
        if (clickCapsuleCount >= 1)
        {
            isOpen = true;
        }

        // The single page always reads the first reward.
        int rewardId = Singleton<NetworkManager>.Instance.myGachaRewardList[0].reward_id;
        int rewardCount = Singleton<NetworkManager>.Instance.myGachaRewardList[0].reward_num;

        Transform guageFx = null;

        if (rewardId >= 30)
        {
            CostuemSpec spec = costumeInfo.specCostume.Find(x => x.iid == rewardId);
            MyCostuemInfo myInfo = costumeInfo.myCostumeList.Find(x => x.iid == rewardId);

            if (spec != null && myInfo != null)
            {
                // Opening card effect at the center of OneRewardObject.
                normalTr = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpenCard");
                normalTr.SetParent(OneRewardObject.transform);
                normalTr.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                normalTr.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                normalTr.GetComponent<GachaBallCard>().SetCard(rewardId, rewardCount, spec.card_grade, myInfo.item_cnt, spec.require_card, ballImageIdxList[0], true, 0);

                // The same 1.317-second opening stage as the gold capsules.
                yield return new WaitForSeconds(1.317f);

                if (normalTr != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(normalTr))
                {
                    PoolManager.Pools["PoolManager_Stage"].Despawn(normalTr);
                    normalTr = null;
                }
                string effectName = string.Empty;
                bool isMax = false;
                // Here the max check uses item_cnt as it is, with no duplicate adjustment.
                if (myInfo.item_cnt >= spec.require_card)
                {
                    ResultCostumeButtonObject.SetActive(true);
                    MainCoustumeButtonObject.SetActive(true);
                    
                    effectName = "FX_GachaBallCardMax";
                    isMax = true;

                    //backgorund idle
                    SpawnBackgroundIdleFX(OneRewardObject.transform, new Vector2(0,0));
                }
                else
                {
                    effectName = "FX_GachaBallCardIdle";
                }

                // Idle or max card effect, chosen above, replaces the opening card.
                normalTr = PoolManager.Pools["PoolManager_Stage"].Spawn(effectName);
                normalTr.SetParent(OneRewardObject.transform);
                normalTr.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                normalTr.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                normalTr.GetComponent<GachaBallCard>().SetCard(rewardId, rewardCount, spec.card_grade, myInfo.item_cnt, spec.require_card, ballImageIdxList[0], false, 0);

                // Unlike the gold path, the first-max check runs after the card effect is spawned;
                // it ends in the same tutorial flag and stored marker.
                if(isMax)
                {
                    isShowCostumeButtonFX = true;
                    CostumeButtonFX[0].SetActive(true);
                    CostumeButtonFX[1].SetActive(true);

                    // Fires once, the first time IsFirstCostumeMax reports true.
                    if (IsFirstCostumeMax())
                    {
                        isTutorialCostume = true;
                        SetFirstCostumeMax();
                        Singleton<FacebookManager>.Instance.SendAppEventCostumeFirstMax(rewardId, costumeInfo);

                    }

                    yield return new WaitForSeconds(1.5f);
                }
                else
                {
                    // A non-max card shows a gauge effect that is despawned at the end of this
                    // coroutine.
                    guageFx = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallCardGage");
                    guageFx.SetParent(OneRewardObject.transform);
                    guageFx.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    guageFx.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                }

            }
            else
            {
                // Card data missing: the popup closes and the sidebar is queued, as on the gold
                // path.
                Close();
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.SIDEBAR);
            }
        }
        else
        {
            // Non-card reward: an item ball at the center.
            normalTr = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpen");
            normalTr.SetParent(OneRewardObject.transform);
            normalTr.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            normalTr.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            normalTr.GetComponent<GachaBallItem>().SetBallItem(rewardId, rewardCount, ballImageIdxList[0]);
        }                                                                           
        // Pause before the result panel appears.
        yield return new WaitForSeconds(0.5f);                                      
                                                                                    
        //Title                                                                     
        if (isOpen)                                                                 
        {
            // InitResultReward(0) unlocks isTween and sets the buttons for the single page.
            RewardResultObject.SetActive(true);
            InitResultReward(0);

            if(isTutorialCostume)
            {
                Singleton<Lobby>.Instance.SetTopUIDepth(1);
                TutorialCostumeObject.SetActive(true);
            }
        }

        // The gauge stays briefly, then goes back to the pool.
        yield return new WaitForSeconds(0.5f);

        if(guageFx != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(guageFx))
        {
            PoolManager.Pools["PoolManager_Stage"].Despawn(guageFx);
            guageFx = null;
        }
    }

    //가차 코스츔 튜토리얼 두번째
    public void ClickTutorialButtonForLastTutorial()
    {
        // Second tutorial step: the first overlay is swapped for the second, and the global flag
        // tells other screens the costume tutorial is showing.
        TutorialObject_1.SetActive(false);
        TutorialObject_2.SetActive(true);
        GameGlobalData.isShowCostumeTutorial = true;
    }

    /// <summary>
    /// Final result setup, called once after the last capsule opens. It sets the top UI depth,
    /// shows tutorial elements, clears isTween and passes idx on to SetButton.
    /// </summary>
    void InitResultReward(int idx)
    {
        // In the first session that shows this popup, the play button is hidden on the result.
        if(GameGlobalData.isFirstSessionShowGachaPopup)
        {
            goBtnPlay.SetActive(false);
        }

        // Tutorial and free premium runs keep the top UI at depth 1 so their overlays stay on top;
        // otherwise it goes back to 6.
        if (isTutorialCostume || isFreePremiumGacha)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
        }
        else
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(6);
        }
        

        // The gacha tutorial forces both costume buttons on and starts the first costume tutorial
        // overlay.
        if (isGachaTutorial)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            ResultCostumeButtonObject.SetActive(true);
            MainCoustumeButtonObject.SetActive(true);

            TutorialObject_1.SetActive(true);
        }

        // This is where the lock taken by the gacha button is released, so the result page only
        // accepts taps from here on.
        isTween = false;

        // idx 0 is the single-capsule page and 1 is the three-capsule page.
        if (idx == 0)
        {
            SetButton(0);

        }
        else
        {
            SetButton(1);
        }
    }

    //ui instance
    public GameObject saleCoinObject;
    /// <summary>
    /// Result page price widgets, filled by SetButton.
    /// </summary>
    public Text originCoinText;
    public Text coinText;
    public Text saleRateText;
    public Text ExplaneCoinText;
    public GameObject FreeResultButtonObject;
    public GameObject NormalResultButtonObject;

    //set cost, button 
    void SetButton(int idx)
    {
        // Every widget is reset first, so only the branch below decides what shows.
        FreeResultButtonObject.SetActive(false);
        NormalResultButtonObject.SetActive(false);
        saleCoinObject.SetActive(false);
        ExplaneCoinText.gameObject.SetActive(false);

        // Single-page result (after a free gacha): a sale shows the discounted button; otherwise
        // the free-after-count or normal button shows.
        if (idx == 0)
        {
            // Free premium runs hide every "more" button through the !isFreePremiumGacha
            // arguments.
            if (Singleton<NetworkManager>.Instance.salePayGacha == 0)
            {
                //보석 가챠
                if (Singleton<NetworkManager>.Instance.paidGachaCount != 0 && Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
                {
                    // Here the paid count is checked for 0 inside the condition, and the
                    // free-after-count notice replaces the price.
                    FreeResultButtonObject.SetActive(!isFreePremiumGacha);
                    ExplaneCoinText.gameObject.SetActive(true);
                    Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                    ExplaneCoinText.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Now_Availiable");
                }
                else
                {
                    // Normal price: the button label and coinPrice are both set, so
                    // GachaMoreBuntton(0) charges what is shown.
                    NormalResultButtonObject.SetActive(!isFreePremiumGacha);
                    coinText.text = GameGlobalData.coin_gacha_price.ToString();
                    coinPrice = GameGlobalData.coin_gacha_price;
                }
            }
            else
            {
                //할인된 보석가챠
                NormalResultButtonObject.SetActive(!isFreePremiumGacha);
                // Sale layout: the sale rate, the discounted price (also stored in coinPrice) and
                // the struck original price.
                saleCoinObject.SetActive(!isFreePremiumGacha);

                // The rate is inserted into a fixed English pattern here, while InitPopup uses a
                // localized one.
                saleRateText.text = string.Format("{0}% off!", GameGlobalData.from_free_to_coin_rate);
                coinText.text = GameGlobalData.from_free_to_coin_price.ToString();
                coinPrice = GameGlobalData.from_free_to_coin_price;
                originCoinText.text = GameGlobalData.coin_gacha_price.ToString();
            }
        }
        else
        {
            // The three-capsule result always shows the explanation text, either the free notice
            // or a count of gachas left.
            ExplaneCoinText.gameObject.SetActive(true);

            if(Singleton<NetworkManager>.Instance.paidGachaCount > 0)
            {
                // Same rule as InitPopup: a positive paid count that is a multiple of
                // coin_gacha_free_available makes the next one free.
                if(Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
                {
                    FreeResultButtonObject.SetActive(!isFreePremiumGacha);
                    Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                    ExplaneCoinText.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Now_Availiable");
                }
                else
                {
                    NormalResultButtonObject.SetActive(!isFreePremiumGacha);
                    coinText.text = GameGlobalData.coin_gacha_price.ToString();
                    coinPrice = GameGlobalData.coin_gacha_price;
                    Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                    // Example: paidGachaCount 7 and coin_gacha_free_available 5 give 7 % 5 = 2, so
                    // the text is formatted with 5 - 2 = 3.
                    ExplaneCoinText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Explain"), 5 - ( Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available));
                }
            }
            else
            {
                NormalResultButtonObject.SetActive(!isFreePremiumGacha);
                coinText.text = GameGlobalData.coin_gacha_price.ToString();
                coinPrice = GameGlobalData.coin_gacha_price;
                Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                // With no paid gacha yet, the text is formatted with 5.
                ExplaneCoinText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Explain"), 5);
            }
        }
    }

    /// <summary>
    /// Sets a costume reward's icon from its type and writes its count as "x" plus the number.
    /// </summary>
    void SetCostumeReward(Image costumeImage, Text rewardText, Text guageText, Slider slider, int rewardType, int rewardNum)
    {
        costumeImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(rewardType);
        rewardText.text = "x" + rewardNum.ToString();
    }

    /// <summary>
    /// Sets an item reward's icon and label: amounts below 1800 show as a count, larger ones as
    /// whole minutes.
    /// </summary>
    void SetItemIconReward(Image iconImage, Text rewardText, int rewardType, int rewardNum)
    {
        iconImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(rewardType);

        // Example: 300 gives "x300", 1800 gives "30min", 3600 gives "60min"; integer division
        // drops leftover seconds, so 1859 gives "30min".
        if (rewardNum < 1800)
        {
            rewardText.text = "x" + rewardNum.ToString();
        }
        else if(rewardNum < 3600)
        {
            rewardText.text = (rewardNum / 60).ToString() + "min";
        }
        else
        {
            rewardText.text = (rewardNum / 60).ToString() + "min";
        }
    }

    /// <summary>
    /// Shows the info panel and locks input until CloseInfo.
    /// </summary>
    void ShowInfoAnimation()
    {
        isTween = true;
        InfoObject.SetActive(true);
    }

    /// <summary>
    /// Hides the info panel and unlocks input; in tutorial mode it then shows the gacha tutorial
    /// overlay at top UI depth 1.
    /// </summary>
    public void CloseInfo()
    {
        InfoObject.SetActive(false);
        isTween = false;

        if(isTutorial)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            TutorialObject.SetActive(true);
        }
    }

    /// <summary>
    /// While the popup is visible and the free gacha is still cooling down, it redraws the timer
    /// each frame.
    /// </summary>
    void Update()
    {
        if (Switch.activeSelf)
        {
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime > 0)
            {
                RemainSaleTimeCal(Singleton<NetworkManager>.Instance.freeGachaRemaintime);

                // When the remaining time reaches 1, a coroutine waits one second and then
                // switches the page to the free-ready state.
                if(Singleton<NetworkManager>.Instance.freeGachaRemaintime == 1)
                {
                    StartCoroutine("ResetGachaFree");
                }
            }
        }
    }

    /// <summary>
    /// Forces the remaining time to 0 so the next frame stops the countdown, and rebuilds the
    /// buttons so the free button replaces the timer.
    /// </summary>
    IEnumerator ResetGachaFree()
    {
        yield return new WaitForSeconds(1.0f);
        Singleton<NetworkManager>.Instance.freeGachaRemaintime = 0;
        InitPopup();
    }

    /// <summary>
    /// Formats a number of seconds as HH:MM:SS, switching to "xD HH:MM:SS" at 100 hours or more.
    /// </summary>
    void RemainSaleTimeCal(int time)
    {
        //remain second
        string second;
        // Example: 90061 seconds gives sec 1 ("01"), then 1501 minutes gives min 1 ("01"), then 25
        // hours, so the text is "25:01:01".
        int sec = time % 60;
        second = sec.ToString();
        if (second.Length == 1)
        {
            second = "0" + second;
        }
        // Integer division turns the remaining seconds into whole minutes, and then into whole
        // hours below.
        time /= 60;

        string minute;
        int min = time % 60;
        minute = min.ToString();
        if (minute.Length == 1)
        {
            minute = "0" + minute;
        }
        time /= 60;

        // Below 100 hours the hour count is shown in full, with no day part.
        if (time < 100)
        {
            string hour = time.ToString();
            if (hour.Length == 1)
            {
                hour = "0" + hour;
            }

            FreeTimeText.text = hour + ":" + minute + ":" + second;
        }
        else
        {
            // Example: 367200 seconds gives 102 hours, so h = 102 % 24 = 6 ("06") and days = 102 /
            // 24 = 4, giving "4D 06:00:00".
            string hour;
            int h = time % 24;
            hour = h.ToString();

            if(hour.Length == 1)
            {
                hour = "0" + hour;
            }
            time /= 24;
            string Day;
            Day = time.ToString() + "D ";
            FreeTimeText.text = Day + hour + ":" + minute + ":" + second;
        }
    }

    /// <summary>
    /// Closes the popup and queues game loading with the level to play: the league level, the level
    /// before game_level at the max level, or game_level otherwise.
    /// </summary>
    public void PlayGame()
    {
        if (isTween)
            return;

        Close();
        

        // At the max level, a player who joined the champ league plays the league level and the
        // champ league flag is set.
        if (GameUtils.IsUserReachedMaxLevel())
        {
            if (Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague())
            {
                GameGlobalData.isChampLeagueLevel = true;
                GameGlobalData.NowPlayLevel = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GAMELOADING);
            }
            else
            {
                GameGlobalData.isChampLeagueLevel = false;
                // Outside the league at the max level, the level before game_level is played.
                GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GAMELOADING);
            }
        }
        else
        {
            GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
            GameGlobalData.isChampLeagueLevel = false;
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GAMELOADING);
        }
    }

    /// <summary>
    /// Closes the popup and queues the costume popup, with the gacha popup queued to come back. idx
    /// 0 also sends the costume event.
    /// </summary>
    public void ClickShowCostumePopup(int idx)
    {
        if (isTween)
            return;

        // If the costume popup is already queued, both entries go in with AddFirst instead of Add.
        if (POPUP_DEFINE.IsContain((int)POPUP_DEFINE.POPUP_TYPE.COSTUME))
        {
            POPUP_DEFINE.AddFirst((int)POPUP_DEFINE.POPUP_TYPE.GACHA);
            POPUP_DEFINE.AddFirst((int)POPUP_DEFINE.POPUP_TYPE.COSTUME);

            Close();
        }
        else
        {
            Close();

            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GACHA);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.COSTUME);
        }


        //with fa
        if (idx == 0)
        {
            // Only idx 0 sends an event; other values just navigate.
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-1. Popup Costume", 0f, true);
            }
            else
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-1. Popup Costume", 0f, false);
            }
        }
    }

    //보상 획득 팝업에서 또 획득 버튼 (1번만)
    public void GachaMoreBuntton(int idx)
    {
        // "More" button on the result page: idx 0 is a paid gacha at coinPrice with a coin check,
        // and idx 1 is the free-after-count gacha at price 0. Both finish in SuccessCoinGacha.
        if (isTween)
            return;

        // Any idx other than 0 or 1 does nothing.
        if(idx == 0)
        {
            // coinPrice holds whatever SetButton last showed, normal or sale. Short coins close
            // the popup and queue the shop.
            if (Singleton<NetworkManager>.Instance.userInfo.coin >= coinPrice)
            {
                isTween = true;
                Singleton<Lobby>.Instance.SetTopUIDepth(1);
                originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
                clickGachaType = GachaType.PAY_GACHA;
                Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, coinPrice, SuccessCoinGacha, FailGacha);
            }
            else
            {
                Close();
                GameGlobalData.CoinShopLocation = 6;
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.GACHA);
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.SHOP);
            }
        }
        else if(idx == 1) //유료 체크
        {
            // idx 1 is only shown when the free-after-count button is up, so there is no coin
            // check.
            isTween = true;
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
            clickGachaType = GachaType.PAY_GACHA;
            Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, 0, SuccessCoinGacha, FailGacha);
        }
    }

    //first max
    bool IsFirstCostumeMax()
    {
        // Counts every costume whose owned item_cnt has reached its require_card, checking all
        // specs, not just this run's cards.
        int maxOverCount = 0;
        for (int i = 0; i < costumeInfo.specCostume.Count; i++)
        {
            MyCostuemInfo mycos = costumeInfo.myCostumeList.Find(x => x.iid == costumeInfo.specCostume[i].iid);
            if (mycos != null)
            {
                if(mycos.item_cnt >= costumeInfo.specCostume[i].require_card)
                {
                    maxOverCount++;
                }
            }
        }

        // Example: three maxed costumes give 3 > 2, so false; with two or fewer, the stored local
        // marker decides, and it is true only while it reads 0.
        if (maxOverCount > 2)
        {
            return false;
        }
        else
        {
            return Singleton<LocalDataManager>.Instance.GetFirstCostumeMax() == 0;
        }
    }

    /// <summary>
    /// Stores the first-max marker so IsFirstCostumeMax returns false from now on.
    /// </summary>
    void SetFirstCostumeMax()
    {
        Singleton<LocalDataManager>.Instance.SetFirstCostumeMax();
    }


    //무료 프리미엄 가챠
    public void InitFreePremiumGachaPage()
    {
        // Entry point for a free premium run: with this flag set, the result hides the more, play
        // and premium buttons, keeps the top UI at depth 1, and CloseRewardObject closes the whole
        // popup.
        isFreePremiumGacha = true;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        RewradObject.SetActive(true);
        // Uses the three-capsule page, with the reward list already in
        // NetworkManager.myGachaRewardList.
        InitRewardPage(1);
    }

    /// <summary>
    /// Closing a free premium reward page closes the whole popup rather than going back to the main
    /// page.
    /// </summary>
    public void CloseFreePremiumGachaRewardObject()
    {
        Close();
    }
}
