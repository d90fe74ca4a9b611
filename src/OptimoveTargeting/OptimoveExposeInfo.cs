using System;
using UnityEngine;

namespace OptimoveTargeting
{
	/// <summary>
	/// Plus-pack exposure from game init; the flags are 0/1, pack_remain_time is in seconds.
	/// </summary>
	[Serializable]
	public class OptimoveExposeInfo
	{
		public int pack_remain_time;
		public int is_view;
		public int is_once;
		public int is_before_coinshop;
		public int show_playcount;

		public void Log()
		{
			Debug.LogFormat("[OptiMove] ExposeInfo remain:{0} view:{1} once:{2} beforeCoinshop:{3} playcount:{4}",
				pack_remain_time, is_view, is_once, is_before_coinshop, show_playcount);
		}
	}
}
