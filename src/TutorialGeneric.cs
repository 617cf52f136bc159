using UnityEngine;

/// <summary>
/// A step of the fizzie fountain tutorial, found by its object's name. StartTutorial shows its
/// content; HideTutorial deactivates the object, so the next step is the one found.
/// </summary>
public class TutorialGeneric : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content;

    public void StartTutorial()
    {
        if (m_content != null)
        {
            m_content.SetActive(true);
        }
    }

    public void HideTutorial()
    {
        gameObject.SetActive(false);
    }
}
