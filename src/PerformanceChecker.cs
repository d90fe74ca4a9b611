/*
 * Times loading steps and reports each one as an app event through FacebookManager. Initialize
 * records the start time and fills a shared static parameter dictionary. Each SendAppEvent then
 * adds the step name, the FPS and launch-time values, and the whole seconds since the previous
 * step, and sends LOADING_M, plus FIRST_LOADING_M while FacebookManager flags the first app event.
 */
using System.Collections.Generic;
using UnityEngine;
using AppEventParam;

public class PerformanceChecker
{
    public enum LobbyEnterBy
    {
        PREVIOUS_HISTORY,
        GUEST_BUTTON,
        LOGIN_BUTTON
    }

    private static float s_StartupTime = 0f;

    private static float s_Timelap = 0f;

    public static Dictionary<string, object> dicParams = new Dictionary<string, object>();

    private static LobbyEnterBy enterBy = LobbyEnterBy.PREVIOUS_HISTORY;

    public static void SetEnterBy(LobbyEnterBy reason)
    {
        enterBy = reason;
    }

    /// <summary>
    /// PREVIOUS_HISTORY and LOGIN_BUTTON have their own labels; GUEST_BUTTON, like any other value,
    /// gets the guest label.
    /// </summary>
    public static string EnterBy
    {
        get
        {
            if (enterBy == LobbyEnterBy.PREVIOUS_HISTORY)
            {
                return "21. Player Entered Lobby by default";
            }
            else
            {
                if (enterBy == LobbyEnterBy.LOGIN_BUTTON)
                {
                    return "13-1. Player Entered Lobby as FB User";
                }
                return "13-2. Player Entered Lobby as Guest";
            }
        }
    }

    public static void Initialize()
    {
        AppEventParameters.SetParam(dicParams, ParamType.PLATFORM);
        AppEventParameters.SetParam(dicParams, ParamType.PLAYER_APP_VERSION);

        s_StartupTime = Time.realtimeSinceStartup;
        s_Timelap = s_StartupTime;
    }

    public static float SinceCheckStart()
    {
        return Time.realtimeSinceStartup -  s_StartupTime;
    }

    /// <summary>
    /// Returns the time since the previous lap and starts a new one, so successive calls measure
    /// back-to-back intervals; before Initialize the lap starts at app startup.
    /// </summary>
    public static float SinceTimeLap()
    {
        float t = Time.realtimeSinceStartup;
        float elapsed = t - s_Timelap;

        s_Timelap = t;
        return elapsed;
    }

    public static void SendAppEvent(string stepName)
    {
        dicParams["STEP"] = stepName;
        AppEventParameters.SetParam(dicParams, ParamType.IS_FPS_BELOW_10);
        AppEventParameters.SetParam(dicParams, ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS);

        float elapsedTime = SinceTimeLap();
        // Sent floored to whole seconds, so 2.9 s becomes 2, while the unrounded float goes out as
        // the event value.
        dicParams[ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS.ToString()] = Mathf.FloorToInt(elapsedTime);

        Singleton<FacebookManager>.Instance.SendAppEvent("LOADING_M", elapsedTime, dicParams);

        if (Singleton<FacebookManager>.Instance.isFirstAppEvent)
        {
            Singleton<FacebookManager>.Instance.SendAppEvent("FIRST_LOADING_M", elapsedTime, dicParams);
        }
    }

}
