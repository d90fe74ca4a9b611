/*
 * Fills a caller-supplied parameter dictionary with one value per call to SetParam, chosen by a
 * ParamType and read from game singletons (NetworkManager, LifeManager, HardLevelManager and
 * others) and GameGlobalData. Each value is stored under the enum member's name, so one dictionary
 * can gather many parameters over repeated calls. The value's type depends on the case: strings,
 * ints, a long, a float or a bool. GetPlatformName and GetPlayerUID are also used from inside
 * SetParam. Two cases reuse the shared GameUtils.tempStringBuilder, so its contents last only
 * until the next use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using GameSupport;
using GameStepCheker;
using Kakera;
using JsonFx.Json;
using DG.Tweening;

namespace AppEventParam
{
	public class AppEventParameters
	{
		/// <summary>
		/// Writes exactly one entry, or none for an unhandled type or an unmatched coin-shop
		/// location. bPretendIngame makes the WHERE, LEVEL_PLAY_TYPE, LEVEL_NUMBER and STAGE_NUMBER
		/// cases skip their lobby branch and report in-game values even while the lobby scene is
		/// current.
		/// </summary>
		static public void SetParam(Dictionary<string,object> dicParam, ParamType type,bool bPretendIngame = false)
		{
			// The key is the enum member's name, and the indexer assignment overwrites any value
			// already stored under it, so repeated calls with the same type keep only the last
			// value.
			string strParam_Key = type.ToString();

			switch(type)
			{
			case ParamType.TIME_STAMP_DAY:	
				{
					// Uses the local clock, and DayOfWeek.ToString() gives the enum name, for
					// example "Monday", whatever the device language.
					string strDay = System.DateTime.Now.DayOfWeek.ToString();
					dicParam[strParam_Key]= (strDay);
				}
				break;



			case ParamType.TIME_STAMP_TIME_IN_A_DAY:
				{
					string strTimeInADay = GameUtils.GetAppEventNowLocalTime();
					dicParam[strParam_Key]= (strTimeInADay);
				}
				break;

			case ParamType.PLATFORM:
				{
					// Stored as a string built by GetPlatformName below.
					string strPlatformName = GetPlatformName();
					dicParam[strParam_Key]= (strPlatformName);
				}
				break;

			case ParamType.OLD_PLAYER_FB_LOGIN_LAST_STEP:
				{
					string strLastSTep = InitialLaunchFunnelManager.GetSLastStep();
					dicParam[strParam_Key]= (strLastSTep);
				}
				break;

			case ParamType.PLAYER_APP_VERSION:
				{
					int nVersion = 0;
					// Reads versionAndroid on every platform; the int is stored as is, not
					// formatted.
					nVersion = Singleton<Version_TP>.Instance.versionAndroid;
					dicParam[strParam_Key]= (nVersion);
				}
				break;

            case ParamType.PLAYER_UID:
                {
                    string strPlayerUID = GetPlayerUID();
                    dicParam[strParam_Key] = strPlayerUID;
                }
                break;

			case ParamType.PLAYER_LOGGED_IN_AS:
				{
                    // Any state other than a Facebook login is reported as "Guest".
                    string isFbUser = "Guest";
                    if(Singleton<FacebookManager>.Instance.isFBLogin)
                    {
                        isFbUser = "Facebook";
                    }
                    dicParam[strParam_Key]= (isFbUser);
				}
				break;

			case ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS:
				{
                    int friendCount = Singleton<NetworkManager>.Instance.friendsList.Count;
                    dicParam[strParam_Key]= friendCount;
				}
				break;

			case ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE:
				{
                    // With no userInfo loaded the value is 0, so the key is always present.
                    if(Singleton<NetworkManager>.Instance.userInfo == null)
                    {
                        dicParam[strParam_Key]= (0);
                    } 
                    else
                    {
                        dicParam[strParam_Key]= (Singleton<NetworkManager>.Instance.userInfo.game_level);
                    }
				}
				break;

			case ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE:
				{
                    if(Singleton<NetworkManager>.Instance.userInfo == null)
                    {
                        dicParam[strParam_Key]= (0);
                    } 
                    else
                    {                    
                        // Groups levels 15 per stage using integer division: level 1 to 15 gives
                        // stage 1, and level 16 gives (15/15)+1 = 2. Level 0 gives (-1/15)+1 = 1,
                        // because C# division truncates toward zero.
                        int nCurrentStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
                        dicParam[strParam_Key]= (nCurrentStage);
                    }
				}
				break;

			case ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT:
				{
                    // This case and the following ones up to PLAYER_TOTAL_MEDAL_POINT read
                    // userInfo without a null check, so userInfo must be loaded before they are
                    // requested.
                    long nCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
                    dicParam[strParam_Key]= (nCoin);
				}
				break;

			case ParamType.PLAYER_DAYS_SINCE_INSTALL:
				{
                    int daysSince = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
                    dicParam[strParam_Key]= (daysSince);
				}
				break;

			case ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE:
				{
                    int daysSince = Singleton<NetworkManager>.Instance.userInfo.last_pay_since_ago;
                    dicParam[strParam_Key]= (daysSince);
				}
				break;

			case ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN:
				{
                    int daysSince = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;
                    dicParam[strParam_Key]= (daysSince);
				}
				break;

			case ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR:
				{
                    // Scales by 0.01 into a float, for example pay_price 1999 gives 19.99.
                    float dollar = Singleton<NetworkManager>.Instance.userInfo.pay_price * 0.01f;
                    dicParam[strParam_Key]= (dollar);
				}
				break;

			case ParamType.PLAYER_TOTAL_PURCHASE_COUNT:
				{
                    int totalPurchaseCount = Singleton<NetworkManager>.Instance.userInfo.pay_count;
                    dicParam[strParam_Key]= (totalPurchaseCount);
				}
				break;


			case ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE:
				{
					string strPrice = "0";

                    // The pay_count > 0 guard avoids dividing by zero; with no purchases the
                    // string stays "0".
                    if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                    {
                        // Example: pay_price 1999 and pay_count 2 give 999.5 * 0.01 = 9.995.
                        // Subtracting 0.05 gives 9.945, which "F1" formats as "9.9", so the result
                        // carries one decimal place.
                        double dPrice = ((double)Singleton<NetworkManager>.Instance.userInfo.pay_price / (double)Singleton<NetworkManager>.Instance.userInfo.pay_count) * 0.01;
						dPrice -=0.05;
						strPrice = string.Format("{0:F1}", dPrice);
                    }

                    dicParam[strParam_Key]= (strPrice);

                }
				break;

			case ParamType.PLAYER_TOTAL_MEDAL_POINT:
				{
                    int totalMedalPoint = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
                    dicParam[strParam_Key]= (totalMedalPoint);
				}
				break;

			case ParamType.PLAYER_LIFE_REMAINS:
				{
					// Any nonzero isFreeLife reports a fixed 100 in place of the real life count.
					// The IS_UNLIMITED_LIFE_ON case below answers "Yes" only when isFreeLife
					// equals 1.
					if(Singleton<LifeManager>.Instance.isFreeLife != 0)
					{
						dicParam[strParam_Key]= (100);
					}
					else
					{
                    	int nLife = Singleton<LifeManager>.Instance.life;
                    	dicParam[strParam_Key]= (nLife);
					}
				}
				break;

			case ParamType.DID_PLAYER_EVER_PAY:
				{
                    if(Singleton<NetworkManager>.Instance.userInfo == null)
                    {
                        dicParam[strParam_Key]= ("NO");
                    } 
                    else
                    {
                        // Tests pay_count, the number of purchases, despite the local name; one
                        // purchase or more gives "YES".
                        int pay_price = Singleton<NetworkManager>.Instance.userInfo.pay_count;
                        if(pay_price > 0)
                        {                        
                            dicParam[strParam_Key]= ("YES");
                        }
                        else
                        {                        
                            dicParam[strParam_Key]= ("NO");
                        }
                    }
				}
				break;

			case ParamType.IS_PARTY_TIME:
				{
					// Stores the Value of the step object held in oneClearInfo, not a string.
					dicParam[strParam_Key]= GameGlobalData.oneClearInfo.step.Value;
				}
				break;

			case ParamType.IS_FPS_BELOW_10:
				{
					float fFPS = FpsCounter.FPS();
					// The boundary is inclusive, so exactly 10 FPS counts as true.
					bool bResult = (fFPS <= 10f);
					dicParam[strParam_Key]= bResult;
				}
				break;

			case ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS:
				{
					float fTimeLap = PerformanceChecker.SinceCheckStart();
					// Floors the elapsed seconds, so 12.9 s is stored as 12.
					int nElapsed = Mathf.FloorToInt(fTimeLap);
					dicParam[strParam_Key]= nElapsed;
				}
				break;

			case ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS:
				{
					float fTimeLap = PerformanceChecker.SinceTimeLap();
					int nElapsed = Mathf.FloorToInt(fTimeLap);
					dicParam[strParam_Key]= nElapsed;
				}
				break;

			case ParamType.PLAYER_VIP_TIER:
				{
					if(Singleton<NetworkManager>.Instance.userInfo == null)
					{
						dicParam[strParam_Key]= "Non-payer";
					}
					else
					{
						// A null grade, an empty grade or the literal text "null" all count as no
						// grade. Any other value is prefixed, so grade "3" becomes "VIP 3".
						if(Singleton<NetworkManager>.Instance.userInfo.vip_grade == null
							|| Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty
							|| Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
						{
							dicParam[strParam_Key]= "Non-payer";
						}
						else
						{
							dicParam[strParam_Key]= "VIP "+ Singleton<NetworkManager>.Instance.userInfo.vip_grade;
						}
					}
				}
				break;

			case ParamType.WHERE:
				{
					// Checks the lobby first, but only when not pretending. The pretend flag then
					// sends control into the in-game branch, where the treasure flag is checked
					// before the champions-league flag.
					if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
						&& bPretendIngame == false)
					{
						dicParam[strParam_Key]= "Lobby";
					}
					else if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE
							|| bPretendIngame == true)
					{
						if(GameGlobalData.isTreauseLevel)
						{
							dicParam[strParam_Key]= "Ingame - TreasureHunt";
						}
						else if(GameGlobalData.isChampLeagueLevel)
						{
							dicParam[strParam_Key]= "Ingame - Champs League";
						}
						else
						{
							dicParam[strParam_Key]= "Ingame - Level";
						}
					}
					else
					{
						dicParam[strParam_Key]= "Etc";
					}
				}
				break;


			case ParamType.NEEDED_COINS_FOR_WHAT:
				{
					// Maps location codes 0 to 6 onto labels. Any other code matches no branch and
					// adds no entry.
					if(GameGlobalData.CoinShopLocation == 0)
					{
						dicParam[strParam_Key]= "N/A";
					}
					else if(GameGlobalData.CoinShopLocation == 1)
					{
						dicParam[strParam_Key]= "Booster";
					}
					else if(GameGlobalData.CoinShopLocation == 2)
					{
						dicParam[strParam_Key]= "Ingame Item";
					}
					else if(GameGlobalData.CoinShopLocation == 3)
					{
						dicParam[strParam_Key]= "Move+";
					}
					else if(GameGlobalData.CoinShopLocation == 4)
					{
						dicParam[strParam_Key]= "Life";
					}
					else if(GameGlobalData.CoinShopLocation == 5)
					{
						dicParam[strParam_Key]= "Automatic Popup";
					}
					else if(GameGlobalData.CoinShopLocation == 6)
					{
						dicParam[strParam_Key]= "Premium Gacha";
					}
				}
				break;


			case ParamType.LEVEL_PLAY_TYPE:
				{
					// Order matters: treasure, then champions league, then challenge, then
					// regular. Challenge and regular levels are each split by HardLevelManager's
					// hard-level test on NowPlayLevel.
					if(GameUtils.IsLobbyScene()
						&& bPretendIngame == false)
					{
						dicParam[strParam_Key]= "N/A";
					}
					else if(GameGlobalData.isTreauseLevel)
					{
						dicParam[strParam_Key]= "Treasure Level";
					}
					else if(GameGlobalData.isChampLeagueLevel)
					{
						dicParam[strParam_Key]= "Champs League Level";
					}
					else if(GameGlobalData.isChallenge)
					{
						if(Singleton<HardLevelManager>.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
						{
							dicParam[strParam_Key]= "Hard Crystal Level";		
						}
						else
						{															
							dicParam[strParam_Key]= "Normal Crystal Level";						
						}
					}
					else
					{						
						if(Singleton<HardLevelManager>.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
						{
							dicParam[strParam_Key]= "Hard Level";		
						}
						else
						{															
							dicParam[strParam_Key]= "Normal Level";						
						}
					}
				}
				break;


			case ParamType.LEVEL_NUMBER:
				{
					// The key's value type varies by branch: int -1 in the lobby, a string for
					// treasure and champions-league levels, and the int NowPlayLevel otherwise.
					if(GameUtils.IsLobbyScene()
						&& bPretendIngame == false)
					{
						dicParam[strParam_Key]= (-1);
					}
					else if(GameGlobalData.isTreauseLevel)
					{				
						// Treasure levels report game_level_tbox from userInfo, so userInfo must
						// be loaded.
						int nTreasureLevel = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;
											
						string strLevelText = "Treasurehunt " + nTreasureLevel.ToString();
						dicParam[strParam_Key]= strLevelText;
					}
					else if(GameGlobalData.isChampLeagueLevel)
					{											
						int nChampLevel = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
						string strLevelText = "Champ " + nChampLevel.ToString();
						dicParam[strParam_Key]= strLevelText;					
					}
					else
					{
						dicParam[strParam_Key]= GameGlobalData.NowPlayLevel;
					}
				}
				break;


			case ParamType.STAGE_NUMBER:
				{
					if(GameUtils.IsLobbyScene()
						&& bPretendIngame == false)
					{
						dicParam[strParam_Key]= (-1);
					}
					else if(GameGlobalData.isTreauseLevel)
					{
						string strLevelText = "Treasurehunt";
						dicParam[strParam_Key]= strLevelText;
					}
					else if(GameGlobalData.isChampLeagueLevel)
					{
						string strLevelText = "Champ League";
						dicParam[strParam_Key]= strLevelText;
					}
					else
					{
						// Same stage grouping as PLAYER_STAGE_HIGHEST_PLAYABLE, but applied to the
						// level being played, for example level 31 gives (30/15)+1 = 3.
						int nCurrentStage = (GameGlobalData.NowPlayLevel - 1) / 15 + 1;
						dicParam[strParam_Key]= nCurrentStage;
					}
				}
				break;


			case ParamType.IS_CHAMP_LEAGUE_PLAYER:
				{
					if(Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague() == true)
					{
						dicParam[strParam_Key]= "Yes";
					}
					else
					{
						dicParam[strParam_Key]= "No";
					}
				}
				break;


			case ParamType.PLAYER_WHICH_LEAGUE:
				{
                    string leagueType = Singleton<NetworkManager>.Instance.userInfo.league_type.ToString();                    
                    dicParam[strParam_Key]= leagueType;
				}
				break;


			case ParamType.IS_TBOX_BUFF_ON:
				{
					if(Singleton<LifeManager>.Instance.isMedalBuff == 1)
					{
						dicParam[strParam_Key]= "YES";
					}
					else
					{
						dicParam[strParam_Key]= "NO";
					}
				}
				break;


			case ParamType.IS_HARD_LEVEL:
				{
					if(Singleton<HardLevelManager>.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
					{
						dicParam[strParam_Key]= "Yes";
					}
					else
					{
						dicParam[strParam_Key]= "No";
					}
				}
				break;


			case ParamType.NUMBER_OF_MOVES_USED:
				{
					dicParam[strParam_Key]= GameGlobalData.NUMBER_OF_MOVES_USED;
				}
				break;


			case ParamType.NUMBER_OF_SHUFFLES:
				{
					dicParam[strParam_Key]= GameGlobalData.NUMBER_OF_SHUFFLES;
				}
				break;


			case ParamType.IS_THIS_LEVEL_EVER_CLEARED:
				{
					string strResult = "N/A";

					// Unlike the level cases above, this one ignores bPretendIngame.
					if(GameUtils.IsLobbyScene())
					{
						strResult = "N/A";
					}
					else
					{
						if(GameGlobalData.NowPlayLevel == 0)
						{
							strResult = "NO";
						}
						else
						{
							// Any current level that differs from userInfo.game_level gives "YES";
							// only a level equal to it gives "NO". Level 0 gives "NO" before
							// userInfo is read.
							if(GameGlobalData.NowPlayLevel != Singleton<NetworkManager>.Instance.userInfo.game_level)
							{
	                    		strResult = "YES";
							}
							else
							{
	                    		strResult = "NO";
							}
						}
					}

					dicParam[strParam_Key]= strResult;
				}
				break;


			case ParamType.SESSION_TIME_IN_SECONDS:
				{
					int nSecond = 0;
					// Truncates the session length to whole seconds before rounding.
					TimeSpan elapsed = System.DateTime.Now - GameGlobalData.SessionStartTime;
					nSecond = (int)elapsed.TotalSeconds;

					int nTotalSecond = 0;

					// Rounds to the nearest 10, with a last digit of 5 rounding up: 34 becomes 30
					// and 35 becomes 40.
					if(nSecond % 10 > 4)
					{
						nTotalSecond = ((nSecond / 10) + 1) * 10;
					}
					else
					{
						nTotalSecond = (nSecond / 10) * 10;
					}

					dicParam[strParam_Key]= nTotalSecond;
				}
				break;

			case ParamType.SESSION_COUNT_PLAY:
				{
					dicParam[strParam_Key]= GameGlobalData.sessionPlayCount;
				}
				break;

			case ParamType.SESSION_COUNT_CLEAR:
				{
					dicParam[strParam_Key]= GameGlobalData.sessionCleartCount;
				}
				break;

			case ParamType.SESSION_COUNT_FAIL:
				{
					dicParam[strParam_Key]= GameGlobalData.sessionFailCount;
				}
				break;


			case ParamType.IS_UNLIMITED_LIFE_ON:
				{
					if(Singleton<LifeManager>.Instance.isFreeLife != 1)
					{
						dicParam[strParam_Key]= "No";
					}
					else
					{
						dicParam[strParam_Key]= "Yes";
					}
				}
				break;


			case ParamType.BOOSTER_BUFFS_APPLIED:
				{
					// Clears the shared builder first, because it may still hold text from an
					// earlier use. The result is "UFO", "Turtle", "UFO / Turtle" or "NO".
					GameUtils.tempStringBuilder.Length = 0;

					if(Singleton<LifeManager>.Instance.isUFOBuff == 1)
					{
						GameUtils.tempStringBuilder.Append("UFO");
					}

					if(Singleton<LifeManager>.Instance.isTurtleBuff == 1)
					{
						if(GameUtils.tempStringBuilder.Length != 0)
						{
							GameUtils.tempStringBuilder.Append(" / ");
						}

						GameUtils.tempStringBuilder.Append("Turtle");
					}

					if(GameUtils.tempStringBuilder.Length == 0)
					{
						GameUtils.tempStringBuilder.Append("NO");
					}
				
					dicParam[strParam_Key]= GameUtils.tempStringBuilder.ToString();
				}
				break;


			case ParamType.IS_TURTLE_BUFF_APPLIED:
				{
					if(Singleton<LifeManager>.Instance.isTurtleBuff != 1)
					{
						dicParam[strParam_Key]= "No";
					}
					else
					{
						dicParam[strParam_Key]= "Yes";
					}
				}
				break;


			case ParamType.PLAYER_INGAME_ITEM_REMAINS_PUNCHGUN:
				{
					dicParam[strParam_Key]= GameUtils.GetPunchGunCount();
				}
				break;

			case ParamType.PLAYER_INGAME_ITEM_REMAINS_SANDSHOVEL:
				{
					dicParam[strParam_Key]= GameUtils.GetSandShovelCount();
				}
				break;

			case ParamType.PLAYER_INGAME_ITEM_REMAINS_DART:
				{
					dicParam[strParam_Key]= GameUtils.GetDartCount();
				}
				break;

			case ParamType.PLAYER_INGAME_ITEM_REMAINS_NETGUN:
				{
					dicParam[strParam_Key]= GameUtils.GetNetGunCount();
				}
				break;

			case ParamType.PLAYER_INGAME_ITEM_REMAINS_SCISSORS:
				{
					dicParam[strParam_Key]= GameUtils.GetScissorsCount();
				}
				break;

			case ParamType.PLAYER_BOOSTER_REMAINS_3MOVE:
				{
					dicParam[strParam_Key]= GameUtils.GetMove3Count();
				}
				break;

			case ParamType.PLAYER_BOOSTER_REMAINS_UFO:
				{
					dicParam[strParam_Key]= GameUtils.GetUFOCount();
				}
				break;

			case ParamType.PLAYER_BOOSTER_REMAINS_TURTLE:
				{
					dicParam[strParam_Key]= GameUtils.GetTurtleCount();
				}
				break;

			case ParamType.EVENT_UTC_DATE:
				{
					GameUtils.tempStringBuilder.Length = 0;
					// Produces eight digits in year, month, day order from the UTC clock, followed
					// by "(UTC)". The shared builder is cleared first for the same reason as
					// above.
					GameUtils.tempStringBuilder.Append(System.DateTime.UtcNow.ToString("yyyyMMdd"));
					GameUtils.tempStringBuilder.Append("(UTC)");

					dicParam[strParam_Key]= GameUtils.tempStringBuilder.ToString();
				}
				break;

			case ParamType.IS_FIRST_SESSION:
				{
					string strIsFirstSession = "NO";

					// Both conditions must hold: zero duration since account creation and
					// popupSession equal to 1.
					if(FacebookManager.GetDurationAfterAccountCreated() == 0
						&& GameGlobalData.popupSession == 1)
					{
						strIsFirstSession = "YES";
					}

					dicParam[strParam_Key]= strIsFirstSession;
				}
				break;

			case ParamType.PLACE_LAST_PLAYED:
				{
					// Stores the text form of LastPlayType, not its underlying value.
					dicParam[strParam_Key] = GameGlobalData.LastPlayType.ToString();
				}
				break;

			case ParamType.LEVEL_LAST_PLAYED:
				{
					dicParam[strParam_Key]= GameGlobalData.LastPlayLevel;
				}
				break;


			case ParamType.COUNT_FAIL_STREAK:
				{
					dicParam[strParam_Key]= GameGlobalData.continuous_fail_count;
				}
				break;


			case ParamType.COUNTRY_TYPE:
				{
					string strResult = "Others";

					if(GameUtils.IsUserMainCountry())
					{
						strResult = "Main Countries";
					}
					else
					{
						strResult = "Others";
					}

					dicParam[strParam_Key]= strResult;
				}
				break;


			case ParamType.CA_UID_LAST_DIGIT:
				{
					string strResult = string.Empty;

					// Applies the same filter as GetPlayerUID. When it fails, the value is an
					// empty string rather than "N/A".
					if(Singleton<NetworkManager>.Instance.userInfo != null
						&& Singleton<NetworkManager>.Instance.userInfo.ca_uid != null
						&& Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none"
						&& Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
					{
						// Takes only the final character of ca_uid, as a one-character string.
						strResult = Singleton<NetworkManager>.Instance.userInfo.ca_uid[Singleton<NetworkManager>.Instance.userInfo.ca_uid.Length - 1].ToString();
					}

					dicParam[strParam_Key]= strResult;
				}
				break;

			case ParamType.NUMBER_OF_MOVE_PACK_USED:
				{
					dicParam[strParam_Key]= GameGlobalData.GetItemUseCount(ITEM_USE_HISTORY_TYPE.MOVE_PACK);
				}
				break;


			case ParamType.LEVEL_GAME_MODE:
				{
					if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)
					{
						dicParam[strParam_Key]= "Collect_Mode";
					}
					else if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
					{
						dicParam[strParam_Key]= "WaySearch_Mode";
					}
					else if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
					{
						dicParam[strParam_Key]= "Tile_Mode";
					}
					else
					{
						dicParam[strParam_Key]= "N/A";
					}
				}
				break;


			case ParamType.IS_TIMED_BUFF_APPLIED:
				{
					// Either timed buff set to 1 is enough for "YES".
					if(Singleton<LifeManager>.Instance.isTurtleBuff == 1
						|| Singleton<LifeManager>.Instance.isUFOBuff == 1)
					{
						dicParam[strParam_Key]= "YES";
					}
					else
					{
						dicParam[strParam_Key]= "NO";
					}
				}
				break;

			case ParamType.IS_FIRST_TIME_USER:
				{
					// Depends on GetPlayerUID returning its "N/A" default when no usable ca_uid
					// exists.
					if(GetPlayerUID().Equals("N/A"))
					{
						dicParam[strParam_Key]= "YES";
					}
					else
					{
						dicParam[strParam_Key]= "NO";
					}
				}
				break;

			case ParamType.VERSION_MOBILE_CLIENT:
				{
					dicParam[strParam_Key]= Singleton<Version_TP>.Instance.versionString;
				}
				break;

			case ParamType.SYSTEM_LANGUAGE:
				{
					// Falls back to Unity's Application.systemLanguage name when no LocaleManager
					// instance exists.
					if(Singleton<LocaleManager>.Instance != null)
					{
						dicParam[strParam_Key]= Singleton<LocaleManager>.Instance.GetSystemLanguageCode().ToString();
					}
					else
					{
						dicParam[strParam_Key]= Application.systemLanguage.ToString();
					}
				}
				break;

			case ParamType.IS_USER_UNDER_13:
				{
					// A missing checker or an UNKNOWN age state gives "N/A". Otherwise only
					// UNDER_LIMIT gives "YES".
					if (Singleton<CoppaGDPRChecker> .Instance == null ||
						Singleton<CoppaGDPRChecker>.Instance.AgeState == CoppaAgeState.UNKNOWN) {
						dicParam [strParam_Key] = "N/A";
					} else {
						dicParam [strParam_Key] =
							(Singleton<CoppaGDPRChecker>.Instance.AgeState == CoppaAgeState.UNDER_LIMIT ? "YES" : "NO");
					}
				}
				break;
			default:
				{
					// Unhandled types are logged and add no entry, so callers see the key missing
					// rather than a default.
					Debug.LogError("[TP] Appevent not handled!! " + type.ToString());
				}
				break;
			}
		}

		/// <summary>
		/// Any Device_Text other than exactly "android" is reported as "Mobile Amazon".
		/// </summary>
		static public string GetPlatformName()
		{
			string strPlatformName = "";
			if(Singleton<Version_TP>.Instance.Device_Text == "android")
			{
				strPlatformName = "Mobile Android";
			}
			else
			{
				strPlatformName = "Mobile Amazon";
			}

			return strPlatformName;
		}	

        /// <summary>
        /// Returns ca_uid only when userInfo exists and ca_uid is non-null and is neither "none"
        /// nor "off". Otherwise it returns "N/A", which IS_FIRST_TIME_USER relies on.
        /// </summary>
        static public string GetPlayerUID()
        {
            string strCA_UID = "N/A";

            if(Singleton<NetworkManager>.Instance.userInfo != null
                && Singleton<NetworkManager>.Instance.userInfo.ca_uid != null
                && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none"
                && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
            {					
                strCA_UID = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
            }

            return strCA_UID;
        }
	}
}
