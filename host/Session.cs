using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	// One run of the game: the title scene built from the scene table over a data folder, driven by typed commands
	// (what a player's finger and eyes do). The host feeds it standard input; tests call Run directly.
	public sealed partial class Session
	{
		/// <summary>Steps at the wall clock's pace (the host); otherwise frames run back to back (tests).</summary>
		public bool RealTime { get; set; }
		public bool Quit => Engine.QuitRequested;
		readonly Stopwatch clock = Stopwatch.StartNew();
		double lastFrame;

		public Session(string dataFolder, string scene = SceneTable.TitleScene)
		{
			Engine.Reset(dataFolder);
			SceneTable.Install();
			Engine.LoadScene(scene);
		}

		/// <summary>One frame: as long as the wall clock has moved since the last (RealTime), or 1/60 s.</summary>
		public void Tick()
		{
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step(RealTime ? (float)Math.Max(now - lastFrame, 0.001) : Engine.FrameTime);
			lastFrame = now;
		}

		/// <summary>Runs frames for that many seconds of game-clock time.</summary>
		public void Wait(float seconds)
		{
			if (!RealTime)
			{
				Engine.RunFor(seconds);
				return;
			}
			double end = clock.Elapsed.TotalSeconds + seconds;
			while (!Quit && clock.Elapsed.TotalSeconds < end)
			{
				Tick();
				Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, lastFrame + Engine.FrameTime - clock.Elapsed.TotalSeconds)));
			}
		}

		/// <summary>Executes one command line and answers what it printed.</summary>
		public string Run(string line)
		{
			string output = "";
			Engine.Execute(() => output = Execute(line));
			return output;
		}

		string Execute(string line)
		{
			string[] words = Split(line);
			if (words.Length == 0)
				return "";
			string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
			try
			{
				switch (words[0].ToLowerInvariant())
				{
					case "screen": return Screen();
					case "call": return Call(words.Skip(1).ToArray());
					case "click": return Click(arg);
					case "type": return words.Length < 2 ? "usage: type <name> <text>\n" : Type(words[1], string.Join(" ", words.Skip(2)));
					case "key": return Key(arg);
					case "press": return Press(words.Skip(1).ToArray());
					case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
					case "offline": Application.Online = false; return "";
					case "online": Application.Online = true; return "";
					case "tap": return Tap();
					case "quit": Engine.Quit(); return "";
					default: return "commands: screen, call <Type>.<Method> [args], click <name>, press [right] <name>..., key [<KeyCode>+]<KeyCode>, type <name> <text>, wait <seconds>, offline, online, tap, quit\n";
				}
			}
			catch (Exception e)
			{
				return $"error: {e.Message}\n";
			}
		}

		// Words split on spaces; "double quotes" keep spaces.
		static string[] Split(string line)
		{
			var words = new List<string>();
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)"))
				words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
			return words.ToArray();
		}

		// The active objects of the loaded scenes as an indented tree, with what each UI component shows.
		string Screen()
		{
			var sb = new StringBuilder();
			sb.AppendLine($"scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
			foreach (GameObject root in Engine.Roots())
				Print(root, 0, sb);
			return sb.ToString();
		}
		void Print(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeInHierarchy || (go.hideFlags & HideFlags.HideInHierarchy) != 0)
				return;
			sb.Append(' ', depth * 2).Append(go.name).Append(Describe(go)).AppendLine();
			foreach (Transform child in go.transform)
				Print(child.gameObject, depth + 1, sb);
		}

		// call <Type>.<Method> [args]: as a button wired in the inspector would call it.
		string Call(string[] args)
		{
			int dot = args.Length > 0 ? args[0].LastIndexOf('.') : -1;
			if (dot < 0)
				return "usage: call <Type>.<Method> [args]\n";
			System.Type type = SceneTable.FindType(args[0].Substring(0, dot));
			// The store stand-in answers unpaid; its test hook is for a test's own call, never a typed command.
			if (type == typeof(UnityEngine.Purchasing.StoreStandIn))
				type = null;
			if (type == null)
				return $"no type {args[0].Substring(0, dot)}\n";
			string name = args[0].Substring(dot + 1);
			MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
				.Where(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length - 1 && m.GetParameters().Length >= args.Length - 1)
				.OrderBy(m => m.IsPublic ? 0 : 1).FirstOrDefault();
			if (method == null)
				return $"no method {type.Name}.{name} taking {args.Length - 1} argument(s)\n";
			var target = UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault(c => !(c is Behaviour b) || b.isActiveAndEnabled);
			if (target == null && !method.IsStatic)
				return $"no active {type.Name}\n";
			ParameterInfo[] ps = method.GetParameters();
			object[] values = ps.Select((p, i) => i + 1 < args.Length ? Convert(args[i + 1], p.ParameterType) : p.DefaultValue).ToArray();
			object result;
			try
			{
				result = method.Invoke(method.IsStatic ? null : target, values);
			}
			catch (TargetInvocationException e)
			{
				UnityEngine.Debug.LogException(e.InnerException);
				return $"error: {e.InnerException.GetType().Name}: {e.InnerException.Message}\n";
			}
			return method.ReturnType == typeof(void) ? "" : $"{result}\n";
		}

		static object Convert(string s, System.Type t)
		{
			if (t == typeof(string))
				return s;
			if (t.IsEnum)
				return Enum.Parse(t, s, true);
			if (t == typeof(bool))
				return s == "1" || bool.Parse(s);
			return System.Convert.ChangeType(s, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
		}

		// tap: the player leaves the game (focus and pause lost: it schedules its reminders), the device sleeps until the
		// first reminder shows, and the player taps it: the game comes back and hears of the tap.
		string Tap()
		{
			Engine.SendApplicationFocus(false);
			Engine.SendApplicationPause(true);
			// A second more than the wait, for the tap: the reminder has shown by then.
			float away = UTNotifications.Manager.Instance.SecondsToNext + 1;
			if (away > 0)
				Engine.Sleep(away);
			UTNotifications.ReceivedNotification tapped = UTNotifications.Manager.Instance.Tap();
			Engine.SendApplicationPause(false);
			Engine.SendApplicationFocus(true);
			Tick();
			Tick();
			return tapped == null ? "no reminder scheduled\n" : $"tapped reminder #{tapped.id} after {away:0} s: {tapped.title} / {tapped.text}\n";
		}

		// key <KeyCode>: down for one frame (Escape is Android's back button), up on the next; key LeftControl+S holds
		// the keys before the last while it is pressed.
		string Key(string name)
		{
			KeyCode[] keys = name.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
			foreach (KeyCode k in keys.SkipLast(1))
				Input.Hold(k, true);
			Input.Press(keys[^1]);
			Tick();
			Tick();
			foreach (KeyCode k in keys.SkipLast(1))
				Input.Hold(k, false);
			return "";
		}

		// press [right] <name> [<name>…]: the pointer enters the first object and the left (or right) mouse button goes
		// down there; held, the pointer drags over the others (entering each), then the button comes up.
		string Press(string[] words)
		{
			bool right = words.Length > 0 && words[0] == "right";
			GameObject[] path = words.Skip(right ? 1 : 0).Select(n => Named(n).FirstOrDefault()).ToArray();
			if (path.Length == 0 || path.Contains(null))
				return path.Length == 0 ? "usage: press [right] <name> [<name>...]\n" : $"no active {words[Array.IndexOf(path, null) + (right ? 1 : 0)]}\n";
			KeyCode button = right ? KeyCode.Mouse1 : KeyCode.Mouse0;
			var data = new PointerEventData { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
			for (int i = 0; i < path.Length; i++)
			{
				data.pointerCurrentRaycast = new RaycastResult { gameObject = path[i] };
				foreach (IPointerEnterHandler h in path[i].GetComponents<IPointerEnterHandler>())
					h.OnPointerEnter(data);
				if (i > 0)
					continue;
				Input.Hold(button, true);
				Tick();
				foreach (IPointerDownHandler h in path[0].GetComponents<IPointerDownHandler>())
					h.OnPointerDown(data);
			}
			Input.Hold(button, false);
			Tick();
			return "";
		}

		// The active object of that name (or path ending "Parent/Name"); the one made last when several are shown.
		static IEnumerable<GameObject> Named(string name) =>
			Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
				.Where(g => Path(g) == name || Path(g).EndsWith("/" + name)).Reverse();
		static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;
	}
}
