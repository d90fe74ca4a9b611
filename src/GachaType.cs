/// <summary>
/// Kinds of gacha draw, sent as set_gacha's flag.
/// </summary>
public enum GachaType
{
	NONE = 0,
	FREE_GACHA = 1,
	PAY_GACHA = 2,
	REWARD_FREE_PREMIUM = 3,
}
