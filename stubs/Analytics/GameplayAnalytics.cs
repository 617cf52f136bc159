// Stand-in for the game's gameplay analytics wrapper (GameplayAnalytics): nothing is sent anywhere;
// each call writes its event to the log.
using UnityEngine;

public static class GameplayAnalytics
{
    public static void FizzieGoesOff() { Debug.Log("[analytics] FizzieGoesOff"); }
    public static void LoseFizzie() { Debug.Log("[analytics] LoseFizzie"); }
    public static void LoseBlock() { Debug.Log("[analytics] LoseBlock"); }
    public static void UsePowerUps() { Debug.Log("[analytics] UsePowerUps"); }
}
