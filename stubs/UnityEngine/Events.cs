// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): listener lists; Instantiate copies them
// as scene wiring, pointing a listener that is a method of a copied component at the clone's component.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Internal (not private) so the cloner, which copies a serializable object's own and inherited
        // non-private fields, copies the list; its entries' target components are mapped to the clone's.
        internal List<EventCall> m_calls = new List<EventCall>();

        public int GetPersistentEventCount() { return 0; }

        internal void Add(Delegate call) { if (call != null) m_calls.Add(new EventCall { m_target = call.Target as Object, m_action = call }); }
        internal void Remove(Delegate call) { m_calls.RemoveAll(c => c.Matches(call)); }
        public void RemoveAllListeners() { m_calls.Clear(); }
        internal IEnumerable<Delegate> Live()
        {
            foreach (EventCall c in m_calls.ToArray())
            {
                Delegate d = c.Resolve();
                if (d != null) yield return d;
            }
        }
    }

    [Serializable]
    internal sealed class EventCall
    {
        internal Object m_target;
        internal Delegate m_action;

        /// <summary>The call bound to the (possibly remapped) target; null when that target was destroyed.</summary>
        internal Delegate Resolve()
        {
            if (ReferenceEquals(m_target, null)) return m_action;
            if (m_target == null) return null;
            if (ReferenceEquals(m_target, m_action.Target)) return m_action;
            return Delegate.CreateDelegate(m_action.GetType(), m_target, m_action.Method);
        }
        internal bool Matches(Delegate d)
        {
            return d != null && d.Method == m_action.Method && ReferenceEquals(d.Target, (object)m_target ?? m_action.Target);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in Live()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Live()) ((UnityAction<T0>)d)(arg0); }
    }
}
