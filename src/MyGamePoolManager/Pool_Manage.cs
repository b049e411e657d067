/*
 * Wraps PathologicalGames SpawnPool in three near-identical classes, one pool each for effect
 * sounds, BMG sources and general game objects. Inital must run first: it creates the named pool
 * and places its group transform at the parent's origin, and every other method returns null or
 * does nothing while pool is still null. Prefabs are then registered with OnCreatePrefabPool,
 * spawned by prefab name and despawned by instance. The classes differ only in per-prefab caps and
 * cull settings, and PoolGameObject also moves despawned instances back under the group.
 */
using UnityEngine;

namespace MyGamePoolManager
{

	public class PoolEffectSound
	{
		public PathologicalGames.SpawnPool pool;

		public void Inital (Transform parent, string inName="EffectSoundPool")
		{
			this.pool = PathologicalGames.PoolManager.Pools.Create (inName);
			// The group is renamed after creation, so in the hierarchy it shows this fixed name
			// whatever inName was passed.
			this.pool.group.name = "EffectSoundPoolGroup";
			this.pool.group.parent = parent;
			this.pool.group.localPosition = Vector3.zero;
			this.pool.group.localRotation = Quaternion.identity;
			this.pool.logMessages = false;
		}

		public void OnCreatePrefabPool (Transform inPrefab)
		{
			if (this.pool == null) {
				return;
			}

			PathologicalGames.PrefabPool prefabPool = new PathologicalGames.PrefabPool (inPrefab.transform);

			// Nothing is preloaded and at most 30 instances exist; with limitFIFO off, a spawn
			// past that cap yields null instead of recycling the oldest. A cullAbove of 0 lets
			// every despawned instance be culled 20 seconds later, 3 per pass.
			prefabPool.preloadAmount = 0;
			prefabPool.limitInstances = true;
			prefabPool.limitAmount = 30;
			prefabPool.limitFIFO = false;
			prefabPool.cullDespawned = true;
			prefabPool.cullAbove = 0;
			prefabPool.cullDelay = 20;
			prefabPool.cullMaxPerPass = 3;

			this.pool._perPrefabPoolOptions.Add (prefabPool);
			this.pool.CreatePrefabPool (prefabPool);
		}
			
		public Transform OnSpawn (string inPrefab)
		{
			if (this.pool == null) {
				return null;
			}

			return this.pool.Spawn (inPrefab);
		}

		public Transform OnSpawn (string inPrefab, Transform parent)
		{
			if (this.pool == null) {
				return null;
			}
			        
			return this.pool.Spawn (inPrefab, parent);
		}

		public void OnDespawn (Transform inPrefab)
		{
			if (this.pool == null) {
				return;
			}
			if (inPrefab != null) {
				this.pool.Despawn (inPrefab);
			}
		}

		/// <summary>
		/// DestoryTime is a delay in seconds before the instance goes back to the pool; a null
		/// instance is ignored.
		/// </summary>
		public void OnDespawn (Transform inPrefab, float DestoryTime)
		{
			if (this.pool == null) {
				return;
			}
			if (inPrefab != null) {
				this.pool.Despawn (inPrefab, DestoryTime);
			}
		}

		public void OnDespawnAll ()
		{
			if (this.pool == null) {
				return;
			}
			this.pool.DespawnAll ();
		}
	}


	public class PoolBMGSource
	{
		public PathologicalGames.SpawnPool pool;

		public void Inital (Transform parent, string inName = "BMGSourcePool")
		{
			this.pool = PathologicalGames.PoolManager.Pools.Create (inName);
			this.pool.group.name = "BMGSourcePoolGroup";
			this.pool.group.parent = parent;
			this.pool.group.localPosition = Vector3.zero;
			this.pool.group.localRotation = Quaternion.identity;
			this.pool.logMessages = false;
		}

		public void OnCreatePrefabPool (Transform inPrefab)
		{
			if (this.pool == null) {
				return;
			}

			PathologicalGames.PrefabPool prefabPool = new PathologicalGames.PrefabPool (inPrefab.transform);

			// Tighter than the effect pool: a cap of 5, and despawned instances above 1 in total
			// are culled after 5 seconds, one per pass, so one idle instance can stay.
			prefabPool.preloadAmount = 0;
			prefabPool.limitInstances = true;
			prefabPool.limitAmount = 5;
			prefabPool.limitFIFO = false;
			prefabPool.cullDespawned = true;
			prefabPool.cullAbove = 1;
			prefabPool.cullDelay = 5;
			prefabPool.cullMaxPerPass = 1;

			this.pool._perPrefabPoolOptions.Add (prefabPool);
			this.pool.CreatePrefabPool (prefabPool);
		}

