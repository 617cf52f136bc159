/*
 * A touch-driven state machine that lets the player take a block from the conveyor or a power item
 * from an alien tube menu, drag it, adjust or rotate it, and then drop it or return it.
 * OnTouchBegan picks up an item or starts an adjustment depending on m_state. OnTouchMoved drags
 * or detects a horizontal swipe, and OnTouchEnded chooses between drop, return to conveyor and
 * return to menu. m_block, m_heldItem and m_alienMenu are the shared state: a block sets both
 * m_block and m_heldItem, a power item sets only m_heldItem. A block drop finishes later, in the
 * drop reaction's callback.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class PlacementMode : ControlMode
{    
	/// <summary>
	/// Static, so every instance shares it; set by PickUpPowerup and cleared in Awake and at the
	/// start of OnTouchEnded's power branch.
	/// </summary>
	public static bool HasFizzie = false;
    public CANadaArm CanArmObject;
    private Conveyor m_conveyor;
    public AudioSource RotateSound;
    public AudioSource ArmUpSound;
	/// <summary>
	/// Step used by GetSwipeAngle; a swipe always lands on a multiple of this.
	/// </summary>
	[SerializeField] private float m_rotationPerSwipe = 90f;
	/// <summary>
	/// Step for the rotation gesture and the handle; PlacementRotationHandle reads it through
	/// rotationIncrement.
	/// </summary>
	[SerializeField] private float m_rotationIncrement = 15f;
	/// <summary>
	/// When false, a swipe rotates only if the adjustment touch began outside the block's handle
	/// collider.
	/// </summary>
	[SerializeField] private bool m_allowSwipeInBlock = false;
	public float rotationIncrement { get { return m_rotationIncrement; } }
	[SerializeField] private float m_moveMinDistance = 0.1f;
	[SerializeField] private float m_touchRadius = 1f;
	/// <summary>
	/// CheckSwipe multiplies this by m_touchSwipeThresholdMultiplier, so with the defaults a swipe
	/// needs an x velocity of at least 15 * 2 = 30.
	/// </summary>
	[SerializeField] private float m_swipeMinXVelocity = 15.0f;
	[SerializeField] private GameObject m_cursor;
	[SerializeField] private GameObject m_rotationHandle;
	[SerializeField] private string[] m_blockLayers = { "Ground", "Blocks" };
	/// <summary>
	/// Power items are tested only against Blocks, while blocks are also tested against Ground.
	/// </summary>
	string[] m_powerLayers = { "Blocks" };
	[ReactionField][SerializeField] private UnityEngine.Object m_dropReaction;
	[ReactionField][SerializeField] private UnityEngine.Object m_swipeReaction;
	[SerializeField] private iTweenEvent m_swipeRotateTo;
    public GameObject RotationHandleImage;
	protected AlienPowerTubeController m_alienMenu = null;
	protected AlienPowerTubeController[] m_alienMenus = null;

    private bool _IsDone = false;

	private ColliderTriggerTester m_blockColliderTester;

	/// <summary>
	/// WaitingDragFromConveyor means nothing is held; WaitingAdjustment means a block has been
	/// dragged but not yet dropped and waits for a tap, swipe or rotation.
	/// </summary>
	enum State
	{
		WaitingDragFromConveyor,
		Dragging,
		WaitingAdjustment,
		AdjustmentStationary,
		AdjustmentMoved,
		Dropping,
		Swiping,
		Rotating,
	}
	private State m_state = State.WaitingDragFromConveyor;

	/// <summary>
	/// Also true while a power item is being dragged, since that uses the Dragging state.
	/// </summary>
	public bool isBlockActive { get { return m_state != State.WaitingDragFromConveyor; } }

	private BlockBody m_block;
	public BlockBody activeBlock { get { return m_block; } }

	private Transform m_heldItem = null;
	private bool m_adjustmentBeganInBlock;
	private float m_adjustmentMoveStartTime;
	private float m_rotationAngle;
	/// <summary>
	/// Item position minus touch point; Drag adds it back so the item keeps the point where it was
	/// grabbed.
	/// </summary>
	private Vector2 m_blockTouchOffset;
	/// <summary>
	/// Summed frame-to-frame path length; OnTouchEnded uses it to tell a tap on a power item from a
	/// drag.
	/// </summary>
	private float m_dragDistance = 0.0f;
	[SerializeField] private float m_touchSwipeThresholdMultiplier = 2f;

	private bool m_disableRotation = false;
	private bool _IsTouchingAlready;
	
	/// <summary>
	/// The setter also hides or shows the rotation handle; the flag blocks swipes, OnInputRotated
	/// and OnRotationHandleMoved.
	/// </summary>
	public bool disableRotation
	{
		get { return m_disableRotation; }
		set 
		{ 
			m_disableRotation = value;
			m_rotationHandle.SetActive(!m_disableRotation);
		}
	}

	/// <summary>
	/// Moves the target collider onto layer 1 while it is tested; DisableTester sets it back to
	/// Blocks.
	/// </summary>
	void EnableColliderTester(GameObject obj, Collider2D collider, string[] layers)
	{
		m_blockColliderTester.targetObject = obj;
		m_blockColliderTester.targetCollider = collider;
        collider.gameObject.layer = 1;
		m_blockColliderTester.layers = layers;
		m_blockColliderTester.enabled = true;
	}

	void EnableBlockTester(BlockBody block)
	{
		EnableColliderTester(block.gameObject, block.getPlacementCollider, m_blockLayers);
	}

	/// <summary>
	/// The filter counts only live blocks whose type is not "Upgraded", the same rule OnTouchBegan
	/// uses to highlight blocks.
	/// </summary>
	void EnablePowerTester(GameObject power)
	{
		Collider2D collider = power.GetComponentInChildren<Collider2D>();
		EnableColliderTester(power, collider, m_powerLayers);
		m_blockColliderTester.filter = delegate (Collider2D c) 
		{
			BlockBody block = c.GetComponent<BlockBody>();
			return block != null && block.isLive && block.blockType != "Upgraded";
		};
	}

	/// <summary>
	/// Needs targetCollider to be set by an earlier Enable call; the collider's layer becomes
	/// Blocks whatever it was before.
	/// </summary>
	void DisableTester()
	{
		m_blockColliderTester.enabled = false;
		m_blockColliderTester.filter = null;
		m_blockColliderTester.targetCollider.gameObject.layer = LayerMask.NameToLayer("Blocks");
		m_blockColliderTester.targetObject = null;
		m_blockColliderTester.targetCollider = null;
	}

    // Use this for initialization
    protected void Awake()
    {
		HasFizzie = false;
		// Needs objects named "CANadaArm Base" and "LevelShared" in the scene, or the Find calls
		// return null and this throws.
		this.transform.Translate(0, 20, 0);
        CanArmObject = GameObject.Find("CANadaArm Base").GetComponent<CANadaArm>();

		m_blockColliderTester = GetComponent<ColliderTriggerTester>();
		m_blockColliderTester.enabled = false;

		// Menus are collected once here, so menus created later are never searched.
		m_alienMenus = FindObjectsOfType<AlienPowerTubeController>();
		m_conveyor = GameObject.Find("LevelShared").GetComponent<UseAllBlocksLevelOver>().ConveyorForPlacement;
    }

    private void OnBeginEndGame()
    {
        m_cursor.SetActive(false);
    }

    public void PickUpBlock(BlockBody block, Vector2 touchPosition)
	{

        TutorialTap.StartTut();

		m_block = block;
		PickUpObject(block.transform, touchPosition);
		if (null != m_cursor)
        {
			m_cursor.transform.position = new Vector3(m_cursor.transform.position.x, 20, m_cursor.transform.position.z);
            m_cursor.SetActive(true);
			// Screen sides are split by the sign of the touch's x: x > 0 is the right side, and x
			// = 0 counts as left.
			bool isLeftSideScreen = true;
			if (touchPosition.x > 0)
				isLeftSideScreen = false;

			CanArmObject.UpdateXPos(m_heldItem.position.x, block, isLeftSideScreen);
            m_cursor.SendMessage("OnCursorActive", m_block, SendMessageOptions.DontRequireReceiver);
        }

		// The block is picked up and announced before the collider tester is pointed at it.
		m_block.PickUp();
		BroadcastRoot.BroadcastMessageToAll("OnBlockSelected", m_block);

		EnableBlockTester(m_block);
	}

	private void PickUpPowerup(Transform obj, Vector2 touchPosition)
	{
		HasFizzie = true;

		PickUpObject(obj, touchPosition);
		EnablePowerTester(obj.gameObject);
	}

	private void PickUpObject(Transform obj, Vector2 touchPosition)
	{
		m_heldItem = obj;
		// The offset is taken before any reposition below, so it always reflects where the item
		// was grabbed.
		m_blockTouchOffset = new Vector2(m_heldItem.position.x, m_heldItem.position.y) - touchPosition;
        m_heldItem.localScale = Vector3.one;
        // This is the quaternion's z component, which is non-zero whenever the camera has any
        // roll.
        if(UnityEngine.Camera.main.transform.rotation.z != 0)
            m_heldItem.position = -touchPosition + m_blockTouchOffset;
        if (null != m_cursor)
        {
            m_cursor.SetActive(false);
        }
		// Cleared on every pick-up so the tap test in OnTouchEnded measures only this drag.
		m_dragDistance = 0.0f;
        (obj.gameObject).BroadcastMessage("OnObjectPickedUp", SendMessageOptions.DontRequireReceiver);
		SetState( State.Dragging );
	}

	public override InputPassing OnTouchBegan(InputTouch touch)
	{
        // After DoneCounting, every new touch is swallowed and nothing can be picked up.
        if(_IsDone)
        {
            return InputPassing.Consume;
        }

        InputPassing passing = InputPassing.Pass;
        Vector2 touchPosition = touch.worldPosition;
        // With a rolled camera the touch point is negated; the adjustment branch below still reads
        // touch.worldPosition unchanged.
        if(UnityEngine.Camera.main.transform.localRotation.z != 0)
        {
            Debug.Log("SCREEN TO WORLD " + touchPosition + " -> " + -touchPosition);
            touchPosition = -touchPosition;
        }

		// Tapping the conveyor while a block waits drops it if allowed; if not, the state stays
		// WaitingAdjustment and the branch at the bottom then starts an adjustment with the same
		// touch.
		if (m_state == State.WaitingAdjustment && m_conveyor.PlayerTappingOnBlock(touchPosition))
		{
			if (CanDrop())
			{
				SetState(State.Dropping);
				Drop(touch);
			}
			else
			{
				SetState(State.WaitingAdjustment);
			}
		}
		// A touch during rotation ends it and then falls into the adjustment branch below.
		if (m_state == State.Rotating)
		{
			SetState(State.WaitingAdjustment);
		}
		if (m_state == State.WaitingDragFromConveyor)
		{
            RotationHandleImage.SetActive(false);
            m_block = m_conveyor.TransferBlockUnder(touchPosition, this.transform.parent);
			if (m_block != null)
			{
				PickUpBlock(m_block, touchPosition);
				passing = InputPassing.Hold;
			}
			else
			{
				// Checked only when no conveyor block is under the touch; the first menu that
				// yields an item wins.
				foreach (AlienPowerTubeController menu in m_alienMenus)
				{
					m_heldItem = menu.PickPowerUnder(touch.screenPosition, touch.worldPosition, transform.parent);
					if (null != m_heldItem)
					{
						PickUpPowerup(m_heldItem, touchPosition);
						passing = InputPassing.Hold;
						HilightBlocks(b => b.isLive && b.blockType != "Upgraded");
						m_alienMenu = menu;
						break;
					}
				}
			}
		}
		else if (m_state == State.WaitingAdjustment)
		{
            RotationHandleImage.SetActive(false);
            SetState(State.AdjustmentStationary);
			// The handle collider is switched on just for the overlap test and then restored to
			// its previous state.
			bool wasEnabled = m_block.getHandleCollider.enabled;
			m_block.getHandleCollider.enabled = true;
			m_adjustmentBeganInBlock = m_block.getHandleCollider.OverlapPoint(touch.worldPosition);
			if(!m_adjustmentBeganInBlock)
			{
				// Fallback for touches near the block: any collider within m_touchRadius of the
				// touch counts.
				m_adjustmentBeganInBlock = Physics2D.OverlapCircleAll(touch.worldPosition, m_touchRadius).Contains(m_block.getHandleCollider);	
			}
			m_block.getHandleCollider.enabled = wasEnabled;
			m_blockTouchOffset = new Vector2(m_block.transform.position.x, m_block.transform.position.y) - touch.worldPosition;
            passing = InputPassing.Hold;
		}


		return passing;
	}

	public override InputPassing OnTouchMoved(InputTouch touch)
	{
		if (m_state == State.Dragging)
		{
			Drag(touch);
		}
		else if (m_state == State.AdjustmentStationary || m_state == State.AdjustmentMoved)
		{
			// A swipe is checked before a move, so a fast horizontal flick rotates rather than
			// drags.
			if (!disableRotation && (m_allowSwipeInBlock || !m_adjustmentBeganInBlock) && CheckSwipe(touch))
			{
				SetState(State.Swiping);
				Swipe(touch);
			}
			else if (m_state == State.AdjustmentStationary && CheckMove(touch))
			{
				if (m_adjustmentBeganInBlock)
				{
					SetState(State.Dragging);
					Drag(touch);
				}
				else
				{
					SetState(State.AdjustmentMoved);
				}
			}
		}
		return InputPassing.Hold;
	}

	public override InputPassing OnTouchStationary(InputTouch touch)
	{
		return InputPassing.Hold;
	}

	public override InputPassing OnTouchEnded(InputTouch touch)
	{
        // The handle image is shown again at the end of every touch, whatever the state.
        RotationHandleImage.SetActive(true);
        if (m_state == State.WaitingDragFromConveyor)
		{
			// Waiting for block from conveyor - did nothing.
		}
		else if (m_state == State.AdjustmentStationary)
		{
			// A touch that started an adjustment and never moved acts as a tap that tries to drop
			// the block.
			if (CanDrop())
			{
				SetState(State.Dropping);
				Drop(touch);
			}
			else
			{
				SetState(State.WaitingAdjustment);
			}
		}
		else if (m_state == State.Dragging)
		{
			// A block is returned when it came from the conveyor, its centre lies on the conveyor
			// collider and returns are allowed.
			if (null != m_block && m_conveyor.hasBlockInPlay &&
				m_conveyor.GetComponent<Collider2D>().OverlapPoint(m_block.transform.position) &&
				!m_conveyor.disableBlockReturn)
			{
				// Player is returning block
                SoundManager.Instance.PlaySoundOnce(ArmUpSound, 1f);
				// The block goes back to its slot before the return and deselect messages are
				// broadcast.
				m_conveyor.ReturnBlockToEmptiedSlot(m_block);
				BroadcastRoot.BroadcastMessageToAll("OnBlockReturned", m_block);
				BroadcastRoot.BroadcastMessageToAll("OnBlockDeselected", m_block);
				m_block = null;
				if (m_cursor)
				{
					m_cursor.transform.localScale = Vector3.one;
					m_cursor.SetActive(false);
					
					m_cursor.SendMessage("OnCursorInactive", SendMessageOptions.DontRequireReceiver);
				}

				DisableTester();
			
				SetState(State.WaitingDragFromConveyor);
			}
			else if (null == m_block && null != m_heldItem)
			{
				HasFizzie = false;
				RemoveHilights();
				// Both the straight-line distance and the path length must be under 0.5 to count
				// as a tap, which returns the item and reopens its menu.
				if (touch.deltaBeganWorldVector.magnitude < 0.5f && m_dragDistance < 0.5f)
				{
					DisableTester();
					m_heldItem.BroadcastMessage("OnReturnToMenu", SendMessageOptions.DontRequireReceiver);
					m_alienMenu.PowerReturned();
					m_alienMenu.ForceOpen();
					m_alienMenu = null;
					m_heldItem = null;
					m_dragDistance = 0.0f;
					SetState(State.WaitingDragFromConveyor);
				}
				else if (CanDrop())
				{
					Drop(touch);
				}
				else
				{
					DisableTester();
					m_heldItem.BroadcastMessage("OnReturnToMenu", SendMessageOptions.DontRequireReceiver);
					m_alienMenu.PowerReturned();
					m_alienMenu = null;
					m_heldItem = null;
					m_dragDistance = 0.0f;
					SetState(State.WaitingDragFromConveyor);
				}
			}
			else
			{
				// A dragged block that is not returned waits for adjustment; dropping needs a
				// separate tap.
				SetState(State.WaitingAdjustment);
			}
		}
		else if (m_state == State.WaitingAdjustment || m_state == State.AdjustmentMoved)
		{
			SetState(State.WaitingAdjustment);
		}
		return InputPassing.Consume;
	}

	/// <summary>
	/// Acts only while a block is held, then deactivates the conveyor, the block and this object.
	/// </summary>
	public void EndLevelReturnBlock()
	{
		if (null != this.m_block)
		{
			m_conveyor.gameObject.SetActive(false);
			m_block.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}
	}

	bool CanDrop()
	{
        // A block can drop when its placement is not blocked and its centre is off the conveyor
        // collider.
        if (null != m_block)
        {
            return !m_block.isPlacementBlocked &&
            !m_conveyor.GetComponent<Collider2D>().OverlapPoint(m_block.transform.position);
        }
        else
        {
            // Power items defer to their AlienPowerController; m_heldItem must be set here.
            AlienPowerController power = m_heldItem.GetComponent<AlienPowerController>();
            return power.canDrop;
        }
	}

	public override InputPassing OnInputRotated(float deltaDegrees)
	{
		InputPassing passing = InputPassing.Pass;
		if (m_state == State.WaitingAdjustment ||
			m_state == State.AdjustmentStationary ||
			m_state == State.AdjustmentMoved ||
			m_state == State.Rotating)
		{
			if (disableRotation)
				return InputPassing.Hold;
			
			// Snap to 15-degree increments.
			float endAngle = m_block.transform.eulerAngles.z;
			// The current angle is first snapped down, e.g. with step 15 an angle of 37.6 rounds
			// to 38, 38 / 15 = 2.53 floors to 2, giving 30.
			float endSnap = Mathf.Floor( Mathf.Round( endAngle ) / m_rotationIncrement );
			endAngle = m_rotationIncrement * endSnap;
			m_block.transform.rotation = Quaternion.Euler( 0, 0, endAngle );
			
			// Snap to 15-degree increments, working off final position (which may be
			// partway through a snap).
			m_rotationAngle += deltaDegrees;
			float snap = Mathf.Floor( m_rotationAngle / m_rotationIncrement );
			float deltaAngle = snap * m_rotationIncrement;
			m_rotationAngle -= deltaAngle;
			Vector3 angles = new Vector3( 0, 0, deltaAngle );
			m_block.transform.Rotate( angles );
			
			// The handle receives the snapped angle from before this call's step is applied.
			m_rotationHandle.SendMessage("OnBlockRotatedAngle", endAngle);
			passing = InputPassing.Hold;
			
			SetState(State.Rotating);
		}
		return passing;
	}

	/// <summary>
	/// Only horizontal velocity since the previous frame is checked; vertical motion never counts
	/// as a swipe.
	/// </summary>
	private bool CheckSwipe(InputTouch touch)
	{
		float minVelocity = m_touchSwipeThresholdMultiplier * m_swipeMinXVelocity;
		return (Mathf.Abs(touch.deltaPrevWorldVelocity.x) >= minVelocity);
	}

	private bool CheckMove(InputTouch touch)
	{
		return touch.deltaBeganWorldVector.magnitude >= m_moveMinDistance;
	}

	private void Drag(InputTouch touch)
	{
		// Does nothing when nothing is held; the touch point is not negated here even with a
		// rolled camera.
		if (m_heldItem != null)
		{
			m_heldItem.position = touch.worldPosition + m_blockTouchOffset;
			m_dragDistance += touch.deltaPrevWorldVector.magnitude;
			if (null != m_cursor)
			{
				m_cursor.transform.position = m_heldItem.position;
			}
		}
	}

	private void Swipe(InputTouch touch)
	{
		Dictionary<string, object> values = m_swipeRotateTo.Values;
		// The iTween target z comes from GetSwipeAngle; only the reaction played on the block
		// calls OnSwipeComplete.
		values["z"] = GetSwipeAngle(touch);
		m_swipeRotateTo.Play(m_block.gameObject);

		ReactionPlayer.Play(m_swipeReaction, m_block.gameObject, this, OnSwipeComplete);
		ReactionPlayer.Play(m_swipeReaction, m_rotationHandle, this);
		
	}

	private float GetSwipeAngle(InputTouch touch)
	{
		// Round to nearest 90 degrees
		float angle = m_block.transform.eulerAngles.z;
		float swipeAngle;
		// Each swipe turns at least half a step: with step 90, left from 30 gives ceil(1/3) = 1,
		// so 90, a gap of 60 that is kept; left from 80 gives 90, a gap of 10 under 45, so 180.
		if (touch.deltaBeganWorldVector.x < 0)
		{
			// Turn going left (sinister)
			float snap = Mathf.Ceil(angle / m_rotationPerSwipe);
			swipeAngle = snap * m_rotationPerSwipe;
			if (swipeAngle - angle < 0.5f * m_rotationPerSwipe)
			{
				swipeAngle += m_rotationPerSwipe;
			}
		}
		else
		{
			// Turn going right (dextre)
			float snap = Mathf.Floor(angle / m_rotationPerSwipe);
			swipeAngle = snap * m_rotationPerSwipe;
			if (angle - swipeAngle < 0.5f * m_rotationPerSwipe)
			{
				swipeAngle -= m_rotationPerSwipe;
			}
		}
		return swipeAngle;
	}

	private void OnSwipeComplete(GameObject target)
	{
        // Swipe finished: the block's rotation is broadcast and the state returns to waiting.
        RotationHandleImage.SetActive(true);
        SoundManager.Instance.PlaySoundOnce(RotateSound, 1f);
        BroadcastRoot.BroadcastMessageToAll("OnBlockRotated", m_block);
		SetState(State.WaitingAdjustment);
	}

	private void Drop(InputTouch touch)
	{
		if (null != m_cursor)
		{
			m_cursor.transform.localScale = Vector3.one;
			m_cursor.SetActive(false);
			m_cursor.SendMessage("OnCursorInactive", SendMessageOptions.DontRequireReceiver);
		}

		// The tester is released before the item is let go, while its target collider is still
		// set.
		DisableTester();

		if (null != m_block)
		{
			// A block stays in Dropping until the drop reaction calls OnDropComplete.
			m_block.PutDown();
			ReactionPlayer.Play(m_dropReaction, m_block.gameObject, this, OnDropComplete);
		}
		else
		{
            // A power item is used at once and the state resets without waiting for a reaction.
            m_heldItem.BroadcastMessage("OnObjectDropped", SendMessageOptions.DontRequireReceiver);
			m_alienMenu.PowerUsed();
			m_alienMenu = null;
			m_heldItem = null;
			SetState(State.WaitingDragFromConveyor);
		}
	}

	private void OnDropComplete(GameObject target)
	{
		SetState(State.WaitingDragFromConveyor);
		m_block.Drop();
		BroadcastRoot.BroadcastMessageToAll("OnBlockDeselected", m_block);
		m_block = null;
		// The emptied slot is refilled only while the conveyor has a block in play and is not
		// frozen.
		if (m_conveyor.hasBlockInPlay && !m_conveyor.frozen)
		{
			m_conveyor.FillEmptiedSlot();
		}
	}

	private void SetState(State state)
	{
		m_state = state;
	}

	/// <summary>
	/// Reached by message from PlacementRotationHandle with an angle it has already snapped.
	/// </summary>
	private void OnRotationHandleMoved(float newAngle)
	{
		if (disableRotation)
			return;

		if (m_state == State.WaitingAdjustment ||
			m_state == State.AdjustmentStationary ||
			m_state == State.AdjustmentMoved ||
			m_state == State.Rotating)
		{
			// Snap to 15-degree increments.
			float angle = m_block.transform.eulerAngles.z;
			// Adding half a step rounds to the nearest step, unlike the floor in OnInputRotated:
			// with step 15, 22 gives 29.5 / 15, so 15, and 23 gives 30.5 / 15, so 30.
			float snap = Mathf.Floor( (newAngle + m_rotationIncrement * 0.5f) / m_rotationIncrement );
			angle = m_rotationIncrement * snap;
			m_block.transform.rotation = Quaternion.Euler(0, 0, angle );
			SetState(State.Rotating);
			
		}
	}

    /// <summary>
    /// Only new touches are blocked; moves, ends and rotations still run.
    /// </summary>
    public void DoneCounting()
    {
        _IsDone = true;
    }
}
