/*
 * Each method pair reads or writes one PlayerPrefs key, mostly an int flag that stays 0 until
 * first set, so a new device reads every flag as off. The once-a-day values share one scheme:
 * beside each value sits a "_Day" key holding the date as a yyyymmdd number, and a read on any
 * other date yields 0. Per-level item counts are stored as comma-joined strings and parsed back
 * into arrays of fixed length. Awake records the install time once, and GetRegSinceAgo turns it
 * into a day count that other keys, such as LastPlayDay, store.
 */
using System;
using UnityEngine;

/// <summary>
/// The device's own store of player data and flags, kept in PlayerPrefs. "OneDay" flags hold for the
/// current calendar day only. var holds the tuning of the earning effects.
/// </summary>
public class LocalDataManager : Singleton<LocalDataManager>
{
	protected LocalDataManager() { }

	/// <summary>
	/// Pairs a count with a time in one value; ItemShop keeps one per bundle.
	/// </summary>
	[Serializable]
	public class EarnCountTime
	{
		public int count;
		public float time;

		public EarnCountTime(int count, float time)
		{
			this.count = count;
			this.time = time;
		}
	}

	/// <summary>
	/// [Serializable] lets Unity save and edit var's fields on this component, so the initializers
	/// below are only defaults until a saved value replaces them.
	/// </summary>
	[Serializable]
	public class Variables
	{
		public float EarnAlphaInTime = 0.2f;
		public float EarnAlphaOutTime = 0.3f;
		public float EarnAlphaWaitTime = 0.5f;
		public float EarnAroundTime = 0.5f;
		public float EarnMoveToTime = 0.5f;
		public float EarnCoinAlpha = 0.7f;
		public float EarnCoinScaleInGame = 1.0f;
		public float EarnCoinScaleLobby = 1.0f;
		public float EarnHeartScaleInGame = 1.0f;
		public float EarnHeartScaleLobby = 1.0f;
		public float EarnMedalScaleInGame = 1.0f;
		public EarnCountTime EarnHeartShop = new EarnCountTime(5, 0.5f);
		// medal points up to each limit
		public int[] EarnMedalLimitsClear = new int[] { 10, 30, 50, 100 };
		// the item shop's bundles 1 to 3: 1, 5 and 10 items
		public EarnCountTime[] ItemShop = new EarnCountTime[] { new EarnCountTime(1, 0.1f), new EarnCountTime(5, 0.5f), new EarnCountTime(10, 0.5f) };
		public float ItemShopMoveSpeed = 0.5f;
		public float ItemShopScaleInGame = 1.0f;
	}

	public Variables var = new Variables();

	/// <summary>
	/// Holds the install time as DateTime.Now.ToString(): local time in the current culture's
	/// format.
	/// </summary>
	const string KEY_FIRST_INSTALL_TIME = "FirstInstallTime";
	const string KEY_DAY_SUFFIX = "_Day";

	void Awake()
	{
		// Written only when missing, so the first launch's time stays for every later launch.
		if (!PlayerPrefs.HasKey(KEY_FIRST_INSTALL_TIME))
		{
			// GetRegSinceAgo reads this back with DateTime.TryParse in the current culture; a
			// string it can't parse makes that method return 1.
			PlayerPrefs.SetString(KEY_FIRST_INSTALL_TIME, DateTime.Now.ToString());
		}
	}

	#region helpers
	private static int Today
	{
		// Packs the local date into one comparable int: day 7 of month 3 ends in ...0307, and any
		// other date gives a different number.
		get { return DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day; }
	}

	// A value kept for today only: another day reads 0.
	private static int GetOneDay(string key)
	{
		// A key never set reads 0 from its "_Day" key, which never equals Today, so it also yields
		// 0. A value from an earlier day stays stored but reads 0 until it is set again.
		return PlayerPrefs.GetInt(key + KEY_DAY_SUFFIX) == Today ? PlayerPrefs.GetInt(key) : 0;
	}

	private static void SetOneDay(string key, int value)
	{
		// The date stamp is written with the value, so a read today finds both.
		PlayerPrefs.SetInt(key + KEY_DAY_SUFFIX, Today);
		PlayerPrefs.SetInt(key, value);
	}

