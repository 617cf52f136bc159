using UnityEngine;

/// <summary>
/// Pauses the game by stopping scaled time. Pause and Unpause are a flag, not a count: pausing twice
/// needs one Unpause.
/// </summary>
public class GamePause : SingletonBehaviour<GamePause>
{
    bool m_paused;

    public bool isPaused
    {
        get { return m_paused; }
    }

    public void Pause()
    {
        m_paused = true;
        Time.timeScale = 0f;
    }

    public void Unpause()
    {
        m_paused = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Forces the running state; cheap enough to call every frame.
    /// </summary>
    public void KeepUnpaused()
    {
        if (m_paused || Time.timeScale != 1f)
        {
            Unpause();
        }
    }
}
