using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when Facebook login is tried offline. Closing it clears Login.checkNetwork.
/// </summary>
public class LogInConnectionLostPopup : Singleton<LogInConnectionLostPopup>
{
    //Switch 사용하는법 : 
	//처음에 Switch껐다가 띄울때 켬. 끌때 Switch끔.
	//PopupTween 넣고 Close(), ShowPopup() 사용함.
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	public GameObject Blocker;

	protected LogInConnectionLostPopup() {}

	public void ShowPopup()
	{
		if(isTween == true)
			return;

		Blocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.LOGIN_FAIL_POPUP;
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

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	} // end void close

	/// <summary>
	/// POPUP_STATE stays LOGIN_FAIL_POPUP until the close tween ends, so Escape keeps routing here
	/// until then.
	/// </summary>
	void TweenCompClose()
	{
		Blocker.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Switch.SetActive(false);
        Login.Instance.checkNetwork = false;
	} // end
} // end class
