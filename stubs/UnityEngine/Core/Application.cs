// Stand-in for Unity's Application: data folders, reachability, platform, language, URL opening, quitting.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		static string dataFolder = Path.GetFullPath("userdata");
		public static string persistentDataPath => dataFolder;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		/// <summary>The host's online/offline switch behind internetReachability.</summary>
		public static bool Online = true;
		public static NetworkReachability internetReachability => Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		/// <summary>
		/// Always Android here, whatever the host; Unity reports the platform the player actually
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage =>
			Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) && l != SystemLanguage.Unknown ? l : SystemLanguage.English;

		/// <summary>
		/// Only prints the URL here; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
		public static void Quit() => Engine.Quit();

		internal static void Reset(string persistentDataPath)
		{
			dataFolder = Path.GetFullPath(persistentDataPath ?? "userdata");
			Directory.CreateDirectory(dataFolder);
			Online = true;
		}
	}
}
