/// <summary>
/// What coins were spent on, reported by name in the coin-consume app event.
/// </summary>
public enum COIN_CONSUME_SUBCATEGORY
{
	MOVE_PLUS,
	PUNCH_GUN,
	SAND_SHOVEL,
	CROSS_DART,
	NET_GUN,
	SPECIAL_UFO,
	SPECIAL_TURTLE,
	SPECIAL_MOVE_PLUS_3,
	SCISSORS,
	LIFE,
	LEVEL_AD_BOOSTER,
	PREMIUM_GACHA,
}
