/*
 * Alien block that switches a shield child on and off through a warning phase. Update counts
 * m_timer down and starts the warning from Inactive when the power isn't active, or from Active
 * when it is. When the warning animation completes, it deactivates a powered block and activates
 * any other. The shield instance is created on first activation and then reused.
 */
using UnityEngine;

public class ShieldBlock : TimedEffectBlock {

    [SerializeField]
    private ShieldController m_shield;
    private ShieldController m_shieldInstance;

    public AudioClip PowerDeactivate;
    public float PowerDeactivateVolume = 1.0f;
 
    //-------------------------------------------------------------------------
    bool activated { get { return m_shieldInstance != null && m_shieldInstance.enabled; } }

    //-------------------------------------------------------------------------
    protected override void Update() {
        if (m_state == State.Warning) {
            AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
            if (info.normalizedTime >= WarnTimeDelay
            && !WarnStage2Starts) {
                WarnStage2Starts = true;
            }
            // normalizedTime reaches 1 when one play of the warning animation is complete.
            if (info.normalizedTime >= 1.0f) {
                GameplayAnalytics.FizzieGoesOff();
                // m_activePower set means the warning leads to deactivation; otherwise it leads to
                // activation.
                if (m_activePower) {
                    PlayAnimation("Deactivate");
                    Deactivate();
                }
                else {
                    PlayAnimation("Activate");
                    Activate();
                }
            }
        }
        m_timer -= Time.deltaTime;
        if (m_timer < 0) {
            switch (m_state) {
                case State.Inactive:
                    if (!m_activePower) {
                        PlayAnimation("Warn");
                        Warn();
                    }
                    break;
                case State.Active:
                    if (m_activePower) {
                        PlayAnimation("Warn");
                        Warn();
                    }
                    break;
            }
        }

    }

    //-------------------------------------------------------------------------
    protected override void Activate() {
        PlaySoundEffect(PowerActivate, PowerActivateVolume);

        //		NOTE		We are reusing the shield instead of creating a new one each time. There is 
        //          little lost node-wise, matricies are used for positions.
        if (null == m_shieldInstance) {
            // Created once and parented to the block so it moves with it; later activations only
            // re-enable it.
            m_shieldInstance = Instantiate(m_shield, transform.position, transform.rotation) as ShieldController;
            m_shieldInstance.transform.parent = transform;
        } 

        m_shieldInstance.enabled = true;
        base.Activate();
    }

    //-------------------------------------------------------------------------
    protected override void OnTapped() {
        PlaySoundEffect(Happy, HappyVolume);

        base.OnTapped();
    }

    //-------------------------------------------------------------------------
    protected override void Reactivate() {
        // Calls the base Activate directly, so neither the activation sound nor the shield
        // re-enable runs.
        base.Activate();
    }

    //-------------------------------------------------------------------------
    protected override void Deactivate() {
        PlaySoundEffect(PowerDeactivate, PowerDeactivateVolume);
        PlaySoundEffect(Sad, SadVolume);

        // Needs the shield instance that only Activate creates, so Deactivate must follow at least
        // one Activate.
        m_shieldInstance.OnDeactivate();
        base.Deactivate();
    }

    //-------------------------------------------------------------------------
    protected override void OnActivated(AlienPowerController power) {
        base.OnActivated(power);
        PlaySoundEffect(Happy, HappyVolume);
    }

    //-------------------------------------------------------------------------
    protected override void Warn() {
        base.Warn();
        PlaySoundEffect(Angry, AngryVolume);
    }
}
