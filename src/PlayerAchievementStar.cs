/*
 * At start, picks one of three star states for an achievement level: collected, collectable or not
 * collectable. It activates that state's object and deactivates the other two.
 */
using UnityEngine;

public class PlayerAchievementStar : MonoBehaviour 
{
	[SerializeField] private GameObject m_notCollectable;
	[SerializeField] private GameObject m_collectable;
	[SerializeField] private GameObject m_collected;

	[SerializeField] private string m_achievementId;
	[SerializeField] private string m_statId;
	[SerializeField] private int m_achievementLevel;
	public void Start()
	{
		// The stored level comes from PlayerPrefs under the achievement id, defaulting to 0. The
		// current level is derived from the stat.
		int storedAchievementLvl = PlayerPrefs.GetInt(m_achievementId, 0);
		int currentAchievementLvl = Achievements.LevelFromStat(m_statId);

		// For level 2: stored 3 gives collected, stored 1 with current 3 gives collectable, and
		// current 2 gives not collectable, because both tests are strict.
		if (m_achievementLevel < storedAchievementLvl)
		{
			m_collected.SetActive(true);
			m_collectable.SetActive(false);
			m_notCollectable.SetActive(false);

		}
		else if (m_achievementLevel < currentAchievementLvl)
		{
			m_collectable.SetActive(true);
			m_collected.SetActive(false);
			m_notCollectable.SetActive(false);
		}
		else
		{
			m_notCollectable.SetActive(true);
			m_collectable.SetActive(false);
			m_collected.SetActive(false);
		}
	}
}
