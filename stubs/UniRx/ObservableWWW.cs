// Stand-in for UniRx's ObservableWWW: a WWW request as an observable, finished on the main thread during a frame.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class ObservableWWW
	{
		public static IObservable<WWW> GetWWW(string url) => Fetch(() => new WWW(url));
		public static IObservable<WWW> PostWWW(string url, WWWForm content) => Fetch(() => new WWW(url, content));

		// Each subscription sends the request; the frames poll it and end the stream with the WWW or a WWWErrorException.
		// With no network it fails on the next frame without sending.
		static IObservable<WWW> Fetch(Func<WWW> send) =>
			Rx.Create<WWW>(o =>
			{
				WWW www = Application.internetReachability == NetworkReachability.NotReachable ? null : send();
				IDisposable poll = null;
				poll = MainThreadDispatcher.EveryFrame(() =>
				{
					if (www != null && !www.isDone)
						return;
					poll.Dispose();
					if (www == null || !string.IsNullOrEmpty(www.error))
						o.OnError(new WWWErrorException(www));
					else
					{
						o.OnNext(www);
						o.OnCompleted();
					}
				});
				return poll;
			});
	}

	public class WWWErrorException : Exception
	{
		public WWWErrorException(WWW www) : base(www == null ? "Cannot resolve destination host (not reachable)" : www.error) { }
	}
}
