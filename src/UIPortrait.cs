using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's profile picture: the Facebook picture of fb_uid (cached by id once fetched), or the
/// default picture for a player without one.
/// </summary>
public class UIPortrait : MonoBehaviour
{
	public RawImage imgPortrait;

	private string uid;

	public void Initialize(string fb_uid)
	{
		uid = fb_uid;
		imgPortrait.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
		if (string.IsNullOrEmpty(fb_uid) || fb_uid == "0")
			return;

		Texture2D cached;
		if (Singleton<NetworkManager>.Instance.userPictureDictionary.TryGetValue(fb_uid, out cached))
		{
			imgPortrait.texture = cached;
			return;
		}

		Singleton<NetworkManager>.Instance.GetImage(fb_uid, texture =>
		{
			// A late reply for a portrait since given another player is dropped.
			if (this == null || texture == null || uid != fb_uid)
				return;
			imgPortrait.texture = texture;
			Singleton<NetworkManager>.Instance.userPictureDictionary[fb_uid] = texture;
		});
	}
}
