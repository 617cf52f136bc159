/*
 * Runs a scripted three-block tutorial as a coroutine started in Awake. RunScript alternates
 * messages, each held until a button press or timeout, with PlaceBlock runs. PlaceBlock enters
 * Grab and, each frame until the state reaches Drop, counts down a per-state hint timer and checks
 * the active block's angle. The selection, rotation, placement and drop handlers move m_state
 * through ChangeState, which hides the outgoing state's hints, restarts the hint timer and raises
 * the placement blocker in WaitForRotation. RunScript sets m_onBlockDroppedCallback before each
 * placement, and OnBlockDropped fires it once and clears it.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Variant without ghost blocks or a drag hint. Grabbing goes straight to Tap, rotation is required
/// only until one correct turn, and it ends by loading another scene.
/// </summary>
public class TutorialIntroSeptember : TutorialController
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
	private GameObject m_messagePoints;
	[SerializeField]
	private GameObject m_messageSpeaker;
	[SerializeField]
	private GameObject m_messageEnd;
	[SerializeField]
	private GameObject m_messageEnd2;
	[SerializeField]
	private float m_hintDelay = 3f;
	[SerializeField]
	private float m_textDisplayTime = 4f;

	private UseAllBlocksLevelOver m_levelOverScript;
	private State m_state;
	private int m_blockDropCount;
	private bool m_enforceRotation;
	private System.Action m_onBlockDroppedCallback;
	private float m_helpTimeout;
	private float m_helpTimer;
	private bool m_buttonPressed;

	protected override void Awake()
	{
		base.Awake();
		m_levelOverScript = FindObjectOfType<UseAllBlocksLevelOver>();
		m_levelOverScript.paused = true;
		m_state = State.Start;
		// The conveyor stays off until RunScript turns it on after the intro message.
		m_conveyor.enabled = false;
		StartCoroutine(RunScript());
	}

	private void OnBlockSelected()
	{
		switch (m_state)
		{
		case State.Grab:
			// Skips Drag: the tap hint is the first one after grabbing.
			ChangeState(State.Tap);
			break;
		default:
			break;
		}
	}

	private void OnBlockRotated(BlockBody block)
	{
		if (m_placementMode.disableRotation)
			return;
		if (!m_enforceRotation)
			return;
		// For example, z = 89.4 passes because |89.4 - 90| = 0.6, while an unturned block at z = 0
		// fails both tests.
		Vector3 angles = block.transform.rotation.eulerAngles;
		// Accepts z within 1° of 90 or 270 (sideways).
		bool isRotated = Mathf.Abs(Mathf.Abs(angles.z) - 90f) < 1f || Mathf.Abs(Mathf.Abs(angles.z) - 270f) < 1f;
		// Outside WaitForRotation, any rotation event enters WaitForRotation, even one that ends
		// sideways. While a block is active, PlaceBlock's per-frame check then returns a sideways
		// block to Tap.
		if (m_state == State.WaitForRotation)
		{
			if (isRotated)
				ChangeState(State.Tap);
		}
		else
		{
			ChangeState(State.WaitForRotation);
		}
	}

	/// <summary>
	/// Left empty, so ChangeState shows no ghosts in this variant.
	/// </summary>
	private void HideGhostBlocks()
	{
	}

	private void ShowGhostBlock()
	{
	}

	private void OnBlockDropped(BlockBody block)
	{
		switch (m_state)
		{
		case State.Drag:
		case State.Tap:
			m_blockDropCount++;
			if (m_onBlockDroppedCallback != null)
			{
				// The callback runs before the switch to Drop, so the conveyor is frozen before
				// PlaceBlock's loop ends and RunScript shows the next message.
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
			// A blocked spot sends Tap back to Drag, which has no hint, so the tap hand and
			// message are hidden.
			if (block.isPlacementBlocked)
			{
				ChangeState(State.Drag);
			}
			break;
		// Placement changes switch between Tap and Drag in both directions.
		case State.Drag:
			if (!block.isPlacementBlocked)
			{
				ChangeState(State.Tap);
			}
			break;
		default:
			break;
		}
	}

	private void ChangeState(State stateTo)
	{
		// Returning early keeps a running countdown intact, for example when several placement
		// events arrive while already in Tap.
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
		// With the default m_hintDelay of 3, the Tap hint appears after about 3 s of no progress
		// in that state.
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
			// The rotation hint follows after only 0.5 s, and the blocker stops placement until
			// the block is sideways.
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
			// Drag has no hint here.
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

	private IEnumerator PlaceBlock(float waitTime, float helpTimeout)
	{
		// The timer set here is reset again by ChangeState(Grab) below, so both use the same
		// helpTimeout.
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
			// Once the countdown reaches zero and the hint shows, float.MinValue keeps this branch
			// from running again until ChangeState resets the timer.
			if (m_helpTimer >= 0f)
			{
				m_helpTimer -= Time.deltaTime;
				if (m_helpTimer <= 0f)
				{
					ShowHelpText(m_state);
					m_helpTimer = float.MinValue;
				}
			}
			// Grab is excluded, so no rotation prompt appears before a block is picked up, and
			// isBlockActive is checked before activeBlock is read.
			if (m_enforceRotation && m_placementMode.isBlockActive &&
				m_state != State.Grab)
			{
				float angle = m_placementMode.activeBlock.transform.rotation.eulerAngles.z;
				bool isRotated = Mathf.Abs(Mathf.Abs(angle) - 90f) < 1f || Mathf.Abs(Mathf.Abs(angle) - 270f) < 1f;
				if (m_state == State.WaitForRotation && isRotated)
				{
					ChangeState(State.Tap);
					// Cleared after the first correct rotation. Later blocks may be placed in any
					// orientation, and OnBlockRotated returns early from then on.
					m_enforceRotation = false;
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
		// The conveyor is frozen for the intro message, on top of being disabled since Awake.
		m_conveyor.frozen = true;
		yield return new WaitForSeconds(1f);
		m_messageIntro.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		// Clearing the flag right after each wait keeps one press from also closing the next
		// message.
		m_buttonPressed = false;
		m_messageIntro.SetActive(false);
		yield return new WaitForSeconds(1f);
		m_conveyor.enabled = true;
		m_conveyor.frozen = false;
		if (m_hideBlockPreview)
		{
			m_conveyor.conveyorSlots.Last().transform.localPosition = new Vector3(-20f, 0f, 0f);
		}

		// Rotation is enforced from the first block in this variant.
		m_enforceRotation = true;
		// Each drop freezes the conveyor so no block arrives while the next message shows. It is
		// unfrozen after the button press.
		m_onBlockDroppedCallback = () =>
		{
			m_conveyor.frozen = true;
		};
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));

		m_messagePoints.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		// Undoes the freeze the previous drop's callback applied. PlaceBlock then freezes and
		// unfreezes again around its own wait.
		m_conveyor.frozen = false;
		m_messagePoints.SetActive(false);

		// The callback is set again because OnBlockDropped cleared it after the first drop.
		m_onBlockDroppedCallback = () =>
		{
			m_conveyor.frozen = true;
		};
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));

		m_messageSpeaker.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_conveyor.frozen = false;
		m_messageSpeaker.SetActive(false);

		m_onBlockDroppedCallback = () =>
		{
			m_conveyor.frozen = true;
		};
		yield return StartCoroutine(PlaceBlock(0f, m_hintDelay));

		// The last callback froze the conveyor, so no block arrives during this pause and the end
		// message.
		yield return new WaitForSeconds(2f);
		m_messageEnd.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsUpdate(
			waitTime: m_textDisplayTime,
			totalTimeout: 0.5f,
			predicate: () => !m_buttonPressed));
		m_buttonPressed = false;
		m_messageEnd.SetActive(false);
		yield return new WaitForSeconds(1f);
		// The level-over script is never unpaused here. The tutorial ends by switching scenes.
		Application.LoadLevel("SepFrontEnd");
	}
}
