public partial class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// Event mission kinds as the server's mission type numbers them (as EventMission.eMissionType).
	/// </summary>
	public enum eMissionType
	{
		CLEAR_LEVEL = 0,
		COLLECT_MEDAL = 1,
		REQUEST_LIFE = 2,
		CLEAR_TREASURE_LEVEL = 3,
		SHARE = 4,
		EARN_CRYSTAL_TROPHY = 5,
	}
}
