// Stand-in for DOTween (DG.Tweening): tweens and sequences that run on the frame clock, finish and fire their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only these eases exist in this stub; DOTween also has others, such as the Cubic, Circ and
	/// Elastic families.
	/// </summary>
	public enum Ease { Unset, Linear, InSine, OutSine, OutQuad, InOutQuad, InQuart, OutQuart, OutExpo, InBack, OutBack, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal float delay, delayElapsed, position;
		internal int loops = 1, lastLoop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool active = true, playing = true, started, finished;
		internal float at; // start inside the parent sequence
		internal TweenCallback onComplete;

		internal abstract float Duration { get; }
		internal float FullDuration => loops < 0 ? float.PositiveInfinity : Duration * loops;
		internal virtual void Startup() { }
		internal abstract void ApplyAt(float local);
		internal virtual void RewindValues() => ApplyAt(0);
		internal virtual void LoopChanged() { }
		internal virtual bool TargetGone => target is UnityEngine.Object o && o == null;

		// Moves the playhead to pos (after the delay, across loops) and fires the callbacks it passes.
		internal void Goto(float pos)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			float d = Duration, full = FullDuration;
			bool end = pos >= full;
			int loop = d <= 0 ? 0 : end ? loops - 1 : (int)(pos / d);
			float local = d <= 0 ? 0 : end ? d : pos - loop * d;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				local = d - local;
			if (loop != lastLoop)
			{
				lastLoop = loop;
				LoopChanged();
			}
			ApplyAt(local);
			if (end && !finished)
			{
				finished = true;
				onComplete?.Invoke();
			}
			else if (!end)
				finished = false;
		}

		internal void Rewind()
		{
			if (!started)
				return;
			lastLoop = 0;
			finished = false;
			RewindValues();
		}

		// One frame of a top-level tween.
		internal void Step()
		{
			if (!active || !playing)
				return;
			if (TargetGone)
			{
				Kill();
				return;
			}
			float dt = Time.deltaTime;
			if (delayElapsed < delay)
			{
				delayElapsed += dt;
				if (delayElapsed < delay)
					return;
				dt = delayElapsed - delay;
				delayElapsed = delay;
			}
			position = Math.Min(position + dt, FullDuration);
			try
			{
				Goto(position);
			}
			catch (Exception e)
			{
				// A failing target or callback ends the tween (as DOTween's safe mode does).
				Debug.LogException(e);
				Kill();
				return;
			}
			if (finished)
				Kill();
		}

		public void Kill(bool complete = false)
		{
			if (complete)
				Complete();
			active = playing = false;
			DOTween.tweens.Remove(this);
		}
		void Complete()
		{
			if (!active || finished || loops < 0)
				return;
			delayElapsed = delay;
			Goto(position = FullDuration);
			Kill();
		}
		public void Pause() => playing = false;
		public void Restart(bool includeDelay = true)
		{
			if (!active)
				return;
			Rewind();
			position = 0;
			delayElapsed = includeDelay ? 0 : delay;
			playing = true;
		}
		public bool IsActive() => active;
		public bool IsPlaying() => active && playing;

		internal static float Evaluate(Ease ease, float t)
		{
			const float c1 = 1.70158f, c3 = c1 + 1;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
				case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
				case Ease.InBack: return c3 * t * t * t - c1 * t * t;
				case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
				case Ease.OutBounce:
					const float n = 7.5625f, k = 2.75f;
					if (t < 1 / k) return n * t * t;
					if (t < 2 / k) return n * (t -= 1.5f / k) * t + 0.75f;
					if (t < 2.5 / k) return n * (t -= 2.25f / k) * t + 0.9375f;
					return n * (t -= 2.625f / k) * t + 0.984375f;
				default: return t * (2 - t); // OutQuad, DOTween's default
			}
		}
	}

	/// <summary>A tween of one value: the start is read when it starts (after its delay).</summary>
	public class Tweener : Tween
	{
		readonly float duration;
		readonly Func<Action<float>> setup;
		Action<float> apply;

		internal Tweener(object target, float duration, Func<Action<float>> setup)
		{
			this.target = target;
			this.duration = duration;
			this.setup = setup;
		}
		internal override float Duration => duration;
		internal override void Startup() => apply = setup();
		internal override void ApplyAt(float local) => apply(duration <= 0 ? 1 : Evaluate(ease, local / duration));
	}

	public sealed class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();
		float tail, lastAt;

		internal override float Duration
		{
			get
			{
				float d = tail;
				foreach (Tween c in children)
					d = Math.Max(d, c.at + c.delay + c.FullDuration);
				return d;
			}
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.tweens.Remove(t);
			t.at = lastAt = atPosition;
			children.Add(t);
			return this;
		}
		public Sequence Append(Tween t) => Insert(Duration, t);
		public Sequence Join(Tween t) => Insert(lastAt, t);
		public Sequence AppendInterval(float interval)
		{
			tail = Duration + interval;
			return this;
		}
		public Sequence AppendCallback(TweenCallback callback) => Insert(Duration, new Tweener(null, 0, () => _ => { }) { onComplete = callback });

		/// <summary>
		/// The sequence's own ease is never applied here: its children get the raw local time even
		/// after SetEase, unlike DOTween, which eases a sequence's timeline as a whole.
		/// </summary>
		internal override void ApplyAt(float local)
		{
			for (int i = children.Count - 1; i >= 0; i--)
				if (local < children[i].at + children[i].delay)
					children[i].Rewind();
			foreach (Tween c in children)
				if (local >= c.at + c.delay)
					c.Goto(Math.Min(local - c.at - c.delay, c.FullDuration));
		}
		internal override void RewindValues()
		{
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].Rewind();
		}
		internal override void LoopChanged() => RewindValues();
		internal override bool TargetGone => children.Exists(c => c.TargetGone);
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent runner;

		// The hidden runner (as the real plugin's "[DOTween]" object) is made on first use; a new run starts clean.
		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
			return t;
		}
		internal static void Update()
		{
			foreach (Tween t in tweens.ToArray())
				t.Step();
		}

		public static Sequence Sequence() => Add(new Sequence());
		public static int Kill(object target, bool complete = false)
		{
			int n = 0;
			if (target is null)
				return 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && Equals(t.target, target))
				{
					t.Kill(complete);
					n++;
				}
			return n;
		}
	}

	sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() => DOTween.Update();
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
