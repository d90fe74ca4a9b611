using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level start popup (id 1): the level's number, moves and goals, the friends' scores, and the three
/// start boosters (3 moves, UFO, turtle). Play spends a life and starts the level through the
/// loading popup, which spends the chosen boosters. It opens in the lobby and, after a failed or
/// cleared level, in game, where play restarts and closing goes back to the lobby.
/// </summary>
public class LevelInfoPopup : PopupSingleton<LevelInfoPopup>
{
	// Item ids of the start boosters, in slot order.
	static readonly int[] BOOSTER_IDS = { 8, 6, 7 };

	public GameObject Switch;
	public GameObject Main;
	public UILevelInfo uiLevelInfo;

	public Text txtLevel;
	public Text txtMoves;
	public GameObject goHardLevel;
	// One label per goal; unused ones are hidden.
	public Text[] txtGoals;
	public ScrollFriendRankView friendRankView;

	// Booster slots, indexed like BOOSTER_IDS.
	public Text[] txtBoosterCount;
	public GameObject[] goBoosterLock;
	public GameObject[] goBoosterSelected;
	public GameObject[] goBoosterBuy;
	public GameObject[] goBoosterTutorial;

	private bool isTween;
	private bool isPlay;
	private int currentLevel;
	private bool[] tutorial = new bool[3];

	public bool IsTweening { get { return isTween; } }
	public bool IsMoveTutorial { get { return tutorial[0]; } }
	public bool IsUFOTutorial { get { return tutorial[1]; } }
	public bool IsTurtleTutorial { get { return tutorial[2]; } }

	protected LevelInfoPopup() { }

	void Awake()
	{
		uiLevelInfo.SetTutorial(false, OnClickPlay);
	}

	public int GetCurrentLevel()
	{
		return currentLevel;
	}

	public void ShowPopup(int level)
	{
		if (isTween)
			return;

		currentLevel = level;
		isPlay = false;
		GameUtils.ShowPopupBlocker(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__LEVEL;
		InitPopup();

		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void InitPopup()
	{
		txtLevel.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), currentLevel);
		goHardLevel.SetActive(!GameGlobalData.isChampLeagueLevel && Singleton<HardLevelManager>.Instance.IsHardLevel(currentLevel));

		List<GameInfo_Json> levels = GameGlobalData.isChampLeagueLevel ? Singleton<NetworkManager>.Instance.champMapDatatList : Singleton<NetworkManager>.Instance.levelInfoList;
		GameInfo_Json info = levels != null && currentLevel <= levels.Count ? levels[currentLevel - 1] : null;
		txtMoves.text = info != null ? info.moves.ToString() : string.Empty;
		List<CollectObject> goals = info != null ? Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(info.collect_data) : null;
		for (int i = 0; i < txtGoals.Length; i++)
		{
			bool show = goals != null && i < goals.Count;
			txtGoals[i].gameObject.SetActive(show);
			if (show)
				txtGoals[i].text = string.Format("{0} x{1}", GameUtils.GetGoalString(goals[i]), goals[i].count);
		}

		friendRankView.gameObject.SetActive(!GameGlobalData.isChampLeagueLevel);
		if (!GameGlobalData.isChampLeagueLevel)
			friendRankView.SetLevel(currentLevel);

		// Boosters are chosen again on every open; a running UFO or turtle buff, or the booster's
		// tutorial on this level, turns it on for free.
		bool firstPlay = currentLevel == Singleton<NetworkManager>.Instance.userInfo.game_level;
		GameGlobalData.use3Moves = GameGlobalData.useUFO = GameGlobalData.useTurtles = false;
		for (int i = 0; i < BOOSTER_IDS.Length; i++)
		{
			tutorial[i] = firstPlay && !IsBoosterLocked(i) && HasBoosterTutorial(currentLevel, BOOSTER_IDS[i]);
			SetBoosterUsed(i, tutorial[i] || IsBuffOn(i));
			goBoosterTutorial[i].SetActive(tutorial[i]);
		}
		RefreshBoosters();

		uiLevelInfo.SetTutorial(currentLevel == 1 && firstPlay && GameUtils.IsLobbyScene(), OnClickPlay);
	}

	static bool HasBoosterTutorial(int level, int iid)
	{
		List<TutorialInfo_Json> list = Singleton<NetworkManager>.Instance.tutorialList;
		return list != null && list.Exists(t => t.location != 0 && t.gid == level && t.item_index == iid);
	}

