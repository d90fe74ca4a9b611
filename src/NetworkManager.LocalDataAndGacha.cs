/*
 * Builds batched JSON command arrays for the game server, posts them through ServerProxy, and
 * writes the replies back into shared NetworkManager state: userInfo and its item list, gacha
 * timers and counters, and costume data. Each reply array is read by position, and the position
 * matches the "id" given to each command when it was added. Most server calls first check that the
 * CAUID is neither "none" nor "off"; without one they skip the request and set completion flags or
 * report failure instead. The country code is fetched from an IP lookup service through a UniRx
 * observable, and a background loop retries the lookup after a delay. Local bookkeeping updates
 * level-clear flags, rank data, star counters and the player's own friends-list entry, and saves
 * user info and items to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using BestHTTP;
using DG.Tweening;
using Facebook.Unity;
using Firebase;
using Firebase.Messaging;
using ICSharpCode.SharpZipLib.Zip;
using JsonFx.Json;
using UniRx;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Sends set_claim_costume (id 0) and user_item (id 1) in one request, so a claim also
    /// refreshes the item list in the same round trip. OnSuccess receives the reward. OnFail
    /// receives the remaining charge time on a server refusal, or 9999 on a transport error.
    /// </summary>
    public void ClaimCostumeItem(int iid, Action<CostumeReward> OnSuccess, Action<int> OnFail)
    {
        JSONObject jsonCommand = new JSONObject();

        jsonCommand.AddField("cmd", "set_claim_costume");
        jsonCommand.AddField("id", 0);

        JSONObject paramsJson = new JSONObject();
        paramsJson.AddField("iid", iid);

        // Without a usable CAUID nothing is sent. OnFailed(-1) is reported, and neither OnSuccess
        // nor OnFail is called.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson);
        } else {
            OnFailed(-1);
            return;
        }

        jsonCommand.AddField("params", paramsJson);

        JSONObject jsonCommand2 = new JSONObject();
        jsonCommand2.AddField("cmd", "user_item");
        jsonCommand2.AddField("id", 1);
        
        JSONObject paramsJson2 = new JSONObject();
        paramsJson2.AddField("iid", iid);
        // This second command needs no CAUID check of its own, because the method has already
        // returned above when the CAUID was missing.
        AddDeviceAndVersionAndCAUID(ref paramsJson2);
        
        jsonCommand2.AddField("params", paramsJson2);
        
        // Adding unnamed children turns this object into a JSON array, and the server answers with
        // an array in the same order.
        JSONObject jsonSendString = new JSONObject();

        jsonSendString.Add(jsonCommand);
        jsonSendString.Add(jsonCommand2);

        //==========================================
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, jsonSendString.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (HTTPResponse response, string cmd, int retry) => {
            var json = new JSONObject(response.DataAsText);

            // When the reply cannot be parsed, or is not a list, the error is reported with the
            // command and retry count, and the caller's callbacks are not invoked.
            if (json == null) {
                SendJsonError(cmd, retry);
                return;
            }
            if (json.list == null) {
                SendJsonListError(cmd, retry);
                return;
            }
            

            var responseString = json.list[0].ToString();
            // The first reply element is mapped onto ClaimCostumeResult. history_claim and the
            // claim timer are applied whether or not the claim succeeded.
            ClaimCostumeResult result = JsonUtility.FromJson<ClaimCostumeResult>(responseString);
            
            history_claim_str = result.history_claim;
           

            costuemSpecList.ClaimTimerUpdate(result.chargeRemainTime);
            if (result.success) {
                // The item list is replaced wholesale: it is cleared and refilled from the second
                // reply element, so any item missing from the reply disappears locally.
                var myItemListJSON = json.list[1]["result"];

                if (userInfo.myItemList == null) {
                    userInfo.myItemList = new List<MyItem_Json>();
                }

                userInfo.myItemList.Clear();
                for (int i = 0; i < myItemListJSON.list.Count; i++) {
                    userInfo.myItemList.Add(ParseMyItem(myItemListJSON.list[i]));
                }

                // Runs only after the list has been rebuilt, so CheckInGameItem always sees the
                // server's current counts.
                CheckInGameItem( userInfo.myItemList); 
                
                OnSuccess(result.reward);

            } else {
                // On a server-side refusal, -3 goes to the shared failure handler, and the caller
                // gets chargeRemainTime so it can show how long until the next claim.
                OnFailed(-3);
                OnFail(result.chargeRemainTime);
            }
        }, (int errorCode) => {
            OnFailed(errorCode);
            OnFail(9999);
        }, "9999_CLAIM_COSTUME");
    }
    ////////////////////////////////////////////////////////
    #region // Country Code

    public IObservable<NETWORK_ERROR_CODE> GetCountryCode()
    {
        // Each subscription issues its own GET to URL_IP_API and emits one status code per reply.
        // Parse exceptions are reported through OnNext as JSON_PARSING_FAILED rather than as
        // errors, so subscribers only need to inspect the emitted code.
        return Observable.Create<NETWORK_ERROR_CODE>(observer => {
            WWWForm postForm = new WWWForm();
            postForm.AddField (string.Empty, string.Empty);
            
            ObservableWWW.GetWWW(URL_IP_API).Subscribe(resultMessage => { 
                try {
                    string responseString = resultMessage.text;
                    ipAPIData result = JsonReader.Deserialize<ipAPIData> (responseString); 

                    // A reply counts as valid only when it deserializes and its status field
                    // equals "success" exactly. Only then is countryCode stored in both
                    // LocalDataManager and the analytics user property.
                    if (result == null) {
                        observer.OnNext (NETWORK_ERROR_CODE.EMPTY_RESPONSE);
                    }
                    else if (string.IsNullOrEmpty( result.status ) || result.status != "success") {
                        observer.OnNext (NETWORK_ERROR_CODE.RESULT_FAILED);
                    }
                    else {
                        string countryCode = result.countryCode;
                        Singleton<LocalDataManager>.Instance.SetCountryCode (countryCode);
                        Singleton<AppEventManager>.Instance.SetUserCountryProperty( countryCode );
                        
                        observer.OnNext (NETWORK_ERROR_CODE.SUCCESS);
                    }
                } catch (Exception) {
                    observer.OnNext (NETWORK_ERROR_CODE.JSON_PARSING_FAILED);
                }
            }, e => {
                /// Called when sequence terminates by an exception.
                observer.OnNext (NETWORK_ERROR_CODE.ERROR);
                // ERROR is emitted before OnError, so an OnNext handler sees a failure code even
                // when the sequence then terminates with an exception.
                observer.OnError (e);
            }, () => {
                /// Called when sequence terminates successfully and gracefully.
                observer.OnCompleted ();
            }); 

            return Disposable.Create(() => {
            });
        });
    }

    // 다시 countrycode 정보를 받아옴
    private void GetCountryCodeBackGround()
    {
        // Waits ad_interstitial_country_sec seconds, then queries the country code. Any result
        // other than SUCCESS schedules another delayed attempt by calling this method again, so
        // attempts repeat until one succeeds. A network exception first emits ERROR through
        // OnNext, which schedules the retry, and only then logs the error.
        Observable.Timer( TimeSpan.FromSeconds( GameGlobalData.ad_interstitial_country_sec) ).Subscribe (val => {
            GetCountryCode().Subscribe(
				resultCode => { //OnNext
                    if (resultCode != NETWORK_ERROR_CODE.SUCCESS) {
                        GetCountryCodeBackGround();
                    }
                },
                e => { //OnError
					Debug.LogError(string.Format("[TP_NET] GetCountryCode Error: {0} {1} {2}", e.Message, e.Source, e.StackTrace));
                }
			);
        });
    }
        
    #endregion // Country Code
    
    /////////////////////////////////////////////
    public void RefreshRankDataTbox(int level, int score, int starPoint) {
        // The last-stage flag is reset on every call. isClearLevelTbox is only ever set to true
        // here, never back to false. With tBoxlevelInfoList.Count = 30, level 30 marks the last
        // stage. Level 12 with game_level_tbox = 12 sets isClearLevelTbox.
        GameGlobalData.isLastStageLevelTboxClear = false;

        if( tBoxlevelInfoList.Count > level ) {
            if(userInfo.game_level_tbox <= level) {
                GameGlobalData.isClearLevelTbox = true;
            }
        } else if( level == tBoxlevelInfoList.Count ) {
            GameGlobalData.isLastStageLevelTboxClear = true;
        }
    }
    public void RefreshRankData(int level, int score, int starPoint) {
        Debug.LogFormat("[RefreshRankData] {0} {1} {2}", level, score, starPoint);
        
        const string isLastStageLog = "Last Stage level clear";

        // Rank entries are looked up by zero-based index, so level 1 maps to entry 0. The returned
        // entry is then updated in place further below.
        var rankData = GameDataManager.LevelRnakingManager.CheckAndAddRankData(level-1, score, starPoint);
        GameGlobalData.isLastStageLevelClear = false;

        // Progress rewards apply only when the level exists in levelInfoList and is not below the
        // player's recorded game_level. Replaying an earlier level skips this whole block but
        // still reaches the best-score and star checks below.
        if (level <= levelInfoList.Count && userInfo.game_level <= level) {
            if(level == levelInfoList.Count) {
                Debug.LogWarning(isLastStageLog);
                GameGlobalData.isLastStageLevelClear = true;
            }
            
            GameGlobalData.isClearLevel = true;

            // Retention events fire at level 1, level 5 and every multiple of 15. For level 45, n
            // = 45 / 15 = 3, which sends "ca_stage_complete_3", and the separate payer event is
            // also sent when pay_count is above zero.
            if( level == 1 ) {
                Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent( "ca_level_achieved_1" );
            } else if ( level == 5 ) {
                Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent( "ca_level_achieved_5" );
            } else if( level % 15 == 0 ) {
                int n = level / 15;
                Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent( "ca_stage_complete_" + n );
            }

            if( level == 45  && Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 ) {
                Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent( "ca_stage_complete_3_payer" );
            }
            
            // A starPoint of 3 counts as a gold star and 4 as a crystal star. Values 1 and 2
            // change neither counter.
            if (starPoint == 3) {
                Singleton<NetworkManager>.Instance.userInfo.gold_star_point += 1;
            }
            
            if (starPoint == 4) {
                Singleton<NetworkManager>.Instance.userInfo.crystal_star_point++;
            }
            
            // Friends-list updates need both a Facebook login and a loaded list. On level 1, the
            // player's own userInfo object is added to the list so later lookups by fb_uid can
            // find it.
            if (Singleton<FacebookManager>.Instance.isFBLogin && Singleton<NetworkManager>.Instance.friendsList != null) {
                if (level == 1) {
					Singleton<NetworkManager>.Instance.friendsList.Add( Singleton<NetworkManager>.Instance.userInfo );
                }
                
                if (Singleton<NetworkManager>.Instance.userInfo.fb_uid != null) {
                    //friendsList 안에 회원의 FB UID와 최대 레벨의 유저의 FB UID가 같으면 lastest game level update
                    if (Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid) != null) {
                        // The entry matching the player's fb_uid gets the new level, and the run's
                        // stars are added on top of its existing star_point.
                        Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).game_level = level;
                        Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).star_point += starPoint;

                        if (starPoint == 3)
                            Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).gold_star_point++;

                        if (starPoint == 4)
                            Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).crystal_star_point++;
                    }
                }
            }
        }
        // best_score is stored as a string and compared numerically, so it must hold an integer or
        // int.Parse throws. Example: stored "1200" and score 1500 gives "1500".
        if (int.Parse(rankData.best_score) < score) {
            Debug.LogFormat("[RefreshRankData] Best Score {0} -> {1}", 
                            rankData.best_score, score);
            rankData.best_score = score.ToString();
        }

        // Star counters and the crystal-trophy notification are raised here only when this run
        // beats the stars recorded for the level.
        if (rankData.star_point < starPoint) {
            Debug.LogFormat("[RefreshRankData] star_point {0} -> {1}", 
                            rankData.star_point, starPoint);
            rankData.star_point = starPoint;

            if (starPoint == 3) 
                Singleton<NetworkManager>.Instance.userInfo.gold_star_point += 1;

            if (starPoint == 4) {
                Singleton<NetworkManager>.Instance.userInfo.crystal_star_point++;
                EventMission.Notifier.EarnCrystalTrophy();
            }
            
            // The friends-list entry is touched only for 3 or 4 stars, matching the two counters
            // that can change.
            if (Singleton<FacebookManager>.Instance.isFBLogin && starPoint >= 3 && Singleton<NetworkManager>.Instance.friendsList != null) {
                //friendsList 안에 회원의 FB UID와 최대 레벨의 유저의 FB UID가 같으면 star_point update
                if (Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid) != null) {
                    if (starPoint == 3)
                        Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).gold_star_point++;

                    if (starPoint == 4)
                        Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).crystal_star_point ++;
                }
            }
        }
    }

    public void SaveGameInitData() {
    }

    /// <summary>
    /// Stores only the listed identity, level, coin and name fields as JSON under the "userInfo"
    /// PlayerPrefs key, which LoadUserInfo reads back. Any other userInfo field is not written
    /// here.
    /// </summary>
    public void SaveUserInfo() {
        JSONObject userInfoJson = new JSONObject();

        userInfoJson.AddField("ca_uid", userInfo.ca_uid);
        userInfoJson.AddField("fb_uid", userInfo.fb_uid);
        userInfoJson.AddField("game_level", userInfo.game_level);
        userInfoJson.AddField("coin", userInfo.coin);
        userInfoJson.AddField("name", userInfo.name);
        userInfoJson.AddField("fname", userInfo.fname);
        userInfoJson.AddField("fb_imgsrc", userInfo.fb_imgsrc);

        PlayerPrefs.SetString("userInfo", userInfoJson.ToString());
    }
    public void SaveOptionList() {

    }
    
    /// <summary>
    /// Writes an array of {iid, item_cnt} pairs under the "myItemList" key. userInfo.myItemList
    /// must already exist, because its Count is read without a check.
    /// </summary>
    public void SaveMyItemList() {
        JSONObject myItemListJson = new JSONObject();
        for (int i = 0; i < userInfo.myItemList.Count; i++) {
            JSONObject myItemJson = new JSONObject();
            myItemJson.AddField("iid", userInfo.myItemList[i].iid);
            myItemJson.AddField("item_cnt", userInfo.myItemList[i].item_cnt);
            myItemListJson.Add(myItemJson);
        }
        PlayerPrefs.SetString("myItemList", myItemListJson.ToString());
    }

    public void LoadUserInfo() {
        // When the key has never been saved, PlayerPrefs returns an empty string, and that text is
        // still handed to the JSON parser.
        string userInfoStr = PlayerPrefs.GetString("userInfo");
        Debug.Log("userInfoStr is " + userInfoStr);
        var userInfoJson = new JSONObject(userInfoStr);
        
        if (userInfoJson != null) {
            // Parses the stored user info with the second argument set to false. The values logged
            // below are whatever fields that parse leaves on this manager.
            ParseUserInfo(userInfoJson, false);
        }

        Debug.Log("pay_count is " + pay_count);
        Debug.Log("pay_price is " + pay_price);
        Debug.Log("is_new_player is " + is_new_player);
        Debug.Log("days_last_install is " + days_last_install);
    }

    public void LoadOptionList() {

    }
    
    public void LoadMyItemList() {

    }

    #region // Flag
    // set_tutorial, get_flag
    public void SendSetTutorialFlag(GameConstant.FlagType type, int flag, OnRequestFinishedDelegate onRequestFinished = null)
    {
        // Builds a set_tutorial command with the flag type as an int and sends it in a "commands"
        // header through RequestSend rather than as a body. The CAUID is sent as returned, without
        // the "none"/"off" check used elsewhere.
        JSONObject totalJson = new JSONObject();

        totalJson.AddField("cmd", "set_tutorial");
        totalJson.AddField("id", 0);

        JSONObject paramsJson = new JSONObject();
        paramsJson.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        paramsJson.AddField("type", (int)type);
        paramsJson.AddField("flag", flag);
        // The local dictionary is updated before the request is sent, so GetTutorialFlag reflects
        // the new value immediately, whatever the server later answers.
        SetTutorialFlag(type, flag);
        
        totalJson.AddField("params", paramsJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("commands", totalJson.ToString());
        
        RequestSend( headers, onRequestFinished);
    }
    
    /// <summary>
    /// Returns false with flag = 0 for a type that was never set, so callers can tell an unset flag
    /// apart from a flag stored as 0.
    /// </summary>
    public bool GetTutorialFlag(GameConstant.FlagType type, out int flag) {
        if(dicFlag.ContainsKey(type)) {
            flag = dicFlag[type];
            return true;
        }
        flag = 0;
        return false;
    }

    /// <summary>
    /// Inserts the flag or overwrites the existing value, so calling it again with the same type
    /// just replaces the stored value.
    /// </summary>
    public void SetTutorialFlag(GameConstant.FlagType type, int flag)
    {
        if(dicFlag.ContainsKey(type)) {
            dicFlag[type] = flag;
        } else {
            dicFlag.Add(type, flag);
        }
    }
    
    #region //Gacha Related Funciton
    /// <summary>
    /// Batches get_gacha_info (id 0) and get_spec_gacha (id 1). Without a usable CAUID it marks the
    /// gacha request complete and returns, so code that waits on isCompleteGachaNetwork can
    /// continue.
    /// </summary>
    public void GetGatchStatus() {
        JSONObject getGachaInfoJson = new JSONObject();
        getGachaInfoJson.AddField("cmd", "get_gacha_info");
        getGachaInfoJson.AddField("id", 0);
        
        JSONObject paramsJson = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson);
        } else {
            GameGlobalData.isCompleteGachaNetwork = true;
            return;
        }

        getGachaInfoJson.AddField("params", paramsJson);

        JSONObject getSpecGachaJson = new JSONObject();
        getSpecGachaJson.AddField("cmd", "get_spec_gacha");
        getSpecGachaJson.AddField("id", 1);

        JSONObject paramsJson2 = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson2);
        } else {
            GameGlobalData.isCompleteGachaNetwork = true;
        }

        getSpecGachaJson.AddField("params", paramsJson2);

        JSONObject totalJson = new JSONObject();
        totalJson.Add(getGachaInfoJson);
        totalJson.Add(getSpecGachaJson);

        CallforGetGachaByBestHTTP(totalJson.ToString());
    }


    /// <summary>
    /// Even after a null or non-list reply is reported, execution falls through to the lobby
    /// tutorial check and the completion flag, so waiting code is released in every response case.
    /// </summary>
    private void CallforGetGachaByBestHTTP(string message) {
        ServerProxy serverProxy = new ServerProxy();

        serverProxy.SendMessage(this.serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (HTTPResponse response, string cmd, int retry) => {
            var json = new JSONObject(response.DataAsText);

            if (json == null) {
                SendJsonError(cmd, retry);
            } else if (json.list == null) {
                SendJsonListError(cmd, retry);
            }
            
            if(json != null && json.list != null) {
                for (int i = 0; i < json.list.Count; i++) {
                    if (i == 0) // "id": 0 
                    {
                        // Each id-0 field is read only when its key is present and the element's
                        // own id is 0. isSuccessGachaNetwork is set only when gacha_remain_time
                        // arrives. Numeric fields are parsed from ToString(), while
                        // gacha_free_since_ago is parsed from the string value.
                        if(json.list[i].keys.Contains("gacha_remain_time") 
                           && json.list[i]["id"].i == i) {
                            GameGlobalData.isSuccessGachaNetwork = true;
                            freeGachaRemaintime = int.Parse(json.list[i]["gacha_remain_time"].ToString());
                        }

                        if(json.list[i].keys.Contains("sale_pay_gacha")
                            && json.list[i]["id"].i == i) {
                            salePayGacha = int.Parse(json.list[i]["sale_pay_gacha"].ToString());
                        }

                        if(json.list[i].keys.Contains("paid_gacha_count") 
                            && json.list[i]["id"].i == i) {
                            paidGachaCount = int.Parse(json.list[i]["paid_gacha_count"].ToString());
                        }

                        if(json.list[i].keys.Contains("is_tutorial") 
                            && json.list[i]["id"].i == i) {
                            is_tutorial = int.Parse(json.list[i]["is_tutorial"].ToString());
                        }

                        if(json.list[i].keys.Contains("gacha_free_since_ago") 
                            && json.list[i]["id"].i == i ) {
                            gacha_free_since_ago = int.Parse(json.list[i]["gacha_free_since_ago"].str);
                        }
                    }
                    else if(i == 1) // "id": 1 
                    {
                        // The id-1 element is passed on as raw JSON text to be parsed into the
                        // gacha reward item list.
                        string specGachaStr = json.list[i].ToString();
                        DataParseForUnity_GachaRewardItem(specGachaStr);
                    }
                }
            }

            if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
                // [Episode2] 로비 출력 후 가챠 튜토
                Singleton<Lobby>.Instance.CheckGachaTutorial();
            }

            GameGlobalData.isCompleteGachaNetwork = true;
        }, (int errorCode) => {
            // A transport failure still sets isCompleteGachaNetwork, but leaves
            // isSuccessGachaNetwork unchanged, so waiters can tell a failed fetch from a
            // successful one.
            ShowLoadingAnimation(false, false);
            Debug.Log("error");
            GameGlobalData.isCompleteGachaNetwork = true;
        }, "8888_ITEM_USE");
    }

    
    // This function is invoked when user pay coin
    // For get user item and gacha item
    public void SetGatchStatus(GachaType gachaType, int price, System.Action OnSuccess, System.Action OnFail) {
        // Sends set_gacha, user_info, user_item and get_costume_info with ids 0 to 3 in one
        // request. The reply must contain exactly four elements, each with a true "success" value,
        // or OnFail is called and the loading indicator is hidden. On success the gacha reward,
        // user info, item list and costume data are all refreshed before OnSuccess runs.
        ShowLoadingAnimation(true, true);
        
        JSONObject setGachaJson = new JSONObject();

        setGachaJson.AddField("cmd", "set_gacha");
        setGachaJson.AddField("id", 0);
        
        JSONObject paramsJson = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson);
        } else {
            ShowLoadingAnimation(false, false);
            return;
        }

        // The gacha type is sent as a numeric string, so a type whose value is 2 is sent as "2".
        paramsJson.AddField("flag", "" + (int)gachaType);
        setGachaJson.AddField("params", paramsJson);
        
        JSONObject userInfoJson = new JSONObject();

        userInfoJson.AddField("cmd", "user_info");
        userInfoJson.AddField("id", 1);

        JSONObject paramsJson2 = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson2);
        }

        userInfoJson.AddField("params", paramsJson2);
        
        JSONObject myItemListJson = new JSONObject();

        myItemListJson.AddField("cmd", "user_item");
        myItemListJson.AddField("id", 2);

        JSONObject paramsJson3 = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson3);
        }

        myItemListJson.AddField("params", paramsJson3);
        
        JSONObject costumeJson = new JSONObject();

        costumeJson.AddField("cmd", "get_costume_info");
        costumeJson.AddField("id", 3);

        JSONObject paramsJson4 = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson4);
        } else {
            SetLocalData();
            OnFail();
            return;
        }

        costumeJson.AddField("params", paramsJson4);

        JSONObject jsonSendString = new JSONObject();
        jsonSendString.Add(setGachaJson);
        jsonSendString.Add(userInfoJson);
        jsonSendString.Add(myItemListJson);
        jsonSendString.Add(costumeJson);

        Debug.Log(jsonSendString.ToString());
        
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, jsonSendString.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (HTTPResponse response, string cmd, int retry) => {
            var totalJson = new JSONObject(response.DataAsText);
            // Checking the element count up front lets the code below index list[0] to list[3]
            // directly.
            if (totalJson == null || totalJson.list == null || totalJson.list.Count != 4) {
                OnFail();
                ShowLoadingAnimation(false, false);
                return;
            }

            if (!totalJson.list[0].keys.Contains("success") 
                || !totalJson.list[1].keys.Contains("success") 
                || !totalJson.list[2].keys.Contains("success") 
                || !totalJson.list[3].keys.Contains("success")) {
                OnFail();
                ShowLoadingAnimation(false, false);
                return;
            }
            
            var isGatchaSuccess = totalJson.list[0]["success"].b;
            var isUserInfoSuccess = totalJson.list[1]["success"].b;
            var isMyItemListSuccess = totalJson.list[2]["success"].b;
            var isCostumeSuccess = totalJson.list[3]["success"].b;

            if (!isGatchaSuccess || !isUserInfoSuccess || !isMyItemListSuccess || !isCostumeSuccess) {
                OnFail();
                ShowLoadingAnimation(false, false);
                return;
            }
            
            var gatchaJson = totalJson.list[0];
            if (gatchaJson == null) {
                SendJsonError(cmd, retry);
            } else if (gatchaJson.list == null) {
                SendJsonListError(cmd, retry);
            } else {
                var gatchaString = gatchaJson.ToString();
                // Parsing fills myAllRewardList. The timer, sale value and paid count are copied
                // from it only when the matching key appears in the raw reply, so any field that
                // is absent keeps its previous value.
                DatatParseForUnity_MyGachaReward(gatchaString);

                if(totalJson.list[0].keys.Contains("gacha_remain_time")) {
                    freeGachaRemaintime = myAllRewardList.gacha_remain_time;
                }

                if( totalJson.list[0].keys.Contains("sale_pay_gacha") ) {
                    Debug.Log(myAllRewardList.sale_pay_gacha);
                    salePayGacha = myAllRewardList.sale_pay_gacha;
                }

                if(totalJson.list[0].keys.Contains("paid_gacha_count")) {
                    Debug.Log("paid_gacha_count "+myAllRewardList.paid_gacha_count);
                    paidGachaCount = myAllRewardList.paid_gacha_count;
                }

                myGachaRewardList = myAllRewardList.reward;
            }
            
            if (isUserInfoSuccess) {
                SetUserInfo(totalJson.list[1]["result"]);
            }

            // As in the costume claim, the item list is cleared and rebuilt from the user_item
            // reply rather than merged.
            var myItemResultJson = totalJson.list[2]["result"];

            if (userInfo.myItemList == null) {
                userInfo.myItemList = new List<MyItem_Json>();
            }

            userInfo.myItemList.Clear();
            for (var i = 0; i < myItemResultJson.list.Count; i++) {
                userInfo.myItemList.Add(ParseMyItem(myItemResultJson.list[i]));
            }
            
            CheckInGameItem(userInfo.myItemList);

            JSONObject itemResponseJson = totalJson.list[3];

            if (itemResponseJson == null) {
                SendJsonError(cmd, retry);
            } else if (itemResponseJson.list == null) {
                SendJsonListError(cmd, retry);
            } else {
                var jsonString = itemResponseJson.ToString();
                // The raw costume JSON is saved through LocalDataManager before it is parsed into
                // the costume spec data.
                Singleton<LocalDataManager>.Instance.SaveCostumeInfo(jsonString);
                Debug.LogFormat("[Costume] Parsing at SetGacha : {0}", jsonString);
                DataParseForUnity_CostuemSpec(jsonString);
            }

            // A price of 0, as for a free draw, sends no coin-consumption event.
            if (price != 0) {
                Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(price, "Premium Gacha", "Premium Gacha", COIN_CONSUME_SUBCATEGORY.PREMIUM_GACHA);
            }
                
            ShowLoadingAnimation(false, false);
            OnSuccess();
        }, (int errorCode) => {
            // On a transport error the loading indicator is hidden before reporting failure.
            ShowLoadingAnimation(false, false);
            OnFail();
        }, "8888_COIN_BUY");
    }

    

    /// <summary>
    /// Walks keys and values in parallel and reads mid, reward_id and reward_num from their string
    /// values with int.Parse. Other keys are ignored, and a missing key leaves that field at its
    /// default.
    /// </summary>
    private GachRewardList ParseGachaReward(JSONObject itemListJson) {
        GachRewardList gachItem = new GachRewardList();

        for (int i = 0; i < itemListJson.list.Count; i++) {
            string key = itemListJson.keys[i];
            JSONObject j = itemListJson.list[i];

            if (key.Equals("mid")) {
                gachItem.mid = int.Parse(j.str);
            } else if (key.Equals("reward_id")) {
                gachItem.reward_id = int.Parse(j.str);
            } else if (key.Equals("reward_num")) {
                gachItem.reward_num = int.Parse(j.str);
            }
        }

        return gachItem;
    }
    #endregion

    /// <summary>
    /// Recognised iids are 2, 3, 4, 5 and 15. Each bumps its per-item usage counter, logs analytics
    /// and adds a use-history entry. Any other iid leaves iItem at 0 and changes no counter, but is
    /// still reported and deducted below.
    /// </summary>
    public void ItemUse(int iid) {
        // 아이템 사용 후 불필요한 Network 사용을 줄이기 위해 client단에서 사용한 개수를 줄여주고 local 단에서 db 에 저장하도록 한다.
        int iItem = 0;
        if(iid == 2) {
            iItem = (int)IngameItemActiveManager.ITEM_TYPE.ITEM_PUNCH_GUN;
            Singleton<GameManager>.Instance.item1Cnt++;
            Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Punch Gun", 2);
            
            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Punch Gun");

            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.PUNCH_GUN);
        }

        if(iid == 3) {
            iItem = (int)IngameItemActiveManager.ITEM_TYPE.ITEM_SAND_SHOVEL;
            Singleton<GameManager>.Instance.item2Cnt++;
            Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Sand Shovel", 3);

            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Sand Shovel");

            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.SHOVEL);
        }

        if(iid == 4) {
            iItem = (int)IngameItemActiveManager.ITEM_TYPE.ITEM_CROSS_DART;
            Singleton<GameManager>.Instance.item3Cnt++;
            Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Dart", 4);

            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Cross Dart");

            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.DART);
        }
        if(iid == 5) {
            iItem = (int)IngameItemActiveManager.ITEM_TYPE.ITEM_NET_GUN;
            Singleton<GameManager>.Instance.item4Cnt++;
            Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Net Gun", 5);

            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Net Gun");

            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.NET_GUN);
        }
        if(iid == 15) {
            iItem = (int)IngameItemActiveManager.ITEM_TYPE.ITEM_Scissors;
            Singleton<GameManager>.Instance.item5Cnt++;
            Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Scissors", 15);

            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Scissors");

            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.SISSORS);
        }

        JSONObject jsonCommand = new JSONObject();

        jsonCommand.AddField("cmd", "item_use");
        jsonCommand.AddField("id", 0); 

        JSONObject paramsJson = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
            AddDeviceAndVersionAndCAUID(ref paramsJson);
        }

        paramsJson.AddField("iid", iid);
        // Sends the current level as gid, plus the champion-league and challenge modes as "1"/"0"
        // strings.
        paramsJson.AddField("gid", GameGlobalData.NowPlayLevel);
        paramsJson.AddField("champ", (GameGlobalData.isChampLeagueLevel ? "1" : "0"));
        paramsJson.AddField("crystal", (GameGlobalData.isChallenge ? "1" : "0"));

        jsonCommand.AddField("params", paramsJson);

        // Local Flow: 사용되는 Item Cnt Minus
        var myitem = userInfo.myItemList.Find( Item => Item.iid == iid);
        // The deduction happens locally before any request is made. The iid must already be in
        // userInfo.myItemList, because the Find result is used without a null check.
        myitem.item_cnt --;

        // The spend event is labelled as a crystal or gold trophy challenge depending on
        // isChallenge.
        string type = GameGlobalData.isChallenge ? "CRYSTAL_TROPHY_CHALLENGE" : "GOLD_TROPHY_CHALLENGE";
        Singleton<FacebookManager>.Instance.SendAppEventItemSpend (GameGlobalData.NowPlayLevel, type, iItem);

       
        if (Application.internetReachability == NetworkReachability.NotReachable 
            || Singleton<LocalDataManager>.Instance.GetCAUID() == "none" 
            || Singleton<LocalDataManager>.Instance.GetCAUID() == "off") {
            // When offline or without a usable CAUID, only the params object is queued for later
            // sending, not the command wrapper.
            Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.item_use, paramsJson);
        } else {
             CallforItemUseByBestHTTP(jsonCommand.ToString());
        }
    }

    /// <summary>
    /// The success callback does not parse the reply. Neither callback restores the count already
    /// deducted in ItemUse; a transport error only hides the loading indicator and logs.
    /// </summary>
    private void CallforItemUseByBestHTTP(string message) {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(this.serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (HTTPResponse response, string cmd, int retry) => {
            float receiveTime = Time.realtimeSinceStartup;

        }, (int errorCode) => {
            ShowLoadingAnimation(false, false);
            Debug.Log("error");
        }, "8888_ITEM_USE");
    }
   #endregion
}
