/// <summary>
/// Wraps the offline sync parameters in a request envelope. GetDataToString builds a JSON object
/// with cmd set to game_offline_sync, the current ca_uid from LocalDataManager, an id of 0 and the
/// params data. Adding, clearing and empty checks pass straight through to the params object.
/// </summary>
public class NET_game_offline_sync
{
	public const string cmd = "game_offline_sync";
	public int id;                          //보내지 않음 : (D)id is integer (unique message id)
	public NET_game_offline_sync_Params @params;
    public string ca_uid = string.Empty;

	public NET_game_offline_sync(JSONObject param) 
	{
		@params = new NET_game_offline_sync_Params(param);
	}

    public void AddOfflineData(EnumOfflineDataType type, JSONObject data) 
    {
        @params.AddOfflineData(type, data);
    }

    public string GetDataToString() 
    {
        JSONObject root = new JSONObject();
        root.AddField("cmd", cmd);
        root.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        root.AddField("id", 0);
        root.AddField("params", @params.GetData());

        return root.ToString();
    }

	public void ClearData()
	{
		@params.ClearData();
	}

    public bool IsEmpty()
    {
        return @params.IsEmpty();
    }
}
