using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// League notice with one of four headers: 0 the league intro (id 28), 1 promotion (29), 2 demotion
/// (30), 3 a new league starting (33). Promotion and demotion may open over the league ranking,
/// which stays open below. OK on the start notice joins the new league and, once the server has
/// answered, opens the ranking; rejoinWaitStateflag holds level starts meanwhile.
/// </summary>
public class LeagueInformPopup : PopupSingleton<LeagueInformPopup>
{
	static readonly string[] TIER_KEYS = { "Popup_Description_League_Tier_Beginner", "Popup_Description_League_Tier_Bronze",
		"Popup_Description_League_Tier_Silver", "Popup_Description_League_Tier_Gold", "Popup_Description_League_Tier_Sapphire" };

	public GameObject Switch;
	public GameObject Main;
	// Header objects, indexed by type.
	public GameObject[] headers;
	public Text txtDesc;

	public bool isTween;
	public bool rejoinWaitStateflag;

	private int headerType;
	private bool overRanking;

	protected LeagueInformPopup() { }

	public void ShowPopup(int type)
	{
		if (isTween)
			return;

		headerType = Mathf.Clamp(type, 0, 3);
		for (int i = 0; i < headers.Length; i++)
			headers[i].SetActive(i == headerType);

		int league = Mathf.Clamp(Singleton<NetworkManager>.Instance.userInfo.league_type, 0, TIER_KEYS.Length - 1);
		string tier = Singleton<LocaleManager>.Instance.GetStr(TIER_KEYS[league]);
		txtDesc.text = headerType == 1 ? string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Up"), tier)
			: headerType == 2 ? string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Down"), tier) : tier;

		overRanking = POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__RANKING;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = headerType == 3 ? POPUP_DEFINE.POPUP__LEAGUE_START : POPUP_DEFINE.POPUP__LEAGUE_INFO + headerType;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OKButton()
	{
		if (isTween || rejoinWaitStateflag)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (headerType == 3 && Application.internetReachability != NetworkReachability.NotReachable)
		{
			rejoinWaitStateflag = true;
			Singleton<NetworkManager>.Instance.CheckLeagueJoinable();
			StartCoroutine(WaitJoin());
			return;
		}

		Close();
	}

	IEnumerator WaitJoin()
	{
		while (GameGlobalData.isLeagueNetworking)
			yield return null;

		rejoinWaitStateflag = false;
		Close();
		if (Singleton<NetworkManager>.Instance.userInfo.league_type > 0 && !Singleton<NetworkManager>.Instance.noLeague)
		{
			Singleton<NetworkManager>.Instance.renewalRankData = false;
			GameGlobalData.isLeagueNetworking = true;
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RANKING);
			Singleton<NetworkManager>.Instance.RequestLeagueRank();
		}
	}

	void Close()
	{
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		if (overRanking)
		{
			// The ranking below is on screen again.
			overRanking = false;
			POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__RANKING;
			return;
		}

		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
