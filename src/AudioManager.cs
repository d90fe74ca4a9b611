using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects, by sound name (SoundCommon), from clips under
/// Resources/Sound. Both go through AudioSources on one object that outlives scene loads. The
/// player's switches are honoured: no music while GameGlobalData.isBGM is off, no effects while
/// isEffect is off.
/// </summary>
public static class AudioManager
{
	private static AudioSource bgmSource;
	private static AudioSource effectSource;

	private static void MakeSources()
	{
		// Also remade if the object was destroyed.
		if (bgmSource != null)
		{
			return;
		}
		GameObject go = new GameObject("AudioManager");
		Object.DontDestroyOnLoad(go);
		bgmSource = go.AddComponent<AudioSource>();
		effectSource = go.AddComponent<AudioSource>();
	}

	private static AudioClip LoadClip(string soundName)
	{
		return Resources.Load<AudioClip>("Sound/" + soundName);
	}

	/// <summary>
	/// The music already playing goes on rather than restarting.
	/// </summary>
	public static void PlayBGM(string soundName, bool loop)
	{
		if (!GameGlobalData.isBGM)
		{
			return;
		}
		MakeSources();

		AudioClip clip = LoadClip(soundName);
		if (bgmSource.isPlaying && bgmSource.clip == clip)
		{
			return;
		}
		bgmSource.clip = clip;
		bgmSource.loop = loop;
		bgmSource.Play();
	}

	public static void PlayEffect(string soundName, bool loop = false)
	{
		if (!GameGlobalData.isEffect)
		{
			return;
		}
		MakeSources();

		if (loop)
		{
			effectSource.clip = LoadClip(soundName);
			effectSource.loop = true;
			effectSource.Play();
		}
		else
		{
			effectSource.PlayOneShot(LoadClip(soundName));
		}
	}

	public static void StopAll()
	{
		if (bgmSource == null)
		{
			return;
		}
		bgmSource.Stop();
		effectSource.Stop();
	}
}
