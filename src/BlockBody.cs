/*
 * Moves a placeable block through inventory, conveyor, dragging, dropped and settled states,
 * keeping animations, colliders and physics in step with each state. Static bookkeeping is shared
 * by every BlockBody: a queue of inactive blocks sorted by order, and a count of activated ones.
 * Their sum is inventoryCount, and a drop that brings it to zero announces the last block. While
 * dragging, collision checks add to a trigger count that FixedUpdate turns into a
 * placement-blocked flag once per physics step. Collisions record contact points, play impact
 * sounds and pass freezes between blocks, and behaviours can be added by copying components from a
 * template.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class BlockBody : Freezable
{
    /// <summary>
    /// OnDestroy reads this together with isUpgraded: an upgraded block with this false reports a
    /// lost alien when destroyed.
    /// </summary>
    public bool HumanPlaced = true;

    /// <summary>
    /// Uses the m_visuals entry whose type matches, or m_upgradedTemplate when none does, placed at
    /// this transform's pose and parented here. m_currentVisual must already exist because it is
    /// destroyed first. Setting m_isUpgraded makes StartCollecting do nothing from then on.
    /// </summary>
    public void UpgradeBlock(BlockType upgradeType)
    {
        Transform template = null;
        BlockVisual vis = m_visuals.Find(v => v.type == upgradeType);
        if (vis == null)
        {
            template = m_upgradedTemplate;
        } else
        {
            template = vis.visual;
        }

        m_isUpgraded = true;
        Destroy(m_currentVisual.gameObject);
        m_currentVisual = Instantiate(template, transform.position, transform.rotation) as Transform;
        m_currentVisual.parent = transform;
    }
    private const float GhostAlpha = 0.5f;
    private const int EditorOrderIncrement = 10;
    /// <summary>
    /// Returns the template, not the spawned instance held in m_currentVisual.
    /// </summary>
    public Transform blockVisual { get { return m_blockTemplate; } }
    public bool isUpgraded { get { return m_isUpgraded; } }
    public bool isCollecting { get { return m_isCollecting; } }

    [SerializeField]
    [HideInInspector]
    private string m_blockType = String.Empty;

    /// <summary>
    /// Set through serialization, or by a control mode that changes the block's type.
    /// </summary>
    public string blockType { get { return m_blockType; } set { m_blockType = value; } }
    /// <summary>
    /// Sort key for the inactive queue. The default -1 sorts ahead of any block given a
    /// non-negative order.
    /// </summary>
    [SerializeField]
    private int m_order = -1;

    [SerializeField]
    private Transform m_blockTemplate;
    [SerializeField]
    private Transform m_placementVisual;
    [SerializeField]
    private Transform m_upgradedTemplate;

    [SerializeField]
    private List<BlockVisual> m_visuals;
    [SerializeField]
    private GameObject m_iceEffect;

    public AudioClip BottleCollideSound;

    public GameObject GloopEffect;
    public GameObject RootEffect;

    /// <summary>
    /// The spawned visual. SetState(Activated) creates it from m_blockTemplate only while it is
    /// null, UpgradeBlock replaces it, and the power-up highlight tints its first SpriteRenderer.
    /// </summary>
    [SerializeField]
    private Transform m_currentVisual;

    private bool m_isUpgraded;
    private bool m_isCollecting;
    /// <summary>
    /// Saved at the end of each FixedUpdate, so OnCollisionEnter2D judges how hard a hit was from
    /// motion before the contact.
    /// </summary>
    private float _LastFrameVelY;
    private float _LastFrameAngVel;
    private Rigidbody2D _RigidBody;

    /// <summary>
    /// Gets one entry per collision enter. OnCollisionExit2D removes entries by object, so repeated
    /// enters from one object are all cleared together.
    /// </summary>
    public List<BlockContact> contacts;

    [SerializeField]
    private BlockStartMode m_startMode;

    [SerializeField]
    private Collider2D m_placementCollider;
    /// <summary>
    /// Falls back to the main Collider2D when no separate placement collider is assigned;
    /// getHandleCollider below does the same.
    /// </summary>
    public Collider2D getPlacementCollider {
        get
        {
            return m_placementCollider != null ? m_placementCollider : GetComponent<Collider2D>();
        }
    }

    [SerializeField]
    private Collider2D m_handleCollider;
    public Collider2D getHandleCollider {
        get
        {
            return m_handleCollider != null ? m_handleCollider : GetComponent<Collider2D>();
        }
    }

    [SerializeField]
    private bool m_canPlaceOnBlocks;

    [SerializeField]
    private bool m_canPlaceOnGround;

    /// <summary>
    /// When set, the placement check ignores m_canPlaceOnBlocks and m_canPlaceOnGround and uses its
    /// own rule instead.
    /// </summary>
    [SerializeField]
    private bool m_mustPlaceOnBlocks;

    private bool m_placementBlocked;

    /// <summary>
    /// isLive treats Dropped and Collided as in play; the other states are queued, shown on the
    /// conveyor or menu, or held.
    /// </summary>
    private enum State
    {
        Inactive,
        Activated,
        Dragging,
        Dropped,
        Collided,
        Overlap
    }
    private State m_state;
    private bool m_pickedUp;
    /// <summary>
    /// Set by PickupFromWorld so the next Drop does not decrement s_activatedCount, since that
    /// block was never counted as activated.
    /// </summary>
    private bool m_pickedFromWorld;
    /// <summary>
    /// Turned on when entering Dragging; gates the trigger counting and the update of the blocked
    /// flag.
    /// </summary>
    private bool m_doPlacementCheck;
    private bool PowerUpInside = false;
    public bool BeingDestroyed;

    public String stateName { get { return m_state.ToString(); } }

    public bool isPlacementBlocked { get { return m_placementBlocked; } }

    /// <summary>
    /// Shared by all blocks and re-sorted by order each time Awake adds to it; ActivateNextInactive
    /// takes from the front.
    /// </summary>
    public static List<BlockBody> s_inactiveBlocks = new List<BlockBody>();
    private static int s_activatedCount = 0;

    public string BlockName;

    /// <summary>
    /// Replaces the list with a new one rather than clearing it, so a reference held to the old
    /// list keeps its contents.
    /// </summary>
    public static void ResetCounts()
    {
        s_activatedCount = 0;
        s_inactiveBlocks = new List<BlockBody>();
    }
    public static int inactiveCount { get { return s_inactiveBlocks.Count; } }
    /// <summary>
    /// Example: three queued and one activated gives 4. Activating one gives 2 + 2 = 4, and
    /// dropping that one gives 3.
    /// </summary>
    public static int inventoryCount { get { return s_inactiveBlocks.Count + s_activatedCount; } }

    public int order { get { return m_order; } set { m_order = value; } }

    public BlockStartMode startMode { get { return m_startMode; } }

    /// <summary>
    /// Returns a block in play to the conveyor state without counting it as activated. Making it a
    /// kinematic trigger stops physics from moving it until it is dropped.
    /// </summary>
    public void PickupFromWorld()
    {
        SetState(State.Activated);
        SendMessage("OnPickupFromWorld", SendMessageOptions.DontRequireReceiver);
        m_pickedFromWorld = true;
        GetComponent<Collider2D>().isTrigger = true;
        GetComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Entering Dragging starts the placement check. With a placement collider assigned, that
    /// collider replaces the main one while the block is held.
    /// </summary>
    public void PickUp()
    {
        SetState(State.Dragging);
        m_pickedUp = true;
        if (m_placementCollider != null)
        {
            m_placementCollider.enabled = true;
            GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Reverses the collider swap from PickUp and clears the held flag; the state is left
    /// unchanged.
    /// </summary>
    public void PutDown()
    {
        m_pickedUp = false;
        if (m_placementCollider != null)
        {
            m_placementCollider.enabled = false;
        }
        GetComponent<Collider2D>().enabled = true;
    }

    public bool isLive { get { return m_state == State.Dropped || m_state == State.Collided; } }
    /// <summary>
    /// SetState clears this on Inactive, Activated, Dragging and Dropped, and any collision sets
    /// it.
    /// </summary>
    public bool hasCollided { get; private set; }

    /// <summary>
    /// Moves the front of the queue into the activated count, so inventoryCount is unchanged. The
    /// queue must not be empty, because indexing [0] on an empty list throws.
    /// </summary>
    public static BlockBody ActivateNextInactive()
    {
        BlockBody block = s_inactiveBlocks[0];
        s_inactiveBlocks.RemoveAt(0);
        ++s_activatedCount;
        block.gameObject.SetActive(true);
        block.SetState(State.Activated);
        return block;
    }

    /// <summary>
    /// Shows the block as an activated, kinematic trigger without touching the queue or the count.
    /// </summary>
    public void PlaceInMenu()
    {
        SetState(State.Activated);
        gameObject.SetActive(true);
        GetComponent<Collider2D>().isTrigger = true;
        GetComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// List.Remove does nothing if this block is not queued, but the activated count rises either
    /// way.
    /// </summary>
    public void BlockSpawned()
    {
        ++s_activatedCount;
        s_inactiveBlocks.Remove(this);
        gameObject.SetActive(true);
        SetState(State.Activated);
    }

    /// <summary>
    /// Only sets the Inactive state and idle animation; the block is not re-added to the queue or
    /// taken off the count here.
    /// </summary>
    public void ReturnToQueue()
    {
        m_pickedUp = false;
        SetState(State.Inactive);
    }

    public static void SortInactiveBlocks()
    {
        // OrderBy is a stable sort, so blocks with equal order keep the order in which they were
        // queued.
        s_inactiveBlocks = s_inactiveBlocks.OrderBy(block => block.m_order).ToList();
    }

    private void Awake()
    {
        // ExecuteInEditMode also runs Awake in the editor, and returning here keeps scene editing
        // from queueing or dropping blocks.
        if (!Application.isPlaying)
        {
            return;
        }
        _RigidBody = GetComponent<Rigidbody2D>();
        contacts = new List<BlockContact>();

        // With this false, the InLevelEditor start mode takes the same inventory path as
        // InInventory.
        bool levelEditorMode = false;

        // The else branch then passes through Activated, which creates the visual, before
        // DropInternal runs.
        SetState(State.Inactive);

        if (m_placementCollider != null)
        {
            m_placementCollider.enabled = false;
        }

        if (m_startMode == BlockStartMode.InInventory || (m_startMode == BlockStartMode.InLevelEditor && !levelEditorMode))
        {
            GetComponent<Collider2D>().isTrigger = true;
            GetComponent<Rigidbody2D>().isKinematic = true;
            gameObject.SetActive(false);

            s_inactiveBlocks.Add(this);
            SortInactiveBlocks();
        }
        else
        {
            SetState(State.Activated);

            // Blocks that start in the level are dropped at once and never enter the activated
            // count.
            DropInternal();
        }
    }

    public void Drop()
    {
        if (FizzieSelectMenu.Instance != null)
        {
            FizzieSelectMenu.Instance.BlockDropTut();
        }
        
        GuruAnalytics.PlaceBlockAnalytics(this);

        // Turning the object off and on runs OnDisable and OnEnable on its components before the
        // drop.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // Example: with nothing queued and one block activated, this decrement makes
        // inventoryCount 0, so the last-block message below is sent.
        if (!m_pickedFromWorld)
        {
            --s_activatedCount;
        }
        m_pickedFromWorld = false;
        DropInternal();
        if (inventoryCount == 0)
        {
            BroadcastRoot.BroadcastMessageToAll("OnLastBlockDropped", this);
        }
    }

    /// <summary>
    /// Makes the block a live physics body and takes it through Dropped to Collided in one call, so
    /// OnDropped and OnBlockDropped listeners see the Dropped state. m_state is still Dropped when
    /// Collided is set, so SetState plays Dropped, not Placed.
    /// </summary>
    private void DropInternal()
    {
        if (m_placementCollider != null)
        {
            m_placementCollider.enabled = false;
        }

        GetComponent<Collider2D>().enabled = true;

        GetComponent<Collider2D>().isTrigger = false;
        GetComponent<Rigidbody2D>().isKinematic = false;
        SetState(State.Dropped);
        gameObject.SendMessage("OnDropped", this, SendMessageOptions.DontRequireReceiver);

        BroadcastRoot.BroadcastMessageToAll("OnBlockDropped", this);
        SetState(State.Collided);
    }

    /// <summary>
    /// In must-place-on-blocks mode this is the last BlockBody met by CheckForBlockedPlacement, or
    /// null for a collider without one; CheckForUnBlockedPlacement clears it.
    /// </summary>
    private BlockBody m_blocker;
    public BlockBody blocker { get { return m_blocker; } }


    /// <summary>
    /// In must-place-on-blocks mode, an activated block with the check on adds one blocking count.
    /// The blocker is cleared in every case.
    /// </summary>
    void CheckForUnBlockedPlacement()
    {
        if (m_mustPlaceOnBlocks)
        {
            if (m_state == State.Activated && m_doPlacementCheck) // Exiting spawn area on conveyor
            {
                ++m_triggerCount;
            }
        }

        m_blocker = null;
    }

    /// <summary>
    /// Each call while dragging adds at most one to the count that FixedUpdate reads. Example: a
    /// block with m_canPlaceOnBlocks false touching another BlockBody adds one and shows as blocked
    /// on the next physics step.
    /// </summary>
    void CheckForBlockedPlacement(Collider2D coll)
    {
        if (m_state == State.Dragging && m_doPlacementCheck)
        {
            // Ignore obstacles (walls)
            if (coll.gameObject.layer != 2)
            {
                if (m_mustPlaceOnBlocks) // Must dock adjacent, units must be impact pads or the lastBlockObject
                {
                    BlockBody otherBlockBody = coll.GetComponent<BlockBody>();

                    /// Save the collider blocking this game object
                    m_blocker = otherBlockBody;

                    // Colliders with no BlockBody and Metal blocks count as blocking; any other
                    // BlockBody lets the block dock.
                    if (otherBlockBody == null)
                    {
                        ++m_triggerCount;
                    }
                    else if (otherBlockBody.blockType == "Metal") 
                    {
                        ++m_triggerCount;
                    }
                }
                else
                {
                    if (coll.GetComponent<BlockBody>() != null) // must dock adjacent to another block not the ground
                    {
                        if (!m_canPlaceOnBlocks) // unless we are unit and we must place on an impact pad
                        {
                            ++m_triggerCount;
                        }
                    }
                    else if (!m_canPlaceOnGround) // if we are unit, we can't place on the ground
                    {
                        ++m_triggerCount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reset at the end of each FixedUpdate, so it counts only the checks made since the last
    /// physics step.
    /// </summary>
    int m_triggerCount = 0;
    void FixedUpdate()
    {
        // Clearing this on every physics step means the green tint lasts only until the next
        // FixedUpdate unless SetFizziePowerupHighlight is called again.
        if (PowerUpInside)
        {
            RemoveFizziePowerupHighlight();
        }

        if (m_state == State.Dragging && m_doPlacementCheck)
        {
            bool prevBlocked = m_placementBlocked;
            m_placementBlocked = m_triggerCount > 0;
            // The animation and the broadcast fire only when the flag changes, not on every step.
            if (m_placementBlocked != prevBlocked)
            {
                if (m_placementBlocked)
                {
                    SetAnimationState("CannotPlace");
                }
                else
                {
                    SetAnimationState("CanPlace");
                }

                BroadcastRoot.BroadcastMessageToAll("OnBlockPlacementChanged", this);
            }
        }
        else if (m_placementBlocked)
        {
            // If the block leaves Dragging while still blocked, the flag is cleared and CanPlace
            // is restored without a broadcast.
            m_placementBlocked = false;
            SetAnimationState("CanPlace");
        }

        if (m_state == State.Dropped || m_state == State.Collided)
        {
            // Distance from the world origin. Example: a block at (30, 20) is about 36.06 units
            // out and is destroyed unless its body is kinematic.
            if (transform.position.magnitude > 35.0f && !GetComponent<Rigidbody2D>().isKinematic)
            {
                Destroy(gameObject);
            }
        }

        m_triggerCount = 0;

        _LastFrameVelY = _RigidBody.velocity.y;
        _LastFrameAngVel = _RigidBody.angularVelocity;
    }

    /// <summary>
    /// The first collision after hasCollided is cleared always plays the sound. Later ones play it
    /// only if last step's vertical speed was at least 2.5 or the angular speed was over 80 degrees
    /// per second. Example: a fall at -3 plays it, while -1 with a spin of 50 stays silent.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {
        if(!hasCollided)
        {
            if (BottleCollideSound != null)
            {
                SoundManager.Instance.PlaySoundClip(BottleCollideSound, 1f);
            }
        }
        else if(Mathf.Abs(_LastFrameVelY) >= 2.5f || Mathf.Abs(_LastFrameAngVel) > 80)
        {
            if (BottleCollideSound != null)
            {
                SoundManager.Instance.PlaySoundClip(BottleCollideSound, 1f);
            }
        }

        hasCollided = true;

        // Only the first contact point is kept, converted to this block's local space with z set
        // to 0.
        Vector2 hitPoint = coll.contacts[0].point;
        Vector3 localPoint = this.transform.InverseTransformPoint(new Vector3(hitPoint.x, hitPoint.y, 0));

        contacts.Add(new BlockContact { go = coll.gameObject, contact = localPoint });

        // If a freezer (or other Freezable-derived block) collides with another certain ones can propagate with it
        BlockBody block = coll.gameObject.GetComponent<BlockBody>();
        // A freeze spreads from a frozen block with a positive freezeDistance to an unfrozen one.
        // Each freezer on the frozen side is called with the frozen block first and the other
        // second.
        if (null != block)
        {
            if (!isFrozen)
            {
                if (block.isFrozen && block.freezeDistance > 0)
                {
                    foreach (FreezeState freezeState in block.m_freezers)
                    {
                        freezeState.freezer.Freeze(block, this);
                    }
                }
            }
            else if (freezeDistance > 0 && !block.isFrozen)
            {
                foreach (FreezeState freezeState in m_freezers)
                {
                    freezeState.freezer.Freeze(this, block);
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        contacts.RemoveAll(c => c.go == coll.gameObject);
    }

    bool quitting = false;
    void OnApplicationQuit()
    {
        quitting = true;
    }

    /// <summary>
    /// Returns early on quit and during level loading, so teardown changes no counts and reports no
    /// losses.
    /// </summary>
    void OnDestroy()
    {
        if (quitting || NewLoadingScreen.IsLoading)
        {
            return;
        }

        if (isUpgraded && !HumanPlaced)
        {
            StarProgression._Instance.LostAlien();
            GameplayAnalytics.LoseFizzie();
        }

        // A queued block leaves the queue and an activated one leaves the count. A block in any
        // other state is reported lost and broadcast as destroyed.
        if (m_state == State.Inactive)
        {
            s_inactiveBlocks.Remove(this);
        }
        else if (m_state == State.Activated)
        {
            --s_activatedCount;
        }
        else
        {
            GameplayAnalytics.LoseBlock();
            BroadcastRoot.BroadcastMessageToAll("OnBlockDestroyed", this);
        }
    }

    /// <summary>
    /// Plays the hashed state on every Animator on this object or its children that has the state
    /// on layer 0. The others keep their current state, so an unknown name changes nothing.
    /// </summary>
    public void SetAnimationState(string animState)
    {
        int animHash = Animator.StringToHash(animState);

        Animator[] anims = GetComponentsInChildren<Animator>();
        foreach (Animator anim in anims)
        {
            if (anim.HasState(0, animHash))
            {
                anim.Play(animHash);
            }
        }
    }

    public void SetAnimationBool(string name, bool value)
    {
        Animator[] anims = GetComponentsInChildren<Animator>();
        foreach (Animator anim in anims)
        {
        }
    }

    /// <summary>
    /// Once the block is upgraded it never starts collecting. Otherwise Collecting plays until
    /// CancelCollecting or OnCollected.
    /// </summary>
    public void StartCollecting()
    {
        if (m_isUpgraded)
        {
            return;
        }

        m_isCollecting = true;
        SetAnimationState("Collecting");
    }

    /// <summary>
    /// Re-entering the current state replays its animation. Example: a settled block in Collided
    /// plays Placed, because its previous state is also Collided.
    /// </summary>
    public void CancelCollecting()
    {
        m_isCollecting = false;
        SetState(m_state);
    }

    public void OnCollected()
    {
        m_isCollecting = false;
        SetState(m_state);
        HidePlacementVisual();
    }

    private void HidePlacementVisual()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (null != spriteRenderer)
        {
            spriteRenderer.enabled = false;
        }

        if (null != m_placementVisual)
        {
            m_placementVisual.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The switch runs only when this object has an Animator, so without one the visual is never
    /// created. m_state is assigned last in every case, so the Collided case can still read the
    /// previous state.
    /// </summary>
    private void SetState(State state)
    {
        Animator anim = GetComponent<Animator>();
        if (anim)
        {
            switch (state)
            {
                case State.Inactive:
                    SetAnimationState("Idle");
                    hasCollided = false;
                    break;
                case State.Activated:
                    if (null == m_currentVisual)
                    {
                        m_currentVisual = Instantiate(m_blockTemplate, transform.position, transform.rotation) as Transform;
                        m_currentVisual.parent = transform;
                    }
                    hasCollided = false;
                    // Only blocks that do not start in the level move to the Dock layer; Dragging
                    // moves any block to Blocks.
                    if (m_startMode != BlockStartMode.InLevel)
                    {
                        SortingLayerUtil.SetLayer(this, "Dock");
                    }

                    SetAnimationState("Conveyor");
                    break;
                case State.Dragging:
                    m_doPlacementCheck = true;
                    hasCollided = false;
                    SortingLayerUtil.SetLayer(this, "Blocks");
                    SetAnimationState("CanPlace");
                    break;
                case State.Dropped:
                    hasCollided = false;
                    break;
                case State.Collided:
                    HidePlacementVisual();
                    if (m_state == State.Dropped)
                    {
                        SetAnimationState("Dropped");
                    }
                    else
                    {
                        SetAnimationState("Placed");
                    }
                    break;
                default:
                    break;
            }
        }

        m_state = state;
    }

    /// <summary>
    /// Copies every component except Transform from the template's object onto this block. A null
    /// template leaves the block unchanged.
    /// </summary>
    public void SetBehaviour(BlockBehaviour bhvTemplate)
    {
        if (bhvTemplate != null)
        {
            // copy the behaviour component
            Component[] behaviorComponents = bhvTemplate.gameObject.GetComponents<Component>();
            foreach (Component behavior in behaviorComponents)
            {
                // skip transform
                if (behavior is Transform)
                {
                    continue;
                }
                CopyComponent(behavior, gameObject);
            }
        }
    }

    /// <summary>
    /// Adds a component of the same runtime type and copies instance field values by reflection;
    /// reference fields end up shared, not duplicated. GetFields does not return private fields
    /// declared in base classes, so those keep their defaults. ApplyToBlock then reaches every
    /// script on the destination object.
    /// </summary>
    Component CopyComponent(Component original, GameObject destination)
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        copy.SendMessage("ApplyToBlock", SendMessageOptions.DontRequireReceiver);
        return copy;
    }

    /// <summary>
    /// Only makes the body kinematic and shows the root effect; no Freezable call is made here.
    /// </summary>
    public void PlatformFreeze(StasisBlock freezer)
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
        if (RootEffect != null)
        {
            RootEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the ice effect as "Freeze" when freezeDistance is above zero, otherwise "Chill", and
    /// makes the body kinematic, only if base.Freeze succeeds. Otherwise a chilled block frozen
    /// with a positive distance replays "Freeze".
    /// </summary>
    public bool FreezeBaseBlock(StasisBlock freezer, int freezeDistance)
    {
        // Read before base.Freeze so the else branch compares against the distance held before
        // this call.
        int prevFreezeDistance = m_freezeDistance;
        if (base.Freeze(freezer, freezeDistance))
        {
            if (null != m_iceEffect)
            {
                m_iceEffect.SetActive(true);

                Animator iceEffectAnimator = m_iceEffect.GetComponent<Animator>();
                if (null != iceEffectAnimator)
                {
                    if (freezeDistance > 0)
                    {
                        iceEffectAnimator.Play("Freeze");
                    }
                    else
                    {
                        iceEffectAnimator.Play("Chill");
                    }
                }
            }
            GetComponent<Rigidbody2D>().isKinematic = true;
            return true;
        }
        else if(prevFreezeDistance == 0 && freezeDistance > 0) // reset the animation just for fun
        {
            if (null != m_iceEffect)
            {
                m_iceEffect.SetActive(true);
                Animator iceEffectAnimator = m_iceEffect.GetComponent<Animator>();
                if (null != iceEffectAnimator)
                {
                    iceEffectAnimator.Play("Freeze");
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Always reports success: the freezer and its distance are kept, so the freeze can spread on,
    /// and the body is made kinematic; ice effects come only through FreezeBaseBlock.
    /// </summary>
    public override bool Freeze(StasisBlock freezer, int freezeDistance)
    {
        base.Freeze(freezer, freezeDistance);
        GetComponent<Rigidbody2D>().isKinematic = true;
        return true;
    }

    /// <summary>
    /// Hides the ice and releases the body only when base.Unfreeze reports success; otherwise the
    /// block stays kinematic.
    /// </summary>
    public override bool Unfreeze(StasisBlock freezer)
    {
        if (base.Unfreeze(freezer))
        {
            if (null != m_iceEffect)
            {
                m_iceEffect.SetActive(false);
            }
            GetComponent<Rigidbody2D>().isKinematic = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// m_currentVisual must exist and have a SpriteRenderer somewhere below it, because the first
    /// one found is tinted.
    /// </summary>
    public void SetFizziePowerupHighlight()
    {
        PowerUpInside = true;
        m_currentVisual.GetComponentInChildren<SpriteRenderer>().color = Color.green;
    }

    public void RemoveFizziePowerupHighlight()
    {
        PowerUpInside = false;
        m_currentVisual.GetComponentInChildren<SpriteRenderer>().color = Color.white;
    }
}
