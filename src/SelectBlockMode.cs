/*
 * Base mode for choosing one block as the target of the active Ability. Enabling it records the
 * current mode and highlights every block CanAffectBlock accepts. A touch on such a block in
 * m_selectLayer calls BlockSelected, which uses the ability, and Disable then re-enables the
 * recorded mode.
 */
using UnityEngine;

public abstract class SelectBlockMode : ControlMode
{
    [SerializeField]
    protected LayerMask m_selectLayer;

    ControlMode m_prevControlMode;

    protected override void OnEnable()
    {
        // The current mode is recorded before base.OnEnable runs.
        m_prevControlMode = current;
        base.OnEnable();
        HilightBlocks(CanAffectBlock);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveHilights();
    }

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        Collider2D collider = Physics2D.OverlapPoint(touch.worldPosition, m_selectLayer.value);
        if (collider != null)
        {
            BlockBody block = collider.GetComponent<BlockBody>();
            if (block != null && CanAffectBlock(block))
            {
                BlockSelected(touch, block);
            }
        }
        // Every touch is consumed, even one that misses a block.
        return InputPassing.Consume;
    }

    public void Disable()
    {
        // m_prevControlMode is cleared, so each Disable needs a prior OnEnable.
        m_prevControlMode.enabled = true;
        m_prevControlMode = null;
    }

    public override bool Cancel()
    {
        Ability.activeAbility.Cancel();
        Disable();
        return true;
    }

    protected virtual void BlockSelected(InputTouch touch, BlockBody block)
    {
        Ability.activeAbility.Use();
        Disable();
    }
}
