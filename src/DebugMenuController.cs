/*
 * Holds static debug and demo flags. Waking any instance turns debug mode on, and
 * GameMenuController's OnLevelSuccess then skips the end-level transition.
 */
using UnityEngine;

public class DebugMenuController : MonoBehaviour {

    public static bool isDemoMode = false;
    public static bool isDebugMode = false;

    void Awake() {
        isDebugMode = true;	
	}
}
