/*
 * Handles the in-game menu buttons: the pause toggle, retry, level select and next level, each
 * playing the button sound and unpausing before a load. It counts retries in a static field. After
 * a win, it preloads the end-level transition scene additively but holds it inactive until level
 * select is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour {

    public AudioSource buttonSound;
    [SerializeField]
    private Animator m_pauseMenu;
    [SerializeField]
    private Animator m_endGameMenu;
    public UnityEngine.UI.Image BlackFadeImage;
    /// <summary>
    /// ReloadGame adds one; leaving for level select or the next level resets it to zero.
    /// </summary>
    public static int NumOfRetries;

    private AsyncOperation m_transitionLevel;
	
    
    public void PauseGame(){
        SoundManager.Instance.PlaySoundIndefinetly(buttonSound);
        // Works as a toggle: if the game is already paused, this resumes it and hides the fade
        // image.
        if (!SingletonBehaviour<GamePause>.instance.isPaused) {
            m_pauseMenu.CrossFade("Show", 0.2f);
            SingletonBehaviour<GamePause>.instance.Pause();
            BlackFadeImage.gameObject.SetActive(true);
        }
        else {
            ResumeGame();
            BlackFadeImage.gameObject.SetActive(false);
        }
        

    }

    public void ResumeGame() {

        SoundManager.Instance.PlaySoundOnce(buttonSound, 1);
        m_pauseMenu.Play("Hide");
        SingletonBehaviour<GamePause>.instance.Unpause();
        BlackFadeImage.gameObject.SetActive(false);
    }

    public void ReloadGame() {
        NumOfRetries = NumOfRetries + 1;
        SingletonBehaviour<GamePause>.instance.Unpause();
        SoundManager.Instance.PlaySoundOnce(buttonSound, 1);
        
        LoadToScene.ReloadLevel();
    }

    public void LoadLevelSelect() {
        NumOfRetries = 0;
        SingletonBehaviour<GamePause>.instance.Unpause();
        SoundManager.Instance.PlaySoundOnce(buttonSound, 1);
        
        // A won level leaves through the end-level transition, which loads the level select.
        if (m_transitionLevel != null) {
            m_transitionLevel.allowSceneActivation = true;
            return;
        }
        LoadToScene.StartLoad("Level Select Planet");
    }

    public void LoadNextLevel() {
        NumOfRetries = 0;
        SingletonBehaviour<GamePause>.instance.Unpause();
        SoundManager.Instance.PlaySoundOnce(buttonSound, 1);

        // BackEnd chooses the next scene, and its name goes straight to LoadToScene.
        LoadToScene.StartLoad(SingletonBehaviour<BackEnd>.instance.NextLevel());
    }

    public void OnShowEndGameMenu() {
    }

    public void OnShowFinalEndGameMenu() {
    }

    /// <summary>
    /// Runs on a win. Unless debug or demo mode is on, it starts loading the transition scene but
    /// holds its activation, so nothing shows until LoadLevelSelect releases it.
    /// </summary>
    private void OnLevelSuccess() {

        if (DebugMenuController.isDebugMode || DebugMenuController.isDemoMode) {
            return;
        }

        m_transitionLevel = Application.LoadLevelAdditiveAsync("End Level Transition");
        m_transitionLevel.allowSceneActivation = false;
    }

}
