/// <summary>
/// Lobby popup ids queued by value; POPUP_FORCE_START_LEVEL opens the level popup for
/// GameGlobalData.NowPlayLevel.
/// </summary>
public enum Popup
{
	POPUP_FORCE_START_LEVEL = 1,
}
