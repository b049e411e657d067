// Stand-in for the PlayMaker visual scripting plugin: HutongGames.PlayMaker variables and the global
// PlayMakerFSM component. Variables are kept by name (created on first use); SendEvent only records
// the event, since no state machine runs here.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmBool
    {
        public string Name;
        public bool Value;
    }

    public class FsmFloat
    {
        public string Name;
        public float Value;
    }

    public class FsmVariables
    {
        private Dictionary<string, FsmBool> m_Bools = new Dictionary<string, FsmBool>();
        private Dictionary<string, FsmFloat> m_Floats = new Dictionary<string, FsmFloat>();

        public FsmBool FindFsmBool(string name)
        {
            FsmBool variable;
            if (!m_Bools.TryGetValue(name, out variable))
            {
                variable = new FsmBool();
                variable.Name = name;
                m_Bools[name] = variable;
            }
            return variable;
        }

        public FsmFloat FindFsmFloat(string name)
        {
            FsmFloat variable;
            if (!m_Floats.TryGetValue(name, out variable))
            {
                variable = new FsmFloat();
                variable.Name = name;
                m_Floats[name] = variable;
            }
            return variable;
        }

        public FsmFloat GetFsmFloat(string name)
        {
            return FindFsmFloat(name);
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    private FsmVariables m_Variables;

    public string LastEvent { get; private set; }

    public FsmVariables FsmVariables
    {
        get
        {
            if (m_Variables == null)
            {
                m_Variables = new FsmVariables();
            }
            return m_Variables;
        }
    }

    public void SendEvent(string eventName)
    {
        LastEvent = eventName;
    }
}
