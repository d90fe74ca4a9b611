// Stand-in for BestHTTP: requests sent with HttpClient, their callbacks run on the main thread during a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }
	/// <summary>
	/// This stub has no Processing or Aborted state, unlike BestHTTP, so a request goes straight
	/// from Queued to Finished, Error or a timeout state.
	/// </summary>
	public enum HTTPRequestStates { Initial, Queued, Finished, Error, ConnectionTimedOut, TimedOut }
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPResponse
	{
		public int StatusCode { get; }
		public byte[] Data { get; }
		public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
		public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}
	}

	public class HTTPRequest
	{
		static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>(), headers = new List<KeyValuePair<string, string>>();

		readonly Uri uri;
		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public HTTPRequestStates State { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			method = methodType;
			this.callback = callback;
		}

		/// <summary>A form field: the fields travel url-encoded in the body.</summary>
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

		/// <summary>Sends in the background. Without network, or to an address off this machine (design: only the local
		/// stand-in server is ever called), it ends in the Error state without sending.</summary>
		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Queued;
			if (Application.internetReachability == NetworkReachability.NotReachable || !uri.IsLoopback)
				Finish(HTTPRequestStates.Error, null);
			else
				_ = SendAsync();
			return this;
		}

		async Task SendAsync()
		{
			var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
			if (RawData != null)
				message.Content = new ByteArrayContent(RawData);
			else if (fields.Count > 0)
				message.Content = new FormUrlEncodedContent(fields);
			foreach (var h in headers)
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(h.Key);
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			using var cts = new CancellationTokenSource(Timeout);
			try
			{
				HttpResponseMessage r = await Client(ConnectTimeout).SendAsync(message, cts.Token).ConfigureAwait(false);
				byte[] data = await r.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
				Finish(HTTPRequestStates.Finished, new HTTPResponse((int)r.StatusCode, data));
			}
			catch (Exception e)
			{
				Finish(cts.IsCancellationRequested ? HTTPRequestStates.TimedOut
					: e is OperationCanceledException || e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut
					: HTTPRequestStates.Error, null);
			}
		}

		// The outcome is recorded and the callback run on the main thread, during the next frame.
		void Finish(HTTPRequestStates state, HTTPResponse response) => Engine.Post(() =>
		{
			State = state;
			callback?.Invoke(this, response);
		});

		static HttpClient Client(TimeSpan connectTimeout)
		{
			lock (clients)
			{
				// Cookies are neither kept nor sent here, unlike BestHTTP, which keeps a cookie
				// jar by default.
				if (!clients.TryGetValue(connectTimeout, out HttpClient client))
					clients[connectTimeout] = client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = connectTimeout, UseCookies = false })
						{ Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				return client;
			}
		}
	}
}
