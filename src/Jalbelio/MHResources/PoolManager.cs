using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps released instances of each prefab, inactive, to be spawned again.
/// </summary>
public static class PoolManager
{
	private static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
	private static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();
	private static GameObject poolsRoot;

	private static Stack<GameObject> Pool(GameObject prefab)
	{
		Stack<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new Stack<GameObject>();
			pools[prefab] = pool;
		}
		return pool;
	}

	private static Transform Root()
	{
		if (poolsRoot == null)
		{
			poolsRoot = new GameObject("Pools");
			Object.DontDestroyOnLoad(poolsRoot);
		}
		return poolsRoot.transform;
	}

	/// <summary>
	/// Fills the prefab's pool up to size instances.
	/// </summary>
	public static void WarmPool(GameObject prefab, int size)
	{
		Stack<GameObject> pool = Pool(prefab);
		while (pool.Count < size)
		{
			GameObject go = Object.Instantiate(prefab, Root(), false);
			go.SetActive(false);
			prefabOfInstance[go] = prefab;
			pool.Push(go);
		}
	}

	/// <summary>
	/// A released instance of the prefab, active and without a parent, or a new one.
	/// </summary>
	public static GameObject SpawnObject(GameObject prefab)
	{
		Stack<GameObject> pool = Pool(prefab);
		GameObject go = null;
		while (go == null && pool.Count > 0) go = pool.Pop();
		if (go == null)
		{
			go = Object.Instantiate(prefab);
			prefabOfInstance[go] = prefab;
		}
		go.transform.SetParent(null, false);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Deactivates a spawned instance and keeps it for the next spawn; anything else is destroyed.
	/// </summary>
	public static void ReleaseObject(GameObject go)
	{
		GameObject prefab;
		if (!prefabOfInstance.TryGetValue(go, out prefab))
		{
			Logger.Warn("PoolManager: " + go.name + " was not spawned from a pool, destroying it");
			Object.Destroy(go);
			return;
		}
		go.SetActive(false);
		go.transform.SetParent(Root(), false);
		Pool(prefab).Push(go);
	}
}
