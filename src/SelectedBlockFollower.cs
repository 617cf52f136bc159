using UnityEngine;

/// <summary>
/// Follows the selected block: the tractor beam runs from this object to the block.
/// </summary>
public class SelectedBlockFollower : MonoBehaviour
{
    private BlockBody m_block;

    public Vector3 tractorBeamRoot
    {
        get { return transform.position; }
    }

    public Vector3 tractorBeamTarget
    {
        get { return m_block != null ? m_block.transform.position : transform.position; }
    }

    void OnBlockSelected(BlockBody block)
    {
        m_block = block;
    }

    void OnBlockDeselected()
    {
        m_block = null;
    }
}
