/*
 * Gives each popup type T one shared instance, found in the scene or else built from a prefab by
 * PopupManager under T's type name. The lookup runs under a lock and returns null once the
 * application is quitting.
 */
using UnityEngine;

#region Popup singletone class

public class PopupSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;

	public static T Instance
	{
		get
		{
			if (applicationIsQuitting)
			{
				Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
				   "' already destroyed on application quit." +
				   " Won't create again - returning null.");
				return null;
			}

			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));

					if (FindObjectsOfType(typeof(T)).Length > 1)
					{
						Debug.LogError("[Singleton] Something went really wrong " +
						   " - there should never be more than 1 singleton!" +
						   " Reopening the scene might fix it.");
						return _instance;
					}

					if (_instance == null)
					{
						Transform popup = Singleton<PopupManager>.Instance.MakePopupPrefab(typeof(T).ToString());
						_instance = popup.GetComponent<T>();
					}
				}

				return _instance;
			}
		}
	}

	/// <summary>
	/// applicationIsQuitting is static for each T, so quitting on any one instance makes Instance
	/// return null for that whole popup type.
	/// </summary>
	public void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}
}

#endregion Popup singletone class
