/*
 * Decides whether a rewarded ad may offer a random in-game booster, and remembers which booster
 * was last drawn. Initialize takes limits from the server and loads the type 1 entry of
 * NetworkManager's ad reward table. IsBoosterAvailable then runs a chain of checks.
 * GetRandomBooster draws a booster and stores its ID until ClearBooster sets it back to
 * NO_BOOSTER. The remaining ad count and the play count are driven from outside through the
 * setter, decrease, increase and reset methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameBoosterAdManager {

    private int remainADCount = 0;

    //ad 
    //보상형 광고
    public int coinPrice = DEFAULT_COIN_PRICE;
    public static int DEFAULT_COIN_PRICE = 3;

    public int MaxAvailableShowCount = DEFAULT_AVAILABLE_AD_COUNT;
	public static int DEFAULT_AVAILABLE_AD_COUNT = 10;

    public int LevelPlayCount = DEFAULT_LEVEL_PLAY_COUNT;
    public static int DEFAULT_LEVEL_PLAY_COUNT = 0;             //0번은 노체크

    public int LevelLimit = DEFAULT_LEVEL_LIMIT;
	public static int DEFAULT_LEVEL_LIMIT = 15;

    private const int NO_BOOSTER = -1;

    private int nowPlayCount = 0;               //현재까지 플레이 카운트 

    //플레이 획득한 부스터
    private int earnBoosterID = NO_BOOSTER;
	private AdRewardTable adRewardTable = new AdRewardTable();

    public int RemainAdCount
    {
        get { return remainADCount;}
    }

    /// <summary>
    /// Floors at zero, so calls made after the last ad keep the count at 0.
    /// </summary>
    public void DecreaseRemainAdCount()
    {
        remainADCount--;
        if (remainADCount < 0) {
            remainADCount = 0;
        }
    }

    public void ClearBooster()
    {
        earnBoosterID = NO_BOOSTER;
    }

    public int EarnedBoosterID
    {
        get { return earnBoosterID;}
    }

    public void SetReaminAdCount(int count) 
    {
        remainADCount = count;
    }

    public void IncreasePlayCount() 
    {
        nowPlayCount++;
    }
    

    public void ResetPlayCount() 
    {
        nowPlayCount = 0;
    }

    // 서버로 부터 초기화 Json Class 받음
    public void Initialize( int maxAdCount, int maxPlayCount, int lvLimit)
    {
        MaxAvailableShowCount = maxAdCount;
        LevelPlayCount = maxPlayCount;
        LevelLimit = lvLimit;

        //광고 타입1 (In_Game_Addtional) 테이블 
        List<AdRewardTable_Json> list = Singleton<NetworkManager>.Instance.adRewardTable;
        AdRewardTable_Json table = list.Find ((table_json) => {
            return (table_json.type == 1);
        });

        // When no type 1 entry exists, adRewardTable is left as it was.
        if (table != null) {
            adRewardTable.Initialize (table);
        }
    }

    public void InitCoin(int coin) 
    {
        coinPrice = coin;
    }

    //부스터 제공 조건 체크
    public bool IsBoosterAvailable(int level)
    {
        // Any failing check returns false on its own. True needs all of them to pass: for example
        // a table with rewards, level 20 against LevelLimit 15, reg_since_ago of 30 or more, no
        // payments and ads left.
        if (adRewardTable.RewardTableCount() == 0) 
        {
            return false;
        }

        //게임 스타트 레벨 체크
        if (Singleton<NetworkManager>.Instance.userInfo.game_level < LevelLimit) 
        {
        	return false;
        }
        
        //트레져 레벨이 아닐때만 제한 
        if (GameGlobalData.isTreauseLevel == false && GameGlobalData.isChampLeagueLevel == false)
        {
            if (level < LevelLimit) 
	        {
	            return false;
	        }
        }
        

        //초보자
        if (GameGlobalData.isTutorial == true)
        {
            return false;
        }

        //신규유저 체크
        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < 30)
        {
            return  false;
        }

        //결재유저 체크
        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
        {
            return false;
        }

        //남은 광고 체크
        if (remainADCount <= 0)
        {
            return false;
        }

        // A LevelPlayCount of 0 skips this check. With LevelPlayCount 3, the booster is offered
        // only from the third counted play on.
        if (LevelPlayCount != 0)
        {
            if (nowPlayCount < LevelPlayCount) 
            {
                return false;
            }
        }

        return true;
    }

    public int GetRandomBooster()
    {
        // The drawn ID is kept so EarnedBoosterID can return it later.
        earnBoosterID = adRewardTable.GetRandomBooster();
        return earnBoosterID;
    }
}
