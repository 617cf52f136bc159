using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a reaction on a target: a reaction is an object holding iTweenEvents, and each of them is
/// played on the target with the Values it has at the time of the call. The completion callback
/// runs once, when the longest tween has finished and never sooner than the next frame, even for a
/// null reaction. The host runs the wait, so it stops with the host.
/// </summary>
public static class ReactionPlayer
{
    class Pending
    {
        public MonoBehaviour host;
        public Coroutine routine;
    }

    static Dictionary<GameObject, List<Pending>> s_pending = new Dictionary<GameObject, List<Pending>>();

    public static void Play(UnityEngine.Object reaction, GameObject target, MonoBehaviour host, Action<GameObject> onComplete = null)
    {
        float duration = StartTweens(reaction, target);
        if (onComplete == null)
        {
            return;
        }
        Pending pending = new Pending { host = host };
        List<Pending> list;
        if (!s_pending.TryGetValue(target, out list))
        {
            list = new List<Pending>();
            s_pending[target] = list;
        }
        list.Add(pending);
        pending.routine = host.StartCoroutine(CallWhenDone(duration, target, pending, onComplete));
    }

    public static IEnumerator PlayAndWait(UnityEngine.Object reaction, GameObject target, MonoBehaviour host)
    {
        float duration = StartTweens(reaction, target);
        yield return null;
        if (duration > 0f)
        {
            yield return new WaitForSeconds(duration);
        }
    }

    /// <summary>
    /// Halts the target's tweens and cancels its pending callbacks. Safe from inside a callback.
    /// </summary>
    public static void Stop(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        iTween.Stop(target);
        List<Pending> list;
        if (s_pending.TryGetValue(target, out list))
        {
            s_pending.Remove(target);
            foreach (Pending pending in list)
            {
                if (pending.host != null && pending.routine != null)
                {
                    pending.host.StopCoroutine(pending.routine);
                }
            }
        }
    }

    static float StartTweens(UnityEngine.Object reaction, GameObject target)
    {
        GameObject reactionObject = reaction as GameObject;
        if (reactionObject == null && reaction is Component)
        {
            reactionObject = ((Component)reaction).gameObject;
        }
        float duration = 0f;
        if (reactionObject != null && target != null)
        {
            foreach (iTweenEvent tween in reactionObject.GetComponentsInChildren<iTweenEvent>(true))
            {
                tween.Play(target);
                duration = Mathf.Max(duration, iTween.Duration(tween.Values));
            }
        }
        return duration;
    }

    static IEnumerator CallWhenDone(float duration, GameObject target, Pending pending, Action<GameObject> onComplete)
    {
        yield return null;
        if (duration > 0f)
        {
            yield return new WaitForSeconds(duration);
        }
        List<Pending> list;
        if (s_pending.TryGetValue(target, out list))
        {
            list.Remove(pending);
            if (list.Count == 0)
            {
                s_pending.Remove(target);
            }
        }
        onComplete(target);
    }
}
