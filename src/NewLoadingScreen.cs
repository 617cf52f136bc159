using UnityEngine;

/// <summary>
/// The loading overlay. IsLoading is raised by LoadToScene before the old scene unloads and cleared
/// once the new scene is up; a level waiting for the loading screen is then told it has finished,
/// and the animators stepped by hand start their clocks afresh.
/// </summary>
public class NewLoadingScreen : MonoBehaviour
{
    static NewLoadingScreen s_instance;

    public static bool IsLoading { get; private set; }

    public static void Show()
    {
        IsLoading = true;
        if (s_instance == null)
        {
            GameObject screen = new GameObject("NewLoadingScreen");
            s_instance = screen.AddComponent<NewLoadingScreen>();
            DontDestroyOnLoad(screen);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (!IsLoading)
        {
            return;
        }
        IsLoading = false;
        UseAllBlocksLevelOver levelOver = FindObjectOfType<UseAllBlocksLevelOver>();
        if (levelOver != null)
        {
            levelOver.LoadingFinished();
        }
        foreach (AnimateWhilePaused animated in FindObjectsOfType<AnimateWhilePaused>())
        {
            animated.ExitLoadingScreen();
        }
    }
}
