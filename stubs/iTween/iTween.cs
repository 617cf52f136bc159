// Stand-in for the iTween Asset Store plugin: iTween.MoveTo, and iTweenEvent components whose Values
// are played on an object. Each running tween is an iTween component on its target that moves,
// scales, rotates or shakes it through the engine's frames, then removes itself and calls its "oncomplete" method;
// a new tween replaces a running one of the same kind on that object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutSine, easeOutBounce, easeInOutBounce, spring, punch }
    public enum LoopType { none, loop, pingPong }

    private iTweenEvent.TweenType m_type;
    private Dictionary<string, object> m_values;
    private float m_elapsed;
    private bool m_begun;
    private Vector3 m_from, m_to;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, iTweenEvent.TweenType.MoveTo, new Dictionary<string, object> { { "position", position }, { "time", time } });
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            // Stopped at once: it moves the object no more in this frame.
            tween.enabled = false;
            Destroy(tween);
        }
    }

    internal static iTween Launch(GameObject target, iTweenEvent.TweenType type, Dictionary<string, object> values)
    {
        // As iTween's conflict check does, a new tween replaces a running one of the same kind.
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.m_type == type) Destroy(running);
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_type = type;
        tween.m_values = new Dictionary<string, object>(values);
        return tween;
    }

    float Number(string key, float fallback)
    {
        object v;
        return m_values.TryGetValue(key, out v) && v != null ? Convert.ToSingle(v) : fallback;
    }

    bool Flag(string key)
    {
        object v;
        return m_values.TryGetValue(key, out v) && v is bool && (bool)v;
    }

    /// <summary>The end value from a Vector3 key, or from x/y/z keys over the start value.</summary>
    Vector3 Target(string vectorKey, Vector3 start)
    {
        object v;
        if (m_values.TryGetValue(vectorKey, out v) && v is Vector3) return (Vector3)v;
        if (m_values.TryGetValue(vectorKey, out v) && v is Vector2) return (Vector2)v;
        return new Vector3(Number("x", start.x), Number("y", start.y), Number("z", start.z));
    }

    public static float Duration(Dictionary<string, object> values)
    {
        object time, delay;
        float t = values.TryGetValue("time", out time) && time != null ? Convert.ToSingle(time) : 1f;
        float d = values.TryGetValue("delay", out delay) && delay != null ? Convert.ToSingle(delay) : 0f;
        return t + d;
    }

    void Begin()
    {
        m_begun = true;
        bool local = Flag("islocal");
        switch (m_type)
        {
            case iTweenEvent.TweenType.MoveTo:
                m_from = local ? transform.localPosition : transform.position;
                m_to = Target("position", m_from);
                break;
            case iTweenEvent.TweenType.MoveBy:
                m_from = transform.position;
                m_to = m_from + transform.rotation * Target("amount", Vector3.zero);
                break;
            case iTweenEvent.TweenType.ScaleTo:
                m_from = transform.localScale;
                m_to = Target("scale", m_from);
                break;
            case iTweenEvent.TweenType.RotateTo:
                m_from = local ? transform.localEulerAngles : transform.eulerAngles;
                m_to = Target("rotation", m_from);
                break;
            case iTweenEvent.TweenType.RotateBy:
                m_from = transform.localEulerAngles;
                m_to = m_from + Target("amount", Vector3.zero) * 360f;
                break;
            default:
                m_from = transform.localPosition;
                m_to = Target("amount", Vector3.zero);
                break;
        }
    }

    void Update()
    {
        m_elapsed += Flag("ignoretimescale") ? Time.unscaledDeltaTime : Time.deltaTime;
        float delay = Number("delay", 0f);
        if (m_elapsed < delay) return;
        if (!m_begun) Begin();
        float time = Number("time", 1f);
        float t = time <= 0f ? 1f : (m_elapsed - delay) / time;
        string loop = m_values.ContainsKey("looptype") ? m_values["looptype"].ToString() : "none";
        bool done = t >= 1f && loop == "none";
        if (loop == "loop") t = Mathf.Repeat(t, 1f);
        else if (loop == "pingPong") t = Mathf.PingPong(t, 1f);
        Apply(Mathf.Clamp01(t), done);
        if (done)
        {
            Destroy(this);
            Complete();
        }
    }

    /// <summary>Sends the "oncomplete" method, with "oncompleteparams", to "oncompletetarget" (else the tweened object).</summary>
    void Complete()
    {
        object method, receiver, parameter;
        if (!m_values.TryGetValue("oncomplete", out method) || !(method is string)) return;
        GameObject target = m_values.TryGetValue("oncompletetarget", out receiver) && receiver is GameObject ? (GameObject)receiver : gameObject;
        m_values.TryGetValue("oncompleteparams", out parameter);
        target.SendMessage((string)method, parameter, SendMessageOptions.DontRequireReceiver);
    }

    void Apply(float t, bool done)
    {
        bool local = Flag("islocal");
        switch (m_type)
        {
            case iTweenEvent.TweenType.MoveTo:
            case iTweenEvent.TweenType.MoveBy:
                Vector3 p = Vector3.Lerp(m_from, m_to, t);
                if (local) transform.localPosition = p; else transform.position = p;
                break;
            case iTweenEvent.TweenType.ScaleTo:
                transform.localScale = Vector3.Lerp(m_from, m_to, t);
                break;
            case iTweenEvent.TweenType.RotateTo:
            case iTweenEvent.TweenType.RotateBy:
                Vector3 e = new Vector3(Mathf.LerpAngle(m_from.x, m_to.x, t), Mathf.LerpAngle(m_from.y, m_to.y, t), Mathf.LerpAngle(m_from.z, m_to.z, t));
                if (local || m_type == iTweenEvent.TweenType.RotateBy) transform.localEulerAngles = e; else transform.eulerAngles = e;
                break;
            default:
                // A shake moves the object about its start by up to the amount, easing off, and puts it back at the end.
                float strength = 1f - t;
                transform.localPosition = done ? m_from : m_from + new Vector3(
                    UnityEngine.Random.Range(-1f, 1f) * m_to.x, UnityEngine.Random.Range(-1f, 1f) * m_to.y, UnityEngine.Random.Range(-1f, 1f) * m_to.z) * strength;
                break;
        }
    }
}

/// <summary>
/// A named tween set up on an object (its Values), played on that object or on another.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
    public enum TweenType { MoveTo, MoveBy, ScaleTo, RotateTo, RotateBy, ShakePosition }

    public string tweenName = "";
    public TweenType type = TweenType.MoveTo;
    public bool playAutomatically;

    private Dictionary<string, object> m_values;

    /// <summary>The tween's parameters, changed in place by the callers before they play it.</summary>
    public Dictionary<string, object> Values
    {
        get
        {
            if (m_values == null)
            {
                m_values = new Dictionary<string, object>();
            }
            return m_values;
        }
    }

    public static iTweenEvent GetEvent(GameObject obj, string tweenName)
    {
        foreach (iTweenEvent e in obj.GetComponents<iTweenEvent>())
        {
            if (e.tweenName == tweenName) return e;
        }
        throw new ArgumentException("No tween named " + tweenName + " on " + obj.name);
    }

    void Start()
    {
        if (playAutomatically) Play();
    }

    public void Play()
    {
        Play(gameObject);
    }

    public void Play(GameObject target)
    {
        iTween.Launch(target, type, Values);
    }

    public void Stop()
    {
        iTween.Stop(gameObject);
    }
}
