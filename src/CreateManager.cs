using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the board from the level data and keeps it: the tiles that make its cells, the blocks on
/// them by position key, and the drop that fills the cells a turn has emptied.
/// </summary>
public class CreateManager : Singleton<CreateManager>
{
	protected CreateManager() { }

	public Transform Blocks;
	public Transform backgroundTiles;

	public int maxPositionY;
	public bool isHaveTile;
	public List<Dictionary<string, HexaObject>> subBlockDataList;
	public List<Dictionary<string, TileObject>> subTileDataList;

	public static string Key(int x, int y)
	{
		return x + "_" + y;
	}

	public HexaObject SelectBlockData(int x, int y)
	{
		HexaObject block;
		return Singleton<GlobalDataManager>.Instance.BlockDataList.TryGetValue(Key(x, y), out block) ? block : null;
	}

	public TileObject SelectTileData(int x, int y)
	{
		TileObject tile;
		return Singleton<GlobalDataManager>.Instance.TileDataList.TryGetValue(Key(x, y), out tile) ? tile : null;
	}

	public HexaObject SelectBlockData(DataPos pos)
	{
		return pos == null ? null : SelectBlockData(pos.x, pos.y);
	}

	/// <summary>
	/// Every cell of the board, row by row.
	/// </summary>
	public List<DataPos> GetAllCells()
	{
		List<DataPos> cells = new List<DataPos>();
		for (int y = 0; y <= maxPositionY; y++)
		{
			for (int x = 0; x < ObjectUtils.BoardWidth; x++)
			{
				if (SelectTileData(x, y) != null)
				{
					cells.Add(new DataPos(x, y));
				}
			}
		}
		return cells;
	}

	/// <summary>
	/// Makes the main board: the listed tiles, then the blocks, with a plain tile under every block
	/// that has none. Blocks without a colour get one that makes no match yet.
	/// </summary>
	public void SetBoard(List<TileDataObject> tileDataList, List<BlockDataObject> blockDataList)
	{
		maxPositionY = 0;
		foreach (TileDataObject tile in tileDataList)
		{
			maxPositionY = Mathf.Max(maxPositionY, tile.positionY);
		}
		foreach (BlockDataObject block in blockDataList)
		{
			maxPositionY = Mathf.Max(maxPositionY, block.positionY);
		}

		SetBackgroundTiles(tileDataList, backgroundTiles, Singleton<GlobalDataManager>.Instance.TileDataList);
		foreach (BlockDataObject block in blockDataList)
		{
			if (SelectTileData(block.positionX, block.positionY) == null)
			{
				CreateTile(new TileDataObject { positionX = block.positionX, positionY = block.positionY }, backgroundTiles, Singleton<GlobalDataManager>.Instance.TileDataList);
			}
			CreateBlock(block, Blocks, Singleton<GlobalDataManager>.Instance.BlockDataList, true);
		}

		isHaveTile = false;
		foreach (TileObject tile in Singleton<GlobalDataManager>.Instance.TileDataList.Values)
		{
			isHaveTile |= tile.tileObjectAttribute.tileType != 0;
		}
	}

	/// <summary>
	/// A sub level's blocks on its own board object, into the last list GamePlay added.
	/// </summary>
	public void SetSubBlocks(List<BlockDataObject> blockDataList, int order)
	{
		Transform parent = Singleton<GameManager>.Instance.SubBlocks[order - 1].transform;
		foreach (BlockDataObject block in blockDataList)
		{
			CreateBlock(block, parent, subBlockDataList[subBlockDataList.Count - 1], false);
		}
	}

	public void SetBackgroundTilesSub(List<TileDataObject> tileDataList, int order)
	{
		SetBackgroundTiles(tileDataList, Singleton<GameManager>.Instance.SubTiles[order - 1].transform, subTileDataList[subTileDataList.Count - 1]);
	}

	void SetBackgroundTiles(List<TileDataObject> tileDataList, Transform parent, Dictionary<string, TileObject> list)
	{
		foreach (TileDataObject tile in tileDataList)
		{
			CreateTile(tile, parent, list);
		}
	}

