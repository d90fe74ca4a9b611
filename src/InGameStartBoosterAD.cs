/*
 * Runs the booster offer at the start of a level, where the player earns a random booster from the
 * shared ad booster manager by watching a rewarded video or paying coins. Initialize must run
 * first to fetch and reset the manager. If no video is ready, it shows a spinning loading frame
 * and waits for the ad manager's load events, which the handlers and Terminate unsubscribe. Both
 * routes end in SendEarnBoosterToServer. Its callback, OnSendResult, deducts coins on a paid
 * success and then leaves the step through OnClickSkip, unless another popup is open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InGameStartBoosterAD : MonoBehaviour
{
	/// <summary>
	/// The integer value is sent to the server as the earn method, so AD is 0 and COIN is 1.
	/// </summary>
	public enum EarnBoosterBy
	{
		NONE = -1,
		AD,
		COIN
	}

	[SerializeField]
	private GameObject goADButton;

	[SerializeField]
	private GameObject goViewFrame;

	[SerializeField]
	private GameObject goLoadingFrame;

	[SerializeField]
	private Transform trLoadingIcon;

	[SerializeField]
	private float rotateSpeed;

	[SerializeField]
	private Text txtCoinPrice;

	[SerializeField]
	private Text txtRemainCount;

	private InGameBoosterAdManager manager;

	private Coroutine coroutineLoadingAnim;

	/// <summary>
	/// True while an earn request is in flight; both purchase buttons return early, so a second
	/// request cannot start.
	/// </summary>
	private bool isNetworking;

	/// <summary>
	/// Set while the coin shop, ad exhausted or connection lost popup is open; OnClickSkip does
	/// nothing while it is true.
	/// </summary>
	private bool otherPopupShow;

	/// <summary>
	/// Remembers which route started the request, so that OnSendResult knows whether to deduct
	/// coins.
	/// </summary>
	private EarnBoosterBy earnBoosterBy = EarnBoosterBy.NONE;

	public void Initialize()
	{
		manager = Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager;
		manager.ClearBooster();
		otherPopupShow = false;
		manager.ResetPlayCount();
		txtCoinPrice.text = manager.coinPrice.ToString();
		trLoadingIcon.localRotation = Quaternion.identity;
		UIUpdateRemainAdCount();
		if (!Singleton<AdManager>.Instance.IsRewardVideoReady())
		{
			LoadAD();
		}
		else
		{
			ShowAdFrame(true);
		}
	}

	private void UIUpdateRemainAdCount()
	{
		txtRemainCount.text = string.Format("Available today : {0}", manager.RemainAdCount);
	}

	public void Terminate()
	{
		Singleton<AdManager>.Instance.OnRewardVideoLoaded -= OnAdLoaded;
		Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad -= OnAdFailedToLoad;
		ShowCoinUI(false);
		if (coroutineLoadingAnim != null)
		{
			StopCoroutine(coroutineLoadingAnim);
		}
	}

	private void LoadAD()
	{
		ShowAdButton(true);
		ShowAdFrame(false);
		coroutineLoadingAnim = StartCoroutine(LoadingAnim());
		Singleton<AdManager>.Instance.OnRewardVideoLoaded += OnAdLoaded;
		Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad += OnAdFailedToLoad;
	}

	private void ShowAdButton(bool bShow)
	{
		goADButton.SetActive(bShow);
	}

	/// <summary>
	/// Spins the icon every frame until Terminate stops the coroutine; with rotateSpeed 180 it
	/// turns half a revolution per second, whatever the frame rate.
	/// </summary>
	private IEnumerator LoadingAnim()
	{
		while (true)
		{
			yield return null;
			trLoadingIcon.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
		}
	}

	private void OnAdLoaded()
	{
		Singleton<AdManager>.Instance.OnRewardVideoLoaded -= OnAdLoaded;
		ShowAdFrame(true);
	}

	private void OnAdFailedToLoad()
	{
		Singleton<AdManager>.Instance.OnRewardVideoFailedToLoad -= OnAdFailedToLoad;
		ShowAdButton(false);
		// An offline failure stops after hiding the ad button. Otherwise the exhausted popup is
		// shown, and its close callback restores the popup blocker.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		otherPopupShow = true;
		PopupSingleton<AdExhaustedPopup>.Instance.ShowPopup(delegate
		{
			otherPopupShow = false;
			GameUtils.ShowPopupBlocker(true);
		});
	}

	private void ShowAdFrame(bool bShow)
	{
		ShowCoinUI(true);
		goViewFrame.SetActive(bShow);
		txtRemainCount.gameObject.SetActive(bShow);
		goLoadingFrame.SetActive(!bShow);
	}

	private void ShowCoinUI(bool bShow)
	{
		Singleton<GameManager>.Instance.ShowCoinUI(bShow);
	}

	public void OnClickCoin()
	{
		if (isNetworking)
		{
			return;
		}
		Singleton<SlideManager>.Instance.StopSlideWating();
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnConnectionLost();
		}
		else if (Singleton<NetworkManager>.Instance.userInfo.coin < manager.coinPrice)
		{
			otherPopupShow = true;
			PopupSingleton<PackageCoinShop>.Instance.ShowPopup(delegate
			{
				GameUtils.ShowPopupBlocker(true);
				ShowCoinUI(true);
				otherPopupShow = false;
			});
		}
		else
		{
			earnBoosterBy = EarnBoosterBy.COIN;
			SendEarnBoosterToServer(earnBoosterBy);
		}
	}

	public void OnClickWactchAD()
	{
		if (isNetworking)
		{
			return;
		}
		Singleton<SlideManager>.Instance.StopSlideWating();
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnConnectionLost();
			return;
		}
		GameGlobalData.LastShowAdType = GameConstant.ADType.R_SLIDE_BOOSTER;
		Singleton<AdManager>.Instance.ShowRewardVideo(OnAdResult);
	}

	/// <summary>
	/// A completed video uses up one of today's ad views before the request is sent; an unfinished
	/// video goes straight to the failure path, which clears the booster and leaves the step.
	/// </summary>
	private void OnAdResult(bool result)
	{
		if (result)
		{
			manager.DecreaseRemainAdCount();
			UIUpdateRemainAdCount();
			earnBoosterBy = EarnBoosterBy.AD;
			SendAppEvt();
			SendEarnBoosterToServer(earnBoosterBy);
		}
		else
		{
			OnSendResult(false);
		}
	}

	private void SendAppEvt()
	{
		string boosterName = string.Empty;
		// Booster IDs outside 0 to 4 send an empty booster name.
		switch (manager.EarnedBoosterID)
		{
		case 0:
			boosterName = "Ingame Move3";
			break;
		case 1:
			boosterName = "Ingame Boomerang";
			break;
		case 2:
			boosterName = "Ingame rocket";
			break;
		case 3:
			boosterName = "Ingame TNT";
			break;
		case 4:
			boosterName = "Ingame Move1";
			break;
		}
		Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Ingame slide", boosterName, 1, string.Empty);
	}

	private void SendEarnBoosterToServer(EarnBoosterBy earnBy)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true);
		isNetworking = true;
		int boosterID = manager.GetRandomBooster();
		Singleton<NetworkManager>.Instance.SendEarnIngameBoosterByAD(boosterID, (int)earnBy, OnSendResult);
	}

	/// <summary>
	/// Coins are deducted from the cached balance only after the server confirms; a failure clears
	/// the chosen booster instead. Either way, the step then ends through OnClickSkip.
	/// </summary>
	private void OnSendResult(bool result)
	{
		isNetworking = false;
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
		if (!result)
		{
			manager.ClearBooster();
		}
		else if (earnBoosterBy == EarnBoosterBy.COIN)
		{
			Singleton<NetworkManager>.Instance.userInfo.coin -= manager.coinPrice;
			Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(manager.coinPrice, "Level AD Booster", "Level AD Booster", COIN_CONSUME_SUBCATEGORY.LEVEL_AD_BOOSTER);
		}
		OnClickSkip();
	}

	public void OnClickSkip()
	{
		if (!otherPopupShow)
		{
			Singleton<SlideManager>.Instance.OnClickSkipBooster();
		}
	}

	private void OnConnectionLost()
	{
		otherPopupShow = true;
		base.gameObject.SetActive(false);
		// The popup's callback is SlideManager's skip, called directly, so the booster step ends
		// when that popup closes even though otherPopupShow stays true.
		PopupSingleton<InGameConnectionLostPopup>.Instance.ShowPopup(Singleton<SlideManager>.Instance.OnClickSkipBooster);
	}
}
