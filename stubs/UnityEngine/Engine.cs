// Stand-in for the Unity engine's player loop: the object registry, the per-frame lifecycle
// (Awake, OnEnable, Start, FixedUpdate, physics, Update, coroutines, Invoke, LateUpdate, end of frame,
// Destroy, scene loads) and message dispatch by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Component> s_awakeQueue = new List<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_delayedDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<SceneLoad> PendingLoads = new List<SceneLoad>();
        internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<string> SceneOrder = new List<string>();
        internal static int DeferAwake;
        static float s_fixedAccumulator;
        static GameObject s_mouseOver;

        internal class SceneLoad { public string Name; public bool Additive; public AsyncOperation Operation; }
        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Repeat; }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void ParentChanged(GameObject go) { }

        static bool IsAsset(GameObject go) { return go.transform.root.gameObject.IsAsset; }
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            return s_objects.Where(g => !g.IsDestroyed && !IsAsset(g)).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.Components.ToList())
                    if (!c.IsDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in AllSceneObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // ---- lifecycle -------------------------------------------------------------------------

        internal static void ComponentAdded(Component c)
        {
            if (DeferAwake > 0) { s_awakeQueue.Add(c); return; }
            if (!IsAsset(c.gameObject) && c.gameObject.activeInHierarchy) AwakeAndEnable(c);
        }

        internal static void FlushAwake()
        {
            if (DeferAwake > 0) return;
            while (s_awakeQueue.Count > 0)
            {
                List<Component> batch = new List<Component>(s_awakeQueue);
                s_awakeQueue.Clear();
                foreach (Component c in batch)
                    if (!c.IsDestroyed && !c.Awoken && !IsAsset(c.gameObject) && c.gameObject.activeInHierarchy) AwakeAndEnable(c);
            }
        }

        static void AwakeAndEnable(Component c)
        {
            if (!c.Awoken)
            {
                c.Awoken = true;
                if (c is MonoBehaviour) Messages.Call(c, "Awake");
            }
            if (!c.IsDestroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
            {
                if (c is MonoBehaviour) Messages.Call(c, "OnEnable");
                else c.EngineEnabledChanged(true);
            }
        }

        static void Disable(Component c)
        {
            if (!c.Awoken || !(c is Behaviour b) || !b.enabled) return;
            if (c is MonoBehaviour) Messages.Call(c, "OnDisable");
            else c.EngineEnabledChanged(false);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || IsAsset(go)) return;
            List<GameObject> affected = new List<GameObject>();
            Collect(go, affected);
            if (now)
            {
                if (DeferAwake > 0)
                {
                    foreach (GameObject g in affected) s_awakeQueue.AddRange(g.Components.Where(c => !c.Awoken));
                    return;
                }
                foreach (GameObject g in affected)
                    foreach (Component c in g.Components.ToList())
                        if (!c.IsDestroyed && g.activeInHierarchy) AwakeAndEnable(c);
            }
            else
            {
                foreach (GameObject g in affected)
                {
                    foreach (Component c in g.Components.ToList()) Disable(c);
                    s_coroutines.RemoveAll(co => co.Owner.gameObject == g);
                }
            }
        }

        // The object itself and those descendants whose own activeSelf chain below it is on.
        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.ChildList.ToList())
                if (child.gameObject.activeSelf) Collect(child.gameObject, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.Awoken || b.IsDestroyed || !b.gameObject.activeInHierarchy) return;
            if (b is MonoBehaviour) Messages.Call(b, b.enabled ? "OnEnable" : "OnDisable");
            else b.EngineEnabledChanged(b.enabled);
        }

        // ---- destroy ---------------------------------------------------------------------------

        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.DestroyPending) return;
            obj.DestroyPending = true;
            s_destroyQueue.Add(obj);
        }

        internal static void DestroyDelayed(Object obj, float delay)
        {
            if (obj != null) s_delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.IsDestroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = GameObject.Hierarchy(go).ToList();
                if (go.activeInHierarchy)
                    foreach (GameObject g in all)
                        if (g.activeInHierarchy) foreach (Component c in g.Components.ToList()) Disable(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.Components.ToList())
                        if (c.Awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.Components) { c.IsDestroyed = true; Forget(c); }
                    g.IsDestroyed = true;
                    s_objects.Remove(g);
                }
                if (go.transform.parent != null) go.transform.SetParentRaw(null);
            }
            else if (obj is Component c)
            {
                // A Transform is silently left in place here; Unity also refuses to destroy a
                // Transform, but it logs an error saying so.
                if (c is Transform) return;
                if (c.gameObject.activeInHierarchy) Disable(c);
                if (c.Awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
                c.IsDestroyed = true;
                c.gameObject.RemoveComponent(c);
                Forget(c);
            }
            else obj.IsDestroyed = true;
        }

        static void Forget(Component c)
        {
            s_coroutines.RemoveAll(co => co.Owner == c);
            s_invokes.RemoveAll(i => i.Owner == c);
        }

        // ---- coroutines and invokes ------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            Coroutine co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.Done = true; s_coroutines.Remove(co); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.Owner == owner && c.Stack.Contains(routine)).ToList()) StopCoroutine(co);
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.Owner == owner).ToList()) StopCoroutine(co);
        }

        static void Advance(Coroutine co)
        {
            co.Waiting = null;
            co.ResumeFrame = Time.frameCount + 1;
            while (!co.Done)
            {
                if (co.Stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved) { co.Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.ResumeAt = Time.time + w.Seconds;
                co.Waiting = y;
                return;
            }
        }

        static void Finish(Coroutine co) { co.Done = true; s_coroutines.Remove(co); }

        static bool Ready(Coroutine co)
        {
            object w = co.Waiting;
            if (w == null) return Time.frameCount >= co.ResumeFrame;
            if (w is WaitForSeconds) return Time.time >= co.ResumeAt;
            if (w is Coroutine child) return child.Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            return Time.frameCount >= co.ResumeFrame;
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in s_coroutines.ToList())
            {
                if (co.Done || !s_coroutines.Contains(co)) continue;
                if (co.Owner.IsDestroyed || !co.Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (ready(co)) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => i.Owner == owner && i.Method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToList())
            {
                if (!s_invokes.Contains(e) || Time.time < e.Due) continue;
                if (e.Owner.IsDestroyed) { s_invokes.Remove(e); continue; }
                if (e.Repeat > 0) e.Due += e.Repeat; else s_invokes.Remove(e);
                if (e.Owner.gameObject.activeInHierarchy) Messages.Call(e.Owner, e.Method);
            }
        }

        // ---- the frame -------------------------------------------------------------------------

        static IEnumerable<MonoBehaviour> Running()
        {
            // Components come in the order their objects were registered in s_objects, then in
            // each object's component list; this stub ignores the script execution order settings
            // and the DefaultExecutionOrder attribute that Unity honours.
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.Components.ToList())
                    if (c is MonoBehaviour mb && mb.Awoken && mb.enabled && !mb.IsDestroyed) yield return mb;
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Running().ToList())
                if (mb.Started && mb.isActiveAndEnabled) Messages.Call(mb, message);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Running().ToList())
            {
                if (mb.Started || !mb.isActiveAndEnabled) continue;
                mb.Started = true;
                object result = Messages.Invoke(mb, "Start", null, out bool found);
                if (found && result is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        internal static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            RunStarts();
            SendMouseEvents();
            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.InFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.InFixedStep = false;
                RunCoroutines(co => co.Waiting is WaitForFixedUpdate);
            }
            CallAll("Update");
            RunCoroutines(Ready);
            RunInvokes();
            foreach (GameObject go in AllSceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.Components.ToList())
                        if (c.HasEngineUpdate && !c.IsDestroyed && (!(c is Behaviour b) || b.enabled))
                            c.EngineUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            CallAll("LateUpdate");
            RunCoroutines(co => co.Waiting is WaitForEndOfFrame);
            foreach (KeyValuePair<Object, float> d in s_delayedDestroys.Where(d => Time.time >= d.Value).ToList())
            {
                s_delayedDestroys.Remove(d);
                Destroy(d.Key);
            }
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>
        /// OnMouseEnter/Over/Exit go to the object whose collider lies under the mouse, as Unity sends them before Update.
        /// The first touch is the mouse while it lasts, as Unity simulates the mouse with touches.
        /// </summary>
        static void SendMouseEvents()
        {
            // Only OnMouseEnter, OnMouseOver and OnMouseExit are sent, and only 2D colliders are
            // hit-tested; Unity also sends OnMouseDown, OnMouseDrag, OnMouseUp and
            // OnMouseUpAsButton, and hit-tests 3D colliders as well.
            Camera cam = Input.mousePresent || Input.touchCount > 0 ? Camera.main : null;
            Vector3 pointer = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
            Collider2D hit = cam != null ? Physics2D.OverlapPoint(cam.ScreenToWorldPoint(pointer)) : null;
            GameObject over = hit != null ? hit.gameObject : null;
            if (s_mouseOver != null && s_mouseOver != over) Messages.Send(s_mouseOver, "OnMouseExit", null);
            if (over != null && over != s_mouseOver) Messages.Send(over, "OnMouseEnter", null);
            s_mouseOver = over;
            if (over != null) Messages.Send(over, "OnMouseOver", null);
        }

        internal static void EndOfFrame()
        {
            while (s_destroyQueue.Count > 0)
            {
                List<Object> batch = new List<Object>(s_destroyQueue);
                s_destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            while (PendingLoads.Count > 0)
            {
                SceneLoad load = PendingLoads.FirstOrDefault(l => l.Operation == null || l.Operation.allowSceneActivation);
                if (load == null) break;
                PendingLoads.Remove(load);
                LoadScene(load.Name, load.Additive);
                if (load.Operation != null) load.Operation.isDone = true;
            }
        }

        internal static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject root in AllSceneObjects().Where(g => g.transform.parent == null && !g.KeepOnLoad).ToList())
                    DestroyNow(root);
                Application.SetLoaded(name, SceneOrder.IndexOf(name));
            }
            // An unknown name still leaves the previous scene's roots destroyed and builds an
            // empty scene after a plain log line; Unity instead logs an error and keeps the loaded
            // scene in place.
            if (!SceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.Log("[engine] scene \"" + name + "\" was asked for; no scene builder knows it");
                build = () => { };
            }
            DeferAwake++;
            try { build(); }
            finally { DeferAwake--; }
            FlushAwake();
            if (!additive)
                foreach (MonoBehaviour mb in Running().ToList()) Messages.Invoke(mb, "OnLevelWasLoaded", Application.loadedLevel, out _);
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_objects.ToList()) { go.IsDestroyed = true; foreach (Component c in go.Components) c.IsDestroyed = true; }
            s_objects.Clear();
            s_awakeQueue.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_delayedDestroys.Clear();
            PendingLoads.Clear();
            DeferAwake = 0;
            s_fixedAccumulator = 0;
            s_mouseOver = null;
        }
    }

    /// <summary>Finds and calls message methods by name: private ones and those of base classes too.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
                        list.Add(m);
                if (list.Count > 0) break;
            }
            found = list.ToArray();
            s_cache[(type, name)] = found;
            return found;
        }

        internal static object Invoke(Component target, string name, object value, out bool found)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            found = methods.Length > 0;
            if (!found) return null;
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (value != null ? 1 : 0)) ?? methods[0];
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (value != null && !p.IsInstanceOfType(value))
                {
                    Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the parameter does not match");
                    return null;
                }
                args = new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void Call(Component target, string name) { Invoke(target, name, null, out _); }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.Components.ToList())
            {
                if (!(c is MonoBehaviour) || c.IsDestroyed) continue;
                Invoke(c, name, value, out bool found);
                any |= found;
            }
            return any;
        }
    }
}
