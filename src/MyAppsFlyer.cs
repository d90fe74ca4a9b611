/// <summary>
/// App-event step codes.
/// </summary>
public static class MyAppsFlyer
{
	/// <summary>
	/// Steps of the ranking popup event (SendAppEventRankingPopup).
	/// </summary>
	public enum eAppRankingPopup
	{
		TapClick = 1,
		Sharing = 2,
		GiveHeart = 3,
	}
}
