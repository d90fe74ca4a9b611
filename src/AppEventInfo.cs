using UnityEngine;

/// <summary>
/// State kept for app events across scenes: the time spent in each place, and the last finished
/// league with the league icon taps counted on the device.
/// </summary>
public static class AppEventInfo
{
	public static TimeSpent timeSpent = new TimeSpent();
	public static LeagueFinished leagueFinished = new LeagueFinished();

	/// <summary>
	/// Saved in PlayerPrefs; "N/A" until a league result has been saved.
	/// </summary>
	public class LeagueFinished
	{
		private const string KEY_LEAGUE = "AppEvent_FinishedLeague";
		private const string KEY_RANK = "AppEvent_FinishedLeagueRank";
		private const string KEY_MEDAL = "AppEvent_FinishedLeagueMedal";
		private const string KEY_ICON_CLICK = "AppEvent_LeagueIconClick";

		public string FinishedLeague { get { return PlayerPrefs.GetString(KEY_LEAGUE, "N/A"); } }
		public string LeagueRank { get { return PlayerPrefs.GetString(KEY_RANK, "N/A"); } }
		public string Medal { get { return PlayerPrefs.GetString(KEY_MEDAL, "N/A"); } }

		public int IconClickCount()
		{
			return PlayerPrefs.GetInt(KEY_ICON_CLICK, 0);
		}

		public void IncreaseIconClickCount()
		{
			PlayerPrefs.SetInt(KEY_ICON_CLICK, IconClickCount() + 1);
		}

		public void SaveToDevice(int league, int rank, int medal)
		{
			PlayerPrefs.SetString(KEY_LEAGUE, league.ToString());
			PlayerPrefs.SetString(KEY_RANK, rank.ToString());
			PlayerPrefs.SetString(KEY_MEDAL, medal.ToString());
		}
	}
}