		public Transform OnSpawn (string inPrefab)
		{
			if (this.pool == null) {
				return null;
			}

			return this.pool.Spawn (inPrefab);
		}

		public Transform OnSpawn (string inPrefab, Transform parent)
		{
			if (this.pool == null) {
				return null;
			}
			        
			return this.pool.Spawn (inPrefab, parent);
		}

		public void OnDespawn (Transform inPrefab)
		{
			if (this.pool == null) {
				return;
			}
			if (inPrefab != null) {
				this.pool.Despawn (inPrefab);
			}
		}

		public void OnDespawn (Transform inPrefab, float DestoryTime)
		{
			if (this.pool == null) {
				return;
			}
			if (inPrefab != null) {
				this.pool.Despawn (inPrefab, DestoryTime);
			}
		}

		public void OnDespawnAll ()
		{
			if (this.pool == null) {
				return;
			}
			this.pool.DespawnAll ();
		}
	}

	public class PoolGameObject
	{
		public PathologicalGames.SpawnPool pool;

		public void Inital (Transform parent, string inName = "GameObjectPool")
		{
			this.pool = PathologicalGames.PoolManager.Pools.Create (inName);
			this.pool.group.name = "GameObjectPoolGroup";
			this.pool.group.parent = parent;
			this.pool.group.localPosition = Vector3.zero;
			this.pool.group.localRotation = Quaternion.identity;
			this.pool.logMessages = false;
		}

		/// <summary>
		/// cullabove is the only setting callers can change; with the default 0, every despawned
		/// instance is eventually culled after 20 seconds, 3 per pass, under a cap of 50.
		/// </summary>
		public void OnCreatePrefabPool (Transform inPrefab, int cullabove = 0)
		{
			if (this.pool == null) {
				return;
			}

			PathologicalGames.PrefabPool prefabPool = new PathologicalGames.PrefabPool (inPrefab);

			prefabPool.preloadAmount = 0;
			prefabPool.limitInstances = true;
			prefabPool.limitAmount = 50;
			prefabPool.limitFIFO = false;
			prefabPool.cullDespawned = true;
			prefabPool.cullAbove = cullabove;
			prefabPool.cullDelay = 20;
			prefabPool.cullMaxPerPass = 3;

			this.pool._perPrefabPoolOptions.Add (prefabPool);
			this.pool.CreatePrefabPool (prefabPool);
		}

		public Transform OnSpawn (string inPrefab)
		{
			if (this.pool == null) {
				return null;
			}

			return this.pool.Spawn (inPrefab);
		}

		public Transform OnSpawn (string inPrefab, Transform parent)
		{
			if (this.pool == null) {
				return null;
			}

			return this.pool.Spawn (inPrefab, parent);
		}

		public void OnDespawn (Transform inPrefab)
		{
			if (this.pool == null) {
				return;
			}

			if (inPrefab != null) {
				// An instance spawned under another parent stays there; passing pool.group moves
				// it back under the group on despawn, so it does not follow that parent or get
				// destroyed with it while idle.
				if (inPrefab.parent != pool.group) {
					this.pool.Despawn (inPrefab, pool.group);
				} else {
					this.pool.Despawn (inPrefab);
				}
			}
		}

		public void OnDespawn (Transform inPrefab, float DestoryTime)
		{
			if (this.pool == null) {
				return;
			}

			if (inPrefab != null) {
				// Same reparenting as the immediate overload, applied when the delayed despawn
				// fires after DestoryTime seconds.
				if (inPrefab.parent != pool.group) {
					this.pool.Despawn (inPrefab, DestoryTime, pool.group);
				} else {
					this.pool.Despawn (inPrefab, DestoryTime);
				}
			}
		}

		public void OnDespawnAll ()
		{
			if (this.pool == null) {
				return;
			}
			this.pool.DespawnAll ();
		}
	}

}
