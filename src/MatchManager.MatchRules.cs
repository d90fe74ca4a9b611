using System.Collections.Generic;

/// <summary>
/// The rest of the match rules. Three or more blocks of a colour in a line along one of the board's
/// three axes match, and so do four in a rhombus. Five in a line make a Rainbow, the Y shapes of
/// five a Star, two lines crossing a Triangle, four in a line a Stripe of that axis (Stripe1 up and
/// down, Stripe2 and Stripe3 along the two diagonals) and the rhombus a HeartBlock.
/// </summary>
public partial class MatchManager
{
	// Whether the last search found a match.
	public bool allMatched;

	static readonly ObjectUtils.PositionType[,] axes =
	{
		{ ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Down },
		{ ObjectUtils.PositionType.RightTop, ObjectUtils.PositionType.LeftDown },
		{ ObjectUtils.PositionType.RightDown, ObjectUtils.PositionType.LeftTop },
	};

	// The special a shape makes, strongest first: it wins the blocks it shares with a weaker one.
	static readonly HexaObjectDefine.BlockType[] priority =
	{
		HexaObjectDefine.BlockType.Rainbow, HexaObjectDefine.BlockType.Star, HexaObjectDefine.BlockType.Triangle,
		HexaObjectDefine.BlockType.Stripe1, HexaObjectDefine.BlockType.Stripe2, HexaObjectDefine.BlockType.Stripe3,
		HexaObjectDefine.BlockType.HeartBlock,
	};

	static bool SameColor(HexaObject block, HexaObjectDefine.ColorType color)
	{
		return block != null && block.hexaObjectAttribute.isRemoveAble && block.hexaObjectAttribute.colorType == color;
	}

	HexaObject Neighbour(int x, int y, ObjectUtils.PositionType type)
	{
		return CreateManager.Instance.SelectBlockData(ObjectUtils.Instance.GetPositionType(x, y, type));
	}

	/// <summary>
	/// The blocks of start's colour in an unbroken line through it along an axis, in order.
	/// </summary>
	List<HexaObject> Line(HexaObject start, int axis)
	{
		List<HexaObject> line = new List<HexaObject> { start };
		for (int side = 0; side < 2; side++)
		{
			HexaObject block = start;
			while (true)
			{
				block = Neighbour(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, axes[axis, side]);
				if (!SameColor(block, start.hexaObjectAttribute.colorType))
				{
					break;
				}
				if (side == 0)
				{
					line.Insert(0, block);
				}
				else
				{
					line.Add(block);
				}
			}
		}
		return line;
	}

	/// <summary>
	/// The rhombi of start's colour that hold it; with onlyShortSide, only those where it is an end
	/// of the short diagonal, which finds each rhombus of the board from its two ends.
	/// </summary>
	List<List<HexaObject>> Rhombi(HexaObject start, bool onlyShortSide)
	{
		List<List<HexaObject>> list = new List<List<HexaObject>>();
		HexaObjectAttribute a = start.hexaObjectAttribute;
		if (!a.isRemoveAble)
		{
			return list;
		}
		for (int d = 0; d < 6; d++)
		{
			ObjectUtils.PositionType dir = (ObjectUtils.PositionType)d;
			HexaObject b = Neighbour(a.x, a.y, dir);
			HexaObject left = Neighbour(a.x, a.y, ObjectUtils.Turn(dir, -1));
			HexaObject right = Neighbour(a.x, a.y, ObjectUtils.Turn(dir, 1));
			if (SameColor(b, a.colorType) && SameColor(left, a.colorType) && SameColor(right, a.colorType))
			{
				list.Add(new List<HexaObject> { start, b, left, right });
			}
			if (onlyShortSide || !SameColor(b, a.colorType) || !SameColor(right, a.colorType))
			{
				continue;
			}
			HexaObject far = Neighbour(b.hexaObjectAttribute.x, b.hexaObjectAttribute.y, ObjectUtils.Turn(dir, 1));
			if (SameColor(far, a.colorType))
			{
				list.Add(new List<HexaObject> { start, b, right, far });
			}
		}
		return list;
	}

	/// <summary>
	/// The blocks a match through this cell would remove: its lines of three or more and its
	/// rhombi. Empty when the cell makes no match.
	/// </summary>
	public List<HexaObject> GetMatchAt(int x, int y)
	{
		List<HexaObject> result = new List<HexaObject>();
		HexaObject start = CreateManager.Instance.SelectBlockData(x, y);
		if (start == null || !start.hexaObjectAttribute.isRemoveAble)
		{
			return result;
		}
		for (int axis = 0; axis < 3; axis++)
		{
			List<HexaObject> line = Line(start, axis);
			if (line.Count >= 3)
			{
				AddNew(result, line);
			}
		}
		foreach (List<HexaObject> rhombus in Rhombi(start, false))
		{
			AddNew(result, rhombus);
		}
		return result;
	}

