/*
 * Builds JSON command envelopes of the form {cmd, id, params} for mail messages, life sending,
 * invites and quests, and posts them through ServerProxy to serverURL with the shared retry and
 * timeout settings. Batched calls put several envelopes into one JSON array, and the reply
 * handlers accept only the reply entries whose "id" equals their position, so request order and
 * ids must match. Matched results go to the DataParse methods or SetUserInfo, which write into
 * GameDataManager.GameData. The property block exposes those stored fields directly. Two
 * single-slot callback fields, Call_ServerSend_CallBack and QuestActionDelegate, carry a caller's
 * continuation from the request to its reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Xml.XPath;
using DanielLochner.Assets.SimpleScrollSnap;

public partial class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// Sends a "message_receipt" command for the message id mid. Callback runs only when the server
	/// replies successfully; on a network error it is dropped.
	/// </summary>
	public void GetLifeByMessageForNetwork(int mid,Action Callback)
    {
		// CallforReceiptHeart reads and clears this field when it sends, so it has to be set
		// before that call.
		Call_ServerSend_CallBack = Callback;

		JSONObject jsonText = new JSONObject();
		jsonText.AddField("cmd", "message_receipt");
		jsonText.AddField("id", 0);

		JSONObject jsonParam = new JSONObject();
		// add IDFA
		if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
		{
			AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		else
		{
			// When the global ca_uid still holds the empty constant, the locally saved value is
			// copied in first, so later requests take the first branch. If the local store returns
			// "none", params goes out without the device, version and ca_uid fields.
			if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
			{
				GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
				AddDeviceAndVersionAndCAUID(ref jsonParam);
			}
		}

		// add option
		jsonParam.AddField("mid", mid);

		// add params
		jsonText.AddField("params", jsonParam);

		// call
		CallforReceiptHeart(jsonText.ToString());
	}

	/// <summary>
	/// fb invite메세지보내기
	/// </summary>
	public void FaceBookInviteAppRequestServer(string recvURL)
	{
		// Sends "message_invite" with recvURL. No callback is stored here, so CallforSendHeart
		// takes whatever is left in Call_ServerSend_CallBack at that moment, and clears it.
		JSONObject jsonText = new JSONObject();
		jsonText.AddField("cmd", "message_invite");
		jsonText.AddField("id", 0);

		JSONObject jsonParam = new JSONObject();
		// add IDFA
		if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
		{
			AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		else
		{
			if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
			{
				GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
				AddDeviceAndVersionAndCAUID(ref jsonParam);
			}
		}
		// recvURL sits beside the identity fields inside params, not at the top level of the
		// envelope.
		jsonParam.AddField("recvURL", recvURL);

		// add params
		jsonText.AddField("params", jsonParam);

		// call
		CallforSendHeart(jsonText.ToString());
	}

	/// <summary>
	/// Sends "message_send" with recvURL and the two integer codes, which pass through unchanged as
	/// message_type and message_form. Identity fields follow the same ca_uid fallback as the other
	/// message commands, and the pending callback is handled the same way as in the invite call.
	/// </summary>
	public void FaceBookAppRequestServer(string recvURL,int messageType,int messageForm)
	{
		JSONObject jsonText = new JSONObject();
		jsonText.AddField("cmd", "message_send");
		jsonText.AddField("id", 0);

		JSONObject jsonParam = new JSONObject();
		// add IDFA
		if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
		{
			AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		else
		{
			if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
			{
				GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
				AddDeviceAndVersionAndCAUID(ref jsonParam);
			}
		}
		jsonParam.AddField("recvURL", recvURL);
        jsonParam.AddField("message_type", messageType);
		jsonParam.AddField("message_form", messageForm);

		// add params
		jsonText.AddField("params", jsonParam);

		// call
		CallforSendHeart(jsonText.ToString());

	}

    /// <summary>
    /// Sends "social_life" addressed to friendCAUID. Unlike the message commands, it adds the
    /// identity fields without checking ca_uid first. Callback runs after any successful reply.
    /// </summary>
    public void LifeSendNetwork(string friendCAUID,Action Callback)
	{
		Call_ServerSend_CallBack = Callback;

		JSONObject jsonText = new JSONObject();
		jsonText.AddField("cmd", "social_life");
		jsonText.AddField("id", 0);

		JSONObject jsonParam = new JSONObject();
		jsonParam.AddField("to", friendCAUID);
		AddDeviceAndVersionAndCAUID(ref jsonParam);

		// add params
		jsonText.AddField("params", jsonParam);

		// call
		CallforSendHeart(jsonText.ToString());
	}

    /// <summary>
    /// Copies the pending callback into a local and clears the field before sending. Each stored
    /// callback therefore runs at most once, and it stays tied to this request even if another call
    /// stores a new callback before the reply arrives.
    /// </summary>
    private void CallforSendHeart(string message)
	{
		Action callback = Call_ServerSend_CallBack;
		Call_ServerSend_CallBack = null;
		ServerProxy proxy = new ServerProxy();
		// The response body is not read, so any successful reply counts as done and triggers the
		// callback.
		proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
		   // The stored callback is taken and cleared when the request is sent, so it runs only
		   // for this reply.
		   if (callback != null)
		   {
			   callback();
		   }
		}, (errorCode) => {
            // The error path only logs and hides the loading animation. The captured callback is
            // not run.
            Debug.Log("error");    
                  ShowLoadingAnimation(false, false);
        }, string.Empty);
	}

	/// <summary>
	/// Takes and clears the pending callback in the same way as CallforSendHeart. It is used by the
	/// message receipt request.
	/// </summary>
	private void CallforReceiptHeart(string message)
	{
		Action callback = Call_ServerSend_CallBack;
		Call_ServerSend_CallBack = null;
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			if (callback != null)
			{
				callback();
			}
		}, (errorCode) => {
            Debug.Log("error");    
                  ShowLoadingAnimation(false, false);
        }, string.Empty);
	}

	/// <summary>
	/// Requests "message_get" and replaces messageList with the result from the first matching
	/// reply entry. OnComplete(go) is called on both success and error, so the caller always gets
	/// control back with its GameObject.
	/// </summary>
	public void GetMessageList(GameObject go, Action<GameObject> OnComplete)
    {
		JSONObject jsonText = new JSONObject();
		jsonText.AddField("cmd", "message_get");
		jsonText.AddField("id", 0);

		JSONObject jsonParam = new JSONObject();
		if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
		{
			AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		else
		{
			if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
			{
				GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
				AddDeviceAndVersionAndCAUID(ref jsonParam);
			}
		}
		jsonText.AddField("params", jsonParam);

		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, jsonText.ToString(), retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			// The raw reply text is parsed once here. The checks below only report errors and do
			// not stop the rest of the handler.
			JSONObject json = new JSONObject(response.DataAsText);
			if (json == null)
			{
				SendJsonError(cmd, retry);
			}
			else if (json.list == null)
			{
				SendJsonListError(cmd, retry);
			}

			if (json != null && json.list != null)
			{
				// Example: for the reply [{"id":0,"result":[...]}], i=0 matches, so the entry is
				// read and the loop stops. If no entry carries "result" with a matching id,
				// messageList keeps its previous contents.
				for (var i = 0; i < json.list.Count; i++)
				{
					if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
					{
						// JsonUtility maps the whole entry onto ItemMessage, and only its result
						// list is kept.
						ItemMessage itemMessage = JsonUtility.FromJson<ItemMessage>(json.list[i].ToString());
						messageList = itemMessage.result;
						break;
					}
				}
			}

			if (OnComplete != null)
			{
				OnComplete(go);
			}
		}, (errorCode) => {
			Debug.Log("error");
			if (OnComplete != null)
			{
				OnComplete(go);
			}
		}, string.Empty);
	}

    #region Network Parsing
    /// <summary>
    /// Each property reads or writes the matching field of GameDataManager.LevelData or GameData.
    /// Lists are returned by reference, so changes made through them land in the stored data.
    /// </summary>
    public List<GameInfo_Json> levelInfoList { get { return GameDataManager.LevelData.gameRankList; } }
    public List<SubGameInfo_Json> subLevelInfo { get { return GameDataManager.LevelData.subGameList; } }
	
    /// <summary>
    /// The getter returns null while GameData is not created yet. The setter has no such check.
    /// </summary>
    public UserInfo_Jons userInfo
	{
        get { return GameDataManager.GameData == null ? null : GameDataManager.GameData.userInfo; }
        set { GameDataManager.GameData.userInfo = value; }
	}
	public List<UserInfo_Jons> friendsList { get { return GameDataManager.GameData.friendsList; } }
    public List<ItemList_Json> itemList { get { return GameDataManager.GameData.itemList; } }
    public List<LifList_json> lifeList { get { return GameDataManager.GameData.lifeList; } }
    /// <summary>
    /// The setter is used by GetMessageList to store the parsed mail list into
    /// GameData.messageInfo.
    /// </summary>
    public List<MessageInfo_Json> messageList
    {
        get
        {
            return GameDataManager.GameData.messageInfo; } 
            set
        {
            GameDataManager.GameData.messageInfo = value;
        } 
    }
    public List<TutorialInfo_Json> tutorialList { get { return GameDataManager.GameData.tutorialList; } }
    public List<GameOptionInfo_List> gameOptionList { get { return GameDataManager.GameData.gameOptionList; } }
    public List<CoinList_Json> coinList { get { return GameDataManager.GameData.coinList; } }
    public List<ToolTipInfo_Json> toolTipList { get { return GameDataManager.GameData.tooltipList; } }
    public List<HintInfo_Json> hintInfoList { get { return GameDataManager.GameData.hintorderList; } }

    /// <summary>
    /// The getter is null-safe on GameData, like userInfo. The setter is used by
    /// DataParseForUnity_GameResultForQuest.
    /// </summary>
    public List<QuestInfo_Json> questInfoList
    {
        get
        {
            return GameDataManager.GameData != null ? GameDataManager.GameData.questProcessList : null;
            }
            set { GameDataManager.GameData.questProcessList = value; }
    }

    public QuestBasicInfo_Json questBasicInfo
    {
        get { return GameDataManager.GameData.questBasicInfo; }
        set { GameDataManager.GameData.questBasicInfo = value; }
    }

    public QuestExtraInfo_Json questExtraInfo
    {
        get { return GameDataManager.GameData.questExtraInfo; }
        set { GameDataManager.GameData.questExtraInfo = value; }
    }

    public List<LeagueHonorInfo_Json> leagueHonorPointInfo { get { return GameDataManager.GameData.leagueHonorPointInfo; } }
    public List<LeagueRewardInfo_Json> leagueRewardInfo { get { return GameDataManager.GameData.leagueRewardInfo; } }
    public List<LeagueResultInfo_Json> leagueResultInfo { get { return GameDataManager.GameData.leagueResultInfo; } }
	public List<PackageList_Json> packageList { get { return GameDataManager.GameData.packageList; } }
    /// <summary>
    /// Has no access modifier, so it is private and reachable only inside NetworkManager.
    /// </summary>
    List<OptionInfo_List> optionList { get { return GameDataManager.GameData.optionList; } }
	public LeaguInfo_Json leagueInfo { get { return GameDataManager.GameData.leagueInfo; } }
    public List<ADList_Json> adList { get { return GameDataManager.GameData.ADList; } }
    public List<AdRewardTable_Json> adRewardTable { get { return GameDataManager.GameData.adRewardTable; } }

    //coinSale
    public List<CoinSaleList_Json> coinSaleList
    {
        get { return GameDataManager.GameData.coinSaleList; }
        set { GameDataManager.GameData.coinSaleList = value; }
    }
    public CoinSaleInfo_Json coinSaleInfo
    {
        get { return GameDataManager.GameData.coinSaleInfo; }
        set { GameDataManager.GameData.coinSaleInfo = value; }
    }

    public List<PopupList_Json> popupList { get { return GameDataManager.GameData.popupList; } }

    //TreasureBox
    public List<tBoxGameInfo_Json> tBoxlevelInfoList{
		get { return GameDataManager.GameData.tboxGameRankList; }
		set { GameDataManager.GameData.tboxGameRankList = value; }
    }
    public List<tBoxSubGameInfo_Json> tBoxsubLevelInfo{ 
		get { return GameDataManager.GameData.subTboxGameList; }
		set { GameDataManager.GameData.subTboxGameList = value; }
    }

    public List<TreasureRewardsInfo> tBoxRewardList
    {
        get { return GameDataManager.GameData.tboxRewardList; }
        set { GameDataManager.GameData.tboxRewardList = value; }
    }

	public ShopList shopListInfo { get { return GameDataManager.GameData.shopInfo; } }

    //TreasureBox
    public int tBoxRemainTime
    {
        get { return GameDataManager.GameData.tboxRemainTime; }
        set { GameDataManager.GameData.tboxRemainTime = value; }
    }

    // Heart Share
    public int receiveHWShareReward
    {
        get { return GameDataManager.GameData.receiveHWShareReward; }
        set { GameDataManager.GameData.receiveHWShareReward = value; }
    }

    public int tboxID
    {
        get { return GameDataManager.GameData.tboxID; }
        set { GameDataManager.GameData.tboxID = value; }
    }

    public Dictionary<GameConstant.FlagType, int> dicFlag
    {
        get { return GameDataManager.GameData.dicFlag; }
        set
        {
            GameDataManager.GameData.dicFlag = value;
        }
    }

    /// <summary>
    /// Returns 9999 while costuemSpecList has not been parsed yet. Before that, assignments are
    /// ignored.
    /// </summary>
    public int myChargeRemainTime
    {
        get {
            return costuemSpecList == null ? 9999 : costuemSpecList.chargeRemainTime;
        }
        set
        {
            if (costuemSpecList != null)
            {
                costuemSpecList.chargeRemainTime = value;
            }
        }
    }

    /// <summary>
    /// On false, costumeInfo is left as the caller passed it. On true, it receives the stored
    /// object itself.
    /// </summary>
    public bool TryToGetCostumeData(ref CostumeInfo costumeInfo)
    {
        if (costuemSpecList == null)
        {
            Debug.LogWarning("costume info is not ready yet.");
            return false;
        }
        costumeInfo = costuemSpecList;
        return true;
    }

    /// <summary>
    /// Each DataParse method replaces its stored object wholesale with a fresh JsonUtility result;
    /// nothing is merged with earlier data.
    /// </summary>
    void DatatParseForUnity_MyGachaReward(string data)
    {
        myAllRewardList = JsonUtility.FromJson<GachRewardAllList>(data);
    }
    void DataParseForUnity_GachaRewardItem(string data)
    {
        gachaRewardItemList = JsonUtility.FromJson<GachaList>(data);
    }
    /// <summary>
    /// After storing the costume spec, sends an app event through FacebookManager only when
    /// GameData.appevent_daily_status is the string "1".
    /// </summary>
    void DataParseForUnity_CostuemSpec(string data)
    {
        costuemSpecList = JsonUtility.FromJson<CostumeInfo>(data);

        if (GameDataManager.GameData.appevent_daily_status == "1")
        {
            Singleton<FacebookManager>.Instance.SendAppEventDailyCostumeStatus();
        }
    }

    #region Welcome back more than 7days

    /// <summary>
    /// Stores the reward info used by the three query methods below. Until this has run, all three
    /// report false.
    /// </summary>
    void DataParseForUnity_WelcomebackOver7Days(string data)
    {
        welcomebackOver7DaysRewardInfo = JsonUtility.FromJson<WelcomebackRewardInfo>(data);
    }

    /// <summary>
    /// Returns false and leaves info unchanged when nothing has been parsed yet.
    /// </summary>
    public bool TryToGetWelcomeOver7Days(ref WelcomebackRewardInfo info)
    {
        if (welcomebackOver7DaysRewardInfo == null)
        {
            return false;
        }
        info = welcomebackOver7DaysRewardInfo;
        return true;
    }

    /// <summary>
    /// True only when the info exists and its rewardInfo list has at least one entry. An empty list
    /// counts as not qualifying.
    /// </summary>
    public bool IsWelcomebackOver7DaysUser()
    {
        if (welcomebackOver7DaysRewardInfo != null && welcomebackOver7DaysRewardInfo.rewardInfo.Count != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Separate from IsWelcomebackOver7DaysUser: this checks the server's can_receive flag, and
    /// only the value 1 counts.
    /// </summary>
    public bool CanReceiveOver7DaysReward() {
        if (welcomebackOver7DaysRewardInfo != null && welcomebackOver7DaysRewardInfo.can_receive == 1)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region TreasureBox Code
    /// <summary>
    /// Parses the check reply, then copies its rank list, sub-game list, remaining time, reward
    /// list and tbox id into GameData through the setters above. This way the treasure properties
    /// read the latest values.
    /// </summary>
    void DataParseForUnity_treasureCheck(string data)
    {
        treasureCheckInfo = JsonUtility.FromJson<TreasureCheckInfo>(data);
        tBoxlevelInfoList = treasureCheckInfo.tboxGameRankList;
        tBoxsubLevelInfo = treasureCheckInfo.subTboxGameList;
        tBoxRemainTime = treasureCheckInfo.tboxRemainTime;
        tBoxRewardList = treasureCheckInfo.tboxRewardList;
        tboxID = treasureCheckInfo.tboxID;
    }

    /// <summary>
    /// Keeps the parsed result in treasureResult and logs how far the reward list could be read.
    /// </summary>
    void DataParseForUnity_treasureResult(string data)
    {
        treasureResult = JsonUtility.FromJson<TreasureResult_Json>(data);

        if (treasureResult == null)
        {
            Debug.Log("okok");
        } else if (treasureResult.rewardInfo == null)
        {
            Debug.Log("okok11");
        } else {
            
            Debug.Log("okok22" + treasureResult.rewardInfo.Count);

            if (treasureResult.rewardInfo.Count > 0 && GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
            }
        }
    }

    #endregion

    #region coinSale Code

    /// <summary>
    /// Stores the whole coin sale result, then copies its info and list into GameData through
    /// coinSaleInfo and coinSaleList.
    /// </summary>
    void DataParseForUnity_CoinSaleResult(string data)
    {
        coinSaleResult = JsonUtility.FromJson<CoinSaleResult_Json>(data);
        coinSaleInfo = coinSaleResult.coinSaleInfo;
        coinSaleList = coinSaleResult.coinSaleList;
    }
    #endregion

    /// <summary>
    /// Stores a quest reply and copies its process list, basic info and extra info into GameData.
    /// All of the quest reply handlers route through here.
    /// </summary>
    void DataParseForUnity_GameResultForQuest(string data)
    {
        gameResultQuest = JsonUtility.FromJson<QuestResult_Json>(data);

        questInfoList = gameResultQuest.questProcessInfo;
        questBasicInfo = gameResultQuest.questBasicInfo;
        questExtraInfo = gameResultQuest.questExtraInfo;


        // Compares MAIN_SCENE with LOBBY_SCENE, not CURRENT_SCENE. When they match, the lobby's
        // three-quest state is refreshed with the new data.
        if (GameGlobalData.MAIN_SCENE == GameGlobalData.LOBBY_SCENE) {
            Singleton<Lobby>.Instance.Set3QuestsComplete();
        }

        // Sends one quest info app event per quest, with both trailing flags false. questProcessBy
        // is set to 2 only when at least one quest came back.
        if (questInfoList != null && questInfoList.Count > 0)
        {
            for (int i = 0; i < questInfoList.Count; i++)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(questInfoList[i].qid, questInfoList[i].q_order, questInfoList[i].q_goal, questInfoList[i].process_value, questInfoList[i].q_goal_num, questInfoList[i].q_reward_1_num, questInfoList[i].q_reward_1, false, false);
            }
            GameGlobalData.questProcessBy = 2;
        }
    }

	/// <summary>
	/// Called from ExtraCallforClaimQuestByBestHTTP with only the "result" part of reply entry 0.
	/// </summary>
	void DataParseForUnity_ExtraQuestReward(string data)
    {
		extraQuestreward = JsonUtility.FromJson<ExtraQuestResult_Json>(data);
    }


    #region UDS NetWork Process

    public void ParseGameInit(string data)
    {
    }
    #endregion

	#endregion
	#region Quest Data

	/// <summary>
	/// Batches "quest_view_ad" (id 0) and "quest_process" (id 1) into one request and shows the
	/// loading animation. questAction is stored in QuestActionDelegate and runs after a successful
	/// reply.
	/// </summary>
	public void AdViewAndCallNetwork(Action questAction)
	{
		QuestActionDelegate = questAction;

		ShowLoadingAnimation(true, true);

        JSONObject jasonOfAD = new JSONObject();
        jasonOfAD.AddField("cmd", "quest_view_ad");
        jasonOfAD.AddField("id", 0);

        JSONObject jsonParamsOfAD = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamsOfAD);
        }
        //add params
        jasonOfAD.AddField("params", jsonParamsOfAD);

		JSONObject jasonOfQuest = new JSONObject();
		jasonOfQuest.AddField("cmd", "quest_process");
		jasonOfQuest.AddField("id", 1);

		JSONObject jsonParamsOfQuest = new JSONObject();
		// add IDFA
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
			&& Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParamsOfQuest);
		}
		//add params
		jasonOfQuest.AddField("params", jsonParamsOfQuest);

		// Adding without keys turns this JSONObject into an array. The order of Add calls must
		// match the ids, because the reply handler accepts an entry only when its id equals its
		// index.
		JSONObject jsonParamStr = new JSONObject();
        jsonParamStr.Add(jasonOfAD);
		jsonParamStr.Add(jasonOfQuest);

		CallforAdViewQuestByBestHTTP(jsonParamStr.ToString());
	}

	/// <summary>
	/// Only reply entry 1, the quest_process result, is parsed. After that the stored quest
	/// delegate runs once and is cleared, and the loading animation is hidden.
	/// </summary>
	void CallforAdViewQuestByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) => {

			JSONObject json = new JSONObject(response.DataAsText);

			if (json == null)
			{
				SendJsonError(cmd, retry);
			}
			else if (json.list == null)
			{
				SendJsonListError(cmd, retry);
			}

			if (json != null && json.list != null)
			{
				for (var i = 0; i < json.list.Count; i++)
				{
					if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
					{
                        if(i == 0)
                        {
                           
                        }
                        else if (i == 1)
						{
							DataParseForUnity_GameResultForQuest(json.list[i].ToString());
						}
					}
				}
			}
            // The delegate is read when the reply arrives, not when the request is sent. A second
            // quest call made before this reply replaces it, and the first reply then runs the
            // newer one.
            if (QuestActionDelegate != null)
			{
                QuestActionDelegate();
                QuestActionDelegate = null;
    
			}
			ShowLoadingAnimation(false, false);
		}, (errorCode) => {
			Debug.Log("error");
			ShowLoadingAnimation(false, false);
		}, string.Empty);
	}

    /// <summary>
    /// Sends a single "quest_process" with id 0. It shows no loading animation, but the reply
    /// handler still hides it.
    /// </summary>
    public void AskNewQuestForServer()
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "quest_process");
        json.AddField("id", 0);

        JSONObject jsonParam = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParam);
        }
        //add params
        json.AddField("params", jsonParam);

        AskQuestByBestHTTP(json.ToString());
    }

    /// <summary>
    /// Parses reply entry 0 into the quest data and stops. Then, when the lobby is the current
    /// scene and POPUP_STATE is 36, it re-initialises QuestPopup so that it shows the new quests.
    /// </summary>
    void AskQuestByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) => {

            JSONObject json = new JSONObject(response.DataAsText);

            if (json == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (json.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (json != null && json.list != null)
            {
                for (var i = 0; i < json.list.Count; i++)
                {
                    if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
                    {
                        if (i == 0)
                        {
                            DataParseForUnity_GameResultForQuest(json.list[i].ToString());
                            break;
                        }
                    }
                }
            }
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && POPUP_DEFINE.POPUP_STATE == 36){
                PopupSingleton<QuestPopup>.Instance.InitPopup();
            }
                
            ShowLoadingAnimation(false, false);
        }, (errorCode) =>
        {
            Debug.Log("error");
            ShowLoadingAnimation(false, false);
        }, string.Empty);
    }

    /// <summary>
    /// Batches "quest_claim" (id 0), "user_info" (id 1) and "quest_process" (id 2), plus
    /// "honor_double_view_ad" (id 3) when isDouble is set. One reply thus carries the claim result,
    /// the refreshed user data and the new quest state.
    /// </summary>
    public void ClaimQuestForNetwork(string qid, Action questAction, bool isDouble = false)
    {
        QuestActionDelegate = questAction;

        ShowLoadingAnimation(true, true);

		JSONObject jsonOfClaim = new JSONObject();
		jsonOfClaim.AddField("cmd", "quest_claim");
		jsonOfClaim.AddField("id", 0);

		JSONObject jsonParamOfClaim = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamOfClaim);
        }
        // add option
        jsonParamOfClaim.AddField("qid", qid);
        // ad_watch is sent only for the doubled claim; otherwise the key is absent rather than 0.
        if (isDouble) {
            jsonParamOfClaim.AddField("ad_watch", 1);
        }

		//add params

		jsonOfClaim.AddField("params", jsonParamOfClaim);

		JSONObject jsonOfuserInfo = new JSONObject();
		jsonOfuserInfo.AddField("cmd", "user_info");
		jsonOfuserInfo.AddField("id", 1);

		JSONObject jsonParamOfuserInfo = new JSONObject();

		// add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamOfuserInfo);
        }

        // add params
        jsonOfuserInfo.AddField("params", jsonParamOfuserInfo);

		JSONObject jsonOfQuest = new JSONObject();
        jsonOfQuest.AddField("cmd", "quest_process");
        jsonOfQuest.AddField("id", 2);

        JSONObject jsonParamOfQuest = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamOfQuest);
        }
        //add params
        jsonOfQuest.AddField("params", jsonParamOfQuest);

		JSONObject jsonOfHonor = new JSONObject();
        JSONObject jsonParamOfHonor;
        // The honor envelope gets its cmd, id and params only in the isDouble case, and it is
        // added to the batch under the same condition below.
        if (isDouble)
        {
            jsonOfHonor.AddField("cmd", "honor_double_view_ad");
            jsonOfHonor.AddField("id", 3);

            jsonParamOfHonor = new JSONObject();
            // add IDFA
            if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
                && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
            {
                AddDeviceAndVersionAndCAUID(ref jsonParamOfHonor);
            }
            //add params
            jsonOfHonor.AddField("params", jsonParamOfQuest);

        }


        JSONObject jsonParamStr = new JSONObject();
		jsonParamStr.Add(jsonOfClaim);
		jsonParamStr.Add(jsonOfuserInfo);
        jsonParamStr.Add(jsonOfQuest);
        if (isDouble)
        {
            jsonParamStr.Add(jsonOfHonor);
        }

		CallforClaimQuestByBestHTTP(jsonParamStr.ToString());
	}

    /// <summary>
    /// Batches "quest_cancel" (id 0) for qid and "quest_process" (id 1), so the reply carries the
    /// quest list after the cancel. questAction runs once that reply arrives.
    /// </summary>
    public void CancelQuestForNetwork(string qid, Action questAction)
    {
        QuestActionDelegate = questAction;

        ShowLoadingAnimation(true, true);

        JSONObject jsonOfClaim = new JSONObject();
        jsonOfClaim.AddField("cmd", "quest_cancel");
        jsonOfClaim.AddField("id", 0);

        JSONObject jsonParamOfClaim = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamOfClaim);
        }
        // add option
        jsonParamOfClaim.AddField("qid", qid);

        //add params

        jsonOfClaim.AddField("params", jsonParamOfClaim);

        JSONObject jsonOfQuest = new JSONObject();
        jsonOfQuest.AddField("cmd", "quest_process");
        jsonOfQuest.AddField("id", 1);

        JSONObject jsonParamOfQuest = new JSONObject();
        // add IDFA
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParamOfQuest);
        }
        //add params
        jsonOfQuest.AddField("params", jsonParamOfQuest);

        JSONObject jsonParamStr = new JSONObject();
        jsonParamStr.Add(jsonOfClaim);
        jsonParamStr.Add(jsonOfQuest);

        CallforCancelQuestByBestHTTP(jsonParamStr.ToString());
    }


    /// <summary>
    /// Reply entry 1 replaces the user info and entry 2 refreshes the quest data. Entries 0 and 3
    /// are matched but not read. The last argument passes the string "8888_CLAIM_QUEST" to
    /// SendMessage, where most other calls pass an empty string.
    /// </summary>
    void CallforClaimQuestByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) => {

			JSONObject json = new JSONObject(response.DataAsText);

			if (json == null)
			{
				SendJsonError(cmd, retry);
			}
			else if (json.list == null)
			{
				SendJsonListError(cmd, retry);
			}

			if (json != null && json.list != null)
			{
				for (var i = 0; i < json.list.Count; i++)
				{
					if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
					{
						if (i == 1)
						{
							SetUserInfo(json.list[i]["result"]);
						}
                        else if (i == 2)
                        {
                            DataParseForUnity_GameResultForQuest(json.list[i].ToString());
                        }
					}
				}
			}

            if (QuestActionDelegate != null)
			{
                QuestActionDelegate();
				QuestActionDelegate = null;
            }
            ShowLoadingAnimation(false, false);
		}, (errorCode) => {
			Debug.Log("error");
			ShowLoadingAnimation(false, false);
		}, "8888_CLAIM_QUEST");
	}

    /// <summary>
    /// Only reply entry 1, the quest_process result, is parsed. The raw reply and that entry are
    /// also logged. The same "8888_CLAIM_QUEST" string is passed to SendMessage as for claims.
    /// </summary>
    void CallforCancelQuestByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) =>
        {

            JSONObject json = new JSONObject(response.DataAsText);
            Debug.Log("ggg : " + response.DataAsText);

            if (json == null)
            {
                SendJsonError(cmd, retry);
            }
            else if (json.list == null)
            {
                SendJsonListError(cmd, retry);
            }

            if (json != null && json.list != null)
            {
                for (var i = 0; i < json.list.Count; i++)
                {
                    if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
                    {
                        if (i == 1)
                        {
                            Debug.Log("gg : " + json.list[i].ToString());
                            DataParseForUnity_GameResultForQuest(json.list[i].ToString());
                        }
                    }
                }
            }

            if (QuestActionDelegate != null)
            {
                QuestActionDelegate();
                QuestActionDelegate = null;
            }
            ShowLoadingAnimation(false, false);
        }, (errorCode) =>
        {
            Debug.Log("error");
            ShowLoadingAnimation(false, false);
        }, "8888_CLAIM_QUEST");
    }



    /// <summary>
    /// Batches "quest_extra_claim" (id 0), "user_info" (id 1), "user_item" (id 2) and
    /// "quest_process" (id 3). This lets the reward, the user state, the inventory and the quest
    /// list all refresh from one reply.
    /// </summary>
    public void ExtraClaimQuestForNetwork(Action questAction)
	{
		QuestActionDelegate = questAction;

		ShowLoadingAnimation(true, true);

		JSONObject jsonOfClaim = new JSONObject();
		jsonOfClaim.AddField("cmd", "quest_extra_claim");
		jsonOfClaim.AddField("id", 0);

		JSONObject jsonParamOfClaim = new JSONObject();
		// add IDFA
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
			&& Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParamOfClaim);
		}

		//add params

		jsonOfClaim.AddField("params", jsonParamOfClaim);

		JSONObject jsonOfuserInfo = new JSONObject();
		jsonOfuserInfo.AddField("cmd", "user_info");
		jsonOfuserInfo.AddField("id", 1);

		JSONObject jsonParamOfuserInfo = new JSONObject();

		// add IDFA
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
			&& Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParamOfuserInfo);
		}

		// add params
		jsonOfuserInfo.AddField("params", jsonParamOfuserInfo);

		JSONObject jsonOfuserItem = new JSONObject();
		jsonOfuserItem.AddField("cmd", "user_item");
		jsonOfuserItem.AddField("id", 2);

		JSONObject jsonParamOfuserItem = new JSONObject();

		// add IDFA
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
			&& Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParamOfuserItem);
		}

		// add params
		jsonOfuserItem.AddField("params", jsonParamOfuserItem);

		JSONObject jsonOfQuest = new JSONObject();
		jsonOfQuest.AddField("cmd", "quest_process");
		jsonOfQuest.AddField("id", 3);

		JSONObject jsonParamOfQuest = new JSONObject();
		// add IDFA
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
			&& Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{
			AddDeviceAndVersionAndCAUID(ref jsonParamOfQuest);
		}
		//add params
		jsonOfQuest.AddField("params", jsonParamOfQuest);

		JSONObject jsonParamStr = new JSONObject();
		jsonParamStr.Add(jsonOfClaim);
		jsonParamStr.Add(jsonOfuserInfo);
		jsonParamStr.Add(jsonOfuserItem);
		jsonParamStr.Add(jsonOfQuest);

		ExtraCallforClaimQuestByBestHTTP(jsonParamStr.ToString());
	}

	/// <summary>
	/// Sends the request and routes each matching reply entry by index: 0 to the extra reward, 1 to
	/// SetUserInfo, 2 to the inventory rebuild, and 3 to the quest data. Then it runs and clears
	/// the quest delegate.
	/// </summary>
	void ExtraCallforClaimQuestByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, retry) => {

            JSONObject json = new JSONObject(response.DataAsText);

            if (json == null)
			{
				SendJsonError(cmd, retry);
			}
			else if (json.list == null)
			{
				SendJsonListError(cmd, retry);
			}

			if (json != null && json.list != null)
			{
				for (var i = 0; i < json.list.Count; i++)
				{
					if (json.list[i].keys.Contains("result") && json.list[i]["id"].i == i)
					{
						if (i == 1)
						{
							SetUserInfo(json.list[i]["result"]);
						}
						else if (i == 2)
						{
                            // Entry 2 is handled after entry 1 within the same loop, so the item
                            // list is written into the userInfo that SetUserInfo has just stored.
                            JSONObject itemList = json.list[i]["result"];
                            if (userInfo.myItemList == null)
                            {
                                userInfo.myItemList = new List<MyItem_Json>();
                            }
                            // The inventory is rebuilt in full rather than merged. For example, a
                            // result holding three items leaves exactly three MyItem_Json entries,
                            // in reply order, before CheckInGameItem sees them.
                            userInfo.myItemList.Clear();
                            for (int j = 0; j < itemList.list.Count; j++)
                            {
                                userInfo.myItemList.Add(ParseMyItem(itemList.list[j]));
                            }
                            CheckInGameItem(userInfo.myItemList);
                        }
						else if (i == 3)
						{
							DataParseForUnity_GameResultForQuest(json.list[i].ToString());
                        } 
                        else if (i == 0){
                            // Unlike entries 2 and 3, only the "result" object is passed on, so
                            // ExtraQuestResult_Json is mapped from the reward body itself.
                            JSONObject json_r = json.list[i]["result"];
							DataParseForUnity_ExtraQuestReward(json_r.ToString());
                                
						}
					}
				}
			}

			if (QuestActionDelegate != null)
			{
				QuestActionDelegate();
				QuestActionDelegate = null;

			}
			ShowLoadingAnimation(false, false);
		}, (errorCode) => {
			Debug.Log("error");
			ShowLoadingAnimation(false, false);
		}, "8888_EXTRA_CLAIM");
	}
    #endregion

}
