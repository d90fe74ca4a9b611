/// <summary>
/// The remove-ads offer: its package and coin products (server options remove_ad_pid and
/// remove_ad_cid, else the starter package and the first coin pack) and its once-a-day key.
/// </summary>
public static class RemoveAdInfo
{
	public const int DEFAULT_PID = 1;
	public const int DEFAULT_CID = 1;
	public const string ONCE_PER_DAY_POPUP_KEY = "RemoveAdPopup";

	public static int pid = DEFAULT_PID;
	public static int cid = DEFAULT_CID;
}
