using UnityEngine;

public class LevelStart : MonoBehaviour 
{

	// Use this for initialization
	void Start ()
    {
        // Add a collectable Monitor
        var root = GameObject.Find("Collectables");
        // Needs an object named "Collectables" in the scene, since Find returns null otherwise.
        root.AddComponent<CollectableMonitor>();
        BroadcastRoot.BroadcastMessageToAll("OnLevelStart");
        // Keeps the screen awake for the whole level.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

}
