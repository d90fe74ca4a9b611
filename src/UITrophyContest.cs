/*
 * Forwards the trophy contest popup's close and go buttons to the TrophyContestPopup singleton.
 */
using UnityEngine;

public class UITrophyContest : MonoBehaviour {

	public UITrophyContest()
	{

	}
	
	public void OnCloseClick()
    {
        PopupSingleton<TrophyContestPopup>.Instance.OnClose();
    }

	public void OnGoClick()
	{
		PopupSingleton<TrophyContestPopup>.Instance.OnGo();
	}

}
