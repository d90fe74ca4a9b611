// Stand-in helper (no package of its own): runs the answers of the device-service stand-ins on later frames, as their native plugins answer.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
	internal sealed class Later : MonoBehaviour
	{
		static Later runner;

		/// <summary>Runs each step one frame after the one before it, the first on the next frame.</summary>
		internal static void Run(params Action[] steps)
		{
			if (runner == null)
			{
				var go = new GameObject("[device services]");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				runner = go.AddComponent<Later>();
			}
			runner.StartCoroutine(Steps(steps));
		}

		static IEnumerator Steps(Action[] steps)
		{
			foreach (Action step in steps)
			{
				yield return null;
				step();
			}
		}
	}
}
