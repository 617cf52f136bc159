using UnityEngine;

/// <summary>
/// A fountain tutorial step that is placed disabled and shows its content a moment after it is
/// enabled. _Activated tells that it has shown; until then it may be dropped.
/// </summary>
public class TutorialStandard : MonoBehaviour
{
    public bool _Activated;

    [SerializeField]
    private GameObject m_content;
    [SerializeField]
    private float m_delay = 1f;

    private float m_timer;

    void Update()
    {
        if (_Activated)
        {
            return;
        }
        m_timer += Time.deltaTime;
        if (m_timer >= m_delay)
        {
            _Activated = true;
            if (m_content != null)
            {
                m_content.SetActive(true);
            }
        }
    }
}
