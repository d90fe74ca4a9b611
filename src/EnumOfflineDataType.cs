/// <summary>
/// Kinds of play kept offline for game_offline_sync, keyed by name.
/// </summary>
public enum EnumOfflineDataType
{
	game_start,
	item_use,
}
