using System.Collections;
using UnityEngine;
using UniRx;

/// <summary>
/// The server's notice (id 68, or the lobby's notice button): the first live notice with its title,
/// text, picture and up to three rewards, drawn by UINoticePopup. OK claims the rewards (the reply
/// also refreshes the player's profile and items) and drops the notice.
/// </summary>
public class NoticePopup : PopupSingleton<NoticePopup>
{
	public GameObject Switch;
	public GameObject Main;
	public UINoticePopup uiNotice;

	private bool isTween;
	private bool isRequesting;
	private NoticeInfo_Json notice;

	protected NoticePopup() { }

	void Awake()
	{
		uiNotice.BtnOK.onClick.AddListener(OnClickOK);
	}

	public void ShowPopup()
	{
		if (isTween)
			return;

		var list = GameGlobalData.noticeInfo.listNoticeInfos;
		if (list.Count == 0)
			return;

		notice = list[0];
		uiNotice.SetupUI(ref notice);
		uiNotice.RefreshTexture();
		uiNotice.SetActiveLoading(!string.IsNullOrEmpty(notice.desc_img_src));
		if (!string.IsNullOrEmpty(notice.desc_img_src))
			StartCoroutine(LoadImage(notice.desc_img_src));

		isRequesting = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__NOTICE_ALARM;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		uiNotice.SetActiveLoading(false);
		if (string.IsNullOrEmpty(www.error))
			uiNotice.SetTexture(www.texture);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickOK()
	{
		if (isTween || isRequesting || notice == null)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isRequesting = true;
		NoticeInfo_Json claimed = notice;
		Singleton<NetworkManager>.Instance.ReqNotice(claimed.nid).Subscribe(success =>
		{
			isRequesting = false;
			if (success)
			{
				// Coins and items came back with the refresh; timed rewards (unlimited lives, buffs) run on the device.
				foreach (int[] reward in new[] { new[] { claimed.reward_1, claimed.reward_1_num }, new[] { claimed.reward_2, claimed.reward_2_num }, new[] { claimed.reward_3, claimed.reward_3_num } })
					if (reward[0] >= 10 && reward[0] <= 12 || reward[0] >= 16 && reward[0] <= 22)
						GameUtils.EarnItemByIID(reward[0], reward[1]);
				var list = GameGlobalData.noticeInfo.listNoticeInfos;
				list.Remove(claimed);
				GameGlobalData.noticeInfo.noticeExist.Value = list.Count > 0;
			}
			Close();
		});
	}

	public void Close()
	{
		if (isTween || isRequesting)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		StopAllCoroutines();
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
