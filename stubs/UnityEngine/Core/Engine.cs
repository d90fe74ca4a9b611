// Stand-in for Unity's player loop: the frame driver the host and the tests run (lifecycle, destroy, input, main thread).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
		static readonly MainThreadContext context = new MainThreadContext();
		internal static bool quitSent;

		public const float FrameTime = 1f / 60f;
		/// <summary>Set by Application.Quit (and the host's quit): the frame loop should stop.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Runs work on the main thread during the next frame (network replies, awaited continuations).</summary>
		public static void Post(Action action) => mainQueue.Enqueue(action);
		public static SynchronizationContext MainContext => context;
		/// <summary>Called for each component added to a placeholder once it is filled (the host sets what the inspector held).</summary>
		public static Action<Component> PlaceholderFilled;

		/// <summary>A fresh run: every object gone, clocks at zero, settings read from this data folder.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject g in gameObjects.ToList())
				if (!g.destroyed && g.transform.parent is null)
					DestroyNow(g, false);
			gameObjects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			Coroutine.running.Clear();
			MonoBehaviour.invocations.Clear();
			while (mainQueue.TryDequeue(out _)) { }
			Time.Reset();
			Input.Reset();
			QuitRequested = quitSent = false;
			Application.Reset(persistentDataPath);
			PlayerPrefs.Load();
			Resources.cache.Clear();
			SceneManagement.SceneManager.Reset();
		}

		/// <summary>Makes a placeholder object (what a scene or prefab would have held) in the active scene.</summary>
		public static GameObject CreatePlaceholder(string name) => new GameObject(name, true, true, false);

		/// <summary>A list entry the inspector held (a [Serializable] object): its fields wired as a placeholder's are.</summary>
		public static T FillPlaceholder<T>(T target, GameObject owner) where T : class
		{
			Placeholders.FillObject(target, owner);
			return target;
		}

		/// <summary>The root objects of the loaded scenes (the active one and DontDestroyOnLoad), in creation order.</summary>
		public static List<GameObject> Roots() => gameObjects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent is null).ToList();

		/// <summary>Loads a scene at once (host start, tests); the game's own LoadScene waits for the end of the frame.</summary>
		public static void LoadScene(string name) => Execute(() => SceneManagement.SceneManager.LoadNow(name));

		/// <summary>Makes these (inactive) roots active together, then sends Awake/OnEnable root by root, as a scene load does:
		/// each Awake can already find the other roots.</summary>
		public static void ActivateTogether(IEnumerable<GameObject> roots)
		{
			List<GameObject> list = roots.Where(g => !g.activeSelfFlag).ToList();
			foreach (GameObject g in list)
				g.activeSelfFlag = true;
			foreach (GameObject g in list)
				ActiveChanged(g, true);
		}

		/// <summary>Runs game code as the main thread does between frames: under the engine's synchronization context.</summary>
		public static void Execute(Action action)
		{
			SynchronizationContext old = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try { action(); }
			finally { SynchronizationContext.SetSynchronizationContext(old); }
		}

		public static void RunFrames(int count, float deltaTime = FrameTime)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Step(deltaTime);
		}
		public static void RunFor(float seconds, float deltaTime = FrameTime) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / deltaTime)), deltaTime);

		/// <summary>One frame: fixed update, Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, scene load.</summary>
		public static void Step(float deltaTime = FrameTime) => Execute(() =>
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			while (mainQueue.TryDequeue(out Action a))
				Guard(a);
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				ForEachActive(b => Call(b, "FixedUpdate"));
				Coroutine.Resume(Coroutine.Phase.FixedUpdate);
			}
			ForEachActive(b => { }); // Start for those that haven't had it
			ForEachActive(b => Call(b, "Update"));
			Coroutine.Resume(Coroutine.Phase.Update);
			MonoBehaviour.RunInvokes();
			ForEachActive(b => Call(b, "LateUpdate"));
			Coroutine.Resume(Coroutine.Phase.EndOfFrame);
			foreach (var p in pendingDestroys.Where(p => p.at <= Time.time).ToList())
			{
				pendingDestroys.Remove(p);
				DestroyNow(p.obj);
			}
			Guard(SceneManagement.SceneManager.LoadPending);
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		});

		// Started behaviours of active objects; Start runs first for any that haven't had it.
		static void ForEachActive(Action<Behaviour> act)
		{
			foreach (Behaviour b in behaviours.ToList())
			{
				if (b.destroyed || !b.isActiveAndEnabled || !b.awoken)
					continue;
				if (!b.started)
				{
					b.started = true;
					if (Call(b, "Start") is System.Collections.IEnumerator e && b is MonoBehaviour m)
						m.StartCoroutine(e);
					if (b.destroyed || !b.isActiveAndEnabled)
						continue;
				}
				act(b);
			}
		}

		/// <summary>Sends OnApplicationQuit to every behaviour once and asks the loop to stop.</summary>
		public static void Quit()
		{
			QuitRequested = true;
			if (quitSent)
				return;
			quitSent = true;
			foreach (Behaviour b in behaviours.ToList())
				if (!b.destroyed && !b.gameObject.isAsset)
					Call(b, "OnApplicationQuit");
		}
		/// <summary>The app is away for that long (the device suspends it): no frames, Time.realtimeSinceStartup goes on.</summary>
		public static void Sleep(float seconds) => Time.Sleep(seconds);
		public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void SendApplicationFocus(bool focused) => Broadcast("OnApplicationFocus", focused);
		static void Broadcast(string message, object arg)
		{
			foreach (Behaviour b in behaviours.ToList())
				if (!b.destroyed && b.isActiveAndEnabled)
					Send(b, message, arg);
		}

		// ---- lifecycle messages, found by name at any access level ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo m))
				return m;
			for (Type t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
			return methods[(type, name, args)] = m;
		}
		internal static object Call(Behaviour b, string message) => Send(b, message, null, false);
		internal static object Send(Behaviour b, string message, object arg, bool withArg = true)
		{
			MethodInfo m = withArg ? FindMethod(b.GetType(), message, 1) ?? FindMethod(b.GetType(), message, 0) : FindMethod(b.GetType(), message, 0);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Awaken(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
				SendEnable(b);
		}
		internal static void SendEnable(Behaviour b)
		{
			if (b.enableSent)
				return;
			b.enableSent = true;
			Call(b, "OnEnable");
		}
		internal static void SendDisable(Behaviour b)
		{
			if (!b.enableSent)
				return;
			b.enableSent = false;
			Call(b, "OnDisable");
		}

		// An object became active or inactive in the hierarchy: Awake/OnEnable or OnDisable down its subtree.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Transform t in go.transform.SelfAndDescendants(true).ToList())
			{
				GameObject g = t.gameObject;
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
				{
					if (b.destroyed || g.activeInHierarchy != nowActive)
						continue;
					if (nowActive)
						Awaken(b);
					else
					{
						SendDisable(b);
						if (b is MonoBehaviour m)
							m.StopAllCoroutines();
					}
				}
			}
		}

		// ---- destruction ----
		internal static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed)
				return;
			pendingDestroys.Add((obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj) => DestroyNow(obj, true);
		static void DestroyNow(Object obj, bool messages)
		{
			if (obj is null || obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (messages && go.activeInHierarchy)
					foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
						SendDisable(b);
				foreach (Transform t in go.transform.SelfAndDescendants(true).Reverse().ToList())
					foreach (Component c in t.gameObject.components.ToList())
						DestroyComponent(c, messages);
				go.transform.parentT?.children.Remove(go.transform);
				foreach (Transform t in go.transform.SelfAndDescendants(true).ToList())
					t.gameObject.destroyed = true;
			}
			else if (obj is Transform)
				return;
			else if (obj is Component c)
			{
				if (messages && c is Behaviour b && c.gameObject.activeInHierarchy)
					SendDisable(b);
				DestroyComponent(c, messages);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool messages)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour m)
			{
				m.StopAllCoroutines();
				m.CancelInvoke();
			}
			if (messages && c is Behaviour b && b.awoken)
				Call(b, "OnDestroy");
			c.destroyed = true;
		}

		sealed class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => mainQueue.Enqueue(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => d(state);
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
