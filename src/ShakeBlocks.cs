/*
 * Alien block that, once collected, pushes every rigidbody within m_explosionRadius away and
 * upward at a fixed interval. Update counts the shake timer down and calls Explode each time it
 * runs out. Activate restores full strength, and Deactivate scales every force by m_calmingEffect.
 */
using UnityEngine;

public class ShakeBlocks : TimedEffectBlock {

    public AudioClip ScoldedSad;

    [SerializeField]
    private int m_frameCount = 100;
    [SerializeField]
    private float m_explosionRadius = 4;
    [SerializeField]
    private float m_explosionPower = 500;
    [SerializeField]
    private float m_explosionPowerUp = 250;
    [SerializeField]
    private float m_calmingEffect = 1.0f / 3;

    private float m_shakeTimer = 0;
    private float m_explosionScale = 1;
    private bool WentOff = false;
    public AudioClip JumpSound;
    public float JumpSoundVolume = 1.0f;

    //-------------------------------------------------------------------------
    protected override void Update() {
        if (m_state == State.Warning) {
            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= WarnTimeDelay
            && !WarnStage2Starts) {
                WarnStage2Starts = true;
            }
        }
        m_shakeTimer -= Time.deltaTime;
        if (m_shakeTimer <= 0.0f) {
            Explode();
            // Adding the interval instead of setting it carries any overshoot over; the default
            // m_frameCount of 100 gives one explosion per second.
            m_shakeTimer += m_frameCount / 100.0f;
        }
        base.Update();
    }

    //-------------------------------------------------------------------------
    void OnCollected(BlockBody block) {
        enabled = true;
        // Collection enables the component and waits a full interval before the first explosion.
        m_shakeTimer = m_frameCount / 100.0f;
    }

    //-------------------------------------------------------------------------
    protected override void Activate() {
        PlaySoundEffect(PowerActivate, PowerActivateVolume);
        base.Activate();
        m_explosionScale = 1;
    }

    //-------------------------------------------------------------------------
    protected override void Deactivate() {
        base.Deactivate();
        // With the default m_calmingEffect of one third, every force in Explode drops to a third.
        m_explosionScale = m_calmingEffect;
    }

    //-------------------------------------------------------------------------
    protected override void OnTapped() {
        WentOff = false;
        base.OnTapped();
        PlaySoundEffect(ScoldedSad, SadVolume);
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

    //-------------------------------------------------------------------------
    void Explode() {
        // draw the radar
        Debug.DrawLine(transform.position, transform.position + Vector3.up * m_explosionRadius, Color.red, 1.0f);
        Debug.DrawLine(transform.position, transform.position - Vector3.up * m_explosionRadius, Color.red, 1.0f);
        Debug.DrawLine(transform.position, transform.position + Vector3.right * m_explosionRadius, Color.red, 1.0f);
        Debug.DrawLine(transform.position, transform.position - Vector3.right * m_explosionRadius, Color.red, 1.0f);

        Vector2 position = transform.position;

        // find all block rigidbody2d in our area
        Collider2D[] colliders = Physics2D.OverlapCircleAll(position, m_explosionRadius);
        // No layer mask is used, so any collider in the circle whose object has a Rigidbody2D is
        // pushed.
        foreach (var collider in colliders) {
            Rigidbody2D rb = collider.GetComponent<Rigidbody2D>();
            if (null != rb) {
                Vector3 dir = transform.position - collider.transform.position;
                float ang = Vector2.Angle(transform.position, collider.transform.position);
                // -dir points from this block to the other collider, so the push grows with
                // distance: at 2 units and full scale it is 2 × 500 × 100 = 100000.
                rb.AddForceAtPosition(-dir * (m_explosionPower * 100 * m_explosionScale), position);
                rb.AddForce(Vector3.up * (m_explosionPowerUp * 100 * m_explosionScale));
                // ang is the angle between the two world positions taken as vectors from the world
                // origin; 10 degrees gives 10 × 500 / 4 = 1250 at full scale.
                rb.AddTorque(ang * (m_explosionPower * m_explosionScale / 4.0f));
            }
        }
        if (m_explosionScale != 0) {
            PlaySoundEffect(JumpSound, JumpSoundVolume);
            // PowerActivate sounds only at the first explosion after a tap, since OnTapped clears
            // WentOff.
            if (!WentOff) {
                WentOff = true;
                PlaySoundEffect(PowerActivate, 1.0f);
            }
        }
    }
}
