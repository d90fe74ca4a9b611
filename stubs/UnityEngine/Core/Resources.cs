// Stand-in for Unity's Resources: files under Resources/ next to the game; missing art and prefabs are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Resolves paths under Resources next to the executable and caches results until they are
	/// destroyed.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		// The file for a resource path (names compared without case, any extension), or null.
		static string FindFile(string path)
		{
			string dir = Root;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length && dir != null; i++)
			{
				if (!Directory.Exists(dir))
					return null;
				bool last = i == parts.Length - 1;
				dir = (last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
					.Where(f => !f.EndsWith(".meta"))
					.FirstOrDefault(f => string.Equals(last ? Path.GetFileNameWithoutExtension(f) : Path.GetFileName(f), parts[i], StringComparison.OrdinalIgnoreCase));
			}
			return dir;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out Object o) && o)
				return o;
			o = Read(path, type);
			if (o != null)
				cache[(path, type)] = o;
			return o;
		}

		static Object Read(string path, Type type)
		{
			string file = FindFile(path);
			string name = Path.GetFileName(path);
			// Unlike Unity, which gives null for a missing path, these types and AudioClip always
			// return an object, file or not.
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				// A prefab: none is written, so a blank placeholder asset carrying the asked component.
				var go = new GameObject(name, true, true, true);
				return type == typeof(GameObject) ? go : go.GetComponent(type);
			}
			if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))
			{
				var tex = new Texture2D(2, 2) { name = name };
				if (file != null)
					tex.LoadImage(File.ReadAllBytes(file));
				return type == typeof(Sprite) ? Sprite.Of(tex) : tex;
			}
			if (type == typeof(AudioClip))
				return new AudioClip { name = name };
			if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			return null;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// Loads at once, unlike Unity; only the completion waits for the next frame.
			var request = new ResourceRequest { loaded = Load(path, type) };
			Engine.Post(request.Complete);
			return request;
		}
	}
}
