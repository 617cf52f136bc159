/*
 * Trigger zone that upgrades a block once the block has stayed inside for a minimum time. Entering
 * blocks are queued in m_blocks and counted in m_numCollecting. One block at a time is current,
 * with StartCollecting and StopCollecting bracketing it, and collection passes to a queued block
 * when the current one leaves or is destroyed. OnTriggerStay2D checks the elapsed time. On success
 * it upgrades and tints the block, calls FinishCollecting and then Collected, adds points,
 * disables the collider and clears the queue. Collected also reveals and slides in the zones in
 * m_activateOnCollect, which Awake hid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AnyInsideBonusZone : MonoBehaviour
{
    /// <summary>
    /// Tracking record for each block inside the zone. Time is when the block's current collection
    /// timer began.
    /// </summary>
    private class BlockEntry
    {
        public float Time;
        public bool Collected;
        public BlockBody Block;
    }

    [SerializeField]
    private int m_bonusPoints = 0;
    [SerializeField]
    private float m_minTime = 0f;
    [SerializeField]
    private bool m_collectable = false;
    [SerializeField]
    private int m_collectPoints = 0;
    [SerializeField]
    private GameObject m_root = null;

    public BlockType visualType = BlockType.Upgraded;
    public Color visualTint = Color.green;
    public BlockBehaviour m_behaviour = null;

    [SerializeField]
    private float m_bonusMultiplier = 1f; // allows bonus grid blocks to be worth more points than regular blocks
    /// <summary>
    /// Once true, all three trigger callbacks return immediately.
    /// </summary>
    protected bool _IsDone = false;

    [SerializeField]
    private List<AnyInsideBonusZone> m_activateOnCollect = new List<AnyInsideBonusZone>();
    private List<BlockEntry> m_blocks = new List<BlockEntry>();
    /// <summary>
    /// Count of uncollected blocks inside the zone. isCollecting needs it above zero and also needs
    /// a current block.
    /// </summary>
    private int m_numCollecting = 0;
    protected BlockBody m_curCollecting = null;
    protected bool m_collected = false;
    public AlienPowerTubeController tubeController { get; set; }

    public List<AnyInsideBonusZone> ActivateOnCollect { get { return m_activateOnCollect; } set { m_activateOnCollect = value; } }
    public float bonusMultiplier { get { return m_bonusMultiplier; } }
    public int bonusPoints { get { return m_bonusPoints; } }
    public int points { get { return m_collectPoints; } }
    public bool collectable { get { return m_collectable; } set { m_collectable = value; } }
    public bool isCollecting { get { return m_numCollecting > 0 && m_curCollecting != null; } }
    public float minCollectTime { get { return m_minTime; } set { m_minTime = value; } }
    /// <summary>
    /// True once a BlockBody exists on this object or any ancestor, as after a subclass reparents
    /// the zone onto a block.
    /// </summary>
    public bool isCollected { get { return GetComponentInParent<BlockBody>() != null; } }

    protected virtual void Awake()
    {
        // Hides every chained zone recursively at start, so those zones appear only when Collected
        // activates them.
        DisableSpawners();
    }

    // mostly adapted from CollectionLevelController.TriggerPad
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_IsDone)
            return;

        BlockBody block = other.GetComponent<BlockBody>();

        // Only live blocks that are not yet upgraded are tracked. Entries are added even when the
        // zone is not collectable.
        if (block && block.isUpgraded == false && block.isLive == true)
        {
            BlockEntry entry = new BlockEntry
            {
                Time = Time.time,
                Block = block,
                Collected = false
            };

            // Collection starts at once only when no block is counted yet; later arrivals wait in
            // the list.
            if (m_collectable && block.isCollecting == false && m_numCollecting == 0)
            {
                m_curCollecting = block;
                StartCollecting(block);
            }
            m_numCollecting++;

            m_blocks.Add(entry);
        }
    }

    protected virtual void StartCollecting(BlockBody block)
    {
        block.StartCollecting();
    }

    protected virtual void StopCollecting(BlockBody block)
    {
        block.CancelCollecting();
    }

    protected virtual void FinishCollecting(BlockBody block)
    {
    }

    // mostly adapted from CollectionLevelController.TriggerPad
    private void OnTriggerExit2D(Collider2D other)
    {
        if (_IsDone)
            return;

        BlockBody block = other.GetComponent<BlockBody>();

        // Ignores blocks that never received an entry.
        if (block && m_blocks.Find(b => b.Block == block) != null)
        {
            BlockEntry entry = m_blocks.Find(b => b.Block == block);
            if (entry.Collected == false && m_collectable)
                m_numCollecting--;

            if (m_curCollecting == entry.Block)
            {
                StopCollecting(block);
                m_curCollecting = null;
            }

            m_blocks.Remove(entry);

            // Promotes the first uncollected queued entry and restarts its timer, so a waiting
            // block needs the full m_minTime from the moment it becomes current.
            if (m_blocks.Count > 0 && m_curCollecting == null)
            {
                for (int i = 0; i < m_blocks.Count; i++)
                {
                    if (m_blocks[i].Collected == false)
                    {
                        m_curCollecting = m_blocks[i].Block;
                        m_blocks[i].Time = Time.time;
                        StartCollecting(m_curCollecting);
                        break;
                    }
                    else
                    {
                        m_blocks.Remove(m_blocks[i]);
                    }
                }
            }
        }
    }
    // END ADAPTED CODE

    private void OnTriggerStay2D(Collider2D other)
    {
        if (_IsDone)
            return;

        if (m_collectable == false)
            return;

        BlockBody block = other.gameObject.GetComponent<BlockBody>();

        if (block != null)
        {

            // An upgraded block cannot be collected again. If it was the current block, its
            // collection is cancelled.
            if (block.isUpgraded == true)
            {
                if (block == m_curCollecting)
                {
                    StopCollecting(block);
                    m_curCollecting = null;
                }
                return;
            }

            if (m_curCollecting == block)
            {
                BlockEntry entry = m_blocks.FirstOrDefault(b => b.Block == block);

                // For example, with m_minTime 2 and an entry time of 10, the block completes on
                // the first stay callback at Time.time 12 or later.
                if (Time.time - entry.Time >= m_minTime && m_collectable)
                {
                    block = entry.Block.GetComponent<BlockBody>();
                    // The block is upgraded and tinted before FinishCollecting and Collected run,
                    // so subclasses see the upgraded block.
                    block.UpgradeBlock(visualType);
                    if (null != m_behaviour)
                        block.SetBehaviour(m_behaviour);

                    BlockTintedSprite[] sprites = block.GetComponentsInChildren<BlockTintedSprite>();
                    foreach (BlockTintedSprite spr in sprites)
                    {
                        spr.sprite.color = visualTint;
                    }

                    FinishCollecting(block);
                    Collected(block);
                    SingletonBehaviour<LevelScore>.instance.UpdateScore(m_collectPoints);
                    entry.Collected = true;

                    // Disabling the collider stops further trigger callbacks, which makes
                    // collection one-shot. The queue is cleared only after the level controller is
                    // notified.
                    GetComponent<Collider2D>().enabled = false;

                    // Hmmm... It's probably better to convert this class into a base class then have a
                    // specialized class for stuff that you collect from a CatchModeLevelMgr like the
                    // ShinyObject stuff.
                    var catchModeLevelMgr = FindObjectOfType<CollectionLevelController>();
                    if (null != catchModeLevelMgr)
                    {
                        catchModeLevelMgr.Collected(this);
                    }
                    m_numCollecting = 0;
                    m_blocks.Clear();
                } // end entry.time check.
            }
            else
            {
                // Covers a tracked block whose turn comes while no block is current. Its entry
                // time is not reset, so time already spent inside counts toward m_minTime.
                if (m_curCollecting == null) // start collecting someone else if started while m_curCollecting was null
                {
                    BlockEntry entry = m_blocks.FirstOrDefault(b => b.Block == block && !b.Block.isCollecting); // don't care about block time, just start collecting
                    if (entry != null)
                    {
                        m_curCollecting = block;
                        StartCollecting(block);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the destroyed block's entry. If that block was current, collection passes to the first
    /// remaining entry with a fresh timer.
    /// </summary>
    private void OnBlockDestroyed(BlockBody block)
    {
        BlockEntry entry = m_blocks.Find(b => b.Block == block);
        if (entry != null)
        {
            if (entry.Collected == false && m_collectable)
                m_numCollecting--;
            m_blocks.Remove(entry);
            if (m_curCollecting == entry.Block)
            {
                StopCollecting(m_curCollecting);
                m_curCollecting = null;
                if (m_blocks.Count > 0)
                {
                    m_curCollecting = m_blocks.First().Block;
                    m_blocks.First().Time = Time.time;
                    StartCollecting(m_curCollecting);
                }
            }
        }
    }

    /// <summary>
    /// Tracking is cleared, and any current block stops collecting.
    /// </summary>
    public void TriggerOff()
    {
        if (m_curCollecting != null)
        {
            StopCollecting(m_curCollecting);
            m_curCollecting = null;
        }
        m_numCollecting = 0;
        m_blocks.Clear();
    }

    /// <summary>
    /// Marks the zone collected, which also stops gizmo drawing, and removes any DestroyTimer or
    /// TextDestroyTimer. It then broadcasts OnCollected and activates and animates in each chained
    /// zone.
    /// </summary>
    protected virtual void Collected(BlockBody block)
    {
        m_collected = true;
        DestroyTimer dt = GetComponent<DestroyTimer>();
        if (dt != null)
            Destroy(dt);

        TextDestroyTimer tdt = GetComponent<TextDestroyTimer>();
        if (tdt != null)
            Destroy(tdt);

        SendMessage("OnCollected", block, SendMessageOptions.DontRequireReceiver);
        foreach (AnyInsideBonusZone p in m_activateOnCollect)
        {
            p.gameObject.SetActive(true);
            StartCoroutine(MoveCollectable(p, 0.5f));
        }
    }

    /// <summary>
    /// Slides c from this zone's position to c's own starting position over time seconds, with c's
    /// collider off, then snaps c to the end and re-enables the collider. For example, with time
    /// 0.5 and 0.1-second frames, c is placed at t = 0 to 0.4 before the final snap.
    /// </summary>
    private IEnumerator MoveCollectable(AnyInsideBonusZone c, float time)
    {
        Vector3 endPos = c.transform.position;
        Vector3 startPos = transform.position;

        c.GetComponent<Collider2D>().enabled = false;

        float t = 0f;
        while (t < time)
        {
            c.transform.position = Vector3.Lerp(startPos, endPos, t / time);
            yield return null;
            t += Time.deltaTime;
        }

        c.transform.position = new Vector3(endPos.x, endPos.y, endPos.z);
        c.GetComponent<Collider2D>().enabled = true;

    }

    public void DisableSpawners()
    {
        foreach (AnyInsideBonusZone c in m_activateOnCollect)
        {
            c.DisableSpawners();
            c.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Editor view only. For each chained zone, draws a translucent green bar from this zone to
    /// that zone and a sphere one unit along that direction.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (m_collected == false)
        {
            foreach (AnyInsideBonusZone tri in m_activateOnCollect)
            {
                Vector3 dir = tri.transform.position - transform.position;
                Vector3 center = dir * .5f + transform.position;
                Quaternion rot = Quaternion.FromToRotation(Vector3.up, dir.normalized);
                Vector3 scale = new Vector3(.5f, dir.magnitude, 1);
                Gizmos.color = new Color(0, 1, 0, .5f);
                Gizmos.matrix = Matrix4x4.TRS(center, rot, scale);
                Gizmos.DrawCube(Vector3.zero, Vector3.one);
                Gizmos.matrix = Matrix4x4.identity;
                Gizmos.DrawSphere(transform.position + dir.normalized * 1, 0.5f);
            }
        }
    }
}
