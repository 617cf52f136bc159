/// <summary>
/// Where a level stands in the game's list of levels.
/// </summary>
public class LevelPath
{
    private int m_index;
    private int m_count;

    public LevelPath(int index, int count)
    {
        m_index = index;
        m_count = count;
    }

    /// <summary>
    /// Whether this is the last level of the list.
    /// </summary>
    public bool AtEnd()
    {
        return m_index >= m_count - 1;
    }

    /// <summary>
    /// Whether the level after this one is open: its number, counted from 1, is within the
    /// furthest level reached.
    /// </summary>
    public bool IsNextUnlocked()
    {
        return m_index + 2 <= SaveManager.GetFurthestLevel();
    }
}
