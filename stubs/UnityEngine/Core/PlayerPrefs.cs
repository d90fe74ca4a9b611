// Stand-in for Unity's PlayerPrefs: a JSON file in Application.persistentDataPath, saved on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Loads the file lazily into an int and a string dictionary; each set or delete rewrites the
	/// whole file, where Unity writes only on Save or quit.
	/// </summary>
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Store S
		{
			get
			{
				if (store == null)
					Load();
				return store;
			}
		}

		internal static void Load() =>
			store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
		}

		static void Remove(string key) { S.ints.Remove(key); S.strings.Remove(key); }
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
	}
}
