/*
 * Static helpers shared across the game: Unix-time and countdown formatting, number formatting,
 * item and reward lookups, timed buff and inventory grants, UI and effect prefab creation,
 * scene-dependent popup blockers, and store purchase bookkeeping. Most methods read or write state
 * owned by other singletons, mainly NetworkManager.userInfo, LifeManager and GameGlobalData. The
 * class's own shared state is a static StringBuilder reused by the formatting methods, a
 * dictionary caching loaded UI prefabs, and a scratch array for booster counts. Purchase tracking
 * expects SetCoinPurchaseInfo or SetPackagePurchaseInfo to run before the matching failure method,
 * because the failure path only acts while GameGlobalData.coinPurchaseInfo is set.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using UnityEngine.UI;

using TPObject;

public partial class GameUtils : Singleton<GameUtils>
{
    #region EffectBlockType
    #endregion
    #region prefabList
    /// <summary>
    /// Effect prefab names are held as readonly instance fields, so callers read them through the
    /// singleton instance rather than as static constants.
    /// </summary>
    public readonly string PREFAB_EFFECT_MOVER = "EffectMover";
    public readonly string PREFAB_DUMMY_BLOCK = "DummyBlock";




    /// <summary>
    /// Effect shown when ordinary blocks are matched and removed.
    /// </summary>
    public readonly string PREFAB_BASIC_BLOCK_MATCH = "FX_BlockCrush";
    
    public readonly string PREFAB_BASIC_BLOCK_HINT = "FX_Hint";
    public readonly string PREFAB_BLOCK_SPECIAL_GLOW = "FX_BlockSpecialGlow";


    /// <summary>
    /// The 2x2 set splits its visual into creation, action, tail and final burst prefabs, each
    /// named separately.
    /// </summary>
    public readonly string PREFAB_BLOCK_2X2_CREATION = "FX_Block2x2Creation";
    public readonly string PREFAB_BLOCK_2X2_ACTION = "FX_Block2x2ActionA";
    public readonly string PREFAB_BLOCK_2X2_ACTION_TAIL = "FX_Block2x2ActionTail";
    public readonly string PREFAB_BLOCK_2X2_ACTION_BOOM = "FX_Block2x2Boom";


    /// <summary>
    /// Rocket effects come as a centre prefab plus separate left and right variants for creation
    /// and for action.
    /// </summary>
    public readonly string PREFAB_ROCKET_CREATION = "FX_BlockRocketCreation";
    public readonly string PREFAB_ROCKET_CREATION_LEFT = "FX_BlockRocketCreationL";
    public readonly string PREFAB_ROCKET_CREATION_RIGHT = "FX_BlockRocketCreationR";

    public readonly string PREFAB_ROCKET_ACTION = "FX_BlockRocketAction";
    public readonly string PREFAB_ROCKET_ACTION_LEFT = "FX_BlockRocketActionL";
    public readonly string PREFAB_ROCKET_ACTION_RIGHT = "FX_BlockRocketActionR";
    public readonly string PREFAB_ROCKET_TRAIL = "FX_BlockRocetTail";
    

    /// <summary>
    /// TNT has a single creation prefab but per-colour action prefabs in two stages, A and B, one
    /// field for each of seven colours.
    /// </summary>
    public readonly string PREFAB_TNT_CREATION = "FX_BlockTNTCreation";
    
    public readonly string PREFAB_TNT_ACTION_BOOM = "FX_BlockTNTActionBoom";
    public readonly string PREFAB_TNT_ACTION_A_RED = "FX_BlockTNTActionAR";
    public readonly string PREFAB_TNT_ACTION_A_ORANGE = "FX_BlockTNTActionAO";
    public readonly string PREFAB_TNT_ACTION_A_YELLOW = "FX_BlockTNTActionAY";
    public readonly string PREFAB_TNT_ACTION_A_GREEN = "FX_BlockTNTActionAG";
    public readonly string PREFAB_TNT_ACTION_A_BLUE = "FX_BlockTNTActionAB";
    public readonly string PREFAB_TNT_ACTION_A_VIOLET = "FX_BlockTNTActionAV";
    public readonly string PREFAB_TNT_ACTION_A_PINK = "FX_BlockTNTActionAP";
    public readonly string PREFAB_TNT_ACTION_B_RED = "FX_BlockTNTActionBR";
    public readonly string PREFAB_TNT_ACTION_B_ORANGE = "FX_BlockTNTActionBO";
    public readonly string PREFAB_TNT_ACTION_B_YELLOW = "FX_BlockTNTActionBY";
    public readonly string PREFAB_TNT_ACTION_B_GREEN = "FX_BlockTNTActionBG";
    public readonly string PREFAB_TNT_ACTION_B_BLUE = "FX_BlockTNTActionBB";
    public readonly string PREFAB_TNT_ACTION_B_VIOLET = "FX_BlockTNTActionBV";
    public readonly string PREFAB_TNT_ACTION_B_PINK = "FX_BlockTNTActionBP";

    /// <summary>
    /// Turtle creation is split per colour, while its action uses only the two shared A and B
    /// prefabs below.
    /// </summary>
    public readonly string PREFAB_TURTLE_CREATION_RED = "FX_BlockTurtleCreationR";
    public readonly string PREFAB_TURTLE_CREATION_ORANGE = "FX_BlockTurtleCreationO";
    public readonly string PREFAB_TURTLE_CREATION_YELLOW = "FX_BlockTurtleCreationY";
    public readonly string PREFAB_TURTLE_CREATION_GREEN = "FX_BlockTurtleCreationG";
    public readonly string PREFAB_TURTLE_CREATION_BLUE = "FX_BlockTurtleCreationB";
    public readonly string PREFAB_TURTLE_CREATION_VIOLET = "FX_BlockTurtleCreationV";
    public readonly string PREFAB_TURTLE_CREATION_PINK = "FX_BlockTurtleCreationP";
    
    public readonly string PREFAB_TURTLE_ACTION_A = "FX_BlockTurtleActionA";
    public readonly string PREFAB_TURTLE_ACTION_B = "FX_BlockTurtleActionB";

    /// <summary>
    /// Wild block effects cover creation, action, the connecting line, the ready state and the
    /// final burst.
    /// </summary>
    public readonly string PREFAB_WILD_CREATION = "FX_BlockWildCreation";
    public readonly string PREFAB_WILD_ACTION_A = "FX_BlockWildActionA";
    public readonly string PREFAB_WILD_LINE = "FX_BlockWildLine";
    public readonly string PREFAB_WILD_READY = "FX_BlockReady";
    public readonly string PREFAB_WILD_BOOM = "FX_BlockWildBoom";

    //------------------------------------------ BOOSTER
    public readonly string PREFAB_ROCKLET_ROCKETACTionA = "FX_BlockRocketxRocketActionA";
    /// <summary>
    /// Combination effects, named after the pair of special blocks whose combination they show.
    /// </summary>
    public readonly string PREFAB_ROCKLET_ROCKETACTionB = "FX_BlockRocketxRocketActionB";
    public readonly string PREFAB_ROCKLET_ROCKETACTionR = "FX_BlockRocetxRocetActionR";
    public readonly string PREFAB_TNT_TURTLE_A = "FX_BlockTNTxTurtleAction";
    public readonly string PREFAB_ROCKLET_TURTLEACTion = "FX_BlockRocketxTurtleAction";
    public readonly string PREFAB_ROCKLET_TURTLEACTionL = "FX_BlockRocketxTurtleActionL";
    public readonly string PREFAB_ROCKLET_TURTLEACTionR = "FX_BlockRocketxTurtleActionR";
    public readonly string PREFAB_TNT_TNT_A = "FX_BlockTNTxTNTAction";
    public readonly string PREFAB_TNT_TNT_B = "FX_BlockTNTxTNTActionBoom";
    public readonly string PREFAB_TURTLE_TURTLE = "FX_BlockTurtlexTurtleAction";
    
    /// <summary>
    /// Effect for the in-game one-try feature, kept apart from the block and combination sets.
    /// </summary>
    public readonly string PREFAB_ONE_TRY_IN_GAME = "FX_OneTryIngame";
    //-------------------------------------------
    #endregion

    private const int ID_PUNCH_GUN = 2;
    /// <summary>
    /// Item IDs looked up in the player's item list; the getters below use 6 and 7 for the UFO and
    /// turtle counts but 37 and 39 for their unlock checks.
    /// </summary>
    private const int ID_SHOVEL = 3;
    private const int ID_DART = 4;
    private const int ID_NET_GUN = 5;
    private const int ID_UFO = 6;
    private const int ID_STOP_TURTLE = 7;
    private const int ID_MOVE_MINUS_1 = 8;
    /// <summary>
    /// Scissors use the same ID for both the count and the lock check.
    /// </summary>
    private const int ID_SCISSORS = 15;
    private const int ID_USE_UFO = 37;
    private const int ID_USE_TURTLE = 39;

    /// <summary>
    /// Protected so only the class itself and derived types can construct it, leaving instance
    /// creation to the singleton base.
    /// </summary>
    protected GameUtils()
    {
    }

    #region 컨버팅시간
    //Unix타임, UTC변환 
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// DateTime subtraction compares ticks without converting Kind, so the result is seconds since
	/// the Unix epoch only when value holds a UTC time; fractions are truncated by the int cast.
	/// </summary>
	public static int ConvertToTimestamp(DateTime value)
	{
		// The int cast holds seconds until early 2038, when the count passes int.MaxValue.
		return (int)(value - Epoch).TotalSeconds;
	}
    /// <summary>
    /// Whole hours since the epoch, truncated, under the same UTC expectation as
    /// ConvertToTimestamp.
    /// </summary>
    public static int ConvertToTimestampHours(DateTime value)
    {
        return (int)(value - Epoch).TotalHours;
    }
	
    /// <summary>
    /// Returns a float, which keeps about seven significant digits, so present-day second counts
    /// are rounded to a coarse step rather than kept to the second.
    /// </summary>
    public static float ConvertToTimestampDouble(DateTime value)
    {
        return (float)(value - Epoch).TotalSeconds;
    }
    /// <summary>
    /// Inverse of the timestamp conversions: adds the seconds to the UTC epoch; ToUniversalTime
    /// leaves a UTC-kind value unchanged, so the result stays UTC.
    /// </summary>
    public static System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        System.DateTime dtDateTime = Epoch;
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
        return dtDateTime;
    }

    /// <summary>
    /// 1970년01월01일 0시0분0초 부터 현재 UTC 시간까지를 sec로 환산
    /// </summary>
    ///
    public static int POSIX()
    {
        // The epoch here has unspecified Kind, but subtraction ignores Kind, so this gives the
        // same count as ConvertToTimestamp(DateTime.UtcNow).
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }
    #endregion

    #region 조건이 만족하는 시간이 흐를때까지 무한 반복

    /// <summary>
    /// Coroutine that finishes only after Action has returned true on consecutive frames for more
    /// than delay seconds; any false resets the timer to zero.
    /// </summary>
    public static IEnumerator WaitFor(Func<bool> Action, float delay)
    {
        // Uses unscaled time, so pausing through Time.timeScale does not stop the wait from
        // counting.
        float time = 0;
        while (time <= delay)
        {
            // Example with delay 1: true for 0.6 s, one false frame, then true again means the
            // count restarts and needs a further full second.
            if (Action())
                time += Time.unscaledDeltaTime;
            else
                time = 0;
            // Yields one frame per check, so Action is polled exactly once per frame.
            yield return null;
        }
    }    

    #endregion  

    /// <summary>
    /// Formats with strCurrencyHeader, which groups thousands: 1234567 becomes "1,234,567" using
    /// the current culture's group separator.
    /// </summary>
    public static string GetCurrencyNumberString(int number)
    {
        // Clears the shared tempStringBuilder first, since other formatting methods reuse it;
        // ToString returns a new string, so the result stays valid after later calls.
        tempStringBuilder.Length = 0;
        tempStringBuilder.AppendFormat(strCurrencyHeader, number);
        return tempStringBuilder.ToString();
    }

    /// <summary>
    /// Unsigned overload so values above int.MaxValue keep the same grouped format.
    /// </summary>
    public static string GetCurrencyNumberString(uint number)
    {
        tempStringBuilder.Length = 0;
        tempStringBuilder.AppendFormat(strCurrencyHeader, number);
        return tempStringBuilder.ToString();
    }


    /// <summary>
    /// In-place Fisher-Yates shuffle: each pass swaps the last unshuffled slot with a random slot
    /// at or before it, then shrinks the range by one.
    /// </summary>
    public static void Shuffle<T>(IList<T> list)
    {
        // A null list is ignored; lists of zero or one element skip the loop and stay unchanged.
        if (list == null)
            return;

        int n = list.Count;
        // A fresh System.Random per call, separate from UnityEngine.Random, so shuffles do not
        // consume or depend on Unity's random sequence.
        System.Random rng = new System.Random();
        while (n > 1)
        {
            // Next(0, n) already returns 0 to n-1, so the modulo leaves k unchanged.
            int k = (rng.Next(0, n) % n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }        
    }
    //숫자 문자열에 세 자리마다 , 를 넣어줌
	public static string SetCommaText(int _num)
	{
        // Builds the grouped string by hand instead of with a format string; the result is
        // independent of culture settings.
        string sNumber = _num.ToString(); 
		char[] numc = sNumber.ToCharArray();
		
		int j = 0;

        StringBuilder sb = new StringBuilder();
        // Walks the digits from right to left, prepending each one; j counts digits already
        // placed.
        for (int i = numc.Length - 1; i >= 0; i--)
        {
            // Before every third placed digit a comma is prepended: 1234567 gives 7,6,5 then ",",
            // 4,3,2 then ",", 1, i.e. "1,234,567".
            if (j > 0 && j % 3 == 0)
            {
                sb.Insert(0, ",");
            }

            sb.Insert(0, numc[i]);
            j += 1;
        }

        string result = sb.ToString();

        return result;
    }
    // 00:00:00 형태로 시,분,초 표시
    public static string MakeHourTimeString(int restTime)
    {
        // Integer division truncates: 3725 s gives 62 minutes and 1 hour.
        int restMinutes = (int)(restTime / 60);
        int hour = (int)(restMinutes / 60);

        // Minutes and seconds wrap at 60 but hours do not wrap at 24, so 90000 s formats as
        // "25:00:00".
        int min = restMinutes % 60;
        int sec = restTime % 60;

        // D2 pads to at least two digits; the 3725 example becomes "01:02:05".
        string total_hour = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
       
         
        return total_hour;
    }

    /// <summary>
    /// Maps a 1-based level to a 1-based stage of 15 levels: levels 1 to 15 give stage 1, 16 to 30
    /// give stage 2.
    /// </summary>
    public static int LevelToStage(int level)
    {
        int stage = (int)(level / 15) + 1;
        // Multiples of 15 close the stage they are in: level 15 first computes 15/15+1 = 2, then
        // drops back to 1.
        if (level % 15 == 0)
            stage -= 1;
        return stage;
    }

    public static int GetPlayerHoursSinceLastSession()
    {
        // The saved value is a DateTime in ToBinary form stored as a decimal string.
        string last_time = Singleton<LocalDataManager>.Instance.GetLastSessionTime();
        // 저장된 값이 없을 경우 계산하지 않는다
        if (!String.IsNullOrEmpty(last_time))
        {
            // Convert.ToInt64 throws FormatException if the stored text is not a valid integer.
            DateTime lastSessionTime = DateTime.FromBinary(Convert.ToInt64(last_time));
            DateTime now = DateTime.UtcNow;
            // Compared against UtcNow, so the stored time is expected to be UTC.
            TimeSpan timeDiff = now - lastSessionTime;
            // 시간 계산 오류에 대한 사후 방편
            if (timeDiff.TotalHours < 0)
                return -101;

            // Truncated to whole hours; 47.9 hours returns 47.
            return (int)(timeDiff.TotalHours);
        }

        // -100 means no saved session time, kept distinct from -101 for a negative difference so
        // callers can tell the two apart.
        return -100;
    }

    /// <summary>
    /// Same flow as the hour version, but measured in whole days with the same -100 and -101 codes.
    /// </summary>
    public static int GetPlayerDaysSinceLastSession()
    {
        string last_time = Singleton<LocalDataManager>.Instance.GetLastSessionTime();
        // 저장된 값이 없을 경우 계산하지 않는다
        if (!String.IsNullOrEmpty(last_time))
        {
            DateTime lastSessionTime = DateTime.FromBinary(Convert.ToInt64(last_time));
            DateTime now = DateTime.UtcNow;
            TimeSpan timeDiff = now - lastSessionTime;
            // 시간 계산 오류에 대한 사후 방편
            if (timeDiff.TotalDays < 0)
                return -101;

            // Truncation means 1.99 days returns 1.
            return (int)(timeDiff.TotalDays);
        }

        return -100;
    }
    
    /// <summary>
    /// 앱 이벤트 용 UID를 반환한다 
    /// </summary>    
    /// <returns></returns>
    public static string GetAppEventPlayerUID()
    {
        // N/A 일 경우 서버와 통신을 하지 못했음을 예측 할 수 있음
        string _uid = "N/A";

        // CA UID 타입인 경우
        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
        {
            // Guest players are identified by the locally stored CA UID with a "GUEST-" prefix; if
            // that is null or empty the "N/A" default is kept.
            string _ca_uid = Singleton<LocalDataManager>.Instance.GetCAUID();
            if (!string.IsNullOrEmpty(_ca_uid))
            {
                // "GUEST-xxxxx" 형태로 넘김
                _uid = string.Format("GUEST-{0}", _ca_uid);
            }
            
        }
        else // 페이스북 UID 타입인 경우
        {
            // Logged-in Facebook players use the fb_uid from the server user info with an "FB-"
            // prefix, whether or not that value is filled.
            _uid = string.Format("FB-{0}", Singleton<NetworkManager>.Instance.userInfo.fb_uid);

        }

        return _uid;
    }

    /// <summary>
    /// Any nonzero pay_count, including a negative one, reports "YES".
    /// </summary>
    public static string GetAppEventPayCount()
    {
        return (Singleton<NetworkManager>.Instance.pay_count != 0) ? "YES" : "NO";
    }

    /// <summary>
    /// Infinite life is reported as -1 instead of a heart count, so event consumers can tell it
    /// from a real count of zero.
    /// </summary>
    public static int GetAppEventCurrentLife()
    {
        return (Singleton<LifeManager>.Instance.isFreeLife == 1) ? -1 : Singleton<LifeManager>.Instance.GetCurrentHeartCount();
    }

    /// <summary>
    /// Three-letter English weekday in UTC, which may differ from the player's local day near
    /// midnight.
    /// </summary>
    public static string GetAppEventNowDayOfWeek()
    {
        string result = string.Empty;
        System.DateTime now = System.DateTime.UtcNow;
        // The switch covers all seven DayOfWeek values, so the empty default is never returned.
        switch (now.DayOfWeek)
        {
            case DayOfWeek.Monday:
                result = "MON";
                break;
            case DayOfWeek.Tuesday:
                result = "TUE";
                break;
            case DayOfWeek.Wednesday:
                result = "WED";
                break;
            case DayOfWeek.Thursday:
                result = "THU";
                break;
            case DayOfWeek.Friday:
                result = "FRI";
                break;
            case DayOfWeek.Saturday:
                result = "SAT";
                break;
            case DayOfWeek.Sunday:
                result = "SUN";
                break;
        }

        return result;
    }

    /// <summary>
    /// Minutes are not capped at an hour; durations of an hour or more show minute totals larger
    /// than 59. Shares tempStringBuilder with the other formatters.
    /// </summary>
    public static string SecToMinSec(int rawSec)
    {
        int minute = rawSec / GameConstant.ONE_MINUTE;
        int sec = rawSec % GameConstant.ONE_MINUTE;

        tempStringBuilder.Length = 0;
        tempStringBuilder.AppendFormat("{0:D2}:{1:D2}", minute, sec);

        return tempStringBuilder.ToString();
    }

    /// <summary>
    /// Splits seconds into days, hours, minutes and seconds by repeated division and remainder with
    /// the GameConstant unit sizes.
    /// </summary>
    public static string SecToDHMS(int rawSec)
    {
        int day = rawSec / GameConstant.ONE_DAY;        
        rawSec %= GameConstant.ONE_DAY;

        int hour = rawSec / GameConstant.ONE_HOUR;
        rawSec %= GameConstant.ONE_HOUR;

        int minute = rawSec / GameConstant.ONE_MINUTE;
        int sec = rawSec % GameConstant.ONE_MINUTE;

        tempStringBuilder.Length = 0;

        // 1일 이상일 경우일수까지 반환, 이하일경우 시:분:초로 반환
        if(day > 0)
            tempStringBuilder.AppendFormat("{0}D {1:D2}:{2:D2}:{3:D2}", day, hour, minute, sec);
        else
            tempStringBuilder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", hour, minute, sec);

        return tempStringBuilder.ToString();
    }

    /// <summary>
    /// Drops the remaining seconds entirely, so the minute value is truncated, not rounded; hours
    /// are not capped at a day.
    /// </summary>
    public static string SecToHM(int rawSec)
    {
        int hour = rawSec / GameConstant.ONE_HOUR;
        rawSec %= GameConstant.ONE_HOUR;        
        int minute = rawSec / GameConstant.ONE_MINUTE;
        
        tempStringBuilder.Length = 0;
        tempStringBuilder.AppendFormat("{0:D2}:{1:D2}", hour, minute);

        return tempStringBuilder.ToString();
    }

    /// <summary>
    /// Whole hours only, truncated, with "Hour" appended and no space, whatever the count.
    /// </summary>
    public static string SecToHour(int rawSec)
    {
        int hour = rawSec / GameConstant.ONE_HOUR;

        tempStringBuilder.Length = 0;
        tempStringBuilder.AppendFormat("{0}Hour", hour);

        return tempStringBuilder.ToString();
    }

    /// <summary>
    /// Reads UtcNow twice, so across an hour boundary the hour and minute can come from different
    /// instants.
    /// </summary>
    public static string GetAppEventNowTime()
    {
        int hour;
        hour = System.DateTime.UtcNow.Hour;

        int minute = System.DateTime.UtcNow.Minute;
        // 30분 단위로 정규화 한다.
        if (minute >= 30)
            minute = 30;
        else
            minute = 0;

        // Minutes collapse into two buckets: 14:47 UTC gives "14:30" and 14:12 gives "14:00".
        return string.Format("{0:D2}:{1:D2}", hour, minute);
    }

    /// <summary>
    /// Same half-hour bucketing as GetAppEventNowTime but on the device's local clock.
    /// </summary>
    public static string GetAppEventNowLocalTime()
    {
        int hour;
        hour = System.DateTime.Now.Hour;

        int minute = System.DateTime.Now.Minute;
        // 30분 단위로 정규화 한다.
        if (minute >= 30)
            minute = 30;
        else
            minute = 0;

        return string.Format("{0:D2}:{1:D2}", hour, minute);
    }
    /// <summary>
    /// Adds one to the stored game_level, so the returned value is one above what userInfo holds.
    /// </summary>
    public static int GetAppEventHighestLevel()
    {
        return Singleton<NetworkManager>.Instance.userInfo.game_level + 1;
    }
    public static string GetAppEventHighestStage()
    {
        // Uses the same 15-level stage split as LevelToStage, with the position inside the stage
        // running 1 to 15.
        int highestLevel = GetAppEventHighestLevel();
        int stage = GameUtils.LevelToStage(highestLevel);
        int level = highestLevel % 15;
        // A remainder of 0 is the last level of the stage: level 30 gives stage 2, level 15,
        // formatted "02-15"; level 31 gives "03-1".
        if (level == 0)
            level = 15;

        return string.Format("{0:D2}-{1}", stage, level);
    }
    // CA UID 이용 조건을 체크
    public static bool IsValidCAUID(string cauid)
    {
        // Rejects null, empty and the two reserved GameConstant values; any other string counts as
        // valid, with no format check.
        if (string.IsNullOrEmpty(cauid) || GameConstant.EMPTY_CA_UID == cauid || GameConstant.OFF_CA_UID == cauid)
            return false;
        return true;
    }
    /// <summary>
    /// 팝업 Blocker 가 들어갈 수 있는 인게임,로비,로그인 씬을 분석하여 대상 Blocker 를 on/off
    /// </summary>
    /// <param name="bShow"></param>
    public static void ShowPopupBlocker(bool bShow)
    {
        // Lobby and in-game scenes each have their own blocker object; every other scene, not only
        // login, falls back to the Login blocker.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(bShow);
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(bShow);
        else
            Singleton<Login>.Instance.Blocker.SetActive(bShow);
    }

    /// <summary>
    /// 팝업 Blocker 가 들어갈 수 있는 인게임,로비,로그인 씬을 분석하여 대상 Blocker 의 order 정보를 리턴
    /// </summary>
    /// <returns></returns>
    public static int GetBlockerOrderInLayer()
    {
        // Mirrors the scene choice of ShowPopupBlocker, so the order returned belongs to the same
        // blocker that method toggles; the blocker must carry a Canvas component.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            return Singleton<Lobby>.Instance.PopupBlocker.GetComponent<Canvas>().sortingOrder;
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            return Singleton<GameManager>.Instance.popUpBlocker.GetComponent<Canvas>().sortingOrder;
        else
            return Singleton<Login>.Instance.Blocker.GetComponent<Canvas>().sortingOrder;
    }
    /// <summary>
    /// 현재 씬이 로비씬 인지 체크 하여 리턴
    /// </summary>
    /// <returns></returns>
    public static bool IsLobbyScene()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            return true;
        return false;
    }
    /// <summary>
    /// 사용자의 게임 레벨과 클라이언트 에서 제공하는 MaxLevel 과 비교를 하여 bool을 리턴
    /// </summary>
    /// <returns></returns>
    public static bool IsUserReachedMaxLevel()
    {
        // Strictly greater, so a game_level equal to GameMaxLevel is not yet counted as reached.
        return Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.GameMaxLevel ? true : false;
    }

    #region 게임내에서 자주쓰는 것들을 정리해보았습니다. 사용법은 하단 주석을 확인하시면 됩니다.

    /// <summary>
    /// 명시한 UI 프리팹을 로드하고 생성 합니다.
    /// 겔럭시류, 네트와 관련 된 것들이 주로 대상.
    /// UI 재활용을 위해 한 개만 로드 하였음.
    /// </summary>
    /// <typeparam name="T"> 생성 할 UI </typeparam>
    /// <param name="prefabName"> 로드 할 UI 의 프리팹 명칭</param>
    /// <returns> 지정된 UI 세팅 값 </returns>
    public static T CreateUI<T>(string prefabName) where T : MonoBehaviour
    {
        // Only the loaded prefab is cached; each call still instantiates a new copy.
        GameObject _prefab = null;

        // 이미 생성한 프리팹 이라면 불러옴
        if (dicUIPrefabPool.TryGetValue(prefabName, out _prefab) == false)
        {
            // 프리팹 로드
            _prefab = AssetManager.LoadUI(prefabName);
            // Null 체크
            if (_prefab != null)
            {
                // 생성된 프리팹을 담아둘 풀
                dicUIPrefabPool.Add(prefabName, _prefab);
            }
        }

        // A failed load is never added to the pool, so the next call with the same name tries
        // AssetManager.LoadUI again.
        if (_prefab != null)
        {
            GameObject _instance = GameObject.Instantiate(_prefab);

            if (_instance == null)
                return null;

            // Returns null if the instance has no component of type T; the instantiated object
            // still stays in the scene.
            return _instance.GetComponent<T>();
        }
        else
        {
            Debug.LogError("[TP UI] Create UI failed!! - " + prefabName);
        }

        return null;
    }
    
    /// <summary>
    /// Unlike CreateUI there is no prefab cache here: every call asks AssetManager.LoadFX again,
    /// then instantiates.
    /// </summary>
    public static GameObject CreateFX(string prefabName)
    {
        GameObject _prefab;

        // 프리팹 로드
        _prefab = AssetManager.LoadFX(prefabName);

        if (_prefab != null)
        {
            return GameObject.Instantiate(_prefab);
        }
        else
        {
            // On a failed load the error is logged and null returned, so callers must handle a
            // missing effect.
            Debug.LogError("[TP FX] Create FX failed!! - " + prefabName);
        }

        return null;
    }
    /// <summary>
    /// 아이템 IID 를 넘겨 아이템 아이콘 이미지를 받아옴
    /// </summary>
    /// <param name="iid"></param>
    /// <returns></returns>
    public static Sprite GetItemIcon(int iid)
    {
        // Defaults to icon slot 0, which is also the slot for iid 1.
        int iconIndex = 0;

        // IDs 1 to 8 map to slots 0 to 7; later slots group several IDs that share one icon.
        if (iid == 1)
            iconIndex = 0;
        else if (iid == 2)
            iconIndex = 1;
        else if (iid == 3)
            iconIndex = 2;
        else if (iid == 4)
            iconIndex = 3;
        else if (iid == 5)
            iconIndex = 4;
        else if (iid == 6)
            iconIndex = 5;
        else if (iid == 7)
            iconIndex = 6;
        else if (iid == 8)
            iconIndex = 7;
        // 무브추가
        else if (iid == 9 || iid == 22)
            iconIndex = 8;
        // 하트무한
        else if (iid == 10 || iid == 11 || iid == 12)
            iconIndex = 9;
        else if (iid == 15)
            iconIndex = 10;
        // 거북이
        else if (iid == 16 || iid == 18 || iid == 20)
            iconIndex = 11;
        // 우주선
        else if (iid == 17 || iid == 19 || iid == 21)
            iconIndex = 12;

        else
            Debug.LogErrorFormat("[ERROR] Critical Error item icon for iid[{0}] is not exist!!", iid);

        // Unknown IDs only log an error, so they fall through with slot 0 and show the iid 1 icon
        // instead of failing.
        return Singleton<ImageManager>.Instance.ItemIconImage[iconIndex];
    }

    /// <summary>
    /// 일주일 리그 보상 ID 를 획득 한 아이템 ID 로 바꾸어 리턴
    /// </summary>
    /// <param name="rewardID"> 리그에 있는 rewardID </param>
    /// <returns> 획득 한 아이템 ID</returns>
    public static int LeagueRewardIDToEarnItemImageIndex(int rewardID)
    {
        // Maps league reward IDs to item image indices; the mapping is not ordered, e.g. reward 6
        // gives 4 and reward 9 gives 1.
        if (2 == rewardID)
            return 6;
        else if (3 == rewardID)
            return 7;
        else if (4 == rewardID)
            return 8;
        else if (5 == rewardID)
            return 9;
        else if (6 == rewardID)
            return 4;
        else if (7 == rewardID)
            return 5;
        else if (8 == rewardID)
            return 3;
        else if (9 == rewardID)
            return 1;
        else if (15 == rewardID)
            return 10;

        // Unknown reward IDs log an error and return -1, which callers must not use as an array
        // index.
        Debug.LogError("[League] Can't find image for rewrad id : " + rewardID);
        return -1;
    }

    /// <summary>
    /// 넘겨 받은 보상 갯수가 30분 미만이거나 코인일 때는 x 곱하기 형태로, 1시간 미만이면 분 단위로, 그 이상이면 시간 단위로 text 를 리턴
    /// </summary>
    /// <param name="rewardCount"></param>
    /// <param name="isCoin"></param>
    /// <returns></returns>
    public static string RewardCountToString(int rewardCount, bool isCoin = false)
    {
        // 30분 미만이거나 isCoin 이 true 일때
        if (rewardCount < 1800 || isCoin)
        {
            // Below 1800, or whenever isCoin is set, the value is shown as a plain multiplier such
            // as "x5".
            return "x" + rewardCount;
        }
        // 1시간 미만이면 분단위로 리턴
        else if (rewardCount < 3600)
        {
            // From 1800 up to 3599 the count is read as seconds and shown in whole minutes: 2700
            // gives "45min".
            int _minuteProcess = rewardCount / 60;
            return _minuteProcess + "min";
        }
        // 시간단위로 리턴
        else
        {
            // From 3600 up, whole hours truncated: 7200 gives "2hr" and 5400 gives "1hr".
            return (rewardCount / 60 / 60) + "hr";
        }
    }    
    
    /// <summary>
    /// Extends infinite life by sec. Returns early if no LifeManager instance is available, so
    /// calls made before it exists are dropped.
    /// </summary>
    public static void SetInfinityLife(int sec)
    {
        if (Singleton<LifeManager>.Instance == null)
            return;

        // An active infinite life is extended by adding to the remaining time instead of
        // restarting it.
        if (Singleton<LifeManager>.Instance.isFreeLife == 1)
        {
            // 기존에 무한 하트가 있다면 추가해 줌
            Singleton<LifeManager>.Instance.freeFeedTime += sec;
        }
        else
        {
            // 없다면 초기화 후 획득시간 만큼 지정
            Singleton<LifeManager>.Instance.InitLifeTick();
            // InitLifeTick runs before the flag is set and the time added; freeFeedTime is then
            // added to, so its value after InitLifeTick is the base the new time builds on.
            Singleton<LifeManager>.Instance.isFreeLife = 1;
            Singleton<LifeManager>.Instance.freeFeedTime += sec;
        }
    }
    /// <summary>
    /// Grants count of an item: the grouped timed-buff IDs add count to the matching LifeManager
    /// duration, and every other ID adds to the owned item stack.
    /// </summary>
    public static void EarnItemByIID(int iid, int count)
    {
        // iid 0 is treated as empty and does nothing.
        if (iid == 0)
            return;

        // 하트 무한
        if (iid == 10 || iid == 11 || iid == 12)
        {
            // Same extend-or-start pattern as SetInfinityLife; count is used as the duration to
            // add.
            if (Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                // 기존에 무한 하트가 있다면 추가해 줌
                Singleton<LifeManager>.Instance.freeFeedTime += count;
            }
            else
            {
                // 없다면 초기화 후 획득시간 만큼 지정
                Singleton<LifeManager>.Instance.InitLifeTick();
                Singleton<LifeManager>.Instance.isFreeLife = 1;

                Singleton<LifeManager>.Instance.freeFeedTime += count;
            }
        }
        // 거북이 
        else if (iid == 16 || iid == 18 || iid == 20)
        {
            // Turtle buff: an active buff is extended; otherwise InitTurtleTick runs before the
            // flag and time are set.
            if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            {
                // 기존에 버프가 있다면 추가해 줌
                Singleton<LifeManager>.Instance.TurtleBuffTime += count;
            }
            else
            {
                // 없다면 초기화 후 획득시간 만큼 지정
                Singleton<LifeManager>.Instance.InitTurtleTick();
                Singleton<LifeManager>.Instance.isTurtleBuff = 1;
                Singleton<LifeManager>.Instance.TurtleBuffTime += count;
            }
        }
        // 우주선       
        else if (iid == 17 || iid == 19 || iid == 21 || iid == 23 || iid == 24 || iid == 25)
        {
            // UFO buff IDs include 23 to 25 as well as the three that also share its icon.
            if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            {
                // 기존에 버프가 있다면 추가해 줌
                Singleton<LifeManager>.Instance.UFOBuffTime += count;
            }
            else
            {
                // 없다면 초기화 후 획득시간 만큼 지정
                Singleton<LifeManager>.Instance.InitUFOTick();
                Singleton<LifeManager>.Instance.isUFOBuff = 1;
                Singleton<LifeManager>.Instance.UFOBuffTime += count;
            }
        }
        // 무브3  
        else if (iid == 9 || iid == 22)
        {
            // Move buff for IDs 9 and 22, same extend-or-start order as the other buffs.
            if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
            {
                // 기존에 버프가 있다면 추가해 줌
                Singleton<LifeManager>.Instance.OneMoveBuffTime += count;
            }
            else
            {
                // 없다면 초기화 후 획득시간 만큼 지정
                Singleton<LifeManager>.Instance.InitOneMoveTick();
                Singleton<LifeManager>.Instance.isOneMoveBuff = 1;
                Singleton<LifeManager>.Instance.OneMoveBuffTime += count;
            }
        }
        else
        {
            // Non-buff items add to an existing inventory entry only; if the player has no entry
            // for this iid, nothing is granted and nothing is created.
            MyItem_Json myItem = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == iid);
            if (myItem != null)
            {
                myItem.item_cnt += count;
            }
        }
    }

    /// <summary>
    /// 사용자의 소유 아이템 중 인자로 받은 ID 를 만족하는 아이템의 개수를 반환
    /// </summary>
    /// <param name="iid">아이템 ID</param>
    /// <returns></returns>
    public static int GetItemCountByIID(int iid)
    {
        // Returns 0 rather than failing when user info or its item list is not loaded yet, or when
        // the item is not owned.
        if (Singleton<NetworkManager>.Instance.userInfo == null)
            return 0;

        if (Singleton<NetworkManager>.Instance.userInfo.myItemList == null)
            return 0;

        MyItem_Json myItem = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == iid);
        if (myItem == null)
            return 0;
        return myItem.item_cnt;
    }

    /// <summary>
    /// 펀치건 개수 반환
    /// </summary>
    /// <returns></returns>
    public static int GetPunchGunCount()
    {
        // The count getters below all go through GetItemCountByIID with their ID constant, so they
        // share its zero-on-missing behaviour.
        return GetItemCountByIID(ID_PUNCH_GUN);
    }

    /// <summary>
    /// 샌드(모래)삽 개수 반환
    /// </summary>
    /// <returns></returns>
    public static int GetSandShovelCount()
    {
        return GetItemCountByIID(ID_SHOVEL);
    }

    /// <summary>
    /// 다트총 개수 반환
    /// </summary>
    /// <returns></returns>
    public static int GetDartCount()
    {
        return GetItemCountByIID(ID_DART);
    }

    /// <summary>
    /// 그물총 개수 반환
    /// </summary>
    /// <returns></returns>
    public static int GetNetGunCount()
    {
        return GetItemCountByIID(ID_NET_GUN);
    }

    /// <summary>
    /// 가위 개수 반환
    /// </summary>
    /// <returns></returns>
    public static int GetScissorsCount()
    {
        return GetItemCountByIID(ID_SCISSORS);
    }

    /// <summary>
    /// 무브 추가 개수
    /// </summary>
    /// <returns></returns>
    public static int GetMove3Count()
    {
        // Reads ID 8, the same ID that GetInducementBooster counts as MOVE3.
        return GetItemCountByIID(ID_MOVE_MINUS_1);
    }
    /// <summary>
    /// 우주선 타기 개수
    /// </summary>
    /// <returns></returns>
    public static int GetUFOCount()
    {
        return GetItemCountByIID(ID_UFO);
    }

    /// <summary>
    /// 거북이 멈추기 개수
    /// </summary>
    /// <returns></returns>
    public static int GetTurtleCount()
    {
        return GetItemCountByIID(ID_STOP_TURTLE);
    }

    /// <summary>
    /// Lock checks use IsItemLocked, which compares the player's level with each item's
    /// unlock_level.
    /// </summary>
    public static bool IsPunchGunLocked()
    {
        return IsItemLocked(ID_PUNCH_GUN);
    }
    public static bool IsShovelLocked()
    {
        return IsItemLocked(ID_SHOVEL);
    }
    public static bool IsDartLocked()
    {
        return IsItemLocked(ID_DART);
    }
    public static bool IsNetGunLocked()
    {
        return IsItemLocked(ID_NET_GUN);
    }
    /// <summary>
    /// Uses ID 37, not the ID 6 read by GetUFOCount, so the lock and the count come from different
    /// item entries.
    /// </summary>
    public static bool IsUFOLocked()
    {
        return IsItemLocked(ID_USE_UFO);
    }
    /// <summary>
    /// Uses ID 39, not the ID 7 read by GetTurtleCount.
    /// </summary>
    public static bool IsTurtleLocked()
    {
        return IsItemLocked(ID_USE_TURTLE);
    }
    public static bool IsScissorsLocked()
    {
        return IsItemLocked(ID_SCISSORS);
    }

    // 현재 사용자의 레벨이 아이템 잠김 레벨보다 낮을 경우 참을 리턴
    public static bool IsItemLocked(int iid)
    {
        // The iid must exist in NetworkManager.itemList; if Find returns null, reading
        // unlock_level throws. Locked while game_level is strictly below unlock_level, so reaching
        // it unlocks.
        return (Singleton<NetworkManager>.Instance.userInfo.game_level < Singleton<NetworkManager>.Instance.itemList.Find(item => item.iid == iid).unlock_level);
    }

    public static bool IgnoreStartPack()
    {
        // The starter pack is skipped whenever an event sale is running.
        if (Singleton<EventSaleManager>.Instance.IsEventOn())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks a random description key for the status index 0 to 3 without repeats until every key
    /// in that status's pool has been used.
    /// </summary>
    public static string GetWelrolinFeelingDescKey(int indexStatus)
    {
        List<int> _listTarget = null;

        // Any index outside 0 to 3 leaves _listTarget null, and the Count check below then throws.
        if(indexStatus == 0)
            _listTarget = GameGlobalData.listUnhappyDesc;
        else if (indexStatus == 1)
            _listTarget = GameGlobalData.listBoredDesc;
        else if (indexStatus == 2)
            _listTarget = GameGlobalData.listPleasureDesc;
        else if (indexStatus == 3)
            _listTarget = GameGlobalData.listHappyDesc;


        // An empty pool is refilled with 1 to N, N being that status's description count; the
        // lists live in GameGlobalData, so draws carry over between calls.
        if (_listTarget.Count == 0)
        {
            for (int i = 0; i < GameGlobalData.welrolinFeelingDescCount[indexStatus]; i++)
            {
                _listTarget.Add(i + 1);
            }
        }

        // Random.Range with int bounds excludes the upper bound, so every remaining entry can be
        // drawn; removing it keeps it out until the refill.
        int _randRangeIndex = UnityEngine.Random.Range(0, _listTarget.Count);
        int _descriptionKey = _listTarget[_randRangeIndex];
        _listTarget.RemoveAt(_randRangeIndex);

        // The key is the status prefix followed by the drawn number, e.g. the prefix then "3".
        return string.Format("{0}{1}", GameConstant.WELROLIN_MENTS[indexStatus], _descriptionKey);
    }

    /// <summary>
    /// 네트웍 씬 캔버스 레이어를 변경
    /// </summary>
    /// <param name="target"></param>
    /// <param name="layerName"></param>
    public static void ChangeCanvasLayer(Transform target, string layerName)
    {
        // Depth-first over all descendants; the target's own Canvas is never changed, only those
        // below it.
        for (int i = 0; i < target.childCount; i++)
        {
            Canvas _canvas = target.GetChild(i).GetComponent<Canvas>();

            // Only canvases with overrideSorting are changed; the others take their sorting from a
            // parent canvas.
            if(_canvas != null && _canvas.overrideSorting)
            {
                _canvas.sortingLayerName = layerName;
            }

            ChangeCanvasLayer(target.GetChild(i), layerName);
        }
    }
    /// <summary>
    /// 현재 가지고 있는 CAUID 를 이용하여 A그룹인지 B그룹인지 판정하여 리턴
    /// A그룹 : true
    /// B그룹 : false
    /// </summary>
    /// <returns></returns>
    public static bool IsAGroup()
    {
        // Missing manager or user info counts as group A, so the default branch is A.
        if(Singleton<NetworkManager>.Instance == null || Singleton<NetworkManager>.Instance.userInfo == null)
        {
            return true;
        }

        int _caUIDParsing = 0;
        // A ca_uid that does not parse as int, including null or one too large for int, becomes 0
        // and so falls in group A.
        if (!int.TryParse(Singleton<NetworkManager>.Instance.userInfo.ca_uid, out _caUIDParsing))
        {
            _caUIDParsing = 0;
        }
        // Last decimal digit decides: 0 to 4 is A, 5 to 9 is B, e.g. 12347 gives 7 and group B. A
        // negative id gives a zero or negative remainder, always below 5, so group A.
        int _finalBranchDigit = _caUIDParsing % 10;

        if (_finalBranchDigit < 5)
        {
            // A그룹
            return true;
        }

        // B그룹
        return false;
    }
    /// <summary>
    /// 현재 디바이스의 국가코드를 체크하여 우선 국가 중 해당하는 국가인지 bool로 리턴
    /// </summary>
    /// <returns></returns>
    public static bool IsUserMainCountry()
    {
        if(Singleton<LocalDataManager>.Instance == null)
        {
            return false;
        }

        // Lowercased before lookup, so listMainCountries entries must be lowercase to match.
        string _countryCode = Singleton<LocalDataManager>.Instance.GetCountryCode().ToLower();

        if(string.IsNullOrEmpty(_countryCode))
        {
            return false;
        }

        return GameConstant.listMainCountries.Contains(_countryCode);
    }
    /// <summary>
    /// SecToDHMS 와 비슷하나, seconds 만 받아서 String 으로 리턴하는 방식이 아닌
    /// 받아온 secdons 를 Text에 바로 넣어주는 방식.
    /// </summary>
    /// <param name="uiText"></param>
    /// <param name="remainSec"></param>
    public static void SetDaysHMS(ref Text uiText, int remainSec)
    {
        // 0이상일때만 갱신 해줌
        if (remainSec >= 0)
        {
            // 하루 기준 이상이면 일수로 보여줌
            if (remainSec >= GameConstant.ONE_DAY)
                uiText.text = string.Format("{0} Days", remainSec / GameConstant.ONE_DAY);
            // 하루 미만이면 HMS로 보여줌
            else
                uiText.text = GameUtils.SecToDHMS(remainSec);
        }
    }

    /// <summary>
    /// Returns an English goal name; the block type is checked first, then a matching obstacle type
    /// overwrites it.
    /// </summary>
    public static string GetGoalString(CollectObject obj)
    {
		// Stays empty when neither the block type nor the obstacle type is one of those listed.
		string result = string.Empty;
		if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Normal)
		{
			result = "Normal Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.HeartBlock)
		{
			result = "Boomerang Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Star)
		{
			result = "Turtle Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Stripe1)
		{
			// All three stripe types report as "Rocket Block".
			result = "Rocket Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Stripe2)
		{
			result = "Rocket Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Stripe3)
		{
			result = "Rocket Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Triangle)
		{
			result = "TNT Block";
		}
		else if ( obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Rainbow)
		{	
			result = "UFO Block";
		}
		
		// A separate if chain rather than else-if, so an object with both a listed block type and
		// a listed obstacle type gets the obstacle name.
		if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.PocketBall)
		{
			result = "Pocket Ball";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Chains)
		{
			result = "WoodenBlocks";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Pierrot)
		{
			result = "JackIntheBox";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.TopSpin)
		{
			result = "ToyTops";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Tick)
		{
			result = "Lubmer_boards";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Pack)
		{
			result = "Teddy dolls";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Cushion)
		{
			result = "Toy Shield";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Bubble)
		{
			result = "Bubbles";
		}
		else if ( obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Bunny)
		{	
			result = "Bunny";
		}

		return result;
	}

    /// <summary>
    /// Counts the sand tiles of the listed types on the board; returns -1 outside the in-game scene
    /// so callers can tell it from a real zero.
    /// </summary>
    public static int GetTileCountOnThePath()
    {
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.INGAME_SCENE)
            return -1;

        int count = 0;

        // maxPositionY is inclusive, hence the +1; the board width is fixed at five columns, x
        // from 0 to 4.
        for (int y = 0; y < Singleton<CreateManager>.Instance.maxPositionY + 1; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                TileObject tempTile = Singleton<CreateManager>.Instance.SelectTileData(x, y);
                // Empty grid cells return null and are skipped.
                if (tempTile != null)
                {
                    if(tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_RED_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_ORANGE_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_YELLOW_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_GREEN_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_BLUE_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PURPLE_Lv1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_level1
                    || tempTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_level2)
                        count++;
                }
            }

        }

        return count;
    }
    #endregion

    #region 코인 상점 인앱 결제 관련
    /// <summary>
    /// Store product IDs in cid order: index 0 holds cid 1, through index 5 for cid 6.
    /// </summary>
    private static readonly string[] coinProductIDs = new string[]{"tp_coin_60", "tp_coin_110", "tp_coin_230", "tp_coin_500", "tp_coin_1100", "tp_coin_1650"};
    /// <summary>
    /// cid is 1-based; cid 3 returns coinProductIDs[2], and values outside 1 to 6 log an error and
    /// return an empty string.
    /// </summary>
    public static string GetCoinStoreProductID(int cid)
    {
        // 0~5 까지니까 1을 빼줌
        if (cid >= 1 && cid <= 6)
            return coinProductIDs[cid - 1];

        Debug.LogErrorFormat("[ERROR] 코인 상품 ID 값이 범위를 벗어남. cid:{0}", cid);
        return string.Empty;
    }
    /// <summary>
    /// Only package IDs 1 and 12 to 16 have a store product; anything else logs and returns an
    /// empty string.
    /// </summary>
    public static string GetPackageStoreProductID(int pid)
    {
        switch(pid)
        {
            case 1:
                return "tp_starter_pack";
            case 12:
                return "toy_bundle_pack";
            case 13:
                return "super_bundle_pack";
            case 14:
                return "mega_bundle_pack";
            case 15:
                return "giant_bundle_pack";
            case 16:
                return "legendary_bundle_pack";
        }

        Debug.LogErrorFormat("[ERROR] 처리할 수 없는 패키지 ID 값. pid:{0}", pid);
        return string.Empty;
    }


    /// <summary>
    /// Same ID set as GetPackageStoreProductID, returning the localisation key for the package
    /// title.
    /// </summary>
    public static string GetPackageNameStringKey(int pid)
    {
        switch (pid)
        {
            case 1:
                return "Popup_Title_Starter_Package";
            case 12:
                return "Popup_Title_Toy_Bundle";
            case 13:
                return "Popup_Title_Super_Bundle";
            case 14:
                return "Popup_Title_Mega_Bundle";
            case 15:
                return "Popup_Title_Giant_Bundle";
            case 16:
                return "Popup_Title_Legendary_Bundle";
        }

        Debug.LogErrorFormat("[ERROR] 처리할 수 없는 패키지 ID 값. pid:{0}", pid);
        return string.Empty;
    }

    /// <summary>
    /// pid 를 넘겨 패키지 상점 이미지를 리턴
    /// </summary>
    /// <param name="pid"></param>
    /// <returns></returns>
    public static Sprite GetPackageImage(int pid)
    {
        // Bundle images start at pid 12, so 12 to 16 map to indices 0 to 4; anything lower, such
        // as the starter pack pid 1, is clamped to index 0.
        int index = pid - 12;
        if (index < 0)
            index = 0;
        // A pid above the range of CoinPackageImage throws an index error.
        return Singleton<ImageManager>.Instance.CoinPackageImage[index];
    }
    public static void SetCoinPurchaseInfo(int cid, bool isSale)
    {
        // Cleared first, so an unknown cid leaves no purchase info and a later
        // SetCoinPurchaseFailed does nothing.
        GameGlobalData.coinPurchaseInfo = null;

        CoinList_Json info = Singleton<NetworkManager>.Instance.coinList.Find(x => x.cid == cid);

        if (info == null)
            return;

        // price is in hundredths: 499 becomes "4.99" and 500 becomes "5", since "#.##" drops
        // trailing zeros; the separator follows the current culture.
        string _price = (info.price * 0.01).ToString("#.##");
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(info.coin, _price, cid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);
        // Records cid, product type and product ID together so later purchase handling reads one
        // consistent set from GameGlobalData.
        GameGlobalData.purchaseCID = cid;
        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
        GameGlobalData.productID = GetCoinStoreProductID(cid);
        GameGlobalData.productSpecific = GameGlobalData.productID;
    }

    /// <summary>
    /// Acts only while coinPurchaseInfo is set: marks the step as failed, then drops the global
    /// reference.
    /// </summary>
    public static void SetCoinPurchaseFailed(string productID)
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
            GameGlobalData.productSpecific = productID;
            GameGlobalData.coinPurchaseInfo = null;
        }
    }
    /// <summary>
    /// 코인 획득 파티클 구현
    /// 넘겨 받은 코인 갯수 및 시작 위치를 이용해서 파티클 구현 주 객체 호출
    /// </summary>
    /// <param name="coinCount"></param>
    /// <param name="startWorldPosition"></param>
    public static float ShowCoinEarnFX(int coinCount, Vector3 startWorldPosition)
    {
        // Converts coins to effect particles: up to 10 coins use 1, 11 to 499 use a tenth (250
        // gives 25), 500 and up use a fifteenth (600 gives 40).
        int useCoinCount = 1;
        if (coinCount <= 10)
            useCoinCount = 1;
        else if (coinCount < 500)
            useCoinCount = coinCount / 10;
        else
            useCoinCount = coinCount / 15;

        // Total emission time for that particle count, returned so the caller can wait for the
        // effect to finish.
        float totalEmmisuionTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(useCoinCount);
        
        // Lobby uses its own coin anchor and scale; every other scene uses the in-game GamePlay
        // anchor.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
			Singleton<GoodsEarnManager>.Instance.ShowEarnEffect (Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, useCoinCount, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby,
				startWorldPosition, Singleton<Lobby> .Instance.CoinPos.position, totalEmmisuionTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager> .Instance.var.EarnMoveToTime);
            return totalEmmisuionTime;
        }

		Singleton<GoodsEarnManager>.Instance.ShowEarnEffect (Singleton<GamePlay>.Instance.CoinPos, Goods.Type.COIN, useCoinCount, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleInGame,
			startWorldPosition, Singleton<GamePlay>.Instance.CoinPos.position, totalEmmisuionTime, Singleton<LocalDataManager> .Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);

        return totalEmmisuionTime;
    }
    /// <summary>
    /// Package version of SetCoinPurchaseInfo, looking up packageList by pid and clearing the
    /// previous purchase info first.
    /// </summary>
    public static void SetPackagePurchaseInfo(int pid, bool isSale)
    {
        GameGlobalData.coinPurchaseInfo = null;

        PackageList_Json info = Singleton<NetworkManager>.Instance.packageList.Find(x => x.pid == pid);

        if (info == null)
            return;

        // Same hundredths-to-price formatting as the coin path: 999 becomes "9.99".
        string _price = (info.price * 0.01).ToString("#.##");
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(info.coin, _price, pid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);

        // Bundle pids 12 to 16 each select their own product type.
        if (pid == 12)
            GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
        else if (pid == 13)
            GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
        else if (pid == 14)
            GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
        else if (pid == 15)
            GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
        else if (pid == 16)
            GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
        GameGlobalData.purchasePID = pid;
        GameGlobalData.productID = GetPackageStoreProductID(pid);
        GameGlobalData.productSpecific = GameGlobalData.productID;
    }

    /// <summary>
    /// Mirrors SetCoinPurchaseFailed for packages, setting the bundle product type from pid before
    /// clearing the purchase info.
    /// </summary>
    public static void SetPackagePurchaseFailed(int pid, string productID)
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;

            if (pid == 12)
                GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
            else if (pid == 13)
                GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
            else if (pid == 14)
                GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
            else if (pid == 15)
                GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
            else if (pid == 16)
                GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
            GameGlobalData.productSpecific = productID;
            GameGlobalData.coinPurchaseInfo = null;
        }
    }


    #endregion
    
    /// <summary>
    /// 가로, 세로 중 긴 쪽을 짧은 쪽으로 나눈 비율을 구하여 넘겨준다.
    /// </summary>
    /// <returns></returns>
    public static float CalcAspectRatio(float width, float height)
    {
        // Long side over short side, so the ratio is at least 1 for positive sizes: 1920 by 1080
        // and 1080 by 1920 both give about 1.78.
        if (width > height)
            return (float)width / height;
        else
            return (float)height / width;
    }

    public static ShakeTargetBooster GetInducementBooster()
    {
        // Counts every call, including the ones that return NONE, so the start threshold counts
        // calls made, not boosters suggested.
        GameGlobalData.currentLevelInfoCount++;

        // LevelInfo 횟수 체크
        if (GameGlobalData.currentLevelInfoCount < GameGlobalData.boosterInducementStartCount)
        {
            return ShakeTargetBooster.NONE;
        }
        // 조건의 레벨 체크
        if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.boosterInducementLevel)
        {
            return ShakeTargetBooster.NONE;
        }

        // Indices follow the ShakeTargetBooster values: 0 holds item 8, 1 holds item 7, 2 holds
        // item 6.
        arrayBoosterCount[0] = GetItemCountByIID(8);
        arrayBoosterCount[1] = GetItemCountByIID(7);
        // An active turtle or UFO buff zeroes that booster's count, keeping it out of the choice.
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
        {
            arrayBoosterCount[1] = 0;
        }
        arrayBoosterCount[2] = GetItemCountByIID(6);
        if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
        {
            arrayBoosterCount[2] = 0;
        }

        ShakeTargetBooster booster = ShakeTargetBooster.NONE;

        // 개수가 가장 적은 부스터를 선택 (0개는 제외)
        booster = ShakeTargetBooster.MOVE3;
        // Picks the smallest nonzero count, with ties kept by the earlier booster: counts 3, 1, 0
        // give TURTLE, while 2, 2, 2 keep MOVE3.
        if (arrayBoosterCount[(int)booster] == 0 ||
            arrayBoosterCount[(int)ShakeTargetBooster.TURTLE] != 0 &&
            arrayBoosterCount[(int)ShakeTargetBooster.TURTLE] < arrayBoosterCount[(int)booster])
        {
            booster = ShakeTargetBooster.TURTLE;
        }
        if (arrayBoosterCount[(int)booster] == 0 ||
            arrayBoosterCount[(int)ShakeTargetBooster.UFO] != 0 &&
            arrayBoosterCount[(int)ShakeTargetBooster.UFO] < arrayBoosterCount[(int)booster])
        {
            booster = ShakeTargetBooster.UFO;
        }
        // Only when all three counts are zero does the result stay NONE.
        if (arrayBoosterCount[(int)booster] == 0)
        {
            booster = ShakeTargetBooster.NONE;
        }

        return booster;
    }

    /// <summary>
    /// Values 0 to 2 double as indices into arrayBoosterCount, so they must match its order and
    /// size.
    /// </summary>
    public enum ShakeTargetBooster
    {
        NONE = -1,
        MOVE3 = 0,
        TURTLE = 1,
        UFO = 2,
    }

    /// <summary>
    /// Shows the one-clear continue popup only when the info is available, the level is in range,
    /// the level is not a treasure level, and steps remain.
    /// </summary>
    public static bool IsNeedToShowOneClearContinuePopup()
    {
        // index 5 의 정보가 존재하는지 확인
        if (!GameGlobalData.oneClearInfo.IsAvailable)
            return false;

        // OneStep Logic 에 해당하는 레벨범위가 맞는지 확인
        if (!GameGlobalData.oneClearInfo.IsVaildLevel())
            return false;

        // 보물찾기 레벨이 아닌지 체크 - case handling
        if (GameGlobalData.isTreauseLevel == true)
            return false;

        // step 이 0 보다 큰지(쓸수 있는 상태인지) 최종 확인
        if (GameGlobalData.oneClearInfo.step.Value <= 0)
            return false;

        return true;
    }

    // 패키지 구성품 8개를 세팅
    public static void SetPackageItems(ref List<UIImageTextPair> listPair, ref PackageList_Json packageInfo)
    {
        // Null list or package info is ignored; with fewer than eight slots the extra bundle
        // entries are skipped.
        if (listPair == null)
            return;

        if (packageInfo == null)
            return;

        int i = 0;
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_1_id, packageInfo.bundle_1_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_2_id, packageInfo.bundle_2_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_3_id, packageInfo.bundle_3_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_4_id, packageInfo.bundle_4_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_5_id, packageInfo.bundle_5_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_6_id, packageInfo.bundle_6_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_7_id, packageInfo.bundle_7_cnt);
        SetImageTextPair(ref listPair, i++, packageInfo.bundle_8_id, packageInfo.bundle_8_cnt);
    }

    /// <summary>
    /// An id of 0 hides the slot; other ids show an icon from GetItemIcon and a label from
    /// RewardCountToString without isCoin, so counts of 1800 or more appear as time text.
    /// </summary>
    private static void SetImageTextPair(ref List<UIImageTextPair> listPair, int index, int pid, int count)
    {
        if (index < listPair.Count)
        {
            if (pid != 0)
            {
                listPair[index].gameObject.SetActive(true);
                listPair[index].Init(GetItemIcon(pid), RewardCountToString(count));
            }
            else
            {
                listPair[index].gameObject.SetActive(false);
            }
        }
    }

    #region 로그

    /// <summary>
    /// Shared by the currency and time formatters, each of which clears it before use.
    /// </summary>
    public static StringBuilder tempStringBuilder = new StringBuilder();
    /// <summary>
    /// Format with thousands grouping and at least one digit, so 0 prints "0".
    /// </summary>
    private static string strCurrencyHeader = "{0:#,0}";


    /// <summary>
    /// Starts as an empty delegate so it can be invoked without a null check while no handler is
    /// set.
    /// </summary>
    public static Action lastCostumeIIDResetNotification = () => { };

    // UI 프리팹 풀링, 한번 불러온 프리팹은 재활용
    private static Dictionary<string, GameObject> dicUIPrefabPool = new Dictionary<string, GameObject>();

    /// <summary>
    /// Reused scratch buffer for GetInducementBooster, one slot per ShakeTargetBooster value other
    /// than NONE.
    /// </summary>
    private static int[] arrayBoosterCount = new int[3];

    /// <summary>
    /// Thin wrappers over Unity's Debug logging, with plain and format overloads for info and
    /// error.
    /// </summary>
    public static void Log(object message)
    {
        Debug.Log(message);
    }
    public static void Log(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
    public static void Logerror(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }
    #endregion
}
