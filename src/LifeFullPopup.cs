using UnityEngine;

/// <summary>
/// Lives-full notice (lobby, or in game after a life arrives in the inbox); shows and hides with the
/// shared popup tween and keeps the scene's blocker up while open.
/// </summary>
public class LifeFullPopup : PopupSingleton<LifeFullPopup>
{
    public GameObject Switch;
    public GameObject Main;
    bool isTween = false;

    protected LifeFullPopup() {
    }
	
	void InitPopup()
	{
	}

    public void ShowPopup()
	{
		// Ignore repeat taps while the open or close tween is still running.
		if(isTween == true) return;

        GameUtils.ShowPopupBlocker(true);
        InitPopup();

        isTween = true;
		Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_LIFE_NO_FULL;
        GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
        if (isTween == true) return;        
	
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);

        // The blocker is lowered only when no other popup is queued, so a queued popup still finds
        // input blocked.
        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_NONE;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
	}
}
