using UnityEngine;

/// <summary>
/// Build information: a release Android build.
/// </summary>
public class Version_TP : Singleton<Version_TP>
{
	protected Version_TP() { }

	public bool isDevVersion = false;
	public bool isAmazon = false;
	// "android", "iOS" or "aws"
	public string Device_Text = "android";
	// version code, compared with the server's force-update version
	public int versionAndroid = 1;
	public string versionString = "1.0.0";
}
