// Stand-in for the Unity engine (UnityEngine.Animator, RuntimeAnimatorController, AnimatorStateInfo, StateMachineBehaviour ...):
// a one-layer state machine that plays named states for their length, with triggers, exits, parameters, animation events and keys that switch behaviours on or off;
// a state's clip may set children active or not (the active flag curves), as it is entered, and its curves set values as it plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public bool defaultBool { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>A state of a controller (or one made up for a name the controller does not know: 1 s, not looping).</summary>
    internal sealed class AnimatorState
    {
        public string Name;
        public int ShortHash, FullHash;
        public float Length = 1f;
        public bool Loop;
        public string Exit;
        public readonly List<(float Time, string Function, object Parameter)> Events = new List<(float, string, object)>();
        public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        public readonly List<Action<GameObject>> Poses = new List<Action<GameObject>>();
        public readonly List<Action<GameObject, float>> Curves = new List<Action<GameObject, float>>();
        public AnimationClip Clip;

        public AnimatorState(string name, int hash)
        {
            Name = name;
            ShortHash = hash;
            FullHash = name == null ? hash : Animator.StringToHash("Base Layer." + name);
            Clip = new AnimationClip { name = name ?? "", length = Length };
        }
    }

    /// <summary>
    /// The controller asset. There are no asset files here, so AddState/AddParameter/AddTransition/AddExit/AddEvent/
    /// AddBehaviour/AddPose/defaultState are a small host-side API (not Unity's) the player uses to build controllers in code.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorState> States = new List<AnimatorState>();
        internal readonly List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();
        internal readonly List<(string From, int Trigger, string To)> Transitions = new List<(string, int, string)>();

        /// <summary>Host: the state entered on enable (the first added when unset).</summary>
        public string defaultState { get; set; }
        public AnimationClip[] animationClips { get { return States.Select(s => s.Clip).ToArray(); } }

        internal AnimatorState Find(int hash) { return States.FirstOrDefault(s => s.ShortHash == hash || s.FullHash == hash); }
        internal AnimatorState Default() { return defaultState != null ? Find(Animator.StringToHash(defaultState)) : States.FirstOrDefault(); }
        AnimatorState Get(string state)
        {
            AnimatorState s = Find(Animator.StringToHash(state));
            if (s == null) throw new ArgumentException("The controller " + name + " has no state " + state);
            return s;
        }

        public void AddState(string name, float length, bool loop = false)
        {
            AnimatorState s = new AnimatorState(name, Animator.StringToHash(name)) { Length = length, Loop = loop };
            s.Clip.length = length;
            States.Add(s);
        }
        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter p = new AnimatorControllerParameter { name = name, type = type };
            Parameters.Add(p);
            return p;
        }
        /// <summary>fromState null means any state. The trigger is added as a parameter when missing.</summary>
        public void AddTransition(string fromState, string trigger, string toState)
        {
            if (!Parameters.Any(p => p.name == trigger)) AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            Transitions.Add((fromState, Animator.StringToHash(trigger), toState));
        }
        public void AddExit(string fromState, string toState) { Get(fromState).Exit = toState; }
        public void AddEvent(string state, float normalizedTime, string function, object parameter = null)
        {
            List<(float Time, string Function, object Parameter)> events = Get(state).Events;
            events.Add((normalizedTime, function, parameter));
            events.Sort((a, b) => a.Time.CompareTo(b.Time));
        }
        /// <summary>A key of the state's clip that switches the object's behaviours of that type on or off (as a clip animates "Enabled").</summary>
        public void AddEnabledKey(string state, float normalizedTime, Type behaviour, bool enabled) { AddEvent(state, normalizedTime, null, (behaviour, enabled)); }
        public void AddBehaviour(string state, StateMachineBehaviour b) { Get(state).Behaviours.Add(b); }
        /// <summary>Host: what the state's clip sets on the animator's object (its curves), applied as the state is entered.</summary>
        public void AddPose(string state, Action<GameObject> pose) { Get(state).Poses.Add(pose); }
        /// <summary>Host: a curve of the state's clip, given the time into the clip (0 to 1, each loop) at every update.</summary>
        public void AddCurve(string state, Action<GameObject, float> curve) { Get(state).Curves.Add(curve); }
        /// <summary>The state's clip sets the child at that path (below the animator) active or not.</summary>
        public void AddActive(string state, string path, bool active) { AddPose(state, go => go.transform.Find(path)?.gameObject.SetActive(active)); }
    }

    public struct AnimatorStateInfo
    {
        private float m_time, m_length;
        private bool m_loop;
        private int m_shortHash, m_fullHash;

        internal AnimatorStateInfo(AnimatorState state, float time)
        {
            m_time = time;
            m_length = state?.Length ?? 0f;
            m_loop = state?.Loop ?? false;
            m_shortHash = state?.ShortHash ?? 0;
            m_fullHash = state?.FullHash ?? 0;
        }

        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_shortHash || h == m_fullHash; }
        public float normalizedTime { get { return m_length > 0f ? m_time / m_length : 0f; } }
        public float length { get { return m_length; } }
        public bool loop { get { return m_loop; } }
        public int shortNameHash { get { return m_shortHash; } }
        public int fullPathHash { get { return m_fullHash; } }
        public int nameHash { get { return m_fullHash; } }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_controller;
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        [NonSerialized] private AnimatorState m_state;
        [NonSerialized] private float m_time, m_pendingTime;
        [NonSerialized] private bool m_live, m_fresh, m_hasPending;
        [NonSerialized] private int m_pendingHash;
        [NonSerialized] private string m_pendingName;
        [NonSerialized] private int m_version;
        [NonSerialized] private Dictionary<int, object> m_values = new Dictionary<int, object>();
        [NonSerialized] private HashSet<int> m_triggers = new HashSet<int>();

        /// <summary>FNV-1a over the UTF-8 bytes: stable across runs.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            // The hash is FNV-1a, so a name gives a different number in this stub than in Unity's
            // own StringToHash, and state or parameter hashes copied from a Unity project do not
            // match.
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return (int)h;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set
            {
                m_controller = value;
                m_values.Clear();
                m_triggers.Clear();
                if (Awoken && isActiveAndEnabled) Restart();
            }
        }
        public AnimatorControllerParameter[] parameters { get { return m_controller?.Parameters.ToArray() ?? new AnimatorControllerParameter[0]; } }

        internal override bool HasEngineUpdate { get { return true; } }
        internal override void EngineUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // AnimatePhysics is stepped here like Normal, once a frame with the scaled delta;
            // Unity instead advances such an animator in the physics loop.
            Step(updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime);
        }
        internal override void EngineEnabledChanged(bool nowEnabled)
        {
            if (nowEnabled) { Restart(); return; }
            m_live = false;
            m_values.Clear();
            m_triggers.Clear();
        }

        void Restart()
        {
            m_live = true;
            AnimatorState s = m_hasPending ? Resolve(m_pendingHash, m_pendingName) : m_controller?.Default();
            float t = m_hasPending ? m_pendingTime : 0f;
            m_hasPending = false;
            m_state = null;
            if (s != null) Enter(s, t);
        }

        void Enter(AnimatorState s, float normalizedTime)
        {
            AnimatorState old = m_state;
            if (old != null)
                foreach (StateMachineBehaviour b in old.Behaviours) b.OnStateExit(this, new AnimatorStateInfo(old, m_time), 0);
            m_state = s;
            m_time = normalizedTime * s.Length;
            m_fresh = true;
            m_version++;
            foreach (Action<GameObject> pose in s.Poses) pose(gameObject);
            foreach (StateMachineBehaviour b in s.Behaviours) b.OnStateEnter(this, new AnimatorStateInfo(s, m_time), 0);
        }

        AnimatorState Resolve(int hash, string name)
        {
            // In this stub a name the controller lacks enters a made-up 1 s, non-looping state,
            // whereas Unity warns that the state could not be found and stays in the current one.
            return m_controller?.Find(hash) ?? new AnimatorState(name, hash);
        }

        /// <summary>A Play before the animator first starts is kept for its start; one while it is disabled is ignored.</summary>
        void PlayState(int hash, string name, float normalizedTime)
        {
            bool keepTime = float.IsNegativeInfinity(normalizedTime);
            float t = keepTime ? 0f : normalizedTime;
            if (!m_live)
            {
                if (!Awoken) { m_hasPending = true; m_pendingHash = hash; m_pendingName = name; m_pendingTime = t; }
                return;
            }
            AnimatorState s = Resolve(hash, name);
            if (keepTime && m_state != null && m_state.ShortHash == s.ShortHash) return;
            Enter(s, t);
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime = float.NegativeInfinity)
        {
            PlayState(StringToHash(stateName), stateName, normalizedTime);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime = float.NegativeInfinity)
        {
            PlayState(stateNameHash, null, normalizedTime);
        }
        /// <summary>
        /// CrossFade switches at once in this stub and ignores transitionDuration, unlike Unity,
        /// which blends from the current state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        /// <summary>
        /// The layer argument is ignored here, since the stub has a single layer; Unity looks the
        /// state up on the given layer.
        /// </summary>
        public bool HasState(int layer, int stateID) { return m_controller?.Find(stateID) != null; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }

        object Value(int id)
        {
            if (m_values.TryGetValue(id, out object v)) return v;
            AnimatorControllerParameter p = m_controller?.Parameters.FirstOrDefault(x => x.nameHash == id);
            if (p == null) return null;
            return p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : p.defaultBool;
        }
        /// <summary>
        /// In this stub, setting a parameter the controller does not declare stores it silently;
        /// Unity warns that the parameter does not exist and sets nothing.
        /// </summary>
        public void SetBool(string name, bool value) { m_values[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_values[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_triggers.Contains(id) || Value(id) is bool b && b; }
        public void SetInteger(string name, int value) { m_values[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_values[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { object v = Value(id); return v is int i ? i : v is float f ? (int)f : 0; }
        public void SetFloat(string name, float value) { m_values[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_values[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { object v = Value(id); return v is float f ? f : v is int i ? i : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_state, m_time); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_state == null) return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = m_state.Clip, weight = 1f } };
        }

        /// <summary>Steps the animator by hand (as the engine does each frame).</summary>
        public void Update(float deltaTime) { if (isActiveAndEnabled) Step(deltaTime); }

        public void Rebind()
        {
            m_values.Clear();
            m_triggers.Clear();
            if (m_live) Restart();
        }

        void Step(float dt)
        {
            if (!m_live) return;
            if (m_controller != null)
                foreach ((string From, int Trigger, string To) tr in m_controller.Transitions)
                    if ((tr.From == null || (m_state != null && m_state.Name == tr.From)) && m_triggers.Remove(tr.Trigger))
                    {
                        // In this stub a trigger switches state at once, with no blend and no exit
                        // time, unlike Unity's transitions, which run over their set duration.
                        Enter(Resolve(StringToHash(tr.To), tr.To), 0f);
                        break;
                    }
            // A finished state exits on the update after it reached its end, so it reports normalizedTime >= 1 for a frame.
            if (m_state != null && !m_state.Loop && m_state.Exit != null && m_time >= m_state.Length)
                Enter(Resolve(StringToHash(m_state.Exit), m_state.Exit), 0f);
            AnimatorState s = m_state;
            if (s == null) return;
            int version = m_version;
            float t0 = m_time, t1 = m_time + dt * speed;
            m_time = t1;
            foreach (Action<GameObject, float> curve in s.Curves) curve(gameObject, s.Length > 0f ? (s.Loop ? t1 / s.Length % 1f : Math.Min(1f, t1 / s.Length)) : 1f);
            bool fresh = m_fresh;
            m_fresh = false;
            if (t1 > t0 && s.Events.Count > 0 && s.Length > 0f)
            {
                int last = s.Loop ? (int)Math.Floor(t1 / s.Length) : 0;
                for (int k = s.Loop ? (int)Math.Floor(t0 / s.Length) : 0; k <= last; k++)
                    foreach ((float Time, string Function, object Parameter) e in s.Events)
                    {
                        float at = (k + e.Time) * s.Length;
                        if ((at > t0 || (fresh && at >= t0)) && at <= t1)
                        {
                            if (e.Function == null && e.Parameter is ValueTuple<Type, bool> key)
                                foreach (Component c in GetComponents(key.Item1)) ((Behaviour)c).enabled = key.Item2;
                            else if (!Messages.Send(gameObject, e.Function, e.Parameter))
                                Debug.LogError("'" + name + "' AnimationEvent '" + e.Function + "' has no receiver!");
                            if (version != m_version || !m_live) return;
                        }
                    }
            }
            foreach (StateMachineBehaviour b in s.Behaviours.ToList())
            {
                b.OnStateUpdate(this, new AnimatorStateInfo(s, m_time), 0);
                if (version != m_version) return;
            }
        }
    }
}
