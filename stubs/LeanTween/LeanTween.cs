// Stand-in for the LeanTween plugin (global namespace): tweens a float, Vector3 or Color over game
// time (Time.deltaTime, stepped on UnityEngine.Engine.FrameStep), with delay, easing and loops,
// writing the animated property (position, scale, rotation, UI color/alpha) when there is one and
// calling the update and completion callbacks. A tween whose GameObject is destroyed, or that is
// cancelled, stops silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutCubic,
    easeInQuart,
    easeInQuint,
    easeOutBack
}

public class LeanTween
{
    /// <summary>
    /// This list grows without limit, unlike LeanTween, which keeps a fixed pool of tweens (its
    /// maxTweens size) and refuses new tweens with a warning once the pool is full.
    /// </summary>
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;

    public static bool isTweening(int id)
    {
        foreach (LTDescr d in tweens)
        {
            if (d.id == id)
            {
                return !d.TargetLost;
            }
        }
        return false;
    }

    // Tweens not yet finished or cancelled, paused ones included.
    public static int tweensRunning
    {
        get { return tweens.Count; }
    }

    // Ends the tween with that id without its completion callbacks; an id that is over does nothing.
    public static void cancel(int uniqueId)
    {
        tweens.RemoveAll(d => d.id == uniqueId);
    }

    // Stops every tween on the object, without its completion callbacks.
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Create(gameObject, time);
        d.SetFloats(from, to);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float, object> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Create(gameObject, time);
        d.SetVectors(from, to);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = Create(gameObject, time);
        d.SetColors(from, to);
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return VectorTo(gameObject, to, time, () => t.position, v => t.position = v);
    }

    public static LTDescr move(GameObject gameObject, LTBezierPath path, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Create(gameObject, time);
        d.path = path;
        d.SetVectors(path.point(0f), path.point(1f));
        d.setVector = v => t.position = v;
        return d;
    }

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return VectorTo(rectTransform.gameObject, to, time, () => rectTransform.anchoredPosition3D, v => rectTransform.anchoredPosition3D = v);
    }

    public static LTDescr moveX(RectTransform rectTransform, float to, float time)
    {
        LTDescr d = Create(rectTransform.gameObject, time);
        d.SetFloats(0f, to);
        d.onStart = () => d.fromV.x = rectTransform.anchoredPosition3D.x;
        d.setFloat = x =>
        {
            Vector3 p = rectTransform.anchoredPosition3D;
            p.x = x;
            rectTransform.anchoredPosition3D = p;
        };
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return scale(gameObject.transform, to, time);
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return scale((Transform)rectTransform, to, time);
    }

    private static LTDescr scale(Transform t, Vector3 to, float time)
    {
        return VectorTo(t.gameObject, to, time, () => t.localScale, v => t.localScale = v);
    }

    // Euler angles from the current ones to `to`.
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return VectorTo(gameObject, to, time, () => t.eulerAngles, v => t.eulerAngles = v);
    }

    // A tween of a Vector3 property from its value when the tween starts to `to`.
    private static LTDescr VectorTo(GameObject gameObject, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        LTDescr d = Create(gameObject, time);
        d.SetVectors(Vector3.zero, to);
        d.onStart = () => d.fromV = get();
        d.setVector = set;
        return d;
    }

    // Turns about the local z axis by `to` degrees from the starting rotation.
    public static LTDescr rotate(RectTransform rectTransform, float to, float time)
    {
        Vector3 start = Vector3.zero;
        LTDescr d = Create(rectTransform.gameObject, time);
        d.SetFloats(0f, to);
        d.onStart = () => start = rectTransform.localEulerAngles;
        d.setFloat = z => rectTransform.localEulerAngles = new Vector3(start.x, start.y, start.z + z);
        return d;
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Create(gameObject, time);
        d.SetFloats(0f, to);
        d.onStart = () => d.fromV.x = t.localEulerAngles.y;
        d.setFloat = y =>
        {
            Vector3 e = t.localEulerAngles;
            e.y = y;
            t.localEulerAngles = e;
        };
        return d;
    }

    // UI color of the Graphic (Image) on the RectTransform.
    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        LTDescr d = Create(rectTransform.gameObject, time);
        d.SetColors(to, to);
        d.onStart = () =>
        {
            Graphic g = rectTransform.GetComponent<Graphic>();
            if (g != null)
            {
                d.fromC = g.color;
            }
        };
        d.setColor = c =>
        {
            Graphic g = rectTransform.GetComponent<Graphic>();
            if (g != null)
            {
                g.color = c;
            }
        };
        return d;
    }

    // UI alpha of the Graphic (Image) on the RectTransform.
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return GraphicAlpha(rectTransform, to, time);
    }

    /// <summary>
    /// Any Graphic on the object is faded here, an Image as well as text, unlike LeanTween, whose
    /// textAlpha works on the UI Text component.
    /// </summary>
    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
    {
        return GraphicAlpha(rectTransform, to, time);
    }

    private static LTDescr GraphicAlpha(RectTransform rectTransform, float to, float time)
    {
        LTDescr d = Create(rectTransform.gameObject, time);
        d.SetFloats(to, to);
        d.onStart = () =>
        {
            Graphic g = rectTransform.GetComponent<Graphic>();
            if (g != null)
            {
                d.fromV.x = g.color.a;
            }
        };
        d.setFloat = a =>
        {
            Graphic g = rectTransform.GetComponent<Graphic>();
            if (g != null)
            {
                Color c = g.color;
                c.a = a;
                g.color = c;
            }
        };
        return d;
    }

    private static LTDescr Create(GameObject target, float time)
    {
        // Re-subscribing keeps exactly one subscription each.
        Engine.FrameStep -= Update;
        Engine.FrameStep += Update;
        Engine.ResetDone -= tweens.Clear;
        Engine.ResetDone += tweens.Clear;
        LTDescr d = new LTDescr(++lastId, target, time);
        tweens.Add(d);
        return d;
    }

    private static void Update(float frameDeltaTime)
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
            {
                continue;
            }
            bool done;
            try
            {
                done = d.Step(dt);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            if (done)
            {
                tweens.Remove(d);
            }
        }
    }

    internal static void Finished(LTDescr d)
    {
        tweens.Remove(d);
    }
}

