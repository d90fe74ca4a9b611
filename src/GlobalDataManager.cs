using System.Collections.Generic;

/// <summary>
/// Board state shared between the in-game managers: the blocks and tiles by position key, and which
/// in-game item button is armed.
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	protected GlobalDataManager() { }

	public Dictionary<string, HexaObject> BlockDataList = new Dictionary<string, HexaObject>();
	public Dictionary<string, TileObject> TileDataList = new Dictionary<string, TileObject>();

	public bool isStartDropBlock;

	public bool isPunchGunButton;
	public bool isSapButton;
	public bool isDartButton;
	public bool isNetButton;
	public bool isScssorsButton;
}
