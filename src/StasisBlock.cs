/*
 * Timed alien block that freezes the blocks around it and marks its contacts with frozen-blob
 * effects. Freezing spreads outward through Freeze, with each step lowering the remaining
 * distance. Every frozen block is recorded so RemoveStasis can release it when this block
 * deactivates or is destroyed. ApplyToBlock must run before activation, since it creates the lists
 * the other methods use.
 */
using UnityEngine;
using System.Collections.Generic;

public class StasisBlock : TimedEffectBlock
{

    [SerializeField]
    private int m_freezeDistance = 2;

	public GameObject FrozenBlobEffect;

    private List<Freezable> m_affected;

	private List<GameObject> FrozenBlobs;

	protected override void Update()
	{
		base.Update();

		if ( m_state == State.Warning )
		{
			if(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f && !WarnStage2Starts)
			{
				WarnStage2Starts = true;
			}
		}
	}

    public override void ApplyToBlock()
    {
        base.ApplyToBlock();

        m_affected = new List<Freezable>();

		FrozenBlobs = new List<GameObject>();
    }

    protected override void Activate()
    {
		// This is checked before base.Activate changes the state, so the activation sound plays
		// only when leaving Inactive.
		if ( m_state == State.Inactive )
		{
			PlaySoundEffect(PowerActivate);
		}

        base.Activate();
        ApplyStasis();
    }

    private void ApplyStasis()
    {
        GetComponent<BlockBody>().FreezeBaseBlock(this, m_freezeDistance);
    }

    public bool Freeze(Freezable source, Freezable target)
    {
        if (!isActive)
        {
            return false;
        }

        // Example: with m_freezeDistance 2, the base block's neighbours get 1 and theirs get 0,
        // which stops the spread. The list keeps any block from being frozen twice.
        if (source.freezeDistance > 0 && !m_affected.Contains(target))
        {
            target.Freeze(this, source.freezeDistance - 1);
            m_affected.Add(target);
            return true;
        }
        return false;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if(UseAllBlocksLevelOver.NoMoreSticking)
        {
            return;
        }      

        // Blobs spawn while the block is Active or Warning, at the first contact point.
        if (m_state != State.Inactive)
	{
		FreezeToBlock(coll.gameObject, coll.contacts[0].point);
        }
    }

	private void FreezeToBlock(GameObject thatBlock, Vector2 hitPoint)
	{
		GameObject FrozenBlob = Instantiate(FrozenBlobEffect, hitPoint, Quaternion.identity) as GameObject;
		FrozenBlobs.Add(FrozenBlob);
	}

    protected override void Deactivate()
    {
        base.Deactivate();

		PlaySoundEffect(Sad);

        RemoveStasis();
    }

    public void RemoveStasis()
    {
		foreach (GameObject FrozenBlob in FrozenBlobs)
		{
			Destroy(FrozenBlob);
		}
		FrozenBlobs.Clear();

        GetComponent<BlockBody>().Unfreeze(this);

        foreach (Freezable b in m_affected)
        {
            // Skips entries whose objects have since been destroyed.
            if (null != b)
            {
                b.Unfreeze(this);
            }
        }
        m_affected.Clear();
    }

    // A stasis block destroyed while it holds blocks (wrecked, say) lets them go.
    private void OnDestroy()
    {
        if (null != m_affected)
        {
            RemoveStasis();
        }
    }

    protected override void OnTapped()
    {
        base.OnTapped();
		PlaySoundEffect(Happy);
    }

	protected override void Warn()
	{
		base.Warn();

		PlaySoundEffect(Angry, AngryVolume);
	}

	protected override void OnActivated(AlienPowerController power)
	{
		base.OnActivated(power);

		PlaySoundEffect(Happy);
	}
}
