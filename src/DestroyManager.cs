/*
 * Turns hits into board changes. DestroyMatch, DestroyCells and ActivateSwap each clear the set of
 * cells hit so far, send their cells through HitCell, and then call RunBlasts, which empties a
 * queue of specials that HitCell filled, so one special can set off others in a chain within the
 * same call. HitCell routes each cell to HitObstacle, HitTile, OpenBox or RemoveBlock, and these
 * report to GoalManager, ScoreManager and the GameGlobalData quest counters. BeginTurn resets the
 * combo and the bubble flag that RemoveBlock and EndTurn read, so it belongs before the turn's
 * first match.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes blocks off the board. A hit removes a block and clears one layer of the tile under it; an
/// obstacle, or the cover on a block, loses a layer instead. Matches also hit the obstacles beside
/// them, special blocks go off when hit, and mystery boxes open into what the level holds. Goals,
/// score and quest counts follow every removal.
/// </summary>
public class DestroyManager : Singleton<DestroyManager>
{
	protected DestroyManager() { }

	/// <summary>
	/// Hidden in Awake; this class does nothing else with it.
	/// </summary>
	public GameObject BlockBlocker;

	// Matches so far in the current turn; each one scores more.
	public int comboCount;
	// Set once the level is won: bubbles spread no more.
	public bool isBubbleSleep;

	/// <summary>
	/// BlockScore is multiplied by comboCount, at least 1: each block of the third match in a turn
	/// scores 60, and a DestroyCells call before any match scores 20 a block, since it does not
	/// raise the combo.
	/// </summary>
	const int BlockScore = 20;
	/// <summary>
	/// ObstacleScore is paid for every layer an obstacle or cover loses and for every tile layer
	/// cleared, not only for the last one.
	/// </summary>
	const int ObstacleScore = 50;
	/// <summary>
	/// Paid once for each special that CreateSpecials places.
	/// </summary>
	const int SpecialScore = 100;

	/// <summary>
	/// Set when a bubble loses its last layer; EndTurn then skips the spread. Only BeginTurn clears
	/// it.
	/// </summary>
	bool bubbleRemoved;
	/// <summary>
	/// Keys of the cells hit in the current action. HitCell ignores a repeat, so a cell inside two
	/// blast areas, or an obstacle beside several matched blocks, loses only one layer. Because no
	/// cell is hit twice, no special can be queued twice, and chains always end.
	/// </summary>
	readonly HashSet<string> hitCells = new HashSet<string>();
	/// <summary>
	/// Specials hit in the current action that have not gone off yet; HitCell fills it and
	/// RunBlasts drains it.
	/// </summary>
	readonly Queue<Data_SpecialMatch> blasts = new Queue<Data_SpecialMatch>();

	void Awake()
	{
		BlockBlocker.SetActive(false);
	}

	public void BeginTurn()
	{
		comboCount = 0;
		bubbleRemoved = false;
	}

	/// <summary>
	/// Removes a match: every block of it takes a hit, and so does each obstacle beside it.
	/// </summary>
	public void DestroyMatch(List<HexaObject> matched)
	{
		comboCount++;
		hitCells.Clear();
		// Obstacles beside the match are gathered before any hit and are hit only after every
		// matched cell; a neighbour listed more than once is hit once.
		List<DataPos> beside = new List<DataPos>();
		foreach (HexaObject block in matched)
		{
			HexaObjectAttribute a = block.hexaObjectAttribute;
			for (int d = 0; d < 6; d++)
			{
				DataPos pos = ObjectUtils.Instance.GetPositionType(a.x, a.y, (ObjectUtils.PositionType)d);
				HexaObject near = CreateManager.Instance.SelectBlockData(pos);
				if (near != null && near.hexaObjectAttribute.isObstacle)
				{
					beside.Add(pos);
				}
			}
			// A matched block that carries a cover loses a layer of the cover and stays on the
			// board.
			HitCell(a.x, a.y);
		}
		foreach (DataPos pos in beside)
		{
			HitCell(pos.x, pos.y);
		}
		RunBlasts();
	}

	/// <summary>
	/// Hits the given cells once each, with the blasts of the specials among them.
	/// </summary>
	public void DestroyCells(List<DataPos> cells)
	{
		hitCells.Clear();
		foreach (DataPos cell in cells)
		{
			HitCell(cell.x, cell.y);
		}
		RunBlasts();
	}

	/// <summary>
	/// Two swapped specials go off together. A Rainbow takes the other block's colour, or every
	/// colour when both are Rainbows.
	/// </summary>
	public void ActivateSwap(HexaObject a, HexaObject b)
	{
		comboCount++;
		hitCells.Clear();
		// When both blocks are Rainbows, a is taken as the Rainbow.
		HexaObject rainbow = a.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Rainbow ? a : b.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Rainbow ? b : null;
		if (rainbow != null)
		{
			HexaObject other = rainbow == a ? b : a;
			bool both = other.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Rainbow;
			// White makes BlastCells take every occupied cell.
			rainbow.hexaObjectAttribute.colorType = both ? HexaObjectDefine.ColorType.White : other.hexaObjectAttribute.colorType;
			// Only the Rainbow's own cell is hit here. The other block falls inside the blast when
			// it is removable and of that colour, and goes off from there if it is special.
			HitCell(rainbow.hexaObjectAttribute.x, rainbow.hexaObjectAttribute.y);
			if (both)
			{
				HitCell(other.hexaObjectAttribute.x, other.hexaObjectAttribute.y);
			}
		}
		else
		{
			HitCell(a.hexaObjectAttribute.x, a.hexaObjectAttribute.y);
			HitCell(b.hexaObjectAttribute.x, b.hexaObjectAttribute.y);
		}
		RunBlasts();
	}

	void RunBlasts()
	{
		// The cells of each blast go through HitCell, which can queue further blasts, so the loop
		// runs until the chain is spent.
		while (blasts.Count > 0)
		{
			Data_SpecialMatch blast = blasts.Dequeue();
			if (blast.specialMatchType == HexaObjectDefine.BlockType.Triangle || blast.specialMatchType == HexaObjectDefine.BlockType.Star || blast.specialMatchType == HexaObjectDefine.BlockType.Rainbow)
			{
				Singleton<GamePlay>.Instance.boardShaker.Shake();
			}
			foreach (DataPos cell in BlastCells(blast))
			{
				HitCell(cell.x, cell.y);
			}
		}
	}

	/// <summary>
	/// The cells a special hits: a Stripe its whole line, a Star its three lines, a Triangle every
	/// cell within two steps, a HeartBlock its neighbours and one block elsewhere, a Rainbow every
	/// block of its colour.
	/// </summary>
	List<DataPos> BlastCells(Data_SpecialMatch blast)
	{
		List<DataPos> cells = new List<DataPos>();
		int x = blast.posX, y = blast.posY;
		switch (blast.specialMatchType)
		{
			case HexaObjectDefine.BlockType.Stripe1:
			case HexaObjectDefine.BlockType.Stripe2:
			case HexaObjectDefine.BlockType.Stripe3:
				// Enum arithmetic gives axis 0, 1 or 2, so Stripe1 clears the Top line, Stripe2
				// the RightTop line and Stripe3 the RightDown line; this depends on the three
				// Stripe kinds staying consecutive in that order.
				AddLine(cells, x, y, blast.specialMatchType - HexaObjectDefine.BlockType.Stripe1);
				break;
			case HexaObjectDefine.BlockType.Star:
				for (int axis = 0; axis < 3; axis++)
				{
					AddLine(cells, x, y, axis);
				}
				break;
			case HexaObjectDefine.BlockType.Triangle:
				AddArea(cells, x, y, 2);
				break;
			case HexaObjectDefine.BlockType.HeartBlock:
				AddArea(cells, x, y, 1);
				// The blast's own cell is not in the list, but HitCell removed its block before
				// the blast runs, so the random pick is always an occupied cell outside the ring.
				List<DataPos> all = CreateManager.Instance.GetAllCells().FindAll(c => CreateManager.Instance.SelectBlockData(c) != null && !cells.Exists(o => o.x == c.x && o.y == c.y));
				if (all.Count > 0)
				{
					cells.Add(all[Random.Range(0, all.Count)]);
				}
				break;
			case HexaObjectDefine.BlockType.Rainbow:
				// A colour of None, which a Rainbow from an opened box has, falls back to the
				// colour most blocks have.
				HexaObjectDefine.ColorType color = blast.specialMatchColorType == HexaObjectDefine.ColorType.None ? MostColor() : blast.specialMatchColorType;
				foreach (DataPos cell in CreateManager.Instance.GetAllCells())
				{
					HexaObject block = CreateManager.Instance.SelectBlockData(cell);
					// && binds before ||: White takes any block, obstacles included, while any
					// other colour needs a removable block of that colour.
					if (block != null && (color == HexaObjectDefine.ColorType.White || block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.colorType == color))
					{
						cells.Add(cell);
					}
				}
				break;
		}
		return cells;
	}

	static readonly ObjectUtils.PositionType[] axisDirections = { ObjectUtils.PositionType.Top, ObjectUtils.PositionType.RightTop, ObjectUtils.PositionType.RightDown };

	public static void AddLine(List<DataPos> cells, int x, int y, int axis)
	{
		// Side 0 walks the axis direction and side 1 its reverse (turned three steps), each until
		// GetPositionType returns null at the board's edge; the starting cell itself is never
		// added.
		for (int side = 0; side < 2; side++)
		{
			ObjectUtils.PositionType dir = ObjectUtils.Turn(axisDirections[axis], side * 3);
			for (DataPos p = ObjectUtils.Instance.GetPositionType(x, y, dir); p != null; p = ObjectUtils.Instance.GetPositionType(p.x, p.y, dir))
			{
				cells.Add(p);
			}
		}
	}

	public static void AddArea(List<DataPos> cells, int x, int y, int radius)
	{
		// Grows outward one ring at a time, skipping the centre and any cell already listed; a
		// radius of 2 gives at most 6 neighbours plus the 12 cells around them.
		List<DataPos> ring = new List<DataPos> { new DataPos(x, y) };
		for (int r = 0; r < radius; r++)
		{
			List<DataPos> next = new List<DataPos>();
			foreach (DataPos p in ring)
			{
				for (int d = 0; d < 6; d++)
				{
					DataPos n = ObjectUtils.Instance.GetPositionType(p.x, p.y, (ObjectUtils.PositionType)d);
					if (n != null && !(n.x == x && n.y == y) && !cells.Exists(c => c.x == n.x && c.y == n.y))
					{
						cells.Add(n);
						next.Add(n);
					}
				}
			}
			ring = next;
		}
	}

	// The colour most blocks on the board have.
	static HexaObjectDefine.ColorType MostColor()
	{
		// Indexed by colour value. Index 0 is never chosen and ties keep the lower colour: counts
		// of 3 at colour 1 and 5 at colour 5 give colour 5, and a board with no removable blocks
		// gives colour 1.
		int[] counts = new int[8];
		foreach (HexaObject block in Singleton<GlobalDataManager>.Instance.BlockDataList.Values)
		{
			if (block.hexaObjectAttribute.isRemoveAble)
			{
				counts[(int)block.hexaObjectAttribute.colorType]++;
			}
		}
		int best = 1;
		for (int c = 2; c < counts.Length; c++)
		{
			if (counts[c] > counts[best])
			{
				best = c;
			}
		}
		return (HexaObjectDefine.ColorType)best;
	}

	void HitCell(int x, int y)
	{
		// Add returns false for a cell already hit in this action.
		if (!hitCells.Add(CreateManager.Key(x, y)))
		{
			return;
		}
		HexaObject block = CreateManager.Instance.SelectBlockData(x, y);
		if (block == null)
		{
			// An empty cell still loses one layer of its tile.
			HitTile(x, y, HexaObjectDefine.ColorType.None);
			return;
		}
		HexaObjectAttribute a = block.hexaObjectAttribute;
		// A covered block or an obstacle keeps its tile untouched until it is gone.
		if (a.isObstacle || a.obstacleType != 0)
		{
			HitObstacle(block);
			return;
		}
		// The tile is hit before the block leaves, so the coloured tile check uses the block's
		// colour.
		HitTile(x, y, a.colorType);
		if (a.isRandomBox)
		{
			// A box opens instead of leaving: it earns no block score, goal or colour quest, and
			// does not blast even if it is special.
			OpenBox(block);
			return;
		}
		if (a.isSpecial)
		{
			blasts.Enqueue(new Data_SpecialMatch { specialMatchType = a.blockType, specialMatchColorType = a.colorType, posX = x, posY = y });
		}
		RemoveBlock(block);
	}

	void HitObstacle(HexaObject block)
	{
		HexaObjectAttribute a = block.hexaObjectAttribute;
		a.obstacleLayer--;
		Singleton<ScoreManager>.Instance.AddScore(ObstacleScore);
		if (a.obstacleLayer > 0)
		{
			block.Refresh();
			return;
		}
		HexaObjectDefine.ObstacleType type = a.obstacleType;
		bubbleRemoved |= type == HexaObjectDefine.ObstacleType.Bubble;
		Singleton<GoalManager>.Instance.CollectObstacle(type);
		CountObstacleQuest(type);
		// A true obstacle leaves the board; a cover is cleared and its block stays for later hits.
		if (a.isObstacle)
		{
			CreateManager.Instance.RemoveBlock(block);
		}
		else
		{
			a.obstacleType = 0;
			block.Refresh();
		}
	}

	// A mystery box becomes one of the level's outcomes, in its own colour.
	void OpenBox(HexaObject block)
	{
		HexaObjectAttribute a = block.hexaObjectAttribute;
		List<DropObjectType> outcomes = Singleton<GameManager>.Instance.randomBlockList;
		// Without any outcomes the box becomes Stripe1, Stripe2 or Stripe3, as the integer
		// Random.Range leaves out its upper bound.
		DropObjectType outcome = outcomes != null && outcomes.Count > 0 ? outcomes[Random.Range(0, outcomes.Count)] : new DropObjectType { blockType = HexaObjectDefine.BlockType.Stripe1 + Random.Range(0, 3) };
		DropObjectType type = new DropObjectType
		{
			blockType = outcome.blockType,
			colorType = outcome.blockType == HexaObjectDefine.BlockType.Rainbow ? HexaObjectDefine.ColorType.None : a.colorType,
			obstacleType = outcome.obstacleType,
		};
		GameGlobalData.quest_random_remove++;
		int x = a.x, y = a.y;
		// The box leaves before the new block is made, since CreateBlock registers the new block
		// under the same cell key.
		CreateManager.Instance.RemoveBlock(block);
		HexaObject opened = CreateManager.Instance.CreateBlock(x, y, type, false);
		if (type.obstacleType != 0)
		{
			// An obstacle outcome starts with a single layer.
			opened.hexaObjectAttribute.obstacleLayer = 1;
			opened.Refresh();
		}
	}

	void RemoveBlock(HexaObject block)
	{
		HexaObjectAttribute a = block.hexaObjectAttribute;
		Singleton<GoalManager>.Instance.CollectBlock(a);
		Singleton<ScoreManager>.Instance.AddScore(BlockScore * Mathf.Max(1, comboCount));
		if (a.isSpecial)
		{
			CountSpecialQuest(a.blockType, false);
		}
		else
		{
			// Colours 1 to 7 each have a quest counter; any other colour counts toward none.
			switch ((int)a.colorType)
			{
				case 1: GameGlobalData.quest_red_block_remove++; break;
				case 2: GameGlobalData.quest_orange_block_remove++; break;
				case 3: GameGlobalData.quest_yellow_block_remove++; break;
				case 4: GameGlobalData.quest_green_block_remove++; break;
				case 5: GameGlobalData.quest_blue_block_remove++; break;
				case 6: GameGlobalData.quest_purple_block_remove++; break;
				case 7: GameGlobalData.quest_pink_block_remove++; break;
			}
		}
		CreateManager.Instance.RemoveBlock(block);
	}

	/// <summary>
	/// One layer off the sand or path tile of a cell. A coloured tile clears only under a block of
	/// its colour.
	/// </summary>
	void HitTile(int x, int y, HexaObjectDefine.ColorType color)
	{
		TileObject tile = CreateManager.Instance.SelectTileData(x, y);
		if (tile == null || tile.tileObjectAttribute.tileType == 0)
		{
			return;
		}
		TileObjectDefine.TileType type = tile.tileObjectAttribute.tileType;
		int t = (int)type;
		int next;
		// Types from 1 up to Sand_Tile_Lv4 step down one type per hit until they reach 0, the
		// plain tile.
		if (t <= (int)TileObjectDefine.TileType.Sand_Tile_Lv4)
		{
			next = t - 1;
			GameGlobalData.quest_paperflight_remove++;
		}
		else if (t <= (int)TileObjectDefine.TileType.Sand_Tile_PINK_Lv1)
		{
			// The coloured sand one past Sand_Tile_Lv4 needs colour 1, the next one colour 2, and
			// so on; a matching hit clears it at once.
			if ((int)color != t - (int)TileObjectDefine.TileType.Sand_Tile_Lv4)
			{
				return;
			}
			next = 0;
			GameGlobalData.quest_colorpaperflight_remove++;
		}
		else if (type == TileObjectDefine.TileType.Pogo_Tile_Sand_level2)
		{
			next = (int)TileObjectDefine.TileType.Pogo_Tile_Sand_level1;
		}
		else if (type == TileObjectDefine.TileType.Pogo_Tile_Sand_level1)
		{
			next = 0;
		}
		else
		{
			// Any other type is taken as a coloured Pogo tile whose colour is its offset from
			// Pogo_Tile_Sand_level2.
			if ((int)color != t - (int)TileObjectDefine.TileType.Pogo_Tile_Sand_level2)
			{
				return;
			}
			next = 0;
		}
		tile.tileObjectAttribute.tileType = (TileObjectDefine.TileType)next;
		tile.Refresh();
		Singleton<ScoreManager>.Instance.AddScore(ObstacleScore);
		// GoalManager gets the type the tile had before this hit.
		Singleton<GoalManager>.Instance.TileHit(type);
	}

	/// <summary>
	/// The special blocks the turn's shapes made, on the cells they freed.
	/// </summary>
	public void CreateSpecials(List<Data_SpecialMatch> specials)
	{
		foreach (Data_SpecialMatch special in specials)
		{
			// Skipped when the cell has no tile or a block already stands on it, so a special
			// never replaces a block.
			if (CreateManager.Instance.SelectTileData(special.posX, special.posY) == null || CreateManager.Instance.SelectBlockData(special.posX, special.posY) != null)
			{
				continue;
			}
			CreateManager.Instance.CreateBlock(special.posX, special.posY, new DropObjectType { blockType = special.specialMatchType, colorType = special.specialMatchColorType }, false);
			Singleton<ScoreManager>.Instance.AddScore(SpecialScore);
			CountSpecialQuest(special.specialMatchType, true);
		}
	}

	/// <summary>
	/// End of a turn: unless a bubble burst this turn, a bubble spreads onto a plain block beside it.
	/// </summary>
	public void EndTurn()
	{
		if (isBubbleSleep || bubbleRemoved)
		{
			return;
		}
		// A block beside two bubbles is listed twice and so is twice as likely to be picked; at
		// most one block turns into a bubble each turn.
		List<HexaObject> targets = new List<HexaObject>();
		foreach (HexaObject block in Singleton<GlobalDataManager>.Instance.BlockDataList.Values)
		{
			HexaObjectAttribute a = block.hexaObjectAttribute;
			if (a.obstacleType != HexaObjectDefine.ObstacleType.Bubble)
			{
				continue;
			}
			for (int d = 0; d < 6; d++)
			{
				HexaObject near = CreateManager.Instance.SelectBlockData(ObjectUtils.Instance.GetPositionType(a.x, a.y, (ObjectUtils.PositionType)d));
				if (near != null && near.hexaObjectAttribute.isRemoveAble && near.hexaObjectAttribute.obstacleType == 0 && !near.hexaObjectAttribute.isSpecial)
				{
					targets.Add(near);
				}
			}
		}
		if (targets.Count > 0)
		{
			HexaObject target = targets[Random.Range(0, targets.Count)];
			target.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.Bubble;
			target.hexaObjectAttribute.obstacleLayer = 1;
			target.Refresh();
		}
	}

	/// <summary>
	/// created separates making a special in CreateSpecials from removing one in RemoveBlock; all
	/// three Stripe kinds share one counter.
	/// </summary>
	static void CountSpecialQuest(HexaObjectDefine.BlockType type, bool created)
	{
		switch (type)
		{
			case HexaObjectDefine.BlockType.Stripe1:
			case HexaObjectDefine.BlockType.Stripe2:
			case HexaObjectDefine.BlockType.Stripe3:
				if (created) GameGlobalData.quest_rocket_create++; else GameGlobalData.quest_rocket_remove++;
				break;
			case HexaObjectDefine.BlockType.HeartBlock:
				if (created) GameGlobalData.quest_boomerang_create++; else GameGlobalData.quest_boomerang_remove++;
				break;
			case HexaObjectDefine.BlockType.Triangle:
				if (created) GameGlobalData.quest_tnt_create++; else GameGlobalData.quest_tnt_remove++;
				break;
			case HexaObjectDefine.BlockType.Star:
				if (created) GameGlobalData.quest_turtle_create++; else GameGlobalData.quest_turtle_remove++;
				break;
			case HexaObjectDefine.BlockType.Rainbow:
				if (created) GameGlobalData.quest_ufo_create++; else GameGlobalData.quest_ufo_remove++;
				break;
		}
	}

	/// <summary>
	/// Called only when the last layer of an obstacle or cover is gone.
	/// </summary>
	static void CountObstacleQuest(HexaObjectDefine.ObstacleType type)
	{
		switch (type)
		{
			case HexaObjectDefine.ObstacleType.PocketBall: GameGlobalData.quest_pocketball_remove++; break;
			case HexaObjectDefine.ObstacleType.Chains: GameGlobalData.quest_legoblock_remove++; break;
			case HexaObjectDefine.ObstacleType.Pierrot: GameGlobalData.quest_jack_remove++; break;
			case HexaObjectDefine.ObstacleType.TopSpin: GameGlobalData.quest_topspin_remove++; break;
			case HexaObjectDefine.ObstacleType.Tick: GameGlobalData.quest_tick_remove++; break;
			case HexaObjectDefine.ObstacleType.Pack: GameGlobalData.quest_pack_remove++; break;
			case HexaObjectDefine.ObstacleType.Cushion: GameGlobalData.quest_shiled_remove++; break;
			case HexaObjectDefine.ObstacleType.Bubble: GameGlobalData.quest_bubble_remove++; break;
			case HexaObjectDefine.ObstacleType.Bunny: GameGlobalData.quest_bunny_remove++; break;
		}
	}
}
