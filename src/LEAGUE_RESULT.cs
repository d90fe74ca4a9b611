/// <summary>
/// The server's league_result.
/// </summary>
public enum LEAGUE_RESULT
{
	DEMOTION = -1,
	STAY = 0,
	PROMOTION = 1,
}
