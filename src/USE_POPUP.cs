/// <summary>
/// Popup ids registered to open before the coin shop.
/// </summary>
public enum USE_POPUP
{
	EVENT_SALE = 83,
}
