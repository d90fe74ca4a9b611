using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab of the ranking popup (crystal, gold or level trophies): a scrolled list of rows, best
/// first. A row is a ListItemsFriendRank with a send-life button for friends who can receive a life
/// (life_remain_time 0); sending goes through the server and the popup marks the friend as served.
/// </summary>
public class ViewRankingTab : MonoBehaviour
{
	public GameObject prefabRow;
	public RectTransform content;

	private List<RankingPopup.RankInfo> infos = new List<RankingPopup.RankInfo>();
	private List<GameObject> rows = new List<GameObject>();

	public void InitPosition()
	{
		content.anchoredPosition = Vector2.zero;
	}

	public void Initialize(List<RankingPopup.RankInfo> list, RankingPopup.SubState state)
	{
		foreach (GameObject row in rows)
			Destroy(row);
		rows.Clear();
		infos = list != null ? new List<RankingPopup.RankInfo>(list) : new List<RankingPopup.RankInfo>();

		string myCaUid = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		foreach (RankingPopup.RankInfo info in infos)
		{
			GameObject row = Instantiate(prefabRow, content, false);
			row.SetActive(true);
			bool isUser = info.ca_uid == myCaUid;
			row.GetComponent<ListItemsFriendRank>().SetItem(info.rank, info.fb_uid, isUser ? "You" : info.fname, info.value,
				state == RankingPopup.SubState.CRYSTAL ? 4 : 0, isUser);
			RankingPopup.RankInfo target = info;
			row.GetComponentInChildren<Button>(true).onClick.AddListener(() => SendLife(target));
			rows.Add(row);
			UpdateLifeButton(info.ca_uid);
		}
		InitPosition();
	}

	/// <summary>
	/// The row's send-life button works only for a friend who can receive a life now.
	/// </summary>
	public void UpdateLifeButton(string ca_uid)
	{
		int index = infos.FindIndex(x => x.ca_uid == ca_uid);
		if (index < 0 || index >= rows.Count)
			return;

		RankingPopup.RankInfo info = infos[index];
		bool canSend = !string.IsNullOrEmpty(info.fb_uid) && info.ca_uid != Singleton<NetworkManager>.Instance.userInfo.ca_uid
			&& info.life_remain_time <= 0 && Singleton<NetworkManager>.Instance.friendsList != null
			&& Singleton<NetworkManager>.Instance.friendsList.Exists(f => f.ca_uid == info.ca_uid);
		rows[index].GetComponentInChildren<Button>(true).interactable = canSend;
	}

	void SendLife(RankingPopup.RankInfo info)
	{
		if (Singleton<NetworkManager>.Instance.isNetWorking || info.life_remain_time > 0)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		Singleton<NetworkManager>.Instance.LifeSendNetwork(info.ca_uid, () => PopupSingleton<RankingPopup>.Instance.OnSendLifeSuccess(info.ca_uid, 0));
	}
}
