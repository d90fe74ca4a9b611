// Stand-in for PathologicalGames PoolManager: named pools that spawn prefabs by name and reuse despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public sealed class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>The pool of that name; one not made yet (or gone with its scene) is made in the active scene.</summary>
		public SpawnPool this[string poolName]
		{
			get
			{
				if (!pools.TryGetValue(poolName, out SpawnPool pool) || pool == null)
				{
					pool = new GameObject(poolName).AddComponent<SpawnPool>();
					pool.poolName = poolName;
					pools[poolName] = pool;
				}
				return pool;
			}
		}
	}

	/// <summary>A pool whose transform is the group that holds despawned instances. Prefabs come from Resources by name
	/// (a prefab nobody wrote is a blank placeholder of that name).</summary>
	public sealed class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
		readonly List<Transform> spawned = new List<Transform>(), despawned = new List<Transform>();

		public Transform Spawn(string prefabName) => Spawn(prefabName, null);
		public Transform Spawn(string prefabName, Transform parent)
		{
			despawned.RemoveAll(t => t == null);
			Transform inst = despawned.Find(t => prefabOf[t] == prefabName);
			if (inst != null)
				despawned.Remove(inst);
			else
			{
				if (!prefabs.TryGetValue(prefabName, out GameObject prefab) || prefab == null)
					prefabs[prefabName] = prefab = Resources.Load<GameObject>(prefabName);
				GameObject go = Instantiate(prefab);
				go.name = prefabName;
				inst = go.transform;
				prefabOf[inst] = prefabName;
			}
			inst.SetParent(parent != null ? parent : transform, false);
			spawned.Add(inst);
			inst.gameObject.SetActive(true);
			return inst;
		}

		public void Despawn(Transform instance) => Despawn(instance, transform);
		/// <summary>Deactivates the instance and moves it under parent, ready to be spawned again.</summary>
		public void Despawn(Transform instance, Transform parent)
		{
			if (instance == null || !spawned.Remove(instance))
			{
				Debug.LogWarning($"SpawnPool {poolName}: {(instance == null ? "null" : instance.name)} is not spawned from this pool");
				return;
			}
			instance.gameObject.SetActive(false);
			instance.SetParent(parent != null ? parent : transform, false);
			despawned.Add(instance);
		}

		public bool IsSpawned(Transform instance) => instance != null && spawned.Contains(instance);
	}
}
