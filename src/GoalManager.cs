using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The goals of the level and their slots at the top of the screen. colCount holds what is left of
/// each goal: on tile levels the white paper layers and the coloured paper tiles come first (each
/// only when the level has some), then the collect goals; on path levels the one entry is the path
/// tiles left. Score levels have no goal count and end with the moves.
/// </summary>
public class GoalManager : Singleton<GoalManager>
{
	protected GoalManager() { }

	public Image col1, col2_1, col2_2, col3_1, col3_2, col3_3, col4_1, col4_2, col4_3, col4_4;
	public Text colT1, colT2_1, colT2_2, colT3_1, colT3_2, colT3_3, colT4_1, colT4_2, colT4_3, colT4_4;

	public int[] colCount;
	// The level's paper at the start: layers of white paper and tiles of coloured paper.
	public int whitePaperCount;
	public int colorPaperCount;

	public bool isJackCollect;
	public bool isLegoCollect;
	public bool isPocketCollect;
	public bool isTopSpinCollect;
	public bool isSlimeCollect;

	List<CollectObject> collectList = new List<CollectObject>();
	int collectStart;
	int totalCount;

	Image[][] Slots()
	{
		return new[] { new[] { col1 }, new[] { col2_1, col2_2 }, new[] { col3_1, col3_2, col3_3 }, new[] { col4_1, col4_2, col4_3, col4_4 } };
	}

	Text[][] Texts()
	{
		return new[] { new[] { colT1 }, new[] { colT2_1, colT2_2 }, new[] { colT3_1, colT3_2, colT3_3 }, new[] { colT4_1, colT4_2, colT4_3, colT4_4 } };
	}

	public void Init(List<CollectObject> list)
	{
		collectList = list ?? new List<CollectObject>();
		List<int> counts = new List<int>();
		List<Sprite> sprites = new List<Sprite>();
		whitePaperCount = 0;
		colorPaperCount = 0;
		foreach (TileObject tile in Singleton<GlobalDataManager>.Instance.TileDataList.Values)
		{
			int t = (int)tile.tileObjectAttribute.tileType;
			if (t >= 1 && t <= (int)TileObjectDefine.TileType.Sand_Tile_Lv4)
			{
				whitePaperCount += t;
			}
			else if (t > (int)TileObjectDefine.TileType.Sand_Tile_Lv4 && t <= (int)TileObjectDefine.TileType.Sand_Tile_PINK_Lv1)
			{
				colorPaperCount++;
			}
		}

		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
		{
			counts.Add(GameUtils.GetTileCountOnThePath());
			sprites.Add(Resources.Load<Sprite>("Images/Goal_Path"));
		}
		else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
		{
			if (whitePaperCount > 0)
			{
				counts.Add(whitePaperCount);
				sprites.Add(Resources.Load<Sprite>("Images/Goal_WhitePaper"));
			}
			if (colorPaperCount > 0)
			{
				counts.Add(colorPaperCount);
				sprites.Add(Resources.Load<Sprite>("Images/Goal_ColorPaper"));
			}
		}
		collectStart = counts.Count;
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE || GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)
		{
			foreach (CollectObject goal in collectList)
			{
				counts.Add(goal.count);
				sprites.Add(GoalSprite(goal.collectObjectType));
			}
		}
		if (counts.Count > 4)
		{
			counts.RemoveRange(4, counts.Count - 4);
		}
		colCount = counts.ToArray();
		totalCount = 0;
		foreach (int count in colCount)
		{
			totalCount += count;
		}

		isJackCollect = HasObstacleGoal(HexaObjectDefine.ObstacleType.Pierrot);
		isLegoCollect = HasObstacleGoal(HexaObjectDefine.ObstacleType.Chains);
		isPocketCollect = HasObstacleGoal(HexaObjectDefine.ObstacleType.PocketBall);
		isTopSpinCollect = HasObstacleGoal(HexaObjectDefine.ObstacleType.TopSpin);
		isSlimeCollect = HasObstacleGoal(HexaObjectDefine.ObstacleType.Bubble);

