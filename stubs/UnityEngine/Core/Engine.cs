// Stand-in for Unity's player loop (engine core, non-Unity entry points): Engine.Step runs one frame; Engine.Reset clears everything; Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Action> s_FrameTicks = new List<Action>();
        internal static bool s_InFrame;
        internal static int s_Suspend;

        // Raised once per frame after MonoBehaviour.FixedUpdate, with the frame's (scaled) delta time.
        public static event Action<float> FrameStep;

        // Raised once per frame after Update, the coroutines and the invokes, before LateUpdate (where
        // Unity plays the animators), with the frame's (scaled) delta time.
        public static event Action<float> AnimationStep;

        // Raised by Reset after the core has cleared its state, so modules can drop theirs.
        public static event Action ResetDone;

        // Runs one frame of deltaTime seconds.
        public static void Step(float deltaTime)
        {
            s_InFrame = true;
            try
            {
                SceneManager.ApplyPendingLoad();
                Time.Advance(deltaTime);
                foreach (Action tick in s_FrameTicks.ToArray()) tick();
                RunStarts();
                // FixedUpdate is sent exactly once per Step, whatever deltaTime is, while Unity
                // sends it zero or more times per frame, once for each elapsed fixed timestep.
                SendToAll("FixedUpdate");
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Raise(FrameStep);
                RunStarts();
                SendToAll("Update");
                Coroutines.Resume(Coroutines.Phase.Update);
                Coroutines.RunInvokes();
                Raise(AnimationStep);
                SendToAll("LateUpdate");
                Coroutines.Resume(Coroutines.Phase.EndOfFrame);
                RunDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        static void Raise(Action<float> step)
        {
            if (step == null) return;
            foreach (Action<float> h in step.GetInvocationList())
            {
                try
                {
                    h(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Forgets every object, coroutine, scene, prefab and clock (no messages are sent).
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            s_FrameTicks.Clear();
            s_Suspend = 0;
            s_InFrame = false;
            Coroutines.Clear();
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Input.Reset();
            Random.Reset();
            Application.isQuitRequested = false;
            if (ResetDone != null) ResetDone();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                MethodInfo m = FindMessage(mb.GetType(), "Start", 0);
                if (m == null) continue;
                object r = Call(mb, m, null);
                if (r is IEnumerator e && mb.isActiveAndEnabled) Coroutines.Start(mb, e, null);
            }
        }

        static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.isActiveAndEnabled) continue;
                MethodInfo m = FindMessage(mb.GetType(), message, 0);
                if (m != null) Call(mb, m, null);
            }
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_DelayedDestroy.Count; i++)
            {
                if (s_DelayedDestroy[i].Value <= Time.time + 1e-5f)
                {
                    Object o = s_DelayedDestroy[i].Key;
                    s_DelayedDestroy.RemoveAt(i--);
                    if (!s_PendingDestroy.Contains(o)) s_PendingDestroy.Add(o);
                }
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object o = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                Object.DestroyNow(o);
            }
        }

        // ---- lifecycle messages ----

        internal static void WakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                SendMessageTo(mb, "Awake");
            }
            if (mb.m_Destroyed || !mb.m_GameObject.isLive) return;
            if (mb.m_Enabled && !mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                SendMessageTo(mb, "OnEnable");
            }
        }

        // Awake/OnEnable for behaviours under go that are now live; their audio sources play on awake.
        internal static void WakeUp(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            GameObject.Collect(go.transform, all);
            foreach (GameObject g in all)
            {
                if (!g.isLive) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && g.isLive) WakeBehaviour(mb);
                    else if (c is AudioSource source) source.Awoken();
                }
            }
        }

        // OnDisable for behaviours under go that are no longer live; their coroutines stop.
        internal static void Sleep(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            GameObject.Collect(go.transform, all);
            foreach (GameObject g in all)
            {
                if (g.isLive) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    Coroutines.Stop(mb, co => true);
                    if (mb.m_EnableSent)
                    {
                        mb.m_EnableSent = false;
                        SendMessageTo(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_GameObject.isLive) return;
            if (mb.m_Enabled) WakeBehaviour(mb);
            else if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                SendMessageTo(mb, "OnDisable");
            }
        }

        internal static void Forget(MonoBehaviour mb)
        {
            s_Behaviours.Remove(mb);
            Coroutines.Stop(mb, co => true);
            Coroutines.CancelInvokes(mb, null);
        }

        // Sends OnApplicationPause(paused) to every live behaviour, as a player does when the app is sent away or back.
        public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

        // Sends a lifecycle message to every live behaviour (OnApplicationQuit, OnApplicationPause).
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_GameObject.isLive) SendMessageTo(mb, message, args);
            }
        }

        // ---- reflection ----

        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // Finds an instance method by name and parameter count, any visibility, anywhere in the class chain.
        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            if (s_MethodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_MethodCache[key] = found;
            return found;
        }

        internal static object SendMessageTo(MonoBehaviour mb, string name, params object[] args)
        {
            int n = args == null ? 0 : args.Length;
            MethodInfo m = FindMessage(mb.GetType(), name, n);
            if (m == null && n > 0)
            {
                m = FindMessage(mb.GetType(), name, 0);
                args = null;
            }
            if (m == null) return null;
            return Call(mb, m, n == 0 ? null : args);
        }

        // Invokes m; an exception is logged and swallowed, as Unity does for messages.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Live (active, non-asset) objects of a type, in creation order.
        internal static List<Object> FindObjects(Type type, bool all)
        {
            List<Object> list = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject)) && type != typeof(object);
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.isLive) continue;
                if (wantGo && type == typeof(GameObject))
                {
                    list.Add(go);
                }
                else
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
                        if (!all && list.Count > 0) return list;
                    }
                }
                if (!all && list.Count > 0) return list;
            }
            return list;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            return Coroutines.Start(mb, routine, methodName);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match) { Coroutines.Stop(mb, match); }
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) { Coroutines.AddInvoke(mb, name, time, rate); }
        internal static void CancelInvokes(MonoBehaviour mb, string name) { Coroutines.CancelInvokes(mb, name); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return Coroutines.IsInvoking(mb, name); }
    }

    public static class Time
    {
        static double s_Time;
        static double s_UnscaledTime;
        static double s_LevelLoadTime;
        static float s_FixedDeltaTime = 0.02f;
        static bool s_Stepped;

        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        /// <summary>
        /// Reads unscaled game time, so it moves only when Step runs and stands still between
        /// calls, whereas in Unity it follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static float fixedTime { get { return (float)s_Time; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// No smoothing is done here, so this is the same value as deltaTime, while Unity averages
        /// it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Stored but never applied, because Advance takes dt exactly as given, whereas Unity caps
        /// deltaTime at this value.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        // One FixedUpdate per step, so the fixed step is the frame's scaled delta.
        public static float fixedDeltaTime
        {
            // After the first Step and until Reset, the getter ignores the value that was set and
            // returns the frame's scaled delta, while Unity always returns the value that was set.
            get { return s_Stepped ? deltaTime : s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        internal static double timeExact { get { return s_Time; } }
        internal static double unscaledTimeExact { get { return s_UnscaledTime; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            s_UnscaledTime += dt;
            s_Time += (double)dt * timeScale;
            s_Stepped = true;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0;
            s_FixedDeltaTime = 0.02f;
            s_Stepped = false;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
