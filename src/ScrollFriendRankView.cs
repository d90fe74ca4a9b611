using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friends' best scores on one level, best first, as rows of ListItemsFriendRank under content.
/// The ranking comes from the level ranking cache (fetched once per level), padded with the built-in
/// friends when fewer than three are known.
/// </summary>
public class ScrollFriendRankView : MonoBehaviour
{
	public GameObject prefabItem;
	public Transform content;

	private List<GameObject> items = new List<GameObject>();

	public void SetLevel(int level)
	{
		Clear();
		if (GameDataManager.LevelRnakingManager != null)
			GameDataManager.LevelRnakingManager.SetFriendList(level, Fill);
	}

	void Fill(List<GameRank_Json> list)
	{
		if (this == null || list == null)
			return;

		Clear();
		UserInfo_Jons me = Singleton<NetworkManager>.Instance.userInfo;
		for (int i = 0; i < list.Count; i++)
		{
			GameRank_Json rank = list[i];
			bool isUser = me != null && !string.IsNullOrEmpty(rank.ca_uid) && rank.ca_uid == me.ca_uid;
			GameObject go = Instantiate(prefabItem, content, false);
			go.SetActive(true);
			go.GetComponent<ListItemsFriendRank>().SetItem(i + 1, rank.fb_uid, isUser ? "You" : FriendName(rank.fb_uid), rank.nBestScore, rank.star_point, isUser);
			items.Add(go);
		}
	}

	static string FriendName(string fb_uid)
	{
		List<UserInfo_Jons> friends = Singleton<NetworkManager>.Instance.friendsList;
		UserInfo_Jons friend = friends != null && fb_uid != null ? friends.Find(f => f.fb_uid == fb_uid) : null;
		if (friend == null)
			return fb_uid;
		return string.IsNullOrEmpty(friend.fname) ? friend.name : friend.fname;
	}

	void Clear()
	{
		for (int i = 0; i < items.Count; i++)
			Destroy(items[i]);
		items.Clear();
	}

	/// <summary>
	/// Drops the pending ranking callback, so a late reply does not fill a closed popup.
	/// </summary>
	public void OnClose()
	{
		if (GameDataManager.LevelRnakingManager != null)
			GameDataManager.LevelRnakingManager.ClearOnCompleteEvent();
		Clear();
	}
}
