/*
 * Runs a countdown while the conveyor is enabled, showing seconds and tenths in a text label. At
 * zero it disables itself and broadcasts OnTimeGameOver; once under five seconds it broadcasts
 * OnTimeRunningOut a single time. Start tells the level-over script to skip its countdown.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TimedLevelController : BonusMod {

    [SerializeField]
    private Text m_timerText;
    [SerializeField]
    private float	m_timer = 60f;
    private bool	m_runningOut;
    private UseAllBlocksLevelOver m_levelOver;
    private Conveyor m_conveyor;

    // Use this for initialization
    void Start () {
        m_conveyor = FindObjectOfType<Conveyor>();
        m_levelOver = FindObjectOfType<UseAllBlocksLevelOver>();
        m_levelOver.skipCountdown = true;
        m_timerText.text = String.Empty;
    }

    // Update is called once per frame
    void Update () {
        // The timer only runs while the conveyor is enabled, and the label appears the first time
        // that happens.
        if (m_conveyor.enabled)
        {
            if (!m_timerText.gameObject.activeInHierarchy)
            {
                m_timerText.gameObject.SetActive(true);
            }
            m_timer -= Time.deltaTime;
            if (m_timer <= 0f) {
                m_timer = 0f;
                // Disabling the component stops Update, so the game-over message goes out once and
                // the timer stays at zero.
                enabled = false;
                m_timerText.gameObject.SetActive(false);
                BroadcastRoot.BroadcastMessageToAll("OnTimeGameOver", null);
            }
            
            // The flag keeps this message to one send; on the frame the timer hits zero it can
            // still fire after the game-over broadcast.
            if (!m_runningOut && m_timer < 5f) {
                Debug.Log("TimeRunningOut");
                m_runningOut = true;
                BroadcastRoot.BroadcastMessageToAll("OnTimeRunningOut", m_timer);
            }

            var time = TimeSpan.FromSeconds(m_timer);
            // Seconds padded to two digits, then tenths: 7.34 seconds shows as "07.3".
            m_timerText.text = string.Format("{0:D2}.{1:D1}", (int)time.TotalSeconds, (int)(time.TotalMilliseconds % 1000) / 100);
        }
	}
}
