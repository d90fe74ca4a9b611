// Stand-in for unity-webview's WebViewObject: nothing is fetched or drawn; pages "load" on later frames (fail when offline) with history for back/forward.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onJS, onError, onStarted, onLoaded;
	readonly List<string> history = new List<string>();
	int current = -1, progress;

	/// <summary>
	/// enableWKWebView is ignored. cb is stored but never called, because no page here runs script;
	/// in unity-webview, cb receives the messages a page sends through Unity.call.
	/// </summary>
	public void Init(Action<string> cb = null, Action<string> err = null, Action<string> started = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		onJS = cb; onError = err; onStarted = started; onLoaded = ld;
		Debug.Log("[WebView stand-in] Init");
	}

	public void LoadURL(string url)
	{
		history.RemoveRange(current + 1, history.Count - current - 1);
		history.Add(url);
		current++;
		Open();
	}

	void Open()
	{
		string url = history[current];
		progress = 0;
		Debug.Log("[WebView stand-in] load " + url);
		StandIns.Later.Run(() => onStarted?.Invoke(url), () =>
		{
			progress = 100;
			if (Application.internetReachability == NetworkReachability.NotReachable && !url.StartsWith("file:"))
				onError?.Invoke("net::ERR_INTERNET_DISCONNECTED");
			else
				onLoaded?.Invoke(url);
		});
	}

	public void EvaluateJS(string js) => Debug.Log("[WebView stand-in] no script engine, not run: " + js);
	public void SetMargins(int left, int top, int right, int bottom) => Debug.LogFormat("[WebView stand-in] margins {0} {1} {2} {3}", left, top, right, bottom);
	public void SetVisibility(bool visible) => Debug.Log("[WebView stand-in] " + (visible ? "shown" : "hidden"));
	public bool CanGoBack() => current > 0;
	public bool CanGoForward() => current < history.Count - 1;
	public int Progress() => progress;

	public void GoBack()
	{
		if (!CanGoBack())
			return;
		current--;
		Open();
	}

	public void GoForward()
	{
		if (!CanGoForward())
			return;
		current++;
		Open();
	}
}
