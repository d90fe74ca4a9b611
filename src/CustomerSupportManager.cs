using UnityEngine;

/// <summary>
/// Opens the customer support pages in the browser.
/// </summary>
public static class CustomerSupportManager
{
	const string HELP_CENTER_URL = "https://support.example/help";
	const string SUPPORT_REQUEST_URL = "https://support.example/request?ca_uid=";

	public static void ShowHelpCenter()
	{
		Application.OpenURL(HELP_CENTER_URL);
	}

	public static void ShowSupportRequest()
	{
		Application.OpenURL(SUPPORT_REQUEST_URL + GameGlobalData.ca_uid);
	}
}
