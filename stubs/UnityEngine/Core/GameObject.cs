// Stand-in for Unity's UnityEngine.GameObject and UnityEngine.Component (engine core): components, tags, layers, active state, Find, messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAssetRoot;
        internal int m_Scene;
        Transform m_Transform;

        /// <summary>
        /// A plain field that keeps any string, whereas setting a tag that is not defined in the
        /// project throws in Unity.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.s_ActiveScene;
            Engine.s_GameObjects.Add(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
                }
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(m_Transform.root.gameObject.m_Scene); } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        // False for assets (registered prefabs), which are in no scene.
        public bool activeInHierarchy { get { return activeChain && !isAsset; } }

        // Active self and ancestors, whether in a scene or an asset (component lookups use this).
        internal bool activeChain
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return !m_Destroyed;
            }
        }

        // An asset (registered prefab) hierarchy gets no messages and is invisible to Find.
        internal bool isAsset
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (t.m_GameObject.m_IsAssetRoot) return true;
                }
                return false;
            }
        }

        internal bool isLive { get { return activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            if (value) Engine.WakeUp(this);
            else Engine.Sleep(this);
        }

        /// <summary>
        /// A tag that is not defined just compares unequal in this stub, whereas Unity reports an
        /// error for it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            // Only RequireComponent is honoured here, and DisallowMultipleComponent is not
            // checked, so a second instance of such a type is added, where Unity refuses it.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r != null && GetComponent(r) == null) AddComponent(r);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.s_Behaviours.Add(mb);
                if (Engine.s_Suspend == 0 && isLive) Engine.WakeBehaviour(mb);
            }
            return c;
        }

        void ReplaceTransform(Transform newTransform)
        {
            Transform old = m_Transform;
            newTransform.m_GameObject = this;
            newTransform.m_LocalPosition = old.m_LocalPosition;
            newTransform.m_LocalRotation = old.m_LocalRotation;
            newTransform.m_LocalScale = old.m_LocalScale;
            newTransform.m_Parent = old.m_Parent;
            newTransform.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in newTransform.m_Children) ch.m_Parent = newTransform;
            if ((object)old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = newTransform;
            m_Components[0] = newTransform;
            m_Transform = newTransform;
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(m_Transform, type, includeInactive, list);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public T[] GetComponentsInChildren<T>() { return Cast<T>(GetComponentsInChildren(typeof(T), false)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.activeChain) return;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            foreach (Transform ch in t.m_Children.ToArray()) CollectInChildren(ch, type, includeInactive, list);
        }

        public Component GetComponentInParent(Type type)
        {
            Component[] all = GetComponentsInParent(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeChain) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInParent<T>() { return Cast<T>(GetComponentsInParent(typeof(T), false)); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Cast<T>(GetComponentsInParent(typeof(T), includeInactive)); }

        internal static T[] Cast<T>(Component[] arr)
        {
            T[] r = new T[arr.Length];
            for (int i = 0; i < arr.Length; i++) r[i] = (T)(object)arr[i];
            return r;
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = Deliver(methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent) got |= t.m_GameObject.Deliver(methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = Broadcast(m_Transform, methodName, parameter);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(Transform t, string methodName, object parameter)
        {
            bool got = t.m_GameObject.Deliver(methodName, parameter);
            foreach (Transform ch in t.m_Children.ToArray()) got |= Broadcast(ch, methodName, parameter);
            return got;
        }

        // Calls methodName on every MonoBehaviour of this (active) object; true when one had it.
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy || isAsset) return false;
            bool got = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                MethodInfo m = Engine.FindMessage(mb.GetType(), methodName, 1) ?? Engine.FindMessage(mb.GetType(), methodName, 0);
                if (m == null) continue;
                got = true;
                object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
                Engine.Call(mb, m, args);
            }
            return got;
        }

        // ---- static find ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool anchored = name.StartsWith("/");
            string path = anchored ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.s_GameObjects.ToArray())
            {
                if (!go.isLive || go.name != first) continue;
                if (anchored && (object)go.m_Transform.m_Parent != null) continue;
                if (slash < 0) return go;
                Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.s_GameObjects.ToArray())
            {
                if (go.isLive && go.tag == tag) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_GameObjects.ToArray())
            {
                if (go.isLive && go.tag == tag) list.Add(go);
            }
            return list.ToArray();
        }

        // Destroys this object, its children and their components (OnDisable, then OnDestroy).
        internal void DestroyHierarchy()
        {
            if (m_Destroyed) return;
            List<GameObject> all = new List<GameObject>();
            Collect(m_Transform, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_EnableSent)
                    {
                        mb.m_EnableSent = false;
                        Engine.SendMessageTo(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Engine.SendMessageTo(mb, "OnDestroy");
                }
            }
            if ((object)m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            m_Transform.m_Parent = null;
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour mb) Engine.Forget(mb);
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
                Engine.s_GameObjects.Remove(go);
            }
        }

        internal static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform ch in t.m_Children) Collect(ch, list);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.transform : null; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string t) { return m_GameObject.tag == t; }

        public Component GetComponent(Type type) { return Live().GetComponent(type); }
        public T GetComponent<T>() { return Live().GetComponent<T>(); }
        public Component GetComponent(string type) { return Live().GetComponent(type); }
        /// <summary>
        /// Unlike GetComponent above, this and the forwarders below skip the destroyed check. On a
        /// destroyed component they go on answering from its former object, whereas Unity throws
        /// MissingReferenceException.
        /// </summary>
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public Component[] GetComponentsInParent(Type t, bool includeInactive) { return m_GameObject.GetComponentsInParent(t, includeInactive); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        // As in Unity, a destroyed component still referenced from script throws when asked for its components.
        GameObject Live()
        {
            if (m_Destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            return m_GameObject;
        }

        // Removes this component (OnDisable, then OnDestroy for behaviours).
        internal void DestroyComponent()
        {
            if (m_Destroyed) return;
            if (this is MonoBehaviour mb)
            {
                if (mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    Engine.SendMessageTo(mb, "OnDisable");
                }
                if (mb.m_Awoken) Engine.SendMessageTo(mb, "OnDestroy");
                Engine.Forget(mb);
            }
            if ((object)m_GameObject != null) m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }
}
