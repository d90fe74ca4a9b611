// Stand-in for Unity's Screen, SystemInfo, AndroidJavaClass and GUI: a portrait phone with no Java side and no IMGUI drawing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static Rect safeArea => new Rect(0, 0, width, height);
	}

	public static class SystemInfo
	{
		static readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public static string deviceModel => "StandIn Phone";

		// Made once for each data folder and kept there, as a device keeps its id.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				lock (ids)
				{
					if (ids.TryGetValue(file, out string id))
						return id;
					id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
					if (id.Length == 0)
					{
						id = Guid.NewGuid().ToString("N");
						Directory.CreateDirectory(Application.persistentDataPath);
						File.WriteAllText(file, id);
					}
					return ids[file] = id;
				}
			}
		}
	}

	// There is no Java side here: calls do nothing and answer the type's default.
	public class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void Dispose() { }
	}

	// Immediate-mode GUI draws nothing and is never clicked: buttons answer false, fields keep their text.
	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static bool Button(Rect position, string text) => false;
		public static string TextField(Rect position, string text) => text;
	}
}
