/*
 * Offers the player a continue when a treasure-level run stops, with a row of five progress balls
 * for the current treasure level. The layout is one of two, chosen by index. Opening starts an
 * analytics timer and reveals treasure icons once the tween ends. The close paths share one tween
 * but differ afterward: Close reports a timed-out result and moves on, ContinueButton and Close2
 * only hide the popup, and CloseAfterBuyMove finishes a coin purchase by adding moves.
 * BuyContinueButton checks the connection and the coin balance, redirecting to the internet-check
 * or coin shop popups, before requesting the purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kayac;

public class TreasureContinuePopup : PopupSingleton<TreasureContinuePopup>
{
    public GameObject Switch;
    public GameObject Main;

    bool isTween = false;

    /// <summary>
    /// Each of these arrays is read at indices 0 to 4, so each needs at least five entries.
    /// </summary>
    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;
    public GameObject[] ClearCheckObject;
    public GameObject[] TreasureIconObj;

    public GameObject continuObj;
    public GameObject continuCoinObj;

    /// <summary>
    /// Chooses both the layout ShowPopup uses and what TweenCompClose does next: 0 shows continuObj
    /// and later the loading popup, any other value shows continuCoinObj and later the fail effect.
    /// </summary>
    public int index = 0;

    public Text txtContinueCoin;

    protected TreasureContinuePopup()
    {
    }

    /// <summary>
    /// Hides everything, then marks balls below level as cleared and the rest as uncleared. For
    /// example, level 3 clears balls 0 to 2 and leaves 3 and 4 uncleared, and level 0 leaves all
    /// five uncleared.
    /// </summary>
    void SetCheckUI( int level)
    {
        for (int i = 0; i < 5; ++i)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
            TreasureIconObj[i].SetActive(false);
        }

        for (int i = 0; i < 5; ++i)
        {
            if (i <= level - 1)
            {
                ClearBallObject[i].SetActive(true);
            }
            if (i > level - 1)
            {
                NoneClearBallObject[i].SetActive(true);
            }
        }
    }

    void InitPopup()
    {
        // Shows the price of item iid 1; if no such item exists, the text keeps its previous
        // value.
        if (Singleton<NetworkManager>.Instance.itemList.Find(Item => Item.iid == 1) != null)
            txtContinueCoin.text = Singleton<NetworkManager>.Instance.itemList.Find(Item => Item.iid == 1).bundle_1_price.ToString();

        SetCheckUI( GameGlobalData.NowPlayTreasureLevel );
    }

    public void ShowPopup()
    {
        if (isTween == true)
        {
            return;
        }

        if ( index == 0 )
        {
            continuObj.SetActive( true );
            continuCoinObj.SetActive( false );
        }
        else
        {
            continuObj.SetActive(false);
            continuCoinObj.SetActive(true);
        }

        isTween = true;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);

        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.INGAME_CONTINUE_BOX;

        Switch.SetActive(true);
        this.GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// The LifeManager timer started here is destroyed by SendBuyMovePopupCloseAppEvent, which only
    /// Close calls.
    /// </summary>
    void TweenComp()
    {
        this.isTween = false;
        Singleton<LifeManager>.Instance.CreateAppEventTimer();
        ShowIconAnimation();
    }

    /// <summary>
    /// Treasure icons appear only after the open tween, for the same cleared slots SetCheckUI
    /// marked.
    /// </summary>
    private void ShowIconAnimation()
    {
        for (int i = 0; i < 5; ++i)
        {
            if (i <= GameGlobalData.NowPlayTreasureLevel - 1)
            {
                TreasureIconObj[i].SetActive(true);
            }
        }
    }

    public void Close()
    {
        if (isTween == true)
        {
            return;
        }

        isTween = true;
        SendBuyMovePopupCloseAppEvent();
        this.GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;

        if (POPUP_DEFINE.IsEmpty() == true)
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }

        if ( index == 0 )
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup( false, true );
        }
        else
        {
            Singleton<SlideManager>.Instance.ShowFailEffect();
        }

        // Reports the run as finished with type TIMEOUT, passing score, treasure level, moves,
        // added moves and per-item use counts.
        Singleton<NetworkManager>.Instance.GameResulttBox(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel,
            Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, 
            Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, 
            Singleton<GameManager>.Instance.item5Cnt, (int)SEND_TBOX_RESULT_TYPE.TIMEOUT, true);
    }

    /// <summary>
    /// Closes without sending a result or stopping the analytics timer.
    /// </summary>
    public void ContinueButton()
    {
        if (isTween == true)
        {
            return;
        }

        isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    void TweenCompClose1()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;

        if (POPUP_DEFINE.IsEmpty() == true)
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }

    }

    public void BuyContinueButton()
    {
        if (isTween == true)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Offline, the popup closes and both it and the internet-check popup are added to
        // POPUP_DEFINE.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close2();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.INGAME_CONTINUE_BOX);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.INTERNET_CHECK_POPUP);
        }
        else
        {
            // If item iid 1 is missing from itemList, no balance check happens and the purchase
            // request still goes out.
            for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; ++i)
            {
                if (Singleton<NetworkManager>.Instance.itemList[i].iid == 1)
                {
                    // Not enough coins: this popup is closed and re-added, the coin shop receives
                    // analytics context about the level, and the coin popup is added.
                    if (Singleton<NetworkManager>.Instance.userInfo.coin < Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price)
                    {
                        Close2();
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.INGAME_CONTINUE_BOX);

                        Dictionary<string, object> levelPayload = new Dictionary<string, object>
                        {
                            { "FROM_WHERE", "Treausure Continue Popup"},
                            { "PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                            { "LEVEL", GameGlobalData.NowPlayLevel },
                            { "CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin },
                            { "CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life }
                        };

                        // Treasure takes precedence over Challenge, and only treasure levels also
                        // add TREASURE_LEVEL.
                        string levelType = "Normal";
                        if (GameGlobalData.isTreauseLevel)
                        {
                            levelType = "Treasure";
                            levelPayload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                        }
                        else if (GameGlobalData.isChallenge)
                        {
                            levelType = "Challenge";
                        }

                        levelPayload.Add("LEVEL_TYPE", levelType);

                        PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(levelPayload);

                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.COIN_POPUP);
                        return;
                    }
                }
            }

            // The flag stays set after the request, so the popup's buttons remain ignored;
            // CloseAfterBuyMove does not check it and can still close the popup.
            isTween = true;
            AppEventGlobalData.buyMovePopupBuySec = AppEventGlobalData.elapsedTime;
            Singleton<NetworkManager>.Instance.ItemBuy(1, 1, "normal");
        }

    }

    public void Close2()
    {
        if (isTween == true)
        {
            return;
        }

        isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(TweenCompClose2);
    }

    void TweenCompClose2()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;

        if (POPUP_DEFINE.IsEmpty() == true)
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }

    public void CloseAfterBuyMove()
    {
        isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(TweenCompClose3);
    }

    /// <summary>
    /// Unlike the other close callbacks, this hides the blocker without checking POPUP_DEFINE, also
    /// hides CoinUI, and then adds the moves paid for with coins.
    /// </summary>
    public void TweenCompClose3()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Success_Use_Coin);
        Singleton<MoveManager>.Instance.Add5MoveCountUsingCoin();
    }

    private void SendBuyMovePopupCloseAppEvent()
    {
        // Records the close time before stopping the timer started in TweenComp.
        AppEventGlobalData.buyMovePopupCloseSec = AppEventGlobalData.elapsedTime;

        Singleton<LifeManager>.Instance.DestroyAppEventTimer();
        Singleton<FacebookManager>.Instance.SendAppEventBuyMovePopupClose();
    }
}
