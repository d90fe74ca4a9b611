using UnityEngine;

/// <summary>
/// Logs at startup whether unsent offline data exists.
/// </summary>
public class OfflineDataManagerTest : MonoBehaviour
{
	// Use this for initialization
	void Start () {
        Debug.Log(Singleton<OfflineDataManager>.Instance.IsOfflineDataExist());
	}
}
