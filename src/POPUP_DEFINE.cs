using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The queue of popups waiting to open and the popup ids, which are the numbers
/// PopupManager.Showpopup and ClosePopup switch on. The lobby opens the next queued popup whenever
/// none is displayed. The queue is a stack: the popup added last opens first, so a popup that
/// queues itself and then another (Add(7); Add(3)) reopens after that one closes. "Last" in
/// MoveLast and PushLast is that end, the one opened next; Insert(0, id) puts a popup under all
/// the others. POPUP_STATE is the id of the popup on screen, 0 when none is.
/// </summary>
public class POPUP_DEFINE
{
	public const int NONE = 0;
	public const int EMPTY_POPUP = 0;
	public const int LOBBY = 0;
	public const int _POPUP_NONE = 0;
	public const int _POPUP_1 = 1;
	public const int _POPUP_3 = 3;
	public const int _POPUP_4 = 4;
	public const int _POPUP_37 = 37;
	public const int _POPUP_40 = 40;
	public const int _POPUP_41 = 41;

	public const int POPUP__LEVEL = 1;
	public const int POPUP_LEVELINFO = 1;
	public const int POPUP__PACKAGE_SHOP = 3;
	public const int POPUP__CONNECTION_ALERT = 4;
	public const int NOTICE = 4;
	public const int LOGIN_FAIL_POPUP = 4;
	public const int POPUP__UNLOCK = 6;
	public const int POPUP__LIFE_SHOP = 7;
	public const int POPUP__ITEM_SHOP = 9;
	public const int MAILLIST = 10;
	public const int INGAME_MESSAGE = 10;
	public const int POPUP__MESSAGE_ALERT = 10;
	public const int POPUP__SEND_HEART_ALERT = 13;
	public const int POPUP__SUCCESS_LOGIN = 22;
	public const int NOTICE_ASK = 23;
	public const int POPUP__FACEBOOK_CONNECTION = 25;
	public const int POPUP__FREE_LIFE = 26;
	public const int POPUP__RANKING = 27;
	public const int POPUP__LEAGUE_INFO = 28;
	public const int POPUP__LEAGUE_PROMOTION = 29;
	public const int POPUP__LEAGUE_DEMOTION = 30;
	public const int POPUP__LEAGUE_JOIN = 32;
	public const int POPUP__LEAGUE_START = 33;
	public const int POPUP__RISE_QUEST = 36;
	public const int POPUP__BUNNY_QUEST = 38;
	public const int POPUP__STARTER_PACK = 39;
	public const int POPUP__REVIEW = 40;
	public const int POPUP__CROSS_PROMO = 42;
	public const int POPUP__AD_REWARD = 43;
	public const int POPUP__AD_EXHAUST = 44;
	public const int QUIT_POPUP = 45;
	public const int UPDATE_POPUP = 46;
	public const int POPUP__FORCE_UPDATE = 46;
	public const int MINIMAP = 47;
	public const int POPUP__PLAYER_ITEM_RECOMMEND = 49;
	public const int POPUP__LOBBY_COINSALE_ALERT = 50;
	public const int POPUP__TREASURE_LEVEL_INFO = 51;
	public const int POPUP__TREASURE_OREN_CHANCE_POPUP = 52;
	public const int POPUP__WELCO_MSG = 65;
	public const int MOTHERS_DAY_WELCOME_POPUP = 65;
	public const int POPUP__ONE_CLEAR_INFO = 67;
	public const int POPUP__NOTICE_ALARM = 68;
	public const int POPUP__GACHA = 71;
	public const int POPUP__CLOSET = 72;
	public const int POPUP__GACHA_ALERT = 73;
	public const int POPUP__WELCO_7DAYS_REWARD = 74;
	public const int POPUP__WELCO_7DAYS_INFO = 75;
	public const int POPUP__SHARE_INTRO = 77;
	public const int POPUP__AWS_ANNOUNCE = 79;
	public const int POPUP__AWS_CHALLENGE = 80;
	public const int POPUP__AWS_REWARD = 81;
	public const int POPUP__EVENT_SALE_STRATERPACK = 83;
	public const int POPUP__OPTIMOVE_TARGETING_LOBBY = 85;
	public const int POPUP_COMINGSOON_CHAMPLEAGUE = 86;
	public const int POPUP__LEAGUE_JOIN_FALED = 86;
	public const int POPUP_CHAMPLEAGUE_INFO = 87;
	public const int POPUP_CHAMPLEAGUE_REWARD = 88;
	public const int POPUP_CHAMPLEAGUE_RANK = 89;
	public const int POPUP__RESTORE = 94;
	public const int POPUP__PIGGY_BANK = 97;
	public const int POPUP__EVENT_MISSION = 98;
	// States of popups that no Showpopup id opens.
	public const int INGAME_LOADING = 101;

