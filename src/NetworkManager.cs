using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorteria.GDPR;

public partial class NetworkManager : Singleton<NetworkManager>
{
    private void SendJsonListError(string cmd, int retry)
    {
        ShowLoadingAnimation(false);
        Debug.Log("[ServerProxy] JsonListError_ : " + cmd);

        Singleton<NetworkManager>.Instance.SendNetworkLog(
            string.Format("[{0}]_41_JsonListError_{1}", cmd, retry), "0"
        );
    }

    #region CheckVersionInfo
    private void CheckVersionIsValid(string result, string cmd, int retry)
    {
        Debug.LogError("여기로 진입 안됨. 호출되는 로직 제거됨. 들어오면 오류");
    }
    #endregion

    #region ID
    private void ParseIDs(JSONObject obj)
    {
        switch (obj.type)
        {
            case JSONObject.Type.OBJECT:
                {
                    for (int i = 0; i < obj.list.Count; i++)
                    {
                        string key = obj.keys[i];
                        JSONObject value = obj.list[i];
                        if (key == "ca_uid")
                        {
                            GameGlobalData.SetCAUID(value.str);
                            Singleton<LocalDataManager>.Instance.SetCAUID(value.str);
                            AppsFlyer.setCustomerUserID(value.str);
                        }

                        ParseIDs(value);
                    }
                }

                break;
            case JSONObject.Type.ARRAY:
                foreach (JSONObject d in obj.list)
                {
                    ParseIDs(d);
                }

                break;
        }
    }
    #endregion

