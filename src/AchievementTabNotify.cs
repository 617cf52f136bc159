/*
 * Hides this object at start unless some powerup has, for the given achievement, a reached level
 * above its last claimed level.
 */
using UnityEngine;

public class AchievementTabNotify : MonoBehaviour {
    public int AchievementIndex;

	// Use this for initialization
	void Start () {
        bool hasAchievements = false;

        // Each position in Powerups.All is passed as the first index.
        for (int i = 0; i < Powerups.All.Length; i++) {
            var achievementStat = Achievements.AchievementStat(i, AchievementIndex);
            if (Achievements.LevelFromStat(achievementStat) > Achievements.LastClaimedLevel(achievementStat)) {
                hasAchievements = true;
            }
        }


        if (!hasAchievements) {
            this.gameObject.SetActive(false);
        }
	}
}
