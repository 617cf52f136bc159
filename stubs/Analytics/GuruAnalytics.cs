// Stand-in for the publisher's metrics service wrapper (GuruAnalytics): nothing is sent anywhere;
// each call writes its event to the log.
using UnityEngine;

public static class GuruAnalytics
{
    static void Report(string name, params object[] values)
    {
        Debug.Log("[analytics] " + name + "(" + string.Join(", ", values) + ")");
    }

    public static void PlaceBlockAnalytics(Component block) { Report("PlaceBlock", block != null ? block.name : "none"); }
    public static void CollectFizzie(Component power, Component block) { Report("CollectFizzie", power != null ? power.name : "none", block != null ? block.name : "none"); }
    public static void UsePowerUp(Component power, Component block) { Report("UsePowerUp", power != null ? power.name : "none", block != null ? block.name : "none"); }
    public static void EndOfLevel(int oldStars, int newStars, int coinsEarned) { Report("EndOfLevel", oldStars, newStars, coinsEarned); }
    public static void PurchaseFizzie(string fizzieName, int amount, bool isAtBeginning, int crystalAmount) { Report("PurchaseFizzie", fizzieName, amount, isAtBeginning, crystalAmount); }
    public static void BuyBlocks(string how) { Report("BuyBlocks", how); }
    public static void TubeRoomStartGrowing(string powerupId, int inventoryCount, int aliensInHouse) { Report("TubeRoomStartGrowing", powerupId, inventoryCount, aliensInHouse); }
    public static void TubeRoomCollectFizzie(string powerupId, int countAfter, int minutes) { Report("TubeRoomCollectFizzie", powerupId, countAfter, minutes); }
    public static void TubeRoomUnlockTube(int tubeNumber, int coinPrice, int billPrice) { Report("TubeRoomUnlockTube", tubeNumber, coinPrice, billPrice); }
    public static void TubeRoomSpeedUpGrowth(string how, string powerupId, int minutes) { Report("TubeRoomSpeedUpGrowth", how, powerupId, minutes); }
}
