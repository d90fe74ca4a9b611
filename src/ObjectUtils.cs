using UnityEngine;

/// <summary>
/// Geometry of the hex board. The five columns stand side by side and the odd ones sit half a cell
/// lower, so a cell touches Top and Down in its own column and LeftTop, LeftDown, RightTop and
/// RightDown in the columns beside it. Row y grows downwards.
/// </summary>
public class ObjectUtils
{
	/// <summary>
	/// The six neighbours in clockwise order, then the cells two steps away along three of them.
	/// </summary>
	public enum PositionType
	{
		Top,
		RightTop,
		RightDown,
		Down,
		LeftDown,
		LeftTop,
		Downx2,
		LeftDownx2,
		LeftTopx2,
	}

	public const int BoardWidth = 5;
	const float CellWidth = 0.75f;
	const float CellHeight = 0.866f;

	static ObjectUtils instance;

	public static ObjectUtils Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ObjectUtils();
			}
			return instance;
		}
	}

	/// <summary>
	/// The cell one or two steps from (x, y); null when that leaves the board.
	/// </summary>
	public DataPos GetPositionType(int x, int y, PositionType type)
	{
		if (type == PositionType.Downx2 || type == PositionType.LeftDownx2 || type == PositionType.LeftTopx2)
		{
			PositionType step = type == PositionType.Downx2 ? PositionType.Down : type == PositionType.LeftDownx2 ? PositionType.LeftDown : PositionType.LeftTop;
			DataPos first = GetPositionType(x, y, step);
			return first == null ? null : GetPositionType(first.x, first.y, step);
		}

		bool odd = (x & 1) == 1;
		int nx = x;
		int ny = y;
		switch (type)
		{
			case PositionType.Top: ny--; break;
			case PositionType.Down: ny++; break;
			case PositionType.LeftTop: nx--; if (!odd) ny--; break;
			case PositionType.LeftDown: nx--; if (odd) ny++; break;
			case PositionType.RightTop: nx++; if (!odd) ny--; break;
			case PositionType.RightDown: nx++; if (odd) ny++; break;
		}

		if (nx < 0 || nx >= BoardWidth || ny < 0 || ny > Singleton<CreateManager>.Instance.maxPositionY)
		{
			return null;
		}
		return new DataPos(nx, ny);
	}

	/// <summary>
	/// The direction from one cell to a neighbouring one; -1 when they do not touch.
	/// </summary>
	public int GetDirection(int x1, int y1, int x2, int y2)
	{
		for (int i = 0; i < 6; i++)
		{
			DataPos p = GetPositionType(x1, y1, (PositionType)i);
			if (p != null && p.x == x2 && p.y == y2)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A neighbour turned by steps of 60 degrees clockwise.
	/// </summary>
	public static PositionType Turn(PositionType type, int steps)
	{
		return (PositionType)((((int)type + steps) % 6 + 6) % 6);
	}

	/// <summary>
	/// Where a cell sits inside the board object: column 2 at the centre, row 0 at the top.
	/// </summary>
	public Vector3 GetPosition(int x, int y)
	{
		float row = y + ((x & 1) == 1 ? 0.5f : 0f);
		return new Vector3((x - 2) * CellWidth, (Singleton<CreateManager>.Instance.maxPositionY * 0.5f - row) * CellHeight, 0f);
	}

	/// <summary>
	/// A tutorial effect placed at an offset from a cell, in front of the blocks.
	/// </summary>
	public Vector3 GetPosFXTuto(int x, int y, float dx, float dy)
	{
		return GetPosition(x, y) + new Vector3(dx, dy, -1f);
	}

	/// <summary>
	/// The tutorial finger over a cell, at depth z.
	/// </summary>
	public Vector3 GetPosFXTutoFinger(int x, int y, float z)
	{
		Vector3 pos = GetPosition(x, y);
		pos.z = z;
		return pos;
	}
}
