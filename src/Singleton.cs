using UnityEngine;

#region Singleton class

/// <summary>
/// Finds the object of type T in the loaded scenes or, if none exists, creates a GameObject named
/// after T that carries T and outlives scene loads. Duplicates are tolerated: the first one found
/// is used. After OnApplicationQuit, Instance makes none and returns null once the object is gone.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;

	protected Singleton()
	{
	}

	public static T Instance
	{
		get
		{
			lock (_lock)
			{
				// A destroyed object compares equal to null, so after a scene change the new
				// scene's object is looked up again.
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));

					// Objects live until every OnApplicationQuit has run; once quitting, a missing
					// one is not made again.
					if (_instance == null && applicationIsQuitting)
					{
						Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
						   "' already destroyed on application quit." +
						   " Won't create again - returning null.");
						return null;
					}

					if (_instance == null)
					{
						// Awake runs inside AddComponent; an Instance call made there finds this
						// component through FindObjectOfType.
						GameObject singleton = new GameObject(typeof(T).ToString());
						_instance = singleton.AddComponent<T>();
						DontDestroyOnLoad(singleton);
					}
				}

				return _instance;
			}
		}
	}

	public virtual void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}
}

#endregion Singleton class
