using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weekly league's members by rank (id 27), one UserItem row each, with the player's row
/// highlighted. The ranking may still be loading when it opens; rows are rebuilt when the member
/// list arrives. A rank that rose since the last lobby visit is celebrated (riseHighlight).
/// </summary>
public class LeagueRankingPopup : PopupSingleton<LeagueRankingPopup>
{
	const string PREV_RANK_KEY = "LeaguePrevRank";

	public GameObject Switch;
	public GameObject Main;
	public GameObject prefabUserItem;
	public Transform content;
	// Highlight over the player's row, moved there by UserRankHighlight.
	public RectTransform myRankHighlight;
	public GameObject goRiseHighlight;
	// One lock per league tier (0 beginner .. 4 sapphire); tiers above the best reached stay locked.
	public GameObject[] tierLocks;

	public bool isTween;
	public bool riseHighlight;

	private List<UserItem> rows = new List<UserItem>();
	// Members in row order.
	private List<UserInfo> shown = new List<UserInfo>();

	protected LeagueRankingPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		MemberSpawn();
		CheckMyMaxLeague();
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__RANKING;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Rebuilds the rows from the member list, best rank first.
	/// </summary>
	public void MemberSpawn()
	{
		foreach (UserItem row in rows)
			Destroy(row.gameObject);
		rows.Clear();

		shown = new List<UserInfo>(Singleton<NetworkManager>.Instance.leagueMemberList);
		shown.Sort((a, b) => a.leagueRank.CompareTo(b.leagueRank));
		foreach (UserInfo member in shown)
		{
			UserItem row = Instantiate(prefabUserItem, content, false).GetComponent<UserItem>();
			row.gameObject.SetActive(true);
			row.SetItem(member);
			rows.Add(row);
		}
		UserRankHighlight();
	}

	/// <summary>
	/// Called by the lobby every frame while the ranking shows: rebuilds the rows once the member
	/// list has changed and keeps the highlight on the player's row.
	/// </summary>
	public void UserRankHighlight()
	{
		List<UserInfo> members = Singleton<NetworkManager>.Instance.leagueMemberList;
		if (members.Count != rows.Count || !members.TrueForAll(shown.Contains))
		{
			MemberSpawn();
			return;
		}

		int mine = shown.FindIndex(m => m.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid);
		UserItem myRow = mine >= 0 ? rows[mine] : null;
		myRankHighlight.gameObject.SetActive(myRow != null);
		if (myRow != null)
			myRankHighlight.position = myRow.transform.position;
		goRiseHighlight.SetActive(riseHighlight && myRow != null);
	}

	/// <summary>
	/// Marks a rise when the player's rank is better than at the last check, and opens the ranking
	/// to show it.
	/// </summary>
	public void RiseRankCheck()
	{
		UserInfo me = Singleton<NetworkManager>.Instance.leagueMemberList.Find(m => m.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid);
		if (me == null || me.leagueRank <= 0)
			return;

		int prev = PlayerPrefs.GetInt(PREV_RANK_KEY, 0);
		PlayerPrefs.SetInt(PREV_RANK_KEY, me.leagueRank);
		if (prev > 0 && me.leagueRank < prev && !POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__RANKING))
		{
			riseHighlight = true;
			Singleton<Lobby>.Instance.CheckLeaguePopup(POPUP_DEFINE.POPUP__RANKING);
		}
	}

	public void CheckMyMaxLeague()
	{
		int best = Mathf.Max(Singleton<NetworkManager>.Instance.myMaxLeagueType, Singleton<NetworkManager>.Instance.userInfo.league_type);
		for (int i = 0; i < tierLocks.Length; i++)
			tierLocks[i].SetActive(i > best);
	}

	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		riseHighlight = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
