// Stand-in for Unity's coroutine scheduler and yield types (engine core): Coroutine, YieldInstruction, WaitFor*, CustomYieldInstruction, WaitUntil/While, AsyncOperation; Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_Frame;
        internal double m_Time;
        internal object m_WaitObject;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Waits unscaled game time (not wall-clock time).
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.unscaledTimeExact + waitTime;
                if (Time.unscaledTimeExact + 1e-5 < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }

        public override void Reset() { m_Until = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public int priority { get; set; }
        public virtual bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            if (completed != null) completed(this);
        }

        // Completes at the start of the next frame.
        internal void FinishNextFrame()
        {
            int frame = Time.frameCount;
            Action tick = null;
            tick = () =>
            {
                if (Time.frameCount <= frame) return;
                Engine.s_FrameTicks.Remove(tick);
                Finish();
            };
            Engine.s_FrameTicks.Add(tick);
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Custom, Async, Coroutine }
        internal enum Phase { Fixed, Update, EndOfFrame }

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public double time;
            public float rate;
        }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static Phase s_Phase = Phase.Update;
        static bool s_InPhase;

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running) c.m_Done = true;
            s_Running.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_Destroyed || !owner.m_GameObject.isLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Root = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Run(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && match(c))
                {
                    c.m_Done = true;
                    s_Running.Remove(c);
                }
            }
        }

        internal static void Resume(Phase phase)
        {
            s_Phase = phase;
            s_InPhase = true;
            try
            {
                foreach (Coroutine co in s_Running.ToArray())
                {
                    if (!co.m_Done && Ready(co, phase)) Run(co);
                }
            }
            finally
            {
                s_InPhase = false;
                s_Phase = Phase.Update;
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            if (Time.frameCount < co.m_Frame) return false;
            switch (co.m_Wait)
            {
                case Wait.Frame: return phase == Phase.Update;
                case Wait.Seconds: return phase == Phase.Update && Time.timeExact + 1e-5 >= co.m_Time;
                // A coroutine yielding WaitForFixedUpdate resumes in the fixed phase of the very
                // next Step, because Engine.Step runs exactly one fixed phase per frame, whereas
                // Unity runs zero or more fixed updates per frame depending on fixedDeltaTime.
                case Wait.Fixed: return phase == Phase.Fixed;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.Custom: return phase == Phase.Update && !((CustomYieldInstruction)co.m_WaitObject).keepWaiting;
                case Wait.Async: return phase == Phase.Update && ((AsyncOperation)co.m_WaitObject).isDone;
                default: return false;
            }
        }

        static void Run(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                if (SetWait(co, top.Current)) return;
            }
        }

        // Records what co waits for; false when it goes on at once.
        static bool SetWait(Coroutine co, object y)
        {
            int next = Time.frameCount + 1;
            co.m_WaitObject = y;
            co.m_Frame = next;
            if (y is WaitForSeconds ws)
            {
                co.m_Wait = Wait.Seconds;
                co.m_Time = Time.timeExact + ws.m_Seconds;
            }
            else if (y is WaitForFixedUpdate)
            {
                co.m_Wait = Wait.Fixed;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.m_Wait = Wait.EndOfFrame;
                bool thisFrame = Engine.s_InFrame && !(s_InPhase && s_Phase == Phase.EndOfFrame);
                co.m_Frame = thisFrame ? Time.frameCount : next;
            }
            else if (y is WWW www)
            {
                www.WaitDone();
                co.m_Wait = Wait.Frame;
            }
            else if (y is CustomYieldInstruction cy)
            {
                co.m_Wait = cy.keepWaiting ? Wait.Custom : Wait.Frame;
            }
            else if (y is IEnumerator nested)
            {
                co.m_Stack.Push(nested);
                return false;
            }
            else if (y is Coroutine child)
            {
                if (child.m_Done) return false;
                co.m_Wait = Wait.Coroutine;
                child.m_Waiters.Add(co);
            }
            else if (y is AsyncOperation)
            {
                co.m_Wait = Wait.Async;
            }
            else
            {
                co.m_Wait = Wait.Frame;
            }
            return true;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine w in co.m_Waiters.ToArray())
            {
                if (!w.m_Done && w.m_Wait == Wait.Coroutine && ReferenceEquals(w.m_WaitObject, co)) Run(w);
            }
            co.m_Waiters.Clear();
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            if (owner.m_Destroyed) return;
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.timeExact + Math.Max(0f, time), rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Exists(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.timeExact + 1e-5 < e.time) continue;
                if (e.rate > 0f) e.time += e.rate;
                else s_Invokes.Remove(e);
                if (e.owner.m_Destroyed) continue;
                MethodInfo m = Engine.FindMessage(e.owner.GetType(), e.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Engine.Call(e.owner, m, null);
            }
        }
    }
}
