using UnityEngine;

/// <summary>
/// A behaviour with one live instance. The instance is kept from Awake until it is destroyed, and
/// looked up again when the kept one is gone (a scene load brings a new one).
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    static T s_instance;

    public static T instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Whether a live instance exists; it neither finds nor creates one.
    /// </summary>
    public static bool instantiated
    {
        get { return s_instance != null; }
    }

    protected virtual void Awake()
    {
        s_instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
