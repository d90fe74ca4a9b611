using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dev map tool: a left click paints the selected block on a board cell or a drop cell (an extra block
/// dropping into that column), a right click clears the cell, and Ctrl+S saves the board as a level in
/// the form GamePlay reads from GameGlobalData.mapToolData, to play it there.
/// </summary>
public class MapToolManager : Singleton<MapToolManager>
{
	protected MapToolManager() { }

	public int selectBlockType;
	public int selectColorType = 1;
	public string mapFileName = "maptool_map.txt";

	// "x,y" -> the block painted there, on the board and on the drop cells
	private Dictionary<string, BlockDataObject> tiles = new Dictionary<string, BlockDataObject>();
	private Dictionary<string, BlockDataObject> dropPoints = new Dictionary<string, BlockDataObject>();

	/// <summary>
	/// The block a left click paints (a palette button).
	/// </summary>
	public void SelectBlock(int blockType, int colorType)
	{
		selectBlockType = blockType;
		selectColorType = colorType;
	}

	public void ClickMapTile(GameObject cell)
	{
		MapBoardInput input = cell.GetComponent<MapBoardInput>();
		if (input == null)
		{
			return;
		}
		tiles[input.x + "," + input.y] = Paint(cell, input.x, input.y);
		Log(string.Format("Tile ({0},{1}) = {2} {3}", input.x, input.y, selectBlockType, selectColorType));
	}

	public void ClickMapBoardDropInput(GameObject cell)
	{
		MapBoardDropInput input = cell.GetComponent<MapBoardDropInput>();
		if (input == null)
		{
			return;
		}
		dropPoints[input.x + "," + input.y] = Paint(cell, input.x, input.y);
		Log(string.Format("Drop point ({0},{1}) = {2} {3}", input.x, input.y, selectBlockType, selectColorType));
	}

	// The selected block as a level record, shown on the cell as its child.
	BlockDataObject Paint(GameObject cell, int x, int y)
	{
		DespawnChild(cell);
		new GameObject((HexaObjectDefine.BlockType)selectBlockType + " " + selectColorType).transform.SetParent(cell.transform, false);
		return new BlockDataObject
		{
			blockType = (short)selectBlockType,
			colorType = (short)selectColorType,
			positionX = (short)x,
			positionY = (short)y,
			isSwappable = true,
			isShufflable = selectBlockType == 0,
			isDroppable = true,
		};
	}

	/// <summary>
	/// Removes what was placed on the cell: its child objects and its map entries.
	/// </summary>
	public void DespawnChild(GameObject cell)
	{
		if (cell == null)
		{
			return;
		}
		foreach (Transform child in cell.transform)
		{
			Destroy(child.gameObject);
		}

		MapBoardInput tile = cell.GetComponent<MapBoardInput>();
		if (tile != null)
		{
			tiles.Remove(tile.x + "," + tile.y);
		}
		MapBoardDropInput drop = cell.GetComponent<MapBoardDropInput>();
		if (drop != null)
		{
			dropPoints.Remove(drop.x + "," + drop.y);
		}
	}

	/// <summary>
	/// The board as a level record (block_data, and block_data_add a row of drop cells, entry x for column x),
	/// saved to a file and handed to GamePlay.
	/// </summary>
	public void SaveMap()
	{
		int rows = dropPoints.Count == 0 ? 0 : dropPoints.Values.Max(d => d.positionY) + 1;
		JSONObject level = new JSONObject(JSONObject.Type.OBJECT);
		level.AddField("block_data", string.Join("^", tiles.Values.Select(BlockDataObject.Serialize)));
		level.AddField("tile_data", "");
		level.AddField("block_data_add", string.Join("|", Enumerable.Range(0, rows).Select(y => string.Join("^",
			Enumerable.Range(0, ObjectUtils.BoardWidth).Select(x => dropPoints.TryGetValue(x + "," + y, out BlockDataObject b) ? BlockDataObject.Serialize(b) : "")))));
		// The rest as level 1 has it: its moves, star points, drop table and goal.
		level.AddField("is_drop", "1");
		level.AddField("moves", "20");
		level.AddField("star_point_1", "1000");
		level.AddField("star_point_2", "2500");
		level.AddField("star_point_3", "4000");
		level.AddField("drop_rate", "1_25^2_25^3_25^4_25");
		level.AddField("random_data", "");
		level.AddField("game_mode", 1);
		level.AddField("collect_data", "0_1_0_12");
		GameGlobalData.mapToolData = level.ToString();

		string path = Path.Combine(Application.persistentDataPath, mapFileName);
		File.WriteAllText(path, GameGlobalData.mapToolData);
		Log("Saved " + path);
	}

	public void Log(string message)
	{
		Debug.Log("[MapTool] " + message);
	}
}
