using UnityEngine;

/// <summary>
/// Marks where the held block is: while PlacementMode holds a block the cursor follows it, and
/// the CANadaArm reaches for the cursor.
/// </summary>
public class PlacementCursor : MonoBehaviour
{
    private BlockBody m_block;

    void OnCursorActive(BlockBody block)
    {
        m_block = block;
    }

    void OnCursorInactive()
    {
        m_block = null;
    }

    void LateUpdate()
    {
        if (m_block != null)
        {
            Vector3 target = m_block.transform.position;
            transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
    }
}
