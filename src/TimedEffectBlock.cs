/*
 * Base for alien blocks that cycle through Active, Warning and Inactive on a timer. m_activePower
 * picks the resting state. An active-power block warns after m_effectDuration in Active and drops
 * to Inactive when the warn animation ends. A passive one warns after that time in Inactive and
 * then switches to Active. Tapping during a warning returns the block to its resting state, and
 * each state change restarts the timer.
 */
using UnityEngine;

public class TimedEffectBlock : BaseBlockEffect
{
	[SerializeField]
	protected bool m_activePower = true;
	[SerializeField]
	protected float m_effectDuration = 8.0f;
	

	public AudioClip Sad;
	public AudioClip Angry;
	public AudioClip Happy;
	public AudioClip PowerActivate;

	public float SadVolume = 1f;
	public float AngryVolume = 1f;
	public float HappyVolume = 1f;
	public float PowerActivateVolume = 1f;

	/// <summary>
	/// Defaults to Active, the enum's first value, until OnActivated sets a state.
	/// </summary>
	protected State m_state;
	protected float m_timer;

	protected bool WarnStage2Starts = false;
	public float WarnTimeDelay = 0f;
	public virtual void ApplyToBlock()
	{
		m_timer = m_effectDuration;
	}

	public bool isActive
    {
		get { return m_state != State.Inactive; }
    }
		
	protected virtual void Update()
	{
		if (m_state == State.Warning)
		{
			AnimatorStateInfo asi = m_animator.GetCurrentAnimatorStateInfo(0);

			// normalizedTime reaches 1 once the warn animation has played through.
			if (asi.normalizedTime >= 1)
			{
				GameplayAnalytics.FizzieGoesOff();
				if (m_activePower)
				{
					PlayAnimation("Deactivate");
					Deactivate();

					
				}
				else
				{
					PlayAnimation("Activate");
					Activate();

				}
			}
		}
		m_timer -= Time.deltaTime;
		// The Warning state ignores the timer; only the animation ends it.
		if (m_timer < 0.0f)
		{
			switch (m_state)
			{
			case State.Inactive:
				if (!m_activePower)
				{
					PlayAnimation("Warn");
                    Warn();
				}
				break;
			case State.Active:
				if (m_activePower)
				{
					PlayAnimation("Warn");
                    Warn();
				}
				break;
			}
		}
	}

	protected virtual void Activate()
	{
		WarnStage2Starts = false;
		m_state = State.Active;
		m_timer = m_effectDuration;

	}

	protected virtual void Reactivate()
	{
		WarnStage2Starts = false;
		Activate();
	}

	protected virtual void Warn()
	{
        m_state = State.Warning;
		m_timer = m_effectDuration;
	}

	protected virtual void Deactivate()
	{
		
        m_state = State.Inactive;
		m_timer = m_effectDuration;
		

	}

	protected virtual void OnTapped()
	{
		Achievements.AlienActivated(alienType);
		if (m_state == State.Warning)
		{
			if (m_activePower)
			{
                Reactivate();
			}
			else
			{
                Deactivate();
			}
		}
		else if (m_state == State.Inactive && m_activePower)
		{
            Activate();
		}
		else if (m_state == State.Active && !m_activePower)
		{
            Deactivate();
        }

		// Every tap restarts the timer, even when the state does not change.
		PlayAnimation("Calm");
		m_timer = m_effectDuration;

	}

	protected override void OnActivated(AlienPowerController power)
	{
		base.OnActivated(power);
		// On capture, sets the animator bool and enters the resting state chosen by m_activePower.
		SetAnimationBool("ActivePower", m_activePower);
		PlayAnimation("Captured");
		if (m_activePower)
		{
            Activate();
		}
		else
		{
            Deactivate();
		}
	}

    protected enum State
    {
        Active,
        Warning,
        Inactive
    }
}
