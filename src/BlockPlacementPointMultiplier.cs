/*
 * Holds a placement score multiplier. On Start, it asks a BlockPlacementPoints on the same object,
 * if there is one, to recalculate its score.
 */
using UnityEngine;

public class BlockPlacementPointMultiplier : MonoBehaviour
{
    [SerializeField]
    private float m_multiplier = 1f;

    // Use this for initialization
    void Start()
    {
        BlockPlacementPoints bpp = GetComponent<BlockPlacementPoints>();
        if (bpp != null)
        {
            bpp.CalculateScore();
        }
    }

    public float multiplier
    {
        get
        {
            return m_multiplier;
        }
    }
}
