// Stand-in for UniRx's Observable: factories on the frame clock and the operators the game chains, handed on to System.Reactive.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public enum FrameCountType { Update, FixedUpdate }

	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	sealed class Connectable<T> : IConnectableObservable<T>
	{
		internal readonly System.Reactive.Subjects.IConnectableObservable<T> inner;
		internal Connectable(System.Reactive.Subjects.IConnectableObservable<T> inner) { this.inner = inner; }
		public IDisposable Connect() => inner.Connect();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}

	public static class Observable
	{
		// ---- factories ----
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
		public static IObservable<T> Return<T>(T value) => Rx.Return(value);
		/// <summary>One 0 after dueTime of (scaled) frame time, then completes.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadDispatcher.Scheduler);
		/// <summary>0, 1, 2 … once a frame from the next frame on.</summary>
		public static IObservable<long> EveryUpdate() => EveryFrame(FrameCountType.Update);
		public static IObservable<long> EveryFixedUpdate() => EveryFrame(FrameCountType.FixedUpdate);
		static IObservable<long> EveryFrame(FrameCountType frame) =>
			Rx.Create<long>(o => { long n = 0; return MainThreadDispatcher.EveryFrame(() => o.OnNext(n++), frame); });
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) =>
			Rx.Create<Unit>(o =>
			{
				IDisposable d = null;
				d = MainThreadDispatcher.EveryFrame(() =>
				{
					d.Dispose();
					o.OnNext(Unit.Default);
					o.OnCompleted();
				}, frameCountType);
				return d;
			});
		/// <summary>The last value of each source, once all have completed.</summary>
		public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) =>
			Rx.Select(Rx.Zip(Array.ConvertAll(sources, Rx.LastAsync)), last => System.Linq.Enumerable.ToArray(last));

		// ---- operators ----
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
		public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
		public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
		public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries) => Rx.Buffer(source, windowBoundaries);
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Throttle(source, dueTime, MainThreadDispatcher.Scheduler);
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, MainThreadDispatcher.Scheduler);
		public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
		public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception => Rx.Catch(source, errorHandler);
		public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source) => new Connectable<T>(Rx.PublishLast(source));
		/// <summary>
		/// Only accepts what PublishLast here returned, since it casts to Connectable; any other
		/// IConnectableObservable throws InvalidCastException, whereas UniRx's RefCount takes any
		/// connectable source.
		/// </summary>
		public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source) => Rx.RefCount(((Connectable<T>)source).inner);
		public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => System.ObservableExtensions.Subscribe(source, onNext, onError);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
	}
}
