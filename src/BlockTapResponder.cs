using UnityEngine;

// a wee bit hacky, but allows us to have child objects responding to taps without disambiguating taps for blocks
// and for other child objects (like conveyors and static stasis's we need this)
public class BlockTapResponder : InputResponder
{
	private BlockBody m_block;

    void Start()
    {
		m_block = GetComponent<BlockBody>();
	}

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        // Once NoMoreSticking is set, every tap passes through untouched.
        if (UseAllBlocksLevelOver.NoMoreSticking)
        {
            return InputPassing.Pass;
        }

        // Otherwise a live block in placement mode, with the game unpaused, consumes the tap and
        // sends OnTapped to its own object.
        if (m_block.isLive && !SingletonBehaviour<GamePause>.instance.isPaused && ControlMode.current is PlacementMode)
        {
            gameObject.SendMessage("OnTapped", m_block);
            return InputPassing.Consume;
        }
        return InputPassing.Pass;
    }
}
