/*
 * Shows the first logo and switches to the second once more than one second has passed. On press,
 * Android first looks for the main and patch OBB files and starts a fetch, then stops, when
 * neither is found. Players without the firstrun.complete flag then go to the Intro scene at level
 * key 1-0, and all others go to level select.
 */
using UnityEngine;

/// <summary>
/// Splash sequence.
/// </summary>
public class SplashSequence : MonoBehaviour
{
    public GameObject GuruLogo;
    public GameObject PRRLogo;

    float _ElapsedTime;
	
    void Start()
    {
        // Time.deltaTime is scaled by the time scale, so the timer in Update would not advance if
        // the scale were left at zero.
        Time.timeScale = 1;
        GuruLogo.SetActive(true);
        PRRLogo.SetActive(false);
    }

    void Update()
    {
        _ElapsedTime += Time.deltaTime;

        if (_ElapsedTime > 1)
        {
            GuruLogo.SetActive(false);
            PRRLogo.SetActive(true);
        }
    }

    public void OnPressed()
    {
        if ( Application.platform == RuntimePlatform.Android )
        {
            // obtain file path
            string expansionPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expansionPath);
        
            // fetch if they do not exist
            if ( (mainPath == null) && (patchPath == null ) )
            {
                GooglePlayDownloader.FetchOBB();
                return;
            }
        }

        // first run, should go to tutorial
        if (!((bool)SecurePersistentData.Get("firstrun.complete", false)))
        {
            SaveManager.CurrentLevelKey = "1-0";
            
            // send message
            BroadcastRoot.BroadcastMessageToAll("OnLevelLoading");

            LoadToScene.StartLoad("Intro");
        }
        else
            LoadToScene.StartLoad("Level Select Planet");
    }
}
