using UnityEngine;

public class SampleWebView: MonoBehaviour
{
    public UnityEngine.UI.Text txtStatus;
    WebViewObject webViewObject;
    public RectTransform webViewSize;
    private string Url = "https://toyparty.example/toyparty/pp.html";

    System.Collections.IEnumerator Start() {
        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        webViewObject.Init(
            cb: (msg) => {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                txtStatus.text += msg;
                txtStatus.text += "\n";
            },
            err: (msg) => {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
                txtStatus.text += msg;
                txtStatus.text += "\n";
            },
            started: (msg) => {
                Debug.Log(string.Format("CallOnStarted[{0}]", msg));
            },
            ld: (msg) => {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                // After each page load the page's JavaScript calls back into the cb handler with
                // the user agent string, which then appears in txtStatus.
                webViewObject.EvaluateJS(@"Unity.call('ua=' + navigator.userAgent)");
            },
            enableWKWebView: true
            );

        Rect margin = RectTransformToScreenSpace(webViewSize);

        Debug.Log(margin);

        // Margins are measured inward from each screen edge, while the rect's y grows upward from
        // the bottom. Example: on a 1080x1920 screen, a rect at x 40, y 100, sized 1000 by 1600,
        // gives left 40, top 1920-1700=220, right 1080-1040=40 and bottom 100.
        webViewObject.SetMargins(
            (int)margin.x,
            Screen.height - (int)(margin.y + margin.height),
            Screen.width - (int)(margin.width + margin.x),
            (int)margin.y);

        webViewObject.SetVisibility(true);
        if (Url.StartsWith("http")) {
            webViewObject.LoadURL(Url.Replace(" ", "%20"));
        } else {
            var exts = new string[]{
        ".jpg",
        ".js",
        ".html"  // should be last
      };
            // .html must come last because loading it breaks out of the loop, so the other files
            // have to be copied before it.
            foreach (var ext in exts) {
                var url = Url.Replace(".html", ext);
                var src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
                var dst = System.IO.Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                // A path containing "://" is read with WWW; any other path is read directly from
                // disk.
                if (src.Contains("://")) {  // for Android
                    var www = new WWW(src);
                    yield return www;
                    result = www.bytes;
                } else {
                    result = System.IO.File.ReadAllBytes(src);
                }
                System.IO.File.WriteAllBytes(dst, result);
                if (ext == ".html") {
                    webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }
    }

    Rect RectTransformToScreenSpace(RectTransform rt)
    {
        // Treats rt.position as the centre of the rect and scales the local size by lossyScale to
        // get its size on screen.
        Vector2 size = Vector2.Scale(rt.rect.size, rt.lossyScale);
        return new Rect((Vector2)rt.position - (size * 0.5f), size);
    }

    void OnGUI()
    {
        GUI.enabled = webViewObject.CanGoBack();
        if (GUI.Button(new Rect(10, 10, 80, 80), "<"))
            webViewObject.GoBack();
        GUI.enabled = true;

        GUI.enabled = webViewObject.CanGoForward();
        if (GUI.Button(new Rect(100, 10, 80, 80), ">"))
            webViewObject.GoForward();
        GUI.enabled = true;

        GUI.TextField(new Rect(200, 10, 300, 80), "" + webViewObject.Progress());

        if (GUI.Button(new Rect(600, 10, 80, 80), "*")) {
            var obj = GameObject.Find("WebViewObject");
            if (obj != null) {
                Destroy(obj);
            } else {
                // Running Start again builds a fresh WebViewObject after this same button
                // destroyed the previous one.
                StartCoroutine(Start());
            }
        }

        GUI.enabled = true;
    }
}
