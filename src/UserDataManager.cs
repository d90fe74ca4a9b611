/*
 * Declares the UserDataManager singleton, which keeps no state, and the serializable containers
 * for user and level data. NewItems and ItemsToSaveFile pair a success flag with a result payload.
 * GameLevelDataContainer and NewGameLevelDataContainer hold level lists, and UserGameDataToSave
 * gathers the user's saved state in one object. These are plain [Serializable] classes with public
 * fields, so their field names are what a field-based serializer reads and writes, and renaming a
 * field changes the stored format.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

public class UserDataManager : Singleton<UserDataManager>
{
	public UserDataManager()
	{
		
	}

	private void SetDummyData()
	{

	}

	public void SetInitialData( string jsonString )
	{

	}

	public void GetInitialData()
	{

	}
}

[Serializable]
public class NewItems
{
	public bool success;
	public UserGameDataContainer result;
}

[Serializable]
public class ItemsToSaveFile
{
	public bool success;
	public UserGameDataToSave result;
}

/// <summary>
/// 로컬에 저장되는 게임 정보 Json 양식
/// </summary>
[Serializable]
public class GameLevelDataContainer
{
	public List<GameInfo_Json> gameRankList;
	public List<SubGameInfo_Json> subGameList;
}

[Serializable]
public class NewGameLevelDataContainer
{
	/// <summary>
	/// Holds the same list types as GameLevelDataContainer under different field names, so the two
	/// shapes do not read each other's data.
	/// </summary>
	public List<GameInfo_Json> game;
	public List<SubGameInfo_Json> game_sub;

	/// <summary>
	/// Empties the lists but keeps them allocated; a null list is skipped rather than created.
	/// </summary>
	public void ClearAllData()
	{
		if (game != null)
			game.Clear();
		if (game_sub != null)
			game_sub.Clear();
	}

}

[Serializable]
public class UserGameDataToSave
{
	public List<MyItem_Json> myItemList;
	public string appevent_daily_status;

    public UserInfo_Jons userInfo;

    public List<GameOptionInfo_List> gameOptionList;
    public List<OptionInfo_List> optionList;

    public List<TutorialInfo_Json> tutorialList;
    public List<QuestInfo_Json> questProcessList;
    public QuestBasicInfo_Json questBasicInfo;
    public QuestExtraInfo_Json questExtraInfo;

    public ShopList shopInfo;
    public List<PackageList_Json> packageList;
    public List<ItemList_Json> itemList;
    public List<LifList_json> lifeList;
    public List<CoinList_Json> coinList;

    // 고정 보상
    public int receiveHWShareReward;

    public List<UserInfo_Jons> friendsList;
    public List<ToolTipInfo_Json> tooltipList;
    public List<HintInfo_Json> hintorderList;

    public List<tBoxGameInfo_Json> tboxGameRankList;
    public List<tBoxSubGameInfo_Json> subTboxGameList;
    public List<TreasureRewardsInfo> tboxRewardList;
    public int tboxRemainTime;
    public int tboxID;

    public List<ADList_Json> ADList;
    public List<AdReward_Json> ADRewardList;
    public List<AdRewardTable_Json> adRewardTable;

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

    //labor event
    public List<PackageList_Json> ev_labor_expose_list;
    public List<EventSalePurchasedInfo> ev_labor_purchase_list;
    public EventSaleExposeInfo ev_labor_expose_info;

    //one clear event
    public OneClearInfo_Json oneClearInfo;
    public List<OneClearStepReward_Json> oneClearRewardInfo;

    //notice
    public List<NoticeInfo_Json> notice;

    //hard level
    public List<HardLevelInfo> hardLevelList;

    //heart coin sale
    public List<CoinSaleList_Json> coinSaleList;
    public CoinSaleInfo_Json coinSaleInfo;

    //popup list
    public List<PopupList_Json> popupList;

    //exist tutorial list
    public List<TutorialFlag> logTutorial;

    public Network.contents.Respnse_Welcomeback welcomeback;

    public int ad_game_fail_available_cnt;
    public List<int> starPointList;

    /// <summary>
    /// Nested level container, so ClearAllData on it empties the level lists held inside the saved
    /// data.
    /// </summary>
    public NewGameLevelDataContainer newLevelsInfo;
    public int MaxLevelData;
}
