/*
 * Keeps a catalogue of pooled prefabs as public static MyPoolGameObject fields and a MonoBehaviour
 * singleton that serves them through one PoolGameObject. Awake publishes the instance and creates
 * the pool, and Start then preloads every entry unless PlayerSaveData reports IsDownload. A name
 * becomes spawnable once it is in m_GameObjectMap: preloading adds it asynchronously, and a spawn
 * of a name that is not yet loaded loads it synchronously first. Each spawn with a nonzero Timer
 * schedules its own despawn, and OnCloseAll stops spawning and returns everything to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;

public class MyPoolGameObjectManage : MonoBehaviour{

	/// <summary>
	/// Every public static MyPoolGameObject field here is found by reflection in IInit and
	/// OnCreateGameObjectForName, so adding a field is enough to preload it and make it spawnable
	/// by name. The arguments are the prefab name, Timer in seconds (0 means no auto despawn), the
	/// load path and the cull threshold.
	/// </summary>
	public static MyPoolGameObject DamageShow = new MyPoolGameObject ("CanvasDamageShowUI", 1.75f, "Prefab", 10);

	public static MyPoolGameObject ItemShow = new MyPoolGameObject ("CanvasItemShowUI", 0f, "Prefab", 0);

	public static MyPoolGameObject ItemShowParticle = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball", 0f, "Prefab", 8);

	public static MyPoolGameObject ItemShowParticle201 = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball_201", 0f, "Prefab", 2);

	public static MyPoolGameObject ItemShowParticle202 = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball_202", 0f, "Prefab", 2);

	public static MyPoolGameObject ItemShowParticle203 = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball_203", 0f, "Prefab", 3);

	public static MyPoolGameObject ItemShowParticle204 = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball_204", 0f, "Prefab", 2);

	public static MyPoolGameObject ItemShowParticleKeyItem = new MyPoolGameObject ("CanvasItemShowUI_Color_Ball_KeyItem", 0f, "Prefab", 0);

	public static MyPoolGameObject SkillHint = new MyPoolGameObject ("SkillHint", 0f, "Prefab", 0);

	public static MyPoolGameObject ButtonEffect = new MyPoolGameObject("ButtonEffect",1f,"Particle",3);

	public static MyPoolGameObject UIParticleCamera = new MyPoolGameObject("UIParticleCamera",0f,"Particle",0);

	public static MyPoolGameObject EarthCrack = new MyPoolGameObject("EarthCrack",6f,"Particle",0);

	public static MyPoolGameObject FX101 = new MyPoolGameObject("FX_101",1f,"Particle",0);

	public static MyPoolGameObject FX102 = new MyPoolGameObject("FX_102",1f,"Particle",0);

	public static MyPoolGameObject FX103 = new MyPoolGameObject("FX_103",1f,"Particle",0);

	public static MyPoolGameObject FX105= new MyPoolGameObject("FX_105",1f,"Particle",3);

	public static MyPoolGameObject FX_SimpleFire = new MyPoolGameObject("FX_SimpleFire",1f,"Particle",0);

	public static MyPoolGameObject BreakDust = new MyPoolGameObject("BreakDust",1.5f,"Particle",0);

	public static MyPoolGameObject FX21122= new MyPoolGameObject("FX_2112-2",0f,"Particle",0);

	public static MyPoolGameObject FX2113= new MyPoolGameObject("FX_2113",0f,"Particle",0);

	public static MyPoolGameObject Explosion = new MyPoolGameObject("Explosion",2f,"Particle",0);

	public static MyPoolGameObject FX21112= new MyPoolGameObject("FX_2111-2",0f,"Particle",0);

	public static MyPoolGameObject FX2071= new MyPoolGameObject("FX_2071",0f,"Particle",0);

	public static MyPoolGameObject FX1152= new MyPoolGameObject("FX_115-2",0f,"Particle",0);

	public static MyPoolGameObject FX1153= new MyPoolGameObject("FX_115-Hit",1f,"Particle",0);

	public static MyPoolGameObject FX1172= new MyPoolGameObject("FX_117-2",0f,"Particle",0);

	public static MyPoolGameObject FX1182= new MyPoolGameObject("FX_118-2",0f,"Particle",0);

	public static MyPoolGameObject FX114= new MyPoolGameObject("FX_114",0f,"Particle",0);

	public static MyPoolGameObject FX11402= new MyPoolGameObject("FX_114_02",2.2f,"Particle",0);
	public static MyPoolGameObject FX21111 = new MyPoolGameObject("FX_2111-1",1.5F,"Particle",0);
	public static MyPoolGameObject FX21121 = new MyPoolGameObject("FX_2112-1",0.8F,"Particle",0);
	public static MyPoolGameObject FX2023 = new MyPoolGameObject("FX_2023",1.5f,"Particle",0);
	public static MyPoolGameObject FX2021 = new MyPoolGameObject("FX_2021",1.1f,"Particle",0);
	public static MyPoolGameObject FX20212 = new MyPoolGameObject("FX_2021-2",0F,"Particle",0);
	public static MyPoolGameObject FX20221 = new MyPoolGameObject("FX_2022-1",2,"Particle",0);
	public static MyPoolGameObject FX20222 = new MyPoolGameObject("FX_2022-2",2,"Particle",0);
	public static MyPoolGameObject FX2024 = new MyPoolGameObject("FX_2024",1.2F,"Particle",0);
	public static MyPoolGameObject FX000 = new MyPoolGameObject("FX_000",2F,"Particle",0);
	public static MyPoolGameObject FX20213 = new MyPoolGameObject("FX_2021-3",2F,"Particle",0);
	public static MyPoolGameObject FX2031 = new MyPoolGameObject("FX_2031",3.8F,"Particle",0);
	public static MyPoolGameObject FX2032 = new MyPoolGameObject("FX_2032",3.8F,"Particle",0);
	public static MyPoolGameObject FX2033 = new MyPoolGameObject("FX_2033",4F,"Particle",0);
	public static MyPoolGameObject FX20312 = new MyPoolGameObject("FX_2031-2",0F,"Particle",0);
	public static MyPoolGameObject FX2090 = new MyPoolGameObject("FX_2090",4F,"Particle",0);
	public static MyPoolGameObject FX2042 = new MyPoolGameObject("FX_2042",5F,"Particle",0);
	public static MyPoolGameObject FX3010 = new MyPoolGameObject("FX_3010",0F,"Particle",0);
	public static MyPoolGameObject FX20821 = new MyPoolGameObject("FX_2082-1",3F,"Particle",0);
	public static MyPoolGameObject FX20822 = new MyPoolGameObject("FX_2082-2",3F,"Particle",0);
	public static MyPoolGameObject FX20823 = new MyPoolGameObject("FX_2082-3",3F,"Particle",0);
	public static MyPoolGameObject FX20811 = new MyPoolGameObject("FX_2081-1",1F,"Particle",0);
	public static MyPoolGameObject FX20812 = new MyPoolGameObject("FX_2081-2",2F,"Particle",0);
	public static MyPoolGameObject FX20813 = new MyPoolGameObject("FX_2081-3",1F,"Particle",0);
	public static MyPoolGameObject FX2044 = new MyPoolGameObject("FX_2044",6.5F,"Particle",0);
	public static MyPoolGameObject EnergePotect = new MyPoolGameObject("energe_potect",0F,"Particle",0);
	public static MyPoolGameObject FX2056 = new MyPoolGameObject("FX_2056",5F,"Particle",0);
	public static MyPoolGameObject FX2052 = new MyPoolGameObject("FX_2052",6F,"Particle",0);
	public static MyPoolGameObject FX2051 = new MyPoolGameObject("FX_2051",2F,"Particle",0);
	public static MyPoolGameObject FX2053 = new MyPoolGameObject("FX_2053",3F,"Particle",0);
	public static MyPoolGameObject FX2057 = new MyPoolGameObject("FX_2057",0F,"Particle",0);
	public static MyPoolGameObject FX3816 = new MyPoolGameObject("FX_3816",3F,"Particle",0);
	public static MyPoolGameObject FX3812 = new MyPoolGameObject("FX_3812",3F,"Particle",0);
	public static MyPoolGameObject FX3813 = new MyPoolGameObject("FX_3813",3.5F,"Particle",0);
	public static MyPoolGameObject FX3814 = new MyPoolGameObject("FX_3814",3F,"Particle",0);
	public static MyPoolGameObject FX3817 = new MyPoolGameObject("FX_3817",3F,"Particle",0);
	public static MyPoolGameObject FX2064 = new MyPoolGameObject("FX_2064",0F,"Particle",0);
	public static MyPoolGameObject FX20611 = new MyPoolGameObject("FX_2061-1",1.75F,"Particle",0);
	public static MyPoolGameObject FX20612 = new MyPoolGameObject("FX_2061-2",0F,"Particle",0);
	public static MyPoolGameObject FX2062 = new MyPoolGameObject("FX_2062",0F,"Particle",0);
	public static MyPoolGameObject FX20630 = new MyPoolGameObject("FX_2063-0",2F,"Particle",0);
	public static MyPoolGameObject FX20631 = new MyPoolGameObject("FX_2063-1",1.5F,"Particle",0);
	public static MyPoolGameObject FX20632 = new MyPoolGameObject("FX_2063-2",0F,"Particle",0);
	public static MyPoolGameObject FX205 = new MyPoolGameObject("FX_201",3F,"Particle",0);
	public static MyPoolGameObject FX3061 = new MyPoolGameObject("FX_3061",0F,"Particle",0);
	public static MyPoolGameObject FX3062 = new MyPoolGameObject("FX_3062",1F,"Particle",0);
	public static MyPoolGameObject FX3063 = new MyPoolGameObject("FX_3063",1F,"Particle",0);
	public static MyPoolGameObject FX_30821root = new MyPoolGameObject("FX_3082_1_root",3F,"Particle",0);
	public static MyPoolGameObject FX_30822root = new MyPoolGameObject("FX_3082_2_root",0F,"Particle",0);
	public static MyPoolGameObject FX2001 = new MyPoolGameObject("FX_2001",4F,"Particle",0);
	public static MyPoolGameObject FX2002 = new MyPoolGameObject("FX_2002",4F,"Particle",0);
	public static MyPoolGameObject FX2003 = new MyPoolGameObject("FX_2003",4F,"Particle",0);
	public static MyPoolGameObject FX2005 = new MyPoolGameObject("FX_2005",4F,"Particle",0);
	public static MyPoolGameObject FX2006 = new MyPoolGameObject("FX_2006",4F,"Particle",0);


	/// <summary>
	/// Set in Awake; MyPoolDestoryObj reaches the manager through it, so this Awake must run before
	/// any such object's Update.
	/// </summary>
	public static MyPoolGameObjectManage s_MyPoolGameObjectManage;
	MyGamePoolManager.PoolGameObject m_PoolGameObject = new MyGamePoolManager.PoolGameObject();
	/// <summary>
	/// Cleared by OnCloseAll; while it is false, OnCreateGameObject returns null.
	/// </summary>
	public bool PoolEnabled = true;

	/// <summary>
	/// Names that already have a prefab pool, checked before every spawn; as a List, lookup is
	/// linear in the number of loaded names.
	/// </summary>
	List<string> m_GameObjectMap = new List<string>();

	/// <summary>
	/// Gets one entry per spawn, so a reused instance appears once for each time it was spawned;
	/// only OnCloseAll reads it.
	/// </summary>
	List<GameObject> m_GameObjectList = new List<GameObject>();

	void Awake()
	{
		s_MyPoolGameObjectManage = this;
		// The pool must exist before Start's preload or any spawn, because PoolGameObject ignores
		// calls while its pool is null.
		m_PoolGameObject.Inital (this.transform, "GameObjectPool");
	}

	void Start () {
		if (!PlayerSaveData.s_PlayerData.IsDownload)
		{
			Init ();
		}
	}
	public void Init()
	{
		StartCoroutine (IInit ());
	}

	IEnumerator IInit()
	{
		Type poolGOType = typeof(MyPoolGameObjectManage);
		// Fields that are not MyPoolGameObject, such as s_MyPoolGameObjectManage, give null and
		// are skipped, but they still reach the wait below.
		foreach (FieldInfo poolField in poolGOType.GetFields(BindingFlags.Static|BindingFlags.Public))
		{
			MyPoolGameObject poolGO = poolField.GetValue (null) as MyPoolGameObject;

			if (poolGO != null) {
				// Each load runs as its own coroutine, so several can be in flight at once; the
				// wait only spaces out when they start.
				StartCoroutine (GetPrefabTransfromAsync (poolGO));
			}
			yield return Yielders.GetWaitForSeconds (0.05f);
		}
	}

	/// <summary>
	/// 建立池.
	/// </summary>
	/// <param name="poolgo">Poolgo.</param>
	IEnumerator GetPrefabTransfromAsync (MyPoolGameObject poolgo)
	{
		bool IsLoad;
		bool OutputIsAssetBund;
		AsyncOperation Asy;
		// Only the exact path "Prefab" passes false as the third argument; any other path, such as
		// "Particle", passes true. OutputIsAssetBund reports which kind of request came back.
		if (poolgo.Pathname == "Prefab") {
			MyGameTools.GetAssetAsyncRequest (poolgo.Prefabname, poolgo.Pathname, false, out IsLoad, out OutputIsAssetBund, out Asy);
		} else {
			MyGameTools.GetAssetAsyncRequest (poolgo.Prefabname, poolgo.Pathname, true, out IsLoad, out OutputIsAssetBund, out Asy);
		}

		// When no load was started, the name stays out of m_GameObjectMap, so the first
		// OnCreateGameObject for it falls back to a synchronous load.
		if(!IsLoad)
		{
			yield break;
		}

		// Asy is cast to the request type that matches the flag and polled once per frame until
		// done. The name is then recorded and the prefab pool created in the same frame, using the
		// entry's Cullabove (for example 10 for DamageShow).
		if (OutputIsAssetBund) {
			AssetBundleRequest Arequest = Asy as AssetBundleRequest;
			while (!Arequest.isDone) {
				yield return null;
			}

			m_GameObjectMap.Add (poolgo.Prefabname);
			m_PoolGameObject.OnCreatePrefabPool (((GameObject)Arequest.asset).transform, poolgo.Cullabove);
		} else {
			ResourceRequest Rrequest = Asy as ResourceRequest;
			while (!Rrequest.isDone) {
				yield return null;
			}

			m_GameObjectMap.Add (poolgo.Prefabname);
			m_PoolGameObject.OnCreatePrefabPool (((GameObject)Rrequest.asset).transform, poolgo.Cullabove);
		}
		yield return null;
	}

	/// <summary>
	/// Synchronous counterpart of the async load, with the same "Prefab" rule for the third
	/// argument; it is used when a spawn arrives for a name that is not loaded yet.
	/// </summary>
	Transform GetPrefabTransfrom(MyPoolGameObject go)
	{
		if (go.Pathname == "Prefab") {
			return MyGameTools.GetAsset (go.Prefabname, go.Pathname, false).transform;
		} else {
			return MyGameTools.GetAsset (go.Prefabname,go.Pathname,true).transform;
		}
	}

	/// <summary>
	/// 依據 AvataFx Name 產Partic.
	/// </summary>
	/// <returns>The custom particle.</returns>
	/// <param name="FxName">Fx name.</param>
	/// <param name="parent">Parent.</param>
	public Transform OnCreateGameObjectForName(string FxName,Transform parent = null)
	{
		// FxName is matched against each entry's Prefabname, not the field name, and the first
		// match wins; "FX_2112-2", for example, resolves to FX21122. An unknown name logs a
		// warning and returns null.
		Type poolGOType = typeof(MyPoolGameObjectManage);
		foreach (FieldInfo poolField in poolGOType.GetFields(BindingFlags.Static|BindingFlags.Public))
		{
			MyPoolGameObject poolGO = poolField.GetValue (null) as MyPoolGameObject;
			if (poolGO != null) 
			{
				if(poolGO.Prefabname == FxName)
				{
					if(parent != null)
					{
						return OnCreateGameObject(poolGO, parent.transform);
					}
					else
					{
						return OnCreateGameObject(poolGO, null);
					}
				}
			}
		}
		Debug.LogWarning ("沒有設定PoolGameObject: " + FxName);
		return null;
	}

	/// <summary>
	/// 放出特效.
	/// </summary>
	/// <returns>The create game object.</returns>
	/// <param name="go">Pool entry.</param>
	/// <param name="parent">Parent.</param>
	public Transform OnCreateGameObject(MyPoolGameObject go, Transform parent = null)
	{
		// Checked first, so after OnCloseAll nothing spawns until PoolEnabled is set true again.
		if (!PoolEnabled)
		{
			return null;
		}
		//使用池子
		if (m_GameObjectMap.Contains (go.Prefabname)) 
		{
			Transform spawned;
			if (parent == null) 
			{
				spawned = m_PoolGameObject.OnSpawn (go.Prefabname);
			}
			else 
			{
				spawned = m_PoolGameObject.OnSpawn (go.Prefabname, parent);
			}
			// Null means the pool gave no instance, for example once the 50-instance cap is
			// reached, and nothing is tracked then.
			if (spawned == null)
			{
				return null;
			}
			m_GameObjectList.Add (spawned.gameObject);
			// A Timer of 0 leaves the despawn to the caller; DamageShow, with 1.75, is despawned
			// 1.75 s after this spawn.
			if (go.Timer != 0) 
			{
				OnCloseGamObject (spawned, go.Timer);
			}
			return spawned;
		} 
		else 
		{
			// Loads the prefab synchronously and registers it with a cull threshold of 0, not the
			// entry's Cullabove, then spawns exactly as the branch above does.
			Transform prefab = GetPrefabTransfrom(go);
			m_GameObjectMap.Add (go.Prefabname);
			m_PoolGameObject.OnCreatePrefabPool (prefab,0);
			//使用池子
			Transform spawned;
			if (parent == null)
			{
				spawned = m_PoolGameObject.OnSpawn (go.Prefabname);
			} 
			else 
			{
				spawned = m_PoolGameObject.OnSpawn (go.Prefabname, parent);
			}
			if (spawned == null)
			{
				return null;
			}
			m_GameObjectList.Add (spawned.gameObject);
			if (go.Timer != 0) 
			{
				OnCloseGamObject (spawned, go.Timer);
			}
			return spawned;
		}
	}

	/// <summary>
	/// 關掉池內某個特效.
	/// </summary>
	/// <param name="thePrefab">The prefab.</param>
	/// <param name="DestoryTime">Destory time.</param>
	public void OnCloseGamObject(Transform thePrefab, float DestoryTime)
	{
		//使用池子
		m_PoolGameObject.OnDespawn(thePrefab, DestoryTime);
	}

	/// <summary>
	/// Immediate variant; like the delayed one, it returns the instance under the pool group if it
	/// was spawned under another parent.
	/// </summary>
	public void OnCloseGamObject(Transform thePrefab)
	{
		m_PoolGameObject.OnDespawn(thePrefab);
	}

	/// <summary>
	/// 關閉全部.
	/// </summary>
	public void OnCloseAll()
	{
		// Spawning is disabled first, and the list is pruned with MyGameTools.IsGameObjectEmpty
		// before its entries' transforms are touched.
		PoolEnabled = false;
		m_GameObjectList.RemoveAll (MyGameTools.IsGameObjectEmpty);
		for(int i = 0;i < m_GameObjectList.Count;i++)
		{
			// Every tracked object is moved under the pool group before DespawnAll, so despawned
			// instances end up under the group rather than their spawn parents.
			m_GameObjectList [i].transform.SetParent (m_PoolGameObject.pool.group);
		}
		m_PoolGameObject.OnDespawnAll ();
	}
}

/// <summary>
/// One catalogue entry: Prefabname is the name passed both to the loader and to Spawn, Timer is the
/// auto-despawn delay in seconds (0 for none), Pathname chooses the load flag, and Cullabove is the
/// cull threshold used when the entry is preloaded.
/// </summary>
public class MyPoolGameObject
{
	public string Prefabname;
	public float Timer;
	public string Pathname;
	public int Cullabove;

	public MyPoolGameObject (string name, float Time, string pathname = "Prefab",int cullabove = 0)
	{
		Prefabname = name;
		Timer = Time;
		Pathname = pathname;
		Cullabove = cullabove;
	}
}
