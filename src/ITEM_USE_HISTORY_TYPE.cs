/// <summary>
/// Slots of GameGlobalData's item-use counts, in item id order (ids 1 to 8, then 15).
/// </summary>
public enum ITEM_USE_HISTORY_TYPE
{
	MOVE_PACK,
	PUNCH_GUN,
	SHOVEL,
	DART,
	NET_GUN,
	SISSORS = 8,
}
