// Stand-in for the PlayMaker visual scripting plugin: HutongGames.PlayMaker variables, the graph asset
// (FsmTemplate: states, the transitions their events lead by, their actions) and the global
// PlayMakerFSM component, which runs its graph as PlayMaker does: it starts in the start state; an
// event (SendEvent, an action's, or FINISHED once all of a state's actions are done) takes the
// transition the state or the graph (global transitions) has for it; a state's actions run on entering
// it, and those not done yet each frame. Variables are kept by name (created on first use).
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

    /// <summary>An event and the state it leads to.</summary>
    public class FsmTransition
    {
        public string EventName;
        public string ToState;
    }

    public class FsmState
    {
        public string Name;
        public FsmTransition[] Transitions = new FsmTransition[0];
        public FsmStateAction[] Actions = new FsmStateAction[0];
    }

    /// <summary>The graph asset: its states, the one it starts in and the transitions every state has.</summary>
    public class FsmTemplate : ScriptableObject
    {
        public string StartState;
        public FsmState[] States = new FsmState[0];
        public FsmTransition[] GlobalTransitions = new FsmTransition[0];
    }

    /// <summary>A state's action: Run is called on entering the state, then each frame until it returns true (done).</summary>
    public abstract class FsmStateAction
    {
        public abstract bool Run(PlayMakerFSM fsm);
    }

    /// <summary>Calls a method by name on the owner's components (with its parameter, if any), once or every frame.</summary>
    public class CallMethod : FsmStateAction
    {
        public string methodName;
        public object parameter;
        public bool everyFrame;

        public override bool Run(PlayMakerFSM fsm)
        {
            fsm.gameObject.SendMessage(methodName, parameter);
            return !everyFrame;
        }
    }

    /// <summary>Done once the state has lasted that many seconds.</summary>
    public class Wait : FsmStateAction
    {
        public float time;

        public override bool Run(PlayMakerFSM fsm)
        {
            return fsm.StateTime >= time;
        }
    }

    /// <summary>Compares a float variable with a value and sends the event for equal, less than or greater than (none if null).</summary>
    public class FloatCompare : FsmStateAction
    {
        public string float1;
        public float float2;
        public string equal;
        public string lessThan;
        public string greaterThan;

        public override bool Run(PlayMakerFSM fsm)
        {
            float v = fsm.FsmVariables.FindFsmFloat(float1).Value;
            string e = v == float2 ? equal : v < float2 ? lessThan : greaterThan;
            if (e != null)
            {
                fsm.SendEvent(e);
            }
            return true;
        }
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
    private FsmTemplate m_Template;
    private FsmState m_State;
    private bool[] m_Done;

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

    /// <summary>The name of the state the graph is in (null before it starts or without a graph).</summary>
    public string ActiveStateName
    {
        get { return m_State == null ? null : m_State.Name; }
    }

    /// <summary>Not PlayMaker API: seconds since the current state was entered.</summary>
    public float StateTime { get; private set; }

    public void SetFsmTemplate(FsmTemplate template)
    {
        m_Template = template;
    }

    void Start()
    {
        if (m_Template != null)
        {
            Enter(Find(m_Template.StartState));
        }
    }

    void Update()
    {
        FsmState state = m_State;
        if (state == null)
        {
            return;
        }
        StateTime += Time.deltaTime;
        Run(state);
    }

    public void SendEvent(string eventName)
    {
        LastEvent = eventName;
        if (m_State == null)
        {
            return;
        }
        FsmTransition t = System.Array.Find(m_State.Transitions, x => x.EventName == eventName)
            ?? System.Array.Find(m_Template.GlobalTransitions, x => x.EventName == eventName);
        if (t != null)
        {
            Enter(Find(t.ToState));
        }
    }

    FsmState Find(string name)
    {
        return System.Array.Find(m_Template.States, s => s.Name == name);
    }

    void Enter(FsmState state)
    {
        m_State = state;
        m_Done = new bool[state.Actions.Length];
        StateTime = 0f;
        Run(state);
    }

    // Runs the state's actions not done yet; an action whose event leaves the state ends the rest.
    // Once all are done, FINISHED.
    void Run(FsmState state)
    {
        bool[] done = m_Done;
        for (int i = 0; i < state.Actions.Length; i++)
        {
            if (m_State != state || done != m_Done)
            {
                return;
            }
            done[i] = done[i] || state.Actions[i].Run(this);
        }
        if (m_State == state && done == m_Done && System.Array.TrueForAll(done, d => d))
        {
            SendEvent("FINISHED");
        }
    }
}
