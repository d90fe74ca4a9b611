/// <summary>
/// What a cell gets when a block drops in: the block kind, its colour (None: chosen on drop), the
/// obstacle on it and the game mode it belongs to.
/// </summary>
public class DropObjectType
{
	public HexaObjectDefine.BlockType blockType;
	public HexaObjectDefine.ColorType colorType;
	public HexaObjectDefine.ObstacleType obstacleType;
	public int modeIndex;
}
