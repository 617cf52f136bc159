using UnityEngine;

/// <summary>
/// The points a block earns when it is placed: its base points times the sibling
/// BlockPlacementPointMultiplier and the bonus multiplier, plus the bonus points. They go to the
/// level's score when the block is dropped, and show as floating text where a text pool exists.
/// </summary>
public class BlockPlacementPoints : MonoBehaviour
{
    [SerializeField]
    private int m_basePoints = 100;

    private float m_bonusMultiplier = 1f;
    private int m_bonusPoints;
    private int m_score;

    public int score
    {
        get { return m_score; }
    }

    void Start()
    {
        CalculateScore();
    }

    public void CalculateScore()
    {
        BlockPlacementPointMultiplier multiplier = GetComponent<BlockPlacementPointMultiplier>();
        float scale = multiplier != null ? multiplier.multiplier : 1f;
        m_score = Mathf.RoundToInt(m_basePoints * scale * m_bonusMultiplier) + m_bonusPoints;
    }

    public void UpdateBonusMultiplier(float multiplier, int bonusPoints)
    {
        m_bonusMultiplier = multiplier;
        m_bonusPoints = bonusPoints;
        CalculateScore();
    }

    void OnDropped()
    {
        if (m_score == 0 || !SingletonBehaviour<LevelScore>.instantiated)
        {
            return;
        }
        SingletonBehaviour<LevelScore>.instance.UpdateScore(m_score);
        if (SingletonBehaviour<BlockPointsTextPool>.instantiated)
        {
            SingletonBehaviour<BlockPointsTextPool>.instance.PlayPlus("+" + m_score, transform.position);
        }
    }
}
