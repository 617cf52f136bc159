using UnityEngine;

/// <summary>
/// Starts a scene load behind the loading screen: the flag is raised before the old scene goes,
/// and the load fades through BlackFade when one is present.
/// </summary>
public static class LoadToScene
{
    public static void StartLoad(string sceneName)
    {
        NewLoadingScreen.Show();

        if (BlackFade.Instance != null)
        {
            BlackFade.Instance.StartFadingOut(sceneName);
        }
        else
        {
            Application.LoadLevel(sceneName);
        }
    }

    public static void ReloadLevel()
    {
        StartLoad(Application.loadedLevelName);
    }
}
