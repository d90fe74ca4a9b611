/// <summary>
/// Kinds of goods the earn effect (GoodsEarnManager.ShowEarnEffect) flies to the top bar.
/// </summary>
public class Goods
{
	public enum Type
	{
		NONE = -1,
		COIN,
		HEART,
		MEDAL,
		PUNCH_GUN,
		SAND_SHOVEL,
		CROSS_DART,
		NET_GUN,
		UFO,
		TURTLE,
		MOVE_3,
		SCISSORS
	}
}
