/*
 * Runs a gravity cycle for this block off one countdown, m_timer, which Update, OnTapped and
 * OnActivated all write. OnActivated starts it with normal gravity and m_initialDelay. Update then
 * reverses gravity, waits m_timeToWarn seconds, plays the Warn animation and sets reversed gravity
 * again when that animation ends. A tap puts normal gravity back and restarts the wait, so normal
 * gravity holds only until the next warning ends unless the block is tapped again.
 */
using UnityEngine;

/// <summary>
/// Turns gravity on this block to m_reverseGravityScale on a timer. A tap restores
/// m_defaultGravityScale.
/// </summary>
public class GravityBlock : TimedEffectBlock {

    private bool m_isWarning = false;

    [SerializeField]
    private float m_initialDelay = 1.0f;
    [SerializeField]
    private float m_timeToWarn = 9.0f;
    [SerializeField]
    private float m_timeToFall = 9.0f;
    [SerializeField]
    private float m_defaultGravityScale = 1.0f;
    [SerializeField]
    private float m_reverseGravityScale = -0.5f;

    private bool _InitialActivate = true;
    private bool m_tappedAtStart = false;

    //-------------------------------------------------------------------------
    void Update() {
        m_timer -= Time.deltaTime;

        // One-off first reversal, m_initialDelay seconds after OnActivated. Tapping before then
        // cancels it for good.
        if (_InitialActivate && !m_tappedAtStart) {
            if (m_timer < 0)
            {
                _InitialActivate = false;
                GetComponent<Rigidbody2D>().gravityScale = m_reverseGravityScale;
                PlayAnimation("Activate");
                m_timer = m_timeToWarn;
                m_isWarning = false;
                PlaySoundEffect(Sad, 1.0f);
                PlaySoundEffect(PowerActivate, 1.0f);
            }
        }
        else if (m_timer < 0) {
            // m_isWarning splits each expiry: false means the wait just ran out and a warning must
            // start, true means the Warn animation is playing.
            if (m_isWarning) {
                AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
                // normalizedTime above zero means the Warn animation has begun, so Angry plays
                // once near its start; the flag is cleared whenever a new warning starts.
                if (info.normalizedTime > 0 && !WarnStage2Starts) {
                    WarnStage2Starts = true;
                    PlaySoundEffect(Angry, 1.0f); 
                }
                // normalizedTime reaches 1 when one loop of the current clip ends, so with
                // m_timeToWarn 9 the reversal repeats about every 9 seconds plus the Warn clip
                // length.
                if (info.normalizedTime >= 1.0f) {
                    PlaySoundEffect(Sad, 1.0f);
                    PlaySoundEffect(PowerActivate, 1.0f);
                    GetComponent<Rigidbody2D>().gravityScale = m_reverseGravityScale;
                    PlayAnimation("Activate");
                    m_timer = m_timeToWarn;
                    m_isWarning = false;
                }
            } else {
                WarnStage2Starts = false;
                m_isWarning = true;
                // Holding the timer at 0 makes the warning branch run every frame until the
                // animation ends.
                m_timer = 0;
                PlayAnimation("Warn");
            }
        }
    }

    /// <summary>
    /// A tap restarts the calm period with the full m_timeToWarn and puts normal gravity back.
    /// </summary>
    void OnTapped() {
        PlaySoundEffect(Happy, 1.0f);
        m_tappedAtStart = true;
        Achievements.AlienActivated(alienType);
        m_isWarning = false;
        m_timer = m_timeToWarn;
        PlayAnimation("Calm");
        GetComponent<Rigidbody2D>().gravityScale = m_defaultGravityScale;

    }

    protected override void Activate() {
        base.Activate();
    }

    protected override void ActivatePowerup() {
        base.ActivatePowerup();
    }

    protected override void Warn() {
        base.Warn();
        PlaySoundEffect(Angry, 1.0f);
    }

    protected override void OnActivated(AlienPowerController power) {
        base.OnActivated(power);
        PlaySoundEffect(Happy, 1.0f);
        SetAnimationBool("ActivePower", false);
        m_isWarning = true;
        // On the first activation this delay is used by the initial branch in Update.
        m_timer = m_initialDelay;
        PlayAnimation("Captured");
        GetComponent<Rigidbody2D>().gravityScale = m_defaultGravityScale;

    }
}
