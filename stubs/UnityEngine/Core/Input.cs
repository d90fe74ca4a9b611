// Stand-in for Unity's Input: keys and mouse buttons the host or a test presses for one frame, or holds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), kept = new HashSet<KeyCode>();
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

		/// <summary>The key goes down on the next frame, stays held that frame and comes up on the one after.</summary>
		public static void Press(KeyCode key) { lock (queued) queued.Add(key); }
		public static void PressMouseButton(int button) => Press(KeyCode.Mouse0 + button);
		/// <summary>The key goes down on the next frame and stays held until let go; it comes up on the frame after.</summary>
		public static void Hold(KeyCode key, bool hold) { lock (queued) if (hold) kept.Add(key); else kept.Remove(key); }

		internal static void NextFrame()
		{
			up.Clear();
			up.UnionWith(held);
			held.Clear();
			down.Clear();
			lock (queued)
			{
				down.UnionWith(queued);
				queued.Clear();
				down.UnionWith(kept.Except(up));
				held.UnionWith(kept);
				up.ExceptWith(kept);
			}
			held.UnionWith(down);
		}
		internal static void Reset()
		{
			lock (queued) { queued.Clear(); kept.Clear(); }
			down.Clear(); up.Clear(); held.Clear();
		}
	}
}
