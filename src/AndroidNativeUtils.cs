/*
 * Static bridge to Android Java helper classes through Unity's AndroidJavaClass. Each call runs
 * only on an Android player, opens the Java class, calls one static Java method and disposes the
 * handle. On other platforms the calls do nothing.
 */
using UnityEngine;
public class AndroidNativeUtils
{
	
	private const string CLASS_NAME = "com.dorteria.androidutils.AndroidNativeUtils";
	public static string SENDER_ID = "YOUR_SENDER_ID";


	private static GameObject _receiver;

	public static void Initialize()
	{
	}

	public static void CheckFBPushOpen()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
			{
				jc.CallStatic("ResumeEvent");
			}
		}
	}

	public static void SendToFacebookPushToken(string token)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
			{
				jc.CallStatic("SendToFacebookPushToken", token);
			}
		}
	}

	public static void ShowToast(string message)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.dorteria.androidutils.Util"))
			{
				jc.CallStatic("showToast", message);
			}
		}
	}

	/// <summary>
	/// The value is whatever the Java getMediaVolume returns; the 0 used off Android cannot be told
	/// apart from a zero volume reported on a device.
	/// </summary>
	public static int GetMediaVolume()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
			{
				return jc.CallStatic<int>("getMediaVolume");
			}
		}
		else
		{
			return 0;
		}
	}
}
