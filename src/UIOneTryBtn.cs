/*
 * One-try mode button with a lock icon, an unlock-level label, a remaining-time label and a row of
 * hat images. It subscribes to locale changes while alive, so fonts and the unlock text follow the
 * current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOneTryBtn : MonoBehaviour
{
    [SerializeField]
    Button btnOneClear;
    [SerializeField]
    GameObject goLockIcon;
    [SerializeField]
    Text txtUnlockLevel;
    [SerializeField]
    Text txtRemain;
    [SerializeField]
    Image[] imgHats;

    public Button BtnOneClear { get { return btnOneClear; } }

    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy, which checks that the LocaleManager instance
    /// still exists.
    /// </summary>
    private void Awake()
    {
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
    }

    /// <summary>
    /// The unlock text is rebuilt from oneClearInfo.startLevel. The remain text only gets the new
    /// font, and its value changes on the next SetRemainTime.
    /// </summary>
    void OnLocaleChange()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(txtUnlockLevel);
        SetUnlockLevelText(GameGlobalData.oneClearInfo.startLevel.Value);

        Singleton<LocaleManager>.Instance.UpdateFont(txtRemain);

    }

    private void OnDestroy()
    {
        if (  Singleton<LocaleManager>.Instance != null )
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
    }


    public void SetActiveLockIcon(bool bActive)
    {
        goLockIcon.SetActive(bActive);
    }

    public void SetActiveUnlockText(bool bActive)
    {
        txtUnlockLevel.gameObject.SetActive(bActive);
    }

    public void SetUnlockLevelText(int level)
    {        
        // The localized format string receives the level as its {0} argument.
        txtUnlockLevel.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level);
    }

    public void SetActiveRemainText(bool bActive)
    {
        txtRemain.gameObject.SetActive(bActive);
    }

    public void SetRemainTime(int sec)
    {
        txtRemain.text = GameUtils.SecToDHMS(sec);        
    }

    /// <summary>
    /// Step is 1-based, so step 1 shows only imgHats[0]. Step 0 or one beyond the array hides every
    /// hat.
    /// </summary>
    public void SetHatStep(int step)
    {
        for(int i = 0; i < imgHats.Length; i ++)
        {
            imgHats[i].gameObject.SetActive(i == step -1);
        }
    }

    /// <summary>
    /// Tints every hat image, whether shown or hidden.
    /// </summary>
    public void SetHatColor(Color color)
    {
        for (int i = 0; i < imgHats.Length; i++)
        {
            imgHats[i].color = color;
        }
    }
    
}
