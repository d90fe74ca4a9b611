using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a level: builds it, takes the player's swaps and booster taps, resolves each turn (matches,
/// specials, drops, cascades), opens the in-game popups queued in POPUP_DEFINE, and ends the level
/// with the finale when the goals are met or with the continue popups when the moves run out.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// One entry of a column's drop table: what drops and its weight.
	/// </summary>
	public class DropPoint
	{
		public DropObjectType dropObjectType;
		public int rate;
	}

	protected GameManager() { }

	public GameObject popUpBlocker;
	public GameObject CoinUI;
	public GameObject HonorUI;
	public GameObject LifeUI;
	// The board objects of CreateManager.
	[HideInInspector] public GameObject BlocksObject;
	[HideInInspector] public GameObject TilesObject;
	public GameObject[] SubBlocks;
	public GameObject[] SubTiles;

	public int item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt;
	public int addMoveCnt;
	public int quest_cnt_1, quest_cnt_2, quest_cnt_3;
	// Failed swaps in a row before a hint shows by itself (option "miss_count"; 0: never).
	public int missCount;
	public int givenMoveCount;
	public System.DateTime finaleTime;

	public List<List<DropObjectType>> dropAddList;
	public List<List<DropPoint>> dropPointList;
	public List<DropObjectType> randomBlockList;
	public int randomBoxRate;

	const int FinaleMoveScore = 500;

	HashSet<string> fences = new HashSet<string>();
	bool isFinaleStarted;

	void Awake()
	{
		BlocksObject = Singleton<CreateManager>.Instance.Blocks.gameObject;
		TilesObject = Singleton<CreateManager>.Instance.backgroundTiles.gameObject;
		popUpBlocker.SetActive(false);
		CoinUI.SetActive(false);
		HonorUI.SetActive(false);
		LifeUI.SetActive(false);
	}

	void Start()
	{
		Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Subscribe(OnTimeline).AddTo(gameObject);
	}

	void OnTimeline(TimelineManager.EventType eventType)
	{
		if (eventType == TimelineManager.EventType.GameFailEnd && !POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP.CONTINUE))
		{
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.CONTINUE);
		}
	}

	/// <summary>
	/// Opens the next queued popup when none is on screen: the in-game popup of an in-game id, any other
	/// through PopupManager.
	/// </summary>
	void Update()
	{
		if (POPUP_DEFINE.IsDisplayed() || POPUP_DEFINE.IsEmpty())
		{
			return;
		}
		int popupID = POPUP_DEFINE.GetNextPopup();
		switch (popupID)
		{
			case POPUP_DEFINE.POPUP.CONTINUE: PopupSingleton<ComtinuePopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP.QUEST_CONTINUE: PopupSingleton<QuestContinuePopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP.TREASURE_CONTINUE: PopupSingleton<TreasureContinuePopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP: PopupSingleton<ItemShopPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP.PACKAGECOIN: PopupSingleton<PackageCoinShop>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP.NETWORK_RETRY: PopupSingleton<TreasureConnectionPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.LifeShop: PopupSingleton<InGameLifeShopPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.INGAME_MESSAGE: PopupSingleton<InGameMessagePopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.LevelFail: PopupSingleton<LevelFailPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.InGamFreeLife: PopupSingleton<InGameFreeLifePopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_TYPE.INGAME_STARTERPACK: PopupSingleton<InGameStarterPackPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.RecommedItem: PopupSingleton<InGameItemRecommedPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.LevelTreasureClear: PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup(); break;
			case POPUP_DEFINE.POPUP_LIST.LevelTreasureFail: PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup(); break;
			default: Singleton<PopupManager>.Instance.Showpopup(popupID); break;
		}
	}

	#region Level start

	/// <summary>
	/// Builds the board of the level: its drop table, mystery box outcomes, tiles, blocks and
	/// fences. With isStartDropBlock the empty cells fill from the top.
	/// </summary>
	public void GameStart(List<BlockDataObject> blockDataList, List<TileDataObject> tileDataList, string dropRate, string randomData, string fenceData)
	{
		GameGlobalData.isFinale = false;
		GameGlobalData.isCheckingTurn = false;
		GameGlobalData.isUseInGameItem = false;
		GameGlobalData.isCheckItemTurn = false;
		item1Cnt = item2Cnt = item3Cnt = item4Cnt = item5Cnt = 0;
		addMoveCnt = 0;
		isFinaleStarted = false;

		DataParsingManager parser = Singleton<DataParsingManager>.Instance;
		dropPointList = parser.ConvertDropRateString(dropRate);
		randomBlockList = parser.ConvertRandomDataString(randomData, out randomBoxRate);
		Singleton<CreateManager>.Instance.SetBoard(tileDataList, blockDataList);
		fences = parser.ConvertFenceString(fenceData);

		if (Singleton<GlobalDataManager>.Instance.isStartDropBlock && Singleton<CreateManager>.Instance.DropBlocks())
		{
			foreach (HexaObject block in new List<HexaObject>(Singleton<GlobalDataManager>.Instance.BlockDataList.Values))
			{
				HexaObjectAttribute a = block.hexaObjectAttribute;
				for (int i = 0; i < 10 && a.isShufflable && !a.isSpecial && Singleton<MatchManager>.Instance.HasMatchAt(a.x, a.y); i++)
				{
					a.colorType = Singleton<CreateManager>.Instance.RandomDrop(a.x).colorType;
					block.Refresh();
				}
			}
		}

		if (!GameGlobalData.isTreauseLevel && !GameGlobalData.isChallenge)
		{
			Singleton<TutorialManager>.Instance.firstCheckTutorial(GameGlobalData.NowPlayLevel);
		}
	}

	/// <summary>
	/// The start slide is over: the start boosters go on the board and play begins.
	/// </summary>
	public void OnReadyToStartComplet()
	{
		ApplyStartBoosters();
		GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;
		if (GameGlobalData.isTutorial && (Singleton<NetworkManager>.Instance.tutorialList == null || !Singleton<TutorialManager>.Instance.CheckInGameTutotrial(GameGlobalData.NowPlayLevel)))
		{
			GameGlobalData.isTutorial = false;
		}
		Singleton<GamePlay>.Instance.CheckObstacleTutorialButton();
		initGames();
	}

	// The boosters chosen before the level (moves, UFO, turtle, or their buffs) and the one won in the
	// start slide's offer.
	void ApplyStartBoosters()
	{
		InGameBoosterAdManager adBooster = Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager;
		switch (adBooster.EarnedBoosterID)
		{
			case 0: Singleton<MoveManager>.Instance.AddMoves(3); break;
			case 1: PlaceSpecial(HexaObjectDefine.BlockType.HeartBlock); break;
			case 2: PlaceSpecial(HexaObjectDefine.BlockType.Stripe1 + Random.Range(0, 3)); break;
			case 3: PlaceSpecial(HexaObjectDefine.BlockType.Triangle); break;
			case 4: Singleton<MoveManager>.Instance.AddMoves(1); break;
		}
		adBooster.ClearBooster();

		if (GameGlobalData.use3Moves)
		{
			Singleton<MoveManager>.Instance.AddMoves(3);
		}
		if (GameGlobalData.useUFO || Singleton<LifeManager>.Instance.isUFOBuff == 1)
		{
			PlaceSpecial(HexaObjectDefine.BlockType.Rainbow);
		}
		if (GameGlobalData.useTurtles || Singleton<LifeManager>.Instance.isTurtleBuff == 1)
		{
			PlaceSpecial(HexaObjectDefine.BlockType.Star);
		}

		// The one-try event's boosters of the player's hat step fly onto the board.
		OneClearBoosterRewardInfo oneTry = GameGlobalData.oneClearInfo.rewardInfo.Find(r => r.step == GameGlobalData.oneClearInfo.step.Value);
		for (int i = 0; GameUtils.IsNeedToShowOneClearContinuePopup() && oneTry != null && i < oneTry.listID.Count; i++)
		{
			for (int k = 0; k < oneTry.listCount[i]; k++)
			{
				int iid = oneTry.listID[i];
				FxOneTryBooster fx = PoolManager.Pools["PoolManager_GameEffect"].Spawn("FxOneTryBooster").GetComponent<FxOneTryBooster>();
				fx.SetIcon(iid);
				fx.MoveToPosition(BlocksObject.transform.position, 1f, () => GiveBooster(iid));
			}
		}
	}

	// A start booster given in the level: Move+3 (8), UFO (6), Turtle (7).
	void GiveBooster(int iid)
	{
		if (iid == 8)
		{
			Singleton<MoveManager>.Instance.AddMoves(3);
		}
		else if (iid == 6 || iid == 7)
		{
			PlaceSpecial(iid == 6 ? HexaObjectDefine.BlockType.Rainbow : HexaObjectDefine.BlockType.Star);
		}
	}

	// A plain block somewhere on the board becomes the special.
	HexaObject PlaceSpecial(HexaObjectDefine.BlockType type)
	{
		List<HexaObject> plain = new List<HexaObject>(Singleton<GlobalDataManager>.Instance.BlockDataList.Values).FindAll(b =>
			b.hexaObjectAttribute.isRemoveAble && !b.hexaObjectAttribute.isSpecial && !b.hexaObjectAttribute.isRandomBox && b.hexaObjectAttribute.obstacleType == 0);
		if (plain.Count == 0)
		{
			return null;
		}
		HexaObject block = plain[Random.Range(0, plain.Count)];
		block.hexaObjectAttribute.blockType = type;
		if (type == HexaObjectDefine.BlockType.Rainbow)
		{
			block.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
		}
		block.Refresh();
		return block;
	}

	#endregion

	#region Input

	bool IsInputReady()
	{
		return GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY && !GameGlobalData.isCheckingTurn
			&& Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput
			&& !popUpBlocker.activeSelf && !Singleton<DestroyManager>.Instance.BlockBlocker.activeSelf;
	}

	public bool IsFenced(int x, int y, ObjectUtils.PositionType direction)
	{
		return fences.Contains(x + "_" + y + "_" + (int)direction);
	}

	/// <summary>
	/// Two specials, or a Rainbow with any block, go off when swapped, whether or not they match.
	/// </summary>
	public bool IsSpecialSwap(HexaObject a, HexaObject b)
	{
		HexaObjectAttribute x = a.hexaObjectAttribute, y = b.hexaObjectAttribute;
		return x.isSpecial && y.isSpecial || x.blockType == HexaObjectDefine.BlockType.Rainbow && y.isSpecial == false && (y.isRemoveAble || y.isRandomBox)
			|| y.blockType == HexaObjectDefine.BlockType.Rainbow && (x.isRemoveAble || x.isRandomBox);
	}

	/// <summary>
	/// A finger swipes the block at (x1, y1) onto its neighbour at (x2, y2). The blocks swap and a
	/// move is spent when they make a match or are specials that go off together; otherwise they
	/// swap back. True when the move was taken.
	/// </summary>
	public bool SwapBlock(int x1, int y1, int x2, int y2)
	{
		if (!IsInputReady() || GameGlobalData.isUseInGameItem)
		{
			return false;
		}
		CreateManager board = Singleton<CreateManager>.Instance;
		HexaObject a = board.SelectBlockData(x1, y1);
		HexaObject b = board.SelectBlockData(x2, y2);
		int direction = ObjectUtils.Instance.GetDirection(x1, y1, x2, y2);
		if (a == null || b == null || direction < 0 || !a.hexaObjectAttribute.isSwappable || !b.hexaObjectAttribute.isSwappable || IsFenced(x1, y1, (ObjectUtils.PositionType)direction))
		{
			return false;
		}

		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		bool isTutorialSwap = GameGlobalData.isTutorial && tutorial.isSwapAction;
		if (GameGlobalData.isTutorial && (!isTutorialSwap || !IsTutorialMove(tutorial, x1, y1, x2, y2)))
		{
			return false;
		}

		Singleton<HintManager>.Instance.StopHint();
		board.SwapBlocks(a, b, true);
		bool special = IsSpecialSwap(a, b);
		if (!special && !Singleton<MatchManager>.Instance.HasMatchAt(x1, y1) && !Singleton<MatchManager>.Instance.HasMatchAt(x2, y2))
		{
			board.SwapBlocks(a, b, true);
			Singleton<HintManager>.Instance.StartHintTimer();
			GameGlobalData.missCount++;
			if (missCount > 0 && GameGlobalData.missCount >= missCount)
			{
				GameGlobalData.missCount = 0;
				GameGlobalData.missMatchHintCount++;
				Singleton<HintManager>.Instance.ShowHint();
			}
			return false;
		}

		GameGlobalData.missCount = 0;
		Singleton<GamePlay>.Instance.StopHint();
		GameGlobalData.isCheckingTurn = true;
		Singleton<MoveManager>.Instance.MoveCount();
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.PlayTurn);
		StartCoroutine(PlayTurn(a, b, special, isTutorialSwap));
		return true;
	}

	// The swap a tutorial step shows with its finger; any swap when the step shows none.
	static bool IsTutorialMove(TutorialManager tutorial, int x1, int y1, int x2, int y2)
	{
		if (tutorial.movePos == null || tutorial.movePos.Count < 2)
		{
			return true;
		}
		DataPos p = tutorial.movePos[0], q = tutorial.movePos[1];
		return ObjectUtils.Instance.GetDirection(p.x, p.y, q.x, q.y) < 0
			|| p.x == x1 && p.y == y1 && q.x == x2 && q.y == y2 || p.x == x2 && p.y == y2 && q.x == x1 && q.y == y1;
	}

	int ArmedItem()
	{
		GlobalDataManager data = Singleton<GlobalDataManager>.Instance;
		return data.isPunchGunButton ? (int)UIManager.InGameItemID.PunchGun
			: data.isSapButton ? (int)UIManager.InGameItemID.Shovel
			: data.isDartButton ? (int)UIManager.InGameItemID.Dart
			: data.isNetButton ? (int)UIManager.InGameItemID.NetGun
			: data.isScssorsButton ? (int)UIManager.InGameItemID.Scissors : -1;
	}

	/// <summary>
	/// A finger taps the cell (x, y) with the armed booster: the punch gun breaks the block, the
	/// shovel digs out its column, the cross dart its three lines, the net gun catches every block
	/// of its colour, the scissors cut the cell and its ring. No move is spent. True when used.
	/// </summary>
	public bool TouchBlock(int x, int y)
	{
		int iid = ArmedItem();
		CreateManager board = Singleton<CreateManager>.Instance;
		if (iid < 0 || GameGlobalData.isCheckingTurn || GameGlobalData.INGAME_STATE != GameGlobalData.GAME_PLAY || board.SelectTileData(x, y) == null)
		{
			return false;
		}

		List<DataPos> cells = new List<DataPos> { new DataPos(x, y) };
		HexaObject block = board.SelectBlockData(x, y);
		bool isFree = GameGlobalData.isPunchGunTutorial || GameGlobalData.isSandShovelGunTutorial || GameGlobalData.isCrossDartTutorial || GameGlobalData.isNetGunTutorial || GameGlobalData.isScissorsTutorial;
		switch (iid)
		{
			case (int)UIManager.InGameItemID.PunchGun:
				GameGlobalData.quest_punchgun_use++;
				break;
			case (int)UIManager.InGameItemID.Shovel:
				for (int row = 0; row <= board.maxPositionY; row++)
				{
					if (row != y)
					{
						cells.Add(new DataPos(x, row));
					}
				}
				GameGlobalData.quest_sandshovel_use++;
				break;
			case (int)UIManager.InGameItemID.Dart:
				for (int axis = 0; axis < 3; axis++)
				{
					DestroyManager.AddLine(cells, x, y, axis);
				}
				GameGlobalData.quest_crossdart_use++;
				break;
			case (int)UIManager.InGameItemID.NetGun:
				if (block != null && block.hexaObjectAttribute.isRemoveAble)
				{
					cells = board.GetAllCells().FindAll(c => board.SelectBlockData(c) != null && board.SelectBlockData(c).hexaObjectAttribute.isRemoveAble
						&& board.SelectBlockData(c).hexaObjectAttribute.colorType == block.hexaObjectAttribute.colorType);
				}
				GameGlobalData.quest_netgun_use++;
				break;
			default:
				DestroyManager.AddArea(cells, x, y, 1);
				GameGlobalData.quest_scissors_use++;
				break;
		}
		if (!isFree)
		{
			Singleton<NetworkManager>.Instance.ItemUse(iid);
		}

		InputManager.Instance.isItemTouchDown = false;
		InputManager.Instance.isItemActive = true;
		GameGlobalData.isCheckingTurn = true;
		Singleton<HintManager>.Instance.StopHint();
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.PlayTurn);
		StartCoroutine(PlayBlastTurn(cells, true));
		return true;
	}

	/// <summary>
	/// Hits the given cells as one turn that spends no move (boosters, the remove-all cheat).
	/// </summary>
	public void PlayBlast(List<DataPos> cells)
	{
		if (!IsInputReady())
		{
			return;
		}
		GameGlobalData.isCheckingTurn = true;
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.PlayTurn);
		StartCoroutine(PlayBlastTurn(cells, false));
	}

	/// <summary>
	/// A booster is armed (iid) or put away (-1). The shovel lights the tiles it can dig.
	/// </summary>
	public void SetItemUse(bool isUse, int iid)
	{
		GameGlobalData.isCheckItemTurn = isUse;
		InputManager.Instance.isItemTouchDown = false;
		if (!isUse)
		{
			InitTile();
		}
		else if (iid == (int)UIManager.InGameItemID.Shovel)
		{
			foreach (TileObject tile in Singleton<GlobalDataManager>.Instance.TileDataList.Values)
			{
				tile.SetTutorialTile();
			}
		}
	}

	/// <summary>
	/// Takes the aiming marks off every tile.
	/// </summary>
	public void InitTile()
	{
		foreach (TileObject tile in Singleton<GlobalDataManager>.Instance.TileDataList.Values)
		{
			tile.initTutorialTile();
		}
	}

	#endregion

	#region Turns

	IEnumerator PlayTurn(HexaObject a, HexaObject b, bool special, bool isTutorialSwap)
	{
		Singleton<DestroyManager>.Instance.BeginTurn();
		yield return new WaitForSeconds(0.2f);
		if (special)
		{
			Singleton<DestroyManager>.Instance.ActivateSwap(a, b);
			a = b = null;
		}
		yield return Resolve(a, b);
		Singleton<DestroyManager>.Instance.EndTurn();
		GameGlobalData.isCheckingTurn = false;
		if (isTutorialSwap && GameGlobalData.isTutorial)
		{
			Singleton<TutorialManager>.Instance.CLoseNextStep();
		}
		initGames();
	}

	IEnumerator PlayBlastTurn(List<DataPos> cells, bool isItem)
	{
		Singleton<DestroyManager>.Instance.BeginTurn();
		Singleton<DestroyManager>.Instance.DestroyCells(cells);
		yield return Resolve(null, null);
		if (isItem)
		{
			GlobalDataManager data = Singleton<GlobalDataManager>.Instance;
			data.isPunchGunButton = data.isSapButton = data.isDartButton = data.isNetButton = data.isScssorsButton = false;
			SetItemUse(false, -1);
			GameGlobalData.isUseInGameItem = false;
			InputManager.Instance.isItemActive = false;
			Singleton<ItemUsePopup>.Instance.Close();
			Singleton<UIManager>.Instance.BotUIInit();
		}
		GameGlobalData.isCheckingTurn = false;
		initGames();
	}

	/// <summary>
	/// Removes the matches the board holds, makes their specials and refills the board, again and
	/// again until it settles.
	/// </summary>
	IEnumerator Resolve(HexaObject moved, HexaObject target)
	{
		while (true)
		{
			List<Data_SpecialMatch> specials = new List<Data_SpecialMatch>();
			List<HexaObject> matched = Singleton<MatchManager>.Instance.FindMatches(specials, moved, target);
			moved = target = null;
			if (matched.Count > 0)
			{
				Singleton<DestroyManager>.Instance.DestroyMatch(matched);
				Singleton<DestroyManager>.Instance.CreateSpecials(specials);
				yield return new WaitForSeconds(0.25f);
			}
			if (Singleton<CreateManager>.Instance.DropBlocks())
			{
				yield return new WaitForSeconds(0.25f);
			}
			else if (matched.Count == 0)
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Where the level stands once a turn has settled: won (the finale), out of moves (the continue
	/// popup, or the finale on a score level that reached its first star), or waiting for the next
	/// move, after a shuffle when no move is left.
	/// </summary>
	public void initGames()
	{
		if (GameGlobalData.INGAME_STATE == GameGlobalData.FINALE || Singleton<GoalManager>.Instance.IsComplete())
		{
			StartFinale();
			return;
		}
		if (Singleton<MoveManager>.Instance.moveCount <= 0)
		{
			if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SCORE && Singleton<ScoreManager>.Instance.currentScore >= GameGlobalData.star_point_1)
			{
				StartFinale();
			}
			else
			{
				GameGlobalData.INGAME_STATE = GameGlobalData.GAME_FAIL;
				Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.GameFailEnd);
			}
			return;
		}
		if (Singleton<HintManager>.Instance.FindHint() == null)
		{
			Singleton<ShuffleManager>.Instance.InitShuffle();
		}
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
	}

	/// <summary>
	/// Play goes on after moves were added in a continue popup.
	/// </summary>
	public void ContinueGame()
	{
		GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;
		initGames();
	}

	#endregion

	#region Level end

	void StartFinale()
	{
		if (isFinaleStarted)
		{
			return;
		}
		isFinaleStarted = true;
		Singleton<MetaContentsManager>.Instance.hwShareManager.SetNoMoreMoveClear(Singleton<MoveManager>.Instance.moveCount <= 0);
		GameGlobalData.INGAME_STATE = GameGlobalData.FINALE;
		Singleton<GamePlay>.Instance.StopHint();
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Finale);
		Singleton<SlideManager>.Instance.ShowFinaleEffect();
	}

	/// <summary>
	/// The bonus after the finale effect: every move left turns a block into a Stripe, every
	/// special on the board goes off, then the result is sent and the clear popup opens.
	/// </summary>
	public void ShowFinaleReal()
	{
		finaleTime = System.DateTime.Now;
		StartCoroutine(PlayFinale());
	}

	IEnumerator PlayFinale()
	{
		SleepBubbleFishBlock();
		Singleton<UIManager>.Instance.ShowSkipButton();
		MoveManager moves = Singleton<MoveManager>.Instance;
		while (moves.moveCount > 0 && PlaceSpecial(HexaObjectDefine.BlockType.Stripe1 + Random.Range(0, 3)) != null)
		{
			moves.moveCount--;
			moves.ShowMoveCount();
			Singleton<ScoreManager>.Instance.AddScore(FinaleMoveScore);
			yield return new WaitForSeconds(0.1f);
		}
		while (true)
		{
			List<DataPos> specials = Singleton<CreateManager>.Instance.GetAllCells().FindAll(c =>
				Singleton<CreateManager>.Instance.SelectBlockData(c) != null && Singleton<CreateManager>.Instance.SelectBlockData(c).hexaObjectAttribute.isSpecial);
			if (specials.Count == 0)
			{
				break;
			}
			Singleton<DestroyManager>.Instance.BeginTurn();
			Singleton<DestroyManager>.Instance.DestroyCells(specials);
			yield return Resolve(null, null);
		}
		Time.timeScale = 1f;
		Singleton<UIManager>.Instance.HideSkipButton();
		SendClearResult();
	}

	// As the clear is reported to the server for each kind of level, then the clear popup.
	void SendClearResult()
	{
		Singleton<LifeManager>.Instance.AddLife1();
		GameGlobalData.isQuestClearLevelPlus = true;
		CheckQuest();
		int score = Singleton<ScoreManager>.Instance.currentScore;
		int moves = Singleton<MoveManager>.Instance.moveCount;
		if (GameGlobalData.isTreauseLevel)
		{
			ReTryTBoxResult();
			PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
			return;
		}
		if (GameGlobalData.isChampLeagueLevel)
		{
			Singleton<NetworkManager>.Instance.SendChampGameResult(true, score, GameGlobalData.NowPlayLevel, moves, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0, 0);
		}
		else
		{
			Singleton<NetworkManager>.Instance.GameResult(true, score, GameGlobalData.NowPlayLevel, moves, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0, 0);
		}
		PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
	}

	/// <summary>
	/// Sends the treasure level's clear (again, when the connection popup retries it).
	/// </summary>
	public void ReTryTBoxResult()
	{
		Singleton<NetworkManager>.Instance.GameResulttBox(true, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, Singleton<MoveManager>.Instance.moveCount,
			addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0, false);
	}

	/// <summary>
	/// Bubbles spread no more once the level is won.
	/// </summary>
	public void SleepBubbleFishBlock()
	{
		Singleton<DestroyManager>.Instance.isBubbleSleep = true;
	}

	/// <summary>
	/// This level's progress on the player's three quests, by each quest's goal number: 1 is a
	/// cleared level, then the GameGlobalData counts in the order they are declared.
	/// </summary>
	public void CheckQuest()
	{
		quest_cnt_1 = quest_cnt_2 = quest_cnt_3 = 0;
		List<QuestInfo_Json> quests = Singleton<NetworkManager>.Instance.questInfoList;
		if (quests == null)
		{
			return;
		}
		int[] counts =
		{
			GameGlobalData.isQuestClearLevelPlus ? 1 : 0,
			GameGlobalData.quest_red_block_remove, GameGlobalData.quest_orange_block_remove, GameGlobalData.quest_yellow_block_remove,
			GameGlobalData.quest_green_block_remove, GameGlobalData.quest_blue_block_remove, GameGlobalData.quest_purple_block_remove,
			GameGlobalData.quest_rocket_create, GameGlobalData.quest_boomerang_create, GameGlobalData.quest_tnt_create,
			GameGlobalData.quest_turtle_create, GameGlobalData.quest_ufo_create,
			GameGlobalData.quest_topspin_remove, GameGlobalData.quest_jack_remove, GameGlobalData.quest_pocketball_remove,
			GameGlobalData.quest_ballpool_remove, GameGlobalData.quest_paperflight_remove, GameGlobalData.quest_colorpaperflight_remove,
			GameGlobalData.quest_tick_remove, GameGlobalData.quest_legoblock_remove, GameGlobalData.quest_pack_remove, GameGlobalData.quest_bear_remove,
			GameGlobalData.quest_3move_use, GameGlobalData.quest_ufo_use, GameGlobalData.quest_turtle_use, GameGlobalData.quest_punchgun_use,
			GameGlobalData.quest_sandshovel_use, GameGlobalData.quest_crossdart_use, GameGlobalData.quest_netgun_use, GameGlobalData.quest_scissors_use,
			GameGlobalData.quest_random_remove, GameGlobalData.quest_shiled_remove, GameGlobalData.quest_bubble_remove, GameGlobalData.quest_bunny_remove,
			GameGlobalData.quest_rocket_remove, GameGlobalData.quest_boomerang_remove, GameGlobalData.quest_tnt_remove,
			GameGlobalData.quest_turtle_remove, GameGlobalData.quest_ufo_remove, GameGlobalData.quest_pink_block_remove,
		};
		for (int i = 0; i < quests.Count && i < 3; i++)
		{
			int goal = quests[i].q_goal;
			int count = goal >= 1 && goal <= counts.Length ? counts[goal - 1] : 0;
			if (i == 0) quest_cnt_1 = count;
			else if (i == 1) quest_cnt_2 = count;
			else quest_cnt_3 = count;
		}
	}

	#endregion

	#region Coin button

	/// <summary>
	/// Shows or hides the coin counter; overBlocker lifts it above the popup blocker.
	/// </summary>
	public void ShowCoinUI(bool isShow, bool overBlocker = false)
	{
		CoinUI.SetActive(isShow);
		if (Singleton<NetworkManager>.Instance.userInfo != null)
		{
			CoinUI.GetComponentInChildren<Text>(true).text = Singleton<NetworkManager>.Instance.userInfo.coin.ToString();
		}
		if (overBlocker)
		{
			SetCoinButtonOverTheBlocker(1);
		}
		else
		{
			SetCoinButtonNormal();
		}
	}

	public void SetCoinButtonOverTheBlocker(int order)
	{
		Canvas canvas = CoinUI.GetComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingOrder = popUpBlocker.GetComponent<Canvas>().sortingOrder + order;
	}

	public void SetCoinButtonNormal()
	{
		CoinUI.GetComponent<Canvas>().overrideSorting = false;
	}

	#endregion
}
