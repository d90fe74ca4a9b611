// Stand-in for Unity's SceneManagement: scenes are built by the host's scene table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		public string name { get; internal set; }
		public int buildIndex => SceneManager.BuildScenes.IndexOf(name);
		public bool isLoaded => handle != 0;
		public bool IsValid() => handle != 0;
		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return Engine.gameObjects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent is null && g.sceneHandle == h).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		/// <summary>Scene names in build order (index 0 is the first scene); the host fills it.</summary>
		public static readonly List<string> BuildScenes = new List<string>();
		/// <summary>Builds the named scene's root objects; answers false for a scene it doesn't know. Set by the host.</summary>
		public static Func<string, bool> SceneBuilder;

		internal const int DontDestroyHandle = -1;
		internal static int activeHandle = 1;
		static int nextHandle = 1;
		static string activeName = "";
		static string pending;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene { handle = activeHandle, name = activeName };
		internal static Scene SceneOf(int handle) =>
			handle == DontDestroyHandle ? new Scene { handle = handle, name = "DontDestroyOnLoad" } : handle == activeHandle ? GetActiveScene() : new Scene();

		// As in Unity, the load takes effect at the end of the current frame.
		public static void LoadScene(string sceneName) => pending = sceneName;
		public static void LoadScene(int sceneBuildIndex) => pending = BuildScenes[sceneBuildIndex];

		internal static void LoadPending()
		{
			if (pending == null)
				return;
			string name = pending;
			pending = null;
			LoadNow(name);
		}

		internal static void LoadNow(string name)
		{
			Scene old = GetActiveScene();
			foreach (GameObject g in Engine.gameObjects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent is null && g.sceneHandle != DontDestroyHandle).ToList())
				Object.DestroyImmediate(g);
			activeHandle = ++nextHandle;
			activeName = name;
			if (SceneBuilder == null || !SceneBuilder(name))
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			pending = null;
			activeName = "";
			activeHandle = ++nextHandle;
		}
	}
}
