// Stand-in for Unity's UnityEngine.SceneManagement (engine core): scenes have no files here; a switch drops the old scene's objects and raises sceneLoaded for the host to build the new one.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.Data(m_Handle)?.name; } }
        public int buildIndex { get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d == null ? -1 : d.buildIndex; } }
        public bool isLoaded { get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d != null && d.loaded; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid() { return SceneManager.Data(m_Handle) != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_GameObjects)
            {
                if (!go.m_Destroyed && (object)go.transform.parent == null && go.m_Scene == m_Handle && !go.isAsset) list.Add(go);
            }
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene o) { return m_Handle == o.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public string name;
            public int buildIndex;
            public bool loaded = true;
        }

        sealed class LoadOperation : AsyncOperation
        {
            public string sceneName;
            public LoadSceneMode mode;
            public bool allow = true;

            public override bool allowSceneActivation { get { return allow; } set { allow = value; } }
        }

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<LoadOperation> s_Loads = new List<LoadOperation>();
        static int s_NextHandle;
        internal static int s_ActiveScene;
        internal static int s_DontDestroyScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_BuildOrder.Clear();
            s_Loads.Clear();
            s_NextHandle = 0;
            s_DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
            s_ActiveScene = NewScene("", BuildIndexOf(""));
        }

        static int NewScene(string name, int buildIndex)
        {
            int h = ++s_NextHandle;
            s_Scenes[h] = new SceneData { name = name, buildIndex = buildIndex };
            return h;
        }

        /// <summary>
        /// Unlike Unity's fixed build-settings list, a build index is assigned on a name's first
        /// use. The blank startup scene gets 0, and each new name takes the next free index.
        /// </summary>
        static int BuildIndexOf(string name)
        {
            int i = s_BuildOrder.IndexOf(name);
            if (i >= 0) return i;
            s_BuildOrder.Add(name);
            return s_BuildOrder.Count - 1;
        }

        internal static SceneData Data(int handle)
        {
            s_Scenes.TryGetValue(handle, out SceneData d);
            return d;
        }

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (KeyValuePair<int, SceneData> kv in s_Scenes)
                {
                    if (kv.Key != s_DontDestroyScene && kv.Value.loaded) n++;
                }
                return n;
            }
        }

        public static Scene GetActiveScene() { return new Scene(s_ActiveScene); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == s_DontDestroyScene) return false;
            Scene old = GetActiveScene();
            s_ActiveScene = scene.handle;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (KeyValuePair<int, SceneData> kv in s_Scenes)
            {
                if (kv.Value.loaded && kv.Value.name == name && kv.Key != s_DontDestroyScene) return new Scene(kv.Key);
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadOperation op = new LoadOperation { sceneName = sceneName, mode = mode };
            op.m_Progress = 0.9f;
            s_Loads.Add(op);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadOperation op = new LoadOperation { sceneName = sceneName, mode = mode };
            s_Loads.Add(op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        static string NameOf(int index) { return index >= 0 && index < s_BuildOrder.Count ? s_BuildOrder[index] : "Scene" + index; }

        // At the start of a step: loads progress to 0.9 in two frames; an allowed one switches now.
        internal static void ApplyPendingLoad()
        {
            foreach (LoadOperation op in s_Loads.ToArray())
            {
                if (op.m_Progress < 0.9f)
                {
                    op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.45f);
                    continue;
                }
                if (!op.allow) continue;
                s_Loads.Remove(op);
                Switch(op.sceneName, op.mode);
                op.Finish();
            }
        }

        static void Switch(string sceneName, LoadSceneMode mode)
        {
            Scene oldActive = GetActiveScene();
            List<int> unloaded = new List<int>();
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.s_GameObjects.ToArray())
                {
                    if (go.m_Destroyed || (object)go.transform.parent != null || go.isAsset) continue;
                    if (go.m_Scene == s_DontDestroyScene) continue;
                    Object.DestroyNow(go);
                }
                foreach (KeyValuePair<int, SceneData> kv in s_Scenes)
                {
                    if (kv.Key != s_DontDestroyScene && kv.Value.loaded)
                    {
                        kv.Value.loaded = false;
                        unloaded.Add(kv.Key);
                    }
                }
            }
            // Any name loads, with no error for a scene outside the build, unlike Unity. The new
            // scene starts empty, and a sceneLoaded handler has to create its objects.
            int h = NewScene(sceneName, BuildIndexOf(sceneName));
            Scene scene = new Scene(h);
            if (mode == LoadSceneMode.Single)
            {
                s_ActiveScene = h;
                Time.LevelLoaded();
                foreach (int u in unloaded)
                {
                    if (sceneUnloaded != null) sceneUnloaded(new Scene(u));
                }
            }
            // This stub logs every switch, which Unity does not do.
            Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
            if (sceneLoaded != null) sceneLoaded(scene, mode);
            if (mode == LoadSceneMode.Single && activeSceneChanged != null) activeSceneChanged(oldActive, scene);
        }
    }
}
