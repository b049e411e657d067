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
            return Find(m_Bools, name, () => new FsmBool { Name = name });
        }

        public FsmFloat FindFsmFloat(string name)
        {
            return Find(m_Floats, name, () => new FsmFloat { Name = name });
        }

        // The variable of that name, created on first use.
        private static T Find<T>(Dictionary<string, T> variables, string name, System.Func<T> create)
        {
            T variable;
            if (!variables.TryGetValue(name, out variable))
            {
                variable = create();
                variables[name] = variable;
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
