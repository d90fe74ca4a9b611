/// <summary>
/// Mode of the last level played, reported by name.
/// </summary>
public enum PlayType
{
	NONE,
	NORMAL,
	TREASURE,
	CHAMPION,
}
