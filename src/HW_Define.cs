/// <summary>
/// League medal (honor point) definitions.
/// </summary>
public class HW_Define
{
	/// <summary>
	/// clear_type of leagueHonorPointInfo: 1 to 3 are the trophies, 4 the crystal.
	/// </summary>
	public enum CLEAR_DECISION
	{
		STRING = 5,
	}
}