    #region UserInfo
    private void CheckInGameItem(List<MyItem_Json> items)
    {
        bool hasItemForOrb = false;
        bool hasItemForFiveMovement = false;
        bool hasItemForColorBall = false;
        bool hasItemForStriped = false;
        bool hasItemForStone = false;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].iid == 2) hasItemForOrb = true;
            if (items[i].iid == 3) hasItemForFiveMovement = true;
            if (items[i].iid == 4) hasItemForColorBall = true;
            if (items[i].iid == 5) hasItemForStriped = true;
            if (items[i].iid == 15) hasItemForStone = true;
        }
        if (!hasItemForOrb)
        {
            MyItem_Json newOrbItem = new MyItem_Json();
            newOrbItem.iid = 2;
            newOrbItem.item_cnt = 0;
            items.Add(newOrbItem);
        }
        if (!hasItemForFiveMovement)
        {
            MyItem_Json newItem = new MyItem_Json();
            newItem.iid = 3;
            newItem.item_cnt = 0;
            items.Add(newItem);
        }
        if (!hasItemForColorBall)
        {
            MyItem_Json newItem = new MyItem_Json();
            newItem.iid = 4;
            newItem.item_cnt = 0;
            items.Add(newItem);
        }
        if (!hasItemForStriped)
        {
            MyItem_Json newItem = new MyItem_Json();
            newItem.iid = 5;
            newItem.item_cnt = 0;
            items.Add(newItem);
        }
        if (!hasItemForStone)
        {
            MyItem_Json newItem = new MyItem_Json();
            newItem.iid = 15;
            newItem.item_cnt = 0;
            items.Add(newItem);
        }
    }
    #region item
    private MyItem_Json ParseMyItem(JSONObject itemListJson)
    {
        MyItem_Json itemJson = new MyItem_Json();
        for (int i = 0; i < itemListJson.list.Count; i++)
        {
            string key = itemListJson.keys[i];
            JSONObject value = itemListJson.list[i];
            if (key.Equals("iid"))
            {
                itemJson.iid = Int32.Parse(value.str);
            }
            else if (key.Equals("item_cnt"))
            {
                itemJson.item_cnt = Int32.Parse(value.str);
            }
        }

        return itemJson;
    }

    #endregion

    private void SetUserInfo(JSONObject obj)
    {
        if (obj == null || obj.list == null || userInfo == null)
            return;
        
        for (int i = 0; i < obj.list.Count; i++)
        {
            string key = obj.keys[i];
            JSONObject value = obj.list[i];

            if (key.Equals("ca_uid"))
            {
                userInfo.ca_uid = value.str;
            }

            if (key.Equals("fb_uid"))
            {
                userInfo.fb_uid = value.str;
            }

            if (key.Equals("game_level"))
            {
                userInfo.game_level = Int32.Parse(value.str);
            }

            if (key.Equals("star_point"))
            {
                userInfo.star_point = Int32.Parse(value.str);
            }

            if (key.Equals("gold_star_point"))
            {
                userInfo.gold_star_point = Int32.Parse(value.str);
            }

            if (key.Equals("crystal_star_point"))
            {
                userInfo.crystal_star_point = Int32.Parse(value.str);
            }

            if (key.Equals("coin"))
            {
                userInfo.coin = Int32.Parse(value.str);
            }

            if (key.Equals("fname"))
            {
                userInfo.fname = value.str;
            }

            if (key.Equals("name"))
            {
                userInfo.name = value.str;
            }

            if (key.Equals("league_honor_point"))
            {
                userInfo.league_honor_point = Int32.Parse(value.str);
                if(null != leagueMemberList)
                {
                    UserInfo memberUserInfo = leagueMemberList.Find(item => item.ca_uid == userInfo.ca_uid);
                    if (null != memberUserInfo)
                    {
                        memberUserInfo.honor_point = userInfo.league_honor_point;
                    }
                }
            }


            if (key.Equals("fb_imgsrc"))
            {
                userInfo.fb_imgsrc = value.str;
            }

            if (key.Equals("pay_count"))
            {
                userInfo.pay_count = Int32.Parse(value.str);
            }
            if (key.Equals("reg_since_ago"))
            {
                userInfo.reg_since_ago = Int32.Parse(value.str);
            }
            if(key.Equals("pay_price"))
            {
                userInfo.pay_price = Int32.Parse(value.str);
            }
            if(key.Equals("vip_grade"))
            {
                userInfo.vip_grade = value.str;
            }
        }
    }

    private UserInfo ParseUserInfo(JSONObject obj, Boolean isMy = false)
    {
        if (obj == null || obj.list == null)
        {
            return null;
        }
        UserInfo u = new UserInfo();

        for (int i = 0; i < obj.list.Count; i++)
        {
            string key = obj.keys[i];
            JSONObject value = obj.list[i];

            if (key.Equals("ca_uid"))
            {
                if (value.str != "none")
                    u.ca_uid = value.str;
            }
            else if (key.Equals("fb_uid"))
            {
                u.fb_uid = value.str;
            }
            else if (key.Equals("game_level"))
            {
                u.gameLevel = Int32.Parse(value.str);
            }
            else if (key.Equals("star_point"))
            {
                u.starPoint = Int32.Parse(value.str);
            }
            else if (key.Equals("gold_star_point"))
            {
                u.goldPoint = Int32.Parse(value.str);
            }
            else if (key.Equals("coin"))
            {
                u.coin = Int32.Parse(value.str);
            }
            else if (key.Equals("fname"))
            {
                u.fname = value.str;
            }
            else if (key.Equals("name"))
            {
                u.name = value.str;
            }
            else if (key.Equals("fb_imgsrc"))
            {
                u.fbImgsrc = value.str;
            }
            else if (key.Equals("life_remain_time"))
            {
                u.sendAbleTime = Int32.Parse(value.str);
            }

            if (isMy)
            {
                if (key.Equals("pay_count"))
                {
                    pay_count = Int32.Parse(value.str);
                }
                else if (key.Equals("pay_price"))
                {
                    pay_price = Int32.Parse(value.str);
                }
                else if (key.Equals("is_new"))
                {
                    is_new_player = value.str;
                }
                else if (key.Equals("reg_since_ago"))
                {
                    days_last_install = Int32.Parse(value.str);
                }
                else if (key.Equals("last_pay_since_ago"))
                {
                    days_purchase_after = Int32.Parse(value.str);
                }
                else if (key.Equals("last_login_since_ago"))
                {
                    days_last_login = Int32.Parse(value.str);
                }
                else if (key.Equals("reg_date"))
                {
                    date_install = value.str;
                }

                else if (key.Equals("game_success_count"))
                {
                    game_success_count = value.str;
                }
                else if (key.Equals("game_fail_count"))
                {
                    game_fail_count = value.str;
                }
                else if (key.Equals("game_again_count"))
                {
                    game_again_count = value.str;
                }
                else if (key.Equals("game_again_success_count"))
                {
                    game_again_success_count = value.str;
                }
                else if (key.Equals("game_again_fail_count"))
                {
                    game_again_fail_count = value.str;
                }
            }
        }

        return u;
    }
    #endregion

    #region FriendInfo
    public UserInfo_Jons GetUserInfoByFBUid(string fb_uid)
    {
        for(int i = 0;i < friendsList.Count;i++)
        {
            if(friendsList[i].fb_uid == fb_uid)
            {
                return friendsList[i];
            }
        }

        return null;
    }
    #endregion

    #region SEND
    private void RequestSend(Dictionary<string, string> data, OnRequestFinishedDelegate finishedDelegate)
    {
        HTTPRequest request = new HTTPRequest(new Uri(serverURL), HTTPMethods.Post, finishedDelegate);
        foreach (var item in data)
        {
            if(item.Value == null)
                Debug.LogWarning(item.Key + " value is null");
            else
                request.AddField(item.Key, item.Value);
        }
        request.Send();
    }
    public void SendReviewEvent(int rate)
    {
        JSONObject request = new JSONObject();
        request.AddField("cmd", "action_rate");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        param.AddField("rate", rate);

        request.AddField("params", param);

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("commands", request.ToString());
        
        RequestSend(data, null);
    }

    public void RequestTreasureInfo()
    {
        JSONObject request = new JSONObject();
        request.SetCMD("get_tbox_info", 0);

        JSONObject data = new JSONObject();
        data.SetCAUID();

        request.AddField("params", data);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, request.ToString(), retry, connectionTimeout, timeout,
            (HTTPResponse response, string cmd, int retry) =>
            {
                JSONObject json = new JSONObject(response.DataAsText);
                if (json == null || json.list == null)
                    return;

                DataParseForUnity_treasureCheck(json.list[0].ToString());

                if (tBoxRemainTime > 0)
                {
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        Singleton<Lobby>.Instance.OnTreasureStartInRunTime();
                    }
                }
            }, (int errorCode) =>
            {
            }, "check_treasure");
    }
    #endregion

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
        if (Singleton<LocalDataManager>.Instance != null)
            Singleton<LocalDataManager>.Instance.SetLastSessionTime();
    }

    #region Helper
    public void WaitAndRety(Action retry)
    {
        StartCoroutine(waitAndRetry(retry));
    }

    IEnumerator waitAndRetry(Action retry)
    {
        yield return null;
        retry();
    }

    public static bool IsOffLine
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable;
        }
    }

    public bool IsEarnFreeLifeForFirstZeroLife()
    {
        return Singleton<NetworkManager>.Instance.userInfo.life_once_received == 1;
    }

    public void SetEarnFreeLifeForFirstZeroLife()
    {
        Singleton<NetworkManager>.Instance.userInfo.life_once_received = 1;
        Singleton<LocalDataManager>.Instance.SetFirstZeroLifeEarned();
        Singleton<NetworkManager>.Instance.RequestSetEarnFreeLifeForFirstZeroLife();
    }
    public bool IsEarnFreeMoveForFirstFail()
    {
        return Singleton<NetworkManager>.Instance.userInfo.move_once_received == 1;
    }
    public void SetEarnFreeMoveForFirstFail(Action OnFinished = null)
    {
        Singleton<NetworkManager>.Instance.userInfo.move_once_received = 1;
        Singleton<LocalDataManager>.Instance.SetFirstFreeMoveEarned();
        Singleton<NetworkManager>.Instance.RequestSetEarnFreeMoveForFirstFail(OnFinished);
    }

    public bool IsShowWelrolinDailyMissionTutorial()
    {
        int nValue = 0;
        GetTutorialFlag(GameConstant.FlagType.WELROLIN_DAYLY_MISSION_TUTORIAL, out nValue);
        return nValue == 1;
    }

    public void SetShowWelrolinDailyMissionTutorial()
    {
        Singleton<LocalDataManager>.Instance.SetDailyTutorial();
        SendSetTutorialFlag(GameConstant.FlagType.WELROLIN_DAYLY_MISSION_TUTORIAL, 1, null);
    }

    public void GetCountryCode(Action<string> OnResult)
    {
        StartCoroutine(getCountryCode(OnResult));
    }    

    private IEnumerator getCountryCode(Action<string> OnResult)
    {
        using (WWW www = new WWW(GameConstant.IP_API_URL))
        {
            do
            {
                yield return null;
            } while (!www.isDone);

            if (www.error != null)
            {
                OnResult(string.Empty);
                yield break;
            }                

            if (string.IsNullOrEmpty(www.text))
            {
                OnResult(string.Empty);
                yield break;
            }
                

            LocationData data = JsonUtility.FromJson<LocationData>(www.text);
            if (data == null)
            {
                OnResult(string.Empty);
                yield break;
            }
                
            Singleton<LocalDataManager>.Instance.SetCountryCode(data.countryCode);
            OnResult(data.countryCode);

#if UNITY_EDITOR
            Debug.LogFormat("CountryCode : {0}", data.countryCode);
#endif
        }
    }

    public void SendSetCoppa(int year, int month, Action<bool> OnFinished)
    {
        JSONObject jsonDataRequest = new JSONObject();
        jsonDataRequest.AddField("cmd", "set_coppa");
        jsonDataRequest.AddField("id", 0);
        JSONObject jsonDataParams = new JSONObject();
        jsonDataParams.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        jsonDataParams.AddField("year", year);
        jsonDataParams.AddField("month", month);
        jsonDataRequest.AddField("params", jsonDataParams);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, jsonDataRequest.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (HTTPResponse response, string cmd, int retry)=> 
            {
                if(OnFinished != null)
                {
                    OnFinished(true);
                }
            }
            ,
            (int errorCode)=> 
            {
                if(OnFinished != null)
                {
                    OnFinished(false);
                }
            }
        );                
    }

    public void ReqTiltingPP(Action<int> OnResult)
    {
        JSONObject jsonDataRequest = new JSONObject();
        jsonDataRequest.SetCMD("get_tilting_pp", 0);
        JSONObject jsonDataParams = new JSONObject();
        jsonDataParams.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        jsonDataRequest.AddField("params", jsonDataParams);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, jsonDataRequest.ToString(), 0, connectionTimeout, timeout,
            (HTTPResponse response, string cmd, int retry)=> 
            {
                JSONObject jsonDataResponse = new JSONObject(response.DataAsText);
                if (jsonDataResponse == null || jsonDataResponse.list == null)
                {
                    OnResult(1);
                    return;
                }

                int value = 1;
                if(!int.TryParse(jsonDataResponse.list[0].str, out value))
                {
                    value = 1;
				}
                OnResult(value);
            }
            ,
            (int errorCode)=> 
            {
                OnResult(1);
            }
        );           
    }

    #endregion

    #region AD

    public void WatchingAdForLife(Action OnSuccessed, Action OnFailed)
    {
        GameDataManager.GameData.ad_life_available_cnt--;
   
        ShowLoadingAnimation(true, true);
        JSONObject request = new JSONObject();
        request.AddField("cmd", "life_view_ad");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        request.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, request.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (HTTPResponse response, string cmd, int retry) =>
            {
                if(OnSuccessed != null)
                    OnSuccessed();
                ShowLoadingAnimation(false);
            },
            (int errorCode) =>
            {
                if (OnFailed != null)
                    OnFailed();
                ShowLoadingAnimation(false);
            }
        );
    }
    public void WatchingAdForBooster(int rewardID, Action OnSuccessed, Action OnFailed)
    {
        GameDataManager.GameData.ad_booster_available_cnt--;

        ShowLoadingAnimation(true, true);
        JSONObject request = new JSONObject();
        request.AddField("cmd", "game_fail_view_ad");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
            param.AddField("reward_id", rewardID);
        }

        request.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, request.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
           (HTTPResponse response, string cmd, int retry) =>
           {
               if (OnSuccessed != null)
                   OnSuccessed();
               ShowLoadingAnimation(false);
           },
           (int errorCode) =>
           {
               if (OnFailed != null)
                   OnFailed();
               ShowLoadingAnimation(false);
           }
       );
    }

    public void WatchingAdForBooster_Treasure(int rewardID, Action OnSuccessed, Action OnFailed)
    {
        GameDataManager.GameData.ad_game_fail_tbox_available_cnt--;

        ShowLoadingAnimation(true, true);
        JSONObject request = new JSONObject();
        request.AddField("cmd", "game_fail_tbox_view_ad");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
            param.AddField("reward_id", rewardID);
        }

        request.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, request.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
           (HTTPResponse response, string cmd, int retry) =>
           {
               if (OnSuccessed != null)
                   OnSuccessed();
               ShowLoadingAnimation(false);
           },
           (int errorCode) =>
           {
               if (OnFailed != null)
                   OnFailed();
               ShowLoadingAnimation(false);
           }
       );
    }

    public void WatchingInterstitial(string type)
    {
        JSONObject request = new JSONObject();
        request.AddField("cmd", type);
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        request.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, request.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (HTTPResponse response, string cmd, int retry) =>
            {                
            },
            (int errorCode) =>
            {                
            }
        );
    }

    public void WatchingAdForCOIN(Action OnSuccessed, Action OnFailed)
    {
        GameDataManager.GameData.ad_coin_available_cnt--;

        ShowLoadingAnimation(true, true);
        JSONObject request = new JSONObject();
        request.AddField("cmd", "coin_view_ad");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        request.AddField("params", param);
        JSONObject request2 = new JSONObject();
        request2.AddField("cmd", "user_info");
        request2.AddField("id", 1);

        JSONObject param2 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param2);
        }

        request2.AddField("params", param2);

        JSONObject json = new JSONObject();        
        json.Add(request);        
        json.Add(request2);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
           (HTTPResponse response, string cmd, int retry) =>
           {
               ShowLoadingAnimation(false);
               var jsonData = new JSONObject(response.DataAsText);
               if (jsonData == null)
               {
                   SendJsonError(cmd, retry);
               }
               else if (jsonData.list == null)
               {
                   SendJsonListError(cmd, retry);
               }                

               if (jsonData != null && jsonData.list != null)
               {
                   for (int i = 0; i < jsonData.list.Count; i++)
                   {
                       if (jsonData.list[i].keys.Contains("result") && jsonData.list[i]["id"].i == i)
                       {
                           if (i == 1)
                           {
                               SetUserInfo(jsonData.list[i]["result"]);
                               Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(1, "AD Watching Reward", false, false);
                           }
                       }
                   }
               }

               if (OnSuccessed != null)
                   OnSuccessed();
           },
           (int errorCode) =>
           {
               ShowLoadingAnimation(false);
               if (OnFailed != null)
                   OnFailed();
           });
    }

    public void Statistics_WatchingAD(GameConstant.ADType adType, GameConstant.ADActionType act, int level)
    {
        JSONObject request = new JSONObject();
        request.AddField("cmd", "action_ad");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        param.AddField("action_type", (int)adType);
        param.AddField("action_act", (int)act);
        param.AddField("gid", level);

        request.AddField("params", param);

        Dictionary<string, string> dictData = new Dictionary<string, string>();
        dictData.Add("commands", request.ToString());
        
        RequestSend(dictData, null);
    }

    public void SetAdLog(GameConstant.ADType adType, bool isAdStart, string log1, string log2, string log3)
    {
        JSONObject request = new JSONObject();
        request.AddField("cmd", "set_ad_log");
        request.AddField("id", 0);

        JSONObject param = new JSONObject();
        AddDeviceAndVersionAndCAUID(ref param);
        param.AddField("game_level", userInfo.game_level);
        param.AddField("ad_type", (int)adType);
        param.AddField("log_1", log1);
        param.AddField("log_2", log2);
        param.AddField("log_3", log3);
        param.AddField("log_type", isAdStart ? 0 : 1);
        
        request.AddField("params", param);

        Dictionary<string, string> dictData = new Dictionary<string, string>();
        dictData.Add("commands", request.ToString());
       
        RequestSend(dictData, null);
    }

    public void SendEarnIngameBoosterByAD(int rewardID, int flag, Action<bool> OnFinished)
    {
        JSONObject jsonDataRequest = new JSONObject();
        jsonDataRequest.AddField("cmd", "game_booster_view_ad");
        jsonDataRequest.AddField("id", 0);
        JSONObject jsonDataParams = new JSONObject();
        jsonDataParams.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        jsonDataParams.AddField("flag", flag);
        jsonDataParams.AddField("reward_id", rewardID);
        jsonDataRequest.AddField("params", jsonDataParams);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, jsonDataRequest.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (HTTPResponse response, string cmd, int retry) => {
                if(OnFinished != null)
                    OnFinished(true);
            },
            (int errorCode) => {
                if (OnFinished != null)
                    OnFinished(false);
            }
        );        
    }
    #endregion

    #region Costume
    public void GetCostumeInfo()
    {
        JSONObject costumeInfoDataRequest = new JSONObject();
        costumeInfoDataRequest.AddField("cmd", "get_costume_info");
        costumeInfoDataRequest.AddField("id", 0);
        JSONObject costumeInfoDataParam = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref costumeInfoDataParam);
        }
        else
        {
            SetLocalData();
            OnFailed(-1);
            return;
        }
        costumeInfoDataRequest.AddField("params", costumeInfoDataParam);
        
        JSONObject jsonData = new JSONObject();        
        jsonData.Add(costumeInfoDataRequest);

        CallforGetCostuemInfoByBestHTTP(jsonData.ToString());
    }

    private void CallforGetCostuemInfoByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, OnSuccess_CostuemInfo, (int errorCode)=> 
        {
            SetLocalData();
            OnFailed(errorCode);
        }
        , "9999_COSTUME_INFO");
    }

    private void OnSuccess_CostuemInfo(HTTPResponse response, string cmd, int retry)
    {
        JSONObject json = new JSONObject(response.DataAsText);
        if (json == null)
        {
            SendJsonError(cmd, retry);
        }
        else if (json.list == null)
        {
            SendJsonListError(cmd, retry);
        }
        else
        {
            string costuemInfo = json.list[0].ToString();

            Singleton<LocalDataManager>.Instance.SaveCostumeInfo(costuemInfo);
            Debug.LogFormat("[Costume] Parsing at OnSuccessCustumeInfo : {0}", costuemInfo);
            DataParseForUnity_CostuemSpec(costuemInfo);

            GameGlobalData.isSuccessCostumeNetwork = true;
            if (IsLobbyScene() && !GameGlobalData.isTreasureMap && Singleton<NetworkManager>.Instance.userInfo.game_level > 40 && Singleton<StageManager>.Instance.IsDifferCheckMyCostumeType())
            {
                //제대로 데이터 받아오긴 햇는데, 내정보랑 다른 상황
                Singleton<StageManager>.Instance.stageRectOcclusion.ShowWelrolinIdleFX();
            }
        }
    }

    private void SetLocalData()
    {
        if (Singleton<LocalDataManager>.Instance.isExistCostumeInfo())
        {
            string prevInfo = Singleton<LocalDataManager>.Instance.LoadCostumeInfo();
            if (!string.IsNullOrEmpty(prevInfo))
            {
                Debug.LogFormat("[Costume] Parsing at SetLocalData : {0}", prevInfo);
                DataParseForUnity_CostuemSpec(prevInfo);
            }
        }
    }

    private void OnFailed(int errorCode)
    {
        ShowLoadingAnimation(false);
    }

    public void SetWearCostume(int iid, Action OnSuccess, Action<string> OnFail)
    {
        JSONObject setWearRequest = new JSONObject();
        setWearRequest.AddField("cmd", "set_wear_costume");
        setWearRequest.AddField("id", 0);
        JSONObject jsonDataParam = new JSONObject();
        jsonDataParam.AddField("iid", iid);
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonDataParam);            
        }
        else
        {
            OnFailed(-1);
            OnFail(string.Format("requestFailed : {0}", -1));
            return;
        }

        setWearRequest.AddField("params", jsonDataParam);       

        JSONObject jsonData = new JSONObject();
        jsonData.Add(setWearRequest);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, jsonData.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
        (HTTPResponse response, string cmd, int retry) => {
            JSONObject json = new JSONObject(response.DataAsText);
            if (json == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (json.list == null)
            {
                SendJsonListError(cmd, retry);
            }
            else
            {
                string jsonString = json.list[0].ToString();
                WearCostumeResult result = JsonUtility.FromJson<WearCostumeResult>(jsonString);

                if (result.success == true)
                {
                    costuemSpecList.WearingInfoUpdate(iid);

                    OnSuccess();
                }
                else
                {
                    OnFailed(-2);
                    OnFail(result.message);
                }
            }
        },
        (int errorCode) => {
            OnFailed(errorCode);
            OnFail(string.Format("requestFailed : {0}", errorCode));
        }
        ,"9999_WEAR_COSTUME");
    }

    #endregion
}
