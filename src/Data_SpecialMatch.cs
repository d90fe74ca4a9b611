using System.Collections.Generic;

/// <summary>
/// A match that makes a special block: its kind and colour, the cell it appears on and the blocks
/// that formed it.
/// </summary>
public class Data_SpecialMatch
{
	public int posX;
	public int posY;
	public List<HexaObject> sourceBlocks;
	public HexaObjectDefine.ColorType specialMatchColorType;
	public HexaObjectDefine.BlockType specialMatchType;
}
