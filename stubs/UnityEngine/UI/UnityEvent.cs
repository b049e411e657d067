// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): listener lists run in order,
// after the inspector-set (persistent) calls the host adds as a scene file holds them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>An inspector-set call: a method by name on an object, with one fixed argument or none.</summary>
        private class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
            public object m_Argument;
        }

        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public abstract void RemoveAllListeners();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        // Not Unity API: an inspector-set (persistent) call as a scene file holds it, the host's part.
        // Without a fixed argument a one-parameter method gets the event's own argument (a dynamic
        // call). Instantiate remaps the target like any other reference; RemoveAllListeners keeps it.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }

        // Persistent calls run first, as in Unity; a destroyed target is skipped.
        protected void InvokePersistent(object eventArgument, bool hasEventArgument)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null)
                {
                    continue;
                }
                System.Reflection.MethodInfo none = null, one = null;
                object arg = call.m_Argument ?? (hasEventArgument ? eventArgument : null);
                foreach (System.Reflection.MethodInfo m in call.m_Target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                {
                    System.Reflection.ParameterInfo[] p = m.GetParameters();
                    if (m.Name != call.m_MethodName)
                    {
                        continue;
                    }
                    if (p.Length == 0 && call.m_Argument == null)
                    {
                        none = m;
                    }
                    else if (p.Length == 1 && arg != null && p[0].ParameterType.IsInstanceOfType(arg))
                    {
                        one = m;
                    }
                }
                if (one == null && none == null)
                {
                    throw new System.MissingMethodException(call.m_Target.GetType().Name, call.m_MethodName);
                }
                try
                {
                    (one ?? none).Invoke(call.m_Target, one != null ? new[] { arg } : null);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> m_Calls = new List<UnityAction>();

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.Remove(call);
        }

        public override void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        // A snapshot: listeners added or removed while invoking take effect on the next Invoke.
        public void Invoke()
        {
            InvokePersistent(null, false);
            UnityAction[] calls = m_Calls.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i]();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Calls.Remove(call);
        }

        public override void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            UnityAction<T0>[] calls = m_Calls.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i](arg0);
            }
        }
    }
}
