/*
 * Sends OnTapped, with the ancestor BlockBody, to the object of the nearest ancestor
 * BaseBlockEffect. It consumes the touch only when that block is live, the game is not paused and
 * placement mode is active.
 */
using UnityEngine;

public class BlockTapForwarder : InputResponder
{
    private GameObject m_target;
    private BlockBody m_block;

    void Start()
    {
        m_block = this.FindComponentInAncestor<BlockBody>();
        m_target = this.FindComponentInAncestor<BaseBlockEffect>().gameObject;
    }

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        if (m_block.isLive && !SingletonBehaviour<GamePause>.instance.isPaused && ControlMode.current is PlacementMode)
        {
            m_target.SendMessage("OnTapped", m_block);
            return InputPassing.Consume;
        }
        return InputPassing.Pass;
    }
}
