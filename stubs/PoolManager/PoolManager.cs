// Stand-in for PathologicalGames PoolManager: named SpawnPools that keep copies of registered
// prefabs, spawning by prefab name (reusing a despawned copy or instantiating a new one) and
// despawning (deactivate, back under the pool's group) now or after a delay in game time.
// Culling settings are kept but idle copies are never culled.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        // A new GameObject "<poolName>Pool" carrying the SpawnPool; it replaces an earlier pool of
        // the same name.
        public SpawnPool Create(string poolName)
        {
            GameObject owner = new GameObject(poolName + "Pool");
            SpawnPool pool = owner.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            pools[poolName] = pool;
            return pool;
        }

        public SpawnPool this[string poolName]
        {
            get { return pools[poolName]; }
        }

        public bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            return TryGetValue(poolName, out pool);
        }

        public bool TryGetValue(string poolName, out SpawnPool pool)
        {
            if (pools.TryGetValue(poolName, out pool) && pool != null)
            {
                return true;
            }
            pool = null;
            return false;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(pool.poolName, out current) && (object)current == pool)
            {
                pools.Remove(pool.poolName);
            }
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public bool limitInstances;
        public int limitAmount = 100;
        public bool limitFIFO;
        public bool cullDespawned;
        public int cullAbove = 50;
        public int cullDelay = 60;
        public int cullMaxPerPass = 5;

        // Spawned copies, oldest first, and idle (despawned) copies.
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();
        internal string prefabName;

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        internal int Total
        {
            get { return spawned.Count + despawned.Count; }
        }

        internal void DropDestroyed()
        {
            spawned.RemoveAll(t => t == null);
            despawned.RemoveAll(t => t == null);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;
        public bool logMessages;
        /// <summary>
        /// Nothing in this stub reads this list, unlike the real SpawnPool, which creates a prefab
        /// pool for each entry when it wakes; here every prefab has to be registered through
        /// CreatePrefabPool before Spawn can find it.
        /// </summary>
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        private readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
        private readonly List<Pending> delayed = new List<Pending>();
        private int copyCount;

        public Transform group
        {
            get { return transform; }
        }

        // Registers the prefab (a second pool for the same prefab name is ignored) and preloads
        // preloadAmount inactive copies under the group.
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            string name = prefabPool.prefab.name;
            if (Find(name) != null)
            {
                return;
            }
            prefabPool.prefabName = name;
            prefabPools.Add(prefabPool);
            for (int i = 0; i < prefabPool.preloadAmount; i++)
            {
                Transform copy = NewCopy(prefabPool);
                copy.gameObject.SetActive(false);
                prefabPool.despawned.Add(copy);
            }
        }

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, group);
        }

        // Null when the name is not registered, or when limitInstances is reached without limitFIFO.
        public Transform Spawn(string prefabName, Transform parent)
        {
            PrefabPool pp = Find(prefabName);
            if (pp == null)
            {
                if (logMessages)
                {
                    Debug.Log("SpawnPool " + poolName + ": no prefab pool for " + prefabName);
                }
                return null;
            }
            pp.DropDestroyed();

            Transform copy;
            if (pp.despawned.Count > 0)
            {
                copy = pp.despawned[0];
                pp.despawned.RemoveAt(0);
            }
            else if (pp.limitInstances && pp.Total >= pp.limitAmount)
            {
                if (!pp.limitFIFO || pp.spawned.Count == 0)
                {
                    return null;
                }
                copy = pp.spawned[0];
                DespawnNow(pp, copy, group);
                pp.despawned.Remove(copy);
            }
            else
            {
                copy = NewCopy(pp);
            }

            CancelDelayed(copy);
            pp.spawned.Add(copy);
            copy.SetParent(parent != null ? parent : group, false);
            copy.gameObject.SetActive(true);
            return copy;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, group);
        }

        public void Despawn(Transform instance, Transform parent)
        {
            PrefabPool pp = Owner(instance);
            if (pp != null)
            {
                DespawnNow(pp, instance, parent);
            }
        }

        public void Despawn(Transform instance, float seconds)
        {
            Despawn(instance, seconds, group);
        }

        // Despawns after `seconds` of game time (unless it is despawned before).
        public void Despawn(Transform instance, float seconds, Transform parent)
        {
            if (Owner(instance) == null)
            {
                return;
            }
            CancelDelayed(instance);
            delayed.Add(new Pending { instance = instance, secondsLeft = seconds, parent = parent });
        }

        public void DespawnAll()
        {
            delayed.Clear();
            foreach (PrefabPool pp in prefabPools)
            {
                pp.DropDestroyed();
                foreach (Transform copy in pp.spawned.ToArray())
                {
                    DespawnNow(pp, copy, group);
                }
            }
        }

        public bool IsSpawned(Transform instance)
        {
            return Owner(instance) != null;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Pending p in delayed.ToArray())
            {
                p.secondsLeft -= dt;
                if (p.secondsLeft <= 0f && delayed.Remove(p))
                {
                    Despawn(p.instance, p.parent);
                }
            }
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        private PrefabPool Find(string prefabName)
        {
            foreach (PrefabPool pp in prefabPools)
            {
                if (pp.prefabName == prefabName)
                {
                    return pp;
                }
            }
            return null;
        }

        // The prefab pool holding `instance` as spawned, or null.
        private PrefabPool Owner(Transform instance)
        {
            if (instance == null)
            {
                return null;
            }
            foreach (PrefabPool pp in prefabPools)
            {
                if (pp.spawned.Contains(instance))
                {
                    return pp;
                }
            }
            return null;
        }

        private Transform NewCopy(PrefabPool pp)
        {
            GameObject copy = Instantiate(pp.prefab.gameObject, group);
            copyCount++;
            copy.name = pp.prefabName + "(Clone)" + copyCount.ToString("000");
            return copy.transform;
        }

        private void DespawnNow(PrefabPool pp, Transform instance, Transform parent)
        {
            CancelDelayed(instance);
            pp.spawned.Remove(instance);
            pp.despawned.Add(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : group, false);
        }

        private void CancelDelayed(Transform instance)
        {
            delayed.RemoveAll(p => (object)p.instance == instance);
        }

        private class Pending
        {
            public Transform instance;
            public float secondsLeft;
            public Transform parent;
        }
    }
}
