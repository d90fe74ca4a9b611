// Stand-in for UniRx's Unity glue: AddTo (dispose with a GameObject or a CompositeDisposable), OnClickAsObservable, ObserveEveryValueChanged, ObservableDestroyTrigger.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class DisposableExtensions
	{
		/// <summary>Disposes the subscription when the GameObject is destroyed (at once if it is already gone).</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			if (!gameObject.TryGetComponent(out ObservableDestroyTrigger trigger))
				trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			trigger.Add(disposable);
			return disposable;
		}
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable =>
			AddTo(disposable, gameObjectComponent == null ? null : gameObjectComponent.gameObject);
		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button) =>
			Rx.Create<Unit>(o =>
			{
				UnityAction click = () => o.OnNext(Unit.Default);
				button.onClick.AddListener(click);
				return Disposable.Create(() => button.onClick.RemoveListener(click));
			});
	}

	public static class ObserveExtensions
	{
		/// <summary>The selected value at once, then each change seen once a frame; completes when the source is gone.</summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
			FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class =>
			Rx.Create<TProperty>(o =>
			{
				bool first = true, done = false;
				TProperty last = default;
				void Check()
				{
					if (done)
						return;
					if (source == null || source is UnityEngine.Object u && u == null)
					{
						done = true;
						o.OnCompleted();
						return;
					}
					TProperty v = propertySelector(source);
					if (first || !EqualityComparer<TProperty>.Default.Equals(last, v))
					{
						first = false;
						last = v;
						o.OnNext(v);
					}
				}
				Check();
				return MainThreadDispatcher.EveryFrame(Check, frameCountType);
			});
	}
}

namespace UniRx.Triggers
{
	/// <summary>Disposes what AddTo gave it when its GameObject is destroyed.</summary>
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool raised, watched;

		internal void Add(IDisposable disposable)
		{
			if (raised)
			{
				disposable.Dispose();
				return;
			}
			disposables.Add(disposable);
			// An object that never became active gets no OnDestroy: a watcher notices it is gone.
			if (!watched && !gameObject.activeInHierarchy)
			{
				watched = true;
				IDisposable w = null;
				w = MainThreadDispatcher.Watch(() =>
				{
					if (this == null)
					{
						w.Dispose();
						ForceRaiseOnDestroy();
					}
				});
			}
		}
		internal void ForceRaiseOnDestroy()
		{
			if (raised)
				return;
			raised = true;
			foreach (IDisposable d in disposables.ToArray())
				d.Dispose();
			disposables.Clear();
		}
		void OnDestroy() => ForceRaiseOnDestroy();
	}
}
