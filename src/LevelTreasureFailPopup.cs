/*
 * Shows the treasure-level fail result: the level label and five progress slots are set before the
 * open tween, the treasure failure streak is updated, and the reached slots' treasure icons appear
 * once the tween ends. Close and RetryButton end in the in-game loading popup, while Close1 only
 * closes and leaves the blocker on if popups are waiting.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelTreasureFailPopup : PopupSingleton<LevelTreasureFailPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween;
    public Text levelText;

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Level;

    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;

    public GameObject[] ClearCheckObject;
    public GameObject[] TreasureIconObj;

    /// <summary>
    /// Lets the streak count at most once per instance; this class never resets it.
    /// </summary>
    private bool counted;

    /// <summary>
    /// Every slot up to the current level gets a clear ball and none gets a check; for level 2,
    /// slots 0 and 1 show a ball and slots 2 to 4 an empty one.
    /// </summary>
    void SetCheckUI(int level)
    {
        for (int i = 0; i < 5; i++)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
            TreasureIconObj[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++)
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

    private void InitPopup()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(levelText);
        levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel);

        SetCheckUI(GameGlobalData.NowPlayTreasureLevel);
    }

    public void ShowPopup()
    {
        if (isTween == true)
            return;

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.LevelTreasureFail;
        InitPopup();

        isTween = true;

        // Failing the same treasure level again increments the streak once per instance; another
        // level restarts it at 1.
        if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
        {
            if (!counted)
            {
                GameGlobalData.lastFailedCount_Treasure++;
                counted = true;
            }
        }
        else
        {
            GameGlobalData.lastFailedLevel_Treasure = GameGlobalData.NowPlayTreasureLevel;
            GameGlobalData.lastFailedCount_Treasure = 1;
        }

        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;

        ShowIconAnimation();
    }

    /// <summary>
    /// Turns on icons for slots 0 through NowPlayTreasureLevel - 1, e.g. three icons at level 3.
    /// </summary>
    private void ShowIconAnimation()
    {
        for (int i = 0; i < 5; i++)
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
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        Singleton<GameManager>.Instance.HonorUI.SetActive(false);
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.NONE;

        // Unlike TweenCompClose1, the blocker is always released here before the loading popup
        // opens in treasure mode.
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        InGameLoadingPopup.Instance.ShowPopup(false, true);
    }

    public void RetryButton()
    {
        if (isTween == true)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Retry takes the same path as Close, with a click sound first.
        Close();
    }

    public void Close1()
    {
        if (isTween == true)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    public void TweenCompClose1()
    {
        Singleton<GameManager>.Instance.HonorUI.SetActive(false);
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.NONE;

        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }
}
