// Stand-in for Unity's AudioSource: nothing is heard; it holds its clip and whether it is playing.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		// A clip that doesn't loop ends when its length has played (real time, as audio ignores timeScale).
		public bool isPlaying => playing && clip != null && (loop || Time.realtimeSinceStartup < startedAt + clip.length);

		public void Play()
		{
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}
		public void Stop() => playing = false;
		public void Pause() => playing = false;
		public void PlayOneShot(AudioClip clip) { }
	}
}
