using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Dev map tool: a left click paints the selected tile type on a board cell or marks a drop point,
/// a right click clears the cell, and Ctrl+S saves the map to a text file.
/// </summary>
public class MapToolManager : Singleton<MapToolManager>
{
	protected MapToolManager() { }

	public int selectTileType = 1;
	public string mapFileName = "maptool_map.txt";

	// "x,y" -> tile type, and the cells that are drop points
	private Dictionary<string, int> tiles = new Dictionary<string, int>();
	private HashSet<string> dropPoints = new HashSet<string>();

	public void ClickMapTile(GameObject cell)
	{
		MapBoardInput input = cell.GetComponent<MapBoardInput>();
		if (input == null)
		{
			return;
		}
		tiles[input.x + "," + input.y] = selectTileType;
		Log(string.Format("Tile ({0},{1}) = {2}", input.x, input.y, selectTileType));
	}

	public void ClickMapBoardDropInput(GameObject cell)
	{
		MapBoardDropInput input = cell.GetComponent<MapBoardDropInput>();
		if (input == null)
		{
			return;
		}
		dropPoints.Add(input.x + "," + input.y);
		Log(string.Format("Drop point ({0},{1})", input.x, input.y));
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
	/// One line a cell: "x,y,type" for tiles, "x,y,drop" for drop points.
	/// </summary>
	public void SaveMap()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, int> tile in tiles)
		{
			sb.AppendLine(tile.Key + "," + tile.Value);
		}
		foreach (string drop in dropPoints)
		{
			sb.AppendLine(drop + ",drop");
		}

		string path = Path.Combine(Application.persistentDataPath, mapFileName);
		File.WriteAllText(path, sb.ToString());
		Log("Saved " + path);
	}

	public void Log(string message)
	{
		Debug.Log("[MapTool] " + message);
	}
}
