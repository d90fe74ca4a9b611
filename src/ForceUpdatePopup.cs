/*
 * Shows an update prompt built from the server's forceUpdate record, raises the current scene's
 * input blocker behind it, and reports show, close and update-button actions as app events.
 * ShowPopup fills the texts, sets the popup state and starts the PopupTween. The tween callbacks
 * clear isTween, and TweenCompClose also lowers the blocker, resets the popup state and runs the
 * stored close callback. isTween guards both ShowPopup and Close, so any call made while a tween
 * is running is ignored. When force equals 1 the close control is hidden, so the user can only
 * press the update button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceUpdatePopup : Singleton<ForceUpdatePopup>
{
	//Switch 사용하는법 : 
	//처음에 Switch껐다가 띄울때 켬. 끌때 Switch끔.
	//PopupTween 넣고 Close(), ShowPopup() 사용함.
	public GameObject Switch;
	public GameObject Main;

	/// <summary>
	/// True while a show or close tween runs; ShowPopup and Close return early while it is set, and
	/// only the tween completion callbacks clear it.
	/// </summary>
	private bool isTween;
	public Text titleText;
	public Text desText;
	public Text txtButton;
	public GameObject CloseObject;

	[Header("STRING_ID")]
	[SerializeField] string strID_Button;
	/// <summary>
	/// Callback given to ShowPopup, kept until the close tween finishes; Login passes moveToLobby
	/// here so loading continues after the prompt is dismissed.
	/// </summary>
	System.Action onCloseHandler;

	protected ForceUpdatePopup() {}

	/// <summary>
	/// Title and message come from the server record only when one exists, but the button text is
	/// set from strID_Button in every case.
	/// </summary>
	void InitPopup()
	{
        if (Singleton<NetworkManager>.Instance.forceUpdate != null)
        {
            Singleton<LocaleManager>.Instance.SetString(titleText, Singleton<NetworkManager>.Instance.forceUpdate.title);
            Singleton<LocaleManager>.Instance.SetString(desText, Singleton<NetworkManager>.Instance.forceUpdate.message);

            // Hiding CloseObject also stops Login's Escape handler from closing this popup, since
            // it checks CloseObject.activeSelf.
            if (Singleton<NetworkManager>.Instance.forceUpdate.force == 1)
            {
                CloseObject.SetActive(false);
                Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("FORCE", "NULL");
            }
            else
            {
                CloseObject.SetActive(true);
                Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("CHOISE", "NULL");
            }
        }

        Singleton<LocaleManager>.Instance.SetString(txtButton, strID_Button);
	} // end void init

	public void ShowPopup(System.Action onClose = null)
	{
		if(isTween == true)
			return;

        onCloseHandler = onClose;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.UPDATE_POPUP;

        // Only the main and lobby scenes have a blocker to raise; TweenCompClose repeats this
        // check to lower the same one.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            Login.Instance.Blocker.SetActive(true);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Lobby.Instance.PopupBlocker.SetActive(true);
        }

		InitPopup();
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
        isTween = false;
    } // end

	public void Close()
	{
		if(isTween == true)
			return;

        // Set before the close tween starts, and also for a forced update, marking that the user
        // dismissed the prompt.
        GameGlobalData.updateUserCanceled = true;
        if (Singleton<NetworkManager>.Instance.forceUpdate != null && Singleton<NetworkManager>.Instance.forceUpdate.force == 1)
        {
            Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("FORCE", "CLOSE");
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("CHOISE", "CLOSE");
        }

        isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	} // end void close

	void TweenCompClose()
	{
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            Login.Instance.Blocker.SetActive(false);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Lobby.Instance.PopupBlocker.SetActive(false);
        }

        isTween = false;
		Switch.SetActive(false);
		// The popup state is reset before onCloseHandler runs, so the callback sees no open popup.
		POPUP_DEFINE.POPUP_STATE = 0;

		if(onCloseHandler != null)
			onCloseHandler();
	} // end

	public void UpdateButton()
	{
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if (Singleton<NetworkManager>.Instance.forceUpdate.force == 1)
        {
            Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("FORCE", "OPEN");
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventUpdatePopup("CHOISE", "OPEN");
        }

        // The link opens only when the record exists; the popup stays open afterwards.
        if (Singleton<NetworkManager>.Instance.forceUpdate != null)
        {
            // uri 적용
            Application.OpenURL(Singleton<NetworkManager>.Instance.forceUpdate.link);
        }
	} // end void
} // end class
