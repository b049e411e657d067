// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, StateMachineBehaviour and the legacy
// Animation component (animation module): parameters by name and hash, a current state per layer
// set by Play whose normalized time runs with game time times speed (a state lasts 1 s), with the tag
// the controller gives it (SetStateTag, the host's part: the controller asset); the events of the
// state's clip (AddStateEvent, also the controller asset's) are sent to the animator's object as the
// state's time passes them, as Unity sends AnimationEvents; no state machine, no transitions, no root
// motion.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash;
        internal int m_FullPathHash;
        internal int m_TagHash;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int shortNameHash
        {
            get { return m_ShortNameHash; }
        }

        public int fullPathHash
        {
            get { return m_FullPathHash; }
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float length
        {
            get { return m_Length; }
        }

        // A state name alone or with its layer path ("Base Layer.Idle").
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == m_ShortNameHash || h == m_FullPathHash);
        }

        public bool IsTag(string tag)
        {
            int h = Animator.StringToHash(tag);
            return h != 0 && h == m_TagHash;
        }
    }

    public class AnimatorControllerParameter
    {
        public string name;

        public int nameHash
        {
            get { return Animator.StringToHash(name); }
        }
    }

    public class Animator : Behaviour
    {
        private static readonly string[] s_LayerNames = { "Base Layer", "Skill Layer", "Attack Layer", "Hit Layer" };

        private class Layer
        {
            public string Name = "";
            public float Time;
        }

        private Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private List<string> m_Names = new List<string>();
        private Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
        private Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private Dictionary<string, List<ClipEvent>> m_Events = new Dictionary<string, List<ClipEvent>>();

        private class ClipEvent
        {
            public float Time;
            public string Method;
            public object Argument;
        }

        public float speed = 1f;

        public Animator()
        {
            ModuleClock.Hook();
        }

        // Stable across runs (FNV-1a); 0 for an empty name.
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                return (int)h == 0 ? 1 : (int)h;
            }
        }

        public bool hasRootMotion
        {
            get { return false; }
        }

        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                AnimatorControllerParameter[] result = new AnimatorControllerParameter[m_Names.Count];
                for (int i = 0; i < m_Names.Count; i++)
                {
                    result[i] = new AnimatorControllerParameter { name = m_Names[i] };
                }
                return result;
            }
        }

        private void Set(string name, object value)
        {
            int id = StringToHash(name);
            if (!m_Values.ContainsKey(id))
            {
                m_Names.Add(name);
            }
            m_Values[id] = value;
        }

        private T Get<T>(int id)
        {
            object v;
            if (m_Values.TryGetValue(id, out v) && v is T)
            {
                return (T)v;
            }
            return default(T);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value);
        }

        public void SetBool(int id, bool value)
        {
            m_Values[id] = value;
        }

        public bool GetBool(string name)
        {
            return Get<bool>(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return Get<bool>(id);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetFloat(int id, float value)
        {
            m_Values[id] = value;
        }

        public float GetFloat(string name)
        {
            return Get<float>(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return Get<float>(id);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        public void SetInteger(int id, int value)
        {
            m_Values[id] = value;
        }

        public int GetInteger(string name)
        {
            return Get<int>(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return Get<int>(id);
        }

        // Triggers stay set (no transition consumes them) until ResetTrigger.
        public void SetTrigger(string name)
        {
            Set(name, true);
        }

        public void SetTrigger(int id)
        {
            m_Values[id] = true;
        }

        public void ResetTrigger(string name)
        {
            Set(name, false);
        }

        public void ResetTrigger(int id)
        {
            m_Values[id] = false;
        }

        public int GetLayerIndex(string layerName)
        {
            return System.Array.IndexOf(s_LayerNames, layerName);
        }

        private Layer GetLayer(int layer)
        {
            if (layer < 0)
            {
                layer = 0;
            }
            Layer l;
            if (!m_Layers.TryGetValue(layer, out l))
            {
                l = new Layer();
                m_Layers[layer] = l;
            }
            return l;
        }

        // Not Unity API: the tag the controller asset gives a state (by name), which IsTag reads.
        public void SetStateTag(string stateName, string tag)
        {
            m_Tags[stateName] = tag;
        }

        // Not Unity API: an event of the clip the controller asset gives a state (by name): when the
        // state's time passes `time` (seconds; a state lasts 1 s), the method is called with the
        // argument, if any, on the components of the animator's object.
        public void AddStateEvent(string stateName, float time, string method, object argument = null)
        {
            List<ClipEvent> events;
            if (!m_Events.TryGetValue(stateName, out events))
            {
                events = new List<ClipEvent>();
                m_Events[stateName] = events;
            }
            events.Add(new ClipEvent { Time = time, Method = method, Argument = argument });
        }

        // Sends the events of the layer's state whose time lies in [from, the layer's time); an event
        // that leaves the state ends the rest.
        private void SendEvents(Layer l, float from)
        {
            List<ClipEvent> events;
            string state = l.Name;
            if (!m_Events.TryGetValue(state, out events))
            {
                return;
            }
            foreach (ClipEvent e in events)
            {
                if (e.Time >= from && e.Time < l.Time && l.Name == state && isActiveAndEnabled)
                {
                    gameObject.SendMessage(e.Method, e.Argument);
                }
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Layer l = GetLayer(layer);
            l.Name = stateName ?? "";
            l.Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            string layerName = layerIndex >= 0 && layerIndex < s_LayerNames.Length ? s_LayerNames[layerIndex] : "Layer" + layerIndex;
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_ShortNameHash = StringToHash(l.Name);
            info.m_FullPathHash = l.Name.Length > 0 ? StringToHash(layerName + "." + l.Name) : 0;
            info.m_NormalizedTime = l.Time;
            info.m_Length = 1f;
            string tag;
            info.m_TagHash = m_Tags.TryGetValue(l.Name, out tag) ? StringToHash(tag) : 0;
            return info;
        }

        // No transitions: there is never a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                if (!a.isActiveAndEnabled)
                {
                    continue;
                }
                // Layers nobody asked about yet start with the base layer.
                a.GetLayer(0);
                foreach (Layer l in new List<Layer>(a.m_Layers.Values))
                {
                    float from = l.Time;
                    l.Time += deltaTime * a.speed;
                    a.SendEvents(l, from);
                }
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    // Legacy animation component: remembers the clip played last.
    public class Animation : Behaviour
    {
        private string m_Playing;

        public Animation()
        {
        }

        public bool Play(string animation)
        {
            m_Playing = animation;
            return true;
        }
    }
}