		Image[][] slots = Slots();
		Text[][] texts = Texts();
		for (int layout = 0; layout < slots.Length; layout++)
		{
			for (int i = 0; i < slots[layout].Length; i++)
			{
				bool shown = layout == colCount.Length - 1;
				slots[layout][i].gameObject.SetActive(shown);
				texts[layout][i].gameObject.SetActive(shown);
				if (shown)
				{
					slots[layout][i].sprite = sprites[i];
				}
			}
		}
		ShowCounts();
	}

	bool HasObstacleGoal(HexaObjectDefine.ObstacleType type)
	{
		return GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT && collectList.Exists(goal => goal.collectObjectType.obstacleType == type);
	}

	static Sprite GoalSprite(DropObjectType type)
	{
		if (type.obstacleType != 0)
		{
			return Resources.Load<Sprite>("Images/Goal_" + type.obstacleType);
		}
		if (type.blockType == HexaObjectDefine.BlockType.Rainbow)
		{
			return ImageManager.Instance.SpecialBlock[48];
		}
		if (type.blockType != HexaObjectDefine.BlockType.Normal)
		{
			return ImageManager.Instance.SpecialBlock[(int)type.blockType * 8 + 1];
		}
		return ImageManager.Instance.NormalBlock[(int)type.colorType];
	}

	void ShowCounts()
	{
		if (colCount.Length == 0)
		{
			return;
		}
		Text[] texts = Texts()[colCount.Length - 1];
		for (int i = 0; i < colCount.Length; i++)
		{
			texts[i].text = colCount[i].ToString();
		}
	}

	void Decrease(int index)
	{
		if (index < colCount.Length && colCount[index] > 0)
		{
			colCount[index]--;
			ShowCounts();
		}
	}

	/// <summary>
	/// A block left the board: the collect goals it belongs to go down by one. Stripes of any axis
	/// count as one kind; a normal goal without a colour takes any colour.
	/// </summary>
	public void CollectBlock(HexaObjectAttribute block)
	{
		for (int i = 0; i < collectList.Count; i++)
		{
			DropObjectType goal = collectList[i].collectObjectType;
			if (goal.obstacleType != 0 || block.isRandomBox)
			{
				continue;
			}
			bool match = goal.blockType == HexaObjectDefine.BlockType.Normal
				? block.blockType == HexaObjectDefine.BlockType.Normal && (goal.colorType == HexaObjectDefine.ColorType.None || goal.colorType == block.colorType)
				: StripeKind(goal.blockType) == StripeKind(block.blockType);
			if (match)
			{
				Decrease(collectStart + i);
			}
		}
	}

	static HexaObjectDefine.BlockType StripeKind(HexaObjectDefine.BlockType type)
	{
		return type == HexaObjectDefine.BlockType.Stripe2 || type == HexaObjectDefine.BlockType.Stripe3 ? HexaObjectDefine.BlockType.Stripe1 : type;
	}

	/// <summary>
	/// An obstacle was cleared off the board.
	/// </summary>
	public void CollectObstacle(HexaObjectDefine.ObstacleType type)
	{
		for (int i = 0; i < collectList.Count; i++)
		{
			if (collectList[i].collectObjectType.obstacleType == type)
			{
				Decrease(collectStart + i);
			}
		}
	}

	/// <summary>
	/// A tile lost a layer; type is what it was before.
	/// </summary>
	public void TileHit(TileObjectDefine.TileType type)
	{
		int t = (int)type;
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
		{
			if (t <= (int)TileObjectDefine.TileType.Sand_Tile_Lv4)
			{
				Decrease(0);
			}
			else if (t <= (int)TileObjectDefine.TileType.Sand_Tile_PINK_Lv1)
			{
				Decrease(whitePaperCount > 0 ? 1 : 0);
			}
		}
		else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC && colCount.Length > 0)
		{
			colCount[0] = GameUtils.GetTileCountOnThePath();
			ShowCounts();
		}
	}

	/// <summary>
	/// Every goal is met. A score level has none to meet.
	/// </summary>
	public bool IsComplete()
	{
		if (colCount == null || colCount.Length == 0)
		{
			return false;
		}
		foreach (int count in colCount)
		{
			if (count > 0)
			{
				return false;
			}
		}
		return true;
	}

	public int GetLeftObjectCount(int gameMode)
	{
		int left = 0;
		if (colCount != null)
		{
			foreach (int count in colCount)
			{
				left += count;
			}
		}
		return left;
	}

	/// <summary>
	/// How much of the goals is done, in percent.
	/// </summary>
	public int GetProgressRatioPercentile(int gameMode, List<CollectObject> list)
	{
		if (totalCount <= 0)
		{
			return 0;
		}
		return (totalCount - GetLeftObjectCount(gameMode)) * 100 / totalCount;
	}

	/// <summary>
	/// The collect goals of the level (not the paper or path); false when it has none.
	/// </summary>
	public bool TryToGetCollectList(ref List<CollectObject> list)
	{
		list.AddRange(collectList);
		return collectList.Count > 0;
	}
}
