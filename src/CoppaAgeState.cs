/// <summary>
/// The player's age group; -1 to 1 are saved on the device. Under 13 is under the age limit.
/// </summary>
public enum CoppaAgeState
{
	UNKNOWN = -1,
	UNDER = 0,
	OVER = 1,
	UNDER_LIMIT = UNDER,
}
