// Stand-in for UniRx's Subject, ReactiveProperty, Unit, Disposable and CompositeDisposable.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public struct Unit
	{
		public static Unit Default => default;
	}

	public static class Disposable
	{
		public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
	}

	/// <summary>Holds subscriptions; Clear disposes and drops them, Dispose also disposes any added later.</summary>
	public sealed class CompositeDisposable : IDisposable
	{
		readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();
		public void Add(IDisposable item) => inner.Add(item);
		public void Clear() => inner.Clear();
		public void Dispose() => inner.Dispose();
	}

	/// <summary>Hands each value on to the observers subscribed at that moment (no replay).</summary>
	public sealed class Subject<T> : IObservable<T>, IObserver<T>
	{
		readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
		public void OnNext(T value) => inner.OnNext(value);
		public void OnError(Exception error) => inner.OnError(error);
		public void OnCompleted() => inner.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}

	/// <summary>A value that tells its subscribers the current value at once, then each change.</summary>
	public class ReactiveProperty<T> : IObservable<T>
	{
		T value;
		readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get => value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
					return;
				this.value = value;
				changes.OnNext(value);
			}
		}
		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			return changes.Subscribe(observer);
		}
	}
}
