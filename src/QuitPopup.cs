using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Quit confirmation. OK quits the app, except in the in-game scene, where it shows the loading
/// popup instead.
/// </summary>
public class QuitPopup : PopupSingleton<QuitPopup>
{
    //Switch 사용하는법 : 
	//처음에 Switch껐다가 띄울때 켬. 끌때 Switch끔.
	//PopupTween 넣고 Close(), ShowPopup() 사용함.
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;

	protected QuitPopup() {}

	private void InitPopup()
	{
	}

	public void ShowPopup()
	{
		if(isTween == true)
			return;

		GameUtils.ShowPopupBlocker(true);
		InitPopup();
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.QUIT_POPUP;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
		if(isTween == true)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	} // end void close

	public void TweenCompClose()
	{

		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		// The shared blocker is hidden only when no other popup is still open.
		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}

	//isTween이 false인 시간에 Close()메서드 보다 짧기 때문에 이벤트 콜백 정상으로 호출됨
	public void OKBUTTON()
	{
		if (isTween == true)
			return;

		isTween = true;

		GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
	} // end void close

	/// <summary>
	/// Unlike TweenCompClose, this leaves the popup blocker on.
	/// </summary>
	public void TweenCompClose1()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

        if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup();
        }
        else
        {
            Application.Quit();
        }
	}
} // end class
