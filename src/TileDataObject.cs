/// <summary>
/// One board cell of the level data: its position and tile kind (0 is a plain tile, the others are
/// sand or path tiles to clear). A tile object keeps it as its attribute.
/// </summary>
public class TileDataObject
{
	public TileObjectDefine.TileType tileType;
	public int positionX;
	public int positionY;
}
