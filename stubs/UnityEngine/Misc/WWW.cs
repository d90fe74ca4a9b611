// Stand-in for Unity's WWW and WWWForm: an HTTP GET or form POST; a coroutine yielding it waits until it is done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebRequestCore request;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			request = new WebRequestCore(url, postData, headers);
		}

		public string url { get; }
		// The result is taken over here, on the main thread, during the frame that asks.
		public bool isDone => request.Poll();
		public override bool keepWaiting => !isDone;
		public string error => isDone ? request.error : null;
		public byte[] bytes => isDone ? request.data : new byte[0];
		public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
		public Dictionary<string, string> responseHeaders => isDone ? request.headers : new Dictionary<string, string>();

		// The downloaded PNG/JPEG, kept encoded; the texture takes the image's size.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				LoadImageIntoTexture(t);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

		public void Dispose() => request.Abort();
	}

	// Fields sent url-encoded, as Unity does when no binary data is added.
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public byte[] data => Encoding.UTF8.GetBytes(body.ToString());

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0)
				body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}
}
