// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): the component
// model, enabled state, coroutines, Invoke/InvokeRepeating and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject m_gameObjectOwner;
        internal bool Awoken { get; set; }
        internal bool Started { get; set; }

        internal void Attach(GameObject go) { m_gameObjectOwner = go; }

        public GameObject gameObject { get { return m_gameObjectOwner; } }
        public Transform transform { get { return m_gameObjectOwner.transform; } }
        public override string name { get { return m_gameObjectOwner.name; } set { m_gameObjectOwner.name = value; } }
        public string tag { get { return m_gameObjectOwner.tag; } set { m_gameObjectOwner.tag = value; } }

        /// <summary>Engine components that advance with time override this; it runs once a frame.</summary>
        internal virtual void EngineUpdate(float deltaTime, float unscaledDeltaTime) { }
        internal virtual bool HasEngineUpdate { get { return false; } }
        internal virtual void EngineEnabledChanged(bool nowEnabled) { }

        public T GetComponent<T>() { return m_gameObjectOwner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObjectOwner.GetComponent(type); }
        public Component GetComponent(string type) { return m_gameObjectOwner.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObjectOwner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_gameObjectOwner.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_gameObjectOwner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObjectOwner.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_gameObjectOwner.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return m_gameObjectOwner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObjectOwner.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return m_gameObjectOwner.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObjectOwner.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObjectOwner.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return m_gameObjectOwner.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return m_gameObjectOwner.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName) { m_gameObjectOwner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObjectOwner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObjectOwner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObjectOwner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_gameObjectOwner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_gameObjectOwner.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObjectOwner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObjectOwner.BroadcastMessage(methodName, parameter, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObjectOwner.SendMessageUpwards(methodName, value, options); }
        /// <summary>
        /// This is a plain string comparison, so an undefined tag simply gives false here, whereas
        /// Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return m_gameObjectOwner.tag == t; }
    }

    public class Behaviour : Component
    {
        private bool m_enabledFlag = true;
        public bool enabled
        {
            get { return m_enabledFlag; }
            set
            {
                if (m_enabledFlag == value) return;
                m_enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
        internal void SetEnabledSilently(bool value) { m_enabledFlag = value; }
        public bool isActiveAndEnabled { get { return m_enabledFlag && gameObject != null && gameObject.activeInHierarchy && !IsDestroyed; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.Invoke(this, methodName, value, out bool found);
            if (!found || !(result is IEnumerator e)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this); return null; }
            return StartCoroutine(e);
        }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeAt;
        internal int ResumeFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// This stays fixed at 0.9 until the load completes and then becomes 1; Unity instead
        /// reports progress rising from 0 while the scene loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
