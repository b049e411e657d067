// Stand-in for Unity's UnityEngine.Resources, TextAsset, ResourceRequest, AssetBundle, AssetBundleRequest (engine core): text files from <output>/Resources, prefabs the host registers, blank placeholders for other assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
        public Object[] allAssets { get { return m_Asset == null ? new Object[0] : new[] { m_Asset }; } }
    }

    // No bundle files exist here: a bundle holds only what was put in it (nothing, unless a test adds).
    public class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Assets.TryGetValue(name, out Object o) && type.IsInstanceOfType(o)) return o;
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.m_Asset = LoadAsset(name, type);
            r.FinishNextFrame();
            return r;
        }

        /// <summary>
        /// The argument is ignored: the bundle's list is only cleared. Unity, given true, also
        /// destroys the objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Assets.Clear(); }
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        // Non-Unity: makes prefab (and its whole hierarchy) an asset that Load(path) returns.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            bool wasLive = prefab.isLive;
            prefab.m_IsAssetRoot = true;
            if (wasLive) Engine.Sleep(prefab);
            s_Prefabs[path] = prefab;
        }

        internal static void Reset()
        {
            s_Prefabs.Clear();
            s_Cache.Clear();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (s_Prefabs.TryGetValue(path, out GameObject prefab) && !prefab.m_Destroyed)
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset ta = LoadText(path);
                if (ta != null || type == typeof(TextAsset)) return ta;
            }
            if (type == typeof(Object) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            string key = type.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && !cached.m_Destroyed) return cached;
            // Where Unity gives null for a path that holds no asset, this stub builds a blank
            // instance of the requested type, names it after the path's last segment and caches it
            // per type and path. Every such path therefore loads.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            s_Cache[key] = placeholder;
            return placeholder;
        }

        static TextAsset LoadText(string path)
        {
            string key = "text|" + path;
            if (s_Cache.TryGetValue(key, out Object cached)) return (TextAsset)cached;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) != file || f.EndsWith(".meta")) continue;
                TextAsset ta = new TextAsset(File.ReadAllBytes(f));
                ta.name = file;
                s_Cache[key] = ta;
                return ta;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, type);
            r.FinishNextFrame();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        /// <summary>
        /// Does nothing in this stub; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
