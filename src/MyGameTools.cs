using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shared helpers: logging, delays, asset loading (Resources, or downloaded bundles when
/// IsDownload is set), child creation and search, hits, NavMesh points and item icon effects.
/// </summary>
public static class MyGameTools
{
    /// <summary>
    /// Folder whose prefabs always come from Resources; every other folder is a bundle folder.
    /// </summary>
    const string m_PrefabFolder = "Prefab";

    static Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();

    #region Log and delay
    public static void ShowLog(string msg)
    {
        Debug.Log(msg);
    }

    public static IEnumerator IDelay(float seconds, Action callback)
    {
        yield return Yielders.GetWaitForSeconds(seconds);
        if (callback != null)
        {
            callback();
        }
    }
    #endregion

    #region Assets
    public static GameObject GetAsset(string name)
    {
        return GetAsset(name, m_PrefabFolder);
    }

    public static GameObject GetAsset(string name, string folder)
    {
        return GetAsset(name, folder, folder != m_PrefabFolder);
    }

    /// <summary>
    /// Returns the prefab, or null when it is missing. Bundle folders load from the downloaded
    /// "folder.assetBundle" when IsDownload is set, else from Resources "AssetBundle/folder/name";
    /// other folders load from Resources "folder/name".
    /// </summary>
    public static GameObject GetAsset(string name, string folder, bool isAssetBundle)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (isAssetBundle)
        {
            AssetBundle bundle = GetBundle(folder);
            if (bundle != null)
            {
                GameObject asset = bundle.LoadAsset(name) as GameObject;
                if (asset != null)
                {
                    return asset;
                }
            }
        }
        return Resources.Load<GameObject>(GetResourcePath(name, folder, isAssetBundle));
    }

    /// <summary>
    /// Starts an asynchronous load. isLoad is false when the asset is missing, so callers never
    /// read a null asset; request is an AssetBundleRequest when isAssetBundle, else a
    /// ResourceRequest.
    /// </summary>
    public static void GetAssetAsyncRequest(string name, string folder, bool isAssetBundle, out bool isLoad, out bool isFromBundle, out AsyncOperation request)
    {
        isLoad = false;
        isFromBundle = false;
        request = null;
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        if (isAssetBundle)
        {
            AssetBundle bundle = GetBundle(folder);
            if (bundle != null && bundle.LoadAsset(name) != null)
            {
                request = bundle.LoadAssetAsync(name);
                isFromBundle = true;
                isLoad = true;
                return;
            }
        }
        string path = GetResourcePath(name, folder, isAssetBundle);
        if (Resources.Load<GameObject>(path) == null)
        {
            return;
        }
        request = Resources.LoadAsync<GameObject>(path);
        isLoad = true;
    }

    public static IEnumerator GetAssetAsync(string name, string folder, bool isAssetBundle, Action<GameObject> callback)
    {
        bool isLoad;
        bool isFromBundle;
        AsyncOperation request;
        GetAssetAsyncRequest(name, folder, isAssetBundle, out isLoad, out isFromBundle, out request);
        if (!isLoad)
        {
            Debug.LogError("Asset not found: " + folder + "/" + name);
            yield break;
        }
        while (!request.isDone)
        {
            yield return null;
        }
        GameObject asset;
        if (isFromBundle)
        {
            asset = (request as AssetBundleRequest).asset as GameObject;
        }
        else
        {
            asset = (request as ResourceRequest).asset as GameObject;
        }
        if (callback != null)
        {
            callback(asset);
        }
    }

    /// <summary>
    /// Frees unused assets after a stage load. Bundles stay loaded: the boss stage and the pools
    /// still load from them later.
    /// </summary>
    public static void UnLoadAsset()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Sprite from Resources, e.g. "Sprite/com_121"; null for an empty path or a missing sprite.
    /// </summary>
    public static Sprite GetSprite(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Resources.Load<Sprite>(path);
    }

    static string GetResourcePath(string name, string folder, bool isAssetBundle)
    {
        string path = string.IsNullOrEmpty(folder) ? name : folder + "/" + name;
        return isAssetBundle ? "AssetBundle/" + path : path;
    }

    /// <summary>
    /// The downloaded bundle of a folder, or null when IsDownload is off or it is not there.
    /// </summary>
    static AssetBundle GetBundle(string folder)
    {
        if (!PlayerSaveData.s_PlayerData.IsDownload || string.IsNullOrEmpty(folder))
        {
            return null;
        }
        AssetBundle bundle;
        if (m_Bundles.TryGetValue(folder, out bundle) && bundle != null)
        {
            return bundle;
        }
        if (DownloadManager.Instance == null)
        {
            return null;
        }
        WWW www = DownloadManager.Instance.GetWWW(folder + ".assetBundle");
        if (www == null || !string.IsNullOrEmpty(www.error))
        {
            return null;
        }
        bundle = www.assetBundle;
        m_Bundles[folder] = bundle;
        return bundle;
    }
    #endregion

    #region Children
    public static GameObject AddChild(GameObject prefab, Transform parent)
    {
        return AddChild(prefab, parent, false);
    }

    /// <summary>
    /// Instantiates prefab under parent; the flag is Instantiate's instantiateInWorldSpace.
    /// </summary>
    public static GameObject AddChild(GameObject prefab, Transform parent, bool instantiateInWorldSpace)
    {
        return UnityEngine.Object.Instantiate(prefab, parent, instantiateInWorldSpace);
    }

    public static GameObject AddChild(GameObject prefab, Transform parent, Vector3 worldPos)
    {
        return AddChild(prefab, parent, worldPos, false);
    }

    public static GameObject AddChild(GameObject prefab, Transform parent, Vector3 worldPos, bool instantiateInWorldSpace)
    {
        GameObject go = AddChild(prefab, parent, instantiateInWorldSpace);
        go.transform.position = worldPos;
        return go;
    }

    public static RectTransform AddChild(GameObject prefab, RectTransform parent, bool instantiateInWorldSpace)
    {
        return AddChild(prefab, (Transform)parent, instantiateInWorldSpace).GetComponent<RectTransform>();
    }

    public static T AddChild<T>(GameObject prefab, Transform parent, bool instantiateInWorldSpace) where T : Component
    {
        return AddChild(prefab, parent, instantiateInWorldSpace).GetComponent<T>();
    }

    /// <summary>
    /// A new empty child at the parent's origin.
    /// </summary>
    public static GameObject AddChild(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.layer = parent.gameObject.layer;
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// Depth-first search of every descendant, active or not; null when absent.
    /// </summary>
    public static Transform FindAllChild(GameObject root, string name)
    {
        if (root == null)
        {
            return null;
        }
        return FindChild(root.transform, name);
    }

    static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void RemoveAllChildObject(Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Static batching only changes how meshes are drawn, and nothing is drawn here, so the
    /// hierarchy is left as it is.
    /// </summary>
    public static void SetAllStatic(GameObject root, bool isStatic)
    {
    }

    /// <summary>
    /// True for null and for destroyed objects (Unity's == is used on purpose).
    /// </summary>
    public static bool IsScriptEmpty(UnityEngine.Object obj)
    {
        return obj == null;
    }

    public static bool IsGameObjectEmpty(GameObject go)
    {
        return go == null;
    }
    #endregion

    #region Hits
    public static void OnHitCharacter(IMyGameObject target, EnemyControl attacker, float skillPower, bool isMagic, bool isRepulse)
    {
        IGameCharacter character = target as IGameCharacter;
        if (character != null)
        {
            character.OnHit(attacker, skillPower, isMagic, isRepulse);
        }
    }

    public static void OnHitCharacterBySkill(IMyGameObject target, Weapon skill, float skillPower)
    {
        IGameCharacter character = target as IGameCharacter;
        if (character != null)
        {
            character.OnHitBySkll(skill, skillPower);
        }
    }

    /// <summary>
    /// Shows the pool's SkillHint at pos for a second: scaled to the area, turned to yaw.
    /// </summary>
    public static IEnumerator CreateSkillHint(float angle, float radius, float offset, Vector3 pos, float yaw)
    {
        ShowLog("SkillHint: angle " + angle + " radius " + (radius + offset) + " at " + pos);
        Transform hint = SpawnFromPool(MyPoolGameObjectManage.SkillHint);
        if (hint == null)
        {
            yield break;
        }
        hint.position = pos;
        hint.rotation = Quaternion.Euler(0f, yaw, 0f);
        hint.localScale = Vector3.one * (radius + offset) * 2f;
        yield return Yielders.GetWaitForSeconds(1f);
        if (hint != null && MyPoolGameObjectManage.s_MyPoolGameObjectManage != null)
        {
            MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(hint);
        }
    }
    #endregion

    #region NavMesh
    /// <summary>
    /// A random NavMesh point within range of center; false when none is found.
    /// </summary>
    public static bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < 30; i++)
        {
            Vector3 point = center + new Vector3(UnityEngine.Random.Range(-range, range), 0f, UnityEngine.Random.Range(-range, range));
            NavMeshHit hit;
            if (NavMesh.SamplePosition(point, out hit, 1.0f, NavMesh.AllAreas))
            {
                result = hit.position;
                return true;
            }
        }
        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// A NavMesh point in the sector of angle degrees around dir, between minRadius and radius
    /// from center, sampled within sampleDistance. Vector3.zero when none is found.
    /// </summary>
    public static Vector3 RandomCirclePoint(Vector3 dir, Vector3 center, float radius, float minRadius, float angle, float sampleDistance)
    {
        dir.y = 0f;
        if (dir == Vector3.zero)
        {
            dir = Vector3.forward;
        }
        dir.Normalize();
        for (int i = 0; i < 30; i++)
        {
            float yaw = UnityEngine.Random.Range(-angle * 0.5f, angle * 0.5f);
            float distance = UnityEngine.Random.Range(Mathf.Min(minRadius, radius), radius);
            Vector3 point = center + Quaternion.Euler(0f, yaw, 0f) * dir * distance;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(point, out hit, sampleDistance, NavMesh.AllAreas))
            {
                return hit.position;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// The nearest walkable NavMesh point (area mask 1, as the callers check), searched in rings
    /// of step up to maxDistance; from itself when none is found.
    /// </summary>
    public static Vector3 BackNavMesh(Vector3 from, float step, float maxDistance)
    {
        NavMeshHit hit;
        for (float distance = step; distance <= maxDistance; distance += step)
        {
            if (NavMesh.SamplePosition(from, out hit, distance, 1))
            {
                return hit.position;
            }
        }
        return from;
    }
    #endregion

    #region Item icons
    /// <summary>
    /// The item's icon rises at worldPos and flies to the HUD; callback gets its GameItemUI.
    /// </summary>
    public static IEnumerator DropItem(MyGameItem item, Vector3 worldPos, Quaternion rot, Action<object> callback)
    {
        GameItemUI ui = SpawnItemShow(item.itemID, worldPos, rot);
        if (ui != null)
        {
            LeanTween.move(ui.gameObject, worldPos + Vector3.up, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return Yielders.GetWaitForSeconds(0.4f);
            LeanTween.move(ui.gameObject, GetHudWorldPos(ui.transform.position), 0.5f).setEase(LeanTweenType.easeInQuart);
            yield return Yielders.GetWaitForSeconds(0.5f);
        }
        FinishItemShow(ui, item.itemID, callback);
    }

    /// <summary>
    /// The used key item's icon grows at worldPos; callback gets its GameItemUI.
    /// </summary>
    public static IEnumerator UseItemFX(MyGameItem item, Vector3 worldPos, Quaternion rot, Action<object> callback)
    {
        GameItemUI ui = SpawnItemShow(item.itemID, worldPos, rot);
        if (ui != null)
        {
            LeanTween.scale(ui.gameObject, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeOutBack);
            yield return Yielders.GetWaitForSeconds(1f);
        }
        FinishItemShow(ui, item.itemID, callback);
    }

    /// <summary>
    /// Calls back with the icon. Without the pool or its ItemShow prefab a bare GameItemUI stands
    /// in, so the caller's effect still runs; it is destroyed afterwards.
    /// </summary>
    static void FinishItemShow(GameItemUI ui, int itemID, Action<object> callback)
    {
        GameObject standIn = null;
        if (ui == null)
        {
            standIn = new GameObject("ItemShow");
            ui = standIn.AddComponent<GameItemUI>();
            ui.m_ItemID = itemID;
        }
        if (callback != null)
        {
            callback(ui);
        }
        if (standIn != null)
        {
            UnityEngine.Object.Destroy(standIn);
        }
    }

    static GameItemUI SpawnItemShow(int itemID, Vector3 worldPos, Quaternion rot)
    {
        Transform tr = SpawnFromPool(MyPoolGameObjectManage.ItemShow);
        if (tr == null)
        {
            return null;
        }
        GameItemUI ui = tr.GetComponent<GameItemUI>();
        if (ui == null)
        {
            MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(tr);
            return null;
        }
        ui.SetGameItem(itemID, worldPos, rot);
        return ui;
    }

    /// <summary>
    /// Spawns a pool entry; null when there is no pool or its prefab is missing.
    /// </summary>
    static Transform SpawnFromPool(MyPoolGameObject entry)
    {
        MyPoolGameObjectManage pool = MyPoolGameObjectManage.s_MyPoolGameObjectManage;
        if (pool == null || GetAsset(entry.Prefabname, entry.Pathname) == null)
        {
            return null;
        }
        return pool.OnCreateGameObject(entry);
    }

    /// <summary>
    /// The world point in front of the camera that lies under the HUD's HP info.
    /// </summary>
    static Vector3 GetHudWorldPos(Vector3 from)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return from + Vector3.up * 2f;
        }
        Vector3 viewport = new Vector3(0.1f, 0.9f, 0f);
        GameManagerControl gm = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl;
        if (gm != null && gm.m_MainUI != null && gm.m_MainUI.m_MainHpInfo != null && Screen.width > 0 && Screen.height > 0)
        {
            Vector3 screen = gm.m_MainUI.m_MainHpInfo.transform.position;
            viewport = new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0f);
        }
        viewport.z = Vector3.Distance(cam.transform.position, from);
        return cam.ViewportToWorldPoint(viewport);
    }
    #endregion
}
