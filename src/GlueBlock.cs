using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When activated, glues blocks that touch this one with hinge joints. Index i of m_targets and
/// m_joints refers to the same glued block. m_blobs gets an entry only when m_glueBlob is set.
/// </summary>
public class GlueBlock : TimedEffectBlock {

    // sound info
    public AudioSource BlobSplatSound;

    // our glue target(s)
    [SerializeField]
    private float m_wiggleRoom = 0.0f;
    [SerializeField]
    private GameObject m_glueBlob = null;
    private List<GameObject> m_targets = null;
    private List<HingeJoint2D> m_joints = null;
    private List<GameObject> m_blobs = null;

    //-------------------------------------------------------------------------
    protected override void Update() {
        base.Update();
        if (m_state == State.Warning) {
            // The second warning stage starts once the animation passes WarnTimeDelay. The flag
            // makes Angry play only once per warning.
            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= WarnTimeDelay
            && !WarnStage2Starts) {
                WarnStage2Starts = true;
                PlaySoundEffect(Angry, 1.0f);
            }
        }

    }

    //-------------------------------------------------------------------------
    public override void ApplyToBlock() {
        // no contacts
        m_targets = new List<GameObject>();
        m_joints = new List<HingeJoint2D>();
        m_blobs = new List<GameObject>();
    }

    //-------------------------------------------------------------------------
    protected override void Activate() {
        base.Activate();
        // GlueAllContacts goes through GlueToBlock, which ignores every block while m_state is
        // Inactive.
        GlueAllContacts();

        BlockBody blocky = GetComponent<BlockBody>();
        if (blocky != null) {
            if (blocky.GloopEffect != null)
                blocky.GloopEffect.SetActive(true);
        }
    }

    //-------------------------------------------------------------------------
    protected override void Reactivate() {
        // Only the base activation runs here. Current contacts are not glued, and the gloop effect
        // is not turned on.
        base.Activate();
    }

    //-------------------------------------------------------------------------
    protected override void Deactivate() {
        PlaySoundEffect(Sad, 1.0f);
        base.Deactivate();
        ReleaseGlue();
    }

    //-------------------------------------------------------------------------
    void OnBlockSelected(BlockBody block) {
        // if this is us, release all glue blocks
        BlockBody ourselves = GetComponent<BlockBody>();
        // Selecting this block frees every glued block. Selecting a glued block frees only that
        // block.
        if (block == ourselves) {
            ReleaseGlue();
        } else {
            // else, release this block if it is one of the glue targets
            int index = m_targets.IndexOf(block.gameObject);
            if (index != -1) {
                // Destroy takes effect at the end of the frame, but the list entries are removed
                // now, so the indices stay aligned.
                Destroy(m_joints[index]);
                // Blobs are made only with a blob prefab, so only then is there one at the index.
                if (m_glueBlob != null) { Destroy(m_blobs[index]); m_blobs.RemoveAt(index); }
                m_targets.RemoveAt(index);
                m_joints.RemoveAt(index);
            }
        }
    }

    //-------------------------------------------------------------------------
    public void        ReleaseGlue() {
        // release all glued blocks
        BlockBody blocky = GetComponent<BlockBody>();
        if (blocky != null) {
            if (blocky.GloopEffect != null)
                blocky.GloopEffect.SetActive(false);
        }

        foreach (var joint in m_joints) Destroy(joint);
        foreach (var blob in m_blobs) Destroy(blob);
        m_targets.Clear();
        m_joints.Clear();
        m_blobs.Clear();
    }

    //-------------------------------------------------------------------------
    void GlueToBlock(GameObject thatBlock, Vector2 hitPoint) {
        if (thatBlock == null)
            return;

        if (m_state == State.Inactive)
            return;

        // ignore if already glued
        if (m_targets.IndexOf(thatBlock) != -1)
            return;

        // get transforms
        Transform us = transform;
        Transform that = thatBlock.transform;

        // convert from hit point in world space to this blocks local space
        Vector3 thisContactPoint = us.InverseTransformPoint(hitPoint);
        Vector3 thatContactPoint = that.InverseTransformPoint(hitPoint);

        // create the limits for the newly created joint
        JointAngleLimits2D limits = new JointAngleLimits2D();
        limits.min = -m_wiggleRoom;
        limits.max = +m_wiggleRoom;

        // create and add a new joint
        HingeJoint2D newJoint = thatBlock.AddComponent<HingeJoint2D>();
        newJoint.connectedBody = GetComponent<Rigidbody2D>();
        newJoint.connectedAnchor = thisContactPoint;
        newJoint.anchor = thatContactPoint;
        newJoint.useLimits = true;
        newJoint.limits = limits;
        newJoint.enableCollision = true;
        m_joints.Add(newJoint);

        // attach a blob to the destination object
        if (m_glueBlob != null) {
            // A random angle from 0 to 360 degrees: Random.value times 2π radians, converted to
            // degrees.
            var rot = Quaternion.AngleAxis(Random.value * 2.0f * Mathf.PI * Mathf.Rad2Deg, Vector3.forward);
            var blobbie = Instantiate(m_glueBlob, hitPoint, rot) as GameObject;
            // Parenting makes the blob move with this block, and it is destroyed with it.
            blobbie.transform.parent = us;
            m_blobs.Add(blobbie);
        }

        // add to the targets
        m_targets.Add(thatBlock);
    }

    /// <summary>
    /// Frees that block as selecting it does: its own joint and blob go with their list entries.
    /// </summary>
    public void RemoveBlockFromGlue(BlockBody blockToRemove) {
        OnBlockSelected(blockToRemove);
    }

    //-------------------------------------------------------------------------
    void OnCollisionEnter2D(Collision2D coll) {
        // The static flag stops all new gluing level-wide, while existing joints stay.
        if (UseAllBlocksLevelOver.NoMoreSticking)
            return;

        GlueToBlock(coll.gameObject, coll.contacts[0].point);
    }

    //-------------------------------------------------------------------------
    protected override void OnTapped() {
        base.OnTapped();
        PlaySoundEffect(Happy, 1.0f);
    }

    //-------------------------------------------------------------------------
    protected override void OnActivated(AlienPowerController power) {
        base.OnActivated(power);
        PlaySoundEffect(Happy, 1.0f);
    }

    //-------------------------------------------------------------------------
    void GlueAllContacts() {
        // Releasing the old glue first lets blocks glued before be glued again, with the three
        // lists kept in step.
        ReleaseGlue();
        BlockBody us = GetComponent<BlockBody>();
        foreach (var contact in us.contacts) {
            if (contact.go != null)
                GlueToBlock(contact.go, transform.TransformPoint(contact.contact));
        }
    }
    private void PlaySplatSound() {
        if (BlobSplatSound != null)
            SoundManager.Instance.PlaySoundOnce(BlobSplatSound, 1.0f);
        else
            Debug.Log("Errors, no sound is setup for " + name);
    }
}
