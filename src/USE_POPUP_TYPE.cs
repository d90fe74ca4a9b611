/// <summary>
/// Scenes where an offer opens before the coin shop.
/// </summary>
public enum USE_POPUP_TYPE
{
	ALL,
	LOBBY_ONLY,
}
