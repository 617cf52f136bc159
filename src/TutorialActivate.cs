using UnityEngine;

/// <summary>
/// Starts the tutorial on its own object when asked; the object stays active while the
/// tutorial is hidden, so it can be found by name.
/// </summary>
public class TutorialActivate : MonoBehaviour
{
    public void Activate()
    {
        GetComponent<TutorialHandler>().StartTutorial();
    }
}
