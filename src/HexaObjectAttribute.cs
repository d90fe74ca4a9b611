using UnityEngine;

/// <summary>
/// What a board block is and where it stands. A coloured block can be matched; an obstacle block
/// (isObstacle) stands alone and only breaks from hits, and an obstacle type on a coloured block is
/// a cover that takes the hits in its place. obstacleLayer is how many hits the obstacle still
/// takes.
/// </summary>
public class HexaObjectAttribute : MonoBehaviour
{
	public int x;
	public int y;
	public HexaObjectDefine.BlockType blockType;
	public HexaObjectDefine.ColorType colorType;
	public HexaObjectDefine.ObstacleType obstacleType;
	public int obstacleLayer;
	public int modeIndex;
	public bool isObstacle;
	public bool isSwappable = true;
	public bool isShufflable = true;
	public bool isDroppable = true;
	public bool isRandomBox;

	public bool isRemoveAble
	{
		get { return !isObstacle && (int)colorType >= 1 && (int)colorType <= 7; }
	}

	public bool isSpecial
	{
		get { return blockType != HexaObjectDefine.BlockType.Normal && !isRandomBox; }
	}
}
