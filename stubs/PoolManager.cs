// Stand-in for PathologicalGames PoolManager: named spawn pools preloading inactive clones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		static PoolManager()
		{
			Engine.AddResetHook(() => Pools.Clear());
		}
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> m_pools = new Dictionary<string, SpawnPool>();

		/// <summary>A new GameObject "<poolName>Pool" holding a SpawnPool, stored by poolName.</summary>
		public SpawnPool Create(string poolName)
		{
			GameObject go = new GameObject(poolName + "Pool");
			SpawnPool pool = go.AddComponent<SpawnPool>();
			m_pools[poolName] = pool;
			return pool;
		}

		// Host: the pool created under that name.
		public SpawnPool this[string poolName]
		{
			get { return m_pools[poolName]; }
		}

		internal void Clear()
		{
			m_pools.Clear();
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		// Host: the preloaded clones, inactive under group.
		public readonly List<Transform> despawned = new List<Transform>();

		public Transform group
		{
			get { return transform; }
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			for (int i = 0; i < prefabPool.preloadAmount; i++)
			{
				Transform clone = (Transform)Object.Instantiate(prefabPool.prefab);
				clone.parent = group;
				clone.gameObject.SetActive(false);
				despawned.Add(clone);
			}
		}
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}
	}
}
