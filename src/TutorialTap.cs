using UnityEngine;

/// <summary>
/// The "tap to drop" hint: shown the first time a block is picked up in a level that has one,
/// and hidden when the block is dropped.
/// </summary>
public class TutorialTap : MonoBehaviour
{
    private static TutorialTap s_instance;

    [SerializeField]
    private GameObject m_hint;

    private bool m_started;

    void Awake()
    {
        s_instance = this;
    }

    public static void StartTut()
    {
        if (s_instance == null || s_instance.m_started)
        {
            return;
        }
        s_instance.m_started = true;
        if (s_instance.m_hint != null)
        {
            s_instance.m_hint.SetActive(true);
        }
    }

    void OnBlockDropped()
    {
        if (m_hint != null)
        {
            m_hint.SetActive(false);
        }
    }
}
