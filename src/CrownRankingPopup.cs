/*
 * Shows the crown ranking through UICrownRankPopup. While the league is on, it shows the current
 * ranking with a play button and a live timer; once the league has ended, it shows the previous
 * ranking without a play button. Show and close use no tween: isTween is set and cleared within
 * the same call, and Close calls TweenCompClose directly. The live branch subscribes the timer and
 * ranking handlers, TweenCompClose unsubscribes both, and OnClosed is a one-shot callback.
 */
using System;
using UnityEngine;
using ChampLeague;

public class CrownRankingPopup : PopupSingleton<CrownRankingPopup>
{
    public GameObject Switch;
    public UICrownRankPopup ui;

    private bool isTween = false;

    private ChampManager champManager;

    public bool isShowChampTutorial = false;

    public Action OnClosed = null;

    protected CrownRankingPopup() { }

    private void InitPopup()
    {
        champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;
        // Listeners are removed before each add, so repeated shows don't stack duplicate Close or
        // tutorial handlers.
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(Close);
        ui.TutorialButton.onClick.RemoveAllListeners();
        ui.TutorialButton.onClick.AddListener(OnClickTutorial);

        if (champManager.IsLeagueOn())
        {
            InitForLeagueOn();
        }
        else
        {
            InitForLeagueFinished();
        }
    }

    private void InitForLeagueOn()
    {
        ui.SetReaminTime(champManager.LeagueData.LeagueInfo.RemainTime);
        champManager.LeagueData.LeagueInfo.OnReaminTimeChange += ui.SetReaminTime;
        ui.PlayButton.gameObject.SetActive(true);
        ui.PlayButton.onClick.RemoveAllListeners();
        ui.PlayButton.onClick.AddListener(OnClickPlay);
        ui.Init(UICrownRankPopup.TYPE.CURRENT_RANK);
        champManager.LeagueData.OnRankingUpdated += OnRankingUpdated;
    }

    private void InitForLeagueFinished()
    {
        ui.SetTimeOver();
        ui.PlayButton.gameObject.SetActive(false);
        ui.Init(UICrownRankPopup.TYPE.PREV_RANK);
    }

    public void ShowPopup()
    {
        if(isTween) return;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 89;
        InitPopup();
        isTween = true;

        Switch.SetActive(true);
        ui.CheckRankUp();
        isTween = false;

        // The flag is consumed on this show, so the tutorial opens on top of the ranking only once
        // per setting.
        if (isShowChampTutorial)
        {
            isShowChampTutorial = false;
            PopupSingleton<CrownTutorialPopup>.Instance.ShowPopup();
        }
    }

    private void OnRankingUpdated()
    {
        ui.OnRankingUpdated();
    }

    private void OnClickTutorial()
    {
        PopupSingleton<CrownTutorialPopup>.Instance.ShowPopup();
    }

    private void OnClickPlay()
    {
        champManager.ShowChampLeagueStartPopup();
        Close();
    }

    public void Close()
    {
        if (isTween) return;
        ui.OnClose();
        isTween = true;
        TweenCompClose();
    }

    public void TweenCompClose()
    {
        
        // Removing a handler that was never added, as happens after the finished-league branch,
        // leaves the event unchanged, so one close path covers both branches.
        champManager.LeagueData.LeagueInfo.OnReaminTimeChange -= ui.SetReaminTime;
        champManager.LeagueData.OnRankingUpdated -= OnRankingUpdated;
        // OnClosed is copied and nulled before it is invoked, so a callback that assigns a new
        // OnClosed keeps it for the next close.
        Action closed = OnClosed;
        OnClosed = null;

        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        
        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

        if (closed != null)
            closed();
    }
}
