/*
 * Builds two scenes registered with the driver: the fizzie fountain and the tube room.
 * BuildFountain makes a TubeGrowthManager first and fills its sprite, colour, animator and sound
 * arrays, with one entry per fizzie. It then builds one pod per TubeUnlocks entry and the HUD.
 * Last it builds the picker, the speed-up dialog and the pod unlock dialog and hands them to the
 * manager. Components are wired by direct field assignment, by Set with a field name, or by
 * callbacks passed to MakeButton. BuildTubeRoom wires its tubes and dialogs to a
 * TubeMenuController in the same ways.
 */
using System;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The fizzie fountain (growth pods, the fizzie picker, the speed-up and pod unlock dialogs, the
/// fountain tutorial's steps, the bill store), the fountain's button for the level select, and the
/// older PlayerPrefs tube room.
/// </summary>
public static partial class Scenes
{
    /// <summary>The game's code names no scene for the fountain; its level select button loads this one.</summary>
    public const string Fountain = "Fizzie Fountain";
    /// <summary>
    /// Both names are the keys given to Driver.RegisterScene below. The level select button's
    /// StartLoad uses the same Fountain string.
    /// </summary>
    public const string TubeRoom = "Tube Room";

    /// <summary>The fizzies in Powerups.All order, as the picker's buttons are named ("Grow" + name).</summary>
    public static readonly string[] FizzieNames = { "HuddleUp", "Gloop", "Radicola", "Zone", "O2Lite", "VitaRoot", "CherryBoom", "ZeroCool" };

    static void RegisterFountain()
    {
        // Only the builder delegates are passed here; neither scene is built until it is loaded.
        Driver.RegisterScene(Fountain, BuildFountain);
        Driver.RegisterScene(TubeRoom, BuildTubeRoom);
    }

    static void MakePrefsText(string name, Transform parent, Vector2 position, PrefsText.Data data)
    {
        // No text is given to the Text here. PrefsText is told which stored value to show, and
        // PrefsTextUpdater sits beside it.
        GameObject go = MakeUI(name, parent, position, new Vector2(200, 40), typeof(Text));
        go.AddComponent<PrefsText>().DataToDisplay = data;
        go.AddComponent<PrefsTextUpdater>();
    }

    /// <summary>A popup prefab: a panel with a message, its icon (which it fades) and a close button.</summary>
    static GameObject MakePopupPrefab(string name, string message)
    {
        // The panel is made with a null parent. Its children are all added before Driver.Prefab is
        // called, so the prefab receives the whole popup.
        GameObject popup = MakeUI(name, null, Vector2.zero, new Vector2(500, 400), typeof(Image));
        AlphaController closer = popup.AddComponent<AlphaController>();
        MakeSprite("Icon", popup.transform, new Vector2(1, 1));
        MakeText("Message", popup.transform, new Vector2(0, 150), message);
        // Closing calls DestroySelf on the AlphaController on the panel itself.
        MakeButton("CloseButton", popup.transform, new Vector2(0, -150), "Close", closer.DestroySelf);
        return Driver.Prefab(popup);
    }

    /// <summary>The bill store: a buy button for each of CurrencyPacks.All, paying CurrencyPacks.Value.</summary>
    static GameObject MakeBillStorePrefab()
    {
        GameObject store = MakePopupPrefab("BillStore", "Bills");
        // The buttons step 70 down from y = 80: the first pack sits at 80 and the third at -60.
        // Each label reads CurrencyPacks.Value at the same index.
        for (int i = 0; i < CurrencyPacks.All.Length; i++)
        {
            // The id is copied into a local inside the loop so each lambda keeps its own pack. A
            // for loop's i is one variable shared by every iteration, so a lambda that captured it
            // would see its final value.
            string id = CurrencyPacks.All[i];
            MakeButton("BuyPack" + (i + 1), store.transform, new Vector2(0, 80 - 70 * i), CurrencyPacks.Value[i] + " bills", () => Purchaser.BuyProductID(id));
        }
        return store;
    }

    /// <summary>The level select's fountain button: it blinks when a pod is ready and is greyed out until the fountain unlocks.</summary>
    public static Button MakeFountainButton(Transform parent, Vector2 position)
    {
        // Pressing starts a load of the Fountain name, the same key RegisterFountain registers.
        Button button = MakeButton("FizzieFountainButton", parent, position, "Fountain", () => LoadToScene.StartLoad(Fountain));
        button.GetComponent<Image>().sprite = Sprite.Blank("FountainButton", 1, 1);
        // SpriteState is a struct, so a copy is changed and assigned back. Setting pressedSprite
        // directly on the property's value would not compile.
        SpriteState lit = button.spriteState;
        lit.pressedSprite = Sprite.Blank("FountainButtonLit", 1, 1);
        button.spriteState = lit;
        button.gameObject.AddComponent<FizzieFountainButtonNotification>();
        MakeUI("Lock", button.transform, Vector2.zero, new Vector2(60, 60), typeof(Image)).AddComponent<LockCheck>();
        return button;
    }

    // ---- the fizzie fountain ------------------------------------------------------------------

    static void BuildFountain()
    {
        MakeCamera(5f);
        Transform canvas = MakeCanvas("_FinalCanvas");
        // The popups go under the canvas's first child.
        Transform popups = MakeUI("Popups", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height)).transform;

        // The menu object carries GamePause and the GameMenuController whose LoadLevelSelect the
        // Back button calls.
        GameObject menu = Make("GameMenu", canvas, typeof(GamePause));
        GameMenuController gameMenu = menu.AddComponent<GameMenuController>();

        // The one Advertiser is shared. The manager and the speed-up dialog take it, and the store
        // buttons take its OfflinePrefab.
        Advertiser ads = Make("Ads", canvas).AddComponent<Advertiser>();
        ads.OfflinePrefab = MakePopupPrefab("OfflinePopup", "No connection");
        // The bill store prefab is made once and given to both the HUD store button and the
        // speed-up dialog's More bills button.
        GameObject billStore = MakeBillStorePrefab();

        GameObject fountain = MakeUI("Fountain", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        TubeGrowthManager manager = fountain.AddComponent<TubeGrowthManager>();
        manager.Ads = ads;
        manager.OutOfOrder = Sprite.Blank("OutOfOrder", 1, 1);
        manager.OutOfOrderLit = Sprite.Blank("OutOfOrderLit", 1, 1);
        manager.Fill = Sprite.Blank("Fill", 1, 1);
        manager.FillLit = Sprite.Blank("FillLit", 1, 1);
        manager.BabyFizzie = Sprite.Blank("BabyFizzie", 1, 1);
        // Every per-fizzie array is sized by Powerups.All.Length, but the loop reads FizzieNames
        // by the same index. So Powerups.All must have no more than FizzieNames' eight entries.
        int count = Powerups.All.Length;
        manager.Aliens = new Sprite[count];
        manager.Buttons = new Sprite[count];
        manager.ButtonsLit = new Sprite[count];
        manager.AlienColors = new Color[count];
        manager.AdultFizzies = new Animator[count];
        GameObject adults = Make("AdultFizzies", fountain.transform);
        // All adult animators hang under this one inactive parent, so none of them shows until it
        // is activated.
        adults.SetActive(false);
        for (int i = 0; i < count; i++)
        {
            manager.Aliens[i] = Sprite.Blank(FizzieNames[i], 1, 1);
            manager.Buttons[i] = Sprite.Blank("Fill" + FizzieNames[i], 1, 1);
            manager.ButtonsLit[i] = Sprite.Blank("FillLit" + FizzieNames[i], 1, 1);
            // The colours run from red toward blue by i / count. With eight fizzies the first is
            // pure red and the last is 7/8 of the way, never full blue.
            manager.AlienColors[i] = Color.Lerp(Color.red, Color.blue, i / (float)count);
            manager.AdultFizzies[i] = Make("Adult" + FizzieNames[i], adults.transform, typeof(Animator)).GetComponent<Animator>();
            manager.AdultFizzies[i].runtimeAnimatorController = new RuntimeAnimatorController { name = "Adult" + FizzieNames[i] };
        }
        // AudioClip.Create takes a sample count, then channels and rate. So 22050 samples at 44100
        // Hz is half a second of mono, and the 88200-sample bottle clip lasts two seconds.
        manager.PurchaseSound = AudioClip.Create("Purchase", 22050, 1, 44100, false);
        manager.BottleFilling = fountain.AddComponent<AudioSource>();
        manager.BottleFilling.clip = AudioClip.Create("BottleFilling", 88200, 1, 44100, false);

        // The +1 and bubble prefabs are made once and passed to every pod.
        GameObject plusOne = Driver.Prefab(MakeUI("PlusOne", null, Vector2.zero, new Vector2(60, 40), typeof(Text)));
        plusOne.GetComponent<Text>().text = "+1";
        GameObject bubble = Driver.Prefab(MakeUI("Bubble", null, Vector2.zero, new Vector2(10, 10), typeof(Image), typeof(Animator), typeof(ParticleBaseClass)));
        bubble.AddComponent<DestroyTimer>().timer = 1f;
        // Pods sit four to a row, 200 apart, with rows 300 apart. For example index 5 is at (-300
        // + 200, 250 - 300) = (-100, -50).
        for (int i = 0; i < TubeUnlocks.All.Length; i++)
            MakePod(fountain.transform, i, new Vector2(-300 + 200 * (i % 4), 250 - 300 * (i / 4)), plusOne, bubble);

        Transform hud = MakeUI("Hud", canvas, new Vector2(0, 450), new Vector2(Screen.width, 100)).transform;
        MakePrefsText("Coins", hud, new Vector2(-300, 0), PrefsText.Data.Coins);
        MakePrefsText("Bills", hud, new Vector2(-100, 0), PrefsText.Data.Bills);
        GameObject counts = MakeUI("FizzieCounts", hud, new Vector2(0, -50), new Vector2(800, 40));
        // The count texts are 100 apart from x = -350, so index 7 sits at 350. Each name joins the
        // index and the fizzie, as in "Count2 Radicola".
        for (int i = 0; i < count; i++) MakeText("Count" + i + " " + FizzieNames[i], counts.transform, new Vector2(-350 + 100 * i, 0));
        counts.AddComponent<MasterTubeController>();
        IAPStoreButton store = MakeButton("StoreButton", hud, new Vector2(150, 0), "Store").gameObject.AddComponent<IAPStoreButton>();
        store.IAPStorePopupPrefab = billStore;
        store.OfflinePopupPrefab = ads.OfflinePrefab;
        // OnPressed is added to the button's onClick here, after IAPStoreButton is attached.
        store.GetComponent<Button>().onClick.AddListener(store.OnPressed);
        // Only the Store and Back buttons get a TutorialRestrictor; the pods' fill buttons and the
        // dialogs do not.
        store.gameObject.AddComponent<TutorialRestrictor>();
        MakeButton("BackButton", hud, new Vector2(350, 0), "Back", gameMenu.LoadLevelSelect).gameObject.AddComponent<TutorialRestrictor>();

        // The dialogs are made after the fountain and HUD, so as later siblings under the canvas
        // they draw over them. The tutorial, made last, draws over everything.
        manager.Dialog = MakePicker(canvas);
        manager.Purchase = MakeSpeedUpDialog(canvas, manager, ads, billStore);
        manager.TubeUnlock = MakePodUnlockDialog(canvas, manager);
        MakeFountainTutorial(canvas);
    }

    static void MakePod(Transform parent, int index, Vector2 position, GameObject plusOne, GameObject bubble)
    {
        // The name counts from 1 while Index counts from 0, so index 0 is "Pod1".
        GameObject go = MakeUI("Pod" + (index + 1), parent, position, new Vector2(180, 280));
        Transform t = go.transform;
        TubeGrowthPod pod = go.AddComponent<TubeGrowthPod>();
        pod.Index = index;
        MakeButton("FillButton", t, new Vector2(0, -110), null, pod.OnPressed);
        // The Fluid image is a child of the mask and has the same 120 by 200 size.
        pod.Mask = (RectTransform)MakeUI("Mask", t, new Vector2(0, -80), new Vector2(120, 200)).transform;
        MakeUI("Fluid", pod.Mask, Vector2.zero, new Vector2(120, 200), typeof(Image));
        pod.Stream = MakeUI("Stream", t, new Vector2(0, 100), new Vector2(20, 60), typeof(Image));
        pod.StreamDetail = MakeUI("StreamDetail", t, new Vector2(0, 100), new Vector2(20, 60), typeof(Image));
        pod.Splash = (RectTransform)MakeUI("Splash", t, new Vector2(0, -80), new Vector2(120, 20), typeof(Image)).transform;
        pod.SplashDetail = (RectTransform)MakeUI("SplashDetail", t, new Vector2(0, -80), new Vector2(120, 20), typeof(Image)).transform;
        pod.PodHolder = MakeUI("PodHolder", t, Vector2.zero, new Vector2(140, 240), typeof(Image));
        pod.Pod = MakeUI("Pod", t, Vector2.zero, new Vector2(140, 240), typeof(Image));
        pod.Fizz = MakeUI("Fizz", t, Vector2.zero, new Vector2(80, 80), typeof(Image), typeof(Animator));
        // Each pod gets its own controller. Idle is the looping state, the other two last a second
        // and a half each, and no defaultState is set here.
        RuntimeAnimatorController growth = new RuntimeAnimatorController { name = "Fizz" };
        growth.AddState("Idle", 1f, true);
        growth.AddState("BabyFadeOut", 1.5f);
        growth.AddState("FizzieGrowthAdultAnime", 1.5f);
        pod.Fizz.GetComponent<Animator>().runtimeAnimatorController = growth;
        pod.FizzAdult = MakeUI("FizzAdult", t, Vector2.zero, new Vector2(100, 100), typeof(Image), typeof(Animator));
        pod.FizzAdult.SetActive(false);
        pod.FizzSleepingParticle = MakeUI("FizzSleepingParticle", t, new Vector2(0, 50), new Vector2(40, 40), typeof(Animator));
        pod.Screen = MakeText("Screen", t, new Vector2(0, 130));
        pod.PlusOneAnimation = plusOne;
        pod.CollectFizzieSound = AudioClip.Create("CollectFizzie", 44100, 1, 44100, false);
        pod.CollectedFizzieSoundAfter = AudioClip.Create("CollectedFizzie", 22050, 1, 44100, false);
        // The pod gets an empty array of its own; the adult animators are held by the manager's
        // AdultFizzies.
        pod.AdultFizzieAnimators = new Animator[0];
        CustomParticleSystem particles = MakeUI("TransitionFizz", t, Vector2.zero, new Vector2(100, 100)).AddComponent<CustomParticleSystem>();
        // The particles start switched off. When on, they spawn bubbles at their own transform
        // every 0.1 to 0.2 seconds with velocity (0, 50).
        particles.IsActive = false;
        particles.BubblePrefab = bubble;
        particles.SpawnTransform = particles.transform;
        particles.TimeBetweenBubblesMIN = 0.1f;
        particles.TimeBetweenBubblesMAX = 0.2f;
        particles.Velocity = new Vector2(0, 50);
        pod.TransitionFizz = particles;
    }

    /// <summary>The fizzie picker: a button per fizzie with its coin price and the number owned.</summary>
    static TubeGrowthPicker MakePicker(Transform canvas)
    {
        GameObject go = MakeUI("FizziePicker", canvas, Vector2.zero, new Vector2(800, 600), typeof(Image));
        TubeGrowthPicker picker = go.AddComponent<TubeGrowthPicker>();
        // 441000 samples at 44100 Hz makes a ten-second music clip.
        picker.ElevatorMusic = AudioClip.Create("ElevatorMusic", 441000, 1, 44100, false);
        picker.StartGrowingSound = AudioClip.Create("StartGrowing", 22050, 1, 44100, false);
        picker.PurchaseSound = AudioClip.Create("Purchase", 22050, 1, 44100, false);
        MakePrefsText("Coins", go.transform, new Vector2(0, 260), PrefsText.Data.Coins);
        for (int i = 0; i < Powerups.All.Length; i++)
        {
            // index copies i so each button's lambda passes its own fizzie. Entries sit four to a
            // row, so fizzie 5 lands at (-100, -80).
            int index = i;
            Button entry = MakeButton("Grow" + FizzieNames[i], go.transform, new Vector2(-300 + 200 * (i % 4), 120 - 200 * (i / 4)), FizzieNames[i], () => picker.OnPressed(index));
            // The price button calls the same OnPressed(index) as the icon, so tapping either one
            // picks that fizzie.
            Button price = MakeButton("Price", entry.transform, new Vector2(0, -50), "", () => picker.OnPressed(index));
            price.gameObject.AddComponent<FizziePriceText>().FizzieIndex = i;
            MakeText("Owned", entry.transform, new Vector2(0, 50)).gameObject.AddComponent<FizzieCounterText>().FizzieIndex = i;
            // The lock component is given the entry, its price button, that button's
            // FizziePriceText and a Lock image over the entry.
            FizziePopupLock popupLock = entry.gameObject.AddComponent<FizziePopupLock>();
            popupLock.Icon = entry;
            popupLock.Price = price;
            popupLock.PriceText = price.GetComponent<FizziePriceText>();
            popupLock.Lock = MakeUI("Lock", entry.transform, Vector2.zero, new Vector2(40, 40), typeof(Image)).GetComponent<Image>();
        }
        MakeButton("CloseButton", go.transform, new Vector2(0, -260), "Close", picker.CloseDialog);
        return picker;
    }

    static GameObject MakeSpeedUpDialog(Transform canvas, TubeGrowthManager manager, Advertiser ads, GameObject billStore)
    {
        GameObject go = MakeUI("SpeedUp", canvas, Vector2.zero, new Vector2(600, 400), typeof(Image));
        MakeText("Message", go.transform, new Vector2(0, 150), "Speed up growth?");
        MakePrefsText("Bills", go.transform, new Vector2(0, 100), PrefsText.Data.Bills);
        // Each choice passes two callbacks. Gem accepts the paid unlock and cancels the ad, Ad
        // shows the ad and cancels the paid unlock, and Cancel cancels both.
        MakeButton("GemButton", go.transform, new Vector2(-200, 0), "", manager.AcceptPaidUnlock, ads.CancelAd);
        MakeButton("AdButton", go.transform, new Vector2(0, 0), "Watch an ad", ads.ShowAd, manager.CancelPaidUnlock);
        MakeButton("CancelButton", go.transform, new Vector2(200, 0), "Cancel", manager.CancelPaidUnlock, ads.CancelAd);
        // More bills opens the same bill store prefab as the HUD's Store button, with the
        // advertiser's offline popup beside it.
        IAPFountainButton moreBills = MakeButton("MoreBillsButton", go.transform, new Vector2(0, -100), "More bills").gameObject.AddComponent<IAPFountainButton>();
        moreBills.IAPPopupPrefab = billStore;
        moreBills.OfflinePrefab = ads.OfflinePrefab;
        moreBills.GetComponent<Button>().onClick.AddListener(moreBills.OnPressed);
        MakeUI("_IAPPanel", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        return go;
    }

    static GameObject MakePodUnlockDialog(Transform canvas, TubeGrowthManager manager)
    {
        GameObject go = MakeUI("UnlockPod", canvas, Vector2.zero, new Vector2(600, 400), typeof(Image));
        MakeText("Message", go.transform, new Vector2(0, 150), "Unlock this pod?");
        MakePrefsText("Coins", go.transform, new Vector2(-150, 100), PrefsText.Data.Coins);
        MakePrefsText("Bills", go.transform, new Vector2(150, 100), PrefsText.Data.Bills);
        // The coin button passes 1 and marks its TubePriceText as Coin. The gem button passes 0
        // and keeps the default.
        MakeButton("AcceptCoinButton", go.transform, new Vector2(-200, 0), "", () => manager.AcceptUnlockTube(1)).gameObject.AddComponent<TubePriceText>().Coin = true;
        MakeButton("AcceptGemButton", go.transform, new Vector2(0, 0), "", () => manager.AcceptUnlockTube(0)).gameObject.AddComponent<TubePriceText>();
        MakeButton("CancelButton", go.transform, new Vector2(200, 0), "Cancel", manager.CancelUnlockTube);
        return go;
    }

    /// <summary>The fountain tutorial's steps, found by name in this order as the player goes on.</summary>
    static void MakeFountainTutorial(Transform canvas)
    {
        Transform steps = MakeUI("Tutorial", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height)).transform;
        // The bool picks the component. True adds a TutorialStandard, which starts disabled; false
        // adds a TutorialGeneric, which stays enabled.
        MakeTutorialStep(steps, "PickHuddleTutorial", "Tap the pod and pick Huddle Up", false);
        MakeTutorialStep(steps, "PayForHuddleTutorial", "Tap the pod to speed it up", true);
        MakeTutorialStep(steps, "PayCrystalArrowTutorial", "Pay a bill to finish now", false);
        MakeTutorialStep(steps, "TapToCollectHuddleTutorial", "Tap the pod to collect", true);
        MakeTutorialStep(steps, "FizzieFountainEndTutorial", "Take your fizzies into the levels", false);
    }

    static void MakeTutorialStep(Transform parent, string name, string hint, bool standard)
    {
        GameObject step = MakeUI(name, parent, Vector2.zero, new Vector2(400, 100));
        GameObject content = MakeText("Hint", step.transform, Vector2.zero, hint).gameObject;
        // The hint of every step starts hidden, whichever tutorial component holds it.
        content.SetActive(false);
        if (standard)
        {
            TutorialStandard tutorial = step.AddComponent<TutorialStandard>();
            Set(tutorial, "m_content", content);
            tutorial.enabled = false;
        }
        else
        {
            Set(step.AddComponent<TutorialGeneric>(), "m_content", content);
        }
    }

    // ---- the PlayerPrefs tube room ------------------------------------------------------------

    static void BuildTubeRoom()
    {
        MakeCamera(5f);
        Transform canvas = MakeCanvas("Canvas");
        GameObject room = MakeUI("TubeRoom", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(CanvasGroup));
        // Six tubes sit three to a row, 250 apart, with rows 300 apart. For example tube index 4
        // is at (0, -100).
        for (int i = 0; i < 6; i++)
        {
            GameObject tube = MakeUI("Tube" + (i + 1), room.transform, new Vector2(-250 + 250 * (i % 3), 200 - 300 * (i / 3)), new Vector2(180, 280), typeof(Image), typeof(Animator));
            TubeController controller = tube.AddComponent<TubeController>();
            controller.tubeIndex = i;
            Set(controller, "m_timerText", MakeText("Timer", tube.transform, new Vector2(0, 160)));
        }
        MakePrefsText("Coins", room.transform, new Vector2(-300, 450), PrefsText.Data.Coins);
        MakePrefsText("Bills", room.transform, new Vector2(-100, 450), PrefsText.Data.Bills);

        GameObject fill = MakeUI("FillTubeDialog", canvas, Vector2.zero, new Vector2(600, 400), typeof(Image));
        TubeFillController filler = fill.AddComponent<TubeFillController>();
        // These ids name the items and, with the "power/" prefix, the PlayerPrefs key shown under
        // each button.
        string[] aliens = { "attract", "glue", "speaker", "shield", "gravity", "platform", "timebomb", "stasis" };
        for (int i = 0; i < aliens.Length; i++)
        {
            // Four buttons to a row, 200 apart, so alien 6 sits at (100, 0).
            Button button = MakeButton("Fill " + aliens[i], fill.transform, new Vector2(-300 + 200 * (i % 4), 100 - 100 * (i / 4)), aliens[i]);
            TubePurchaseItem item = button.gameObject.AddComponent<TubePurchaseItem>();
            Set(item, "m_itemId", aliens[i]);
            // Every item here is priced at 0.
            Set(item, "m_price", 0);
            // The PlayerPrefs flag that lets the button fill a pod with this alien, shown under it.
            Set(MakeText("Unlocked", button.transform, new Vector2(0, -40)).gameObject.AddComponent<PlayerPrefText>(), "m_id", "power/" + aliens[i]);
            // UnityEvent listeners run in the order they are added, so the pod is filled before
            // the dialog hides. Each lambda captures this iteration's own item.
            button.onClick.AddListener(() => filler.FillTube(item));
            button.onClick.AddListener(() => fill.SetActive(false));
        }
        // The dialog is hidden only after all its buttons and listeners exist.
        fill.SetActive(false);

        GameObject growth = MakeUI("GrowthDialog", canvas, Vector2.zero, new Vector2(600, 400), typeof(Image));
        // This is a second TubeFillController, separate from the fill dialog's, so SpeedGrowth
        // runs on this one.
        TubeFillController speeder = growth.AddComponent<TubeFillController>();
        MakeButton("SpeedButton", growth.transform, new Vector2(-100, 0), "Finish now", speeder.SpeedGrowth, () => growth.SetActive(false));
        MakeButton("CloseButton", growth.transform, new Vector2(100, 0), "Close", () => growth.SetActive(false));
        growth.SetActive(false);

        TubeMenuController menu = room.AddComponent<TubeMenuController>();
        Set(menu, "m_fillTubeDialog", fill);
        Set(menu, "m_growthDialog", growth);
        // Two unlock dialogs are made: one offers bills only, and the other offers bills and
        // coins.
        Set(menu, "m_unlockDialog", MakeTubeUnlockDialog(canvas, "UnlockTubeDialog", false));
        Set(menu, "m_unlockDialogCoins", MakeTubeUnlockDialog(canvas, "UnlockTubeCoinsDialog", true));
        Set(menu, "m_speedCounterText", MakeText("SpeedCounter", room.transform, new Vector2(200, 450)));
        MakeButton("SpeedAllTubes", room.transform, new Vector2(-200, -450), "Speed all", menu.SpeedAllTubes);
        MakeButton("ResetTubes", room.transform, new Vector2(0, -450), "Reset", menu.ResetTubes);
    }

    static UnlockTubeController MakeTubeUnlockDialog(Transform canvas, string name, bool coins)
    {
        GameObject go = MakeUI(name, canvas, Vector2.zero, new Vector2(600, 400), typeof(Image));
        UnlockTubeController dialog = go.AddComponent<UnlockTubeController>();
        // Both items use the first price in their list, whichever tube is being unlocked.
        dialog.unlockGems = MakeTubeUnlockItem(go.transform, dialog, "UnlockWithBills", new Vector2(-150, 0), Currencies.Bills, TubeUnlocks.AllPriceBills[0]);
        if (coins) dialog.unlockCoins = MakeTubeUnlockItem(go.transform, dialog, "UnlockWithCoins", new Vector2(150, 0), Currencies.Coins, TubeUnlocks.AllPriceCoins[0]);
        MakeButton("CloseButton", go.transform, new Vector2(0, -150), "Close", () => go.SetActive(false));
        // The dialog starts hidden, and its Close button only hides it again.
        go.SetActive(false);
        return dialog;
    }

    static UIPurchaseItem MakeTubeUnlockItem(Transform parent, UnlockTubeController dialog, string name, Vector2 position, string currency, int price)
    {
        // The label is the price, a space and the currency string, so a price of 25 reads "25 "
        // followed by the currency.
        Button button = MakeButton(name, parent, position, price + " " + currency);
        UIPurchaseItem item = button.gameObject.AddComponent<UIPurchaseItem>();
        Set(item, "m_currency", currency);
        Set(item, "m_price", price);
        // Both listeners run on each click, the item's Purchase before the dialog's UnlockTube.
        button.onClick.AddListener(item.Purchase);
        button.onClick.AddListener(dialog.UnlockTube);
        return item;
    }
}
