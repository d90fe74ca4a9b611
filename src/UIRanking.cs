/*
 * Drives the ranking popup's tab bar, which has a main row (world or friends) and a sub row
 * (crystal, gold, level), each a set of Unity Toggles. Initialize sets the defaults and hooks each
 * toggle so that turning one on plays the click sound and raises notifyMainToggleOn or
 * notifySubToggleOn. Whoever subscribes decides what to show. The SetActive* methods only swap the
 * on/off artwork and the matching ViewRankingTab, while SetMainToggleOn and SetSubToggleOn change
 * the toggles themselves. The close and login buttons hand off to the RankingPopup singleton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRanking : MonoBehaviour
{
    /// <summary>
    /// Values name the main tab row; NONE (-1) means no main tab is selected.
    /// </summary>
    public enum eMainToggle
    {
        NONE = -1,
        WORLD,
        FRIENDS,
        Club,
    }

    public enum eSubToggle
    {
        NONE = -1,
        CRYSTAL,
        GOLD,
        LEVEL,
    }

    [SerializeField]
    private GameObject goWorldFriendsTab;    
    [SerializeField]
    private GameObject toggleCrystalGoldLevel;
    [SerializeField]
    private GameObject goGuest;
    [Header("WORLD")]
    [SerializeField]
    private Toggle toggleWorld;
    [SerializeField]
    private GameObject goWorldOn;
    [SerializeField]
    private GameObject goWorldOff;

    [Header("FRIENDS")]
    [SerializeField]
    private Toggle toggleFriends;
    [SerializeField]
    private GameObject goFriendsOn;
    [SerializeField]
    private GameObject goFriendsOff;

    [Header("Crystal")]
    [SerializeField]
    private Toggle toggleCrystal;
    [SerializeField]
    private GameObject goCrystalOn;
    [SerializeField]
    private GameObject goCrystalOff;
    /// <summary>
    /// Content view that SetActiveCrystalToggle shows or hides together with the crystal on
    /// artwork.
    /// </summary>
    public ViewRankingTab viewCrystalTab;

    [Header("Gold")]
    [SerializeField]
    private Toggle toggleGold;
    [SerializeField]
    private GameObject goGoldOn;
    [SerializeField]
    private GameObject goGoldOff;
    public ViewRankingTab viewGoldTab;

    [Header("Level")]
    [SerializeField]
    private Toggle toggleLevel;
    [SerializeField]
    private GameObject goLevelOn;
    [SerializeField]
    private GameObject goLevelOff;
    public ViewRankingTab viewLevelTab;

    [Header("FB Permission")]
    public GameObject goPermission;

    /// <summary>
    /// Raised once each time a main toggle turns on, whether by a click or by SetMainToggleOn; when
    /// null, nothing is notified but the click sound still plays.
    /// </summary>
    public Action<eMainToggle> notifyMainToggleOn;
    public Action<eSubToggle> notifySubToggleOn;

    /// <summary>
    /// Guards Initialize so defaults and listeners are applied once, even when a caller runs it
    /// before Awake does.
    /// </summary>
    private bool initialized;
    private bool isGuest;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        // Defaults are set before any listener is attached, so World and Crystal start on without
        // raising a notification or playing the click sound.
        toggleWorld.isOn = true;
        toggleFriends.isOn = false;
        
        toggleCrystal.isOn = true;
        toggleGold.isOn = false;
        toggleLevel.isOn = false;

        viewCrystalTab.InitPosition();
        viewGoldTab.InitPosition();
        viewLevelTab.InitPosition();

        // Only the on edge is forwarded; the toggle that turns off in the same switch is ignored,
        // so one switch gives one notification.
        toggleWorld.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
                OnMainToggleValueChanged(eMainToggle.WORLD);
        });

        toggleFriends.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
                OnMainToggleValueChanged(eMainToggle.FRIENDS);
        });

        toggleCrystal.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
                OnSubToggleValueChanged(eSubToggle.CRYSTAL);
        });

        toggleGold.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
                OnSubToggleValueChanged(eSubToggle.GOLD);
        });

        toggleLevel.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
                OnSubToggleValueChanged(eSubToggle.LEVEL);
        });
    }

    // 친구 TAB or 세계 TAB  보이는 영역 
    public void SetActiveWorldFriendsTab(bool value)
    {
        goWorldFriendsTab.SetActive(value);
    }

    private void OnMainToggleValueChanged(eMainToggle newToggle)
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (notifyMainToggleOn != null)
        {
            notifyMainToggleOn(newToggle);
        }

    }

    public void SetMainToggleOn(eMainToggle newState)
    {
        // Assigning isOn raises onValueChanged only when the value changes.
        // SetMainToggleOn(FRIENDS) while World is on therefore notifies FRIENDS once and plays the
        // click. Calling it for the tab already on raises nothing, and NONE turns both off
        // silently.
        toggleWorld.isOn = newState == eMainToggle.WORLD;
        toggleFriends.isOn = newState == eMainToggle.FRIENDS;
    }

    /// <summary>
    /// Only swaps the on/off images; the toggle's isOn is left untouched.
    /// </summary>
    public void SetActiveWorldToggle(bool value)
    {
        goWorldOn.SetActive(value);
        goWorldOff.SetActive(!value);
    }

    public void SetActiveFriendsToggle(bool value)
    {
        goFriendsOn.SetActive(value);
        goFriendsOff.SetActive(!value);
    }
    private void OnSubToggleValueChanged(eSubToggle newToggle)
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (notifySubToggleOn != null)
        {
            notifySubToggleOn(newToggle);
        }
    }
    public void SetSubToggleOn(eSubToggle newState)
    {
        // Same rule as SetMainToggleOn: GOLD while Crystal is on turns Crystal off silently and
        // notifies GOLD once.
        toggleCrystal.isOn = (newState == eSubToggle.CRYSTAL ? true : false);
        toggleGold.isOn = (newState == eSubToggle.GOLD ? true : false);
        toggleLevel.isOn = (newState == eSubToggle.LEVEL ? true : false);
    }

    public void SetActiveGuest(bool value)
    {
        goGuest.SetActive(value);
    }

    public void SetActivePermission(bool value)
    {
        goPermission.SetActive(value);
    }

    public void SetActiveCrystalToggle(bool value)
    {
        goCrystalOn.SetActive(value);
        goCrystalOff.SetActive(!value);
        // Each sub tab toggles only its own view, so hiding the other views is left to the caller.
        viewCrystalTab.gameObject.SetActive(value);
    }

    public void SetActiveGoldToggle(bool value)
    {
        goGoldOn.SetActive(value);
        goGoldOff.SetActive(!value);
        viewGoldTab.gameObject.SetActive(value);
    }

    public void SetActiveLevelToggle(bool value)
    {
        goLevelOn.SetActive(value);
        goLevelOff.SetActive(!value);
        viewLevelTab.gameObject.SetActive(value);
    }

    public void OnCloseClick()
    {
		// Reports the close, with the popup's tap counter, to the Facebook manager before the
		// popup closes.
		Singleton<FacebookManager>.Instance.SendAppEventRankingPopup(5, RankingPopup.tapClickCount, string.Empty);
        PopupSingleton<RankingPopup>.Instance.OnClose(true);
    }

    public void OnLoginClick()
    {
        PopupSingleton<RankingPopup>.Instance.OnFBLoginButton();
    }
}
