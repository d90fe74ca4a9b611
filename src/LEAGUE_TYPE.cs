/// <summary>
/// userInfo.league_type: 0 is the beginner league, -1 no league.
/// </summary>
public enum LEAGUE_TYPE
{
	BABY = 0,
}
