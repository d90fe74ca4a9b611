/*
 * Shows a connection-check popup for treasure play. ShowPopup records idx, shows the blocker and
 * plays the open tween, and Close plays the close tween before TweenCompClose hides the popup and
 * resets the popup state. With idx 1, Close first checks the network again and reopens the popup
 * while still offline.
 */
using UnityEngine;
using UnityEngine.UI;
using Kayac;

public class TreasureConnectionPopup : PopupSingleton<TreasureConnectionPopup>
{
    public GameObject Switch;
    public GameObject Main;

    bool isTween = false;

    /// <summary>
    /// Chooses the close behaviour: 1 adds the connection recheck and result retry in Close, any
    /// other value just closes.
    /// </summary>
    int idx = 0;

    protected TreasureConnectionPopup()
    {
    }

    void InitPopup()
    {
    }

    public void ShowPopup( int _idx = 0 )
    {
        if (isTween == true)
        {
            return;
        }

        idx = _idx;

        isTween = true;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);

        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.TREASURE_INTERNET_CHECK_POPUP;

        Switch.SetActive(true);
        this.GetComponent<PopupTween>().ShowPopup( TweenComp );
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if( isTween == true )
        {
            return;
        }
        
        if ( idx == 1 )
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowPopup( 1 );
                return;
            }
            // Online, the treasure-box result is retried only when no result exists or it holds no
            // rewards; either way the close tween then runs.
            if ( Singleton<NetworkManager>.Instance.treasureResult != null && Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Count > 0 )
            {
            }
            else
            {
                Singleton<GameManager>.Instance.ReTryTBoxResult();
            }
        }

        isTween = true;
        this.GetComponent<PopupTween>().ClosePopup( TweenCompClose );
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive( false );

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;
        if (POPUP_DEFINE.IsEmpty() == true)
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }
}
