using System;
using System.Collections.Generic;

/// <summary>
/// Reads the cell strings of a level record. Records are separated by '^' and their fields by '_':
/// - block_data: one BlockDataObject record (Base64) a cell;
/// - block_data_add: rows separated by '|' of extra drops, entry j of a row falling in column j
///   (an empty entry: nothing for that column);
/// - tile_data: "x_y_tileType" a cell with a tile other than a plain one (0);
/// - collect_data: "blockType_colorType_obstacleType_count" a goal;
/// - drop_rate: "color_rate" or "color_rate_blockType_obstacleType" an entry, one group for every
///   column or a group a column separated by '|';
/// - random_data: the chance in percent that a dropped block is a mystery box, then
///   "blockType_obstacleType" an outcome of the box;
/// - fence_data: "x_y_direction" a fence between a cell and its neighbour (ObjectUtils.PositionType).
/// </summary>
public class DataParsingManager : Singleton<DataParsingManager>
{
	protected DataParsingManager() { }

	static readonly char[] RECORD = { '^' };
	static readonly char[] FIELD = { '_' };
	static readonly char[] GROUP = { '|' };

	static string[] Records(string text)
	{
		return string.IsNullOrEmpty(text) ? new string[0] : text.Split(RECORD, StringSplitOptions.RemoveEmptyEntries);
	}

	static int[] Fields(string record)
	{
		return Array.ConvertAll(record.Split(FIELD, StringSplitOptions.RemoveEmptyEntries), int.Parse);
	}

	public List<BlockDataObject> ConvertTextToBlockDataObjectList(string text)
	{
		List<BlockDataObject> list = new List<BlockDataObject>();
		foreach (string record in Records(text))
		{
			list.Add(BlockDataObject.DeSerialize(record));
		}
		return list;
	}

	public List<List<BlockDataObject>> ConvertTextToExtraBlockDataObjectList(string text)
	{
		List<List<BlockDataObject>> rows = new List<List<BlockDataObject>>();
		if (string.IsNullOrEmpty(text))
		{
			return rows;
		}
		foreach (string row in text.Split(GROUP, StringSplitOptions.RemoveEmptyEntries))
		{
			List<BlockDataObject> list = new List<BlockDataObject>();
			foreach (string record in row.Split(RECORD))
			{
				list.Add(record.Length == 0 ? null : BlockDataObject.DeSerialize(record));
			}
			rows.Add(list);
		}
		return rows;
	}

	public List<TileDataObject> ConvertTextToTileDataObjectList(string text)
	{
		List<TileDataObject> list = new List<TileDataObject>();
		foreach (string record in Records(text))
		{
			int[] f = Fields(record);
			list.Add(new TileDataObject { positionX = f[0], positionY = f[1], tileType = (TileObjectDefine.TileType)f[2] });
		}
		return list;
	}

	public List<CollectObject> ConvertCollectObjectString(string text)
	{
		List<CollectObject> list = new List<CollectObject>();
		foreach (string record in Records(text))
		{
			int[] f = Fields(record);
			list.Add(new CollectObject { collectObjectType = MakeType(f[0], f[1], f[2]), count = f[3] });
		}
		return list;
	}

	/// <summary>
	/// The drop table of each column group; the colours each group can drop go to
	/// GameGlobalData.dropAbleColor.
	/// </summary>
	public List<List<GameManager.DropPoint>> ConvertDropRateString(string text)
	{
		List<List<GameManager.DropPoint>> groups = new List<List<GameManager.DropPoint>>();
		GameGlobalData.dropAbleColor = new List<List<int>>();
		foreach (string group in (text ?? string.Empty).Split(GROUP, StringSplitOptions.RemoveEmptyEntries))
		{
			List<GameManager.DropPoint> points = new List<GameManager.DropPoint>();
			List<int> colors = new List<int>();
			foreach (string record in Records(group))
			{
				int[] f = Fields(record);
				points.Add(new GameManager.DropPoint { dropObjectType = MakeType(f.Length > 2 ? f[2] : 0, f[0], f.Length > 3 ? f[3] : 0), rate = f[1] });
				if (f[1] > 0 && !colors.Contains(f[0]))
				{
					colors.Add(f[0]);
				}
			}
			groups.Add(points);
			GameGlobalData.dropAbleColor.Add(colors);
		}
		return groups;
	}

	/// <summary>
	/// The mystery box outcomes; rate gets the chance in percent that a dropped block is a box.
	/// </summary>
	public List<DropObjectType> ConvertRandomDataString(string text, out int rate)
	{
		List<DropObjectType> list = new List<DropObjectType>();
		string[] records = Records(text);
		rate = records.Length > 0 ? int.Parse(records[0]) : 0;
		for (int i = 1; i < records.Length; i++)
		{
			int[] f = Fields(records[i]);
			list.Add(MakeType(f[0], 0, f.Length > 1 ? f[1] : 0));
		}
		return list;
	}

	/// <summary>
	/// Fences as "x_y_direction" keys, both sides of each.
	/// </summary>
	public HashSet<string> ConvertFenceString(string text)
	{
		HashSet<string> fences = new HashSet<string>();
		foreach (string record in Records(text))
		{
			int[] f = Fields(record);
			DataPos other = ObjectUtils.Instance.GetPositionType(f[0], f[1], (ObjectUtils.PositionType)f[2]);
			fences.Add(f[0] + "_" + f[1] + "_" + f[2]);
			if (other != null)
			{
				fences.Add(other.x + "_" + other.y + "_" + (int)ObjectUtils.Turn((ObjectUtils.PositionType)f[2], 3));
			}
		}
		return fences;
	}

	static DropObjectType MakeType(int blockType, int colorType, int obstacleType)
	{
		return new DropObjectType
		{
			blockType = (HexaObjectDefine.BlockType)blockType,
			colorType = (HexaObjectDefine.ColorType)colorType,
			obstacleType = (HexaObjectDefine.ObstacleType)obstacleType,
		};
	}
}
