/*
 * Shows the localized string for localeKey in a UI Text and refreshes it whenever LocaleManager
 * reports a locale change. Each refresh can first swap the font and line spacing, then it sets the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocaleSingle : MonoBehaviour
{
    public Text uiText;
    public string localeKey;
    /// <summary>
    /// When false, the font and line spacing stay as authored and only the text changes.
    /// </summary>
    public bool FontChange = true;
    public float normalSpacing = 0.75f;
    public float wideSpacing = 1.0f;

    private void Awake()
    {
        UpdateLocale();
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
    }

    private void OnDestroy()
    {
        if (Singleton<LocaleManager>.Instance != null)
        {
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
        }
    }

    private void OnLocaleChange()
    {
        UpdateLocale();
    }

    private void UpdateLocale()
    {
        if (FontChange)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(uiText);
            Singleton<LocaleManager>.Instance.UpdateLineSpacing(uiText, normalSpacing, wideSpacing);
        }
        
        UpdateText();
    }

    private void UpdateText()
    {
        // An empty key keeps whatever text was authored on uiText, while a key with no uiText is
        // logged as an error.
        if(string.IsNullOrEmpty(localeKey))
        {
            return;
        }

        if (uiText == null)
        {
            Debug.LogError(string.Format("[LOCALE] Key {0}  hasn't text UI", localeKey));
            return;
        }
        uiText.text = Singleton<LocaleManager>.Instance.GetStr(localeKey);
    }
}
