using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps its button from being pressed while the fizzie fountain tutorial runs; FinishedTutorial
/// gives every such button back.
/// </summary>
public class TutorialRestrictor : MonoBehaviour
{
    private static List<TutorialRestrictor> s_restricted = new List<TutorialRestrictor>();

    void Start()
    {
        if (SaveManager.GetFizzieFountainTutorial())
        {
            GetComponent<Button>().interactable = false;
            s_restricted.Add(this);
        }
    }

    void OnDestroy()
    {
        s_restricted.Remove(this);
    }

    public static void FinishedTutorial()
    {
        foreach (TutorialRestrictor restrictor in s_restricted)
        {
            restrictor.GetComponent<Button>().interactable = true;
        }
        s_restricted.Clear();
    }
}
