/*
 * Runs the in-game shop popup where the player gets lives by paying coins, watching a reward
 * video, or asking friends. ShowPopup opens it and calls InitPopup, which chooses one of three
 * layouts from the player's state and server data. Update keeps the counters live while Switch is
 * active. Each action either finishes in place or queues follow-up popup ids in POPUP_DEFINE and
 * calls Close. The close tween ends in TweenCompClose, which resets the shared flags. The isTween
 * flag blocks every input while an open or close tween is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InGameLifeShopPopup : PopupSingleton<InGameLifeShopPopup> {
	public GameObject Switch;
	public GameObject Main;
	
	/// <summary>
	/// Set to true by ShowPopup and Close, and cleared by TweenComp and TweenCompClose; public
	/// actions return early while it is true, so no click is handled mid-animation.
	/// </summary>
	[HideInInspector] public bool isTween;

    public Text AskText;
    public Text messageCountText;
    public GameObject presentObj;
 
    
	/// <summary>
	/// Filled in InitPopup from the lifeList entry whose iid is 1; if no entry matches, it keeps
	/// its previous value, which is 0 before the first match.
	/// </summary>
	int lifePrice;
	public Button fbButton;

	[Header("Frame Default")] 
	public GameObject goButtonBuy;
	public Text lifeText;
	public Text lifeTimeText;
	public Text lifePriceText;
	public Text timeDescritionText;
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
	/// Set by the four OnClick handlers before BuyLife or ShowAD runs, and read by
	/// OnPurchaseSuccessed as the start point of the heart earn effect.
	/// </summary>
	Transform effectStartPos;
	
	int level;
	
	[Header("STRING_ID")] 
	[SerializeField] private string strID_ASK;
	[SerializeField] private string strID_FBLogin;
	[SerializeField] private string strID_NextLife;
	/// <summary>
	/// Records that the player bought a life or started an ad while the shop was open because lives
	/// ran out; TweenCompClose queues popup 95 only when this stayed false.
	/// </summary>
	private bool nolifeAction = false;
    /// <summary>
    /// Stops ShowAD from being triggered again right away; it is set when a video starts and
    /// cleared two seconds later by the TweenComple coroutine.
    /// </summary>
    private bool isShowAd = false;

	protected InGameLifeShopPopup() { }

	/// <summary>
	/// Runs every frame while the popup is visible. In infinite-life mode (isFreeLife == 1) it
	/// hides the counter and buy button and shows the infinite marker. Otherwise it shows the count
	/// and hides the buy button once lives are above 0; it never shows the button again, which is
	/// left to InitShopFrame0.
	/// </summary>
	void Update()
	{
		if(Switch.activeSelf) {
			if(Singleton<NetworkManager>.Instance.messageList != null)
			{
				messageCountText.text = Singleton<NetworkManager>.Instance.messageList.Count.ToString ();
				// 로그인 되어 있지 않으면 쪽지 0개로强制.
				if(!Singleton<FacebookManager>.Instance.isFBLogin)
				{
					messageCountText.text = "0" ;
				}
			}

			if (Singleton<LifeManager>.Instance.isFreeLife == 1){
				if(lifeText.gameObject.activeSelf){
					lifeText.gameObject.SetActive(false);
				}

				if(!infiniteLifeObj.activeSelf)	{
					infiniteLifeObj.SetActive(true);
				}
				// 무한 라이프 상태에서 무한 Obj가 끄지지 않아서 추가함.
				if(goButtonBuy.activeSelf){
					goButtonBuy.SetActive(false);
				}
			}else{
				if(!lifeText.gameObject.activeSelf){
					lifeText.gameObject.SetActive(true);
				}
				if(infiniteLifeObj.activeSelf){
					infiniteLifeObj.SetActive(false);
				}
				
				lifeText.text = Singleton<LifeManager>.Instance.life.ToString ();
				if(Singleton<LifeManager>.Instance.life > 0 && goButtonBuy.activeSelf){
					goButtonBuy.SetActive(false);
				}
			}
			lifeTimeText.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
		}
	}
	
	
	/// <summary>
	/// Resets nolifeAction, subscribes to ad load failures, picks a layout, fills in the price and
	/// sets the ask text for the current login state.
	/// </summary>
	private void InitPopup()
	{
		nolifeAction = false;

		Singleton<LocaleManager>.Instance.UpdateFont(lifeTimeText);
		
		fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;

		RegisterAdEvent();

		bool isPayUser = Singleton<NetworkManager>.Instance.userInfo.pay_count > 0;
		int regSince = Singleton<LocalDataManager>.Instance.GetRegSinceAgo();
		
		// These defaults apply when adList is null or has no entry with ad_type 2.
		int bonus_to_payer_reg_since_Ago = 28;
		int unlock_level = 1;
		if(Singleton<NetworkManager>.Instance.adList != null)
		{
			ADList_Json ad = Singleton<NetworkManager>.Instance.adList.Find(p => p.ad_type == 2);
			if( ad != null ) {
				bonus_to_payer_reg_since_Ago = ad.reg_since_ago;
				unlock_level = ad.unlock_level;
			}
		}

		// The ad layouts appear only when every condition holds: a non-paying user at or above
		// unlock_level, no infinite life, ad lives left, ads not blocked, and no lives. Any failed
		// condition gives the plain frame 0.
		if (isPayUser == false 
			&& Singleton<NetworkManager>.Instance.userInfo != null 
			&& Singleton<NetworkManager>.Instance.userInfo.game_level >= unlock_level
			&& Singleton<LifeManager>.Instance.isFreeLife != 1 
			&& GameDataManager.GameData.ad_life_available_cnt > 0 
			&& !Singleton<AdManager>.Instance.IsAdBlocked()
			&& Singleton<LifeManager>.Instance.life <= 0)
		{
			// With frame 2 enabled, registration age decides the layout: with the default of 28, a
			// player registered 10 days ago gets frame 1 and one registered 30 days ago gets frame
			// 2.
			if (GameGlobalData.useLifeShopFrame2) {
				if (regSince < bonus_to_payer_reg_since_Ago) {
					// A안
					InitShopFrame1();
				} else {
					// B안
					InitShopFrame2();
				}
			} else {
				InitShopFrame1();
			}
		}
		else
		{
			InitShopFrame0();
		}

		// Scans the whole list, so if more than one entry has iid 1, the last one sets the price.
		// Both price labels get the same value.
		for (int i = 0; i < Singleton<NetworkManager>.Instance.lifeList.Count; i++) {
			if(Singleton<NetworkManager>.Instance.lifeList[i].iid == 1){
				lifePrice = Singleton<NetworkManager>.Instance.lifeList[i].price;
				lifePriceText.text = lifePrice.ToString();
				lifePriceText1.text = lifePrice.ToString();
			}
		}

		// A player who is not logged in sees the login prompt and the present object, and a login
		// event is sent with 0; a logged-in player sees the ask-for-lives text.
		if(!Singleton<FacebookManager>.Instance.isFBLogin) {
			Singleton<LocaleManager>.Instance.SetString (AskText, strID_FBLogin);
			Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN ("Life_Store", 0);
			presentObj.SetActive(true); 
		}
		else {
			Singleton<LocaleManager>.Instance.SetString (AskText, strID_ASK);
			presentObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// The handler added here is removed by UnregisterAdEvent in Close, so each opening should be
	/// paired with a Close.
	/// </summary>
	private void RegisterAdEvent() {
		Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad += AdLoadFailed;
	}

	private void UnregisterAdEvent() {
		Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad -= AdLoadFailed;
	}
	
	/// <summary>
	/// Frame 0 shows the buy button only when lives are at 0 or below, switches the description to
	/// the expiry text in infinite mode, and hides both ad frames.
	/// </summary>
	private void InitShopFrame0() {
		if (Singleton<LifeManager>.Instance.life <= 0){
			goButtonBuy.SetActive(true);
		}else{
			goButtonBuy.SetActive(false);
		}
		if (Singleton<LifeManager>.Instance.isFreeLife == 1){
			Singleton<LocaleManager>.Instance.SetString(timeDescritionText, "Popup_Description_Expire_Life_Shop");
		}else{
			Singleton<LocaleManager>.Instance.SetString(timeDescritionText, strID_NextLife);
		}
		
		goShopFrame1.SetActive(false);
		goShopFrame2.SetActive(false);
	}

	/// <summary>
	/// Ad frame 1 shows the current life count and reports an ad impression; frame 2 does the same
	/// with its own layout.
	/// </summary>
	private void InitShopFrame1() {
		goShopFrame1.SetActive(true);
		goShopFrame2.SetActive(false);
		goButtonBuy.SetActive(false);
		
		lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();
		Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.IMPRESSION, level);
	}
	
	private void InitShopFrame2() {
		goShopFrame1.SetActive(false);
		goShopFrame2.SetActive(true);
		goButtonBuy.SetActive(false);
		
		lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();
		Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.IMPRESSION, level);
	}
	
	/// <summary>
	/// Marks popup state 7, raises the blocker and locks input before activating Switch and
	/// building the content, then shows the life and coin bars. TweenComp unlocks input when the
	/// tween ends.
	/// </summary>
	public void ShowPopup()
	{
		if(isTween) return;
		POPUP_DEFINE.POPUP_STATE = 7;
		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		isTween = true;
		
		Switch.SetActive(true);

		InitPopup();
		
		Singleton<GameManager>.Instance.LifeUI.SetActive(true);
		Singleton<GameManager>.Instance.CoinUI.SetActive(true);
		
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}
	
	public void TweenComp()
	{
		isTween = false;
	}
	
	/// <summary>
	/// Ignored during a tween. It logs tracking code 50, may queue the push-permission popup,
	/// removes the ad handler and starts the close tween, which ends in TweenCompClose.
	/// </summary>
	public void Close()
	{
		if(isTween) return;

		Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(50);
		AskLocalPushWhenNoLife();
		isTween = true;

		UnregisterAdEvent();
		
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	/// <summary>
	/// Queues popup 70 only when no hearts are left and the push manager allows asking; popupType
	/// is set before the id is queued.
	/// </summary>
	private void AskLocalPushWhenNoLife() {
		if (Singleton<LifeManager>.Instance.GetCurrentHeartCount() <= 0 
		    && Singleton<IosPushManager>.Instance.CheckNoMoreHeartPushAsking()) {
			PopupSingleton<AskPushPopup>.Instance.popupType = AskPushPopup.Type.NO_MORE_LIFE;
			POPUP_DEFINE.Add(70);
		}
	}
	
	/// <summary>
	/// Queues 95 when the shop opened for lack of lives and the player did nothing, then clears
	/// that cause flag. It hides the popup and bars, and lowers the blocker only if no other popup
	/// is queued.
	/// </summary>
	public void TweenCompClose()
	{
		Debug.LogFormat("[X_PROMO] InGameLifeShop Close  lifeshopBecauseNoLife:{0} nolifeAction:{1}"
			, GameGlobalData.lifeshopBecauseNoLife, nolifeAction);
		
		if( GameGlobalData.lifeshopBecauseNoLife && !nolifeAction ) {
			POPUP_DEFINE.Add(95);
		}
		GameGlobalData.lifeshopBecauseNoLife = false;

	    POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Switch.SetActive(false);

		Singleton<GameManager>.Instance.LifeUI.SetActive(false);
		Singleton<GameManager>.Instance.CoinUI.SetActive(false);
		
		if(POPUP_DEFINE.IsEmpty())
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
	}
	
	/// <summary>
	/// Each button stores its own effect origin before sharing the buy or ad path.
	/// </summary>
	public void OnClickBuyLife_0() {
		effectStartPos = EarnPos_0; 
		BuyLife();
	}

	public void OnClickBuyLife_1() {
		effectStartPos = EarnPos_1;
		BuyLife();
	}

	public void OnClickAdForLife_1() {
		effectStartPos = EarnPos_1_AD;
		ShowAD();
	}

	public void OnClickAdForLife_2() {
		effectStartPos = EarnPos_2_AD;
		ShowAD();
	}

	/// <summary>
	/// A blocked ad closes the popup through OnAdBlocked. A ready video logs the start, sets flags
	/// and plays with RewardVideoResult as its callback. If neither holds, nothing happens.
	/// </summary>
	private void ShowAD() {
		if(isTween) return;
		if(isShowAd) return;

		if (Singleton<AdManager>.Instance.IsAdBlocked()) {
			OnAdBlocked();
		} else if (Singleton<AdManager>.Instance.IsRewardVideoReady()) {
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.START, level);
			isShowAd = true;

			if( GameGlobalData.lifeshopBecauseNoLife ) {
				nolifeAction = true;
			}
			Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(3);
			GameGlobalData.LastShowAdType = GameConstant.ADType.R_LIFE_ADD_1;
			
			Singleton<AdManager>.Instance.ShowRewardVideo(RewardVideoResult);
			
			Dictionary<string, string> eventDump = new Dictionary<string, string>();
			eventDump.Add("ca_scene", "Life Popup");
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", eventDump, true, true); 
			
			// The coroutine is started by name, so this string must match the method name
			// TweenComple.
			StartCoroutine("TweenComple");
		}
	}
	
	IEnumerator TweenComple () {
        yield return new WaitForSeconds(2.0f);
        isShowAd = false;
    }

	/// <summary>
	/// On success it grants one life, refreshes both frame counters and reports to the server,
	/// whose callbacks close the popup. On failure it logs the failure and may queue popup 100.
	/// </summary>
	private void RewardVideoResult(bool result) {
		if (result)
		{

			Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(4);
			Dictionary<string, string> eventDump = new Dictionary<string, string>();
			eventDump.Add("ca_scene", "Life Popup");
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", eventDump, true, true);
			PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.HEART;
			Singleton<LifeManager>.Instance.AddLife1();
			
			lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();
			lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();

			Singleton<NetworkManager>.Instance.WatchingAdForLife(OnReportToServerSuccess, OnReportToServerFail);
		} else {
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_LIFE_ADD_1, GameConstant.ADActionType.FAILED, level);
			
			if (Singleton<AdManager>.Instance.NeedToShowAdRemovePopup()) {
				POPUP_DEFINE.Add(100);
			}
		}
	}

	/// <summary>
	/// A load failure matters here only when ads are blocked; otherwise the popup stays as it is.
	/// </summary>
	private void AdLoadFailed() {
		if (Singleton<AdManager>.Instance.IsAdBlocked()) {
			OnAdBlocked();
		}
	}
	
	/// <summary>
	/// Queues 7 and then 44, then closes.
	/// </summary>
	private void OnAdBlocked() {
		POPUP_DEFINE.Add(7);
		POPUP_DEFINE.Add(44); //광고 차단 상태 
		Close();
	}

	/// <summary>
	/// Queues 1 when a level is being played, and 49 when the level and retry counts reach their
	/// thresholds and exactly one life remains. It always queues 43, then closes.
	/// </summary>
	private void OnReportToServerSuccess() {
		if (GameGlobalData.NowPlayLevel != 0) {
			POPUP_DEFINE.Add(1);
		}

		if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level 
		    && GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count 
		    && Singleton<LifeManager>.Instance.life == 1) {
			POPUP_DEFINE.Add(49);
		}
		
		POPUP_DEFINE.Add(43);
		
		Close();
	}
	
	private void OnReportToServerFail() {
		POPUP_DEFINE.Add(7);
		POPUP_DEFINE.Add(4); // 서버에
		Close();
	}
	
	/// <summary>
	/// Offline, it closes and queues 7 and 4. Short of coins, it closes, queues 7 and the coin shop
	/// (3) from location 4, and checks the starter pack with 3 if popup 1 or 21 is queued, else 2.
	/// Otherwise it sends the purchase request.
	/// </summary>
	private void BuyLife()
	{
		if(isTween) return;
		
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
		
		Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking (1);
		
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Close ();
			POPUP_DEFINE.Add (7);
			POPUP_DEFINE.Add (4); // 서버에
		} else if (Singleton<NetworkManager>.Instance.userInfo.coin < lifePrice) {
			Close ();
			POPUP_DEFINE.Add (7);
			
			GameGlobalData.CoinShopLocation = 4;
			POPUP_DEFINE.Add (3);
			if (!POPUP_DEFINE.IsContain (1) && !POPUP_DEFINE.IsContain (21)) {
				Singleton<NetworkManager>.Instance.CheckStarterPack (2);
			} else {
				Singleton<NetworkManager>.Instance.CheckStarterPack (3);
			}
		} else { //성공시
			Singleton<NetworkManager>.Instance.SendLifeBuy ();
		}
	}
	
	/// <summary>
	/// Flies hearts from effectStartPos to the gameplay heart, refreshes every counter and switches
	/// to frame 0. If other popups are queued, it replaces 21 with 1 and closes; with an empty
	/// queue the shop stays open.
	/// </summary>
	public void OnPurchaseSuccessed() {
		Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.HeartPos, Goods.Type.HEART
			, Singleton<LocalDataManager>.Instance.@var.EarnHeartShop.count 
			, Singleton<LocalDataManager>.Instance.@var.EarnHeartScaleInGame 
			, effectStartPos.position
			, Singleton<GamePlay>.Instance.HeartPos.position 
			, Singleton<LocalDataManager>.Instance.@var.EarnHeartShop.time 
			, Singleton<LocalDataManager>.Instance.@var.EarnAroundTime  
			, Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime);

		lifeText.text = Singleton<LifeManager>.Instance.life.ToString ();
		lifeCountFrame1.text = Singleton<LifeManager>.Instance.life.ToString();
		lifeCountFrame2.text = Singleton<LifeManager>.Instance.life.ToString();
		if( GameGlobalData.lifeshopBecauseNoLife ) {
			nolifeAction = true;
		}
		
		Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking (2); //구매 성공 

		InitShopFrame0();
		
		if (!POPUP_DEFINE.IsEmpty()) {
			if (POPUP_DEFINE.IsContain(21)) {
				POPUP_DEFINE.Remove(21);
				POPUP_DEFINE.Add(1);
			}
			Close ();
		}
	}
	
	/// <summary>
	/// Reacts only when offline; any other failure leaves the popup open.
	/// </summary>
	public void OnPurchaseFailed() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Close ();
			POPUP_DEFINE.Add (7);
			POPUP_DEFINE.Add (4); // 서버에
		}
	}
	
	/// <summary>
	/// Closes and queues 7 and 10.
	/// </summary>
	public void MessageButton()
	{
		if(isTween) return;
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
		Close();
		POPUP_DEFINE.Add(7);
		POPUP_DEFINE.Add(10);
	}
	
	/// <summary>
	/// Offline, it closes and queues 7 and 4. A player who is not logged in gets a login call with
	/// a null callback while the popup stays open. Otherwise it closes and queues 7 and 15.
	/// </summary>
	public void AskLifeButton()
	{
		if(isTween) return;
		
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Close ();
			POPUP_DEFINE.Add (7);
			POPUP_DEFINE.Add (4); // 서버에
		}else if(!Singleton<FacebookManager>.Instance.isFBLogin)
		{
			Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN ("Life_Store", 1);
			Singleton<FacebookManager>.Instance.CallFBLogin (null);
		}else{
			Close ();
		
			POPUP_DEFINE.Add (7);
			POPUP_DEFINE.Add (15);
		}
	}
}
