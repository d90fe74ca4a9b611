using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's picture on a level ball of the map: the Facebook picture of uidString, or one of the
/// stand-in pictures for a non-player character.
/// </summary>
public class FriendsPicture : MonoBehaviour
{
	public RawImage userPic;

	public string uidString { get; set; }

	public void SetUserImage()
	{
		if (string.IsNullOrEmpty(uidString))
			return;

		// Textures are cached per uid in NetworkManager; a miss is fetched and then cached.
		if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString))
		{
			userPic.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[uidString];
		}
		else
		{
			string uid = uidString;
			Singleton<NetworkManager>.Instance.GetImage(uid, texture =>
			{
				if (texture == null)
					return;
				if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uid))
					Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uid, texture);
				// The pooled picture may have been given another friend meanwhile.
				if (this != null && uidString == uid)
					userPic.texture = texture;
			});
		}
	}

	public void SetNPCImage(int idx)
	{
		uidString = null;
		userPic.texture = Singleton<ImageManager>.Instance.DummyImage[idx];
	}
}
