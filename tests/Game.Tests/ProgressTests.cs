/*
 * Exercises the game's progress code inside the empty world and private save folder that World
 * sets up for each test. Covered are achievement counters and tier claims, the bills those claims
 * pay, mode tabs opened by stars, purchases, and the save file behind them. Tests either set state
 * through the game's static stores and read it back, or load the menus scene and click objects by
 * name to check what the screens show. Reload switches the driver away from the test's folder and
 * back, so later reads come from what was stored there.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : World
{
    /// <summary>
    /// Returns the Text of the object found by name, or of its named child when child is given; if
    /// either is missing, the chained calls throw rather than returning null.
    /// </summary>
    static string TextOf(string name, string child = null)
    {
        Transform t = GameObject.Find(name).transform;
        return (child == null ? t : t.Find(child)).GetComponent<Text>().text;
    }

    void Reload()
    {
        // Resetting onto a sibling folder first means the second call moves back to this test's
        // folder rather than repeating a reset onto the current one.
        Driver.Reset(Path.Combine(DataFolder, "other"));
        Driver.Reset(DataFolder);
    }

    static void OpenMenus()
    {
        Driver.LoadScene(Scenes.Menus);
        // A tenth of a second of running lets the scene start up before tests look for its
        // objects.
        Driver.Run(0.1f);
    }

    [Fact]
    public void AchievementEventsCountPerFizzieAndInTotal()
    {
        // Ten rescues of fizzie 0, one use of "glue" and one activation of a name no alien has.
        for (int i = 0; i < 10; i++) Achievements.AlienRescued(0);
        Achievements.AlienUsed("glue");
        Achievements.AlienActivated("no such alien");

        string huddleUpRescued = Achievements.AchievementStat(0, 1);
        Assert.Equal(10, SecurePersistentData.Get(huddleUpRescued));
        // The rescue events also raise the total for stat kind 1 across all fizzies.
        Assert.Equal(10, SecurePersistentData.Get(Achievements.AchievementStatAll(1)));
        // The glue use is counted under fizzie 1 with stat kind 3.
        Assert.Equal(1, SecurePersistentData.Get(Achievements.AchievementStat(1, 3)));
        // The unknown name is still counted, under index -1 with stat kind 4.
        Assert.Equal(1, SecurePersistentData.Get(Achievements.AchievementStat(-1, 4)));
        // Tiers {5, 50, 100}: 10 is tier 1, and 5 of the 45 to the next.
        Assert.Equal(1, Achievements.LevelFromStat(huddleUpRescued));
        Assert.Equal("5/45", Achievements.ProgressStringFromStat(huddleUpRescued));
        // The same 5 of 45 as a fraction, compared to four decimal places.
        Assert.Equal(5f / 45f, Achievements.ProgressFromStat(huddleUpRescued), 4);
    }

    [Fact]
    public void ATierIsReachedAtItsThresholdAndClaimedOnce()
    {
        string stat = Achievements.AchievementStat(0, 1);
        // Four rescues stay below the first threshold of 5, so this claim leaves the claimed level
        // at 0.
        for (int i = 0; i < 4; i++) Achievements.AlienRescued(0);
        Achievements.ClaimLevel(stat);
        Assert.Equal(0, Achievements.LastClaimedLevel(stat));

        Achievements.AlienRescued(0);
        // The fifth rescue reaches tier 1, and claiming a second time leaves the claimed level at
        // 1, not 2.
        Achievements.ClaimLevel(stat);
        Achievements.ClaimLevel(stat);
        Assert.Equal(1, Achievements.LastClaimedLevel(stat));
    }

    [Fact]
    public void ClaimsPayOneFiveAndTenBillsIntoTheBillsCountOnce()
    {
        // A hundred rescues reach the last threshold of 100, so three tiers wait to be claimed.
        for (int i = 0; i < 100; i++) Achievements.AlienRescued(0);
        OpenMenus();
        Host.Click("Achievements");
        Driver.Run(0.1f);

        // The Rescued tab opens first: its first child is active and Grown's is not.
        Assert.True(GameObject.Find("Rescued Tab").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(GameObject.Find("Grown Tab").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(GameObject.Find("Star1").transform.Find("Collectable").gameObject.activeSelf);
        Assert.True(GameObject.Find("Star2").transform.Find("NotCollectable").gameObject.activeSelf);
        // At the last tier the counter shows the count against the final threshold, 100/100.
        Assert.Equal("100/100", TextOf("Rescued HuddleUp", "Counter"));

        // Running totals after each claim: tiers pay 1, 5 and 10 bills, so the display reads 1,
        // then 1+5=6, then 6+10=16.
        string[] bills = { "1", "6", "16" };
        foreach (string expected in bills)
        {
            Host.Click("Claim Rescued HuddleUp");
            // One step lets the reward popup update the bills text; Reward OK closes it before the
            // next claim.
            Driver.Step();
            Assert.Equal(expected, TextOf("Bills"));
            Host.Click("Reward OK");
            Driver.Step();
        }
        // Once all three tiers are claimed, the claim button is removed from the scene.
        Assert.Null(GameObject.Find("Claim Rescued HuddleUp"));
        Assert.Equal(16, StoreData.InventoryCount(Currencies.Bills));

        Host.Click("Grown Tab");
        Assert.True(GameObject.Find("Grown Menu").activeSelf);
        Assert.Null(GameObject.Find("Rescued Menu"));
        // Switching to Grown sets the list's scroll position to 1 - 900/2800, about 0.679, checked
        // to three places.
        Assert.Equal(1f - 900f / 2800f, GameObject.Find("AchievementMask").GetComponent<ScrollRect>().verticalNormalizedPosition, 3);
    }

    [Fact]
    public void ModeTabsOpenFromLevel36AndTheMysteryTabFrom80()
    {
        OpenMenus();
        Assert.Null(GameObject.Find("Tab Timed"));

        // Stars on 4-4 open the Timed tab, whose unlock panel is spawned on the next visit to the
        // menus, while Mystery stays disabled.
        SaveManager.SetStars("4-4", 3, true);
        OpenMenus();
        Assert.NotNull(GameObject.Find("Panel_UnlockTimed(Clone)"));
        Assert.False(GameObject.Find("Tab Mystery").GetComponent<Button>().interactable);
        Host.Click("Tab Timed");
        Assert.Equal(GameMode.GameType.TIME, GameMode.Active);
        // The selected tab shows its "on" sprite.
        Assert.Equal("Tab Timed on", GameObject.Find("Tab Timed").GetComponent<Image>().sprite.name);

        // One star on 8-8 opens Mystery: its unlock panel appears and the Lock child is gone.
        SaveManager.SetStars("8-8", 1, true);
        OpenMenus();
        Assert.NotNull(GameObject.Find("Panel_UnlockMystery(Clone)"));
        Assert.Null(GameObject.Find("Tab Mystery").transform.Find("Lock"));
        Host.Click("Tab Standard");
        Assert.Equal(GameMode.GameType.STANDARD, GameMode.Active);
    }

    [Fact]
    public void DeletingDataEmptiesTheSaveFileAndRestarts()
    {
        // The popup is given an AudioSource and a Text for Count before SetReward(1), which leaves
        // one bill in the store, as the file check shows.
        ClaimRewardPopup popup = new GameObject("popup", typeof(AudioSource)).AddComponent<ClaimRewardPopup>();
        popup.Count = popup.gameObject.AddComponent<Text>();
        popup.SetReward(1);
        StoreData.EnableInventory(TubeUnlocks.Tube1, false);
        SaveManager.SetFizzieFountainUnlock(true);
        SecurePersistentData.Save();
        // Each saved entry holds the key, a type name and the value, separated by tabs.
        string file = Path.Combine(DataFolder, "persistent.dat");
        string saved = File.ReadAllText(file);
        Assert.Contains(Currencies.Bills + "\tint\t1", saved);
        Assert.Contains(TubeUnlocks.Tube1 + "\tbool\tTrue", saved);

        OpenMenus();
        // The fountain unlock set above means the menus show no FountainLock.
        Assert.Null(GameObject.Find("FountainLock"));
        Host.Click("DeleteData");
        Host.Click("Yes");
        // One step after confirming with Yes, the first scene is loaded and the save is gone.
        Driver.Step();

        Assert.Equal(Scenes.First, Application.loadedLevelName);
        Assert.False(File.Exists(file));
        Assert.Equal(0, StoreData.InventoryCount(Currencies.Bills));
        Assert.False(SaveManager.GetFizzieFountainUnlock());
    }

    [Fact]
    public void DisplaysShowTheSavedCounts()
    {
        // Counts are saved before the UI is built, so each display must read the stored value when
        // it starts.
        StoreData.IncrementInventory(Powerups.Gloop, 3);
        StoreData.IncrementInventory(Currencies.Coins, 40);
        PlayerPrefs.SetInt("profile/best", 7);
        CoinCounter coins = null;
        FizziePriceText price = null;
        Image lockImage = null;
        GameObject tubes = null, slot = null;
        Driver.Build(() =>
        {
            coins = Scenes.MakeUI("Coins", null, Vector2.zero, Vector2.one, typeof(CoinCounter)).GetComponent<CoinCounter>();
            Scenes.MakeUI("Text", coins.transform, Vector2.zero, Vector2.one, typeof(Text));
            Scenes.MakeUI("Count", null, Vector2.zero, Vector2.one, typeof(Text)).AddComponent<FizzieCounterText>().FizzieIndex = 1;
            GameObject best = Scenes.MakeUI("Best", null, Vector2.zero, Vector2.one, typeof(Text), typeof(PlayerPrefText));
            // Points the private key field at the pref written above.
            Scenes.Set(best.GetComponent<PlayerPrefText>(), "m_id", "profile/best");

            GameObject icon = Scenes.MakeUI("Icon", null, Vector2.zero, Vector2.one, typeof(Button));
            price = Scenes.MakeUI("Price", icon.transform, Vector2.zero, Vector2.one, typeof(Button), typeof(Image), typeof(FizziePriceText)).GetComponent<FizziePriceText>();
            Scenes.MakeUI("PriceText", price.transform, Vector2.zero, Vector2.one, typeof(Text));
            FizziePopupLock popupLock = icon.AddComponent<FizziePopupLock>();
            popupLock.Icon = icon.GetComponent<Button>();
            popupLock.Price = price.GetComponent<Button>();
            lockImage = popupLock.Lock = Scenes.MakeUI("Lock", icon.transform, Vector2.zero, Vector2.one, typeof(Image)).GetComponent<Image>();

            tubes = Scenes.MakeUI("Tubes", null, Vector2.zero, Vector2.one, typeof(MasterTubeController));
            for (int i = 0; i < 8; i++) Scenes.MakeUI("Tube" + i, tubes.transform, Vector2.zero, Vector2.one, typeof(Text));

            GameObject dock = Scenes.MakeUI("Dock", null, Vector2.zero, Vector2.one);
            slot = Scenes.MakeUI("Slot", dock.transform, Vector2.zero, Vector2.one, typeof(Image), typeof(AlienPowerSlot));
            Scenes.MakeUI("Label", dock.transform, Vector2.zero, Vector2.one, typeof(Text));
            slot.GetComponent<AlienPowerSlot>().itemId = "attract";
        });
        Driver.Step();
        // 40 saved coins plus 10 added show as 50, padded to six digits, once 0.2 seconds have
        // run.
        coins.AddCoins(10);
        Driver.Run(0.2f);

        Assert.Equal("000050", coins.GetComponentInChildren<Text>().text);
        Assert.Equal("3", TextOf("Count"));
        Assert.Equal("7", TextOf("Best"));
        // The fizzie's price is 100; its price button is disabled and the lock image is shown.
        Assert.Equal("100", TextOf("PriceText"));
        Assert.False(price.GetComponent<Button>().interactable);
        Assert.True(lockImage.enabled);
        // Tube1 shows the same 3 as the counter with FizzieIndex 1.
        Assert.Equal("3", tubes.transform.Find("Tube1").GetComponent<Text>().text);
        // No attract power is saved, so the label reads 0 and the slot is greyed.
        Assert.Equal("0", TextOf("Label"));
        Assert.Equal(Color.gray, slot.GetComponent<Image>().color);
    }

    [Fact]
    public void APurchaseNeedsTheCurrencyAndSavesTheItemAndThePrice()
    {
        UIPurchaseItem item = null;
        AlienPowerTubeSlot slot = null;
        AlienPowerInfoDialog dialog = null;
        Driver.Build(() =>
        {
            slot = Scenes.MakeUI("Slot", null, Vector2.zero, Vector2.one, typeof(Image), typeof(AlienPowerTubeSlot)).GetComponent<AlienPowerTubeSlot>();
            slot.itemId = Powerups.Zone;
            dialog = Scenes.MakeUI("Info", null, Vector2.zero, Vector2.one, typeof(AlienPowerInfoDialog)).GetComponent<AlienPowerInfoDialog>();
            Scenes.Set(dialog, "m_powerImage", dialog.gameObject.AddComponent<Image>());
            item = Scenes.MakeUI("Buy", dialog.transform, Vector2.zero, Vector2.one, typeof(Image), typeof(Button), typeof(UIPurchaseItem)).GetComponent<UIPurchaseItem>();
            // A price of 3 against 5 bills: one purchase fits, and the 2 left are too few for a
            // second.
            Scenes.Set(item, "m_price", 3);
            // The click is wired here, so Host.Click reaches Purchase.
            item.GetComponent<Button>().onClick.AddListener(item.Purchase);
        });
        StoreData.IncrementInventory(Currencies.Bills, 5);
        // SetPower tells the dialog which power the Buy button sells.
        dialog.SetPower(slot);

        Host.Click("Buy");
        Assert.Equal(1, StoreData.InventoryCount(Powerups.Zone));
        Assert.Equal(2, StoreData.InventoryCount(Currencies.Bills));
        Assert.False(item.GetComponent<Button>().interactable);

        // Calling Purchase past the disabled button changes nothing: still one Zone and two bills.
        item.Purchase();
        Assert.Equal(1, StoreData.InventoryCount(Powerups.Zone));
        Assert.Equal(2, StoreData.InventoryCount(Currencies.Bills));
        // After reloading from the folder, the bought Zone is still counted.
        Reload();
        Assert.Equal(1, StoreData.InventoryCount(Powerups.Zone));
    }

    [Fact]
    public void SavedValuesComeBackWithTheirTypes()
    {
        SecurePersistentData.Set("int", 3);
        SecurePersistentData.Set("bool", true);
        SecurePersistentData.Set("float", 1.5f);
        // A tab and a newline inside the value must survive, even though saved entries use tabs as
        // separators.
        SecurePersistentData.Set("text", "a\tb\nc");
        SecurePersistentData.Set("none", null, true);

        Reload();

        Assert.Equal(3, (int)SecurePersistentData.Get("int"));
        Assert.True((bool)SecurePersistentData.Get("bool"));
        Assert.Equal(1.5f, (float)SecurePersistentData.Get("float"));
        Assert.Equal("a\tb\nc", (string)SecurePersistentData.Get("text"));
        // A key saved as null comes back null, not the default passed to Get.
        Assert.Null(SecurePersistentData.Get("none", "default"));
    }

    [Fact]
    public void SetStarsKeepsTheBestAndAdvancesTheFurthestLevel()
    {
        // A fresh save starts with furthest level 1.
        Assert.Equal(1, SaveManager.GetFurthestLevel());
        SaveManager.SetStars("2-3", 2, false);
        // A lower later score does not replace the 2 stars already kept for 2-3.
        SaveManager.SetStars("2-3", 1, false);
        SaveManager.SetStars("1-0", 3, false);
        SaveManager.SetStars("3-0", 0, false);

        // Key "2-3" is read back through GetStars(1, 3).
        Assert.Equal(2, SaveManager.GetStars(1, 3));
        Assert.Equal(15, SaveManager.GetFurthestLevel());
        // Total 5 is 2 stars from 2-3 plus 3 from 1-0; the 0-star result on 3-0 adds none.
        Assert.Equal(5, SaveManager.GetTotalStars());
    }
}
