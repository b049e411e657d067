// Stand-in for Unity's UnityEngine.Behaviour, MonoBehaviour and ScriptableObject (engine core): enabled state, coroutines, Invoke, print.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_Destroyed) Engine.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && (object)m_GameObject != null && m_GameObject.isLive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableSent;
        internal bool m_Started;

        public bool useGUILayout { get; set; }

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMessage(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMessage(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine = m.Invoke(this, args) as IEnumerator;
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => ReferenceEquals(c, routine)); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_MethodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        // ---- invoke ----

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0f)
            {
                Debug.LogError("InvokeRepeating: repeat rate must be greater than 0");
                return;
            }
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            MethodInfo awake = Engine.FindMessage(type, "Awake", 0);
            if (awake != null) Engine.Call(so, awake, null);
            MethodInfo enable = Engine.FindMessage(type, "OnEnable", 0);
            if (enable != null) Engine.Call(so, enable, null);
            return so;
        }
    }
}
