using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's score and stars. Stars come from the number of aliens rescued: those saved and
/// mounted on a block, and the collectables a collection level counts, against the three
/// ascending thresholds in starScores.
/// </summary>
public class LevelScore : SingletonBehaviour<LevelScore>
{
    public int[] starScores = new int[3];
    public int[] firstTimeStarValue = new int[3];
    public string powerUnlocked = string.Empty;

    int m_score;
    List<AnyInsideBonusZone> m_collected = new List<AnyInsideBonusZone>();

    public int score
    {
        get { return m_score; }
    }

    public bool destructionMode { get; set; }

    public int stars
    {
        get { return GetStarsForScore(RescuedCount()); }
    }

    public void UpdateScore(int points)
    {
        m_score += points;
    }

    public int GetStarScore(int star)
    {
        return starScores[star];
    }

    /// <summary>
    /// The number of thresholds the count has reached.
    /// </summary>
    public int GetStarsForScore(int collectedCount)
    {
        int result = 0;
        foreach (int threshold in starScores)
        {
            if (collectedCount >= threshold)
            {
                result++;
            }
        }
        return result;
    }

    public void Collected(AnyInsideBonusZone collectable)
    {
        if (!m_collected.Contains(collectable))
        {
            m_collected.Add(collectable);
        }
    }

    public void Uncollected(AnyInsideBonusZone collectable)
    {
        m_collected.Remove(collectable);
    }

    int RescuedCount()
    {
        m_collected.RemoveAll(c => c == null);
        int count = m_collected.Count;
        foreach (AlienPowerController alien in FindObjectsOfType<AlienPowerController>())
        {
            if (alien.isSaved && alien.isCollected && !m_collected.Contains(alien))
            {
                count++;
            }
        }
        return count;
    }
}
