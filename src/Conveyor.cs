/*
 * Manages a row of ConveyorSlot objects in which the last slot holds a preview bottle and the
 * others hold blocks the player can pick. FillStartingBlocks activates pooled BlockBody objects
 * and tweens them into empty slots. TransferBlockUnder hands a tapped block to a new parent and
 * records its slot. Afterwards either ReturnBlockToEmptiedSlot tweens the block back, or
 * FillEmptiedSlot shifts the preview block into the gap and refills the preview from the pool.
 * m_state allows grabs only in Waiting, m_emptiedSlot links a grab to the later return or refill,
 * and the shift tween's Values dictionaries are shared by every shift move.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Conveyor : MonoBehaviour
{
    /// <summary>
    /// Only Initializing, Waiting, BlockReturning and FillingEmptySlot are ever set here, and
    /// Waiting is the one state that allows a grab; SelectCrate is only read by isSelectingCrates.
    /// </summary>
    private enum State
    {
        Initializing,
        Waiting,
        BlockReturning,
        FillingEmptySlot,
        ShowCrates,
        SelectCrate,
        OpenCrate,
        CloseCrates
    }

    public Transform ConveyorBaseObject;
    public AudioSource PutBackSound;
    public AudioSource TakeOutSound;
    [SerializeField]
    private GameObject[] m_crates;
    [SerializeField]
    private List<ConveyorSlot> m_slots;
    [SerializeField]
    [ReactionField]
    private Object m_returnReaction;
    [SerializeField]
    private iTweenEvent m_returnMoveTo;
    [SerializeField]
    [ReactionField]
    private Object m_shiftReaction;
    [SerializeField]
    private iTweenEvent m_shiftMoveTo;
    [SerializeField]
    private iTweenEvent m_shiftScaleTo;
    private bool _FirstDraw = false;
    private bool _DoneIntro = false;

    public bool FirstDraw { get { return _FirstDraw; } }
    public bool DoneIntro { get { return _DoneIntro; } }

    [SerializeField]
    private int m_emptiedSlot = -1;
    private State m_state = State.Waiting;
    private AlienPowerTubeController[] m_tubes;
    /// <summary>
    /// Counts nested freeze requests rather than holding a single flag.
    /// </summary>
    private int m_frozen = 0;
    private bool m_blocksHidden = false;
    private bool firstRun = true;

    /// <summary>
    /// Looked up once on first access and then cached, so tubes created afterwards are not
    /// included.
    /// </summary>
    AlienPowerTubeController[] tubes
    {
        get
        {
            if (m_tubes == null)
            {
                m_tubes = FindObjectsOfType(typeof(AlienPowerTubeController)) as AlienPowerTubeController[];
            }
            return m_tubes;
        }
    }

    public List<ConveyorSlot> conveyorSlots
    {
        get { return m_slots; }
    }

    public bool disableBlockReturn { get; set; }

    public bool frozen
    {
        get { return m_frozen > 0; }
        // Each true adds one and each false removes one; only when the count lands on exactly zero
        // does the conveyor resume, refilling the grabbed slot if a block is out or running the
        // starting fill otherwise. Example: true, true, false leaves the count at 1, so nothing
        // refills until a second false. Every set passes the resulting frozen value to all cached
        // tubes.
        set
        {
            if (value)
                m_frozen++;
            else
                m_frozen--;

            if (m_frozen == 0)
            {
                if (hasBlockInPlay)
                {
                    FillEmptiedSlot();
                }
                else
                {
                    StartCoroutine(FillStartingBlocks());
                }
            }

            foreach (var tube in tubes)
                tube.Freeze(frozen);
        }
    }

    public bool hasBlockInPlay
    {
        get
        {
            return m_emptiedSlot != -1;
        }
    }

    public bool isSelectingCrates
    {
        get { return m_state == State.SelectCrate; }
    }

    void Awake()
    {
        // Because m_slots.Last() is treated as the preview slot everywhere else, dropping inactive
        // slots here changes which slot that is and what the fill counts use.
        m_emptiedSlot = -1;

        // remove any slots that aren't available on our device/platform
        m_slots.RemoveAll(s => !(s.gameObject.activeInHierarchy));
    }

    void Start()
    {
        // If frozen at this point, the starting fill is left to the frozen setter once the count
        // returns to zero.
        if (!frozen)
        {
            StartCoroutine(FillStartingBlocks());
        }
    }

    ConveyorSlot FindEmptySlot()
    {
        // Returns the lowest-index slot without a block, which can be the preview slot when that
        // one is empty.
        return m_slots.Find(s => s.block == null);
    }

    public Sprite GetPreviewSlotBottle()
    {
        // Null when the preview slot is empty; otherwise the sprite of the first SpriteRenderer in
        // the block's hierarchy.
        if (m_slots.Last().block == null) return null;
        return m_slots.Last().block.GetComponentInChildren<SpriteRenderer>().sprite;
    }

    /// <summary>
    /// Does nothing when the pool is empty or the preview slot is full. The block is inserted before the tween starts, so the
    /// preview slot counts as filled at once.
    /// </summary>
    void FillPreviewSlot()
    {
        if (BlockBody.inactiveCount == 0 || m_slots.Last().block != null)
            return;

        var moveToValues = m_shiftMoveTo.Values;
        var scaleToValues = m_shiftScaleTo.Values;

        var block = BlockBody.ActivateNextInactive();

        if (null != block)
        {
            var previewSlot = m_slots.Last();
            previewSlot.InsertBlock(block);

            block.transform.position = previewSlot.transform.position - new Vector3(0, 0, 0);

            moveToValues["position"] = previewSlot.transform.position;
            scaleToValues["scale"] = previewSlot.GetScaleForBlock(block);
            ReactionPlayer.Play(m_shiftReaction, block.gameObject, this);

        }
    }

    public void AddNewBottles()
    {
        StartCoroutine(FillStartingBlocks());
    }

    IEnumerator FillStartingBlocks()
    {
        // Only the first call waits: it polls every 0.2 s while the level is still loading, then
        // pauses 1.5 s when powerups are off or does a zero-second wait when they are on.
        if (firstRun)
        {
            firstRun = false;
            while ((UseAllBlocksLevelOver.StillLoading))
            {
                yield return new WaitForSeconds(.2f);
            }
            if (!StoreData.IsPowerupsEnabled())
            {
                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(0);
            }
        }
        _DoneIntro = true;

        // A fill already in progress keeps the state at Initializing, so a second call exits here
        // instead of filling the same slots twice.
        if (m_state == State.Initializing) yield break;
        SetState(State.Initializing);
            var moveToValues = m_shiftMoveTo.Values;
            var scaleToValues = m_shiftScaleTo.Values;

            // One slot is held back for the preview. Example: 4 slots and 10 pooled blocks give
            // min(3, 10) = 3 fills; 4 slots and 2 pooled blocks give 2.
            var count = Mathf.Min(m_slots.Count - 1, BlockBody.inactiveCount);

            for (var iStep = 0; iStep < count; ++iStep)
            {
                var emptySlot = FindEmptySlot();

                if (null != emptySlot)
                {
                    var block = BlockBody.ActivateNextInactive();

                    if (null != block)
                    {
                        // Subtracting a negative y starts the block 3 units above the slot, and
                        // the shift tween then moves it down onto the slot position.
                        block.transform.position = emptySlot.transform.position - new Vector3(0, -3, 0);
                        block.transform.localScale = emptySlot.GetScaleForBlock(block);

                        moveToValues["position"] = emptySlot.transform.position;
                        scaleToValues["scale"] = emptySlot.GetScaleForBlock(block);
                        // Each tween is awaited before the slot takes the block, so blocks arrive
                        // one after another.
                        yield return StartCoroutine(ReactionPlayer.PlayAndWait(m_shiftReaction, block.gameObject, this));

                        emptySlot.InsertBlock(block);
                        emptySlot.SetTrigger("Filled");
                    // Without powerups every filled slot gets its beam; with powerups only slots 0
                    // and 1 are lit after the loop, which needs at least two slots.
                    if (!StoreData.IsPowerupsEnabled())
                    {
                        emptySlot.TurnOnBeam(true);
                    }
                }
                }
            }
        FillPreviewSlot();
        if (StoreData.IsPowerupsEnabled())
        {
            m_slots[0].TurnOnBeam(true);
            m_slots[1].TurnOnBeam(true);
        }

        SetState(State.Waiting);
    }

	public bool PlayerTappingOnBlock(Vector3 point){
		// Normally the last slot is skipped; with exactly three slots the loop covers all three.
		int maxSlots = m_slots.Count - 1;
		if (m_slots.Count == 3) {
			maxSlots = m_slots.Count;
		}
		// check if the player is tapping into a valid slot
		// ignore the last one -- it's for the preview bottle
		for (var iSlot = 0; iSlot < maxSlots; ++iSlot)
		{
			var slot = m_slots[iSlot];

			var block = slot.block;

			// A slot matches when the point lies on its block's collider, or inside the slot's
			// bounds while it holds a block, so an empty slot never matches. Unlike
			// TransferBlockUnder this ignores m_state and readyToGrab.
			if (((null == block) || (!block.GetComponent<Collider2D>().OverlapPoint(point)))
				&& (!slot.bounds.Contains(point) || slot.block == null))
			{
				continue;
			}
			return true;
		}
		return false;
	}

    public BlockBody TransferBlockUnder(Vector3 point, Transform newParent)
    {
        // Grabs are refused while initializing, filling or returning a block.
        if (m_state != State.Waiting)
            return null;
		int maxSlots = m_slots.Count - 1;
		if (m_slots.Count == 3) {
			maxSlots = m_slots.Count;
		}
        // check if the player is tapping into a valid slot
        // ignore the last one -- it's for the preview bottle
for (var iSlot = 0; iSlot < (maxSlots); ++iSlot)
        {
            var slot = m_slots[iSlot];

            var block = slot.block;

            // A point inside an empty slot's bounds passes this test but fails the block check
            // below, so the loop moves on to the next slot.
            if (((null == block) || (!block.GetComponent<Collider2D>().OverlapPoint(point)))
                && (!slot.bounds.Contains(point)))
            {
                continue;
            }

            // readyToGrab stays false for 0.5 s after each insert, so a block that is still
            // landing cannot be taken.
            if (block != null && slot.readyToGrab == true)
            {
                // The base object is moved to 3 units above the grabbed block.
                ConveyorBaseObject.position = new Vector3(block.transform.position.x, block.transform.position.y + 3, block.transform.position.z);
                slot.TurnBeamLightOff();
                slot.TransferBlock(newParent);
                // Recording the index makes hasBlockInPlay true and is what the return and refill
                // paths read.
                m_emptiedSlot = iSlot;
                SoundManager.Instance.PlaySoundOnce(TakeOutSound, 1.0f);
                return block;
            }
        }

        return null;
    }

  /// <summary>
  /// Requires a preceding grab so that m_emptiedSlot still holds the slot index. The slot only
  /// takes the block in OnReturnBlockComplete after the tween, and the BlockReturning state keeps
  /// grabs out until then.
  /// </summary>
  public void ReturnBlockToEmptiedSlot(BlockBody block)
    {
        SoundManager.Instance.PlaySoundOnce(PutBackSound, 1.0f);
        _FirstDraw = false;
        block.SetLayer("Dock");
        var emptySlotTransform = m_slots[m_emptiedSlot].transform;
        m_slots[m_emptiedSlot].SetTrigger("Returned");
        m_slots[m_emptiedSlot].TurnOnBeam(true);

        var moveToValues = m_returnMoveTo.Values;
        moveToValues["position"] = emptySlotTransform.position;
       ReactionPlayer.Play(m_returnReaction, block.gameObject, this, OnReturnBlockComplete);
        SetState(State.BlockReturning);
    }

    void OnReturnBlockComplete(GameObject target)
    {
        var block = target.GetComponent<BlockBody>();
        block.ReturnToQueue();

        m_slots[m_emptiedSlot].InsertBlock(block);

        // Clearing the index makes hasBlockInPlay false again.
        m_emptiedSlot = -1;
        SetState(State.Waiting);
    }

    public void FillEmptiedSlot()
    {
        StartCoroutine(FillSlot());
    }

    IEnumerator FillSlot()
    {
        SetState(State.FillingEmptySlot);
        // Cleared first, so hasBlockInPlay is already false throughout the refill.
        m_emptiedSlot = -1;
        var moveToValues = m_shiftMoveTo.Values;
        var scaleToValues = m_shiftScaleTo.Values;

        var emptySlot = FindEmptySlot();

        if (null != emptySlot)
        {
            var previewSlot = m_slots.Last();

            // With no preview block there is nothing to shift; the empty slot only gets its Empty
            // trigger.
            if (previewSlot.block == null)
            {
                SetState(State.Waiting);
                emptySlot.SetTrigger("Empty");
                yield break;
            }

            emptySlot.TurnOnBeam(true);
            
            var block = previewSlot.block;
            // Detaching the preview block to the conveyor empties the preview slot, which lets
            // FillPreviewSlot below fill it.
            previewSlot.TransferBlock(transform);
            moveToValues["position"] = previewSlot.transform.position - new Vector3(0, -3, 0);
            scaleToValues["scale"] = previewSlot.GetScaleForBlock(block);
            ReactionPlayer.Play(m_shiftReaction, block.gameObject, this);

            // InsertBlock parents the block to the empty slot at local zero; the block is then
            // placed 3 units above and tweened in local space back to zero, which slides it down
            // into the slot.
            emptySlot.InsertBlock(block);

            block.transform.position = emptySlot.transform.position - new Vector3(0, -3, 0);
            moveToValues["position"] = Vector3.zero;
            moveToValues["islocal"] = true;
            scaleToValues["scale"] = emptySlot.GetScaleForBlock(block);
            ReactionPlayer.Play(m_shiftReaction, block.gameObject, this);
            // Reset because the same Values dictionary drives every later shift tween.
            moveToValues["islocal"] = false;
        }

        FillPreviewSlot();

        SetState(State.Waiting);
    }

    public void HideBlocks()
    {
        if (m_blocksHidden)
            return;

        SetBlockState(true);
    }

    public void ShowBlocks()
    {
        if (!m_blocksHidden)
            return;

        SetBlockState(false);
    }

    /// <summary>
    /// Hiding reaches only blocks sitting in slots, while showing reaches every BlockBody under the
    /// root object, including one that has been taken out.
    /// </summary>
    void SetBlockState(bool hidden)
    {
        m_blocksHidden = hidden;

        if (hidden)
        {
            foreach (var slot in m_slots)
            {
                if (null != slot.block)
                    slot.block.BroadcastMessage("OnBlockHide", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (var block in transform.root.GetComponentsInChildren<BlockBody>())
            {
                block.BroadcastMessage("OnBlockShow", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnBlockSelected()
    {

        // The slot recorded by the last grab gets Selected and sets FirstDraw; every other slot,
        // the preview included, gets NotSelected.
        for (int i = 0; i < m_slots.Count; ++i)
        {
            if (m_emptiedSlot == i)
            {
                _FirstDraw = true;
                m_slots[i].SetTrigger("Selected");
            }
            else
            {
                m_slots[i].SetTrigger("NotSelected");
            }
        }

        HideBlocks();
    }

    void OnBlockDropped()
    {
        ShowBlocks();
    }

    void OnBlockReturned()
    {

        // Each slot's animators are reset to Filled or Empty according to whether it currently
        // holds a block.
        for (int i = 0; i < m_slots.Count; ++i)
        {
            if (m_slots[i].block != null)
            {
                m_slots[i].SetTrigger("Filled");
            }
            else
            {
               m_slots[i].SetTrigger("Empty");
            }
        }
        ShowBlocks();
    }

    void SetState(State state)
    {
        m_state = state;
    }
}