	static bool IsBoosterLocked(int slot)
	{
		List<ItemList_Json> items = Singleton<NetworkManager>.Instance.itemList;
		ItemList_Json item = items != null ? items.Find(x => x.iid == BOOSTER_IDS[slot]) : null;
		return item != null && Singleton<NetworkManager>.Instance.userInfo.game_level < item.unlock_level;
	}

	static bool IsBuffOn(int slot)
	{
		if (slot == 1)
			return Singleton<LifeManager>.Instance.isUFOBuff != GameConstant.IS_NO_FREE_LIFE;
		if (slot == 2)
			return Singleton<LifeManager>.Instance.isTurtleBuff != GameConstant.IS_NO_FREE_LIFE;
		return false;
	}

	static bool IsBoosterUsed(int slot)
	{
		return slot == 0 ? GameGlobalData.use3Moves : slot == 1 ? GameGlobalData.useUFO : GameGlobalData.useTurtles;
	}

	static void SetBoosterUsed(int slot, bool use)
	{
		if (slot == 0)
			GameGlobalData.use3Moves = use;
		else if (slot == 1)
			GameGlobalData.useUFO = use;
		else
			GameGlobalData.useTurtles = use;
	}

	void RefreshBoosters()
	{
		for (int i = 0; i < BOOSTER_IDS.Length; i++)
		{
			bool locked = IsBoosterLocked(i);
			int count = GameUtils.GetItemCountByIID(BOOSTER_IDS[i]);
			goBoosterLock[i].SetActive(locked);
			goBoosterSelected[i].SetActive(!locked && IsBoosterUsed(i));
			goBoosterBuy[i].SetActive(!locked && count <= 0 && !IsBoosterUsed(i));
			txtBoosterCount[i].text = count.ToString();
			txtBoosterCount[i].gameObject.SetActive(!locked && count > 0);
		}
	}

	/// <summary>
	/// Toggles a booster. One the player has none of closes this popup and opens the booster shop,
	/// and the popup comes back after it.
	/// </summary>
	public void OnClickBooster(int slot)
	{
		if (isTween || IsBoosterLocked(slot) || tutorial[slot] || IsBuffOn(slot))
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (IsBoosterUsed(slot) || GameUtils.GetItemCountByIID(BOOSTER_IDS[slot]) > 0)
		{
			SetBoosterUsed(slot, !IsBoosterUsed(slot));
			RefreshBoosters();
			return;
		}

		if (GameUtils.IsLobbyScene())
		{
			Close2();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
			PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = BOOSTER_IDS[slot];
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
		}
		else
		{
			Close2();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);
			PopupSingleton<ItemShopPopup>.Instance.CurrentItem = BOOSTER_IDS[slot];
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP);
		}
	}

	/// <summary>
	/// Without a life the life shop opens and this popup is queued to come back after it.
	/// </summary>
	public void OnClickPlay()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		uiLevelInfo.SetTutorial(false, OnClickPlay);
		if (Singleton<LifeManager>.Instance.life <= 0 && Singleton<LifeManager>.Instance.isFreeLife != GameConstant.IS_FREE_LIFE)
		{
			Close2();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
			GameGlobalData.lifeshopBecauseNoLife = true;
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LIFE_SHOP);
			return;
		}

		isPlay = true;
		Close2();
	}

	/// <summary>
	/// The player's close, refused while the first-level tutorial shows. In game it leaves the level
	/// for the lobby.
	/// </summary>
	public void Close()
	{
		if (isTween || uiLevelInfo.IsActiveTutorial)
			return;

		Close2();
		if (!GameUtils.IsLobbyScene())
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, GameGlobalData.isChampLeagueLevel);
	}

	/// <summary>
	/// Closes the popup only, for callers that queue it again or open another popup.
	/// </summary>
	public void Close2()
	{
		if (isTween)
			return;

		isTween = true;
		friendRankView.OnClose();
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenComp()
	{
		isTween = false;
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		uiLevelInfo.SetTutorial(false, OnClickPlay);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (!isPlay)
		{
			GameGlobalData.use3Moves = GameGlobalData.useUFO = GameGlobalData.useTurtles = false;
			if (POPUP_DEFINE.IsEmpty())
				GameUtils.ShowPopupBlocker(false);
			return;
		}

		isPlay = false;
		GameGlobalData.isTreauseLevel = false;
		GameGlobalData.NowPlayLevel = currentLevel;
		Singleton<LifeManager>.Instance.RemoveOneLife();
		if (GameUtils.IsLobbyScene())
			PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, false, GameGlobalData.isChampLeagueLevel);
		else
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true, false, GameGlobalData.isChampLeagueLevel);
	}
}