public class LTDescr
{
    private enum Loop
    {
        Once,
        Clamp,
        PingPong
    }

    private enum Kind
    {
        Float,
        Vector,
        Color
    }

    internal readonly GameObject target;
    private readonly bool hasTarget;
    private readonly float time;
    private Kind kind;
    private Loop loop = Loop.Once;
    private int legsLeft = 1;
    private LeanTweenType ease = LeanTweenType.linear;
    private float delay;
    private float passed;
    private bool started;
    private bool paused;
    private bool backward;

    internal Vector3 fromV;
    internal Vector3 toV;
    internal Color fromC;
    internal Color toC;
    internal LTBezierPath path;
    internal Action onStart;
    internal Action<float> setFloat;
    internal Action<Vector3> setVector;
    internal Action<Color> setColor;

    private Action<float> onUpdateFloat;
    private Action<float, object> onUpdateFloatParam;
    private Action<Vector3> onUpdateVector;
    private Action<Color> onUpdateColor;
    private object onUpdateParam;
    private Action onComplete;
    private Action<object> onCompleteParam;
    private object onCompleteParamValue;

    internal LTDescr(int id, GameObject target, float time)
    {
        this.id = id;
        this.target = target;
        hasTarget = (object)target != null;
        this.time = time;
    }

    public int id { get; private set; }

    internal bool TargetLost
    {
        get { return hasTarget && target == null; }
    }

    internal void SetFloats(float from, float to)
    {
        kind = Kind.Float;
        fromV = new Vector3(from, 0f, 0f);
        toV = new Vector3(to, 0f, 0f);
    }

    internal void SetVectors(Vector3 from, Vector3 to)
    {
        kind = Kind.Vector;
        fromV = from;
        toV = to;
    }

    internal void SetColors(Color from, Color to)
    {
        kind = Kind.Color;
        fromC = from;
        toC = to;
    }

    public LTDescr setLoopOnce()
    {
        loop = Loop.Once;
        legsLeft = 1;
        return this;
    }

    // Restarts from the beginning for ever.
    public LTDescr setLoopClamp()
    {
        loop = Loop.Clamp;
        legsLeft = -1;
        return this;
    }

    // Goes there and back for ever.
    public LTDescr setLoopPingPong()
    {
        return setLoopPingPong(-1);
    }

