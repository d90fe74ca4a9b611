using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Sends a game-server message (one command object or a batch array) as the form field "commands".
/// An attempt that gets no reply, times out or gets an error status is sent again, up to retry
/// times; after that onFail gets the status code (-1 when no reply came). The callbacks run on the
/// main thread, and the tag comes back to them as cmd for their logs.
/// </summary>
public class ServerProxy
{
    public void SendMessage(string url, string message, int retry, double connectionTimeout, double timeout,
        Action<HTTPResponse, string, int> onSuccess, Action<int> onFail = null, string tag = "")
    {
        Send(url, message, retry, 0, connectionTimeout, timeout, onSuccess, onFail, tag);
    }

    private void Send(string url, string message, int retry, int tried, double connectionTimeout, double timeout,
        Action<HTTPResponse, string, int> onSuccess, Action<int> onFail, string tag)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, response) =>
        {
            if (req.State == HTTPRequestStates.Finished && response != null && response.IsSuccess)
            {
                if (onSuccess != null)
                    onSuccess(response, tag, tried);
                return;
            }

            if (tried < retry)
            {
                Send(url, message, retry, tried + 1, connectionTimeout, timeout, onSuccess, onFail, tag);
                return;
            }

            int errorCode = response != null ? response.StatusCode : -1;
            Debug.LogFormat("[ServerProxy] {0} failed : {1} {2}", tag, req.State, errorCode);
            if (onFail != null)
                onFail(errorCode);
        });
        request.AddField("commands", message);
        if (connectionTimeout > 0)
            request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout);
        if (timeout > 0)
            request.Timeout = TimeSpan.FromSeconds(timeout);
        request.Send();
    }

    /// <summary>
    /// Signs in (as the Facebook user when logged in, else as a guest) and then downloads the game
    /// init data, which ends with CheckAuthSuccessed set. onComplete runs after a successful init.
    /// </summary>
    public void SetGameInitDataAfterSendAuth(Action onComplete)
    {
        FacebookManager fb = Singleton<FacebookManager>.Instance;
        Singleton<NetworkManager>.Instance.RequestAuthAndGameInit(fb.isFBLogin ? fb.fbAccessToken : string.Empty, onComplete);
    }

    /// <summary>
    /// Friend ranking of one level. onResult gets false and null when the request fails.
    /// </summary>
    public void RequestLevelRankingData(int level, Action<bool, List<GameRank_Json>> onResult)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        JSONObject param = new JSONObject();
        param.AddField("gid", level);
        JSONObject request = network.Command("get_level_ranking", 0, param);

        SendMessage(network.serverURL, request.ToString(), network.retry, network.connectionTimeout, network.timeout,
            (response, cmd, retry) =>
            {
                JSONObject json = new JSONObject(response.DataAsText);
                if (!json.HasSuccess() || !json.list[0].HasField("result"))
                {
                    onResult(false, null);
                    return;
                }
                onResult(true, new List<GameRank_Json>(JsonHelper.FromJson<GameRank_Json>(json.list[0]["result"].ToString())));
            },
            (errorCode) => onResult(false, null), "get_level_ranking");
    }
}
