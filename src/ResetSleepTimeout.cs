using UnityEngine;

public class ResetSleepTimeout : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Gives screen dimming back to the device's own sleep setting when the scene starts.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;


    }
}
