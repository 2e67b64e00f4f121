/*
 * On Start, creates a named PoolManager pool, parents its group under this object, and adds a
 * prefab pool preloaded with m_PreloadAmount instances for each listed object.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

public class GamePoolsCreator : MonoBehaviour
{
	public string m_PoolName = "NewPool";
	public List<GameObject> m_GamePoolObjects;
	public int m_PreloadAmount = 10;

	private SpawnPool pool = null;
	// Use this for initialization
	void Start()
	{
		pool = PoolManager.Pools.Create(m_PoolName);
		pool.group.parent = this.transform;
		foreach (GameObject _obj in m_GamePoolObjects)
		{
			PrefabPool poolItemData = new PrefabPool(_obj.transform);
			poolItemData.preloadAmount = m_PreloadAmount;
			pool.CreatePrefabPool(poolItemData);
		}
	}

	void OnDestroy()
	{
	}
}