	TileObject CreateTile(TileDataObject data, Transform parent, Dictionary<string, TileObject> list)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Tile"), parent);
		TileObject tile = go.GetComponent<TileObject>();
		tile.tileObjectAttribute = data;
		go.transform.localPosition = ObjectUtils.Instance.GetPosition(data.positionX, data.positionY);
		tile.Refresh();
		list[Key(data.positionX, data.positionY)] = tile;
		return tile;
	}

	/// <summary>
	/// A block from its level record. A coloured block whose colour is None gets one from the drop
	/// table of its column; avoidMatch picks one that makes no match with its neighbours.
	/// </summary>
	public HexaObject CreateBlock(BlockDataObject data, Transform parent, Dictionary<string, HexaObject> list, bool avoidMatch)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Block"), parent);
		HexaObjectAttribute a = go.GetComponent<HexaObjectAttribute>();
		a.x = data.positionX;
		a.y = data.positionY;
		a.blockType = (HexaObjectDefine.BlockType)data.blockType;
		a.colorType = (HexaObjectDefine.ColorType)data.colorType;
		a.obstacleType = (HexaObjectDefine.ObstacleType)data.obstacleType;
		a.obstacleLayer = a.obstacleType == 0 ? 0 : Mathf.Max(1, (int)data.obstacleLayerType);
		a.isObstacle = data.isObstacle;
		a.isSwappable = data.isSwappable;
		a.isShufflable = data.isShufflable;
		a.isDroppable = data.isDroppable;
		a.modeIndex = data.modeIndex;
		HexaObject block = go.GetComponent<HexaObject>();
		if (a.obstacleType == HexaObjectDefine.ObstacleType.Pack)
		{
			go.GetComponent<PackBlock>();
		}
		list[Key(a.x, a.y)] = block;

		if (a.colorType == HexaObjectDefine.ColorType.None && !a.isObstacle && a.blockType != HexaObjectDefine.BlockType.Rainbow)
		{
			for (int i = 0; i < 10; i++)
			{
				a.colorType = (HexaObjectDefine.ColorType)RandomDrop(a.x).colorType;
				if (!avoidMatch || !Singleton<MatchManager>.Instance.HasMatchAt(a.x, a.y))
				{
					break;
				}
			}
		}
		block.SetPosition(false);
		block.Refresh();
		return block;
	}

	/// <summary>
	/// A new block of the given kind on an empty cell.
	/// </summary>
	public HexaObject CreateBlock(int x, int y, DropObjectType type, bool isRandomBox)
	{
		BlockDataObject data = new BlockDataObject
		{
			blockType = (short)type.blockType,
			colorType = (short)type.colorType,
			obstacleType = (short)type.obstacleType,
			positionX = (short)x,
			positionY = (short)y,
			isSwappable = true,
			isShufflable = type.blockType == HexaObjectDefine.BlockType.Normal,
			isDroppable = true,
			modeIndex = (short)type.modeIndex,
		};
		HexaObject block = CreateBlock(data, Blocks, Singleton<GlobalDataManager>.Instance.BlockDataList, false);
		if (isRandomBox)
		{
			block.hexaObjectAttribute.isRandomBox = true;
			block.Refresh();
		}
		return block;
	}

	/// <summary>
	/// A colour from the drop table of column x by its rates; the first five colours alike when the
	/// level has no table.
	/// </summary>
	public DropObjectType RandomDrop(int x)
	{
		List<List<GameManager.DropPoint>> table = Singleton<GameManager>.Instance.dropPointList;
		List<GameManager.DropPoint> points = table == null || table.Count == 0 ? null : table[Mathf.Min(x, table.Count - 1)];
		int total = 0;
		if (points != null)
		{
			foreach (GameManager.DropPoint point in points)
			{
				total += point.rate;
			}
		}
		if (total <= 0)
		{
			return new DropObjectType { colorType = (HexaObjectDefine.ColorType)Random.Range(1, 6) };
		}
		int roll = Random.Range(0, total);
		foreach (GameManager.DropPoint point in points)
		{
			roll -= point.rate;
			if (roll < 0)
			{
				return point.dropObjectType;
			}
		}
		return points[points.Count - 1].dropObjectType;
	}

	/// <summary>
	/// Moves a block to another cell of the board.
	/// </summary>
	public void MoveBlock(HexaObject block, int x, int y, bool tween)
	{
		Dictionary<string, HexaObject> list = Singleton<GlobalDataManager>.Instance.BlockDataList;
		HexaObjectAttribute a = block.hexaObjectAttribute;
		if (list.TryGetValue(Key(a.x, a.y), out HexaObject old) && old == block)
		{
			list.Remove(Key(a.x, a.y));
		}
		a.x = x;
		a.y = y;
		list[Key(x, y)] = block;
		block.SetPosition(tween);
		block.Refresh();
	}

	/// <summary>
	/// Two blocks change cells.
	/// </summary>
	public void SwapBlocks(HexaObject a, HexaObject b, bool tween)
	{
		int x = a.hexaObjectAttribute.x, y = a.hexaObjectAttribute.y;
		MoveBlock(a, b.hexaObjectAttribute.x, b.hexaObjectAttribute.y, tween);
		MoveBlock(b, x, y, tween);
	}

	public void RemoveBlock(HexaObject block)
	{
		HexaObjectAttribute a = block.hexaObjectAttribute;
		if (SelectBlockData(a.x, a.y) == block)
		{
			Singleton<GlobalDataManager>.Instance.BlockDataList.Remove(Key(a.x, a.y));
		}
		Destroy(block.gameObject);
	}

	/// <summary>
	/// Lets blocks fall into the empty cells, straight down or, past a fixed block, sliding down a
	/// side, and drops new ones in at the top of each column. True when anything moved.
	/// </summary>
	public bool DropBlocks()
	{
		bool any = false;
		bool moved = true;
		while (moved)
		{
			moved = false;
			for (int y = maxPositionY; y >= 0; y--)
			{
				for (int x = 0; x < ObjectUtils.BoardWidth; x++)
				{
					if (SelectTileData(x, y) == null || SelectBlockData(x, y) != null)
					{
						continue;
					}
					DataPos top = ObjectUtils.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Top);
					HexaObject from = FallingInto(x, y);
					if (from != null)
					{
						MoveBlock(from, x, y, true);
						moved = true;
					}
					else if (top == null || SelectTileData(top.x, top.y) == null || Singleton<GameManager>.Instance.IsFenced(x, y, ObjectUtils.PositionType.Top))
					{
						SpawnBlock(x, y);
						moved = true;
					}
				}
			}
			any |= moved;
		}
		return any;
	}

	// The block above falls straight; past a fixed block or the board's edge, one beside it whose
	// own way down is closed slides in. Null while the cell above is still empty.
	HexaObject FallingInto(int x, int y)
	{
		GameManager game = Singleton<GameManager>.Instance;
		DataPos top = ObjectUtils.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Top);
		if (top != null && SelectTileData(top.x, top.y) != null && !game.IsFenced(x, y, ObjectUtils.PositionType.Top))
		{
			HexaObject above = SelectBlockData(top);
			if (above == null || above.hexaObjectAttribute.isDroppable)
			{
				return above;
			}
		}
		foreach (ObjectUtils.PositionType side in new[] { ObjectUtils.PositionType.LeftTop, ObjectUtils.PositionType.RightTop })
		{
			DataPos pos = ObjectUtils.Instance.GetPositionType(x, y, side);
			HexaObject block = SelectBlockData(pos);
			if (block == null || !block.hexaObjectAttribute.isDroppable || game.IsFenced(x, y, side))
			{
				continue;
			}
			DataPos below = ObjectUtils.Instance.GetPositionType(pos.x, pos.y, ObjectUtils.PositionType.Down);
			if (below == null || SelectTileData(below.x, below.y) == null || SelectBlockData(below) != null)
			{
				return block;
			}
		}
		return null;
	}

	// A new block for the top cell of a column: the level's extra drops for the column first, then
	// the drop table, sometimes a mystery box.
	void SpawnBlock(int x, int y)
	{
		GameManager game = Singleton<GameManager>.Instance;
		DropObjectType type;
		bool isBox = false;
		if (game.dropAddList != null && x < game.dropAddList.Count && game.dropAddList[x].Count > 0)
		{
			type = game.dropAddList[x][0];
			game.dropAddList[x].RemoveAt(0);
		}
		else
		{
			type = RandomDrop(x);
			isBox = type.blockType == HexaObjectDefine.BlockType.Normal && type.obstacleType == 0 && Random.Range(0, 100) < game.randomBoxRate;
		}
		HexaObject block = CreateBlock(x, y, type, isBox);
		block.transform.localPosition = ObjectUtils.Instance.GetPosition(x, y) + new Vector3(0f, 0.866f, 0f);
		block.SetPosition(true);
	}
}
