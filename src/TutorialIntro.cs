/*
 * Scripts the intro tutorial as one coroutine that alternates messages with guided block
 * placements. Awake pauses the level-over script, disables the conveyor and starts RunScript. Each
 * PlaceBlock round runs a small state machine, Grab, Drag, Tap and then Drop, with WaitForRotation
 * added once rotation is enforced. Block and trigger messages move it through ChangeState, which
 * hides the old state's hints and shows the ghost block for the current drop. A hint appears only
 * after the help timer runs out in a state, and the round ends on Drop.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class TutorialIntro : TutorialController
{
	private enum State
	{
		Start,
		Grab,
		Drag,
		Tap,
		Drop,
		WaitForRotation
	}

	[SerializeField]
	private GameObject m_tapAndDragAnimation;
	[SerializeField]
	private GameObject m_dragHint;
	[SerializeField]
	private GameObject m_tapMessage;
	[SerializeField]
	private GameObject m_tapHand;
	[SerializeField]
	private GameObject m_firstProbe;
	[SerializeField]
	private GameObject m_placementBlocker;
	[SerializeField]
	private GameObject m_rotationHint;
	[SerializeField]
	private GameObject[] m_ghostBlocks;
	[SerializeField]
	private GameObject m_messageIntro;
	[SerializeField]
	private GameObject m_messageBonus;
	[SerializeField]
	private GameObject m_messageRotate;
	[SerializeField]
	private GameObject m_messageEnd;
	[SerializeField]
	private GameObject m_messageEnd2;
	[SerializeField]
	private float m_hintDelay = 3f;
	[SerializeField]
	private float m_textDisplayTime = 4f;
	[SerializeField]
	private Vector3 m_blockMarkerLocation = new Vector3(0f, -2.5f, 0f);
	[SerializeField]
	private Vector3 m_blockMarkerOffset = new Vector3(0f, 2.5f, 0f);

	private UseAllBlocksLevelOver m_levelOverScript;
	private State m_state;
	/// <summary>
	/// Counts drops across all rounds. It indexes m_ghostBlocks and offsets the drag hint, so
	/// m_ghostBlocks needs an entry for each index reached.
	/// </summary>
	private int m_blockDropCount;
	private bool m_enforceRotation;
	/// <summary>
	/// Runs on the next counted drop only and is then cleared.
	/// </summary>
	private System.Action m_onBlockDroppedCallback;
	private float m_helpTimeout;
	/// <summary>
	/// Counts down to the hint for the current state. After the hint is shown it is set to
	/// float.MinValue, so the countdown stops until ChangeState resets it.
	/// </summary>
	private float m_helpTimer;
	private bool m_buttonPressed;

	protected override void Awake()
	{
		base.Awake();
		m_levelOverScript = FindObjectOfType<UseAllBlocksLevelOver>();
		m_levelOverScript.paused = true;
		m_state = State.Start;
		m_conveyor.enabled = false;
		StartCoroutine(RunScript());
	}

	private void OnBlockSelected()
	{
		switch (m_state)
		{
		case State.Grab:
			ChangeState(State.Drag);
			break;
		default:
			break;
		}
	}

	private void OnBlockRotated(BlockBody block)
	{
		// Rotation messages count only after RunScript re-enables rotation and turns on
		// enforcement for the last block.
		if (m_placementMode.disableRotation)
			return;
		if (!m_enforceRotation)
			return;
		Vector3 angles = block.transform.rotation.eulerAngles;
		// eulerAngles.z lies in 0–360, so this accepts z within 1° of 90 or 270 (sideways).
		bool isRotated = Mathf.Abs(Mathf.Abs(angles.z) - 90f) < 1f || Mathf.Abs(Mathf.Abs(angles.z) - 270f) < 1f;
		if (m_state == State.WaitForRotation)
		{
			if (isRotated)
				ChangeState(State.Drag);
		}
		else
		{
			ChangeState(State.WaitForRotation);
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		BlockBody block = collider.GetComponent<BlockBody>();
		if (null == block)
			block = collider.GetComponentInParent<BlockBody>();
		// Only blocks whose isLive is false move the state machine. Entering this trigger while
		// dragging asks for a tap, and leaving it goes back to Drag.
		if (block.isLive)
			return;
		switch (m_state)
		{
		case State.Drag:
			ChangeState(State.Tap);
			break;
		default:
			break;
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		BlockBody block = collider.GetComponent<BlockBody>();
		if (null == block)
			block = collider.GetComponentInParent<BlockBody>();
		if (block.isLive)
			return;
		switch (m_state)
		{
		case State.Tap:
			ChangeState(State.Drag);
			break;
		default:
			break;
		}
	}

	private void HideGhostBlocks()
	{
		foreach (var ghostBlock in m_ghostBlocks)
		{
			ghostBlock.SetActive(false);
		}
	}

	private void ShowGhostBlock()
	{
		m_ghostBlocks[m_blockDropCount].SetActive(true);
	}

	private void OnBlockDropped(BlockBody block)
	{
		// Only a drop made while dragging or tapping counts and ends the round. Drops in other
		// states are ignored.
		switch (m_state)
		{
		case State.Drag:
		case State.Tap:
			m_blockDropCount++;
			if (m_onBlockDroppedCallback != null)
			{
				m_onBlockDroppedCallback();
				m_onBlockDroppedCallback = null;
			}
			ChangeState(State.Drop);
			break;
		default:
			break;
		}
	}

	private void OnBlockPlacementChanged(BlockBody block)
	{
		switch (m_state)
		{
		case State.Tap:
			// If the block becomes blocked while the tap prompt shows, the tutorial goes back to
			// the drag hint.
			if (block.isPlacementBlocked)
			{
				ChangeState(State.Drag);
			}
			break;
		default:
			break;
		}
	}

	private void ChangeState(State stateTo)
	{
		// Re-entering the current state is a no-op, so its help timer is not restarted.
		if (m_state == stateTo)
			return;
		var stateFrom = m_state;
		HideGhostBlocks();
		switch (stateFrom)
		{
		case State.Grab:
			m_tapAndDragAnimation.SetActive(false);
			break;
		case State.WaitForRotation:
			m_placementBlocker.SetActive(false);
			m_rotationHint.SetActive(false);
			break;
		case State.Drag:
			m_dragHint.SetActive(false);
			break;
		case State.Tap:
			m_tapHand.SetActive(false);
			m_tapMessage.SetActive(false);
			break;
		case State.Drop:
			break;
		default:
			break;
		}
		// Each new state waits the full help timeout before its hint, except WaitForRotation,
		// which is cut to 0.5 seconds below.
		m_helpTimer = m_helpTimeout;
		m_state = stateTo;
		switch (stateTo)
		{
		case State.Drag:
		case State.Tap:
		case State.WaitForRotation:
			ShowGhostBlock();
			break;
		default:
			break;
		}
		switch (stateTo)
		{
		case State.WaitForRotation:
			m_placementBlocker.SetActive(true);
			m_helpTimer = 0.5f;
			break;
		default:
			break;
		}
	}

	private void ShowHelpText(State state)
	{
		switch (state)
		{
		case State.Grab:
			m_tapAndDragAnimation.SetActive(true);
			break;
		case State.Drag:
			// The hint moves up one offset per earlier drop: with two drops it sits at (0, -2.5,
			// 0) + 2 × (0, 2.5, 0) = (0, 2.5, 0).
			m_dragHint.transform.position = m_blockMarkerLocation +
				m_blockMarkerOffset * m_blockDropCount;
			m_dragHint.SetActive(true);
			break;
		case State.Tap:
			m_tapHand.SetActive(true);
			m_tapMessage.SetActive(true);
			break;
		case State.WaitForRotation:
			m_rotationHint.SetActive(true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Holds the conveyor frozen for waitTime, starts the round in Grab, then runs each frame until
	/// a drop sets Drop.
	/// </summary>
	private IEnumerator PlaceBlock(float waitTime, float helpTimeout)
	{
		m_helpTimeout = helpTimeout;
		m_helpTimer = m_helpTimeout;
		m_conveyor.enabled = false;
		m_conveyor.frozen = true;
		yield return new WaitForSeconds(waitTime);
		m_conveyor.enabled = true;
		m_conveyor.frozen = false;
		ChangeState(State.Grab);
		while (m_state != State.Drop)
		{
			if (m_helpTimer >= 0f)
			{
				m_helpTimer -= Time.deltaTime;
				if (m_helpTimer <= 0f)
				{
					ShowHelpText(m_state);
					m_helpTimer = float.MinValue;
				}
			}
			// Polls the held block's angle each frame, so turning it away from sideways sends the
			// tutorial back to WaitForRotation, even without a rotation message.
			if (m_enforceRotation && m_placementMode.isBlockActive &&
				m_state != State.Grab)
			{
				float angle = m_placementMode.activeBlock.transform.rotation.eulerAngles.z;
				bool isRotated = Mathf.Abs(Mathf.Abs(angle) - 90f) < 1f || Mathf.Abs(Mathf.Abs(angle) - 270f) < 1f;
				if (m_state == State.WaitForRotation && isRotated)
				{
					ChangeState(State.Drag);
				}
				else if (m_state != State.WaitForRotation && !isRotated)
				{
					ChangeState(State.WaitForRotation);
				}
			}
			yield return null;
		}
	}

	private void OnButtonAccepted()
	{
		m_buttonPressed = true;
	}

	private IEnumerator RunScript()
	{
		m_placementMode.disableRotation = true;
		m_conveyor.frozen = true;
		yield return new WaitForSeconds(1f);
		m_messageIntro.SetActive(true);
		// The predicate turns false once OnButtonAccepted sets the flag. The flag is cleared after
		// each message so the next one waits afresh.
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_messageIntro.SetActive(false);
		yield return new WaitForSeconds(1f);
		m_conveyor.enabled = true;
		m_conveyor.frozen = false;
		if (m_hideBlockPreview)
		{
			// Moves the last conveyor slot to x = -20 when the block preview is to be hidden.
			m_conveyor.conveyorSlots.Last().transform.localPosition = new Vector3(-20f, 0f, 0f);
		}

		yield return StartCoroutine(PlaceBlock(0.2f, 0.2f));
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));
		// The third drop freezes the conveyor, so no new block arrives while the bonus message
		// shows.
		m_onBlockDroppedCallback = () =>
		{
			m_conveyor.frozen = true;
		};
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));

		yield return new WaitForSeconds(0.5f);
		m_messageBonus.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_messageBonus.SetActive(false);
		m_firstProbe.SetActive(true);
		yield return new WaitForSeconds(1f);

		m_conveyor.frozen = false;
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));
		m_onBlockDroppedCallback = () =>
		{
			m_conveyor.frozen = true;
		};
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));

		yield return new WaitForSeconds(2f);
		m_messageRotate.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_messageRotate.SetActive(false);
		// Rotation is unlocked and enforced only for the last guided block, which also waits one
		// second before Grab.
		m_placementMode.disableRotation = false;
		m_enforceRotation = true;
		yield return StartCoroutine(PlaceBlock(1f, m_hintDelay));

		yield return new WaitForSeconds(2f);
		m_messageEnd.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_messageEnd.SetActive(false);
		yield return new WaitForSeconds(1f);
		// Unpausing the level-over script lets the level end after the tutorial.
		m_levelOverScript.paused = false;
		// The intro is done: later starts go to the level select.
		SecurePersistentData.Set("firstrun.complete", true, true);
		yield return new WaitForSeconds(1f);
	}
}
