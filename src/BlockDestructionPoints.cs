/*
 * Adds a fixed score, 1000 by default, to the level score when its object is destroyed, but only
 * if the LevelScore singleton already exists.
 */
using UnityEngine;

public class BlockDestructionPoints : MonoBehaviour {

    [SerializeField]
    private int m_points = 1000;

    public int points
    {
        get { return m_points; }
    }

    private void OnDestroy()
    {
        if (SingletonBehaviour<LevelScore>.instantiated == true)
        {
            LevelScore levelScore = SingletonBehaviour<LevelScore>.instance;
            levelScore.UpdateScore(m_points);
        }
    }
}
