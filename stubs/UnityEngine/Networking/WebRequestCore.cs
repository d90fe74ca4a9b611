// Stand-in for the HTTP transport under Unity's WWW (UnityEngine.Networking): real requests through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	// One request on a worker thread; its result is taken over on the main thread when Poll() sees it finished.
	internal sealed class WebRequestCore
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
		const string Unreachable = "Cannot resolve destination host";

		readonly CancellationTokenSource cts = new CancellationTokenSource();
		readonly Task<(byte[] data, string error, Dictionary<string, string> headers)> task;
		public bool done;
		public byte[] data = new byte[0];
		public string error;
		public Dictionary<string, string> headers = new Dictionary<string, string>();

		// No network, a scheme other than http(s)/file, or a host other than this machine (no run reaches outside
		// addresses): the request fails at once with an error, as when offline.
		public WebRequestCore(string url, byte[] body, IDictionary<string, string> requestHeaders)
		{
			// The Android package's assets (jar:file://<dataPath>!/assets/…) are the build's streaming-assets folder.
			string assets = "jar:file://" + Application.dataPath + "!/assets/";
			if (url != null && url.StartsWith(assets))
				url = new Uri(Path.Combine(Application.streamingAssetsPath, url.Substring(assets.Length))).AbsoluteUri;
			string fail = null;
			Uri uri = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u : null;
			if (Application.internetReachability == NetworkReachability.NotReachable && !(uri?.IsFile ?? false))
				fail = Unreachable;
			else if (uri == null || !(uri.IsFile || uri.Scheme == "http" || uri.Scheme == "https"))
				fail = "Unsupported URL";
			else if (!uri.IsFile && !uri.IsLoopback)
				fail = Unreachable;
			task = fail != null ? Task.FromResult((new byte[0], fail, new Dictionary<string, string>()))
				: uri.IsFile ? Task.Run(() => ReadFile(uri.LocalPath)) : Send(uri, body, requestHeaders, cts.Token);
		}

		static (byte[], string, Dictionary<string, string>) ReadFile(string path)
		{
			try { return (File.ReadAllBytes(path), null, new Dictionary<string, string>()); }
			catch (Exception) { return (new byte[0], "Cannot connect to destination host", new Dictionary<string, string>()); }
		}

		static async Task<(byte[], string, Dictionary<string, string>)> Send(Uri uri, byte[] body, IDictionary<string, string> requestHeaders, CancellationToken token)
		{
			try
			{
				using var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (body != null)
					request.Content = new ByteArrayContent(body);
				foreach (var h in requestHeaders ?? new Dictionary<string, string>())
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
						request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false);
				byte[] data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				var headers = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
				int code = (int)response.StatusCode;
				return (data, code >= 400 ? $"{code} {response.ReasonPhrase}" : null, headers);
			}
			catch (Exception)
			{
				return (new byte[0], token.IsCancellationRequested ? "Request aborted" : "Cannot connect to destination host", new Dictionary<string, string>());
			}
		}

		public bool Poll()
		{
			if (!done && task.IsCompleted)
			{
				(data, error, headers) = task.Result;
				done = true;
			}
			return done;
		}

		public void Abort() => cts.Cancel();
	}
}
