using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game-init result (NewItems.result): player, shop, ad, quest, league, event and level data.
/// Field names are the JSON keys. Lists start empty so that data saved by SaveToTextFile, which
/// keeps only the UserGameDataToSave fields, loads back without holes.
/// </summary>
[Serializable]
public class UserGameDataContainer
{
	public UserInfo_Jons userInfo = new UserInfo_Jons();
	public List<MyItem_Json> myItemList = new List<MyItem_Json>();
	public string appevent_daily_status;

	public List<GameOptionInfo_List> gameOptionList = new List<GameOptionInfo_List>();
	public List<OptionInfo_List> optionList = new List<OptionInfo_List>();

	public List<TutorialInfo_Json> tutorialList = new List<TutorialInfo_Json>();
	public List<QuestInfo_Json> questProcessList = new List<QuestInfo_Json>();
	public QuestBasicInfo_Json questBasicInfo;
	public QuestExtraInfo_Json questExtraInfo;

	public ShopList shopInfo;
	public List<PackageList_Json> packageList = new List<PackageList_Json>();
	public List<ItemList_Json> itemList = new List<ItemList_Json>();
	public List<LifList_json> lifeList = new List<LifList_json>();
	public List<CoinList_Json> coinList = new List<CoinList_Json>();
	public int receiveHWShareReward;

	public List<UserInfo_Jons> friendsList = new List<UserInfo_Jons>();
	public List<ToolTipInfo_Json> tooltipList = new List<ToolTipInfo_Json>();
	public List<HintInfo_Json> hintorderList = new List<HintInfo_Json>();
	public List<MessageInfo_Json> messageInfo = new List<MessageInfo_Json>();
	public List<GameRankList> gameLevelRankingList = new List<GameRankList>();
	public List<int> starPointList = new List<int>();

	public List<tBoxGameInfo_Json> tboxGameRankList = new List<tBoxGameInfo_Json>();
	public List<tBoxSubGameInfo_Json> subTboxGameList = new List<tBoxSubGameInfo_Json>();
	public List<TreasureRewardsInfo> tboxRewardList = new List<TreasureRewardsInfo>();
	public int tboxRemainTime;
	public int tboxID;

	public List<ADList_Json> ADList = new List<ADList_Json>();
	public List<AdRewardTable_Json> adRewardTable = new List<AdRewardTable_Json>();
	// Views left per ad kind; GameConstant.AD_UNLIMIT_VIEW_COUNT means unlimited.
	public int ad_life_available_cnt;
	public int ad_booster_available_cnt;
	public int ad_coin_available_cnt;
	public int ad_game_play_available_cnt;
	public int ad_game_quit_available_cnt;
	public int ad_honor_double_available_cnt;
	public int ad_game_fail_tbox_available_cnt;
	public int ad_game_booster_available_cnt;
	public int ad_game_continue_success_available_cnt;
	public int ad_game_continue_fail_available_cnt;

	public List<LeagueRewardInfo_Json> leagueRewardInfo = new List<LeagueRewardInfo_Json>();
	public List<LeagueHonorInfo_Json> leagueHonorPointInfo = new List<LeagueHonorInfo_Json>();
	public List<LeagueResultInfo_Json> leagueResultInfo = new List<LeagueResultInfo_Json>();
	public LeaguInfo_Json leagueInfo = new LeaguInfo_Json();

	public List<PackageList_Json> ev_labor_expose_list = new List<PackageList_Json>();
	public List<EventSalePurchasedInfo> ev_labor_purchase_list = new List<EventSalePurchasedInfo>();
	public EventSaleExposeInfo ev_labor_expose_info;
	public OptimoveTargeting.OptimoveExposeInfo ev_optimove_expose_info;
	public List<PackageList_Json> ev_optimove_expose_list = new List<PackageList_Json>();
	public B2G1Json payExtraInfo = new B2G1Json();

	public OneClearInfo_Json oneClearInfo;
	public List<OneClearStepReward_Json> oneClearRewardInfo = new List<OneClearStepReward_Json>();
	public List<NoticeInfo_Json> notice = new List<NoticeInfo_Json>();
	public List<HardLevelInfo> hardLevelList = new List<HardLevelInfo>();

	public List<CoinSaleList_Json> coinSaleList;
	public CoinSaleInfo_Json coinSaleInfo;

	public List<PopupList_Json> popupList = new List<PopupList_Json>();
	public List<TutorialFlag> logTutorial = new List<TutorialFlag>();
	public Network.contents.Respnse_Welcomeback welcomeback;

	public NewGameLevelDataContainer newLevelsInfo;
	public int MaxLevelData;

	/// <summary>
	/// Tutorial flags by type, filled from logTutorial by ParseFlag.
	/// </summary>
	[NonSerialized]
	public Dictionary<GameConstant.FlagType, int> dicFlag = new Dictionary<GameConstant.FlagType, int>();

	public void ParseFlag()
	{
		dicFlag = new Dictionary<GameConstant.FlagType, int>();
		foreach (TutorialFlag flag in logTutorial)
		{
			dicFlag[(GameConstant.FlagType)flag.type] = flag.flag;
		}
	}

	/// <summary>
	/// Runs once the item list is linked to userInfo: the in-game items (2, 3, 4, 5 and 15) get an
	/// entry with count 0 when the player has none, as after a user_item reply.
	/// </summary>
	public void UpdateAfterInitialization()
	{
		foreach (int iid in new int[] { 2, 3, 4, 5, 15 })
		{
			if (myItemList.Find(item => item.iid == iid) == null)
			{
				MyItem_Json item = new MyItem_Json();
				item.iid = iid;
				myItemList.Add(item);
			}
		}
	}

	/// <summary>
	/// Writes the UserGameDataToSave part, flags included, in the game-init form
	/// [{"success":true,"result":{...}}], compressed by ZipUtil.
	/// </summary>
	public void SaveToTextFile(string path)
	{
		logTutorial = new List<TutorialFlag>();
		foreach (KeyValuePair<GameConstant.FlagType, int> pair in dicFlag)
		{
			TutorialFlag flag = new TutorialFlag();
			flag.type = (int)pair.Key;
			flag.flag = pair.Value;
			logTutorial.Add(flag);
		}

		ItemsToSaveFile save = new ItemsToSaveFile();
		save.success = true;
		save.result = JsonUtility.FromJson<UserGameDataToSave>(JsonUtility.ToJson(this));
		ZipUtil.CompressBytesToFile(Encoding.UTF8.GetBytes("[" + JsonUtility.ToJson(save) + "]"), path);
	}
}
