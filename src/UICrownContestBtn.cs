/*
 * Lobby button for the championship league that shows its remaining time and the player's rank.
 * SetActive(true) copies the current values from ChampManager's league data and subscribes to its
 * change and time-over events. SetActive(false), also called from OnDestroy, unsubscribes again.
 */
using ChampLeague;
using UnityEngine;
using UnityEngine.UI;

public class UICrownContestBtn : MonoBehaviour 
{
    [SerializeField]
    private Button btnChampLeague;
    [SerializeField]
    private Text txtReaminTime;
    [SerializeField]
    private Text txtRank;

    private ChampManager champManager;

    public Button ChampLeagueButton { get { return btnChampLeague; } }

    /// <summary>
    /// Zero or below shows the localized league-over title instead of a time. Without a text
    /// reference, nothing happens.
    /// </summary>
    public void SetReaminTime(int sec)
    {
        if (txtReaminTime == null)
            return;

        if (sec <= 0 )
        {
            Debug.Log("[CHAMP] UI RemainTime <= 0 ");
            OnLeagueTimeOver();
        }
        else
            txtReaminTime.text = GameUtils.SecToDHMS(sec);

        
    }

    public void SetRank(int rank)
    {
        txtRank.text = string.Format("#{0}", rank);
    }

    private void OnDestroy()
    {
        SetActive(false);
    }

    /// <summary>
    /// The button starts hidden. champManager is cached here and used by every later SetActive
    /// call.
    /// </summary>
    private void Awake()
    {
        gameObject.SetActive(false);

        champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;
    }

    void OnLeagueTimeOver()
    {
        if (txtReaminTime == null)
            return ;

        Debug.LogFormat("[ChampLeague] TimeOver : {0}", champManager.LeagueData.LeagueInfo.RemainTime);

        Singleton<LocaleManager>.Instance.UpdateFont(txtReaminTime);
        txtReaminTime.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Title_League_Over");
    }

    /// <summary>
    /// Each SetActive(true) adds the handlers again, so calls must alternate with SetActive(false)
    /// to avoid duplicate callbacks.
    /// </summary>
    public void SetActive(bool bActive)
    {
        Debug.Log("CrownButton::SetActive" + bActive);

        gameObject.SetActive(bActive);

        if (bActive)
        {
            SetReaminTime(champManager.LeagueData.LeagueInfo.RemainTime);
            SetRank(champManager.LeagueData.PlayerRank);
            champManager.LeagueData.LeagueInfo.OnReaminTimeChange += SetReaminTime;
            champManager.LeagueData.OnPlayerRankChange += SetRank;
            champManager.LeagueData.LeagueInfo.OnLeagueTimeOver += OnLeagueTimeOver;
        }
        else
        {
          if(champManager != null)
          {
                champManager.LeagueData.LeagueInfo.OnReaminTimeChange -= SetReaminTime;
                champManager.LeagueData.OnPlayerRankChange -= SetRank;
                champManager.LeagueData.LeagueInfo.OnLeagueTimeOver -= OnLeagueTimeOver;
          }
        }
    }

}
