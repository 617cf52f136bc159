/*
 * Builds a small level scene in code and checks the pause menu in it. The scene has a HUD canvas,
 * a fade image, an animated pause menu carrying GameMenuController and InGamePause, and pause,
 * retry, quit and settings buttons. The tests check that pausing and resuming stop and restart
 * scaled time and switch the menu's animator state, the audio listener's pause and the fade, and
 * that retry and quit load the right scenes. StartLevel registers BuildLevel under the Level name,
 * so each load of that scene, including a retry's reload, builds it afresh.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>B11: the pause menu (GameMenuController, InGamePause, InGameSettingsButton) in a level scene.</summary>
public class PauseMenuTests : World
{
    const string Level = "Pause Test Level";

    static GameObject Button(string name, Transform parent, float y, UnityEngine.Events.UnityAction action)
    {
        GameObject button = Scenes.MakeUI(name, parent, new Vector2(0, y), new Vector2(100, 50), typeof(Image), typeof(Button));
        // A null action leaves the button without a listener. The settings button uses this,
        // because its handler needs its component added first.
        if (action != null) button.GetComponent<Button>().onClick.AddListener(action);
        return button;
    }

    static void BuildLevel()
    {
        // A GamePause component, read later through SingletonBehaviour<GamePause>.instance.
        Scenes.Make("GamePause", null, typeof(GamePause));
        Transform canvas = Scenes.MakeCanvas("HUD");
        GameObject fade = Scenes.MakeUI("BlackFadeImage", canvas, Vector2.zero, new Vector2(768, 1024), typeof(Image));
        // Starts inactive. Pausing is expected to show it and resuming to hide it, which the test
        // checks with GameObject.Find, since Find returns only active objects.
        fade.SetActive(false);

        // The menu animates on unscaled time; its Show and Hide clips pause and resume the sound.
        GameObject menu = Scenes.MakeUI("PauseMenu", canvas, Vector2.zero, new Vector2(400, 600), typeof(Animator), typeof(InGamePause), typeof(AudioSource));
        RuntimeAnimatorController clips = new RuntimeAnimatorController();
        // Hidden is the looping rest state. Show and Hide last 0.2 s each, and the events at their
        // start call StartPause and EndPause.
        clips.AddState("Hidden", 1f, true);
        clips.AddState("Show", 0.2f);
        clips.AddState("Hide", 0.2f);
        clips.AddEvent("Show", 0f, "StartPause");
        clips.AddEvent("Hide", 0f, "EndPause");
        Animator animator = menu.GetComponent<Animator>();
        animator.runtimeAnimatorController = clips;
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        GameMenuController controller = menu.AddComponent<GameMenuController>();
        // Puts the animator into the controller's m_pauseMenu field by name, so this string must
        // match that field.
        Scenes.Set(controller, "m_pauseMenu", animator);
        controller.BlackFadeImage = fade.GetComponent<Image>();
        controller.buttonSound = menu.GetComponent<AudioSource>();
        // A one-channel clip of 100 samples at 1000 Hz, which is 0.1 s long.
        controller.buttonSound.clip = AudioClip.Create("click", 100, 1, 1000, false);

        Button("PauseButton", canvas, 450, controller.PauseGame);
        Button("RetryButton", menu.transform, 100, controller.ReloadGame);
        Button("QuitButton", menu.transform, 0, controller.LoadLevelSelect);
        InGameSettingsButton settings = Button("SettingsButton", menu.transform, -100, null).AddComponent<InGameSettingsButton>();
        settings.GetComponent<Button>().onClick.AddListener(settings.OpenSettings);
        // The prefab is made at (50, 50), but the test expects the opened copy at the HUD's
        // origin. Opening therefore parents it under CanvasObject and resets its position.
        settings.SettingsPrefab = Driver.Prefab(Scenes.MakeUI("Settings", null, new Vector2(50, 50), new Vector2(300, 300)));
        settings.CanvasObject = canvas;
    }

    static void StartLevel()
    {
        Driver.RegisterScene(Level, BuildLevel);
        Driver.LoadScene(Level);
        Driver.Run(0.1f);
    }

    static bool Showing(string state)
    {
        // True when layer 0 of the menu's animator is currently in the named state.
        return GameObject.Find("PauseMenu").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void PausingStopsScaledTimeAndResumingRestartsIt()
    {
        StartLevel();

        Host.Click("PauseButton");
        // Taken right after the pause click. With scaled time stopped, half a second of frames
        // leaves Time.time unchanged.
        float time = Time.time;
        Driver.Run(0.5f);

        Assert.True(SingletonBehaviour<GamePause>.instance.isPaused);
        Assert.Equal(time, Time.time);
        Assert.True(Showing("Show"));
        Assert.True(AudioListener.pause);
        Assert.NotNull(GameObject.Find("BlackFadeImage"));

        Host.Click("SettingsButton");
        Transform settings = GameObject.Find("Settings(Clone)").transform;
        Assert.Equal("HUD", settings.parent.name);
        Assert.Equal(Vector3.zero, settings.localPosition);

        // The pause button also resumes: after this second click time moves on, the menu plays
        // Hide and the fade is inactive again.
        Host.Click("PauseButton");
        Driver.Run(0.5f);

        Assert.False(SingletonBehaviour<GamePause>.instance.isPaused);
        Assert.True(Time.time > time);
        Assert.True(Showing("Hide"));
        Assert.False(AudioListener.pause);
        Assert.Null(GameObject.Find("BlackFadeImage"));
    }

    [Fact]
    public void RetryReloadsTheLevelAndQuitGoesToTheLevelSelect()
    {
        // NumOfRetries is static, so it is zeroed first to make the count after one retry exactly
        // 1.
        GameMenuController.NumOfRetries = 0;
        StartLevel();
        GameMenuController first = Object.FindObjectOfType<GameMenuController>();

        Host.Click("PauseButton");
        Host.Click("RetryButton");
        Driver.Run(0.1f);

        Assert.Equal(Level, Application.loadedLevelName);
        // The controller from before the reload has been destroyed, which Unity's == reports as
        // null; the rebuilt scene has a new one.
        Assert.True(first == null);
        Assert.NotNull(Object.FindObjectOfType<GameMenuController>());
        // The retry was clicked while paused, yet scaled time is expected back at 1 after the
        // reload. The same holds after quitting.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, GameMenuController.NumOfRetries);

        Host.Click("PauseButton");
        Host.Click("QuitButton");
        Driver.Run(0.1f);

        Assert.Equal("Level Select Planet", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
    }
}
