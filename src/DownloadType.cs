/// <summary>
/// Where a starter-pack offer was triggered (NetworkManager.CheckStarterPack).
/// </summary>
public enum DownloadType
{
	LOBBY_COIN_SHOP = 1,
}
