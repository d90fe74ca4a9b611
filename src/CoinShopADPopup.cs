using System;
using UnityEngine;

/// <summary>
/// Offers free coins for a reward video (id 63), queued when a coin shop closes. A watched video
/// starts the free-coin cooldown and asks the server for the coins; OnClosePackagePopupHandler,
/// handed over by the coin shop, runs once this popup has closed.
/// </summary>
public class CoinShopADPopup : PopupSingleton<CoinShopADPopup>
{
	public GameObject Switch;
	[SerializeField] UICoinShopAD ui;

	public Action OnClosePackagePopupHandler;

	private bool isTween;

	protected CoinShopADPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		ui.Init();
		ui.NotificationShowADClicked = OnClickShowAD;
		ui.NotificationCloseClicked = Close;

		bool isReady = Singleton<AdManager>.Instance.IsRewardVideoReady();
		ui.SetADButtonActive(isReady);
		if (!isReady)
		{
			ui.ShowLoadingImage();
			Singleton<AdManager>.Instance.OnRewardVideoLoaded += OnAdLoaded;
		}

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 63;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	private void OnAdLoaded()
	{
		Singleton<AdManager>.Instance.OnRewardVideoLoaded -= OnAdLoaded;
		ui.StopLoadingImage();
		ui.SetADButtonActive(true);
	}

	private void OnClickShowAD()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		ui.SetADButtonActive(false);
		GameGlobalData.LastShowAdType = GameConstant.ADType.R_COIN_ADD_1;
		Singleton<AdManager>.Instance.ShowRewardVideo(OnRewardVideoResult);
	}

	private void OnRewardVideoResult(bool result)
	{
		if (!result)
		{
			Close();
			return;
		}

		// The free-coin cooldown starts now; LifeManager ends it after adCoinFeedTime.
		LifeManager life = Singleton<LifeManager>.Instance;
		life.isCoinADWaiting = true;
		life.AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		life.SetAdCoinTime(life.AdCoinLifeTick);

		Singleton<NetworkManager>.Instance.WatchingAdForCOIN(() =>
		{
			GameUtils.ShowCoinEarnFX(GameGlobalData.ad_coin_reward, ui.btnAD.transform.position);
			Close();
		}, Close);
	}

	public void Close()
	{
		if (isTween)
			return;

		Singleton<AdManager>.Instance.OnRewardVideoLoaded -= OnAdLoaded;
		ui.StopLoadingImage();
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		Action handler = OnClosePackagePopupHandler;
		OnClosePackagePopupHandler = null;
		if (handler != null)
			handler();
	}
}
