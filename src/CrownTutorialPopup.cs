/*
 * Shows a static tutorial panel and fills txtMaxLevel with a localized format string and the
 * player's league level each time it opens. It toggles Switch directly, with no tween, blocker or
 * POPUP_STATE change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrownTutorialPopup : PopupSingleton<CrownTutorialPopup>
{
    public GameObject Switch;
    public GameObject Main = null;

    public Text txtMaxLevel;
    public Text txtChampRank;

    protected CrownTutorialPopup() { }

    public void ShowPopup()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(txtMaxLevel);
        txtMaxLevel.text = string.Format( Singleton< LocaleManager >.Instance.GetStr( "Popup_Title_Level_Info" ), Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel().ToString() );

        Switch.SetActive(true);
    }

    public void Close()
    {
        Switch.SetActive(false);
    }
}
