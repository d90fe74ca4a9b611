/*
 * Shows the push-permission request, rebinds its three buttons on every show, and reports the
 * answer as an app event before closing. While isTween is set, showing and answering are ignored;
 * TweenComp and TweenCompClose clear it once each tween ends. Closing resets the popup id, hides
 * the blocker only when POPUP_DEFINE has nothing else queued, then runs the stored handler.
 */
using ToyParty.UI;
using UnityEngine;

/// <summary>
/// Asks for push permission after a level clear or when lives run out (id 70). popupType picks the
/// message; the onClose handler runs once the popup has closed, whatever the answer.
/// </summary>
public class AskPushPopup : PopupSingleton<AskPushPopup>
{
	public enum Type
	{
		LEVEL_CLEAR = 0,
		LAST_LEVEL_CLEAR,
		NO_MORE_LIFE,
	}

	public GameObject Switch;
	[SerializeField] UIAskPush ui;

	public Type popupType = Type.LEVEL_CLEAR;

	private bool isTween;
	private System.Action onCloseHandler;

	protected AskPushPopup() { }

	public void ShowPopup(System.Action onClose)
	{
		if (isTween)
			return;

		onCloseHandler = onClose;
		ui.SetActiveLevelClear(popupType == Type.LEVEL_CLEAR);
		ui.SetActiveLastLevelClear(popupType == Type.LAST_LEVEL_CLEAR);
		ui.SetActiveNoMoreLife(popupType == Type.NO_MORE_LIFE);

		// Old listeners are dropped so repeated shows do not stack calls; Later and Close both
		// lead to a decline.
		ui.YesButton.onClick.RemoveAllListeners();
		ui.YesButton.onClick.AddListener(OnYes);
		ui.LaterButton.onClick.RemoveAllListeners();
		ui.LaterButton.onClick.AddListener(OnClose);
		ui.CloseButton.onClick.RemoveAllListeners();
		ui.CloseButton.onClick.AddListener(OnClose);

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 70;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	private void OnYes()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		SendAnswer(1);
		// Only the Yes path opens the system prompt, after sending 1; the decline path sends 0.
		Singleton<IosPushManager>.Instance.ShowSystemAskingPopup();
		ClosePopup();
	}

	public void OnClose()
	{
		if (isTween)
			return;

		SendAnswer(0);
		ClosePopup();
	}

	private void SendAnswer(int allowed)
	{
		IosPushManager.AppEvtInfo info = Singleton<IosPushManager>.Instance.appevt;
		info.allowed = allowed;
		info.levelNumber = GameGlobalData.NowPlayLevel;
		// location is the enum name, e.g. NO_MORE_LIFE, so renaming a member changes what the
		// event reports.
		info.location = popupType.ToString();
		Singleton<FacebookManager>.Instance.SendAppEventIosPush(info);
	}

	private void ClosePopup()
	{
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

		// The handler is cleared before it runs, so a handler that reopens this popup keeps the
		// new one it sets.
		System.Action handler = onCloseHandler;
		onCloseHandler = null;
		if (handler != null)
			handler();
	}
}
