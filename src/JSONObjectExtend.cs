/// <summary>
/// Helpers for the game-server commands and replies built on JSONObject.
/// </summary>
public static class JSONObjectExtend
{
    /// <summary>
    /// Writes the command name and its id, which is its index in a batch.
    /// </summary>
    public static void SetCMD(this JSONObject json, string cmd, int id = 0)
    {
        json.AddField("cmd", cmd);
        json.AddField("id", id);
    }

    /// <summary>
    /// Adds this player's server account id.
    /// </summary>
    public static void SetCAUID(this JSONObject json)
    {
        json.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
    }

    /// <summary>
    /// True when the reply's first element (or the object itself) carries "success": true.
    /// </summary>
    public static bool HasSuccess(this JSONObject json)
    {
        if (json == null || json.list == null)
            return false;

        JSONObject element = json;
        if (json.type == JSONObject.Type.ARRAY)
        {
            if (json.list.Count == 0)
                return false;
            element = json.list[0];
        }

        return element != null && element.HasField("success") && element.GetField("success").b;
    }
}
