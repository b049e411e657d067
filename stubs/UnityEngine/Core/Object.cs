// Stand-in for Unity's UnityEngine.Object (engine core): null-equality of destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int s_NextId;

        int m_InstanceID = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return this is Component c && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID() { return m_InstanceID; }

        internal void NewInstanceID() { m_InstanceID = ++s_NextId; }

        static bool IsDead(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsDead(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsDead(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, new Pose(position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, new Pose(position, rotation));
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj)) return;
            if (t > 0f) Engine.s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (Engine.s_InFrame)
            {
                if (!Engine.s_PendingDestroy.Contains(obj)) Engine.s_PendingDestroy.Add(obj);
            }
            else DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyNow(obj); }

        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        internal static void DestroyNow(Object obj)
        {
            if (IsDead(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Transform tr)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead: " + tr.name);
            }
            else if (obj is Component c) c.DestroyComponent();
            else obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component c) go = c.gameObject;
            if (IsDead(go)) return;
            Transform root = go.transform.root;
            root.gameObject.m_Scene = SceneManagement.SceneManager.s_DontDestroyScene;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindObjects(typeof(T), true);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)found[i];
            return result;
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindObjects(type, false);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, true).ToArray(); }
    }

    internal struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }
}
