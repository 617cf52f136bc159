using UnityEngine;

/// <summary>
/// A level's button on its planet: it shows the level's stars (its trophy in TIME mode) and its
/// lock, and pressing it loads the level's scene. A level beyond the furthest one reached stays
/// locked and its button does not respond.
/// </summary>
public class ButtonLoadLevel : MonoBehaviour
{
    /// <summary>
    /// The level within its planet, counted from 0. LevelPrefabLoader sets it before SetLevelStats.
    /// </summary>
    public int m_level;

    [SerializeField]
    private StandardButton m_button;
    [SerializeField]
    private GameObject m_lock;
    [SerializeField]
    private GameObject[] m_stars;
    [SerializeField]
    private GameObject m_trophy;

    public int Level
    {
        get { return m_level; }
    }

    /// <summary>
    /// The scene of this level, from the planet's list of levels.
    /// </summary>
    public string Scene
    {
        get { return GetComponentInParent<PlanetBase>().levels[m_level]; }
    }

    public void SetLevelStats()
    {
        PlanetBase planet = GetComponentInParent<PlanetBase>();
        bool locked = SaveManager.AbsoluteLevel(planet.index, m_level) + 1 > SaveManager.GetFurthestLevel();
        bool timed = GameMode.Active == GameMode.GameType.TIME;
        int stars = SaveManager.GetStars(planet.index, m_level);

        m_lock.SetActive(locked);
        m_button.enabled = !locked;
        for (int i = 0; i < m_stars.Length; i++)
        {
            m_stars[i].SetActive(!timed && i < stars);
        }
        m_trophy.SetActive(timed && SaveManager.GetTime(planet.index, m_level) > 0);
    }

    public void OnPressed()
    {
        SaveManager.CurrentPlanet = GetComponentInParent<PlanetBase>().index;
        // The level key follows the planet and the level.
        SaveManager.CurrentLevel = m_level;

        BroadcastRoot.BroadcastMessageToAll("OnLevelLoading");

        LoadToScene.StartLoad(Scene);
    }
}
