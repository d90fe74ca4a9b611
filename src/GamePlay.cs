/*
 * Runs the in-game scene. Start records which play mode is active, resets the per-level counters,
 * and loads the level layout. The layout comes either from map-tool JSON or from the network level
 * list for normal, treasure or champions-league play, and is handed to GameManager, MoveManager,
 * ScoreManager and GoalManager. Start then attaches any sub-levels and runs the opening
 * background, block and slide sequence. Most shared state lives in GameGlobalData and the manager
 * singletons, so order matters: the level must load before CheckForSubLevel, and subLevelCount
 * must be final before the intro coroutine reads it. The remaining methods are test and UI
 * buttons, the sale countdown, the top-bar shake and the heart/coin highlight fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

using UniRx;
using DG.Tweening;
using JsonFx.Json;
using static HexaObjectDefine;

/// <summary>
/// The protected constructor means outside code cannot create this with new, so the instance is
/// reached through Singleton&lt;GamePlay&gt;.Instance like the other managers it calls.
/// </summary>
public class GamePlay : Singleton<GamePlay> {
	/// <summary>
	/// Filled by accessData from GameGlobalData.mapToolData in Start and then read by key. It is
	/// replaced with a fresh dictionary on every Start, so values from an earlier level never leak
	/// into the next one.
	/// </summary>
	private Dictionary<string, string> gameData;	// 맵툴 연동시 사용하는 변수들

	public GameObject LoadingBlocker;
	public List<string> IngameItemUseList = new List<string>();
	public SpriteRenderer BackImage;

	public GameObject devObject;

	public GameObject TopUIObject;

    public bool isExistSubLevel;		// 섭 레벨 존재 여부
    /// <summary>
    /// CheckForSubLevel increments this once for every matching sub-level entry; it is never reset
    /// there. The intro coroutines read it to choose between the block pop-in (0 or less) and the
    /// sub-level pan.
    /// </summary>
    public int subLevelCount;			// 하위 레벨 갯수

	public GameObject LoadingTextAni;

	public Text questText1;
	public Text questText2;
	public Text questText3;

	public GameObject OptionButton;

	public GameObject popupTestObj;
	public GameObject SaleTimeObj;
	public Text SaleTimeText;

	//----------------
	[Header("EarnEffect")]
	public Transform HeartPos;
	public Transform CoinPos;
	public Transform MedalPos;
	public Image imgHeartAlpha;
	public Image imgCoinAlpha;
	public RectTransform GameUITop;
	public RectTransform GameUIBot;
	public Transform GameBgTransform;

	public RectTransform CoinUI;
	public RectTransform LifeUI;
	public RectTransform MedalUI;
    //--------------

    // 방해블럭 튜토리얼 버튼
    public GameObject ObstacleTutorialButtonObject;

    // popup transform
    public Transform PopupTr;

	/// <summary>
	/// Initialized in Start only when IsGoalHintTargetMode reports true; ResetHint and StopHint
	/// null-check it before forwarding.
	/// </summary>
	[SerializeField] GoalHintManager goalHintManager;

	#region Shaker
	[Header("Shaker")]
	public BoardShaker boardShaker;
	#endregion

	private int selectItemId;

	protected GamePlay()
	{
	}

	/// <summary>
	/// Fills one, two or three quest labels as "goal : count", depending on how many quests the
	/// server sent. For example, with two quests, questText1 shows entry 0 with quest_cnt_1 and
	/// questText2 shows entry 1 with quest_cnt_2, while questText3 is left untouched. An empty
	/// list, a list of more than three, or a null list changes no label.
	/// </summary>
	public void ShowQuestText()
	{
		if (Singleton<NetworkManager>.Instance.questInfoList != null) {
			if (Singleton<NetworkManager>.Instance.questInfoList.Count == 1) {
				questText1.text = Singleton<NetworkManager>.Instance.questInfoList [0].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_1.ToString ();
			} else if (Singleton<NetworkManager>.Instance.questInfoList.Count == 2) {
				questText1.text = Singleton<NetworkManager>.Instance.questInfoList [0].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_1.ToString ();

				questText2.text = Singleton<NetworkManager>.Instance.questInfoList [1].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_2.ToString ();
			} else if (Singleton<NetworkManager>.Instance.questInfoList.Count == 3) {
				questText1.text = Singleton<NetworkManager>.Instance.questInfoList [0].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_1.ToString ();

				questText2.text = Singleton<NetworkManager>.Instance.questInfoList [1].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_2.ToString ();

				questText3.text = Singleton<NetworkManager>.Instance.questInfoList [2].q_goal + " : " +
				Singleton<GameManager>.Instance.quest_cnt_3.ToString ();
			}
		}
	}

	/// <summary>
	/// Hides the dev panel and clears isCheat. In dev builds Start shows devObject only while
	/// isCheat is set, so the panel also stays hidden after the scene reloads.
	/// </summary>
	public void ClickOff()
	{
		devObject.SetActive (false);

		// 치트메뉴 막기
		GameGlobalData.isCheat = false;
	}

	/// <summary>
	/// CurrentItem is set before the popup id is queued, so the shop is already pointing at the
	/// chosen item when it opens.
	/// </summary>
	public void ClickTestItemShop(int idx)
	{
		PopupSingleton<ItemShopPopup>.Instance.CurrentItem = idx;

		POPUP_DEFINE.Add(18);
	}

	/// <summary>
	/// isTest and loadIDx must be written before ShowPopup, because the popup is shown right after
	/// with those values already in place.
	/// </summary>
	public void ClickTestLoading(int idx)
	{
		PopupSingleton<InGameLoadingPopup>.Instance.isTest = true;
		PopupSingleton<InGameLoadingPopup>.Instance.loadIDx = idx;
		PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
	}

	public void ClickTestConnectionLost()
	{
		POPUP_DEFINE.Add(4);
	}

	public void ClickTestFunCombo()
	{
	}

	/// <summary>
	/// Test helper that puts the account into a low-life, recently-failed state: one life, a retry
	/// recommendation count of 3, the current level recorded as last failed with a count of 4, zero
	/// purchases and five ad-booster and ad-life uses.
	/// </summary>
	public void ClickTestItemRe()
	{
		Singleton<LifeManager>.Instance.life = 1;

		GameGlobalData.recommed_retry_count = 3;
		GameGlobalData.lastFailedLevel = GameGlobalData.NowPlayLevel;
		GameGlobalData.lastFailedCount = 4;

		Singleton<NetworkManager>.Instance.userInfo.pay_count = 0;

        GameDataManager.GameData.ad_booster_available_cnt = 5;
        GameDataManager.GameData.ad_life_available_cnt = 5;
    }

	public void PopupTest()
	{
		popupTestObj.SetActive (true);
	}

	public void ClosePopupTest()
	{
		popupTestObj.SetActive (false);
	}

	public void ClickMinusMove()
	{
		Singleton<MoveManager>.Instance.MoveCount ();
	}

	/// <summary>
	/// Sets the counter to 1 and then makes the same MoveCount call that ClickMinusMove makes on
	/// each press.
	/// </summary>
	public void CHEAT_ClickMove0() 
	{
		Singleton<MoveManager>.Instance.moveCount = 1;
		Singleton<MoveManager>.Instance.MoveCount();
	}

	/// <summary>
	/// Cheat clear. It blanks the goal labels for the current mode, moves the game into FINALE,
	/// zeroes the collected counts and asks GameManager to reinitialise. The hint is stopped both
	/// before the labels change and again after the state switch.
	/// </summary>
	public void MClear()
	{
		Singleton<HintManager>.Instance.StopHint ();

		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) 
		{
			// Tile mode tolerates a null collectList and then blanks only the single-goal label.
			// For a list of size n it blanks the label set for n+1 goals, while the collect branch
			// below blanks the set for n goals; for example, Count 1 here clears the two- and
			// three-goal labels.
			if (GameGlobalData.collectList == null) {
				Singleton<GoalManager>.Instance.colT1.text = string.Empty;
			} else {
				if (GameGlobalData.collectList.Count == 0) {
					Singleton<GoalManager>.Instance.colT1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT2_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT2_2.text = string.Empty;
				} else if (GameGlobalData.collectList.Count == 1) {
					Singleton<GoalManager>.Instance.colT2_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT2_2.text = string.Empty;
					Singleton<GoalManager>.Instance.colT3_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT3_2.text = string.Empty;
					Singleton<GoalManager>.Instance.colT3_3.text = string.Empty;
				} else if (GameGlobalData.collectList.Count == 2) {
					Singleton<GoalManager>.Instance.colT3_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT3_2.text = string.Empty;
					Singleton<GoalManager>.Instance.colT3_3.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_2.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_3.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_4.text = string.Empty;
				} else if (GameGlobalData.collectList.Count == 3) {
					Singleton<GoalManager>.Instance.colT4_1.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_2.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_3.text = string.Empty;
					Singleton<GoalManager>.Instance.colT4_4.text = string.Empty;
				}
			}
		}
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT) 
		{
			// Unlike the tile branch, this branch reads Count without a null check, so collectList
			// must be set in collect mode. Counts outside 1 to 4 blank nothing.
			if (GameGlobalData.collectList.Count == 1) {
				Singleton<GoalManager>.Instance.colT1.text = string.Empty;
			} else if (GameGlobalData.collectList.Count == 2) {
				Singleton<GoalManager>.Instance.colT2_1.text = string.Empty;
				Singleton<GoalManager>.Instance.colT2_2.text = string.Empty;
			} else if (GameGlobalData.collectList.Count == 3) {
				Singleton<GoalManager>.Instance.colT3_1.text = string.Empty;
				Singleton<GoalManager>.Instance.colT3_2.text = string.Empty;
				Singleton<GoalManager>.Instance.colT3_3.text = string.Empty;
			} else if (GameGlobalData.collectList.Count == 4) {
				Singleton<GoalManager>.Instance.colT4_1.text = string.Empty;
				Singleton<GoalManager>.Instance.colT4_2.text = string.Empty;
				Singleton<GoalManager>.Instance.colT4_3.text = string.Empty;
				Singleton<GoalManager>.Instance.colT4_4.text = string.Empty;
			}
        }
		else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
		{
			Singleton<GoalManager>.Instance.colT1.text = string.Empty;
		}

		// The bubble-fish blocks are put to sleep before the state flips to FINALE, and the goal
		// counters are zeroed before initGames.
		Singleton<GameManager>.Instance.SleepBubbleFishBlock ();
		GameGlobalData.INGAME_STATE = GameGlobalData.FINALE;
		Singleton<HintManager>.Instance.StopHint ();

		if (Singleton<GoalManager>.Instance.colCount != null) {
			for (int ix = 0; ix < Singleton<GoalManager>.Instance.colCount.Length; ix++) {
				Singleton<GoalManager>.Instance.colCount [ix] = 0;
			}
		}

		Singleton<GameManager>.Instance.initGames();
	}

	/// <summary>
	/// If the previous shake tween is still alive it is restarted rather than stacked with a second
	/// one. Otherwise a new shake is built from durationShake, strengthShake and vibratoShake, and
	/// on completion it snaps the top bar's anchored position back to (0, 0).
	/// </summary>
	public void ShakeTopUI()
	{
		if (tweenTopUI != null && tweenTopUI.IsActive ()) {
			tweenTopUI.Restart (true);
		} else {
			tweenTopUI = TopUIObject.transform.DOShakePosition (durationShake, strengthShake, vibratoShake)
				.OnComplete (() => {
					TopUIObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				});
		}
	}

	public void vibratePhone()
	{
	}

	/// <summary>
	/// The state is set to GAME_FAIL before the timeline event fires, so handlers of GameFailEnd
	/// already see the failed state.
	/// </summary>
	public void FailBtn()
	{
		GameGlobalData.INGAME_STATE = GameGlobalData.GAME_FAIL;
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.GameFailEnd);
	}

	/// <summary>
	/// Cheat clear with a chosen star count. idx 1 also zeroes the remaining moves and sets the
	/// score to the one-star threshold; 2 and 3 set the two- and three-star thresholds. Any other
	/// idx keeps the current score. A life is then added, goal counts are zeroed, quests are
	/// checked, and the result is sent before the clear popup opens.
	/// </summary>
	public void ClearBtn(int idx)
	{
		if (idx == 1) {
			Singleton<MoveManager>.Instance.moveCount = 0;
			Singleton<ScoreManager>.Instance.currentScore = GameGlobalData.star_point_1;
		} else if( idx == 2) {
			Singleton<ScoreManager>.Instance.currentScore = GameGlobalData.star_point_2;
		} else if( idx == 3 ) {
			Singleton<ScoreManager>.Instance.currentScore = GameGlobalData.star_point_3;
		}

		Singleton<LifeManager>.Instance.AddLife1 ();

		if (Singleton<GoalManager>.Instance.colCount != null) {
			for (int ix = 0; ix < Singleton<GoalManager>.Instance.colCount.Length; ix++) {
				Singleton<GoalManager>.Instance.colCount [ix] = 0;
			}
		}

        // quest clear check
		Singleton<GameManager>.Instance.CheckQuest();

		// The result goes to one of three endpoints depending on the mode. Treasure levels report
		// NowPlayTreasureLevel, while champions-league and normal levels report NowPlayLevel; all
		// three pass the remaining moves, extra moves and five item-use counts.
		if (GameGlobalData.isTreauseLevel) 
		{
			Singleton<NetworkManager>.Instance.GameResulttBox (true, 
				Singleton<ScoreManager>.Instance.currentScore, 
				GameGlobalData.NowPlayTreasureLevel, 
				Singleton<MoveManager>.Instance.moveCount, 
				Singleton<GameManager>.Instance.addMoveCnt,
				Singleton<GameManager>.Instance.item1Cnt, 
				Singleton<GameManager>.Instance.item2Cnt,
				Singleton<GameManager>.Instance.item3Cnt, 
				Singleton<GameManager>.Instance.item4Cnt, 
				Singleton<GameManager>.Instance.item5Cnt,
				0,
				false);
		} 
		else if (GameGlobalData.isChampLeagueLevel) 
		{
			Singleton<NetworkManager>.Instance.SendChampGameResult(true,
																	Singleton<ScoreManager>.Instance.currentScore,
																	GameGlobalData.NowPlayLevel,
																	Singleton<MoveManager>.Instance.moveCount,
																	Singleton<GameManager>.Instance.addMoveCnt,
																	Singleton<GameManager>.Instance.item1Cnt, 
																	Singleton<GameManager>.Instance.item2Cnt,
																	Singleton<GameManager>.Instance.item3Cnt, 
																	Singleton<GameManager>.Instance.item4Cnt, 
																	Singleton<GameManager>.Instance.item5Cnt,
                                                                    0,
																	0);
		}
		else 
		{
			Singleton<NetworkManager>.Instance.GameResult (true, 
				Singleton<ScoreManager>.Instance.currentScore, 
				GameGlobalData.NowPlayLevel, 
				Singleton<MoveManager>.Instance.moveCount, 
				Singleton<GameManager>.Instance.addMoveCnt,
				Singleton<GameManager>.Instance.item1Cnt, 
				Singleton<GameManager>.Instance.item2Cnt,
				Singleton<GameManager>.Instance.item3Cnt, 
				Singleton<GameManager>.Instance.item4Cnt, 
				Singleton<GameManager>.Instance.item5Cnt,
				0,
				0);
		}

		// Treasure levels get their own clear popup; champions-league and normal levels share
		// LevelClearPopup.
		if (GameGlobalData.isTreauseLevel)      PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
		else                                    PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
	}

	public void Welrolin3missionTestButton()
	{
	}

	/// <summary>
	/// Quest-test clear. The score is always set to the three-star threshold, the remaining moves
	/// come from GameGlobalData.remainMoveCount instead of MoveManager, and idx is passed as the
	/// last argument of GameResult.
	/// </summary>
	public void QuestClearBtn(int idx)
	{
		Singleton<ScoreManager>.Instance.currentScore = GameGlobalData.star_point_3;

		Singleton<LifeManager>.Instance.AddLife1 ();

		Singleton<NetworkManager>.Instance.GameResult (true, 
			Singleton<ScoreManager>.Instance.currentScore, 
			GameGlobalData.NowPlayLevel, 
			GameGlobalData.remainMoveCount, 
			Singleton<GameManager>.Instance.addMoveCnt,
			Singleton<GameManager>.Instance.item1Cnt, 
			Singleton<GameManager>.Instance.item2Cnt,
			Singleton<GameManager>.Instance.item3Cnt, 
			Singleton<GameManager>.Instance.item4Cnt, 
			Singleton<GameManager>.Instance.item5Cnt,
			0,
			idx);

		PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
	}

	/// <summary>
	/// Zeroes every per-level quest counter in GameGlobalData, clears isQuestClearLevelPlus and
	/// resets move5ItemCount.
	/// </summary>
	public void InitQuestCount()
	{
		GameGlobalData.isQuestClearLevelPlus = false;
	    GameGlobalData.quest_red_block_remove = 0;
		GameGlobalData.quest_orange_block_remove = 0;
		GameGlobalData.quest_yellow_block_remove = 0;
		GameGlobalData.quest_green_block_remove = 0;
		GameGlobalData.quest_blue_block_remove = 0;
		GameGlobalData.quest_purple_block_remove = 0;
		GameGlobalData.quest_rocket_create = 0;
		GameGlobalData.quest_boomerang_create = 0;
		GameGlobalData.quest_tnt_create = 0;
		GameGlobalData.quest_turtle_create = 0;
		GameGlobalData.quest_ufo_create = 0;
		GameGlobalData.quest_rocket_rocket_create = 0;
		GameGlobalData.quest_rocket_boomerang_create = 0;
		GameGlobalData.quest_rocket_tnt_create = 0;
		GameGlobalData.quest_rocket_turtle_create = 0;
		GameGlobalData.quest_rocket_ufo_create = 0;
		GameGlobalData.quest_boomerang_boomerang_create = 0;
		GameGlobalData.quest_boomerang_tnt_create = 0;
		GameGlobalData.quest_boomerang_turtle_create = 0;
		GameGlobalData.quest_boomerang_ufo_create = 0;
		GameGlobalData.quest_tnt_tnt_create = 0;
		GameGlobalData.quest_tnt_turtle_create = 0;
		GameGlobalData.quest_tnt_ufo_create = 0;
		GameGlobalData.quest_turtle_turtle_create = 0;
		GameGlobalData.quest_turtle_ufo_create = 0;
		GameGlobalData.quest_ufo_ufo_create = 0;
		GameGlobalData.quest_topspin_remove = 0;
		GameGlobalData.quest_jack_remove = 0;
		GameGlobalData.quest_pocketball_remove = 0;
		GameGlobalData.quest_ballpool_remove = 0;
		GameGlobalData.quest_paperflight_remove = 0;
		GameGlobalData.quest_colorpaperflight_remove = 0;
		GameGlobalData.quest_tick_remove = 0;
		GameGlobalData.quest_legoblock_remove = 0;
		GameGlobalData.quest_pack_remove = 0;
		GameGlobalData.quest_bear_remove = 0;
		GameGlobalData.quest_3move_use = 0;
		GameGlobalData.quest_scissors_use = 0;
		GameGlobalData.quest_ufo_use = 0;
		GameGlobalData.quest_turtle_use = 0;
		GameGlobalData.quest_punchgun_use = 0;
		GameGlobalData.quest_sandshovel_use = 0;
		GameGlobalData.quest_crossdart_use = 0;
		GameGlobalData.quest_netgun_use = 0;
		GameGlobalData.quest_over_mypoint = 0;
		GameGlobalData.quest_over_friends_point = 0;
		GameGlobalData.quest_shiled_remove = 0;
		GameGlobalData.quest_random_remove = 0;
		GameGlobalData.quest_cristal_trophy = 0;
		GameGlobalData.quest_gold_trophy = 0;
		GameGlobalData.quest_bubble_remove = 0;
		GameGlobalData.quest_bunny_remove = 0;
		GameGlobalData.quest_jandi_remove = 0;
		GameGlobalData.quest_rocket_remove = 0;
		GameGlobalData.quest_boomerang_remove = 0;
		GameGlobalData.quest_tnt_remove = 0;
		GameGlobalData.quest_turtle_remove = 0;
		GameGlobalData.quest_ufo_remove = 0;
		GameGlobalData.quest_pink_block_remove = 0;
		GameGlobalData.move5ItemCount = 0;
	}

	/// <summary>
	/// Runs before any Start, so other components starting in this scene already see INGAME_SCENE
	/// as the current scene.
	/// </summary>
	void Awake()
	{
		GameGlobalData.CURRENT_SCENE = GameGlobalData.INGAME_SCENE;
	}

	/// <summary>
	/// Picks the background sprite. Treasure and champions-league levels use fixed images, and
	/// normal levels cycle through seven stage images, with each image covering 15 levels.
	/// </summary>
	private void SetIngameBackGroundImage()
	{
		string backgroundImageName = "Bg_Stage001";

		//보물섬인 경우
		if (GameGlobalData.isTreauseLevel)
        {
			backgroundImageName = "Bg_Stage_Treasure";
		}
		//챔피언스리그인 경우
		else if (GameGlobalData.isChampLeagueLevel)
        {
			backgroundImageName = "Bg_Stage_Crown";
		}
		//인게임
		else 
		{
			//몇번째 스테이지인지
			int stageID = (GameGlobalData.NowPlayLevel - 1) / 15 + 1;
			// Worked examples: level 1 gives (0/15)+1 = 1, which is "Bg_Stage001". Level 100 gives
			// 99/15+1 = 7, and 7 % 7 == 0 maps to 7, which is "Bg_Stage007". Level 106 gives
			// 105/15+1 = 8, and 8 % 7 = 1, which wraps back to "Bg_Stage001".
			if (stageID % 7 == 0)
            {
				stageID = 7;
			}
            else
            {
				stageID = stageID % 7;
			}

			backgroundImageName = "Bg_Stage00" + stageID.ToString();
		}

		// Resources.Load returns null when no sprite exists at the path, in which case the
		// background is left without a sprite.
		Sprite sprite = Resources.Load<Sprite>("IngameBG/" + backgroundImageName);
		BackImage.sprite = sprite;
	}

	/// <summary>
	/// continuous_fail_count is reset only when the play type changes. For example, going from
	/// NORMAL to TREASURE zeroes it, while replaying NORMAL keeps counting. The last level is
	/// updated on every call.
	/// </summary>
	private void SetLastPlayHistory(PlayType type, int level)
    {
		if (GameGlobalData.LastPlayType != type)
		{
			GameGlobalData.LastPlayType = type;
			GameGlobalData.continuous_fail_count = 0;
		}
		GameGlobalData.LastPlayLevel = level;
	}

	/// <summary>
	/// Scene entry. The order is: record play history and reset counters, set the background and
	/// analytics, reset the UI, then load the level from map-tool data or from the per-mode network
	/// list. Sub-levels are attached only after the main board is built, and the intro coroutine
	/// starts only after subLevelCount has its final value.
	/// </summary>
	void Start()
	{
		//최근 플레이한 게임 모드 타입 체크
		if (GameGlobalData.isTreauseLevel)
		{
			SetLastPlayHistory(PlayType.TREASURE, GameGlobalData.NowPlayTreasureLevel);
		}
		else if (GameGlobalData.isChampLeagueLevel)
		{
			SetLastPlayHistory(PlayType.CHAMPION, GameGlobalData.NowPlayLevel);
		}
		else
		{
			SetLastPlayHistory(PlayType.NORMAL, GameGlobalData.NowPlayLevel);
		}


		//맨 처음 플레이한 것인지. 체크
		GameGlobalData.isPlayerEverPlayLevel = true;

		// Per-level flags are reset here because GameGlobalData outlives the scene and would
		// otherwise carry the previous level's values.
		GameGlobalData.NowPlayLevelSuccess = false;

		//mission using item state reset
		GameGlobalData.NUMBER_OF_MOVES_USED = 0;
		GameGlobalData.NUMBER_OF_SHUFFLES = 0;
		// The out-of-moves ad allowance is refilled from the per-level limit each time a level
		// starts.
		GameGlobalData.AvailableOutOfMoveADPerLevelCount = GameGlobalData.outofmoveAD_view_per_level;

		// Bouncing Text 재생 횟수 초기화
		Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.IncreasePlayCount();

		SetIngameBackGroundImage();

		// The first-launch funnel event is sent only for levels 1 to 4 outside champions league.
		// Its prefix is the level plus 3, so level 1 produces "04-1. Level 1 : Player Entered
		// Level 1".
		if (Singleton<FacebookManager>.Instance.isFirstAppEvent) {
			if (GameGlobalData.NowPlayLevel >= 1 && GameGlobalData.NowPlayLevel <= 4) {
				if (!GameGlobalData.isChampLeagueLevel) {
					InitialLaunchFunnelManager.SendAppEvent(string.Format("0{0}-1. Level {1} : Player Entered Level {1}", GameGlobalData.NowPlayLevel + 3, GameGlobalData.NowPlayLevel));
				}
			}
		}

		// Random.Range with int bounds excludes the upper bound, so the index is 0 or 1.
		ingameBGMIdx = UnityEngine.Random.Range (0, 2);
		GameGlobalData.startItemUseCount = 0;
		GameGlobalData.GameStartTime = DateTime.Now;
		Singleton<FacebookManager>.Instance.SendAppEventFinalFreezing("Level Start");

		GameGlobalData.sessionPlayCount++;

		// Event sale : increse play count
		Singleton<EventSaleManager>.Instance.IncreasePlayCount();
		Singleton<MetaContentsManager>.Instance.optimoveManager.IncreasePlayCount();

		// 보상형 광고 : 플레이 횟수 증가
		if (Singleton<NetworkManager>.Instance.userInfo != null)
		{
			// The interstitial play counter only advances once the player's level reaches the
			// interstitial unlock level; with no userInfo it does not advance.
			if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.interstitialInfoPlay.unlockLv)
				GameGlobalData.currentInterstitialPlayCount++;
		}

		// Records the top bar's starting local position.
		localPosTopUI = TopUIObject.transform.localPosition;

		AudioManager.StopAll ();

		LoadingTextAni.SetActive (false);

		imgCoinAlpha.gameObject.SetActive (false);
		imgHeartAlpha.gameObject.SetActive (false);

        // The option button is hidden for players below level 4. When userInfo is missing it is
        // shown.
        if (Singleton<NetworkManager>.Instance.userInfo != null) {
			if (Singleton<NetworkManager>.Instance.userInfo.game_level < 4) {
				OptionButton.SetActive (false);
			} else {
				OptionButton.SetActive (true);
			}
		} else {
			OptionButton.SetActive (true);
		}

		// Dev builds follow isCheat and live builds follow isRealServerCheat to decide whether the
		// dev panel is visible.
		if (Singleton<Version_TP>.Instance.isDevVersion) {
			if (GameGlobalData.isCheat) {
				devObject.SetActive (true);
			} else {
				devObject.SetActive (false);
			}
		} else {
			if (GameGlobalData.isRealServerCheat) {
				devObject.SetActive (true);
			} else {
				devObject.SetActive (false);
			}
		}


		LoadingBlocker.SetActive (false);

		// All miss counters and the pocket-ball count restart at zero for each level.
		GameGlobalData.missCount = 0;
		GameGlobalData.missCount1 = 0;
		GameGlobalData.missCount2 = 0;
		GameGlobalData.missCount3 = 0;
		GameGlobalData.missCount4 = 0;
		GameGlobalData.missCount5 = 0;
		GameGlobalData.missCount6 = 0;
		GameGlobalData.missMatchHintCount = 0;
		GameGlobalData.pocketBallCount = 0;

		// The state is set to GAME_START before the timeline GameStart event, so listeners see the
		// new state.
		GameGlobalData.INGAME_STATE = GameGlobalData.GAME_START;
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.GameStart);

		if (Singleton<NetworkManager>.Instance.gameOptionList != null) {
			// The "miss_count" option overrides GameManager.missCount when present. int.Parse
			// throws if its value is not an integer.
			if (Singleton<NetworkManager>.Instance.gameOptionList.Find (Item => Item.option_id == "miss_count") != null) {
				Singleton<GameManager>.Instance.missCount = int.Parse (Singleton<NetworkManager>.Instance.gameOptionList.Find (Item => Item.option_id == "miss_count").option_value);
			}
		}

		// A non-empty mapToolData means the level comes from map-tool JSON instead of the network
		// level lists; this branch also skips the per-mode time tracking and the sale check that
		// the else branch performs.
		if (GameGlobalData.mapToolData != string.Empty) 
		{
			if (gameData != null) {
				gameData = null;
			}

			// accessData adds entries with Dictionary.Add, which throws on a repeated key, so
			// starting from a fresh dictionary keeps a second Start from failing on keys that are
			// already present.
			gameData = new Dictionary<string, string> ();

			JSONObject jso = new JSONObject (GameGlobalData.mapToolData);

			accessData (jso);

			// The indexer throws KeyNotFoundException for any key accessData did not capture.
			// block_data, tile_data, is_drop, moves, star points, drop_rate, random_data, game_mode
			// and collect_data must all be present.
			List<BlockDataObject> blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(gameData["block_data"]);
			List<TileDataObject> tileDataList = Singleton<DataParsingManager>.Instance.ConvertTextToTileDataObjectList(gameData["tile_data"]);

			List<List<BlockDataObject>> dataAddList = null;

			// block_data_add is read with the indexer too, so it must be present in the JSON. An
			// empty string skips the extra drops and leaves GameManager.dropAddList as it was.
			if (gameData["block_data_add"] != string.Empty) 
			{
				//임의 생성만큼 추가
				Singleton<GameManager>.Instance.dropAddList = new List<List<DropObjectType>> ();
				// Nine empty columns are created up front. Each parsed row is then spread across
				// them by column index j, so every j must be below 9.
				for (int i = 0; i < 9; i++) 
				{
					Singleton<GameManager>.Instance.dropAddList.Add (new List<DropObjectType> ());
				}

				dataAddList = Singleton<DataParsingManager>.Instance.ConvertTextToExtraBlockDataObjectList (gameData ["block_data_add"]);
		
				for (int i = 0; i < dataAddList.Count; i++) 
				{
					for (int j = 0; j < dataAddList[i].Count; j++) 
					{
						if (dataAddList [i] [j] != null) 
						{
							DropObjectType dob = new DropObjectType ();
							dob.blockType = (HexaObjectDefine.BlockType)dataAddList [i] [j].blockType;
							dob.colorType = (HexaObjectDefine.ColorType)dataAddList [i] [j].colorType;
							dob.obstacleType = (HexaObjectDefine.ObstacleType)dataAddList [i] [j].obstacleType;
							dob.modeIndex = dataAddList [i] [j].modeIndex;

							// Row order is kept within each column. For example, if row 0 has
							// entries at columns 2 and 5 and row 1 has one at column 2, then
							// column 2 holds row 0's entry followed by row 1's.
							Singleton<GameManager>.Instance.dropAddList [j].Add (dob);
						}
					}
				}
			}

			// Only the exact string "0" disables the starting drop; any other value, including an
			// empty string, enables it.
			if (gameData["is_drop"] == "0") {
				Singleton<GlobalDataManager>.Instance.isStartDropBlock = false;
			} else {
				Singleton<GlobalDataManager>.Instance.isStartDropBlock = true;
			}

			string moveCount;

			moveCount = gameData ["moves"];
			// In challenge mode the move count comes from moves_crystal. If that key is missing an
			// error is logged and "moves" is used instead, and the score text is hidden either
			// way.
			if (GameGlobalData.isChallenge) {
                //check error
                if (!gameData.TryGetValue("moves_crystal", out moveCount))
                {
                    Debug.LogError($"[GamePlay] level {GameGlobalData.NowPlayLevel}'s moves_crystal is missing!!");
                    moveCount = gameData ["moves"];
                }
				Singleton<ScoreManager>.Instance.scoreText.gameObject.SetActive (false);
			}

			// The move count and the star thresholds must be set before InitMoveCount and
			// ScoreManager.Init, which follow. int.Parse throws on non-numeric values.
			Singleton<MoveManager>.Instance.moveCount = int.Parse (moveCount);
			GameGlobalData.star_point_1 = int.Parse (gameData ["star_point_1"]);
			GameGlobalData.star_point_2 = int.Parse (gameData ["star_point_2"]);
			GameGlobalData.star_point_3 = int.Parse (gameData ["star_point_3"]);

			Singleton<MoveManager>.Instance.InitMoveCount ();
			Singleton<ScoreManager>.Instance.Init();

			// The map-tool path passes null where the network paths pass fence data.
			Singleton<GameManager>.Instance.GameStart(blockDataList, tileDataList, gameData["drop_rate"], gameData["random_data"], null);

			// Here GAME_MODE and collectList are set after GameStart, whereas the network loaders
			// set GAME_MODE before it. GoalManager.Init must come after collectList is parsed.
			GameGlobalData.GAME_MODE = int.Parse (gameData ["game_mode"]);
			GameGlobalData.collectList = Singleton<DataParsingManager> .Instance.ConvertCollectObjectString (gameData ["collect_data"]);

			Singleton<GoalManager>.Instance.Init(GameGlobalData.collectList);
		}
		else 
		{   //맵툴데이터를 통해 레벨을 지정할 경우
			// The time-tracking location is set per mode before the matching loader runs.
			if (GameGlobalData.isTreauseLevel) 
			{
				AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Ingame_TreasureHunt);
				LoadMapDataToShowTbox ();
			} 
			else if (GameGlobalData.isChampLeagueLevel) 
			{
				AppEventInfo.timeSpent.SetWhere (TimeSpent.WHERE.Ingame_ChampsLeague);
				LoadMapDataToShowChampLeague ();
			} 
			else 
			{
				AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Ingame_Level);
				LoadMapDataToShow ();

				//start level log
				{
					string strTemp = string.Empty;

					// The funnel step is the level plus 3, zero-padded to two digits. For example,
					// level 5 gives "08-0. Level 5 Start" and level 7 gives "10-0. Level 7 Start".
					if ((GameGlobalData.NowPlayLevel + 3) < 10) {
						strTemp = "0" + (GameGlobalData.NowPlayLevel + 3);
					} else {
						strTemp = (GameGlobalData.NowPlayLevel + 3).ToString();
					}

					Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel($"{strTemp}-0. Level {GameGlobalData.NowPlayLevel} Start");

                    // The retention event fires only when level 1 is played while the account's
                    // game_level is also 1; userInfo is read here without a null check.
                    if (GameGlobalData.NowPlayLevel == 1 && GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                    {
                        Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_level_start_1");
                    }
				}
			}

			// CheckSale runs only on the network-loaded path; on the map-tool path SaleTimeObj
			// keeps its current state.
			CheckSale ();
		}

		bool isAGroup = GameUtils.IsAGroup ();
	
		// sublevelTarget 0 loads sub-levels for everyone, 1 only for A-group players and 2 only
		// for the others; any other value loads none.
		if (GameGlobalData.sublevelTarget == 0) {
			CheckForSubLevel ();
		} else if (GameGlobalData.sublevelTarget == 1) {
			if (isAGroup) {
				CheckForSubLevel ();
			}
		} else if (GameGlobalData.sublevelTarget == 2) {
			if (!isAGroup) {
				CheckForSubLevel ();
			}
		}

		// These clear flags are reset after loading so that this level starts uncleared.
		GameGlobalData.isClearLevel = false;
		GameGlobalData.isLastStageLevelClear = false;

		// review play check
		if (Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW)
		{
			// The review play counter grows only while the stored review state is "not written".
			GameGlobalData.review_currentPlayCount += 1;
		}
		// This must run after CheckForSubLevel. StartCoroutine executes the coroutine up to its
		// first yield immediately, and that first part already reads subLevelCount.
		StartCoroutine(showBackGroundAnimation());

		if (!GameGlobalData.isTreauseLevel) 
		{
			// The level-start analytics event is skipped for treasure levels and receives the goal
			// list parsed above.
			Singleton<FacebookManager>.Instance.SendAppEventLevelStart (GameGlobalData.collectList);
		}

        // 방해블럭 튜토리얼 관련 버튼 숨기기
        ObstacleTutorialButtonObject.SetActive(false);

        //goal Hint
        if(goalHintManager.IsGoalHintTargetMode()){
            // Goal hints are set up only for modes that GoalHintManager reports as target modes.
            goalHintManager.Initialize();
        }

        Debug.LogFormat("StartPoint : 1:{0}  2:{1} :3{2}",GameGlobalData.star_point_1,GameGlobalData.star_point_2,GameGlobalData.star_point_3);

    }

    /// <summary>
    /// Forwards to goalHintManager when it is assigned; otherwise does nothing.
    /// </summary>
    public void ResetHint()
    {
        if(goalHintManager != null) {
            goalHintManager.ResetHint();
        }
    }    

    public void StopHint()
    {
        if(goalHintManager != null){
            goalHintManager.StopHint();
        }
    }

	#region 방해블럭(실드, 색종이) 튜토리얼
	private bool hasShieldObstacle = false;
	private bool hasColoPaperObstacle = false;

    /// <summary>
    /// Refreshes both obstacle flags from the current board; CheckObstacleTutorialButton relies on
    /// them being up to date.
    /// </summary>
    private void CheckShieldAndColorPaper()
    {
        // 실드 체크
		hasShieldObstacle = false;
		hasShieldObstacle = HasShieldObstacleNowMap();

		// 색종이 체크
		hasColoPaperObstacle = false;
		hasColoPaperObstacle = HasColorPaperNowMap();
    }

	// 실드 유무 체크
	private bool HasShieldObstacleNowMap()
	{
		// Scans the board cells, the extra drop columns, the drop points and the random-block list
		// for a Cushion obstacle. The result is true if any of the four sources contains one.
		bool hasShieldObstacle = false;

		// The board is 5 columns wide, and rows run from 0 to maxPositionY inclusive, hence the +
		// 1.
		for (int y = 0; y < Singleton<CreateManager>.Instance.maxPositionY + 1; y++)
		{
			// 블럭
			for (int x = 0; x < 5; x++)
			{
				HexaObject blockData = Singleton<CreateManager>.Instance.SelectBlockData(x, y);

				if (blockData != null)
				{
					if(blockData.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Cushion)
					{
						hasShieldObstacle = true;
						// break leaves only the current row's x loop, and the outer loops
						// continue. The flag stays true once set, so the result is unaffected.
						break;
					}
				}
			}
		}

		// Each of the following lists may be null, and their entries may be null, so every level
		// is checked before it is read.
		if (Singleton<GameManager>.Instance.dropAddList != null)
		{
			for (int i = 0; i < Singleton<GameManager>.Instance.dropAddList.Count; i++)
			{
				if (Singleton<GameManager>.Instance.dropAddList[i] != null)
				{
					for (int j = 0; j < Singleton<GameManager>.Instance.dropAddList[i].Count; j++)
					{
						if (Singleton<GameManager>.Instance.dropAddList[i][j] != null)
						{
							if (Singleton<GameManager>.Instance.dropAddList[i][j].obstacleType == HexaObjectDefine.ObstacleType.Cushion)
							{
								hasShieldObstacle = true;
								break;
							}
						}
					}
				}
			}
		}

		if (Singleton<GameManager>.Instance.dropPointList != null)
		{
			for (int i = 0; i < Singleton<GameManager>.Instance.dropPointList.Count; i++)
			{
				if (Singleton<GameManager>.Instance.dropPointList[i] != null)
				{
					for (int j = 0; j < Singleton<GameManager>.Instance.dropPointList[i].Count; j++)
					{
						if (Singleton<GameManager>.Instance.dropPointList[i][j] != null)
						{
							if (Singleton<GameManager>.Instance.dropPointList[i][j].dropObjectType.obstacleType == HexaObjectDefine.ObstacleType.Cushion)
							{
								hasShieldObstacle = true;
								break;
							}
						}
					}
				}
			}
		}

		// Entries of randomBlockList are read without a null check.
		if (Singleton<GameManager>.Instance.randomBlockList != null)
		{
			for (int i = 0; i < Singleton<GameManager>.Instance.randomBlockList.Count; i++)
			{
				if (Singleton<GameManager>.Instance.randomBlockList[i].obstacleType == HexaObjectDefine.ObstacleType.Cushion)
				{
					hasShieldObstacle = true;
					break;
				}
			}
		}

		return hasShieldObstacle;
	}

	// 색종이 방해물 유무 체크
	private bool HasColorPaperNowMap()
	{
		// Looks only at board tiles, not at drops. It matches the level-1 sand tiles in seven
		// colours, in both the plain and the pogo variants.
		bool haveColorPaperObstacle = false;

		for (int y = 0; y < Singleton<CreateManager>.Instance.maxPositionY + 1; y++)
		{
			for (int x = 0; x < 5; x++)
			{
				TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(x, y);

				if (tileData != null)
				{
					// Only the Lv1 tile types are listed here, so sand tiles at other levels do
					// not set the flag.
					if (tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_RED_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_ORANGE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_YELLOW_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_GREEN_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_BLUE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_PURPLE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_PINK_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_RED_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_ORANGE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_YELLOW_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_GREEN_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_BLUE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PURPLE_Lv1 ||
						tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PINK_Lv1)
					{
						haveColorPaperObstacle = true;
						break;
					}
				}
			}
		}

		return haveColorPaperObstacle;
	}

	// 방해블럭 튜토리얼 버튼 체크
	public void CheckObstacleTutorialButton()
	{
		// 실드, 색종이 유무 체크
		CheckShieldAndColorPaper();

		// 튜토리얼 버튼 숨기기
		ObstacleTutorialButtonObject.SetActive(false);

        //상태 초기화
        bool noShieldTutorial = false;
        // These flags record which tutorials qualified in this call: an obstacle is present and
        // the player's level is at or below that tutorial's limit.
        bool noColorPaperTutorial = false;

        // 보물섬 모드인 경우, 방해물 튜토리얼을 아직 진행하지 않은 경우만
        if (GameGlobalData.isTreauseLevel)
        {
            // The colour-paper check runs first and the shield check second, so when both qualify
            // tutoIDX is 4 at this point before being changed to 6 below.
            if (hasColoPaperObstacle && Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.obstacle_colorpaper_able_level)
			{
				ObstacleTutorialButtonObject.SetActive(true);
				PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 5;     // 5 : 색종이

				noColorPaperTutorial = true;
			}

			// 실드 유무 체크 - 실드
			if (hasShieldObstacle && Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.obstacle_shield_able_level)
			{
				// The tutorial button is shown for each tutorial that qualifies; the automatic
				// popup check that follows may hide it again.
				ObstacleTutorialButtonObject.SetActive(true);
				PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 4;     // 4 : 실드

				noShieldTutorial = true;
			}

            // When both obstacles qualify, the combined tutorial (index 6) replaces the single
            // ones.
            if ( noColorPaperTutorial )
            {
                if ( noShieldTutorial )
                {
                    PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 6; 
                }
            }
        }

        CheckShowObstacleTutorialPlayPopup();
    }

    // 방해블럭 튜토리얼 관련 팝업 확인
    private void CheckShowObstacleTutorialPlayPopup()
    {
        // For treasure levels, a tutorial whose local "shown" flag is still 0 opens automatically
        // and hides the button. Once the flag is non-zero, only the button is left for the player.
        if (GameGlobalData.isTreauseLevel)
        {
            if (PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX == 4)	// 실드
            {
                if (Singleton<LocalDataManager>.Instance.GetShowSheildTutorial() == 0)
                {
                    // 버튼 숨기기
                    ObstacleTutorialButtonObject.SetActive(false);

                    PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
                }
            }
			else if (PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX == 5)	// 색종이
			{
				if (Singleton<LocalDataManager>.Instance.GetShowColorPaperTutorial() == 0)
				{
					// 버튼 숨기기
					ObstacleTutorialButtonObject.SetActive(false);

					PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
				}
			}
            else if (PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX == 6) // 실드 & 핑크
            {
                if (Singleton<LocalDataManager>.Instance.GetShowSheildColorPaperTutorial() == 0)
                {
                    // 버튼 숨기기
                    ObstacleTutorialButtonObject.SetActive(false);

                    PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
                }
            }
        }
    }
	#endregion


	/// <summary>
	/// The sale timer object is hidden first and shown again only when sale info exists with time
	/// remaining. With null info or remain_time of 0 or less, it stays hidden.
	/// </summary>
	public void CheckSale()
	{
		SaleTimeObj.SetActive (false);

		if(Singleton<NetworkManager>.Instance.coinSaleInfo != null)
		{
			if(Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time > 0)
			{
				SaleTimeObj.SetActive (true);
			}
		}
	}

	IEnumerator showBackGroundAnimation_original()
	{
		if (subLevelCount <= 0)
		{
			Singleton<GameManager>.Instance.BlocksObject.SetActive(false);
			Singleton<GameManager>.Instance.TilesObject.SetActive(false);
		}

		ShowBGTween();
		ShowGameStartSlide();

		yield return new WaitForSeconds(2.2f);

		ShowBlockSpawn();
	}

	/// <summary>
	/// Intro sequence. Without sub-levels, the board is hidden, the background zooms, blocks pop in
	/// after 0.5 s, and the start slide plays after 0.5 s. With sub-levels, the board stays visible
	/// and MoveToFirstSubLevel pans to the main board before calling StartSlide.
	/// </summary>
	IEnumerator showBackGroundAnimation()
	{
		// Hiding happens only when there are no sub-levels, which matches ShowBlockSpawn showing
		// the board again only in that same case.
		if (subLevelCount <= 0) {
			Singleton<GameManager>.Instance.BlocksObject.SetActive (false);
			Singleton<GameManager>.Instance.TilesObject.SetActive (false);
		}

		ShowBGTween ();

		// ShowBlockSpawn schedules its own 0.5 s timer and does not block, so the wait below runs
		// alongside it.
		ShowBlockSpawn();

		if(subLevelCount <= 0)
		{
			yield return new WaitForSeconds(0.5f);
			StartSlide();
		}
		else
		{
			// This starts a separate coroutine, so showBackGroundAnimation ends at once while the
			// pan continues.
			StartCoroutine(MoveToFirstSubLevel(StartSlide));
		}
	}

	/// <summary>
	/// Zooms the background from (1.1, 1.5) down to (0.975, 1.304) over 2 seconds. The matching
	/// 2-second timer only logs the end, and AddTo disposes it if this object is destroyed first.
	/// </summary>
	void ShowBGTween()
	{
		Debug.Log("[배경 연출] - 시작");
		BackImage.transform.localScale = new Vector3(1.100f, 1.500f, 1.000f);
		BackImage.transform.DOScale(new Vector3(0.975f, 1.304f, 1.000f), 2f);
		Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => { Debug.Log("[배경 연출] - 종료"); }).AddTo(gameObject);
	}
	
	/// <summary>
	/// Plays the start slide at once when there are no sub-levels; otherwise it plays after the pan
	/// to the main board.
	/// </summary>
	void ShowGameStartSlide()
	{
		if (subLevelCount <= 0) {
			StartSlide ();
		} else {
			StartCoroutine(MoveToFirstSubLevel(StartSlide));
		}
	}


	/// <summary>
	/// Runs only without sub-levels. After 0.5 s it re-activates the board and grows every block
	/// and tile from 0.01 to full scale over 0.2 s. AddTo ties the timer to this object, so it is
	/// cancelled if the scene unloads first.
	/// </summary>
	void ShowBlockSpawn()
	{
		if (subLevelCount <= 0)
		{
			Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
				Debug.Log("[블럭 표시] - 시작");
				Singleton<GameManager>.Instance.BlocksObject.SetActive(true);
				Singleton<GameManager>.Instance.TilesObject.SetActive(true);

				foreach(KeyValuePair<string, HexaObject> item in Singleton<GlobalDataManager>.Instance.BlockDataList)
				{
					// Every object starts at 0.01 and not at 0, so each one is already present and
					// visible when its tween begins.
					item.Value.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
					item.Value.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
				}

				foreach(KeyValuePair<string, TileObject> item in Singleton<GlobalDataManager>.Instance.TileDataList) 
				{
					item.Value.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
					item.Value.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
				}

				Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(val => { Debug.Log("[블럭 표시] - 종료"); }).AddTo(gameObject);
			}).AddTo(gameObject);
		}
	}

	/// <summary>
	/// The timeline event is set before the slide is shown, so the slide runs under the StartSlide
	/// event.
	/// </summary>
	void StartSlide()
	{
		Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.StartSlide);
		Singleton<SlideManager>.Instance.ShowSlide_GameStart();
	}

	/// <summary>
	/// Sub-level boards are laid out 10 units apart to the right of the main board. Everything is
	/// first shifted left by 10 × subLevelCount and then slid back. For example, with 2 sub-levels
	/// the main board starts at x -20 and the subs at -10 and 0; all three move to 0, 10 and 20
	/// over 2 s, and OnFinished runs 0.2 s after the move ends.
	/// </summary>
	IEnumerator MoveToFirstSubLevel(Action OnFinished)
	{
		Singleton<CreateManager>.Instance.Blocks.localPosition = new Vector3(-10 * subLevelCount, 0, 0);
		Singleton<CreateManager>.Instance.backgroundTiles.localPosition = new Vector3(-10 * subLevelCount, 0, 0);

		// SubTiles is indexed with SubBlocks.Length, so it must be at least as long as SubBlocks.
		for (int i = 0; i < Singleton<GameManager>.Instance.SubBlocks.Length; i++) {	
			Singleton<GameManager>.Instance.SubBlocks [i].transform.localPosition = new Vector3 (Singleton<GameManager>.Instance.SubBlocks [i].transform.localPosition.x - 10 * subLevelCount, 0, 0);
			Singleton<GameManager>.Instance.SubTiles [i].transform.localPosition = new Vector3 (Singleton<GameManager>.Instance.SubTiles [i].transform.localPosition.x - 10 * subLevelCount, 0, 0);
		}

        yield return new WaitForSeconds(0.5f);

        AudioManager.PlayEffect(SoundCommon.MAP_MOVE);
        // The pan lasts one second per sub-level, so every board moves at the same speed whatever
        // the count.
        float delay = 1f * subLevelCount;
        Singleton<CreateManager>.Instance.Blocks.DOLocalMoveX(0, delay);
        Singleton<CreateManager>.Instance.backgroundTiles.DOLocalMoveX(0, delay);

        for (int i = 0; i < Singleton<GameManager>.Instance.SubBlocks.Length; i++) {
            // The targets match setSublevelPosition, so the boards finish where CheckForSubLevel
            // left them.
            Singleton<GameManager>.Instance.SubBlocks [i].transform.DOLocalMoveX (10 * (i + 1), delay);
            Singleton<GameManager>.Instance.SubTiles [i].transform.DOLocalMoveX (10 * (i + 1), delay);
        }

        // The extra 0.2 s lets the tweens settle before the callback starts the slide.
        yield return new WaitForSeconds(delay + 0.2f);

        if (OnFinished != null) {
            OnFinished();
        }
	}

	/// <summary>
	/// Attaches the sub-level boards for the current level. Treasure levels read tBoxsubLevelInfo
	/// keyed by NowPlayTreasureLevel, champions-league levels read champSubMapDataList and normal
	/// levels read subLevelInfo, both keyed by NowPlayLevel. Each matching entry adds an empty
	/// block dictionary and an empty tile dictionary, builds the board at its order slot and
	/// increments subLevelCount.
	/// </summary>
	void CheckForSubLevel()
	{
		if (GameGlobalData.isTreauseLevel) 
		{
			if (Singleton<NetworkManager>.Instance.tBoxsubLevelInfo != null) {
				if (Singleton<CreateManager>.Instance.subBlockDataList == null) {
					Singleton<CreateManager>.Instance.subBlockDataList = new List<Dictionary<string, HexaObject>> ();
				}
				if (Singleton<CreateManager>.Instance.subTileDataList == null) {
					Singleton<CreateManager>.Instance.subTileDataList = new List<Dictionary<string, TileObject>> ();
				}

				// 가지고 있는 섭레벨 갯수만큼 받기
				for (int i = 0; i < Singleton<NetworkManager>.Instance.tBoxsubLevelInfo.Count; i++) {
					// Every entry whose gid matches is loaded, so a level with three matching rows
					// gets three sub-boards, and subLevelCount becomes 3 if it started at 0.
					if (Singleton<NetworkManager>.Instance.tBoxsubLevelInfo [i].gid == GameGlobalData.NowPlayTreasureLevel) {
						Singleton<CreateManager>.Instance.subBlockDataList.Add (new Dictionary<string, HexaObject> ());
						Singleton<CreateManager>.Instance.subTileDataList.Add (new Dictionary<string, TileObject> ());

						List<BlockDataObject> blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.tBoxsubLevelInfo [i].block_data);
						List<TileDataObject> tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.tBoxsubLevelInfo [i].tile_data);

						Singleton<CreateManager>.Instance.SetSubBlocks (blockDataList, Singleton<NetworkManager> .Instance.tBoxsubLevelInfo [i].order);
						Singleton<CreateManager>.Instance.SetBackgroundTilesSub (tileDataList, Singleton<NetworkManager> .Instance.tBoxsubLevelInfo [i].order);
						subLevelCount++;
					}
				}

				// isExistSubLevel becomes true exactly when the loop above loaded at least one
				// entry; it is never set back to false here.
				if (Singleton<NetworkManager>.Instance.tBoxsubLevelInfo.Find (Item => Item.gid == GameGlobalData.NowPlayTreasureLevel) != null) {
					isExistSubLevel = true;
				} 
			}
		}
		else if (GameGlobalData.isChampLeagueLevel) 
		{
			// Same steps as the treasure branch, but the source list is keyed by NowPlayLevel.
			if (Singleton<NetworkManager>.Instance.champSubMapDataList != null) 
			{
				if (Singleton<CreateManager>.Instance.subBlockDataList == null) {
					Singleton<CreateManager>.Instance.subBlockDataList = new List<Dictionary<string, HexaObject>> ();
				}
				if (Singleton<CreateManager>.Instance.subTileDataList == null) {
					Singleton<CreateManager>.Instance.subTileDataList = new List<Dictionary<string, TileObject>> ();
				}

				// 가지고 있는 섭레벨 갯수만큼 받기
				for (int i = 0; i < Singleton<NetworkManager>.Instance.champSubMapDataList.Count; i++) {
					if (Singleton<NetworkManager>.Instance.champSubMapDataList [i].gid == GameGlobalData.NowPlayLevel) {
						Singleton<CreateManager>.Instance.subBlockDataList.Add (new Dictionary<string, HexaObject> ());
						Singleton<CreateManager>.Instance.subTileDataList.Add (new Dictionary<string, TileObject> ());

						List<BlockDataObject> blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.champSubMapDataList [i].block_data);
						List<TileDataObject> tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.champSubMapDataList [i].tile_data);

						Singleton<CreateManager>.Instance.SetSubBlocks (blockDataList, Singleton<NetworkManager> .Instance.champSubMapDataList [i].order);
						Singleton<CreateManager>.Instance.SetBackgroundTilesSub (tileDataList, Singleton<NetworkManager> .Instance.champSubMapDataList [i].order);
						subLevelCount++;
					}
				}

				if (Singleton<NetworkManager>.Instance.champSubMapDataList.Find (Item => Item.gid == GameGlobalData.NowPlayLevel) != null) {
					isExistSubLevel = true;
				} 
			}
		}
		else 
		{
			// Normal levels follow the same steps using subLevelInfo.
			if (Singleton<NetworkManager>.Instance.subLevelInfo != null) 
			{
				if (Singleton<CreateManager>.Instance.subBlockDataList == null) {
					Singleton<CreateManager>.Instance.subBlockDataList = new List<Dictionary<string, HexaObject>> ();
				}
				if (Singleton<CreateManager>.Instance.subTileDataList == null) {
					Singleton<CreateManager>.Instance.subTileDataList = new List<Dictionary<string, TileObject>> ();
				}

				// 가지고 있는 섭레벨 갯수만큼 받기
				for (int i = 0; i < Singleton<NetworkManager>.Instance.subLevelInfo.Count; i++) {
					if (Singleton<NetworkManager>.Instance.subLevelInfo [i].gid == GameGlobalData.NowPlayLevel) {
						Singleton<CreateManager>.Instance.subBlockDataList.Add (new Dictionary<string, HexaObject> ());
						Singleton<CreateManager>.Instance.subTileDataList.Add (new Dictionary<string, TileObject> ());

						List<BlockDataObject> blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.subLevelInfo [i].block_data);
						List<TileDataObject> tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.subLevelInfo [i].tile_data);

						Singleton<CreateManager>.Instance.SetSubBlocks (blockDataList, Singleton<NetworkManager> .Instance.subLevelInfo [i].order);
						Singleton<CreateManager>.Instance.SetBackgroundTilesSub (tileDataList, Singleton<NetworkManager> .Instance.subLevelInfo [i].order);
						subLevelCount++;
					}
				}

				if (Singleton<NetworkManager>.Instance.subLevelInfo.Find (Item => Item.gid == GameGlobalData.NowPlayLevel) != null) {
					isExistSubLevel = true;
				} 
			}
		}

		// Runs even when no source list exists, placing whatever SubBlocks and SubTiles
		// GameManager holds.
		setSublevelPosition ();
	}

	/// <summary>
	/// Places sub-board i at x = 10 × (i + 1), so the first sits at 10 and the second at 20, to the
	/// right of the main board at 0. SubTiles must be at least as long as SubBlocks.
	/// </summary>
	void setSublevelPosition()
	{
		for (int i = 0; i < Singleton<GameManager>.Instance.SubBlocks.Length; i++) {	
			Singleton<GameManager>.Instance.SubBlocks [i].transform.localPosition = new Vector3 (10 * (i + 1), 0, 0);
			Singleton<GameManager>.Instance.SubTiles [i].transform.localPosition = new Vector3 (10 * (i + 1), 0, 0);
		}
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS, switching to a day prefix from 100 hours up. For example, 3725
	/// gives 5 s, 2 min and 1 h, shown as "01:02:05". 400000 gives 40 s, 6 min and 111 h, which
	/// becomes "4D 15:06:40".
	/// </summary>
	public void RemainSaleTimeCal(int time)
	{
		string strSecond;

		// Each unit is padded to two digits only when it has a single digit. Negative input yields
		// a minus sign with no padding.
		int timeSecond = time % 60;
		strSecond = timeSecond.ToString ();

		if (strSecond.Length == 1) {
			strSecond = "0" + strSecond;
		}

		time /= 60;

		string strMinute;

		int timeMinute = time % 60;
		strMinute = timeMinute.ToString ();

		if (strMinute.Length == 1) {
			strMinute = "0" + strMinute;
		}

		time /= 60;

		// Below 100 hours the hours are shown in full, for example "99:59:59", with no day part.
		if (time < 100) {
			string strHour = time.ToString ();

			if (strHour.Length == 1) {
				strHour = "0" + strHour;
			}

			SaleTimeText.text = (strHour + ":" + strMinute + ":" + strSecond);
		} else {
			// From 100 hours up, the hours wrap at 24 and the whole days move into the "D "
			// prefix.
			string strHour = (time % 24).ToString ();

			if (strHour.Length == 1) {
				strHour = "0" + strHour;
			}

			time /= 24;

			string strDay = time.ToString () + "D ";

			SaleTimeText.text = (strDay + strHour + ":" +  strMinute + ":" + strSecond);
		}
	}


	/// <summary>
	/// Loads a normal level from levelInfoList, where NowPlayLevel is 1-based (level 1 is index 0).
	/// The steps are: build the extra drop columns, set the drop flag, moves and star thresholds,
	/// start the board, then reset moves and score, build the goals and lay out the bottom UI.
	/// </summary>
	void LoadMapDataToShow() 
	{
		List<BlockDataObject> blockDataList = null;
		List<TileDataObject> tileDataList = null;

		List<List<BlockDataObject>> dataAddList = null;

		// The list must hold at least NowPlayLevel entries; otherwise the index is out of range.
		blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].block_data);
		tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].tile_data);

		// As in the map-tool path, extra drops are rebuilt into 9 columns only when block_data_add
		// is non-empty; otherwise dropAddList keeps its previous contents.
		if (Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].block_data_add != string.Empty) 
		{
			//임의 생성만큼 추가
			Singleton<GameManager>.Instance.dropAddList = new List<List<DropObjectType>> ();
			for (int i = 0; i < 9; i++) 
			{
				Singleton<GameManager>.Instance.dropAddList.Add (new List<DropObjectType> ());
			}

			dataAddList = Singleton<DataParsingManager>.Instance.ConvertTextToExtraBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].block_data_add);
		
			for (int i = 0; i < dataAddList.Count; i++) 
			{
				for (int j = 0; j < dataAddList [i].Count; j++) 
				{
					if (dataAddList [i] [j] != null) {
						DropObjectType dob = new DropObjectType ();
						dob.blockType = (HexaObjectDefine.BlockType)dataAddList [i] [j].blockType;
						dob.colorType = (HexaObjectDefine.ColorType)dataAddList [i] [j].colorType;
						dob.obstacleType = (HexaObjectDefine.ObstacleType)dataAddList [i] [j].obstacleType;
						dob.modeIndex = dataAddList [i] [j].modeIndex;

						Singleton<GameManager>.Instance.dropAddList [j].Add (dob);
					}
				}
			}
		}

		// is_drop is already a bool in the level record, so no string comparison is needed here.
		Singleton<GlobalDataManager>.Instance.isStartDropBlock = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].is_drop;

		Singleton<MoveManager>.Instance.moveCount = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].moves;
		// In challenge mode moves_crystal replaces moves when it is positive. For example, moves
		// 20 with moves_crystal 0 keeps 20, while moves_crystal 15 gives 15. The crystal score
		// text is hidden.
		if (GameGlobalData.isChallenge) {
			if(Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].moves_crystal <= 0){
				Singleton<MoveManager>.Instance.moveCount = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].moves;
			}else{
				Singleton<MoveManager>.Instance.moveCount = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].moves_crystal;
			}

			Debug.Log ("chalege mode");

			Singleton<ScoreManager>.Instance.txtScoreCrystal.gameObject.SetActive (false);
		}
		// GAME_MODE and the star thresholds are set before GameStart, so the board setup already
		// sees this level's mode.
		GameGlobalData.star_point_1 = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].star_point_1;
		GameGlobalData.star_point_2 = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].star_point_2;
		GameGlobalData.star_point_3 = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].star_point_3;

		GameGlobalData.GAME_MODE = Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].game_mode;

		// GameStart receives the parsed blocks and tiles plus the drop rates, random data and
		// fences; the counters are reset only after it, using the values set above.
		Singleton<GameManager>.Instance.GameStart (blockDataList, tileDataList, Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].drop_rate, Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].random_data , Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].fence_data);
		Singleton<MoveManager>.Instance.InitMoveCount ();
		Singleton<ScoreManager>.Instance.Init();

		GameGlobalData.collectList = Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(Singleton<NetworkManager>.Instance.levelInfoList [GameGlobalData.NowPlayLevel - 1].collect_data);

		Singleton<GoalManager>.Instance.Init(GameGlobalData.collectList);

		// The bottom UI is initialized after the goals so that it is built with this level's goal
		// list.
		Singleton<UIManager>.Instance.BotUIInit();
		Singleton<UIManager>.Instance.InitPositions();
	}

	/// <summary>
	/// Loads a treasure level from tBoxlevelInfoList using NowPlayTreasureLevel - 1 as the index,
	/// in the same order as LoadMapDataToShow but without the challenge-mode handling.
	/// </summary>
	void LoadMapDataToShowTbox()
	{
		List<BlockDataObject> blockDataList = null;
		List<TileDataObject> tileDataList = null;

		List<List<BlockDataObject>> dataAddList = null;

		blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].block_data);
		tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].tile_data);

		if (Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].block_data_add != string.Empty) 
		{
			//임의 생성만큼 추가
			Singleton<GameManager>.Instance.dropAddList = new List<List<DropObjectType>> ();
			for (int i = 0; i < 9; i++) 
			{
				Singleton<GameManager>.Instance.dropAddList.Add (new List<DropObjectType> ());
			}

			dataAddList = Singleton<DataParsingManager>.Instance.ConvertTextToExtraBlockDataObjectList(Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].block_data_add);
		
			for (int i = 0; i < dataAddList.Count; i++) 
			{
				for (int j = 0; j < dataAddList [i].Count; j++) 
				{
					if (dataAddList [i] [j] != null) {
						DropObjectType dob = new DropObjectType ();
						dob.blockType = (HexaObjectDefine.BlockType)dataAddList [i] [j].blockType;
						dob.colorType = (HexaObjectDefine.ColorType)dataAddList [i] [j].colorType;
						dob.obstacleType = (HexaObjectDefine.ObstacleType)dataAddList [i] [j].obstacleType;
						dob.modeIndex = dataAddList [i] [j].modeIndex;

						Singleton<GameManager>.Instance.dropAddList [j].Add (dob);
					}
				}
			}
		}

		Singleton<GlobalDataManager>.Instance.isStartDropBlock = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].is_drop;

		Singleton<MoveManager>.Instance.moveCount = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].moves;

		// A treasure record has one star_point, so all three thresholds are equal and reaching it
		// gives every star at once.
		GameGlobalData.star_point_1 = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].star_point;
		GameGlobalData.star_point_2 = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].star_point;
		GameGlobalData.star_point_3 = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].star_point;

		GameGlobalData.GAME_MODE = Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].game_mode;

		Singleton<GameManager> .Instance.GameStart (blockDataList, tileDataList, Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].drop_rate, 
			Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].random_data, Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].fence_data);
		Singleton<MoveManager>.Instance.InitMoveCount ();
		Singleton<ScoreManager>.Instance.Init();

		GameGlobalData.collectList = Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(Singleton<NetworkManager>.Instance.tBoxlevelInfoList [GameGlobalData.NowPlayTreasureLevel - 1].collect_data);

		Singleton<GoalManager>.Instance.Init(GameGlobalData.collectList);

		Singleton<UIManager>.Instance.BotUIInit();
		Singleton<UIManager>.Instance.InitPositions();
	}

	/// <summary>
	/// Loads a champions-league level from champMapDatatList at index NowPlayLevel - 1, with the
	/// same steps and order as the normal loader but without the challenge-mode handling.
	/// </summary>
	void LoadMapDataToShowChampLeague()
	{
		List<BlockDataObject> blockDataList = null;
		List<TileDataObject> tileDataList = null;

		List<List<BlockDataObject>> dataAddList = null;

		blockDataList = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList (Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].block_data);
		tileDataList = Singleton<DataParsingManager> .Instance.ConvertTextToTileDataObjectList (Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].tile_data);

		if (Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].block_data_add != string.Empty) 
		{
			//임의 생성만큼 추가
			Singleton<GameManager>.Instance.dropAddList = new List<List<DropObjectType>> ();
			for (int i = 0; i < 9; i++) 
			{
				Singleton<GameManager>.Instance.dropAddList.Add (new List<DropObjectType> ());
			}

			dataAddList = Singleton<DataParsingManager>.Instance.ConvertTextToExtraBlockDataObjectList(Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].block_data_add);
		
			for (int i = 0; i < dataAddList.Count; i++) 
			{
				for (int j = 0; j < dataAddList [i].Count; j++) 
				{
					if (dataAddList [i] [j] != null) 
					{
						DropObjectType dob = new DropObjectType ();
						dob.blockType = (HexaObjectDefine.BlockType)dataAddList [i] [j].blockType;
						dob.colorType = (HexaObjectDefine.ColorType)dataAddList [i] [j].colorType;
						dob.obstacleType = (HexaObjectDefine.ObstacleType)dataAddList [i] [j].obstacleType;
						dob.modeIndex = dataAddList [i] [j].modeIndex;

						Singleton<GameManager>.Instance.dropAddList [j].Add (dob);
					}
				}
			}
		}

		Singleton<GlobalDataManager>.Instance.isStartDropBlock = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].is_drop;

		Singleton<MoveManager>.Instance.moveCount = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].moves;
		GameGlobalData.star_point_1 = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].star_point_1;
		GameGlobalData.star_point_2 = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].star_point_2;
		GameGlobalData.star_point_3 = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].star_point_3;

		GameGlobalData.GAME_MODE = Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].game_mode;

		Singleton<GameManager> .Instance.GameStart (blockDataList, tileDataList, Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].drop_rate, Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].random_data , Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].fence_data);
		Singleton<MoveManager>.Instance.InitMoveCount ();
		Singleton<ScoreManager>.Instance.Init();

		GameGlobalData.collectList = Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(Singleton<NetworkManager>.Instance.champMapDatatList [GameGlobalData.NowPlayLevel - 1].collect_data);

		Singleton<GoalManager>.Instance.Init(GameGlobalData.collectList);

		Singleton<UIManager>.Instance.BotUIInit();
		Singleton<UIManager>.Instance.InitPositions();
	}

	/// <summary>
	/// Walks the whole JSON tree recursively. Any of the listed keys found at any depth is copied
	/// into gameData; objects and arrays are descended into, and scalar nodes end the recursion.
	/// </summary>
	private void accessData(JSONObject obj)
	{
		switch(obj.type)
		{
		case JSONObject.Type.OBJECT:
			for(int i = 0; i < obj.list.Count; i++)
			{
				// keys and list run in parallel, so key i names child i.
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];

				if(key == "block_data")
				{
					gameData.Add (key, j.str);
				}
				if(key == "tile_data")
				{
					gameData.Add (key, j.str);
				}
				if(key == "drop_rate")
				{
					gameData.Add (key, j.str);
				}
				if(key == "random_data")
				{
					gameData.Add (key, j.str);
				}
				if(key == "is_drop")
				{
					gameData.Add (key, j.str);
				}
				if(key == "moves")
				{
					gameData.Add (key, j.str);
				}
				if(key == "moves_crystal")
				{
					gameData.Add (key, j.str);
				}
				if(key == "game_mode")
				{
					// game_mode is taken from the numeric field and turned into text, while the
					// other keys take the string value; Start later parses it with int.Parse.
					gameData.Add (key, j.n.ToString());
				}
				if(key == "collect_data")
				{
					gameData.Add (key, j.str);
				}
				if (key == "star_point_1") 
				{
					gameData.Add (key, j.str);
				}
				if (key == "star_point_2") 
				{
					gameData.Add (key, j.str);
				}
				if (key == "star_point_3") 
				{
					gameData.Add (key, j.str);
				}
				if (key == "block_data_add") 
				{
					gameData.Add (key, j.str);
				}

				// Recursion continues even under a key that was just captured. If the same key
				// appears again deeper in the tree, Dictionary.Add throws.
				accessData(j);
			}
			break;
		// Arrays have no keys, so their children are only searched for nested objects.
		case JSONObject.Type.ARRAY:
			foreach(JSONObject j in obj.list)
			{
				accessData(j);
			}
			break;
		case JSONObject.Type.STRING:
			break;
		case JSONObject.Type.NUMBER:
			break;
		case JSONObject.Type.BOOL:
			break;
		case JSONObject.Type.NULL:
			break;
		}
	}

	/// <summary>
	/// Reloading the scene runs Awake and Start again, which rebuild the board and reset the
	/// per-level state from GameGlobalData.
	/// </summary>
	public void ReStart()
	{
		SceneManager.LoadScene ("GamePlay");
	}

	/// <summary>
	/// The popup state is cleared before the loading popup opens.
	/// </summary>
	public void Quit()
	{
        POPUP_DEFINE.POPUP_STATE = 0;
        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
	}

	public void ShuffleTest()
	{
		Singleton<ShuffleManager>.Instance.InitShuffle ();
	}

	public void AllBlockRemove()
	{
		Singleton<MatchManager>.Instance.AllBlockRemve ();
	}

	public void RemoveOneBlock()
	{
        // Each of these buttons sets CurrentItem before ShowPopup so that the shop opens on that
        // item.
        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 2;
        PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
    }

	public void SapButton()
	{
        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 3;
        PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
	}

	public void YoYoButton()
	{
        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 4;
        PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
	}

	public void NetButton()
	{
        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 5;
        PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
    }

	public void BuyItem(int idx)
	{
		Singleton<NetworkManager>.Instance.ItemBuy (selectItemId, idx, "normal");
	}

	public void BackToMapTool()
	{
		SceneManager.LoadScene ("Maptool");
	}

	public void GameSuccess() 
	{
	}

	public void GameFail()
	{
	}

	public void TestSendHeart()
	{
		Singleton<FacebookManager>.Instance.SendHeartAppRequest("");
	}

	public void TestRequestHeart()
	{
		Singleton<FacebookManager>.Instance.RequestHeartAppRequest ("");
	}

	// 하트 배경트 제어
	bool showHeartAlpha;
	Coroutine coroutineHeartOut = null;
	// 코인 배경트 제어
	bool showCoinAlpha;
	Coroutine coroutineCoinOut = null;
    // 보상 연출시 메달 아이콘 배경 제어
    bool showMedalAlpha;
    Coroutine coroutineMedalOut = null;

    /// <summary>
    /// Fades in the heart highlight only if it is not already shown. Repeated calls while it is
    /// visible do nothing until HeartAlphaOutEffect's timer clears the flag.
    /// </summary>
    public void HeartAlphaInEffect(float toAlpha)
	{
		if (showHeartAlpha)
		{
			return;
		}

		showHeartAlpha = true;
		AlphaInEffect(imgHeartAlpha, toAlpha);
	}

	/// <summary>
	/// Any pending fade-out is cancelled and restarted, so calls in quick succession push the fade
	/// back. The highlight fades only EarnAlphaWaitTime after the last call, and the flag is
	/// cleared at that moment so the next fade-in can run.
	/// </summary>
	public void HeartAlphaOutEffect()
	{
		if (coroutineHeartOut != null)
			StopCoroutine(coroutineHeartOut);
		// With a wait of zero or less, timer finishes before its first yield, so the callback runs
		// before StartCoroutine returns.
		coroutineHeartOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, ()=>{
			showHeartAlpha = false;
			AlphaOutEffect(imgHeartAlpha);
		}));
	}

	/// <summary>
	/// Same guard and fade pattern as the heart highlight, applied to the coin image.
	/// </summary>
	public void CoinAlphaInEffect(float toAlpha)
	{
		if (showCoinAlpha)
		{
			return;
		}

		showCoinAlpha = true;
		AlphaInEffect(imgCoinAlpha, toAlpha);
	}

	public void CoinAlphaOutEffect()
	{
		if (coroutineCoinOut != null)
			StopCoroutine(coroutineCoinOut);
		coroutineCoinOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, ()=>{
			showCoinAlpha = false;
			AlphaOutEffect(imgCoinAlpha);
		}));
	}

    /// <summary>
    /// Alpha is forced to 0 before the object is activated, so every fade-in starts from
    /// transparent and rises to toAlpha over EarnAlphaInTime.
    /// </summary>
    void AlphaInEffect(Image img, float toAlpha)
    {
        Color c = img.color;
        c.a = 0.0f;
        img.color = c;
        img.gameObject.SetActive(true);
        c.a = toAlpha;
        img.DOColor(c, Singleton<LocalDataManager>.Instance.var.EarnAlphaInTime);
    }

    /// <summary>
    /// Fades from the current alpha to 0 over EarnAlphaOutTime and deactivates the image only when
    /// the tween completes, so it stays visible while it fades.
    /// </summary>
    void AlphaOutEffect(Image img)
    {
        Color c = img.color;
        c.a = 0.0f;
        img.DOColor(c, Singleton<LocalDataManager>.Instance.var.EarnAlphaOutTime).OnComplete(() => {
            img.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Adds Time.deltaTime each frame until time is reached, then calls OnFinish. Because it uses
    /// scaled time, a timeScale of 0 holds it indefinitely.
    /// </summary>
    private IEnumerator timer(float time, Action OnFinish){
		float elapsedTime = 0f;
		while (true) {
			if (elapsedTime >= time) {
				break;
			}
			yield return null;
			elapsedTime += Time.deltaTime;
		}
		if (OnFinish != null) {
			OnFinish ();
		}
	}

	#region Tweens

	/// <summary>
	/// Stored in Start from the top bar's local position.
	/// </summary>
	private Vector3 localPosTopUI;
	/// <summary>
	/// Kept so that ShakeTopUI can restart a live shake instead of starting a second one.
	/// </summary>
	private DG.Tweening.Tweener tweenTopUI;

	/// <summary>
	/// Set in Start to 0 or 1.
	/// </summary>
	[Header("BGM")]
	public int ingameBGMIdx;

	/// <summary>
	/// These three values are the duration, strength and vibrato passed to the top-bar
	/// DOShakePosition.
	/// </summary>
	public float durationShake;
	public int strengthShake;
	public int vibratoShake;

	#endregion
}
