/// <summary>
/// Kinds of board tiles, as the level data numbers them (0 is a plain tile).
/// </summary>
public class TileObjectDefine
{
	public enum TileType
	{
		Sand_Tile_Lv1 = 1,
		Sand_Tile_Lv2,
		Sand_Tile_Lv3,
		Sand_Tile_Lv4,
		Sand_Tile_RED_Lv1,
		Sand_Tile_ORANGE_Lv1,
		Sand_Tile_YELLOW_Lv1,
		Sand_Tile_GREEN_Lv1,
		Sand_Tile_BLUE_Lv1,
		Sand_Tile_PURPLE_Lv1,
		Sand_Tile_PINK_Lv1,
		Pogo_Tile_Sand_level1,
		Pogo_Tile_Sand_level2,
		Pogo_Tile_Sand_RED_Lv1,
		Pogo_Tile_Sand_ORANGE_Lv1,
		Pogo_Tile_Sand_YELLOW_Lv1,
		Pogo_Tile_Sand_GREEN_Lv1,
		Pogo_Tile_Sand_BLUE_Lv1,
		Pogo_Tile_Sand_PURPLE_Lv1,
		Pogo_Tile_Sand_PINK_Lv1,
	}
}
