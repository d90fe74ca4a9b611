/*
 * Sends league, language, reset and logging requests to the game server and applies the JSON
 * replies to shared state: GameGlobalData flags, NetworkManager.userInfo league fields,
 * leagueMemberList and the lobby league popups. LeagueAvailableCheck sends "league_check". Its
 * reply handler updates league type, beginner end level, gap time and max league, and toggles the
 * lobby league button. It then either fetches rankings (RequestLeagueRankDataOnly, then
 * LeagueRankDataSave) or calls CheckLeagueReward. The reward reply handler fills LeagueRewardPopup
 * and LeagueResultPopup fields and picks which league popup Lobby opens. Handlers set
 * GameGlobalData.isCompleteLeagueNetwork when they finish, so other code can see the round trip is
 * over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using BestHTTP;

public partial class NetworkManager : Singleton<NetworkManager>
{
	#region New BestHTTP

	/// <summary>
	/// Sends the prepared reward request and handles the reply. On success it reads only the first
	/// element of the reply list; the trailing "8888_LEAGUE_REWARD" string is passed to
	/// ServerProxy.SendMessage with the request.
	/// </summary>
	private void CallforCheckRewardByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
				(HTTPResponse response, string cmd, int retry) =>
				{
					// The parse errors are reported first; the check below then stops processing,
					// so a malformed reply still reaches the flag reset.
					JSONObject jsonReceive = new JSONObject(response.DataAsText);
					if (jsonReceive == null)
					{
						SendJsonError(cmd, retry);
					}
					else if (jsonReceive.list == null)
					{
						SendJsonListError(cmd, retry);
					}

					if (jsonReceive == null || jsonReceive.list == null)
					{
						// Both in-progress flags are cleared even on a bad reply, so code waiting
						// on isCompleteLeagueNetwork or CheckingLeagueReward is not left blocked.
						GameGlobalData.isCompleteLeagueNetwork = true;
						GameGlobalData.CheckingLeagueReward = false;
						return;
					}

					// 리그 성적 리셋 알림 플래그를 세운다.
					GameGlobalData.league_reduce_target = false;
					// Only the exact string "Y" sets the flag; a missing key, a number or any
					// other text leaves it false from the reset above.
					if (jsonReceive.list[0].keys.Contains("notice_term_reduce") && jsonReceive.list[0]["notice_term_reduce"].str == "Y")
					{
						GameGlobalData.league_reduce_target = true;
					}

					// All five keys must be present for the reply to count as a reward result.
					// Otherwise the "message" branch runs, and if neither matches, only the
					// completion flags at the end change.
					if (jsonReceive.list[0].keys.Contains("league_rank")
						&& jsonReceive.list[0].keys.Contains("reward_value")
						&& jsonReceive.list[0].keys.Contains("league_before_type")
						&& jsonReceive.list[0].keys.Contains("league_after_type")
						&& jsonReceive.list[0].keys.Contains("league_result"))
					{
						// Stale rankings from the previous league are dropped. Own rank and league
						// type become -1 until a later rank or check reply fills them again.
						if (leagueMemberList == null)
						{
							leagueMemberList = new List<UserInfo>();
						}
						else
						{
							leagueMemberList.Clear();
						}

						userInfo.leagueRank = -1;
						userInfo.league_type = -1;

						// Each field below may arrive as a JSON number (parsed from ToString()) or
						// a string (parsed from .str); any other type leaves the popup field
						// unchanged. Values are written only while IsLobbyScene() is true, and
						// int.Parse throws if the text is not a whole number.
						if (jsonReceive.list[0]["league_rank"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.userRanking = int.Parse(jsonReceive.list[0]["league_rank"].ToString());
							}
						}
						else if (jsonReceive.list[0]["league_rank"].type == JSONObject.Type.STRING)
						{
							string ranking = jsonReceive.list[0]["league_rank"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.userRanking = int.Parse(ranking);
							}
						}

						if (jsonReceive.list[0]["reward_value"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.coinReward = int.Parse(jsonReceive.list[0]["reward_value"].ToString());
								// The result popup copies the value just stored in the reward
								// popup, so both show the same coin amount; the assignment order
								// matters.
								PopupSingleton<LeagueResultPopup>.Instance.earnedCoinCount = PopupSingleton<LeagueRewardPopup>.Instance.coinReward;
							}
						}
						else if (jsonReceive.list[0]["reward_value"].type == JSONObject.Type.STRING)
						{
							string coinReward = jsonReceive.list[0]["reward_value"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.coinReward = int.Parse(coinReward);
								PopupSingleton<LeagueResultPopup>.Instance.earnedCoinCount = PopupSingleton<LeagueRewardPopup>.Instance.coinReward;
							}
						}

						// The extra reward fields and at_honor_point are optional; when absent,
						// the popups keep whatever values they held before.
						if (jsonReceive.list[0].keys.Contains("extra_reward_type") && jsonReceive.list[0]["extra_reward_type"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType = int.Parse(jsonReceive.list[0]["extra_reward_type"].ToString());
								PopupSingleton<LeagueResultPopup>.Instance.earnedItemID = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType;
							}
						}
						else if (jsonReceive.list[0].keys.Contains("extra_reward_type") && jsonReceive.list[0]["extra_reward_type"].type == JSONObject.Type.STRING)
						{
							string extraRewardItemID = jsonReceive.list[0]["extra_reward_type"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType = int.Parse(extraRewardItemID);
								PopupSingleton<LeagueResultPopup>.Instance.earnedItemID = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType;
							}
						}

						if (jsonReceive.list[0].keys.Contains("extra_reward_value") && jsonReceive.list[0]["extra_reward_value"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum = int.Parse(jsonReceive.list[0]["extra_reward_value"].ToString());
								PopupSingleton<LeagueResultPopup>.Instance.earnedItemCount = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum;
							}
						}
						else if (jsonReceive.list[0].keys.Contains("extra_reward_value") && jsonReceive.list[0]["extra_reward_value"].type == JSONObject.Type.STRING)
						{
							string itemReward = jsonReceive.list[0]["extra_reward_value"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum = int.Parse(itemReward);
								PopupSingleton<LeagueResultPopup>.Instance.earnedItemCount = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum;
							}
						}

						if (jsonReceive.list[0].keys.Contains("at_honor_point") && jsonReceive.list[0]["at_honor_point"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.lastHonorPoint = int.Parse(jsonReceive.list[0]["at_honor_point"].ToString());
							}
						}
						else if (jsonReceive.list[0].keys.Contains("at_honor_point") && jsonReceive.list[0]["at_honor_point"].type == JSONObject.Type.STRING)
						{
							string lastHonorPoint = jsonReceive.list[0]["at_honor_point"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueRewardPopup>.Instance.lastHonorPoint = int.Parse(lastHonorPoint);
							}
						}

						if (jsonReceive.list[0]["league_result"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.upOrDown = int.Parse(jsonReceive.list[0]["league_result"].ToString());
							}
						}
						else if (jsonReceive.list[0]["league_result"].type == JSONObject.Type.STRING)
						{
							string upOrDown = jsonReceive.list[0]["league_result"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.upOrDown = int.Parse(upOrDown);
							}
						}

						if (jsonReceive.list[0]["league_before_type"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.curreuntTier = int.Parse(jsonReceive.list[0]["league_before_type"].ToString());
							}
						}
						else if (jsonReceive.list[0]["league_before_type"].type == JSONObject.Type.STRING)
						{
							string curreuntTier = jsonReceive.list[0]["league_before_type"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.curreuntTier = int.Parse(curreuntTier);
							}
						}

						if (jsonReceive.list[0]["league_after_type"].type == JSONObject.Type.NUMBER)
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.nextTier = int.Parse(jsonReceive.list[0]["league_after_type"].ToString());
							}
						}
						else if (jsonReceive.list[0]["league_after_type"].type == JSONObject.Type.STRING)
						{
							string nextTier = jsonReceive.list[0]["league_after_type"].str;
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.nextTier = int.Parse(nextTier);
							}
						}

						// at_level and league_day_spent are always read through .str, so they must
						// arrive as JSON strings to parse.
						if (jsonReceive.list[0].keys.Contains("at_level"))
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.at_level = int.Parse(jsonReceive.list[0]["at_level"].str);
							}
						}

						if (jsonReceive.list[0].keys.Contains("league_day_spent"))
						{
							if (IsLobbyScene())
							{
								PopupSingleton<LeagueResultPopup>.Instance.league_day_spent = int.Parse(jsonReceive.list[0]["league_day_spent"].str);
							}
						}

						// The loading indicator is hidden before deciding which popup, if any, to
						// open.
						ShowLoadingAnimation(false);

						if (IsLobbyScene())
						{
							// When the player did not just move to the next level, popup 31 opens
							// at once in the lobby outside the treasure map. Otherwise it opens
							// only if popup state 40 or 41 is current or queued, which also clears
							// moveNextLevelFlag.
							if (StageManager.Instance.moveNextLevelFlag == false)
							{
								if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
								&& GameGlobalData.isTreasureMap == false)
								{
									Lobby.Instance.CheckTbox();
									Lobby.Instance.CheckLeaguePopup(31, false);
								}
							}
							else
							{
								if (POPUP_DEFINE.POPUP_STATE == 40 || POPUP_DEFINE.POPUP_STATE == 41
								|| POPUP_DEFINE.IsContain(40) || POPUP_DEFINE.IsContain(41))
								{
									if (GameGlobalData.isTreasureMap == false)
									{
										Lobby.Instance.CheckTbox();
										Lobby.Instance.CheckLeaguePopup(31, false);
										StageManager.Instance.moveNextLevelFlag = false;
									}
								}
								else
								{
									// Instead of opening a popup, StageManager.leaguePopupNum
									// records 0; the generic-message branch below records 1.
									StageManager.Instance.leaguePopupNum = 0;
								}
							}
						}
					}
					else if (jsonReceive.list[0].keys.Contains("message"))
					{
						// "no league" hides the league icon and clears isLeagueNetworking. The
						// isCheckQuestPopup guard here and elsewhere makes CheckQuestPopup run at
						// most once across all these handlers.
						if (jsonReceive.list[0]["message"].str == "no league")
						{
							Lobby.Instance.CheckTbox();
							if (GameGlobalData.isCheckQuestPopup == false)
							{
								GameGlobalData.isCheckQuestPopup = true;
								Lobby.Instance.CheckQuestPopup();
							}
							GameGlobalData.isLeagueNetworking = false;

							showLeagueIcon = false;
							ShowLoadingAnimation(false);
						}
						else if (jsonReceive.list[0]["message"].str == "already received reward")
						{
							// "already received reward" opens popup 33, but only in the lobby
							// scene and outside the treasure map.
							if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
								&& GameGlobalData.isTreasureMap == false)
							{
								Lobby.Instance.CheckTbox();
								if (GameGlobalData.isCheckQuestPopup == false)
								{
									GameGlobalData.isCheckQuestPopup = true;
									Lobby.Instance.CheckQuestPopup();
								}
								Lobby.Instance.CheckLeaguePopup(33, false);
							}
						}
						else
						{
							// Any other message opens popup 28 under the same lobby conditions, or
							// defers by setting leaguePopupNum to 1 when a level move is pending.
							if (StageManager.Instance.moveNextLevelFlag == false)
							{
								if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
										&& GameGlobalData.isTreasureMap == false)
								{
									Lobby.Instance.CheckTbox();
									if (GameGlobalData.isCheckQuestPopup == false)
									{
										GameGlobalData.isCheckQuestPopup = true;
										Lobby.Instance.CheckQuestPopup();
									}
									Lobby.Instance.CheckLeaguePopup(28, false);
								}
							}
							else
							{
								StageManager.Instance.leaguePopupNum = 1;
							}
						}
					}
					// Reached for every parsed reply that passed the early return, whichever
					// branch ran.
					GameGlobalData.isCompleteLeagueNetwork = true;
					GameGlobalData.CheckingLeagueReward = false;
				}, (int errorCode) =>
				{
					ShowLoadingAnimation(false);

					if (GameGlobalData.isCheckQuestPopup == false)
					{
						if (IsLobbyScene())
						{
							Lobby.Instance.CheckTbox();
							if (GameGlobalData.isCheckQuestPopup == false)
							{
								GameGlobalData.isCheckQuestPopup = true;
								Lobby.Instance.CheckQuestPopup();
							}
						}
					}
					GameGlobalData.isCompleteLeagueNetwork = true;
					GameGlobalData.CheckingLeagueReward = false;
				}, "8888_LEAGUE_REWARD");
	}

	/// <summary>
	/// Sends "league_check". Nothing is sent when userInfo.ca_uid is null, "off" or "none".
	/// </summary>
	public void LeagueAvailableCheck()
	{
		if (NetworkManager.Instance.userInfo.ca_uid == null)
			return;

		if (NetworkManager.Instance.userInfo.ca_uid == "off" || NetworkManager.Instance.userInfo.ca_uid == "none")
			return;

		JSONObject jsonSend = new JSONObject(JSONObject.Type.OBJECT);
		jsonSend.AddField("cmd", "league_check");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject(JSONObject.Type.OBJECT);
		// Device, version and CAUID fields are added into jsonParams through the ref argument
		// before it is attached as "params".
		AddDeviceAndVersionAndCAUID(ref jsonParams);
		jsonSend.AddField("params", jsonParams);
		string message = jsonSend.Print();
		CallforLeagueAvailableCheckByBestHTTP(message);
	}

	/// <summary>
	/// Handles the "league_check" reply. All work requires a non-null, non-empty reply list; an
	/// empty list changes no state in the success path.
	/// </summary>
	private void CallforLeagueAvailableCheckByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
				(HTTPResponse response, string cmd, int retry) =>
				{
					JSONObject jsonReceive = new JSONObject(response.DataAsText);
					if (jsonReceive == null)
					{
						SendJsonError(cmd, retry);
					}
					else if (jsonReceive.list == null)
					{
						SendJsonListError(cmd, retry);
					}

					if (jsonReceive != null && jsonReceive.list != null && jsonReceive.list.Count != 0)
					{
						if (jsonReceive.list[0].keys.Contains("league_end_time"))
						{
							// leagueEndTime is parsed from ToString() whatever the JSON type.
							leagueEndTime = int.Parse(jsonReceive.list[0]["league_end_time"].ToString());
						}

						// join_league_type takes precedence; join_league is read only when
						// join_league_type is absent. A non-number value is parsed from .str.
						if (jsonReceive.list[0].keys.Contains("join_league_type"))
						{
							if (jsonReceive.list[0]["join_league_type"].type == JSONObject.Type.NUMBER)
							{
								NetworkManager.Instance.userInfo.league_type = int.Parse(jsonReceive.list[0]["join_league_type"].ToString());
							}
							else
							{
								string userLeagueType = jsonReceive.list[0]["join_league_type"].str;
								NetworkManager.Instance.userInfo.league_type = int.Parse(userLeagueType);
							}

							// The own avatar is refreshed only for a league type above 0. Outside
							// the lobby, a warning is logged and
							// FacebookManager.SendAppLeagueTimeFailed is called instead of
							// touching StageManager.
							if (IsLobbyScene())
							{
								if (StageManager.Instance.myPicture != null)
								{
									if (NetworkManager.Instance.userInfo.league_type > 0)
									{
										StageManager.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
									}
								}
							}
							else
							{
								Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access StageManager");
								FacebookManager.Instance.SendAppLeagueTimeFailed();
							}
						}
						else if (jsonReceive.list[0].keys.Contains("join_league"))
						{
							if (jsonReceive.list[0]["join_league"].type == JSONObject.Type.NUMBER)
							{
								NetworkManager.Instance.userInfo.league_type = int.Parse(jsonReceive.list[0]["join_league"].ToString());
							}
							else
							{
								string userLeague = jsonReceive.list[0]["join_league"].str;
								NetworkManager.Instance.userInfo.league_type = int.Parse(userLeague);
							}

							if (IsLobbyScene())
							{
								if (StageManager.Instance.myPicture != null)
								{
									if (NetworkManager.Instance.userInfo.league_type > 0)
									{
										StageManager.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
									}
								}
							}
							else
							{
								Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access StageManager");
								FacebookManager.Instance.SendAppLeagueTimeFailed();
							}
						}

						// The beginner end level is handled only when the reply carried a league
						// type and league_end_level. Type 0 stores max(server value, max(16,
						// leagueStartLevel) + 5). For example, 18 with start level 10 gives
						// max(18, 21) = 21, and start level 30 gives at least 35. Any other type
						// resets a nonzero stored level to 0.
						if (jsonReceive.list[0].keys.Contains("join_league_type") || jsonReceive.list[0].keys.Contains("join_league"))
						{
							if (jsonReceive.list[0].keys.Contains("league_end_level"))
							{
								if (NetworkManager.Instance.userInfo.league_type == 0)
								{
									int endLevel = 0;
									// If league_end_level is neither number nor string, endLevel
									// stays 0 and the floor computed below wins.
									if (jsonReceive.list[0]["league_end_level"].type == JSONObject.Type.NUMBER)
									{
										endLevel = int.Parse(jsonReceive.list[0]["league_end_level"].ToString());
									}
									else if (jsonReceive.list[0]["league_end_level"].type == JSONObject.Type.STRING)
									{
										string end_level = jsonReceive.list[0]["league_end_level"].str;
										endLevel = int.Parse(end_level);
									}

									endLevel = Mathf.Max(endLevel, Mathf.Max(16, GameGlobalData.leagueStartLevel) + 5);
									Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(endLevel);
								}
								else if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0)
								{
									Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(0);
								}
							}
						}

						// gap_time of any other JSON type leaves gapTime unchanged.
						if (jsonReceive.list[0].keys.Contains("gap_time"))
						{
							if (jsonReceive.list[0]["gap_time"].type == JSONObject.Type.NUMBER)
							{
								gapTime = int.Parse(jsonReceive.list[0]["gap_time"].ToString());
							}
							else if (jsonReceive.list[0]["gap_time"].type == JSONObject.Type.STRING)
							{
								string gap_time = jsonReceive.list[0]["gap_time"].str;
								gapTime = int.Parse(gap_time);
							}
						}

						// Unlike gap_time, a max_league_type of another type resets
						// myMaxLeagueType to 0.
						if (jsonReceive.list[0].keys.Contains("max_league_type"))
						{
							if (jsonReceive.list[0]["max_league_type"].type == JSONObject.Type.NUMBER)
							{
								myMaxLeagueType = int.Parse(jsonReceive.list[0]["max_league_type"].ToString());
							}
							else if (jsonReceive.list[0]["max_league_type"].type == JSONObject.Type.STRING)
							{
								string max_league_type = jsonReceive.list[0]["max_league_type"].str;
								myMaxLeagueType = int.Parse(max_league_type);
							}
							else
							{
								myMaxLeagueType = 0;
							}
						}

						if (IsLobbyScene())
						{
							// Runs after myMaxLeagueType has been updated above, so the popup sees
							// the new value.
							PopupSingleton<LeagueRankingPopup>.Instance.CheckMyMaxLeague();
						}
						else
						{
							Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access LeagueRankingPopup");
							FacebookManager.Instance.SendAppLeagueTimeFailed();
						}


						// A reply with "message" is logged as joined. Only league_available "Y"
						// with join_available "N" shows the league button and icon; "no league"
						// hides them; any other message changes only the completion flag.
						if (jsonReceive.list[0].keys.Contains("message"))
						{
							Debug.LogWarning("CallForLeagueAvailableCheck == Joined");
							if (jsonReceive.list[0].keys.Contains("league_available") && jsonReceive.list[0].keys.Contains("join_available") && jsonReceive.list[0]["league_available"].str == "Y" && jsonReceive.list[0]["join_available"].str == "N")
							{
								if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
									&& GameGlobalData.isCheckQuestPopup == false)
								{
									if (IsLobbyScene())
									{
										Lobby.Instance.CheckTbox();
										if (GameGlobalData.isCheckQuestPopup == false)
										{
											GameGlobalData.isCheckQuestPopup = true;
											Lobby.Instance.CheckQuestPopup();
										}
									}
									else
									{
										Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
										FacebookManager.Instance.SendAppLeagueTimeFailed();
									}
								}

								// noLeague and showLeagueIcon are updated even outside the lobby;
								// only the Lobby UI calls depend on the scene check.
								noLeague = false;
								if (IsLobbyScene())
								{
									Lobby.Instance.LeagueTimeAndTextShow();
									Lobby.Instance.leagueButton.gameObject.SetActive(true);
								}
								else
								{
									Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
									FacebookManager.Instance.SendAppLeagueTimeFailed();
								}

								showLeagueIcon = true;

								// Rankings are fetched here only when NowPlayLevel is 0.
								if (GameGlobalData.NowPlayLevel == 0)
								{
									RequestLeagueRankDataOnly();
								}
							}
							else
							{
								if (jsonReceive.list[0]["message"].str == "no league")
								{
									if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
										&& GameGlobalData.isCheckQuestPopup == false)
									{
										if (IsLobbyScene())
										{
											Lobby.Instance.CheckTbox();
											if (GameGlobalData.isCheckQuestPopup == false)
											{
												GameGlobalData.isCheckQuestPopup = true;
												Lobby.Instance.CheckQuestPopup();
											}
										}
										else
										{
											Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
											FacebookManager.Instance.SendAppLeagueTimeFailed();
										}
									}

									noLeague = true;
									if (IsLobbyScene())
									{
										Lobby.Instance.leagueButton.gameObject.SetActive(false);
									}
									else
									{
										Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
										FacebookManager.Instance.SendAppLeagueTimeFailed();
									}
									showLeagueIcon = false;
								}
							}
							// Set only in the branch that had a "message"; the branch without one
							// leaves this flag to the reward check it starts.
							GameGlobalData.isCompleteLeagueNetwork = true;
						}
						else
						{
							Debug.LogWarning("CallForLeagueAvailableCheck == Not Joined");
							noLeague = false;
							if (IsLobbyScene())
							{
								Lobby.Instance.leagueButton.gameObject.SetActive(true);
							}
							else
							{
								Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
								FacebookManager.Instance.SendAppLeagueTimeFailed();
							}
							showLeagueIcon = true;

							// Starts the reward check after showing the league button and icon.
							CheckLeagueReward();
						}
					}
				}, (int errorCode) =>
				{
					// Failure path: quest popup once in the lobby, or a reported failure outside
					// it, then mark the league request complete and hide loading.
					if (GameGlobalData.isCheckQuestPopup == false)
					{
						if (IsLobbyScene())
						{
							Lobby.Instance.CheckTbox();
							if (GameGlobalData.isCheckQuestPopup == false)
							{
								GameGlobalData.isCheckQuestPopup = true;
								Lobby.Instance.CheckQuestPopup();
							}
						}
						else
						{
							Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
							FacebookManager.Instance.SendAppLeagueTimeFailed();
						}
					}
					GameGlobalData.isCompleteLeagueNetwork = true;
					ShowLoadingAnimation(false);
				});
	}

	/// <summary>
	/// Polls every 0.1 s until POPUP_STATE equals 27, then clears isLeagueNetworking. The loop has
	/// no limit, so it runs until that state appears or the coroutine is stopped.
	/// </summary>
	IEnumerator KeepWaitFBPopupClosed()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);
			if(POPUP_DEFINE.POPUP_STATE == 27)
			{
				GameGlobalData.isLeagueNetworking = false;
				break;
			}
		}
	}

	/// <summary>
	/// Same CAUID guard as LeagueAvailableCheck, but sends "league_rank".
	/// </summary>
	public void RequestLeagueRankDataOnly()
	{
		if (NetworkManager.Instance.userInfo.ca_uid == null)
			return;

		if (NetworkManager.Instance.userInfo.ca_uid == "off" || NetworkManager.Instance.userInfo.ca_uid == "none")
			return;

		JSONObject jsonSend = new JSONObject(JSONObject.Type.OBJECT);
		jsonSend.AddField("cmd", "league_rank");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject(JSONObject.Type.OBJECT);
		AddDeviceAndVersionAndCAUID(ref jsonParams);
		jsonSend.AddField("params", jsonParams);
		string message = jsonSend.Print();
		CallforRequestLeagueRankDataOnlyByBestHTTP(message);
	}

	private void CallforRequestLeagueRankDataOnlyByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		// A successful reply goes to LeagueRankDataSave; a failure only hides the loading
		// indicator.
		proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
				(HTTPResponse response, string cmd, int retry) =>
				{
					LeagueRankDataSave(response.DataAsText, cmd, retry);
				}, (int errorCode) =>
				{
					ShowLoadingAnimation(false);
				});
	}

	/// <summary>
	/// Parses a ranking reply into leagueMemberList and the player's own rank and league type. It
	/// returns early, after reporting, when the parse or the list fails.
	/// </summary>
	public void LeagueRankDataSave(string result, string cmd, int retry)
	{
		JSONObject jsonLeagueSend = new JSONObject(result);
		if (jsonLeagueSend == null)
		{
			SendJsonError(cmd, retry);
			return;
		}
		else if (jsonLeagueSend.list == null)
		{
			SendJsonListError(cmd, retry);
			return;
		}

		// The member list is rebuilt only when the reply has "result" and no "message"; a reply
		// with a message keeps the previous list.
		if (!jsonLeagueSend.list[0].keys.Contains("message") && jsonLeagueSend.list[0].keys.Contains("result"))
		{
			if (leagueMemberList == null)
			{
				leagueMemberList = new List<UserInfo>();
			}
			else
			{
				leagueMemberList.Clear();
			}

			for (int i = 0; i < jsonLeagueSend.list[0]["result"].Count; i++)
			{
				UserInfo user = new UserInfo();
				user.ca_uid = jsonLeagueSend.list[0]["result"][i]["ca_uid"].str;
				// fb_uid is copied only when it is a string; otherwise the new UserInfo keeps its
				// default.
				if (jsonLeagueSend.list[0]["result"][i]["fb_uid"].type == JSONObject.Type.STRING)
				{
					user.fb_uid = jsonLeagueSend.list[0]["result"][i]["fb_uid"].str;
				}
				if (jsonLeagueSend.list[0]["result"][i]["honor_point"].type == JSONObject.Type.NUMBER)
				{
					user.honor_point = int.Parse(jsonLeagueSend.list[0]["result"][i]["honor_point"].ToString());
				}
				else
				{
					string honor_point = jsonLeagueSend.list[0]["result"][i]["honor_point"].str;
					user.honor_point = int.Parse(honor_point);
				}

				user.fname = jsonLeagueSend.list[0]["result"][i]["fb_name"].str;
				// rank is parsed from ToString(), so it must render as a whole number.
				user.leagueRank = int.Parse(jsonLeagueSend.list[0]["result"][i]["rank"].ToString());
				// The entry whose ca_uid matches the player's own copies its rank into
				// userInfo.leagueRank.
				if (user.ca_uid == NetworkManager.Instance.userInfo.ca_uid)
				{
					NetworkManager.Instance.userInfo.leagueRank = user.leagueRank;
				}
				leagueMemberList.Add(user);
			}
		}

		// Same league-type update and avatar refresh as in the league_check handler.
		if (jsonLeagueSend.list[0].keys.Contains("league_type"))
		{
			if (jsonLeagueSend.list[0]["league_type"].type == JSONObject.Type.NUMBER)
			{
				NetworkManager.Instance.userInfo.league_type = int.Parse(jsonLeagueSend.list[0]["league_type"].ToString());
			}
			else
			{
				string leagueType = jsonLeagueSend.list[0]["league_type"].str;
				NetworkManager.Instance.userInfo.league_type = int.Parse(leagueType);
			}

			if (IsLobbyScene())
			{
				if (StageManager.Instance.myPicture != null)
				{
					if (NetworkManager.Instance.userInfo.league_type > 0)
					{
						StageManager.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
					}
				}
			}
			else
			{
				Debug.LogWarning("[LEAGUE] : LeagueRankDataSave access StageManager");
				FacebookManager.Instance.SendAppLeagueTimeFailed();
			}
		}

		// Any nonzero league_type records the current UTC time. This includes the -1 that the
		// reward handler sets when no later reply replaces it.
		if (NetworkManager.Instance.userInfo.league_type != 0)
		{
			getLeagueDataLastTime = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
		}
	}

	/// <summary>
	/// Sends "check_language" with only the device text. It scans every reply element and key,
	/// passes the value of the first "lang" key to OnSuccessed, and calls OnFailed when none is
	/// found or the request fails.
	/// </summary>
	public void GetServerLangVerserion(Action<string> OnSuccessed, Action OnFailed)
	{
		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("cmd", "check_language");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject();
		jsonParams.AddField("device", Singleton<Version_TP>.Instance.Device_Text);
		jsonSend.AddField("params", jsonParams);

		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, jsonSend.ToString(), NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
				(HTTPResponse response, string cmd, int retry) =>
				{
					JSONObject jsonReceive = new JSONObject(response.DataAsText);
					if (jsonReceive == null)
					{
						SendJsonError(cmd, retry);
					}
					else if (jsonReceive.list == null)
					{
						SendJsonListError(cmd, retry);
					}

					if (jsonReceive != null && jsonReceive.list != null)
					{
						for (int i = 0; i < jsonReceive.list.Count; i++)
						{
							for (int j = 0; j < jsonReceive.list[i].keys.Count; j++)
							{
								if (jsonReceive.list[i].keys[j] == "lang")
								{
									// list[j] pairs with keys[j] by index; the return prevents
									// OnFailed from also running after a match.
									OnSuccessed(jsonReceive.list[i].list[j].ToString());
									return;
								}
							}
						}
					}
					OnFailed();
				}, (int errorCode) =>
				{
					ShowLoadingAnimation(false);
					OnFailed();
				});
	}

	/// <summary>
	/// Sends "user_reset" with the loading indicator on. Device, version and CAUID are added only
	/// when the stored CAUID is not "none" or "off"; otherwise params go out empty.
	/// </summary>
	public void SendMakePureUser(Action action)
	{
		ShowLoadingAnimation(true);

		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("cmd", "user_reset");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParams);
		}
		jsonSend.AddField("params", jsonParams);
		CallforAppEventByBestHTTP_Reset(jsonSend.ToString(), action);
	}

	private void CallforAppEventByBestHTTP_Reset(string message, Action callback)
	{
		ServerProxy proxy = new ServerProxy();
		// Retry count is 0. Success calls the callback without reading the response and leaves
		// hiding the loading indicator to the callback's code. Failure hides loading but never
		// calls the callback.
		proxy.SendMessage(serverURL, message, 0, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
				(HTTPResponse response, string cmd, int retry) => {
					if (callback != null)
					{
						callback();
					}
				}, (int errorCode) => {
					Debug.Log("error");
					ShowLoadingAnimation(false);
				});
	}

	#endregion

	#region 소문

	/// <summary>
	/// 게임에서 레벨 통과 시에 서버에 API CALL해서 소문
	/// </summary>
	public void SendGameSuccess(int level)
	{
		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("cmd", "social_og");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject();
		// The current access token from FacebookManager goes with the level.
		jsonParams.AddField("access_token", FacebookManager.Instance.fbAccessToken);
		jsonParams.AddField("level", level);
		jsonParams.AddField("num", 1);  // 레벨수 하나가 들어간다.
		jsonSend.AddField("params", jsonParams);
		CallforAppEventByBestHTTP(jsonSend.ToString());
	}

	public void SendOurServerCount(string parmaName, string vtSum)
	{
		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("cmd", "appevent");
		jsonSend.AddField("id", 0);
		JSONObject jsonParams = new JSONObject();
		jsonParams.AddField("STEP", parmaName);
		jsonParams.AddField("valueToSum", vtSum);
		AddDeviceAndVersionAndCAUID(ref jsonParams);
		jsonSend.AddField("params", jsonParams);
		CallforAppEventByBestHTTP(jsonSend.ToString());
	}

	/// <summary>
	/// Forwards to FacebookManager.SendAppEventSerVerCall rather than the game server; vtSum must
	/// parse as a float or float.Parse throws.
	/// </summary>
	public void SendNetworkLog(string parmaName, string vtSum)
	{
		Singleton<FacebookManager>.Instance.SendAppEventSerVerCall(parmaName, float.Parse(vtSum));
	}

	/// <summary>
	/// Posts form fields straight through a BestHTTP request, not ServerProxy. No callback is
	/// attached, so the response is ignored.
	/// </summary>
	public void SendCrossPromotionImpression(string parmaName)
	{
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri("https://banner.xpromo.example/mobile_xpromo/log.php"), BestHTTP.HTTPMethods.Post);
		request.AddField("origin", "TP");
		request.AddField("target", CrossPromotionManager.Instance.TargetProjectCode);
		request.AddField("id", CrossPromotionManager.Instance.TargetProjectID);

		// The platform field is "aws" when Version_TP.Instance.isAmazon is true and "android"
		// otherwise.
		if (Version_TP.Instance.isAmazon == true)
		{
			request.AddField("platform", "aws");
		}
		else
		{
			request.AddField("platform", "android");
		}

		request.AddField("action", parmaName);
		request.AddField("device_key", NetworkManager.Instance.userInfo.ca_uid);
		request.Send();
	}

	private void CallforAppEventByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		// Zero retries and null success and error callbacks, so the reply is never read.
		proxy.SendMessage(serverURL, message, 0, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout, null, null); // 로그는 실패해도 상관없다.
	}

	#endregion
}
