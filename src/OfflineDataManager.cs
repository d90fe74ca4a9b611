/*
 * Saves game records made while offline in PlayerPrefs and sends them when the network comes back.
 * Awake restores the saved request from the offlineData key. Start subscribes to
 * InternetReachabilityWatcher and checks the current state at once. An ONLINE state with stored
 * data triggers SyncOfflineData. AddOfflineData creates the request on first use, appends the
 * record and rewrites the whole saved string each time. Sync calls made while a sync is running
 * only add their callbacks, and the single NetworkManager result answers all of them.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class OfflineDataManager : Singleton<OfflineDataManager>
{

    NET_game_offline_sync offlineDataObject;

    /// <summary>
    /// True once a request object exists, even if its arrays hold nothing; IsOfflineDataExist also
    /// checks the content.
    /// </summary>
    public bool HaveOfflineDataToSync()
    {
        if (offlineDataObject == null)
        {
            return false;
        }

        return true;
    }

	void Awake()
	{
        LoadAllLocalData();
	}

    // Use this for initialization
    void Start()
    {
        Singleton<InternetReachabilityWatcher>.Instance.StateNotifier += OnNetworkStateChange;
        OnNetworkStateChange(Singleton<InternetReachabilityWatcher>.Instance.State);
    }

	void OnNetworkStateChange(InternetReachabilityWatcher.eState state)
	{
        if(state == InternetReachabilityWatcher.eState.ONLINE)
		{
            if (IsOfflineDataExist() == false) {
                return;
            }

			SyncOfflineData();
		}
	}

    public string GetOfflineDataToString() 
    {
        return offlineDataObject.GetDataToString();
    }

    public bool IsOfflineDataExist() 
    {
        return (offlineDataObject != null) && offlineDataObject.IsEmpty() == false;
    }

    void LoadAllLocalData()
    {
        string dataString = PlayerPrefs.GetString("offlineData", "none");

        // The "none" default means nothing is saved, and ClearOfflineData writes the same value
        // back.
        if (dataString == "none")  return;

        JSONObject data = new JSONObject(dataString);

        if (data == null || data.IsNull)
        {
            Debug.LogError("offlinedata is null or empty");
           
            return;
        }

        // Only the params part of the saved envelope is used; GetDataToString rebuilds cmd, ca_uid
        // and id when sending.
        JSONObject temp = data.GetField("params");
        InitOfflineJsonClass(temp);
    }

    void InitOfflineJsonClass(JSONObject param) {


        // Only the first initialization takes effect; a later call logs an error and keeps the
        // existing object.
        if (this.offlineDataObject == null)
        {
            this.offlineDataObject = new NET_game_offline_sync(param);
        }
        else
        {
            Debug.LogError("this.offlineDataObject is not null");
        }
    }
    
    public void AddOfflineData(EnumOfflineDataType type, JSONObject data)
    {
        if(offlineDataObject == null)
        {
            InitOfflineJsonClass(new JSONObject(JSONObject.Type.ARRAY));
        }

        offlineDataObject.AddOfflineData(type, data);

        SaveOfflineDataToLocalStorage(offlineDataObject.GetDataToString());
    }

    public void SaveOfflineDataToLocalStorage(string dataToUpdate)
    {
        PlayerPrefs.SetString("offlineData", dataToUpdate);
    }

    public void ClearOfflineData()
	{
        offlineDataObject.ClearData();

        PlayerPrefs.SetString("offlineData", "none");
	}

    //온라인상태에서 바로쏨.
    public void SyncOfflineData(System.Action<bool> OnSuccess = null, System.Action OnFail = null)
    {
        // Without a usable account id ("none" or "off"), OnFail runs at once and no callbacks are
        // stored.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            if(OnFail != null)
            {
                OnFail();
            }

            return;
        }

        notifierSyncSuccess += OnSuccess;
        notifierSyncFail += OnFail;
        
        // The callbacks were already added above, so a call made during a running sync is answered
        // by that sync's result.
        if(syncing)
        {
            return;
        }

        syncing = true;

        Singleton<NetworkManager>.Instance.SyncLocalData(OnSyncSuccessed, OnSyncFailed);
    }

    Action<bool> notifierSyncSuccess;
    Action notifierSyncFail;

    bool syncing = false;
    void OnSyncSuccessed(bool result)
    {
        syncing = false;
        if (notifierSyncSuccess != null)
        {
            notifierSyncSuccess(result);
        }

        // Both lists are cleared, so the callers of this sync are not told of a later one.
        notifierSyncSuccess = null;
        notifierSyncFail = null;
    }

    void OnSyncFailed()
    {
        syncing = false;
        if (notifierSyncFail != null)
        {
            notifierSyncFail();
        }

        notifierSyncSuccess = null;
        notifierSyncFail = null;
    }
}
