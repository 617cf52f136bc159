/*
 * Timed alien block whose Activate explodes, pushing nearby bodies away and upward. During the
 * Warn animation, Update marks the second warn stage once past WarnTimeDelay and starts the kettle
 * sound once at ExplosionDelayTime. Tapping stops that sound and allows it to start again. After
 * exploding, the block is either destroyed or returned to its Deactivate animation and inactive
 * state.
 */
using UnityEngine;

public class TimeBombBlock : TimedEffectBlock
{

	[SerializeField]
	private float m_explosionRadius = 4.0f;
	[SerializeField]
	private float m_explosionPower = 500.0f;
	[SerializeField]
	private float m_explosionPowerUp = 250.0f;
	[SerializeField]
	private bool m_destroyOnExplode = false;
	[SerializeField]
	private GameObject boom = null;

    private bool explodeActive = false;

	public float ExplosionDelayTime = 0.77f;

	public AudioSource KettleSoundObject;

	protected override void Update()
	{
		
		base.Update();
		if (m_state == State.Warning)
		{
			AnimatorStateInfo ASI = m_animator.GetCurrentAnimatorStateInfo(0);
			if(ASI.IsName("Warn"))
			{
				if(ASI.normalizedTime > WarnTimeDelay && !WarnStage2Starts)
				{
					WarnStage2Starts = true;
				}

				// explodeActive lets the kettle sound start only once per warning; Explode and
				// OnTapped clear it.
				if(ASI.normalizedTime >= ExplosionDelayTime && !explodeActive)
				{
                    KettleSoundObject = PlaySoundEffect(PowerActivate);
                    explodeActive = true;
                }
			}
		}

	}
	protected override void OnTapped()
	{
		if ( KettleSoundObject != null )
		{
			SoundManager.Instance.StopSound( KettleSoundObject );
		}
        explodeActive = false;
		PlaySoundEffect(Happy);
		base.OnTapped();
	}

	protected override void OnActivated(AlienPowerController power)
	{
		base.OnActivated(power);
		PlaySoundEffect(Happy);
	}

	protected override void Warn()
	{
		base.Warn();
		PlaySoundEffect(Angry);

	}

	private void Explode()
	{
		WarnStage2Starts = false;
        explodeActive = false;
		Debug.DrawLine(transform.position, transform.position + Vector3.up * m_explosionRadius, Color.red, 5f);
		Debug.DrawLine(transform.position, transform.position - Vector3.up * m_explosionRadius, Color.red, 5f);
		Debug.DrawLine(transform.position, transform.position + Vector3.right * m_explosionRadius, Color.red, 5f);
		Debug.DrawLine(transform.position, transform.position - Vector3.right * m_explosionRadius, Color.red, 5f);
        Vector2 position2d = transform.position;
		foreach (Collider2D coll in Physics2D.OverlapCircleAll(position2d, m_explosionRadius))
		{
			Rigidbody2D rb = coll.GetComponent<Rigidbody2D>();
			if (null != rb)
			{
				Vector3 deltaPos = transform.position - coll.transform.position;
				float angle = Vector2.Angle(transform.position, coll.transform.position);
				// -deltaPos points from the bomb to the body. With the default power, a body 2
				// units to the right gets a push of (2,0)·50000 = (100000,0).
				rb.AddForceAtPosition(-deltaPos * (m_explosionPower * 100), position2d);
				rb.AddForce(Vector2.up * (m_explosionPowerUp * 100));
				rb.AddTorque(angle * (m_explosionPower / 4));
			}
		}

        GameObject explosion = Instantiate(boom, transform.position, transform.rotation) as GameObject;

		if (m_destroyOnExplode)
		{
			// The collider is turned off at once, so it takes no more contacts before Destroy
			// takes effect.
			GetComponent<Collider2D>().enabled = false;
			Destroy(gameObject);
		}


	}
		
	protected override void Activate()
	{

		Explode();
		PlaySoundEffect(Sad);

		// A bomb that was not destroyed returns to Inactive and restarts its timer through the
		// base Deactivate.
		if ( m_destroyOnExplode == false )
		{
			PlayAnimation( "Deactivate" );
			base.Deactivate();
		}
	}
}
