/*
 * Defines the serializable shapes that server replies are parsed into, plus the part of
 * NetworkManager that builds command requests and turns the replies into callbacks or Rx streams.
 * Each request is a JSON object with a cmd, an id and a params object, and a batch puts several
 * such objects into one JSON array. One path sends through Post, which adds a timeout, retries and
 * catch handlers that turn any failure into a reply whose first entry has success false; Request
 * and the Req methods built on it wrap that in Observable.Create. The other path sends through
 * proxy.SendMessage with explicit success and failure callbacks. Some welcome-back calls keep
 * their callbacks in fields that the request and its reply handler share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using BestHTTP;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// A reply wrapper that pairs a success flag with a ResultObj payload.
/// </summary>
[System.Serializable]
public class Items
{
    public bool success = false;
    public ResultObj result = null;
}

#region [[user info]]
/// <summary>
/// The player profile as the server sends it. Wherever this type is filled from JSON by name, each
/// field name doubles as a reply key, so renaming a field drops that value.
/// </summary>
[System.Serializable] public class UserInfo_Jons
{
    public string fb_uid = null;
    public int game_level = 0;
    public int game_level_tbox = 0;    
    public int star_point = 0;
    public int gold_star_point = 0;
    public int crystal_star_point = 0;
    public int life = 0;
    public int coin = 0;
    public int league_honor_point = 0;
    public int leagueRank = 0;

    public string fb_imgsrc = null;
    
    public string fname = null;
    public string name = null;
    public int life_remain_time = 0;
    public int life_once_received = 0;

    public List<MyItem_Json> myItemList = null;

    /// <summary>
    /// for Statistics
    /// </summary>
    public int pay_count = 0;
    public int pay_price = 0;
    public int is_new = 0; //True = 1 , #false = 0
    public int reg_since_ago = 0;
    public int last_pay_since_ago = 0;
    public int last_login_since_ago = 0;
    public string reg_date;
    public int first_fail_level = 0;
    public int first_pay_level = 0;
    public int first_login_level = 0; //# pre_step_level
    public int connect_count = 0;
    public int game_success_count = 0;
    public int game_fail_count = 0;
    public int game_again_count = 0;
    public int game_again_success_count = 0;
    public int game_again_fail_count = 0;
    public int total_play = 0;

    //# for Tutorial
    public int move_once_received = 0;

    // # VIP Challenge
    public string vip_grade;
    /// <summary>
    /// Starts as the text "none" rather than null, so an unfilled profile still has a non-null id
    /// string.
    /// </summary>
    public string ca_uid = "none";

    // # Champ League
    public int league_type = -1;

    /// <summary>
    /// vip_grade arrives as text. Null, the literal "null" and an empty string all mean not VIP.
    /// Any other text is parsed as an integer and a grade above zero counts, so "2" gives true and
    /// "0" gives false. Text that is not an integer makes Int32.Parse throw.
    /// </summary>
    public bool IsVIP()
    {
        if(vip_grade == null || vip_grade == "null" || vip_grade == string.Empty)
        {
            return false;
        }
        else if(System.Int32.Parse(vip_grade) > 0)
        {
            return true;
        }

        return false;
    }
}
#endregion

#region [[my item]]
/// <summary>
/// One owned item, given as an item id and a count. UserItemHandler rebuilds the list of these from
/// a user_item reply.
/// </summary>
[System.Serializable] public class MyItem_Json
{
    public int iid = 0; 
    public int item_cnt = 0;
}
#endregion

#region [[Item List]]
/// <summary>
/// A shop entry for an item with up to three bundle offers, each made of a count, a price and a
/// sale rate. Bundle 1 spells its rate field saleRate while bundles 2 and 3 use sale_rate, and each
/// spelling must match its reply key.
/// </summary>
[System.Serializable] public class ItemList_Json
{
    public int iid = 0;
    public int item_type = 0;
    public string name = null;
    public string item_desc = null;
    public int unlock_level = 0;
    public int bundle_1_cnt = 0;
    public int bundle_1_price = 0;
    public int bundle_1_saleRate = 0;
    public int bundle_2_cnt = 0;
    public int bundle_2_price = 0;
    public int bundle_2_sale_rate = 0;
    public int bundle_3_cnt = 0;
    public int bundle_3_price = 0;
    public int bundle_3_sale_rate = 0;
    public int time_limit = 0;
}
#endregion

#region [[Coin List]]
/// <summary>
/// A coin pack offer whose sale_rate and life_time are kept as plain ints.
/// </summary>
[System.Serializable] public class CoinList_Json
{
    public int cid = 0;
    public string name = null;
    public int coin = 0;
    public int price = 0;
    public int tag = 0;
    public int sale_rate = 0;
    public int life_time = 0;
}
[System.Serializable]
public class CoinSaleList_Json
{
    public int cid = 0;
    public string name = null;
    public int coin = 0;
    public int ori_coin = 0;
    public int price = 0;
    public int tag = 0;
    public string sale_text = null;
}
/// <summary>
/// The texts and image source for a coin sale notice, with its remaining time as an int.
/// </summary>
[System.Serializable]
public class CoinSaleInfo_Json
{
    public string subject_text;
    public string cont_imgsrc;
    public string content_text;
    public string content_value;
    public string btn_text;
    public int remain_time;
}
#endregion

#region [[Life List]]
[System.Serializable]
public class LifList_json
{
    public int iid = 0;
    public int life_cnt = 0;
    public int price = 0;
}
#endregion

//---------------------------------------------------------------------------------
#region [[Message Info]]
[System.Serializable] public class MessageInfo_Json
{
    public int mid = 0;
    public int message_type = 0; //gift = 0, gift-accept = 1
    public int message_form = 0;
    public string sender;
    public string fb_uid;
    public string name;
    public string fname;
    public string sender_cid;
    public string sender_c_name;
    public string sender_c_emblem;
    public string reg_date;
}
#endregion
//---------------------------------------------------------------------------------

#region [[option info]]
[System.Serializable] public class OptionInfo_List
{
    public int oid = 0;
    public string option_id;
    public string option_value;
}
#endregion

#region [[Game Option]]
/// <summary>
/// Has the same three fields as OptionInfo_List: a numeric id and an option id/value pair kept as
/// text.
/// </summary>
[System.Serializable]
public class GameOptionInfo_List
{
    public int oid = 0;
    public string option_id;
    public string option_value;
}
#endregion

#region [[Hint Info]]
/// <summary>
/// Hint data that applies from min_level to max_level. hint_order stays raw text for the caller to
/// split.
/// </summary>
[System.Serializable]
public class HintInfo_Json
{
    public int min_level = 0;
    public int max_level = 0;
    public string hint_order;
    public int hid = 0;
}
#endregion

#region [[tutorial Info]]
/// <summary>
/// A single tutorial step. Coordinates, move positions and start points stay raw strings, and the
/// flag-like values such as is_action are ints.
/// </summary>
[System.Serializable]
public class TutorialInfo_Json
{
    public int location = 0;
    public int gid = 0;
    public int order = 0;
    public string text_key;
    public string text_location;
    public string coordination;
    public string move_position;
    public string start_block_point;
    public int arrow_index = 0;
    public int character_index = 0;
    public int is_action = 0;
    public int item_index = 0;
    public string boomerang_coord;
    public int tile_mode = 0;
}
#endregion

#region [[Tool Tip Info]]
/// <summary>
/// target_level is text while more_level and less_level are ints, so a tooltip can name levels
/// directly or give a range.
/// </summary>
[System.Serializable]
public class ToolTipInfo_Json
{
    public int tid = 0;
    public int type = 0;
    public string target_level;
    public int more_level = 0;
    public int less_level = 0;
}
#endregion

#region [[Ranking info]]
/// <summary>
/// Ranking entries for one game id.
/// </summary>
[System.Serializable] public class GameRankList
{
    public int gid = 0;
    public List<GameRank_Json> ranking = null;    
    /// <summary>
    /// Treats a null list and an empty list alike, so callers need only this one check before they
    /// read ranking.
    /// </summary>
    public bool IsRankingDataExist()
    {
        if (ranking == null || ranking.Count == 0)
            return false;
        return true;
    }
}
/// <summary>
/// Equality and ordering use different keys. Two entries are equal when ca_uid matches, while
/// sorting compares rank. So List.Sort orders by ascending rank, and Contains or IndexOf find a
/// player by ca_uid.
/// </summary>
[System.Serializable] public class GameRank_Json : System.IEquatable<GameRank_Json> ,System.IComparable<GameRank_Json>
{
    public int rank;
    public string ca_uid = null;
    public string fb_uid = null;
    public string best_score = null;
    public int star_point = 0;
    public int nBestScore = 0;
    
    //같으면 true를 반환하고 , 다르면 false를 변환합니다.
    public bool Equals(GameRank_Json rank)
    {
        if (rank == null)
            return false;
        GameRank_Json rankJson = rank as GameRank_Json;
        if (rankJson == null)
            return false;
        else
            return Equals(ca_uid, rankJson.ca_uid);
    }
    // 같으면 0을 , 우측값이 크면 -1 , 좌측값이 크면 1 을
    //반환합니다.
    public int CompareTo(GameRank_Json rank)
    {
        // A null other entry sorts before this one. Otherwise the ranks compare as ints, so rank 3
        // against rank 7 gives -1.
        if (rank == null)
            return 1;

        else
            return this.rank.CompareTo(rank.rank);
    }

}
#endregion

#region [[Game Info]]
/// <summary>
/// Board layout fields shared by the four stage info types below. Every layout part stays a raw
/// string.
/// </summary>
[System.Serializable]
public class GameInfoBase_Json
{
    public int gid = 0;
    public string block_data = null;
    public string tile_data = null;
    public string drop_rate = null;
    public string block_data_add = null;
    public string collect_data = null;
    public string fence_data = null;
    public string tile_collect = null;
    public int game_mode = 0;
}
/// <summary>
/// A main stage adds three star thresholds, move counts and the random data string to the shared
/// layout.
/// </summary>
[System.Serializable]
public class GameInfo_Json : GameInfoBase_Json
{
    public string random_data = null;
    public int star_point_1 = 0;
    public int star_point_2 = 0;
    public int star_point_3 = 0;
    public int moves = 0;
    public int moves_crystal = 0;
    public bool is_drop = false;
}
[System.Serializable]
public class SubGameInfo_Json : GameInfoBase_Json
{
    public int order = 0;
    public bool is_drop = false;
}
/// <summary>
/// Unlike GameInfo_Json, this carries one star_point instead of three thresholds and has no crystal
/// move count.
/// </summary>
[System.Serializable]
public class tBoxGameInfo_Json : GameInfoBase_Json
{
    public string random_data = null;
    public int star_point = 0;    
    public int moves = 0;    
    public bool is_drop = false;
}
[System.Serializable]
public class tBoxSubGameInfo_Json : GameInfoBase_Json
{
    public int order = 0;
    public bool is_drop = false;
}

#endregion
#region [[Quest Info]]
[System.Serializable]
public class QuestBasicInfo_Json
{
    public float newQuestRemainTime;
    public int quest_status_code; //#-1 = data acess error, #0= quest al ready, #1 feild user
    public string quest_status_message;
    public int ad_available_cnt = 0;
    public string no_more_quest;
    public int quest_cancel_able_cnt;
}
[System.Serializable]
public class QuestExtraInfo_Json
{
    public int extraGoalNum = 0;
    public int extraGoalProcess = 0;
}
/// <summary>
/// Has the same fields as QuestInfo_Json except q_cancelable.
/// </summary>
[System.Serializable]
public class NewQuest_Json
{
    public string qid;
    public string q_name;
    public string q_script;
    public int q_order;
    public int q_type;
    public int q_goal;
    public int q_goal_num;
    public int process_value;
    public int q_limit_level_s;
    public int q_limit_level_e;
    public int q_activation;
    public int q_reward_1;
    public int q_reward_1_num;
}
//# 퀘스트 플래이 가능한 상태
[System.Serializable]
public class QuestInfo_Json 
{
    public string qid;
    public string q_name;
    public string q_script;
    public int q_order;
    public int q_type;
    public int q_goal;
    public int q_goal_num;
    public int  process_value;
    public int q_limit_level_s;
    public int q_limit_level_e;
    public int q_activation;
    public int q_reward_1;
    public int q_reward_1_num;
    public int q_cancelable;
}
#endregion
#region [[One Clear Info]]
[System.Serializable]
public class OneClearStepReward_Json
{
    public int step;
    public string reward_ids;
    public string reward_values;
}
/// <summary>
/// Holds the one-clear rewards as a list with one entry per step.
/// </summary>
[System.Serializable]
public class OneClearRewardInfo_Json
{
    public List<OneClearStepReward_Json> oneClearRewardInfo = null;
    
}
#endregion
#region [[League]]
[System.Serializable]
public class LeagueRewardInfo_Json
{
    public int league_type = 0;
    public int rank = 0;
    public int reward_1 = 0;
    public int reward_1_num = 0;
    public int reward_2 = 0;
    public int reward_2_num = 0;
}
[System.Serializable]
public class LeagueHonorInfo_Json
{
    public int clear_type = 0;
    public int honor_point = 0;
}

[System.Serializable]
public class LeagueResultInfo_Json
{
    public int league_type = 0;
    public int rank_s = 0;        // #start
    public int rank_e = 0;        // #end
    public int league_result = 0; //#0 = normal ,#1 = up ,#2 = down
}

[System.Serializable]
public class LeaguInfo_Json
{
    public int join_league = 0;     //#0 = not, #1 = exe
}
#endregion
#region [[package list info]]
/// <summary>
/// Holds up to eight bundled items as fixed id and count field pairs rather than a list, so a ninth
/// item would need new fields matching new reply keys.
/// </summary>
[System.Serializable]
public class PackageList_Json
{
    public int pid;
    public int package_type;
    public string name;
    public int coin = 0;
    public int price;
    public int unlock_level;
    public int reg_since_ago;
    public int unlimit_life_time = 0;
    public int bundle_1_id;
    public int bundle_1_cnt;
    public int bundle_2_id;
    public int bundle_2_cnt;
    public int bundle_3_id;
    public int bundle_3_cnt;
    public int bundle_4_id;
    public int bundle_4_cnt;
    public int bundle_5_id;
    public int bundle_5_cnt;
    public int bundle_6_id;
    public int bundle_6_cnt;
    public int bundle_7_id;
    public int bundle_7_cnt;
    public int bundle_8_id;
    public int bundle_8_cnt;
    public int discountrate_tag;
    public string target_group_name;
}
#endregion

[System.Serializable]
public class MothersEventInfo_Json
{
    public string pack_flag;
    public int pack_quit_remain_time;
    public int pack_remain_time;
}

#region [[OneClear Info]]
[System.Serializable]
public class OneClearInfo_Json
{
    public int oneClearStep;
    /// <summary>
    /// The field name must match the reply key exactly as spelled, here and in JsonOneClearStatus.
    /// </summary>
    public int oneClearReainTime;
}

#endregion


#region [[ Notice info ]]
/// <summary>
/// A notice with up to three rewards, each an id and count pair. is_activate and is_force are ints,
/// not bools.
/// </summary>
[System.Serializable]
public class NoticeInfo_Json
{
    public int nid;
    public int is_activate;
    public int is_force;
    public int reward_1;
    public int reward_1_num;
    public int reward_2;
    public int reward_2_num;
    public int reward_3;
    public int reward_3_num;
    public int remain_time = 0;
    public string top_title;
    public string desc_title;
    public string desc;
    public string desc_img_src;
}
#endregion

#region One Clear
[Serializable]
public class JsonOneClearStatus
{
    public bool available;
    public int step;    
    public int oneClearReainTime;
}

/// <summary>
/// Wraps a reply code, with the one-clear status nested under ev_oneclear_result.
/// </summary>
[Serializable]
public class JsonOneClearResult
{
    public int code;
    public JsonOneClearStatus ev_oneclear_result;
}
#endregion

public partial class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// Numeric outcome categories. SUCCESS is 0 and the four failure kinds run from 1 to 4.
	/// </summary>
	public enum NETWORK_ERROR_CODE
	{
		SUCCESS = 0,
		ERROR = 1,
		EMPTY_RESPONSE = 2,
		JSON_PARSING_FAILED = 3,
		RESULT_FAILED = 4,
	}

	static string netLogDir = "/Users/sample/downloads/";
	static string URL_IP_API = "https://pro.ip-api.com/json/?fields=49155&key=YOUR_IP_API_KEY";

	/// <summary>
	/// The shape of a reply that carries status, country and countryCode fields.
	/// </summary>
	public class ipAPIData
	{
		public string status;
		public string country;
		public string countryCode;
	}

  /// <summary>
  /// Fetches the push settings and hands the first reply entry, as a JSON string, to
  /// IosPushManager. A null value leaves the manager untouched. The error handler is empty because
  /// ReqIosPushSetting turns failures into null values rather than errors.
  /// </summary>
  public void GetIOSPush()
  {
    var jsonObservable = this.ReqIosPushSetting();

    jsonObservable.Subscribe(
      resultJson => {
        if (resultJson != null)
          IosPushManager.Instance.UpdateValue(resultJson.ToString());
      },
      e => {
      }
    );
  }
  #region Ios Push
  /// <summary>
  /// Sends one get_push_setting command with empty params and a timeout of -1, which
  /// WithErrorHandling reads as connectionTimeout plus timeout. It emits the first reply entry only
  /// when that entry has a true success field, and null otherwise, then completes. Errors from
  /// Request become a logged null, so subscribers never see OnError.
  /// </summary>
  private IObservable<JSONObject> ReqIosPushSetting()
  {
    return Observable.Create<JSONObject>(observer =>
    {
      var jsonReq = new JSONObject();

      jsonReq.AddField("cmd", "get_push_setting");
      jsonReq.AddField("id", 0);

      var jsonReqParams = new JSONObject();
      jsonReq.AddField("params", jsonReqParams);

      NetworkManager.Instance.Request(jsonReq, -1.0F).Subscribe(
        result =>
        {
          bool success = false;
          if (result != null && result.list != null && result.list.Count > 0 && result.list[0] != null)
          {
            var retResult = result.list[0];
            if (retResult.keys!= null && retResult.keys.Contains("success"))
            {
              success = (bool)retResult["success"];
            }
          }

          if (success)
            observer.OnNext(result.list[0]);
          else
            observer.OnNext(null);
          observer.OnCompleted();
        },
        e =>
        {
          Debug.LogError(e.Message);
          observer.OnNext(null);
          observer.OnCompleted();
        }
      );

      // Disposing does nothing, so unsubscribing does not cancel a request that has already been
      // sent.
      return Disposable.Create(() => { });
    });
  }
  #endregion
  #region Low Level Post with Modern RX
  /// <summary>
  /// Posts the request and returns its parsed reply, falling back to serverURL when url is null or
  /// empty. Failures arrive as an error JSON value rather than through OnError.
  /// </summary>
  public IObservable<JSONObject> Post(JSONObject request, float reqTimeOut = -1.0F, string url = null)
  {
    var result = WithErrorHandling(PostWWW(request, url), reqTimeOut);

    // 동일 리퀘스트에 대해서는 캐시를 공유하도록
    return result;
  }
  /// <summary>
  /// Sends the whole request JSON as one form field named commands. Share lets concurrent
  /// subscriptions reuse one POST instead of each starting its own.
  /// </summary>
  IObservable<WWW> PostWWW(JSONObject request, string url = null)
  {
    var requestJsonStr = request.ToString();
    var form = new WWWForm();
    form.AddField("commands", requestJsonStr);

    var result = ObservableWWW.PostWWW(String.IsNullOrEmpty(url) ? serverURL : url, form).Share();

    return result;
  }
  #endregion
  #region WWW With ErrorHandling
  /// <summary>
  /// Turns a raw WWW stream into a parsed JSON stream that does not end in OnError. A reqTimeOut of
  /// -1 means connectionTimeout plus timeout, so 5 plus 10 gives 15 seconds; any other value,
  /// including 0, is taken as seconds. Timeout sits before Retry, so an attempt that times out is
  /// retried according to the retry setting before the TimeoutException reaches Catch.
  /// </summary>
  IObservable<JSONObject> WithErrorHandling(IObservable<WWW> source, float reqTimeOut = -1.0F)
  {
    double TimeOutSpan = reqTimeOut != -1.0F ? reqTimeOut : (connectionTimeout + timeout);

    IObservable<JSONObject> result = null;

    var baseRequest = source
      .Timeout(System.TimeSpan.FromSeconds(TimeOutSpan))
      .Retry(retry)
      .Select(www => www.text)
      .Select(text =>
      {
        var jsonData = new JSONObject(text, -2, false, false);

        return jsonData;
      })
      .Catch<JSONObject, System.TimeoutException>(
        e =>
        {
          Debug.LogError("[Net] TimeoutException : " + e);
          return Observable.Return(GenerateErrorJson(e));
        }
      )
      .Catch<JSONObject, UniRx.WWWErrorException>(
        e =>
        {
          Debug.LogError("[Net] WWWErrorException : " + e);
          return Observable.Return(GenerateErrorJson(e));
        }
      );

    // The outer catch handles every remaining exception type the same way.
    // PublishLast().RefCount() runs the chain once and gives its last value to each subscriber.
    result = baseRequest.Catch<JSONObject, Exception>(
      exception =>
      {
        Debug.LogError("[Net] Exception : " + exception);
        return Observable.Return(GenerateErrorJson(exception));
      }
    ).PublishLast().RefCount();

    return result;
  }

  /// <summary>
  /// 에러발생시, 처리를 응답처리에서 담당하는 부분을 이전시키기 위해 만들어진 함수
  /// </summary>
  private JSONObject GenerateErrorJson(Exception e)
  {
    var result = new JSONObject();
    var status = new JSONObject();
    status.AddField("success", false);
    result.Add(status);

    return result;
  }
  #endregion

  #region Welrolin Happiness Function
  /// <summary>
  /// Sends get_welrolin_happiness through proxy.SendMessage with the shared retry and timeout
  /// settings. It reports null when the reply has no list or the send fails.
  /// </summary>
  public void ReqWelrolinHappiness(System.Action<RawGetWelrolinHappiness> OnResult)
	{
		JSONObject request = new JSONObject();
		request.SetCMD("get_welrolin_happiness");
		var parameters = new JSONObject();
		parameters.SetCAUID();
		request.AddField("params", parameters);

		proxy.SendMessage(serverURL, request.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			JSONObject jsonData = new JSONObject(response.DataAsText, -2, false, false);
			if (jsonData == null || jsonData.list == null)
			{
				OnResult(null);
				return;
			}

			// The first reply entry must carry "happinessInfo". That object is parsed into
			// RawGetWelrolinHappiness. A parse failure or transport failure gives null.
			RawGetWelrolinHappiness rawData = JsonUtility.FromJson<RawGetWelrolinHappiness>(jsonData.list[0].GetField("happinessInfo").ToString());
			OnResult(rawData);
			return;
		}, (result) =>
		{
			Debug.LogError("get_welrolin_happiness FAILED");
			OnResult(null);
			return;
		});
	}
	/// <summary>
	/// Reports the happinessGids text of the first reply entry. An empty reply or a failed send
	/// gives null.
	/// </summary>
	public void ReqWelrolinHappinessStart(System.Action<string> OnResult)
	{
		JSONObject request = new JSONObject();
		request.SetCMD("set_welrolin_happiness_start");
		var parameters = new JSONObject();
		parameters.SetCAUID();
		request.AddField("params", parameters);

		proxy.SendMessage(serverURL, request.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			JSONObject jsonData = new JSONObject(response.DataAsText, -2, false, false);
			if (jsonData == null || jsonData.list == null || jsonData.list.Count == 0)
			{
				OnResult(null);
				return;
			}

			string gidsRaw = jsonData.list[0].GetField("happinessGids").str;
			OnResult(gidsRaw);
			return;
		}, (result) =>
		{
			Debug.LogError("get_welrolin_happiness FAILED");
			OnResult(null);
			return;
		});
	}
	/// <summary>
	/// Reports true only when the first reply entry has a code field whose text parses to 200. A
	/// missing code, an empty reply or a failed send gives false.
	/// </summary>
	public void ReqSetWelrolinHappiness(System.Action<bool> OnResult)
	{
		JSONObject request = new JSONObject();
		request.SetCMD("set_welrolin_happiness_reward");
		var parameters = new JSONObject();
		parameters.SetCAUID();
		request.AddField("params", parameters);

		proxy.SendMessage(serverURL, request.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			JSONObject jsonData = new JSONObject(response.DataAsText, -2, false, false);
			if (jsonData == null || jsonData.list == null || jsonData.list.Count == 0 || !jsonData.list[0].HasField("code"))
			{
				OnResult(false);
				return;
			}

			// The code is read from its str text with Int32.Parse, which throws if that text is
			// not an integer.
			int retCode = System.Int32.Parse(jsonData.list[0].GetField("code").str);
			OnResult(retCode == 200);
			return;
		}, (result) =>
		{
			Debug.LogError("get_welrolin_happiness FAILED");
			OnResult(false);
			return;
		});
	}
	//------------------------------------------------------------------------------
	public class ResultAmazonChallengeInfo
	{
		public int is_new_member = 0;
		public string start_date;
		public string end_date;
		public int remain_time = 0;

		public int is_reward_treasurehunt = 0;
		public int is_reward_level100 = 0;
		public int is_reward_level30 = 0;

		public int id = 0;
	}

	public class ResultAmazonProductRemainInfo
	{
		public int treasurehunt_remain = 0;
		public int level100_remain = 0;
		public int level30_remain = 0;
	}

	public class ResultAmazonRewardInfo
	{
		public string reward_notification_url;
	}

	//------------------------------------------------------------------------------
	[System.Serializable]
	public class ReqB2G1BonusResult
	{
		public bool success = false;
		public int code = 0;
		public int id = 0;
	}
	//------------------------------------------------------------------------------
	#region Champ League
	[System.Serializable]
	public class ChampCheckRewardResult
	{
		/// <summary>
		/// Kept as text, not bool, so callers compare whatever value the reply sends.
		/// </summary>
		public string reward_available = null;
		public int league_rank = 0;
		public int league_point = 0;

		public int reward_1_num = 0;
		public int reward_1_value = 0;

		public int reward_2_num = 0;
		public int reward_2_value = 0;

		public List<ChampLeague.RankInfo> rankInfo;

		public string message = null;
	}

	[System.Serializable]
	public class ChampCheckResult
	{
		public string league_id = null;
		public string league_available = null;
		public int remain_time = 0;
		public string join_available = null;
		public string join_league_id = null;
		public string league_level = null;
		public string message = null;

		public List<ChampLeague.RankInfo> prev_rank_info;
	}

	[System.Serializable]
	public class ChampJoinResult
	{
		public bool success = false;
		public string message = null;
	}
	//------------------------------------------------------------------------------

	#endregion

	#region IconMissionInfoResult
	[System.Serializable]
	public class MissionInfoResult
	{
		public int ev_id = 0;
		public int mid = 0;
		public int type = 0;
		public int goalCount = 0;
		public int currentCount = 0;
		public int rewardID = 0;
		public int rewardCount = 0;
		public string clear_date = null;
	}

	/// <summary>
	/// Holds event-wide data plus one MissionInfoResult per mission. completeRewardID and
	/// completeRewardCount sit beside the per-mission rewards.
	/// </summary>
	[System.Serializable]
	public class EventMissionInfoResult
	{
		public int ev_id = 0;
		public int remain_time = 0;
		public int completeRewardID = 0;
		public int completeRewardCount = 0;
		public string key_desc = null;

		public List<MissionInfoResult> missions;
	}

	[System.Serializable]
	public class EventMissionProgressResult
	{
		public bool success = false;
		public string result = null;
		public int id = 0;
	}
	#endregion

	#region Piggy Bank Info
	[System.Serializable]
	public class PiggyBankInfoResult
	{
		public int code = 0;
		public int piggyNum = 0;
		public int piggyEachCoin = 0;
		public int piggyNeedCoin = 0;
		public int piggySavedCoin = 0;
	}
	#endregion 

    #region Generic System
    /// <summary>
    /// A minimal shape for replies where only the success flag matters. Any reply entry can be read
    /// through it, and JsonUtility skips the other keys.
    /// </summary>
    public class BaseResult
	{
		public bool success = false;
	}
    #endregion

	#region Get Welrolin Happiness Info
	/// <summary>
	/// Parsed from the happinessInfo object in ReqWelrolinHappiness. The gid lists stay raw
	/// strings, and the rewards come as one entry per step with five reward slots.
	/// </summary>
	[System.Serializable]
	public class RawGetWelrolinHappiness
	{
		public int code;
		public string happinessGids;
		public string happinessRewardedGids;
		public int happinessRemainTime;
		public List<RawHappinessRewardInfo> happinessRewardInfo;
	}

	[System.Serializable]
	public class RawHappinessRewardInfo
	{
		public int step;
		public int reward_1;
		public int reward_1_num;
		public int reward_2;
		public int reward_2_num;
		public int reward_3;
		public int reward_3_num;
		public int reward_4;
		public int reward_4_num;
		public int reward_5;
		public int reward_5_num;
	}
	#endregion
	#endregion

	#region [[Welcomeback info]]
	/// <summary>
	/// A callback type that receives a loaded Texture2D.
	/// </summary>
	public delegate void ResponseImgDelegate(Texture2D img);

	//# set welcomeback reward
	public IObservable<bool> ReqSetWelcomebackReward()
	{
		// Sends set_ev_welcomeback_reward as a single request object rather than a batch array. It
		// emits true only when the first reply entry reads success true through BaseResult; a null
		// reply or a null first entry gives false. Each path emits once and then completes.
		return Observable.Create<bool>(observer =>
		{
			JSONObject request = new JSONObject();
			request.AddField("cmd", "set_ev_welcomeback_reward");
			request.AddField("id", 1);

			JSONObject paramsField = new JSONObject();
			paramsField.SetCAUID();
			request.AddField("params", paramsField);

			// Post turns transport failures into an error JSON whose first entry has success
			// false, so those failures land in the false branch below.
			var postObservable = Singleton<NetworkManager>.Instance.Post(request);
			postObservable.Subscribe(
			  json =>
			  {
				if (!json.IsNull && json.list[0] != null)
				{
					var result = JsonUtility.FromJson<BaseResult>(json.list[0].ToString());
					if(result.success)
					{
					  observer.OnNext(true);
					}
					else
					{
					  observer.OnNext(false);
					}
				}
				else
				{
				  observer.OnNext(false);
				}

				observer.OnCompleted();
			  }
			);
			
			return Disposable.Create(() => { });
		});
	}

	//# Noticeinfo
	public IObservable<bool> ReqNotice(int nid)
	{
		// Claims the reward for notice nid and, in the same POST, fetches fresh user info and
		// items. The three commands go as one array with ids 0, 1 and 2, and the reply entries are
		// read back in that order, so at least three entries are needed.
		return Observable.Create<bool>(observer =>
		{
			//# 유저 응모 정보
			JSONObject request1 = new JSONObject();
			request1.AddField("cmd", "set_notice_reward");
			request1.AddField("id", 0);

			JSONObject paramsField1 = new JSONObject();
			paramsField1.SetCAUID();
			paramsField1.AddField("nid", nid);
			request1.AddField("params", paramsField1);


			//# user info
			JSONObject request2 = new JSONObject();
			request2.AddField("cmd", "user_info");
			request2.AddField("id", 1);

			JSONObject paramsField2 = new JSONObject();
			paramsField2.SetCAUID();
			request2.AddField("params", paramsField2);



			//# user item
			JSONObject request3 = new JSONObject();
			request3.AddField("cmd", "user_item");
			request3.AddField("id", 2);

			JSONObject paramsField3 = new JSONObject();
			paramsField3.SetCAUID();
			request3.AddField("params", paramsField3);
			
			JSONObject request = new JSONObject();
			request.Add(request1);
			request.Add(request2);
			request.Add(request3);

			var postObservable = Singleton<NetworkManager>.Instance.Post(request);
			postObservable.Subscribe(
				json =>
				{
				if (!json.IsNull && json.list != null && json.list.Count > 2)
				{
					var noticeJson = json.list[0];
					var userInfoJson = json.list[1];
					var userItemJson = json.list[2];

					if (noticeJson != null &&
						userInfoJson != null &&
						userInfoJson.list != null &&
						userItemJson != null &&
						userItemJson.list != null)
					{
						// The profile and items are refreshed from each entry's result field only
						// after the notice claim succeeds, so a refused claim leaves local data as
						// it was.
						if (NoticeHandler(noticeJson) == true)
						{
							// response success
							UserInfoHandler(userInfoJson["result"]);
							UserItemHandler(userItemJson["result"]);
							observer.OnNext(true);	//success
							observer.OnCompleted();
						}
					}
				}
				observer.OnNext(false);
				observer.OnCompleted();
			});

			return Disposable.Create(() => { });
		});
	}

	/// <summary>
	/// Reads only the success flag of the notice entry.
	/// </summary>
	private bool NoticeHandler(JSONObject json)
	{
		var result = JsonUtility.FromJson<BaseResult>(json.ToString());

		return result.success;
	}

	#endregion    

	/// <summary>
	/// Applies a user_info result through SetUserInfo. It returns false without changing anything
	/// when the result, its list or the current userInfo is missing.
	/// </summary>
	private bool UserInfoHandler(JSONObject json)
	{
		if (json == null || json.list == null || userInfo == null)
			return false;

		SetUserInfo(json);
		return true;
	}

	/// <summary>
	/// Replaces the owned item list as a whole. The list is cleared, refilled in reply order with
	/// one ParseMyItem result per entry, and then passed to CheckInGameItem. A reply with an empty
	/// list clears all owned items.
	/// </summary>
	private bool UserItemHandler(JSONObject json)
	{
		if (json == null || json.list == null)
		{
			return false;
		}

		// The list is created on first use so that the Clear call below has a list to work on.
		if (userInfo.myItemList == null)
		{
			userInfo.myItemList = new List<MyItem_Json>();
		}

		userInfo.myItemList.Clear();

		for (var i = 0; i < json.list.Count; i++)
			userInfo.myItemList.Add(this.ParseMyItem(json.list[i]));

		CheckInGameItem(userInfo.myItemList);

		return true;
	}

	/// <summary>
	/// Posts jsonReq and re-emits the reply, turning a reply that parses to JSON null into OnError.
	/// Post already converts transport failures into an error JSON, so those arrive here as values,
	/// not errors.
	/// </summary>
	public IObservable<JSONObject> Request(JSONObject jsonReq, float reqTimeOut = -1.0F)
	{
		return Observable.Create<JSONObject>(observer =>
		{
			var postObservable = Singleton<NetworkManager>.Instance.Post(jsonReq, reqTimeOut);
			postObservable.Subscribe(
				json =>
				{
					if (!json.IsNull)
					{
						observer.OnNext(json);
					}
					else
					{
						observer.OnError(new System.Exception("Json is NULL"));
					}
					observer.OnCompleted();
				},
				e =>
				{
					observer.OnError(e);
				}
			);
			return Disposable.Create(() => { });
		});
	}

	#region [[Welcomeback Over 7days]]
	/// <summary>
	/// 숨격유저 보상을 받을 수 있는 지 확인
	/// </summary>
	public void GetWelcomebackOver7daysInfo(System.Action handler, System.Action failAction)
	{
		// The reply and failure handlers read these fields. A second call made before the first
		// reply replaces them, and both replies then use the newest pair.
		OnSuccessWelcomeBack7DayInfo = handler;
		OnFailWelcomeBack7DayInfo = failAction;

		JSONObject jsonReq = new JSONObject();
		jsonReq.AddField("cmd", "get_dormant_info");
		jsonReq.AddField("id", 0);

		var paramsField = new JSONObject();
		paramsField.SetCAUID();
		jsonReq.AddField("params", paramsField);

		// Sent as a one-element batch array, so the entry for this command comes back as list[0].
		JSONObject jsonReq_tl = new JSONObject();
		jsonReq_tl.Add(jsonReq);

		proxy.SendMessage(serverURL, jsonReq_tl.ToString(), this.retry, connectionTimeout, timeout, OnResultWelcomebackOver7DaysInfo, OnFailWelcomeBack);
	}

	/// <summary>
	/// errorId is not used. Any send failure runs the stored fail callback if one is set.
	/// </summary>
	private void OnFailWelcomeBack(int errorId)
	{
		if (OnFailWelcomeBack7DayInfo != null)
		{
			OnFailWelcomeBack7DayInfo();
		}
	}

	/// <summary>
	/// A reply that is not JSON or has no list reports the error, sets
	/// isResonseWelcomebackOver7days in GameGlobalData and runs the fail callback. Otherwise the
	/// result is parsed only when it is neither empty nor "[]". The success callback runs in either
	/// case, so an empty result still counts as success.
	/// </summary>
	private void OnResultWelcomebackOver7DaysInfo(BestHTTP.HTTPResponse response, string cmd, int retry)
	{
		JSONObject jsonData = new JSONObject(response.DataAsText, -2, false, false);

		if (jsonData == null)
		{
			SendJsonError(cmd, retry);

			GameGlobalData.isResonseWelcomebackOver7days = true;

			if (OnFailWelcomeBack7DayInfo != null)
			{
				OnFailWelcomeBack7DayInfo();
			}
		}
		else if (jsonData.list == null)
		{
			SendJsonListError(cmd, retry);

			GameGlobalData.isResonseWelcomebackOver7days = true;

			if (OnFailWelcomeBack7DayInfo != null)
			{
				OnFailWelcomeBack7DayInfo();
			}
		}
		else
		{
			string jsonContents = jsonData.list[0].GetField("result").ToString();

			if (jsonContents != "[]" && !String.IsNullOrEmpty(jsonContents))
			{
				DataParseForUnity_WelcomebackOver7Days(jsonContents);
			}

			if (OnSuccessWelcomeBack7DayInfo != null)
			{
				OnSuccessWelcomeBack7DayInfo();
			}
		}
	}

	/// <summary>
	/// Sends set_claim_dormant as a one-element batch, logs the raw reply text and reports what
	/// JSONObjectExtend.HasSuccess returns for the parsed reply. A null parse or a failed send
	/// gives false.
	/// </summary>
	public void SendClaimWelcomebackOver7Days(System.Action<bool> OnResult)
	{
		JSONObject jsonReq = new JSONObject();
		jsonReq.AddField("cmd", "set_claim_dormant");
		jsonReq.AddField("id", 0);

		var paramsField = new JSONObject();
		paramsField.SetCAUID();
		jsonReq.AddField("params", paramsField);

		JSONObject jsonReq_tl = new JSONObject();
		jsonReq_tl.Add(jsonReq);

		proxy.SendMessage(serverURL, jsonReq_tl.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
		{
			JSONObject jsonData = new JSONObject(response.DataAsText, -2, false, false);
			Debug.Log(response.DataAsText);

			if (jsonData == null)
			{
				OnResult(false);
				return;
			}

			OnResult(JSONObjectExtend.HasSuccess(jsonData));
		}, (result) =>
		{
			Debug.LogError("set_claim_dormant FAILED");
			OnResult(false);
			return;
		});
	}
	#endregion
}