	/// <summary>
	/// In-game popups of the continue flow. PAUSE is the play state left behind when one closes.
	/// </summary>
	public static class POPUP
	{
		public const int PAUSE = 0;
		public const int PACKAGECOIN = 3;
		public const int NETWORK_RETRY = 4;
		public const int CONTINUE = 16;
		public const int QUEST_CONTINUE = 37;
		public const int TREASURE_CONTINUE = 66;
		public const int RECOVER_REWARD = 102;
	}

	public static class POPUP_TYPE
	{
		public const int NONE = 0;
		public const int EMPTY = 0;
		public const int GAMELOADING = 1;
		public const int COIN_POPUP = 3;
		public const int SHOP = 3;
		public const int INTERNET_CHECK_POPUP = 4;
		public const int TREASURE_INTERNET_CHECK_POPUP = 4;
		public const int SIDEBAR = 4;
		public const int FAIL = 4;
		public const int INGAME_STARTERPACK = 39;
		public const int INGAME_CONTINUE_BOX = 66;
		public const int GACHA = 71;
		public const int FREE_GACHA = 71;
		public const int COSTUME = 72;
		public const int SHARE_SUCCESS_POPUP = 90;
	}

	public static class POPUP_LIST
	{
		public const int NONE = 0;
		public const int StartRecommedItem = 1;
		public const int LifeShop = 7;
		public const int LevelFail = 21;
		public const int InGamFreeLife = 26;
		public const int RecommedItem = 49;
		public const int LevelTreasureClear = 104;
		public const int LevelTreasureFail = 105;
	}

	public static class POPUP_EnumDefine
	{
		public const int NONE = 0;
		public const int COIN_SHOP = 3;
		public const int NETWORK = 4;
		public const int ITEM_SHOP = 18;
	}

	public static class POPUP_STATES
	{
		public const int NONE = 0;
		public const int NETWORK_CONNECTION = 4;
		public const int RANKING_POPUP = 12;
	}

	public static class E_POPUP
	{
		public const int NONE = 0;
		public const int NETWORK_1 = 4;
		public const int TEST_POPUP_TAKEPHOTO = 103;
	}

	public static class DEFINE
	{
		public const int NETWORK_STRONG = 4;
	}

	public static class eType
	{
		public const int stmOnceADay = 92;
	}

	public enum eState
	{
		NONE = 0,
		SHOP_COIN = 3,
		ERROR_NETWORK = 4,
		OPTION = 11,
		COINSHOP_AD = 63,
		CROSS_PROMOTION_TOYPARTY = 95,
		BUY2GET1_POPUP = 99,
	}

	public static int POPUP_STATE = 0;

	// The end of the list is the top of the stack, the popup opened next.
	private static List<int> listPopup = new List<int>();

	public static void Add(int popupID)
	{
		listPopup.Add(popupID);
	}

	/// <summary>
	/// Puts the popup on top, so that it opens next; a copy already queued is moved rather than
	/// repeated.
	/// </summary>
	public static void AddFirst(int popupID)
	{
		listPopup.RemoveAll(id => id == popupID);
		listPopup.Add(popupID);
	}

	public static void PushLast(int popupID)
	{
		AddFirst(popupID);
	}

	/// <summary>
	/// Moves a queued popup to the top; a popup that is not queued is left out.
	/// </summary>
	public static void MoveLast(int popupID)
	{
		if (IsContain(popupID))
		{
			AddFirst(popupID);
		}
	}

	public static void Insert(int index, int popupID)
	{
		listPopup.Insert(Mathf.Clamp(index, 0, listPopup.Count), popupID);
	}

	public static void Remove(int popupID)
	{
		listPopup.RemoveAll(id => id == popupID);
	}

	public static int GetIndex(int popupID)
	{
		return listPopup.IndexOf(popupID);
	}

	public static bool IsContain(int popupID)
	{
		return listPopup.Contains(popupID);
	}

	public static bool IsEmpty()
	{
		return listPopup.Count == 0;
	}

	public static bool IsDisplayed()
	{
		return POPUP_STATE != NONE;
	}

	public static int GetNowPopupState()
	{
		return POPUP_STATE;
	}

	/// <summary>
	/// Takes the popup to open next off the queue; 0 when the queue is empty.
	/// </summary>
	public static int GetNextPopup()
	{
		int popupID = PeekPopup();
		if (listPopup.Count > 0)
		{
			listPopup.RemoveAt(listPopup.Count - 1);
		}
		return popupID;
	}

	public static int PeekPopup()
	{
		return listPopup.Count > 0 ? listPopup[listPopup.Count - 1] : NONE;
	}

	/// <summary>
	/// Before a scene change: no popup waits and none is on screen any more.
	/// </summary>
	public static void Clear()
	{
		listPopup.Clear();
		POPUP_STATE = NONE;
	}

	public static void Print()
	{
		Debug.Log("[POPUP] state " + POPUP_STATE + ", queue (next last): " + string.Join(", ", listPopup));
	}
}
