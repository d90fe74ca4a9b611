namespace EventMission
{
	/// <summary>
	/// Popup ids a mission's "go" button queues: the level popup, the treasure level popup, the
	/// stage map, the life shop and the share intro.
	/// </summary>
	public static class PopupType
	{
		public const int GAME_BOARD = 1;
		public const int LIFE_POPUP = 7;
		public const int MEDAL_MAP = 47;
		public const int TREASURE_MAP = 51;
		public const int SHARE_OR_CONNECT = 77;
	}
}
