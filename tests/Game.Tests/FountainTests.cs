using System;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class FountainTests : World
{
    /// <summary>
    /// The first pod's button. As the tests use it, it opens the picker on an empty pod, the
    /// speed-up on a growing one and collects from a finished one.
    /// </summary>
    const string Pod1 = "_FinalCanvas/Fountain/Pod1/FillButton";

    /// <summary>The fountain as the first Huddle Up win leaves it (without the tutorial), with the given money.</summary>
    static void OpenFountain(int coins, int bills, bool tutorial = false)
    {
        // Unlocks Huddle Up and the fountain and opens Tube1, so the first pod is open and Huddle
        // Up can be picked.
        StoreData.EnableInventory(Powerups.HuddleUp + ".unlocked", false);
        SaveManager.SetFizzieFountainUnlock(true);
        SaveManager.SetFizzieFountainTutorial(tutorial);
        StoreData.EnableInventory(TubeUnlocks.Tube1, false);
        StoreData.IncrementInventory(Currencies.Coins, coins, false);
        StoreData.IncrementInventory(Currencies.Bills, bills, true);
        Driver.LoadScene(Scenes.Fountain);
        // Running 0.2 s lets the scene start before the test acts.
        Driver.Run(0.2f);
    }

    static void SavePod(int pod, string fizzie, DateTime done)
    {
        SecurePersistentData.Set("pod." + pod + ".content", fizzie);
        // The completion time is saved as text through DateTime.ToString.
        SecurePersistentData.Set("pod." + pod + ".timetocomplete", done.ToString(), true);
    }

    /// <summary>
    /// Pods are indexed from 0 but named from 1: index 0 is "Pod1".
    /// </summary>
    static TubeGrowthPod Pod(int index) { return GameObject.Find("_FinalCanvas/Fountain/Pod" + (index + 1)).GetComponent<TubeGrowthPod>(); }

    static string PodText(int index) { return GameObject.Find("_FinalCanvas/Fountain/Pod" + (index + 1) + "/Screen").GetComponent<Text>().text; }

    /// <summary>
    /// One Step after the click lets the pressed button's handlers take effect.
    /// </summary>
    static void Press(string name) { Host.Click(name); Driver.Step(); }

    [Fact]
    public void G1_AFizzieGrowsForItsHoursAndIsCollectedOnce()
    {
        StoreData.EnableInventory(TubeUnlocks.All[1], false);
        OpenFountain(1000, 0);

        // A picker opened on the second pod and closed unpicked leaves the choice to the next pod.
        Press("_FinalCanvas/Fountain/Pod2/FillButton");
        Press("_FinalCanvas/FizziePicker/CloseButton");
        Press(Pod1);
        Press("_FinalCanvas/FizziePicker/GrowHuddleUp");

        // Growing Huddle Up costs the first price in the coin list.
        Assert.Equal(1000 - Powerups.AllPriceCoins[0], StoreData.InventoryCount(Currencies.Coins));
        Assert.Equal(Powerups.HuddleUp, TubeGrowthPod.GrowthTubeContent(0));
        // The remaining time must lie within 0.01 h (36 s) below the growth time, allowing for the
        // frames already run.
        Assert.InRange((TubeGrowthPod.TimeToComplete(0) - DateTime.Now).TotalHours, Powerups.GrowthTime[0] - 0.01, Powerups.GrowthTime[0]);
        Assert.StartsWith("01:59:5", PodText(0));

        // Back after the hours have passed: the saved completion time is behind us.
        SavePod(0, Powerups.HuddleUp, DateTime.Now.AddMinutes(-1));
        Driver.LoadScene(Scenes.Fountain);
        // Running 3 s lets the reloaded pod see that its time has passed and show "Collect!".
        Driver.Run(3f);
        Assert.Equal("Collect!", PodText(0));
        Press(Pod1);
        Assert.Equal(0, StoreData.InventoryCount(Powerups.HuddleUp)); // still growing up: 0.5 s and two 1.5 s clips
        Driver.Run(1f);
        // After one more second the collect animation is over, so the second press collects.
        Press(Pod1);

        Assert.Equal(1, StoreData.InventoryCount(Powerups.HuddleUp));
        // The collect also records one grown Huddle Up in the secure save.
        Assert.Equal(1, (int)SecurePersistentData.Get(Powerups.HuddleUp + ".grown", 0));
        Assert.Null(TubeGrowthPod.GrowthTubeContent(0));
    }

    [Fact]
    public void AReloadedPodCountsDownFromItsSavedCompletionTime()
    {
        SavePod(0, Powerups.ZeroCool, DateTime.Now.AddMinutes(30));
        OpenFountain(0, 0);

        // 30 minutes is 1800 s. The range leaves 10 s for loading and the 0.2 s run.
        Assert.InRange(Pod(0).getTime, 1790f, 1800f);
        Assert.NotEqual("Collect!", PodText(0));
    }

    [Theory]
    [InlineData("AdButton", 0)]
    [InlineData("GemButton", 1)]
    public void G2_SpeedingUpFinishesGrowthNow(string button, int billsCharged)
    {
        SavePod(0, Powerups.HuddleUp, DateTime.Now.AddHours(2));
        // The pod has 2 hours left and the player has 5 bills. The gem speed-up costs 1 bill, as
        // its label shows, and the ad costs none.
        OpenFountain(0, 5);

        Press(Pod1);
        Assert.Equal("1", GameObject.Find("_FinalCanvas/SpeedUp/GemButton/Text").GetComponent<Text>().text);
        Press(button);
        // Running 5 s lets the speed-up finish, so the pod shows "Collect!".
        Driver.Run(5f);

        Assert.Equal(5 - billsCharged, StoreData.InventoryCount(Currencies.Bills));
        Assert.Equal("Collect!", PodText(0));
    }

    [Fact]
    public void G3_APodIsUnlockedWithCoins()
    {
        OpenFountain(0, 0);
        // Tried first while short of coins, then again once they are earned.
        Press("_FinalCanvas/Fountain/Pod2/FillButton");
        Press("_FinalCanvas/UnlockPod/CancelButton");
        StoreData.IncrementInventory(Currencies.Coins, 1000);

        Press("_FinalCanvas/Fountain/Pod2/FillButton");
        Press("AcceptCoinButton");

        Assert.Equal(1000 - TubeUnlocks.AllPriceCoins[1], StoreData.InventoryCount(Currencies.Coins));
        Assert.True(StoreData.IsInventoryEnabled(TubeUnlocks.All[1]));
        Assert.False(Pod(1).IsLocked);
    }

    [Fact]
    public void APodUnlockChargesThePriceForTheNumberAlreadyOpen()
    {
        int[] prices = TubeUnlocks.AllPriceBills;
        // The bill prices are replaced with 1 to 9 so that the chosen index can be read from the
        // price. They are restored in finally because the array is static and shared.
        TubeUnlocks.AllPriceBills = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        try
        {
            StoreData.EnableInventory(TubeUnlocks.All[1], false);
            // Tube1 and All[1] are open, so two pods are already unlocked. Pod 3 costs
            // AllPriceBills[2] = 3, leaving 20 - 3 = 17 bills.
            OpenFountain(0, 20);

            Press("_FinalCanvas/Fountain/Pod3/FillButton");
            Assert.Equal("3", GameObject.Find("_FinalCanvas/UnlockPod/AcceptGemButton/Text").GetComponent<Text>().text);
            Press("AcceptGemButton");

            Assert.Equal(17, StoreData.InventoryCount(Currencies.Bills));
            Assert.True(StoreData.IsInventoryEnabled(TubeUnlocks.All[2]));
        }
        finally
        {
            TubeUnlocks.AllPriceBills = prices;
        }
    }

    [Fact]
    public void G4_TheFountainButtonIsGreyUntilUnlockedAndBlinksWhenAPodIsReady()
    {
        Button locked = null;
        // Before the fountain is unlocked, the button is built not interactable and with its Lock
        // child.
        Driver.Build(() => locked = Scenes.MakeFountainButton(Scenes.MakeCanvas("Canvas"), Vector2.zero));
        Driver.Run(0.1f);
        Assert.False(locked.interactable);
        Assert.NotNull(GameObject.Find("Canvas/FizzieFountainButton/Lock"));

        SaveManager.SetFizzieFountainUnlock(true);
        // The fourth pod finished a minute ago. The button shows its lit sprite on the first frame
        // and its plain one 0.6 s later.
        SavePod(3, Powerups.Gloop, DateTime.Now.AddMinutes(-1));
        Button ready = null;
        Driver.Build(() => ready = Scenes.MakeFountainButton(Scenes.MakeCanvas("Canvas2"), Vector2.zero));
        Driver.Step();
        Assert.Equal("FountainButtonLit", ready.GetComponent<Image>().sprite.name);
        Driver.Run(0.6f);
        Assert.Equal("FountainButton", ready.GetComponent<Image>().sprite.name);
        Assert.Null(GameObject.Find("Canvas2/FizzieFountainButton/Lock"));

        Host.Click("Canvas2/FizzieFountainButton");
        Driver.Run(2f);
        // Clicking the button loads the fountain scene within 2 s.
        Assert.Equal(Scenes.Fountain, Application.loadedLevelName);
    }

    [Fact]
    public void TheFountainTutorialGivesABillAndHoldsTheButtonsUntilTheFirstCollect()
    {
        OpenFountain(1000, 0, tutorial: true);
        // The tutorial gives a bill even though none was seeded, and the Back button is locked
        // until the first collect.
        Assert.Equal(1, StoreData.InventoryCount(Currencies.Bills));
        Assert.False(GameObject.Find("BackButton").GetComponent<Button>().interactable);

        Press(Pod1);
        Press("_FinalCanvas/FizziePicker/GrowHuddleUp");
        Press(Pod1);
        // The speed-up is paid with the tutorial's bill.
        Press("GemButton");
        Driver.Run(5f);
        Press(Pod1);

        Assert.Equal(1, StoreData.InventoryCount(Powerups.HuddleUp));
        Assert.False(SaveManager.GetFizzieFountainTutorial());
        Assert.True(GameObject.Find("BackButton").GetComponent<Button>().interactable);
        Assert.NotNull(GameObject.Find("_FinalCanvas/Tutorial/FizzieFountainEndTutorial/Hint"));
    }

    [Fact]
    public void G5_ATubeRoomTubeIsFilledSpedUpAndCollected()
    {
        // The tube room keeps its state in PlayerPrefs, and this key gives the player one glue
        // power to fill a tube with.
        PlayerPrefs.SetInt("power/glue", 1);
        Driver.LoadScene(Scenes.TubeRoom);
        Driver.Run(0.2f);

        Press("Tube1");
        Press("Fill glue");
        // The tube's state is stored as the int value of TubeController.State.
        Assert.Equal((int)TubeController.State.Growing, PlayerPrefs.GetInt("tubes/0/state"));
        Press("Tube1");
        Press("SpeedButton");
        Driver.Run(0.1f);
        Press("Tube1");

        Assert.Equal(1, StoreData.InventoryCount("glue"));
        Assert.Equal((int)TubeController.State.Empty, PlayerPrefs.GetInt("tubes/0/state"));
    }

    [Fact]
    public void ATubeRoomTubeUnlocksOnlyWhenTheUnlockIsPaid()
    {
        Driver.LoadScene(Scenes.TubeRoom);
        Driver.Run(0.2f);

        Press("Tube2");
        // With no coins, the unlock leaves Tube2 locked.
        Press("UnlockWithCoins");
        Assert.True(GameObject.Find("Tube2").GetComponent<TubeController>().IsLocked);

        // 500 coins are added, exactly the price, since 0 remain after the unlock. The unlock is
        // recorded as one "coins_unlock_tube1" item.
        StoreData.IncrementInventory(Currencies.Coins, 500);
        Press("CloseButton");
        Press("Tube2");
        Press("UnlockWithCoins");

        Assert.False(GameObject.Find("Tube2").GetComponent<TubeController>().IsLocked);
        Assert.Equal(0, StoreData.InventoryCount(Currencies.Coins));
        Assert.Equal(1, StoreData.InventoryCount("coins_unlock_tube1"));
    }

    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 50)]
    public void H1_ABillPackCreditsOnlyWhatTheStorePaidFor(bool storePays, int bills)
    {
        OpenFountain(0, 0);
        UnityPurchasing.CompletePurchases = storePays;

        Press("StoreButton");
        Press("BuyPack2");

        Assert.Equal(bills, StoreData.InventoryCount(Currencies.Bills));
        Assert.Contains(Driver.Log, line => line.StartsWith(storePays ? "ProcessPurchase: PASS" : "OnPurchaseFailed"));
    }

    [Fact]
    public void H2_AnAdReportsItsPlaybackAndABusyAdShowsTheOfflinePopup()
    {
        OpenFountain(0, 0);
        Advertiser ads = GameObject.Find("Ads").GetComponent<Advertiser>();
        string results = "";
        // Records each playback result in the order it arrives.
        ads.AdPlayback = shown => results += shown ? "shown " : "not shown ";

        ads.ShowAd();
        ads.ShowAd();
        Driver.Run(1.5f);

        // Two ads started back to back report one not shown, then one shown, and the offline popup
        // appears.
        Assert.Equal("not shown shown ", results);
        Assert.NotNull(GameObject.Find("_FinalCanvas/Popups/OfflinePopup(Clone)"));
    }

    [Fact]
    public void H3_ItemButtonsBuyWithCurrencyAndUseTheirOwnRules()
    {
        StoreData.IncrementInventory(Currencies.Bills, 3);
        // A glue.dock value of 1 makes the dock button interactable once SetPower runs.
        PlayerPrefs.SetInt("glue.dock", 1);
        AlienPowerInfoDialog dialog = null;
        AlienPowerTubeSlot slot = null;
        UIPurchaseAndUseItem use = null;
        AlienPowerPurchaseItem dock = null;
        Driver.Build(() =>
        {
            Transform canvas = Scenes.MakeCanvas("Canvas");
            slot = Scenes.MakeUI("Slot", canvas, Vector2.zero, Vector2.one, typeof(Image), typeof(Button)).AddComponent<AlienPowerTubeSlot>();
            slot.itemId = "glue";
            dialog = Scenes.MakeUI("Info", canvas, Vector2.zero, Vector2.one).AddComponent<AlienPowerInfoDialog>();
            // Scenes.Set fills a named field on the component, here the dialog's power image.
            Scenes.Set(dialog, "m_powerImage", dialog.gameObject.AddComponent<Image>());
            use = Scenes.MakeUI("Use", dialog.transform, Vector2.zero, Vector2.one, typeof(Button)).AddComponent<UIPurchaseAndUseItem>();
            dock = Scenes.MakeUI("Dock", dialog.transform, Vector2.zero, Vector2.one, typeof(Button)).AddComponent<AlienPowerPurchaseItem>();
            // The suffix is appended to the slot's item id, which gives "glue.dock".
            Scenes.Set(dock, "m_suffix", ".dock");
        });

        dialog.SetPower(slot);
        Assert.Equal("glue.dock", dock.itemId);
        Assert.True(dock.GetComponent<Button>().interactable);
        dock.Purchase();
        use.Purchase();

        Assert.Equal(1, StoreData.InventoryCount("glue.dock"));
        Assert.Equal(0, StoreData.InventoryCount("glue"));
        // Starting from 3 bills, buying the dock and using the glue leave 1 bill and no glue.
        Assert.Equal(1, StoreData.InventoryCount(Currencies.Bills));
        // The save holds the power used at once as the game does.
        Assert.Contains("store.count.glue\tint\t0", System.IO.File.ReadAllText(System.IO.Path.Combine(DataFolder, "persistent.dat")));
        PlayerPrefs.SetInt("glue.dock", 0);
        // After glue.dock is reset to 0, a fresh SetPower makes the dock button not interactable.
        dialog.SetPower(slot);
        Assert.False(dock.GetComponent<Button>().interactable);
    }
}
