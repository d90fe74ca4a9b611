/// <summary>
/// Weekly league tiers, as userInfo.league_type numbers them (0 is the beginner league).
/// </summary>
public class League
{
	public enum Type
	{
		None = 0,
		Bronze,
		Silver,
		Gold,
		Diamond,
	}
}
