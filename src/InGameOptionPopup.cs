/*
 * Shows an in-game options panel with the level label, a five-slot progress row for treasure
 * levels and a hint toggle, and turns restart or quit taps into result reporting and follow-up
 * popups. Each public entry point is gated by isTween. The flag is set when an open or close
 * starts and cleared by TweenComp, TweenCompClose or the immediate-show callback, so taps during
 * an animation are ignored. Opening writes POPUP_STATE 17 and turns on the shared popup blocker.
 * Closing resets the state to 0 and drops the blocker only when POPUP_DEFINE.IsEmpty is true.
 * Restart and quit choose between sending a failed game result, a continue popup and a treasure
 * popup, based on GameGlobalData flags, quest data and user level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InGameOptionPopup : PopupSingleton<InGameOptionPopup>
{
	public GameObject Switch;

	public GameObject Main;

	/// <summary>
	/// True from the start of an open or close until its completion callback runs; while set, the
	/// show, close, restart, quit and hint buttons return without acting.
	/// </summary>
	private bool isTween;

	public Text levelText;

	public GameObject RestartObject;

	public GameObject TreasureObject;

	/// <summary>
	/// ClearBallObject, NoneClearBallObject and ClearCheckObject are indexed 0 to 4 in SetCheckUI,
	/// so each needs at least five elements.
	/// </summary>
	public GameObject[] ClearBallObject;

	public GameObject[] NoneClearBallObject;

	public GameObject[] ClearCheckObject;

	/// <summary>
	/// HintOnObject is active while hints are off and HintOffObject while they are on; InitPopup
	/// and both hint buttons keep exactly one of the two active.
	/// </summary>
	public GameObject HintOnObject;

	public GameObject HintOffObject;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Level;

	protected InGameOptionPopup()
	{
	}

	/// <summary>
	/// Clears all three markers in every slot, then sets them by position. Slots before the played
	/// level get a ball and a check, the played level's slot gets a ball only, and later slots get
	/// the uncleared ball. For level 3, slots 0 and 1 get ball and check, slot 2 gets a ball only,
	/// and slots 3 and 4 are uncleared. Level 0 or below leaves every slot uncleared; level 6 or
	/// above checks all five.
	/// </summary>
	private void SetCheckUI(int level)
	{
		for (int i = 0; i < 5; i++)
		{
			ClearBallObject[i].SetActive(false);
			NoneClearBallObject[i].SetActive(false);
			ClearCheckObject[i].SetActive(false);
		}
		for (int j = 0; j < 5; j++)
		{
			if (j <= level - 2)
			{
				ClearCheckObject[j].SetActive(true);
				ClearBallObject[j].SetActive(true);
			}
			if (j == level - 1)
			{
				ClearBallObject[j].SetActive(true);
			}
			if (j > level - 1)
			{
				NoneClearBallObject[j].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Refreshes the label font before setting its text, then picks the level number and which
	/// controls show. Treasure levels use NowPlayTreasureLevel, hide restart and fill the progress
	/// row; champ league and normal levels use NowPlayLevel with restart visible.
	/// </summary>
	private void InitPopup()
	{
		Singleton<LocaleManager>.Instance.UpdateFont(levelText);
		if (GameGlobalData.isTreauseLevel)
		{
			levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), (GameGlobalData.NowPlayTreasureLevel).ToString());
			RestartObject.SetActive(false);
			TreasureObject.SetActive(true);
			SetCheckUI(GameGlobalData.NowPlayTreasureLevel);
		}
		else if (GameGlobalData.isChampLeagueLevel)
		{
			levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), (GameGlobalData.NowPlayLevel).ToString());
			RestartObject.SetActive(true);
			TreasureObject.SetActive(false);
		}
		else
		{
			levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), (GameGlobalData.NowPlayLevel).ToString());
			RestartObject.SetActive(true);
			TreasureObject.SetActive(false);
		}
		if (GameGlobalData.isHint)
		{
			HintOnObject.SetActive(false);
			HintOffObject.SetActive(true);
		}
		else
		{
			HintOnObject.SetActive(true);
			HintOffObject.SetActive(false);
		}
	}

	/// <summary>
	/// Animated open: reports the current hint setting as an app event before building the UI, and
	/// TweenComp clears isTween once the tween ends. Unlike ShowPopupImmediate, it leaves
	/// Time.timeScale unchanged.
	/// </summary>
	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		if (!GameGlobalData.isHint)
		{
			Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("KEEP-OFF");
		}
		else
		{
			Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("KEEP-ON");
		}
		InitPopup();
		POPUP_DEFINE.POPUP_STATE = 17;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	/// <summary>
	/// Opens without animation. The completion callback clears isTween and sets Time.timeScale to
	/// 0, which freezes time-scaled gameplay until Close, ReStart or GameQuit sets it back to 1.
	/// </summary>
	public void ShowPopupImmediate()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		InitPopup();
		POPUP_DEFINE.POPUP_STATE = 17;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopupimmediate(delegate
		{
			isTween = false;
			Time.timeScale = 0f;
		});
	}

	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Restores the normal time scale first, because ShowPopupImmediate may have left it at 0, then
	/// starts the closing tween; Switch stays active until TweenCompClose runs.
	/// </summary>
	public void Close()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		Time.timeScale = 1f;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	/// <summary>
	/// Runs when the closing tween ends. ReStart and GameQuit add follow-up popups through
	/// POPUP_DEFINE right after calling Close, which is why the blocker is released only when
	/// IsEmpty reports true.
	/// </summary>
	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		}
	}

	/// <summary>
	/// Records QuitIdx 2, restores the time scale and starts closing, then decides what follows the
	/// abandoned attempt. Treasure levels report a failed box result and queue popup 51. Champ
	/// league levels queue the continue popup in RESTART mode. Other levels either queue that
	/// continue popup (id 37) or send a failed GameResult and queue popup 1, as the branches below
	/// decide.
	/// </summary>
	public void ReStart()
	{
		if (isTween)
		{
			return;
		}
		GameGlobalData.QuitIdx = 2;
		Time.timeScale = 1f;
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		Close();
		GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.RETRY_OPTION;
		if (GameGlobalData.isTreauseLevel)
		{
			Singleton<NetworkManager>.Instance.GameResulttBox(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3, false);
			POPUP_DEFINE.Add(51);
		}
		else
		{
			if (GameGlobalData.isChampLeagueLevel)
			{
				Close();
				PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
				POPUP_DEFINE.Add(37);
				return;
			}
			// With no quest list (null here, empty in the next branch) the rule is the same. At
			// user level 16 or higher, the continue popup is queued when
			// IsNeedToShowOneClearContinuePopup is true, and otherwise the failed result is sent
			// and popup 1 is queued. Below 16, the result is always sent.
			if (Singleton<NetworkManager>.Instance.questInfoList == null)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
				{
					if (GameUtils.IsNeedToShowOneClearContinuePopup())
					{
						PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
						POPUP_DEFINE.Add(37);
					}
					else
					{
						if (GameGlobalData.isChampLeagueLevel)
						{
							Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						else
						{
							Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						POPUP_DEFINE.Add(1);
					}
				}
				else
				{
					if (GameGlobalData.isChampLeagueLevel)
					{
						Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					else
					{
						Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					POPUP_DEFINE.Add(1);
				}
			}
			else if (Singleton<NetworkManager>.Instance.questInfoList.Count == 0)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
				{
					if (GameUtils.IsNeedToShowOneClearContinuePopup())
					{
						PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
						POPUP_DEFINE.Add(37);
					}
					else
					{
						if (GameGlobalData.isChampLeagueLevel)
						{
							Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						else
						{
							Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						POPUP_DEFINE.Add(1);
					}
				}
				else
				{
					if (GameGlobalData.isChampLeagueLevel)
					{
						Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					else
					{
						Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					POPUP_DEFINE.Add(1);
				}
			}
			else if (GameUtils.IsNeedToShowOneClearContinuePopup())
			{
				if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
				{
					Debug.Log("errrorr");
					PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
					POPUP_DEFINE.Add(37);
				}
				else
				{
					if (GameGlobalData.isChampLeagueLevel)
					{
						Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					else
					{
						Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					POPUP_DEFINE.Add(1);
				}
			}
			else
			{
				// The quest list is non-empty and no continue popup was needed yet. CheckQuest
				// runs first and the need is tested again afterwards. If it is now true, the
				// continue popup is queued at any user level; otherwise the failed result is sent
				// and popup 1 is queued.
				Singleton<GameManager>.Instance.CheckQuest();
				if (GameUtils.IsNeedToShowOneClearContinuePopup())
				{
					PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
					POPUP_DEFINE.Add(37);
				}
				else if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
				{
					if (GameUtils.IsNeedToShowOneClearContinuePopup())
					{
						PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.RESTART);
						POPUP_DEFINE.Add(37);
					}
					else
					{
						if (GameGlobalData.isChampLeagueLevel)
						{
							Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						else
						{
							Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
						}
						POPUP_DEFINE.Add(1);
					}
				}
				else
				{
					if (GameGlobalData.isChampLeagueLevel)
					{
						Singleton<NetworkManager>.Instance.SendChampGameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					else
					{
						Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
					}
					POPUP_DEFINE.Add(1);
				}
			}
		}
	}

	/// <summary>
	/// Sets ShowQuitInterstitial by checking the quit interstitial settings in a fixed order:
	/// feature enabled, days since registration, user level, payer status, then country. The first
	/// failing check sets the flag false and returns; only passing all of them sets it true.
	/// </summary>
	private void CheckInterstitialOnQuit()
	{
		if (!GameGlobalData.interstitialInfoQuit.enabled)
		{
			Debug.Log("[TP_AD] Interstitial at quit is off");
			GameGlobalData.ShowQuitInterstitial = false;
			return;
		}
		// With since at 3, a user registered 2 days ago gets no interstitial, while one registered
		// 3 days ago passes this check.
		if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < GameGlobalData.interstitialInfoQuit.since)
		{
			Debug.Log("[TP_AD] Interstitial not reg day");
			GameGlobalData.ShowQuitInterstitial = false;
			return;
		}
		if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.interstitialInfoQuit.unlockLv)
		{
			Debug.Log("[TP_AD] Interstitial not enough level");
			GameGlobalData.ShowQuitInterstitial = false;
			return;
		}
		if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 && !GameGlobalData.interstitialInfoQuit.shown_to_payer)
		{
			Debug.Log("[TP_AD] Interstitial is not shown to payer");
			GameGlobalData.ShowQuitInterstitial = false;
			return;
		}
		// The country code is lowercased before the lookup, so it matches only lowercase entries
		// in the exclusion list; an empty code is treated the same as an excluded country.
		string text = Singleton<LocalDataManager>.Instance.GetCountryCode().ToLower();
		if (string.IsNullOrEmpty(text) || GameGlobalData.interstitialInfoQuit.listExecludeCountry.Contains(text))
		{
			Debug.Log(string.Format("[TP_AD] Interstitial at quit is exclude : {0}", text));
			GameGlobalData.ShowQuitInterstitial = false;
			return;
		}
		Debug.Log("[TP_AD] >>> TAGET QUIT INTERSTITIAL");
		GameGlobalData.ShowQuitInterstitial = true;
	}

	/// <summary>
	/// Turns hints on (isHint true), swaps the two hint objects, logs an app event and stores 0
	/// through SetHintData.
	/// </summary>
	public void HintOffButton()
	{
		if (isTween)
		{
			return;
		}
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		HintOnObject.SetActive(false);
		HintOffObject.SetActive(true);
		GameGlobalData.isHint = true;
		Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("ON");
		Singleton<LocalDataManager>.Instance.SetHintData(0);
	}

	/// <summary>
	/// Turns hints off and stores 1 through SetHintData; StopHint is called so that a hint already
	/// being shown ends at once.
	/// </summary>
	public void HintOnButton()
	{
		if (isTween)
		{
			return;
		}
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		HintOnObject.SetActive(true);
		HintOffObject.SetActive(false);
		GameGlobalData.isHint = false;
		Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("OFF");
		Singleton<HintManager>.Instance.StopHint();
		Singleton<LocalDataManager>.Instance.SetHintData(1);
	}

	/// <summary>
	/// Records QuitIdx 1, restores the time scale and evaluates the quit interstitial before any
	/// branch, so ShowQuitInterstitial is set whichever path follows.
	/// </summary>
	public void GameQuit()
	{
		if (isTween)
		{
			return;
		}
		Time.timeScale = 1f;
		GameGlobalData.QuitIdx = 1;
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		CheckInterstitialOnQuit();
		if (GameGlobalData.isTreauseLevel)
		{
			// Quitting the same level that last failed resets that streak: the count goes to 0 and
			// the stored level to -1.
			if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
			{
				GameGlobalData.lastFailedCount_Treasure = 0;
				GameGlobalData.lastFailedLevel_Treasure = -1;
			}
			Close();
			// Treasure levels close with animation and queue popup 66, with
			// TreasureContinuePopup's index reset to 0.
			PopupSingleton<TreasureContinuePopup>.Instance.index = 0;
			POPUP_DEFINE.Add(66);
			return;
		}
		if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
		{
			GameGlobalData.lastFailedCount = 0;
			GameGlobalData.lastFailedLevel = -1;
		}
		// Champ league levels, and other levels where a one-clear continue popup is needed, close
		// with animation and queue the continue popup in QUIT mode.
		if (GameGlobalData.isChampLeagueLevel)
		{
			Close();
			PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.QUIT);
			POPUP_DEFINE.Add(37);
		}
		else if (GameUtils.IsNeedToShowOneClearContinuePopup())
		{
			Close();
			PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.QUIT);
			POPUP_DEFINE.Add(37);
		}
		else
		{
			// Otherwise the failed result is sent and the panel is dismissed without the closing
			// tween. POPUP_STATE and Switch are reset directly, isTween is left untouched, and the
			// loading popup takes over.
			Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3);
			POPUP_DEFINE.POPUP_STATE = 0;
			Switch.SetActive(false);
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false);
		}
	}
}
