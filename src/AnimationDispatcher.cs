/*
 * Maps gameplay notifications onto Animator triggers and keeps a block aimer pointed along a
 * tractor beam. Awake caches the Animator and the SelectedBlockFollower, then builds a table of
 * trigger hashes from the TriggerEvents names. Any name the Animator has no trigger for gets -1.
 * Each On* handler passes its event to SetTrigger, which fires only triggers that were found, so a
 * controller may define any subset of them.
 */
using UnityEngine;
using System.Linq;

public class AnimationDispatcher : MonoBehaviour
{

    #region Events

    public enum TriggerEvents
    {
        BlockSelected,
        BlockDropped,
        BlockDeselected,
        BlockReturned,

        Countdown,
        NoMoreMoves,

        LevelStart,
        LevelWin,
        LevelLose,

        AbilityUsed,
        AbilityActivated,
        AbilityCancelled,

        /// <summary>
        /// Count only sizes the trigger table; the hashing loop stops before it, so it never
        /// becomes a trigger.
        /// </summary>
        Count
    }

    #endregion


    #region cached components

    [SerializeField]
    private Animator m_animator;

	[SerializeField]
	private Transform m_blockAimer;
	private SelectedBlockFollower m_blockFollower;

    #endregion

    #region cached animator trigger ids

    private int[] m_triggerIds;

    #endregion

	// angle (in degrees) offset for block aimer
	[SerializeField]
	private float m_blockAimerAngleOffset = 45;


    void Awake()
    {
        if (null == m_animator)
        {
            m_animator = GetComponent<Animator>();
        }

		// The follower is found by object name; if there is none, Update never turns the aimer.
		var blockFollowerGO = GameObject.Find("BlockFollower");
		if (null != blockFollowerGO)
		{
			m_blockFollower = blockFollowerGO.GetComponent<SelectedBlockFollower>();
		}


        // Check if trigger hashes exist
		if ( m_triggerIds == null || m_triggerIds.Length != (int)TriggerEvents.Count )
        {
			ComputeTriggerIds();
		}
		
    }

    /// <summary>
    /// The table index is the enum's integer value, so the order of GetNames must match the order
    /// SetTrigger uses to look entries up.
    /// </summary>
    private void ComputeTriggerIds()
    {
        // Initialize trigger tables
		m_triggerIds = new int[(int)TriggerEvents.Count];

        string[] names = System.Enum.GetNames(typeof(TriggerEvents));
		for ( int i = 0; i < m_triggerIds.Length; i++ )
        {
            int hashValue = Animator.StringToHash(names[i]);
            // Check if animator has trigger
            // Assign trigger id otherwise -1
            if (m_animator.parameters.Any(p => p.nameHash == hashValue && p.type == AnimatorControllerParameterType.Trigger))
            {
                m_triggerIds[i] = hashValue;
            }
            else
            {
                m_triggerIds[i] = -1;
            }
        }
    }

	#region Dispatching messages

	private void OnBlockSelected()
	{
		SetTrigger(TriggerEvents.BlockSelected);
	}

	private void OnBlockDropped()
	{
		SetTrigger(TriggerEvents.BlockDropped);
	}

	private void OnBlockDeselected()
	{
		SetTrigger(TriggerEvents.BlockDeselected);
	}

	private void OnBlockReturned()
	{
		SetTrigger(TriggerEvents.BlockReturned);
	}

	private void OnLevelStart()
	{
		SetTrigger(TriggerEvents.LevelStart);
	}

	private void SetTrigger(TriggerEvents trigger)
	{
		int triggerType = (int)trigger;
        // Does nothing when the Animator or the table is missing or the trigger was not found.
        if (null != m_animator && null != m_triggerIds && m_triggerIds[triggerType] != -1)
        {
            m_animator.SetTrigger(m_triggerIds[triggerType]);
        }
    }

	private void OnLevelSuccess()
	{
		SetTrigger(TriggerEvents.LevelWin);
	}

	private void OnCountdownBegin()
	{
		SetTrigger(TriggerEvents.Countdown);
	}

	private void OnNoMoreMoves()
	{
		SetTrigger(TriggerEvents.NoMoreMoves);
	}

	private void OnLevelFailure()
	{
		SetTrigger(TriggerEvents.LevelLose);
	}

	private void OnAbilityUsed(Ability ability)
	{
		SetTrigger(TriggerEvents.AbilityUsed);
	}

	private void OnAbilityActivated(Ability ability)
	{
		SetTrigger(TriggerEvents.AbilityActivated);
	}

	private void OnAbilityCancel(Ability ability)
	{
		SetTrigger(TriggerEvents.AbilityCancelled);
	}

	#endregion

	void Update()
	{
		if (null != m_blockAimer && null != m_blockFollower)
		{
			Vector3 direction = m_blockFollower.tractorBeamTarget - m_blockFollower.tractorBeamRoot;
			float mag = direction.magnitude;
			// A beam of length 2 or less leaves the aimer's last rotation in place. Example: a
			// direction of (3,3) has length about 4.24 and points at 45 degrees; adding the
			// default 45 degree offset turns the aimer to 90 degrees about Z.
			if (mag > 2)
			{

				direction *= 1.0f / mag;
				float angle = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
				angle += m_blockAimerAngleOffset;
				m_blockAimer.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}
		}
	}

}