	public bool HasMatchAt(int x, int y)
	{
		return GetMatchAt(x, y).Count > 0;
	}

	static void AddNew(List<HexaObject> list, List<HexaObject> blocks)
	{
		foreach (HexaObject block in blocks)
		{
			if (!list.Contains(block))
			{
				list.Add(block);
			}
		}
	}

	/// <summary>
	/// Every match on the board. specials gets the special blocks the shapes make, placed on the
	/// swapped block when it is part of the shape (moved, target: the blocks a swap moved, or null).
	/// </summary>
	public List<HexaObject> FindMatches(List<Data_SpecialMatch> specials, HexaObject moved, HexaObject target)
	{
		List<HexaObject> matched = new List<HexaObject>();
		List<Data_SpecialMatch> candidates = new List<Data_SpecialMatch>();
		List<List<HexaObject>> lines = new List<List<HexaObject>>();
		List<int> lineAxes = new List<int>();

		foreach (DataPos cell in CreateManager.Instance.GetAllCells())
		{
			HexaObject block = CreateManager.Instance.SelectBlockData(cell);
			if (block == null || !block.hexaObjectAttribute.isRemoveAble)
			{
				continue;
			}
			for (int axis = 0; axis < 3; axis++)
			{
				List<HexaObject> line = Line(block, axis);
				if (line.Count < 3 || line[0] != block)
				{
					continue;
				}
				AddNew(matched, line);
				lines.Add(line);
				lineAxes.Add(axis);
				if (line.Count >= 4)
				{
					candidates.Add(Candidate(line.Count >= 5 ? HexaObjectDefine.BlockType.Rainbow : HexaObjectDefine.BlockType.Stripe1 + axis, line, line[line.Count / 2]));
				}
			}
			foreach (List<HexaObject> rhombus in Rhombi(block, true))
			{
				AddNew(matched, rhombus);
				candidates.Add(Candidate(HexaObjectDefine.BlockType.HeartBlock, rhombus, block));
			}

			List<HexaObject> yShape = new List<HexaObject>();
			Data_SpecialMatch star = null;
			CheckMatchYType_1_1(ref yShape, cell, ref star);
			CheckMatchYType_1_2(ref yShape, cell, ref star);
			CheckMatchYType_2_1(ref yShape, cell, ref star);
			CheckMatchYType_2_2(ref yShape, cell, ref star);
			CheckMatchYType_2_3(ref yShape, cell, ref star);
			CheckMatchYType_3_4(ref yShape, cell, ref star);
			CheckMatchYType_3_5(ref yShape, cell, ref star);
			CheckMatchYType_3_6(ref yShape, cell, ref star);
			if (star != null)
			{
				AddNew(matched, yShape);
				candidates.Add(star);
			}
		}

		// Two lines of different axes through one block.
		for (int i = 0; i < lines.Count; i++)
		{
			for (int j = i + 1; j < lines.Count; j++)
			{
				HexaObject shared = lines[i].Find(b => lines[j].Contains(b));
				if (lineAxes[i] != lineAxes[j] && shared != null)
				{
					List<HexaObject> cross = new List<HexaObject>(lines[i]);
					AddNew(cross, lines[j]);
					candidates.Add(Candidate(HexaObjectDefine.BlockType.Triangle, cross, shared));
				}
			}
		}

		HashSet<HexaObject> used = new HashSet<HexaObject>();
		foreach (HexaObjectDefine.BlockType type in priority)
		{
			foreach (Data_SpecialMatch candidate in candidates)
			{
				if (candidate.specialMatchType != type || candidate.sourceBlocks.Exists(used.Contains))
				{
					continue;
				}
				candidate.sourceBlocks.ForEach(b => used.Add(b));
				HexaObject at = candidate.sourceBlocks.Contains(moved) ? moved : candidate.sourceBlocks.Contains(target) ? target : null;
				if (at != null)
				{
					candidate.posX = at.hexaObjectAttribute.x;
					candidate.posY = at.hexaObjectAttribute.y;
				}
				specials.Add(candidate);
			}
		}

		allMatched = matched.Count > 0;
		return matched;
	}

	static Data_SpecialMatch Candidate(HexaObjectDefine.BlockType type, List<HexaObject> blocks, HexaObject at)
	{
		return new Data_SpecialMatch
		{
			specialMatchType = type,
			specialMatchColorType = type == HexaObjectDefine.BlockType.Rainbow ? HexaObjectDefine.ColorType.None : blocks[0].hexaObjectAttribute.colorType,
			sourceBlocks = new List<HexaObject>(blocks),
			posX = at.hexaObjectAttribute.x,
			posY = at.hexaObjectAttribute.y,
		};
	}

	/// <summary>
	/// Cheat: every block of the board is hit at once; the board then refills.
	/// </summary>
	public void AllBlockRemve()
	{
		Singleton<GameManager>.Instance.PlayBlast(CreateManager.Instance.GetAllCells());
	}
}
