// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): listener lists run in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();

        // Inspector-set (persistent) listeners do not exist here.
        public int GetPersistentEventCount()
        {
            return 0;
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
            UnityAction<T0>[] calls = m_Calls.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i](arg0);
            }
        }
    }
}
