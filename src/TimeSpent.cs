using System.Collections.Generic;
using AppEventParam;
using UnityEngine;

/// <summary>
/// Measures the time spent in each place. Leaving a place reports its seconds, with the level it
/// was played at, as a TIME_SPENT app event.
/// </summary>
public class TimeSpent
{
	public enum WHERE
	{
		Lobby,
		Ingame_Level,
		Ingame_TreasureHunt,
		Ingame_ChampsLeague,
		Etc,
	}

	private WHERE where = WHERE.Etc;
	private float startTime = -1f;
	private Dictionary<string, object> placeParams = new Dictionary<string, object>();

	public void SetWhere(WHERE newWhere)
	{
		float now = Time.realtimeSinceStartup;

		if (startTime >= 0f && Singleton<FacebookManager>.Instance != null)
		{
			Singleton<FacebookManager>.Instance.SendAppEventTimeSpent(where, (int)(now - startTime),
				placeParams["LEVEL_NUMBER"].ToString(), placeParams["STAGE_NUMBER"].ToString(), placeParams["LEVEL_PLAY_TYPE"].ToString(),
				Singleton<LifeManager>.Instance != null ? Singleton<LifeManager>.Instance.isFreeLife : 0);
		}

		// The level of the new place is kept now, since it may have changed by the time it is left.
		bool inGame = newWhere != WHERE.Lobby && newWhere != WHERE.Etc;
		AppEventParameters.SetParam(placeParams, ParamType.LEVEL_NUMBER, inGame);
		AppEventParameters.SetParam(placeParams, ParamType.STAGE_NUMBER, inGame);
		AppEventParameters.SetParam(placeParams, ParamType.LEVEL_PLAY_TYPE, inGame);

		where = newWhere;
		startTime = now;
	}
}
