using UnityEngine;

/// <summary>
/// A board cell's tile: a plain tile, or sand and path tiles that the blocks removed on them clear.
/// </summary>
public class TileObject : MonoBehaviour
{
	public TileDataObject tileObjectAttribute;

	const int TutorialOrder = 99;

	public void Refresh()
	{
		gameObject.name = "Tile " + tileObjectAttribute.positionX + "," + tileObjectAttribute.positionY
			+ (tileObjectAttribute.tileType == 0 ? "" : " " + tileObjectAttribute.tileType);
	}

	/// <summary>
	/// Lifts the tile above the tutorial blocker.
	/// </summary>
	public void SetTutorialTile()
	{
		GetComponent<SpriteRenderer>().sortingOrder = TutorialOrder;
	}

	public void initTutorialTile()
	{
		GetComponent<SpriteRenderer>().sortingOrder = 0;
	}
}
