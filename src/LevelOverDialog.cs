/*
 * Fills the level-over dialog with the message, score and earned stars, then reveals the stars one
 * at a time before showing the buttons. Each star's reaction calls PlayNextStarReaction when it
 * completes, which moves on to the next star and finally shows the buttons.
 */
using UnityEngine;

public class LevelOverDialog : MonoBehaviour {
    [SerializeField]
    private TextMesh m_titleText;

    [SerializeField]
    private TextMesh m_scoreText;

    [SerializeField]
    private GameObject m_winBanner;

    [SerializeField]
    private GameObject[] m_earnedStars = new GameObject[3];

    [SerializeField]
    private GameObject[] m_missedStars = new GameObject[3];

    [SerializeField]
    [ReactionField]
    private UnityEngine.Object m_starReaction;

    [SerializeField]
    private StandardButton m_nextButton;

    [SerializeField]
    private GameObject[] m_otherButtons;

    [SerializeField]
    private GameObject[] m_toDeactivate;

    private int m_starsEarned;
    private int m_currentStar;

    void OnLevelOver(string message) {
        var levelScore = SingletonBehaviour<LevelScore>.instance;
        m_starsEarned = levelScore.stars;
        m_titleText.text = message;
        m_scoreText.text = string.Format("{0}", levelScore.score);

        foreach (var star in m_earnedStars) {
            star.SetActive(false);
        }

        SetButtonsActive(false);

        foreach (var toDeactivate in m_toDeactivate) {
            toDeactivate.SetActive(false);
        }

        // With no stars earned, the banner stays hidden and the buttons appear at once.
        if (m_starsEarned > 0) {
            m_currentStar = 0;
            
            m_winBanner.SetActive(true);

            PlayNextStarReaction(null);
        } else {
            m_winBanner.SetActive(false);
            SetButtonsActive(true);
        }
    }

    void PlayNextStarReaction(GameObject target) {
        // Traced for 2 stars: the first call shows star 0 and sets m_currentStar to 1, its
        // completion shows star 1 and sets it to 2, and the next completion fails this check and
        // shows the buttons. The stars earned must not exceed the length of the star arrays.
        if (m_currentStar < m_starsEarned) {
            var star = m_earnedStars[m_currentStar];
            star.SetActive(true);

            ReactionPlayer.Play(m_starReaction, star, this, PlayNextStarReaction);
            m_missedStars[m_currentStar].SetActive(false);
            m_currentStar++;
        } else {
            SetButtonsActive(true);
        }
    }

    void SetButtonsActive(bool active) {
        if (active) {
            var backend = SingletonBehaviour<BackEnd>.instance;
            LevelPath level;
            // The next button is shown only when the loaded scene matches a known level that is
            // not the last one, and it is enabled only if the next level is unlocked.
            if (backend.TryGetLevelByName(Application.loadedLevelName, out level)) {
                if (!level.AtEnd()) {
                    m_nextButton.gameObject.SetActive(active);
                    m_nextButton.enabled = level.IsNextUnlocked();
                }
            }
        } else {
            m_nextButton.gameObject.SetActive(false);
        }

        foreach (var button in m_otherButtons) {
            button.SetActive(active);
        }
    }
}
