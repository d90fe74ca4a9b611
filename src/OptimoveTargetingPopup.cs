/*
 * Fills the popup from the Optimove manager's package and exposure data, then follows its
 * countdown through OnRemainTime until TweenCompClose unsubscribes it. isTween blocks buttons and
 * closing while an animation runs, and isBuying does the same while a purchase or claim is
 * pending. Closing clears POPUP_STATE.
 */
using System.Collections.Generic;
using OptimoveTargeting;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timed plus pack offered to a targeted player (id 85): the package's name, items, price and
/// time left. Buy goes through the store (InAppManager); a bonus pack is claimed free from the
/// server instead. Showing it is reported once, so it is not offered again.
/// </summary>
public class OptimoveTargetingPopup : PopupSingleton<OptimoveTargetingPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Text txtTitle;
	public Text txtPrice;
	public Text txtRemain;
	public List<UIImageTextPair> listItems;
	public GameObject goBuyButton;
	public GameObject goClaimButton;

	private bool isTween;
	private bool isBuying;

	protected OptimoveTargetingPopup() { }

	Manager Optimove { get { return Singleton<MetaContentsManager>.Instance.optimoveManager; } }

	public void ShowPopup()
	{
		// Returns early while a tween runs or before the manager is initialized, leaving the
		// screen as it is.
		if (isTween || !Optimove.IsInitialized)
			return;

		PackageList_Json package = Optimove.DataMgr.PackageInfo;
		Singleton<LocaleManager>.Instance.SetString(txtTitle, GameUtils.GetPackageNameStringKey(package.pid));
		txtPrice.text = Singleton<InAppManager>.Instance.GetProductMoneyString(GameUtils.GetPackageStoreProductID(package.pid));
		GameUtils.SetPackageItems(ref listItems, ref package);
		goBuyButton.SetActive(!Optimove.IsBonus);
		goClaimButton.SetActive(Optimove.IsBonus);
		// The text is set at once from the init-time seconds; later values come from
		// OnReaminTimeChange.
		OnRemainTime(Optimove.DataMgr.ExposeInfo.pack_remain_time);
		Optimove.DataMgr.OnReaminTimeChange += OnRemainTime;
		Optimove.SendPopupShowed();

		isBuying = false;
		GameUtils.ShowPopupBlocker(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__OPTIMOVE_TARGETING_LOBBY;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void OnRemainTime(int sec)
	{
		// Negative seconds are clamped, so -5 is shown as 0.
		txtRemain.text = GameUtils.SecToDHMS(Mathf.Max(0, sec));
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickBuy()
	{
		if (isTween || isBuying)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isBuying = true;
		int pid = Optimove.DataMgr.PackageInfo.pid;
		// The store path clears isBuying on failure through the lambda and on success through
		// OnBought; the bonus claim gets only OnBought.
		if (Optimove.IsBonus)
			Optimove.SendBonusClaimed(pid, OnBought);
		else
			Singleton<InAppManager>.Instance.PurchasePackageItem(pid, OnBought, () => isBuying = false);
	}

	void OnBought()
	{
		isBuying = false;
		Close();
	}

	public void Close()
	{
		// A pending purchase keeps the popup open until the store or server answers.
		if (isTween || isBuying)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Optimove.DataMgr.OnReaminTimeChange -= OnRemainTime;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		// The blocker stays up while other popups wait in the queue.
		if (POPUP_DEFINE.IsEmpty())
			GameUtils.ShowPopupBlocker(false);
	}
}