	private static void RemoveOneDay(string key)
	{
		// Both keys are removed, so the flag reads 0 again even later today.
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key + KEY_DAY_SUFFIX);
	}

	// Per-level counts, kept as "a,b,c".
	private static int[] GetCounts(string key, int length)
	{
		int[] counts = new int[length];
		// A missing key reads as an empty string, which splits into one empty part, so every count
		// comes back 0.
		string[] parts = PlayerPrefs.GetString(key, string.Empty).Split(',');
		// Extra parts are ignored and missing ones stay 0: "2,,5" read with length 5 gives
		// {2,0,5,0,0}.
		for (int i = 0; i < length && i < parts.Length; i++)
		{
			// A part TryParse can't read, such as the empty one in "2,,5", leaves 0 in its slot,
			// because a failed TryParse writes 0 to its out argument.
			int.TryParse(parts[i], out counts[i]);
		}
		return counts;
	}

	private static void SetCounts(string key, int[] counts)
	{
		// Writes the whole array back, e.g. {2,0,5} as "2,0,5".
		PlayerPrefs.SetString(key, string.Join(",", counts));
	}
	#endregion

	#region account, network
	/// <summary>
	/// "none" until the server gives the player an id. Getting one also marks the title as passed,
	/// so later launches skip the login buttons.
	/// </summary>
	public string GetCAUID() { return PlayerPrefs.GetString("CAUID", "none"); }

	public void SetCAUID(string caUid)
	{
		PlayerPrefs.SetString("CAUID", caUid);
		// Null, empty, "none" and "off" don't count as a real id. Nothing in this class clears
		// FirstTitleShow once it is set.
		if (!string.IsNullOrEmpty(caUid) && caUid != "none" && caUid != "off")
		{
			PlayerPrefs.SetInt("FirstTitleShow", 1);
		}
	}

	public int GetFirstTitleShow() { return PlayerPrefs.GetInt("FirstTitleShow"); }
	public string GetCountryCode() { return PlayerPrefs.GetString("CountryCode", string.Empty); }
	public void SetCountryCode(string countryCode) { PlayerPrefs.SetString("CountryCode", countryCode ?? string.Empty); }
	/// <summary>
	/// 10 seconds until a value is saved; GetTimeout below defaults to 20.
	/// </summary>
	public int GetConnectionTimeout() { return PlayerPrefs.GetInt("ConnectionTimeout", 10); }
	public void SetConnectionTimeout(int seconds) { PlayerPrefs.SetInt("ConnectionTimeout", seconds); }
	public int GetTimeout() { return PlayerPrefs.GetInt("Timeout", 20); }
	public void SetTimeout(int seconds) { PlayerPrefs.SetInt("Timeout", seconds); }
	public int GetGameLevel() { return PlayerPrefs.GetInt("GameLevel"); }
	public void SetGameLevel(int level) { PlayerPrefs.SetInt("GameLevel", level); }
	#endregion

	#region settings (0 is on)
	public int GetBgmData() { return PlayerPrefs.GetInt("BgmData"); }
	public void SetBgmData(int value) { PlayerPrefs.SetInt("BgmData", value); }
	public int GetEffectData() { return PlayerPrefs.GetInt("EffectData"); }
	public void SetEffectData(int value) { PlayerPrefs.SetInt("EffectData", value); }
	public int GetHintData() { return PlayerPrefs.GetInt("HintData"); }
	public void SetHintData(int value) { PlayerPrefs.SetInt("HintData", value); }
	#endregion

	#region install, first-time flags
	public string GetFirstInstallTime() { return PlayerPrefs.GetString(KEY_FIRST_INSTALL_TIME, string.Empty); }

	/// <summary>
	/// Days since install, counting the install day as day 1.
	/// </summary>
	public int GetRegSinceAgo()
	{
		DateTime installed;
		// An empty or unreadable install time counts as the install day.
		if (!DateTime.TryParse(GetFirstInstallTime(), out installed))
		{
			return 1;
		}
		// Only the dates are compared, so the hour doesn't matter: installed at 23:50 and asked at
		// 00:10 the next morning gives 1 + 1 = 2. Math.Max keeps a clock set back before the
		// install at day 1.
		return Math.Max(0, (DateTime.Now.Date - installed.Date).Days) + 1;
	}

	public int GetFirstPlayData() { return PlayerPrefs.GetInt("FirstPlayData"); }
	public void SetFirstPlayData() { PlayerPrefs.SetInt("FirstPlayData", 1); }
	public int GetFirstSessionLogin() { return PlayerPrefs.GetInt("FirstSessionLogin"); }
	public void SetFirstSessionLogin(int value) { PlayerPrefs.SetInt("FirstSessionLogin", value); }
	public int GetFirst4Hours() { return PlayerPrefs.GetInt("First4Hours"); }
	public void SetFirst4Hours() { PlayerPrefs.SetInt("First4Hours", 1); }
	public string GetDT4HourAfterInstall() { return PlayerPrefs.GetString("DT4HourAfterInstall", string.Empty); }
	public void SetDT4HourAfterInstall(string time) { PlayerPrefs.SetString("DT4HourAfterInstall", time); }
	public bool GetFirstFreeMoveEarned() { return PlayerPrefs.GetInt("FirstFreeMoveEarned") == 1; }
	public void SetFirstFreeMoveEarned() { PlayerPrefs.SetInt("FirstFreeMoveEarned", 1); }
	public bool GetFirstZeroLifeEarned() { return PlayerPrefs.GetInt("FirstZeroLifeEarned") == 1; }
	public void SetFirstZeroLifeEarned() { PlayerPrefs.SetInt("FirstZeroLifeEarned", 1); }
	public int GetFirstCostumeMax() { return PlayerPrefs.GetInt("FirstCostumeMax"); }
	public void SetFirstCostumeMax() { PlayerPrefs.SetInt("FirstCostumeMax", 1); }
	public void SetFreeLifeUp(int value) { PlayerPrefs.SetInt("FreeLifeUp", value); }
	public int GetDailyTutorial() { return PlayerPrefs.GetInt("DailyTutorial"); }
	public void SetDailyTutorial() { PlayerPrefs.SetInt("DailyTutorial", 1); }
	public int GetShowSheildTutorial() { return PlayerPrefs.GetInt("ShowSheildTutorial"); }
	public int GetShowColorPaperTutorial() { return PlayerPrefs.GetInt("ShowColorPaperTutorial"); }
	public int GetShowSheildColorPaperTutorial() { return PlayerPrefs.GetInt("ShowSheildColorPaperTutorial"); }
	public int GetIosPushAsked() { return PlayerPrefs.GetInt("IosPushAsked"); }
	public void SetIosPushAsked() { PlayerPrefs.SetInt("IosPushAsked", 1); }
	#endregion

	#region once a day
	/// <summary>
	/// The "OncePerDay_" prefix keeps these keys apart from the other one-day keys.
	/// </summary>
	public int GetOncePerDay(string key) { return GetOneDay("OncePerDay_" + key); }
	public void SetOncePerDay(string key) { SetOneDay("OncePerDay_" + key, 1); }
	public int GetOneDayFBData() { return GetOneDay("OneDayFB"); }
	public void SetOneDayFBData() { SetOneDay("OneDayFB", 1); }
	public void InitOneDayFBData() { RemoveOneDay("OneDayFB"); }
	public int GetOneDaySPData() { return GetOneDay("OneDaySP"); }
	public void SetOneDaySPData() { SetOneDay("OneDaySP", 1); }
	public void InitOneDaySPData() { RemoveOneDay("OneDaySP"); }
	public int GetOneDayLeagueData() { return GetOneDay("OneDayLeague"); }
	public void SetOneDayLeagueData() { SetOneDay("OneDayLeague", 1); }
	public int GetOneDayOneClearShowFlag() { return GetOneDay("OneDayOneClearShow"); }
	public void SetOneDayOneClearShowFlag() { SetOneDay("OneDayOneClearShow", 1); }
	public int GetOneDayTreasureOpenData() { return GetOneDay("OneDayTreasureOpen"); }
	public void SetOneDayTreasureOpenData() { SetOneDay("OneDayTreasureOpen", 1); }
	public int GetOneDaySTM() { return GetOneDay("OneDaySTM"); }
	public void SetOneDaySTM() { SetOneDay("OneDaySTM", 1); }
	// Gift box push slots 0 to 2 hold the time (POSIX seconds) the push was scheduled.
	public int GetOneDaySTMPush(int slot) { return GetOneDay("OneDaySTMPush_" + slot); }
	/// <summary>
	/// The value kept is the POSIX time from GameUtils, not 1, so a read today returns that time
	/// and a read on another day returns 0.
	/// </summary>
	public void SetOneDaySTMPush(int slot) { SetOneDay("OneDaySTMPush_" + slot, GameUtils.POSIX()); }
	public void RemoveOneDaySTMPush(int slot) { RemoveOneDay("OneDaySTMPush_" + slot); }
	public int GetQuestShow(string qid) { return GetOneDay("QuestShow_" + qid); }
	public void SetQuestShow(string qid) { SetOneDay("QuestShow_" + qid, 1); }
	#endregion

	#region sessions
	// DateTime.ToBinary of the UTC time, as a decimal string
	public string GetLastSessionTime() { return PlayerPrefs.GetString("LastSessionTime", string.Empty); }
	/// <summary>
	/// ToBinary keeps the DateTime's Kind, so DateTime.FromBinary on this number gives back a UTC
	/// time.
	/// </summary>
	public void SetLastSessionTime() { PlayerPrefs.SetString("LastSessionTime", DateTime.UtcNow.ToBinary().ToString()); }
	public int GetTodayLastSessionNumber() { return PlayerPrefs.GetInt("TodayLastSessionNumber"); }
	public void SetTodayLastSessionNumber(int number) { PlayerPrefs.SetInt("TodayLastSessionNumber", number); }
	// the GetRegSinceAgo day of the last play
	public int GetLastPlayDay() { return PlayerPrefs.GetInt("LastPlayDay"); }
	public void SetLastPlayDay(int day) { PlayerPrefs.SetInt("LastPlayDay", day); }
	public void SetPopupViewCountJson(string json) { PlayerPrefs.SetString("PopupViewCount", json); }
	#endregion

	#region share, review, fan page
	/// <summary>
	/// Comes from the server data in NetworkManager, not from PlayerPrefs: true while
	/// receiveHWShareReward is 0.
	/// </summary>
	public bool IsAbleToClaimShareReward() { return Singleton<NetworkManager>.Instance.receiveHWShareReward == 0; }
	public bool IsEverShowShareIntroPopup() { return PlayerPrefs.GetInt("EverShowShareIntroPopup") == 1; }
	public void SetEverShowShareIntroPopup() { PlayerPrefs.SetInt("EverShowShareIntroPopup", 1); }
	/// <summary>
	/// Reads as REVIEW_STATE_NOT_REACH_LEVEL until a state is saved.
	/// </summary>
	public int GetWriteReviewState() { return PlayerPrefs.GetInt("WriteReviewState", GameConstant.REVIEW_STATE_NOT_REACH_LEVEL); }
	public void SetWriteReviewState(int state) { PlayerPrefs.SetInt("WriteReviewState", state); }
	public int GetFanPageClickInfo() { return PlayerPrefs.GetInt("FanPageClickInfo"); }
	public void SetFanPageClickInfo() { PlayerPrefs.SetInt("FanPageClickInfo", 1); }
	#endregion

	#region league
	public int GetBeginnerEndLevel() { return PlayerPrefs.GetInt("BeginnerLeagueEndLevel"); }
	public void SetBeginnerEndLevel(int level) { PlayerPrefs.SetInt("BeginnerLeagueEndLevel", level); }
	/// <summary>
	/// One key per tier pair: tier 2 to nextTier 3 reads "LeagueRankUp_2_3", 0 if never saved. The
	/// Stay and Down methods below form their keys the same way.
	/// </summary>
	public int LoadLeagueRankUp(int tier, int nextTier) { return PlayerPrefs.GetInt(string.Format("LeagueRankUp_{0}_{1}", tier, nextTier)); }
	public void SaveLeagueRankUp(int tier, int nextTier, int count) { PlayerPrefs.SetInt(string.Format("LeagueRankUp_{0}_{1}", tier, nextTier), count); }
	public int LoadLeagueRankStay(int tier, int nextTier) { return PlayerPrefs.GetInt(string.Format("LeagueRankStay_{0}_{1}", tier, nextTier)); }
	public void SaveLeagueRankStay(int tier, int nextTier, int count) { PlayerPrefs.SetInt(string.Format("LeagueRankStay_{0}_{1}", tier, nextTier), count); }
	public int LoadLeagueRankDown(int tier, int nextTier) { return PlayerPrefs.GetInt(string.Format("LeagueRankDown_{0}_{1}", tier, nextTier)); }
	public void SaveLeagueRankDown(int tier, int nextTier, int count) { PlayerPrefs.SetInt(string.Format("LeagueRankDown_{0}_{1}", tier, nextTier), count); }
	#endregion

	#region costume, gacha
	public int GetCostumeWearItem() { return PlayerPrefs.GetInt("CostumeWearItem"); }
	public void SetCostumeWearItem(int id) { PlayerPrefs.SetInt("CostumeWearItem", id); }
	/// <summary>
	/// HasKey tells a never-saved costume record apart from a saved empty one, which
	/// LoadCostumeInfo can't.
	/// </summary>
	public bool isExistCostumeInfo() { return PlayerPrefs.HasKey("CostumeInfo"); }
	public string LoadCostumeInfo() { return PlayerPrefs.GetString("CostumeInfo", string.Empty); }
	public void SaveCostumeInfo(string json) { PlayerPrefs.SetString("CostumeInfo", json); }
	/// <summary>
	/// Adds one rather than setting a value: a missing key reads 0, so the first call stores 1.
	/// </summary>
	public void SetGachaCount() { PlayerPrefs.SetInt("GachaCount", PlayerPrefs.GetInt("GachaCount") + 1); }
	public void SetFreeGachaCount() { PlayerPrefs.SetInt("FreeGachaCount", PlayerPrefs.GetInt("FreeGachaCount") + 1); }
	#endregion

	#region purchase and play reports
	// the id of the last coin or package purchase reported
	public int GetPurchaseReportCoin() { return PlayerPrefs.GetInt("PurchaseReportCoin"); }
	public void SetPurchaseReportCoin(int id) { PlayerPrefs.SetInt("PurchaseReportCoin", id); }
	public void SetPurchaseReportPackage(int pid) { PlayerPrefs.SetInt("PurchaseReportPackage", pid); }
	public int GetAppsFlyerEventLog(string eventName) { return PlayerPrefs.GetInt("AppsFlyerEventLog_" + eventName); }
	public void SetAppsFlyerEventLog(string eventName) { PlayerPrefs.SetInt("AppsFlyerEventLog_" + eventName, 1); }

	// Per level: start boosters PLUS3, UFO, TURTLE; in-game items PUNCHGUN, SHOVEL, CROSSDART, NETGUN, SCISSORS.
	public int[] GetStartItemUseHistory(int level) { return GetCounts("StartItemUse_" + level, 3); }
	public void ClearStartItemUseHistory(int level) { PlayerPrefs.DeleteKey("StartItemUse_" + level); }
	public int[] GetInGameItemUseHistory(int level) { return GetCounts("InGameItemUse_" + level, 5); }
	public void ClearInGameItemUseHistory(int level) { PlayerPrefs.DeleteKey("InGameItemUse_" + level); }
	public int[] GetInGameItemPurchaseHistory(int level) { return GetCounts("InGameItemPurchase_" + level, 5); }
	public void ClearInGameItemPurchaseHistory(int level) { PlayerPrefs.DeleteKey("InGameItemPurchase_" + level); }

	public void UpdateInGameItemPurchaseHistory(int level, int index, int count)
	{
		// Reading through GetCounts always yields 5 slots, so an absent or short record is padded
		// with zeros before the add.
		int[] counts = GetInGameItemPurchaseHistory(level);
		// index must be 0 to 4, or the array access throws. Example: stored "0,2,0,0,0", index 1,
		// count 3 saves "0,5,0,0,0".
		counts[index] += count;
		SetCounts("InGameItemPurchase_" + level, counts);
	}

	// How often 5 more moves were bought on a level (treasure levels counted apart).
	public void UpdateBuyingMove5History(int level, bool isTreasure)
	{
		// Level 12 on a treasure level uses "BuyingMove5_Treasure_12", and level 12 otherwise uses
		// "BuyingMove5_12", so the two counts stay separate.
		string key = (isTreasure ? "BuyingMove5_Treasure_" : "BuyingMove5_") + level;
		// A key not yet saved reads 0, so the first purchase stores 1.
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
	}
	#endregion
}
