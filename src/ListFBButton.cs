/*
 * Handles a Facebook button inside level popups. Offline or logged-in players get the current
 * popup closed and two POPUP_DEFINE codes queued; everyone else is sent to Facebook login. In the
 * lobby the popup is always LevelInfoPopup, while in game POPUP_STATE picks it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListFBButton : MonoBehaviour {
	
	public Text fbText;    

	public void OnPressLevelInfoButton()
	{
		if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) 
        { 
            // Reachability is checked before login state, so an offline player never triggers
            // login. Offline queues 1 then 4, and logged in queues 1 then 5.
            if(UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(1); 
                POPUP_DEFINE.Add(4);
            }
            else if(Singleton<FacebookManager>.Instance.isFBLogin)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(1);
                POPUP_DEFINE.Add(5);
            }
            else
            {
                Singleton<FacebookManager>.Instance.CallFBLogin();
            }   
        }
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            if(UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                // State 1 closes LevelInfoPopup with Close2, while 21 and 20 close LevelFailPopup
                // and LevelClearPopup with Close1. Each queues its own state code and then 4. Any
                // other state does nothing here.
                if(POPUP_DEFINE.POPUP_STATE == 1)
                {
                    PopupSingleton<LevelInfoPopup>.Instance.Close2();
                    POPUP_DEFINE.Add(1);
                    POPUP_DEFINE.Add(4);
                }
                else if(POPUP_DEFINE.POPUP_STATE == 21)
                {
                    PopupSingleton<LevelFailPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(21);
                    POPUP_DEFINE.Add(4);
                }
                else if(POPUP_DEFINE.POPUP_STATE == 20)
                { 
                    PopupSingleton<LevelClearPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(20);
                    POPUP_DEFINE.Add(4);
                }
            } 
            else if(Singleton<FacebookManager>.Instance.isFBLogin)
            {
                // These are the same three states as the offline branch, but each is followed by 5
                // instead of 4.
                if(POPUP_DEFINE.POPUP_STATE == 1)
                {
                    PopupSingleton<LevelInfoPopup>.Instance.Close2();
                    POPUP_DEFINE.Add(1);
                    POPUP_DEFINE.Add(5);
                }
                else if(POPUP_DEFINE.POPUP_STATE == 21)
                {
                    PopupSingleton<LevelFailPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(21);
                    POPUP_DEFINE.Add(5);
                }
                else if(POPUP_DEFINE.POPUP_STATE == 20)
                { 
                    PopupSingleton<LevelClearPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(20);
                    POPUP_DEFINE.Add(5);
                }
            }
            else
            {
                // Login starts here whatever the popup state is.
                Singleton<FacebookManager>.Instance.CallFBLogin();
            }
        }
	}


}
