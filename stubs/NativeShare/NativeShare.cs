// Stand-in for the native share plugin (global NativeShare): the share sheet is logged and reports Shared on a later frame.
using System;
using UnityEngine;

public static class NativeShare
{
	public enum SharingResult { Unknown, Shared, Sent, Canceled, Selected, NotChosen, ShowDialog, Claimed, Delegate, Success, ERROR, InternalError, NetworkFail, ImageLoadError }

	public static event Action<SharingResult> OnShareCompleted;

	public static void ShareTexture(Texture2D texture, string socialText, string smsText, string url) =>
		Share("image " + (texture != null ? texture.name + " " + texture.width + "x" + texture.height : "(none)") + ", text \"" + socialText + "\" / \"" + smsText + "\" " + url);

	public static void ShareText(string socialText, string smsText, string url) => Share("text \"" + socialText + "\" / \"" + smsText + "\" " + url);

	static void Share(string what)
	{
		Debug.Log("[NativeShare stand-in] share " + what);
		StandIns.Later.Run(() => OnShareCompleted?.Invoke(SharingResult.Shared));
	}
}
