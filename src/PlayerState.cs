/// <summary>
/// The player's place in the champion league.
/// </summary>
public enum PlayerState
{
	UNKONWN,
	NOT_QUALIFIED,
	NOT_QUALIFIED_LAST_STAGE,
	QUALIFIED_NOT_JOINED,
	QUALIFIED_JOINED,
}
