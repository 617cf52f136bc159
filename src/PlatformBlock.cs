/*
 * Timed block that, when powered or tapped, freezes its BlockBody as a platform, spawns a stalk on
 * a child Animator and restarts a countdown of m_timeToWarn seconds. When the countdown runs out
 * it plays a warning. When that animation ends, it unfreezes the body and deactivates.
 */
using UnityEngine;

public class PlatformBlock : TimedEffectBlock {

    private Animator _StalkAnimator;
    private bool m_isWarning = false;

    [SerializeField]
    private float m_timeToWarn = 8.0f;

    //-------------------------------------------------------------------------
    void Update() {
        // Nothing here calls base.Update; this countdown drives the cycle on its own.
        m_timer -= Time.deltaTime;
        if (m_timer < 0) {
            if (m_isWarning) {
                // reset
                AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
                // Angry plays once, on the first frame the warning animation has progressed, and
                // WarnStage2Starts keeps it from repeating.
                if (info.normalizedTime > 0 && !WarnStage2Starts) {
                    PlaySoundEffect(Angry, 1.0f); 
                    WarnStage2Starts = true;
                }
                if (info.normalizedTime >= 1.0f) {
                    PlaySoundEffect(Sad, 1.0f);
                    GetComponent<BlockBody>().Unfreeze(null);
                    PlayAnimation("Deactivate");
                    Deactivate();
                    m_timer = m_timeToWarn;
                }
            } else {
                // warn
                m_isWarning = true;
                // A timer of 0 falls below zero on the next frame, so the warning branch is
                // checked every frame until the animation ends.
                m_timer = 0;
                PlayAnimation("Warn");
            }
        }
    }

    void OnTapped() {
        base.OnTapped();
        Achievements.AlienActivated(alienType);
        PlaySoundEffect(Happy, 1.0f);
        PlaySoundEffect(PowerActivate, 1.0f);
        m_isWarning = false;
        m_timer = m_timeToWarn;
        PlayAnimation("Calm");
        _StalkAnimator.Play("SpawnStalk");
        GetComponent<BlockBody>().PlatformFreeze(null);
    }

    protected override void Activate() {

        base.Activate();
        PlaySoundEffect(Happy, 1.0f);
        PlaySoundEffect(PowerActivate, 1.0f);
    }

    protected override void OnActivated(AlienPowerController power) {
        base.OnActivated(power);
        if (_StalkAnimator == null) GetAnimator();
        _StalkAnimator.Play("SpawnStalk");
        m_timer = m_timeToWarn;
        GetComponent<BlockBody>().PlatformFreeze(null);
        SetAnimationBool("ActivePower", true);
    }

    protected override void Deactivate() {
        base.Deactivate();
        if (_StalkAnimator == null) GetAnimator();
        _StalkAnimator.Play("DespawnStalk");
    }

    /// <summary>
    /// Keeps the Animator of a child named Root; with several such children the last found wins,
    /// and with none the field stays null.
    /// </summary>
    private void GetAnimator() {
        Animator[] animators = gameObject.GetComponentsInChildren<Animator>();
        foreach (Animator ani in animators) {
            if (ani.gameObject.name == "Root") _StalkAnimator = ani;
        }
    }

    public void RemoveStalk() {
        _StalkAnimator.CrossFade("DespawnStalk", 0);
    }

    protected override void Warn() {
        base.Warn();
    }
}
