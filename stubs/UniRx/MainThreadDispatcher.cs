// Stand-in for UniRx's MainThreadDispatcher: the hidden runner that delivers UniRx events on the main thread, frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		sealed class Entry { public Action action; public bool dead; }
		static readonly List<Entry> watchers = new List<Entry>(), updates = new List<Entry>(), fixedUpdates = new List<Entry>();
		static MainThreadDispatcher instance;
		/// <summary>The frame clock (scaled time) that UniRx's time-based operators run on.</summary>
		internal static readonly FrameScheduler Scheduler = new FrameScheduler();

		// Made on first use; a new run (the old runner destroyed) starts clean.
		internal static void Ensure()
		{
			if (instance != null)
				return;
			watchers.Clear();
			updates.Clear();
			fixedUpdates.Clear();
			Scheduler.Clear();
			var go = new GameObject("MainThreadDispatcher") { hideFlags = HideFlags.HideAndDontSave };
			DontDestroyOnLoad(go);
			instance = go.AddComponent<MainThreadDispatcher>();
		}

		/// <summary>Runs action every frame (or every fixed step) until the result is disposed.</summary>
		internal static IDisposable EveryFrame(Action action, FrameCountType frame = FrameCountType.Update) =>
			Register(frame == FrameCountType.FixedUpdate ? fixedUpdates : updates, action);
		// Watchers run before timers and frame work (destroyed-object checks).
		internal static IDisposable Watch(Action action) => Register(watchers, action);
		static IDisposable Register(List<Entry> list, Action action)
		{
			Ensure();
			var e = new Entry { action = action };
			list.Add(e);
			return Disposable.Create(() => { e.dead = true; list.Remove(e); });
		}

		void Update()
		{
			Run(watchers);
			Scheduler.Advance(Time.deltaTime);
			Run(updates);
		}
		void FixedUpdate() => Run(fixedUpdates);
		static void Run(List<Entry> list)
		{
			foreach (Entry e in list.ToArray())
				if (!e.dead)
					Guard(e.action);
		}
		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	/// <summary>An Rx scheduler on the frame clock: due work runs in the dispatcher's Update.</summary>
	sealed class FrameScheduler : IScheduler
	{
		sealed class Item { public double at; public Action run; public bool dead; }
		readonly List<Item> items = new List<Item>();
		double clock;

		public DateTimeOffset Now => DateTimeOffset.UnixEpoch.AddSeconds(clock);
		internal void Clear()
		{
			lock (items)
				items.Clear();
		}
		internal void Advance(float deltaTime)
		{
			Item[] due;
			lock (items)
			{
				clock += deltaTime;
				due = items.Where(i => i.at <= clock).ToArray();
				items.RemoveAll(i => i.at <= clock);
			}
			foreach (Item i in due)
				if (!i.dead)
					MainThreadDispatcher.Guard(i.run);
		}

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);
		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			MainThreadDispatcher.Ensure();
			var inner = new System.Reactive.Disposables.SingleAssignmentDisposable();
			var item = new Item();
			item.run = () => inner.Disposable = action(this, state);
			lock (items)
			{
				item.at = clock + Math.Max(0, dueTime.TotalSeconds);
				items.Add(item);
			}
			return System.Reactive.Disposables.StableCompositeDisposable.Create(Disposable.Create(() => item.dead = true), inner);
		}
	}
}
