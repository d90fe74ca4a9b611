/*
 * Reports first-launch funnel steps as one app event through FacebookManager, reusing a single
 * static parameter dictionary. Initialize fills the platform field and sets the start and lap
 * times. Each SendAppEvent records the step, attaches a one-shot parameter that SetParameter or
 * SetLastStepAsParamater set beforehand, adds the player id and elapsed times, then resets the
 * parameter to "N/A". Apart from level cleared and level failed, each step name is sent once per
 * run.
 */
using AppEventParam;
using System.Collections.Generic;
using UnityEngine;

public class InitialLaunchFunnelManager {

	private static float s_StartupTime = 0.0f;
	private static float s_Timelap = 0.0f;
	public static bool isFirstLobby = false;

	public static Dictionary<string, object> dicParams = new Dictionary<string, object>();

	public static void SetParameter(string value)
	{
		sParameter = value;
	}

	public static void SetLastStepAsParamater()
	{
		sParameter = sLastStep;
	}

	public static string GetSLastStep()
	{
		return sLastStep;
	}

	private static string sLastStep = "N/A";

	public static void Initialize()
	{
		AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLATFORM, false);
		dicParams["PLAYER_LOGGED_IN_AS"] = "N/A";

		s_StartupTime = Time.realtimeSinceStartup;
		s_Timelap = s_StartupTime;
	}

	public static float SinceCheckStart()
	{
		return Time.realtimeSinceStartup - s_StartupTime;
	}

	public static void UpdateLoggedIn()
	{
		AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLAYER_LOGGED_IN_AS, false);
	}

	/// <summary>
	/// Returns the seconds since the previous lap and moves the lap mark to now, so each call
	/// measures a fresh interval.
	/// </summary>
	public static float SinceTimeLap()
	{
		float now = Time.realtimeSinceStartup;
		float lap = now - s_Timelap;
		s_Timelap = now;

		return lap;
	}

	private static List<int> listSentAppEventHash = new List<int>();

	private static string sParameter = "N/A";

	public static void SendAppEvent(string stepName)
	{
		if(!Singleton<FacebookManager>.Instance.isFirstAppEvent)
			return;

		// Other step names are tracked by hash, so a step that has already been sent returns
		// early.
		if(stepName != "90. Level Cleared" && stepName != "91. Level Failed")
		{
			int nHash = stepName.GetHashCode();

			if(listSentAppEventHash.Contains(nHash))
				return;

			listSentAppEventHash.Add(nHash);
		}

		dicParams["STEP"] = stepName;
		sLastStep = stepName;
		dicParams["PARAMETER"] = sParameter;
		sParameter = "N/A";

		AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLAYER_UID, false);
		AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS, false);

		float fInterval = 0.0f;
		// For these three steps the interval stays 0 and the lap mark does not move, so the next
		// regular step's interval also covers the time they took.
		if(stepName != "81. No More Lives" &&
			stepName != "90. Level Cleared" &&
			stepName != "91. Level Failed")
			fInterval = SinceTimeLap();

		dicParams[ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS.ToString()] = Mathf.FloorToInt(fInterval);

		Singleton<FacebookManager>.Instance.SendAppEvent("INITIAL_LAUNCH_FUNNEL_M_7", fInterval, dicParams, false);
	}

}
