/// <summary>
/// Start-booster item ids.
/// </summary>
public enum ITEM_DEFINE
{
	UFO = 6,
	TURTLES = 7,
	MOVEPLUSPLUS = 8,
}
