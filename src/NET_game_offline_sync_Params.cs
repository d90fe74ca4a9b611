/*
 * Keeps one JSON array of queued offline records for each EnumOfflineDataType, keyed by the enum
 * name. The constructor reads the first seven enum values, starting at game_start, from the given
 * JSON and fills an empty array for any missing field, so later adds by type find their key.
 * GetData writes all arrays back as fields of one object.
 */
using System.Collections.Generic;


public class NET_game_offline_sync_Params
{
    private Dictionary<string, JSONObject> dicOfflineDataParams;

	public NET_game_offline_sync_Params(JSONObject data) 
	{
        dicOfflineDataParams = new Dictionary<string, JSONObject>(7);

        JSONObject jsonData;

        for (EnumOfflineDataType index = EnumOfflineDataType.game_start; (int)index < 7; ++index)
        {
            jsonData = data.GetField(index.ToString());

            if (jsonData == null) 
            {
                jsonData = new JSONObject(JSONObject.Type.ARRAY);
            }

            dicOfflineDataParams.Add(index.ToString(), jsonData);
        }
    }

    public void AddOfflineData(EnumOfflineDataType type, JSONObject data) 
    {
        // A type outside the seven loaded keys throws KeyNotFoundException.
        dicOfflineDataParams[type.ToString()].Add(data);
    }

    public JSONObject GetData() 
    {
        JSONObject returnData = new JSONObject();

        foreach (KeyValuePair<string, JSONObject> keyValuePair in dicOfflineDataParams)
        {
            returnData.AddField(keyValuePair.Key, keyValuePair.Value);
        }

        return returnData;
    }

    
	public void ClearData()
	{
        foreach (JSONObject data in dicOfflineDataParams.Values)
        {
            data.Clear();
        }
	}

    /// <summary>
    /// Returns false as soon as any array's IsNull is false.
    /// </summary>
    public bool IsEmpty()
    {
        foreach (JSONObject data in dicOfflineDataParams.Values)
        {
            if (data.IsNull == false)
                return false;
        }

        return true;
    }
}
