/// <summary>
/// In-game items that can be aimed on the board.
/// </summary>
public class IngameItemActiveManager
{
	public enum ITEM_TYPE
	{
		ITEM_NONE = 0,
		ITEM_PUNCH_GUN,
		ITEM_SAND_SHOVEL,
		ITEM_CROSS_DART,
		ITEM_NET_GUN,
		ITEM_Scissors,
	}
}
