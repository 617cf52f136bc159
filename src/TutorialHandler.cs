using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tutorial overlay: StartTutorial shows its content until HideTutorial, or until its duration
/// has passed in real time (the menus it explains pause the game). Each tutorial plays once a
/// level: the ones played are remembered until a level sets _NeedReset.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    public static bool _NeedReset;

    private static List<string> s_played = new List<string>();

    [SerializeField]
    private GameObject m_content;
    [SerializeField]
    private float m_duration = 3f;

    private bool m_playing;

    public bool IsPlaying
    {
        get { return m_playing; }
    }

    public void StartTutorial()
    {
        if (_NeedReset)
        {
            s_played.Clear();
            _NeedReset = false;
        }
        if (m_playing || s_played.Contains(name))
        {
            return;
        }
        s_played.Add(name);
        m_playing = true;
        if (m_content != null)
        {
            m_content.SetActive(true);
        }
        if (m_duration > 0f)
        {
            StartCoroutine(HideAfter(m_duration));
        }
    }

    public void HideTutorial()
    {
        m_playing = false;
        if (m_content != null)
        {
            m_content.SetActive(false);
        }
    }

    private IEnumerator HideAfter(float seconds)
    {
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(seconds));
        HideTutorial();
    }
}