    // Goes there and back `loops` times (0 or less: for ever), then completes at the start value.
    public LTDescr setLoopPingPong(int loops)
    {
        loop = Loop.PingPong;
        legsLeft = loops > 0 ? loops * 2 : -1;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setTo(Vector3 to)
    {
        toV = to;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<float, object> onUpdate, object param = null)
    {
        onUpdateFloatParam = onUpdate;
        if (param != null)
        {
            onUpdateParam = param;
        }
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        onUpdateVector = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateParam(object param)
    {
        onUpdateParam = param;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object param = null)
    {
        onCompleteParam = onComplete;
        onCompleteParamValue = param;
        return this;
    }

    public LTDescr pause()
    {
        paused = true;
        return this;
    }

    public LTDescr resume()
    {
        paused = false;
        return this;
    }

    // One frame of dt seconds; true when the tween is over (finished or its object destroyed).
    internal bool Step(float dt)
    {
        if (TargetLost)
        {
            return true;
        }
        if (paused)
        {
            return false;
        }
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (onStart != null)
            {
                onStart();
            }
        }

        passed += dt;
        bool legDone = passed >= time;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        Apply(Ease(backward ? 1f - ratio : ratio));
        if (TargetLost)
        {
            return true;
        }
        if (!legDone)
        {
            return false;
        }

        if (legsLeft > 0)
        {
            legsLeft--;
        }
        if (legsLeft == 0)
        {
            LeanTween.Finished(this);
            if (onComplete != null)
            {
                onComplete();
            }
            if (onCompleteParam != null)
            {
                onCompleteParam(onCompleteParamValue);
            }
            return true;
        }
        if (loop == Loop.PingPong)
        {
            backward = !backward;
        }
        passed = time > 0f ? passed - time : 0f;
        return false;
    }

    private void Apply(float e)
    {
        switch (kind)
        {
            case Kind.Float:
                float f = fromV.x + (toV.x - fromV.x) * e;
                if (setFloat != null)
                {
                    setFloat(f);
                }
                if (onUpdateFloat != null)
                {
                    onUpdateFloat(f);
                }
                if (onUpdateFloatParam != null)
                {
                    onUpdateFloatParam(f, onUpdateParam);
                }
                break;
            case Kind.Vector:
                Vector3 v = path != null ? path.point(e) : fromV + (toV - fromV) * e;
                if (setVector != null)
                {
                    setVector(v);
                }
                if (onUpdateVector != null)
                {
                    onUpdateVector(v);
                }
                break;
            case Kind.Color:
                Color c = new Color(
                    fromC.r + (toC.r - fromC.r) * e,
                    fromC.g + (toC.g - fromC.g) * e,
                    fromC.b + (toC.b - fromC.b) * e,
                    fromC.a + (toC.a - fromC.a) * e);
                if (setColor != null)
                {
                    setColor(c);
                }
                if (onUpdateColor != null)
                {
                    onUpdateColor(c);
                }
                break;
        }
    }

    private float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInQuart:
                return t * t * t * t;
            case LeanTweenType.easeInQuint:
                return t * t * t * t * t;
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return 1f + (s + 1f) * u * u * u + s * u * u;
            default:
                return t;
        }
    }
}

// Cubic bezier path: points in groups of four (start, control, control, end), one curve per group,
// each group taking an equal share of the ratio.
public class LTBezierPath
{
    public Vector3[] pts;

    public LTBezierPath(Vector3[] pts)
    {
        this.pts = pts;
    }

    /// <summary>
    /// Each group of four is read here as start, first control, second control, end, and every
    /// curve gets an equal share of the ratio. LeanTween's LTBezierPath takes each group as start,
    /// end control, start control, end, and shares the ratio out by curve length, so the same
    /// points trace a different path and timing here.
    /// </summary>
    public Vector3 point(float ratio)
    {
        int curves = pts.Length / 4;
        if (curves == 0)
        {
            return pts.Length > 0 ? pts[0] : Vector3.zero;
        }
        float scaled = Mathf.Clamp01(ratio) * curves;
        int index = Mathf.Min((int)scaled, curves - 1);
        float t = scaled - index;
        Vector3 p0 = pts[index * 4];
        Vector3 p1 = pts[index * 4 + 1];
        Vector3 p2 = pts[index * 4 + 2];
        Vector3 p3 = pts[index * 4 + 3];
        float u = 1f - t;
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}
