/// <summary>
/// Sorting orders of in-game UI raised over the popup blocker.
/// </summary>
public static class SortingLayerDefine
{
	public const int COIN_SHOP_BTN = 4;
}
