/*
 * Fills one leaderboard row with the name, score, rank medal or number, frame, crystal, league
 * star and profile picture. Fixed uids use bundled dummy textures. Other uids come from
 * NetworkManager's picture cache or from a download, and SetPhotoFor matches each reply against
 * the uid the row currently holds, because the row can be refilled before the reply arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemsFriendRank : MonoBehaviour {

	public RawImage ImageProfile;
	public Text TextUserName;
	public Text TextScore;

	public GameObject ObjUserOtherRank;
	public GameObject ObjUserOtherRankText;
	public Text TextUserOtherRank;

	public GameObject[] ObjsRankMetal = new GameObject[3];	
	public GameObject[] ObjsRankMetalText = new GameObject[3];
	public GameObject iconCrystal;

	public Image UserFrameImage;

	public GameObject[] leagueRankStar = new GameObject[4];
	/// <summary>
	/// Holds the uid last passed to SetItem; SetPhotoFor compares each download reply against it.
	/// </summary>
	string uidString = null;


	public void SetItem(int rank, string fb_uid, string name, int score, int starPoint, bool isUser = false)
	{
		// Resetting to the default picture first keeps a refilled row from showing the previous
		// player's face while the new one loads.
		ImageProfile.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
		uidString = fb_uid;

        // Only the exact name "You" gets the highlight color.
        if(name == "You")
            TextUserName.color = new Color(1f, 0.807f, 0.007f);
		TextUserName.text = name;
		TextScore.text = GameUtils.GetCurrencyNumberString(score);

		TextUserOtherRank.text = rank.ToString();

		// The frame uses index 1 for the player, 2 for others with more than 3 star points, and 0
		// otherwise.
		if (isUser)
			UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage [1];
		else {
			if (starPoint > 3)
				UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage [2];
			else
				UserFrameImage.sprite = Singleton<ImageManager>.Instance.userFrameImage [0];
		}

		// Ranks 1 to 3 show medal rank-1 (rank 2 → medal 1) and hide the numeric rank. A rank of 0
		// or below also lands here and leaves every medal hidden.
		if(rank <= 3)
		{
			ObjUserOtherRank.SetActive(false);
			ObjUserOtherRankText.SetActive(false);
            for(int i = 0; i<ObjsRankMetal.Length; ++i)
			{
				if(rank-1 == i)
				{
					ObjsRankMetal[i].SetActive(true);
					ObjsRankMetalText[i].SetActive(true);
				}
				else
				{
					ObjsRankMetal[i].SetActive(false);
					ObjsRankMetalText[i].SetActive(false);
				}
			}
		}
		else
		{
			ObjUserOtherRank.SetActive(true);
			ObjUserOtherRankText.SetActive(true);
			for(int i = 0; i<ObjsRankMetal.Length; ++i)
			{
				ObjsRankMetal[i].SetActive(false);
				ObjsRankMetalText[i].SetActive(false);
			}
		}

		// The crystal follows the same "more than 3 star points" rule as the frame.
		if (starPoint > 3)
			iconCrystal.SetActive(true);
		else
			iconCrystal.SetActive(false);

		if(fb_uid != null)
		{
			//fb_uid라는 커스텀 이지만 편의상 이벤트 이후에도 dummyfriend를 위해 fb_uid를 사용
			if (fb_uid == "Oris")  //오리스
			{
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[2]; 

			} 
			else if (fb_uid == "Pete")  //피트
			{
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[3];  
			}
			else if (fb_uid == "Gretel") //그레텔
			{ 
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[1];
			}
			else if (fb_uid == "Welrolin") //조이스
			{ 
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0]; 
			}  
			else if (fb_uid == "Coco") //코코
			{ 
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[5];
			}
			else if (fb_uid == "Andrew")
			{ 
				ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[4];
			} 
			else {

				if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey (fb_uid)) {
					ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary [fb_uid];
				} else {
					// Copying the uid into requestUid ties the reply to the uid that was asked
					// for, not to whatever uidString holds later.
					string requestUid = fb_uid;
					Singleton<NetworkManager>.Instance.GetImage (fb_uid, new NetworkManager.ResponseImgDelegate (texture => SetPhotoFor (requestUid, texture)));
				}

				// Stars appear only when online, leagues are included and the player has reached
				// the league start level. A league_type from 1 to 4 shows star index type-1, so 3
				// → leagueRankStar[2]. The player's row reads the player's own league; other rows
				// look up the friend by fb_uid.
				if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable && Singleton<NetworkManager>.Instance.includeLeague && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.leagueStartLevel) {
					if (isUser && Singleton<NetworkManager>.Instance.userInfo.league_type > 0) {
						switch (Singleton<NetworkManager>.Instance.userInfo.league_type) {
						case 1:
							leagueRankStar [0].gameObject.SetActive (true);
							break;
						case 2:
							leagueRankStar [1].gameObject.SetActive (true);
							break;
						case 3:
							leagueRankStar [2].gameObject.SetActive (true);
							break;
						case 4:
							leagueRankStar [3].gameObject.SetActive (true);
							break;
						}
					} else if (Singleton<NetworkManager>.Instance.friendsList.Find (Item => Item.fb_uid == fb_uid) != null && Singleton<NetworkManager>.Instance.friendsList.Find (Item => Item.fb_uid == fb_uid).league_type > 0) {
						switch (Singleton<NetworkManager>.Instance.friendsList.Find (Item => Item.fb_uid == fb_uid).league_type) {
						case 1:
							leagueRankStar [0].gameObject.SetActive (true);
							break;
						case 2:
							leagueRankStar [1].gameObject.SetActive (true);
							break;
						case 3:
							leagueRankStar [2].gameObject.SetActive (true);
							break;
						case 4:
							leagueRankStar [3].gameObject.SetActive (true);
							break;
						}
					}
				}
					}
		}
		else
		{
			// Rows with no uid go through the name-based lookup instead.
			FindImageDummyFriendsProfile(name);
		}
		
	}

	/// <summary>
	/// Shows the picture and caches it under the uid the row holds; a download reply goes through
	/// SetPhotoFor, since it can arrive after the row is reused.
	/// </summary>
	void SetPhoto(Texture2D texture)
	{
		ImageProfile.texture = texture;

		if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey (uidString)) {
			Singleton<NetworkManager>.Instance.userPictureDictionary.Add (uidString, texture);
		}

	}

	/// <summary>
	/// A reply for the row's current uid is displayed and cached. A stale reply is only cached, so
	/// the picture can be reused later without overwriting what the row now shows.
	/// </summary>
	private void SetPhotoFor(string requestUid, Texture2D texture)
	{
		if (requestUid == uidString) {
			SetPhoto (texture);
			return;
		}
		// The key check stops a repeated reply from adding the same uid twice.
		if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey (requestUid)) {
			Singleton<NetworkManager>.Instance.userPictureDictionary.Add (requestUid, texture);
		}
	}

	private void FindImageDummyFriendsProfile(string name)
	{
	}

}
