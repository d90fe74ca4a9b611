namespace EventMission
{
	/// <summary>
	/// Event mission kinds; 0 to 5 are the server's mission type.
	/// </summary>
	public enum eMissionType
	{
		UNKNOWN = -1,
		CLEAR_NEW_LEVEL = 0,
		COLLECT_MEDAL = 1,
		REQUEST_LIFE = 2,
		CLEAR_TREASURE = 3,
		USE_SHARE = 4,
		EARN_CRYSTAL_TROPHY = 5,
	}
}
