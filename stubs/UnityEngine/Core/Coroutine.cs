// Stand-in for Unity's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, FixedUpdate, EndOfFrame }
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal MonoBehaviour owner;
		internal string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		int waitFrame;
		float waitUntil;
		internal bool done;
		internal IEnumerator Root;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, methodName = methodName, Root = routine };
			c.stack.Push(routine);
			running.Add(c);
			c.Advance();
			return c;
		}

		internal void Stop()
		{
			done = true;
			running.Remove(this);
		}

		// Runs the routine until it yields something to wait for (nested enumerators run inline).
		void Advance()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done)
					return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
						Stop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (y is Coroutine c && c.done)
					continue;
				waitFor = y;
				waitFrame = Time.frameCount;
				if (y is WaitForSeconds w)
					waitUntil = Time.time + w.seconds;
				return;
			}
		}

		bool Ready(Phase phase)
		{
			switch (waitFor)
			{
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Phase.FixedUpdate;
				case WaitForSeconds _: return phase == Phase.Update && Time.time >= waitUntil && Time.frameCount > waitFrame;
				case Coroutine c: return phase == Phase.Update && c.done;
				case AsyncOperation a: return phase == Phase.Update && a.isDone;
				default: return phase == Phase.Update && Time.frameCount > waitFrame;
			}
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToList())
			{
				if (c.done || !c.Ready(phase))
					continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
					c.Stop();
				else
					c.Advance();
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0)
					until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until)
					return true;
				until = -1;
				return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	// Something that finishes later (resource load, web request); a coroutine yielding it waits until isDone.
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone here; Unity's AsyncOperation also has progress, priority,
		/// allowSceneActivation and a completed event.
		/// </summary>
		public bool isDone { get; private set; }
		internal void Complete() => isDone = true;
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset => loaded;
	}
}
