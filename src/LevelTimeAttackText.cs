using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The time-attack clock: it counts up in scaled time from StartTimer until the level's end
/// begins, and shows minutes and seconds.
/// </summary>
public class LevelTimeAttackText : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    private float m_elapsed;
    private bool m_running;

    /// <summary>
    /// Whole seconds since the timer started.
    /// </summary>
    public int ElapsedTime
    {
        get { return (int)m_elapsed; }
    }

    public void StartTimer()
    {
        m_elapsed = 0f;
        m_running = true;
    }

    void OnBeginEndGame()
    {
        m_running = false;
    }

    void OnCountdownEnd()
    {
        m_running = false;
    }

    void Update()
    {
        if (!m_running)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        if (m_text != null)
        {
            TimeSpan time = TimeSpan.FromSeconds(ElapsedTime);
            m_text.text = string.Format("{0:D2}:{1:D2}", (int)time.TotalMinutes, time.Seconds);
        }
    }
}
