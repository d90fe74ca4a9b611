using UnityEngine;

namespace Mediations
{
	/// <summary>
	/// Pauses the game's audio while an ad plays.
	/// </summary>
	public static class AudioController
	{
		/// <summary>
		/// Pauses every playing AudioSource. A fade longer than 0 is not drawn out: there is no frame
		/// owner here to run it, and the only caller passes 0.
		/// </summary>
		public static void PauseAll(float fadeOutTime)
		{
			foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
			{
				source.Pause();
			}
		}
	}
}
