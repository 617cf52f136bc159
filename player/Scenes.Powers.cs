using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The alien powers in a level: the power templates (BlockBehaviour objects) that a fizzie hands to
/// the block it captures, the fizzies that carry them, the dock (AlienPowerTubeController) that a
/// loaded fizzie is dragged from, and the fizzie vending menu (FizzieSelectMenu) that sells fizzies
/// for bills and loads one into the dock. The menu stays in a level only once the furthest level is
/// past the fifth, or on the fifth while it is the furthest, with its tutorial (its own rule); the
/// ship's arrival opens it.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The powers in alien type order (FizziePowerup minus one, as FizzieNames): the dock slots' ids,
    /// as the achievements name them.
    /// </summary>
    public static readonly string[] PowerNames = { "attract", "glue", "speaker", "shield", "gravity", "platform", "timebomb", "stasis" };

    /// <summary>The fizzies' names as the code spells them ("Huddle Up" is the one the menu's tutorial keeps open).</summary>
    public static readonly string[] FizzieTitles = { "Huddle Up", "Gloop", "Radicola", "Zone", "O2 Lite", "Vita Root", "Cherry Boom", "Zero Cool" };

    /// <summary>What one and three fizzies cost in the vending menu, in bills.</summary>
    public const int FizziePriceOne = 2;
    public const int FizziePriceThree = 5;

    /// <summary>Where the dock sits in the world: a loaded fizzie is dragged from here.</summary>
    public static readonly Vector2 DockPosition = new Vector2(-7.5f, -5f);

    /// <summary>The dragged fizzie hangs this far from the finger (AlienPowerTubeController moves it so).</summary>
    public static readonly Vector2 FizzieGrabOffset = new Vector2(-1f, 0.5f);

    /// <summary>How long an alien warns before its power turns (the Warn state's length).</summary>
    public const float WarnSeconds = 2f;

    /// <summary>The layer of the meteors that a shield destroys.</summary>
    public const string MeteorLayer = "Meteor";

    static void AddPowers(Transform root)
    {
        UseAllBlocksLevelOver levelOver = root.GetComponentInChildren<UseAllBlocksLevelOver>();
        Transform canvas = GameObject.Find("_FinalCanvas").transform;
        Camera camera = UnityEngine.Object.FindObjectOfType<Camera>();
        Vector2 dockOnCanvas = (Vector2)camera.WorldToScreenPoint(DockPosition) - new Vector2(Screen.width / 2f, Screen.height / 2f);

        foreach (BlockBody block in root.Find("Blocks").GetComponentsInChildren<BlockBody>(true))
        {
            AddBlackHoleState(block);
        }

        BlockBehaviour[] templates = PowerTemplates();
        Transform[] fizzies = new Transform[PowerNames.Length];
        for (int i = 0; i < fizzies.Length; i++)
        {
            fizzies[i] = PowerFizzie(i, templates[i]);
        }

        // The dock: the loaded fizzie's image, a slot for each power, and the button that opens the menu.
        GameObject tubeObject = MakeUI("FizzieTube", canvas, dockOnCanvas, new Vector2(100, 100), typeof(Animator));
        tubeObject.GetComponent<Animator>().runtimeAnimatorController = Animation("FizzieTube", "Idle", "Close", "Leave");
        AlienPowerTubeController tube = tubeObject.AddComponent<AlienPowerTubeController>();
        Image selected = MakeUI("SelectedPower", tubeObject.transform, Vector2.zero, new Vector2(80, 80), typeof(Image)).GetComponent<Image>();
        selected.color = new Color(1, 1, 1, 0);
        Set(tube, "m_selectedPowerImage", selected);
        // The dock's light and its button to the menu go with the menu when a level has none.
        GameObject inDock = MakeUI("SelectedFizzieInDock", tubeObject.transform, Vector2.zero, new Vector2(90, 90));
        Button open = MakeButton("OpenFizzieMenu", inDock.transform, new Vector2(0, 90), "Fizzies", tube.OpenFizzieMenu);
        Set(tube, "m_openButton", open);
        tube.OpenButton = open.gameObject;
        AlienPowerTubeSlot[] slots = new AlienPowerTubeSlot[PowerNames.Length];
        GameObject slotHolder = MakeUI("PowerSlots", tubeObject.transform, Vector2.zero, Vector2.zero);
        for (int i = 0; i < slots.Length; i++)
        {
            GameObject slot = MakeUI(PowerNames[i] + "Slot", slotHolder.transform, Vector2.zero, new Vector2(80, 80), typeof(Image), typeof(Button));
            // The slots only hold the powers; the press goes to the loaded fizzie's image above them.
            slot.GetComponent<Image>().sprite = Sprite.Blank(FizzieNames[i], 1, 1);
            slot.GetComponent<Image>().raycastTarget = false;
            slots[i] = slot.AddComponent<AlienPowerTubeSlot>();
            slots[i].power = fizzies[i];
            slots[i].itemId = PowerNames[i];
            // The slot's stock of its power, counted in the label beside it.
            AlienPowerSlot stock = MakeUI("Stock", slot.transform, Vector2.zero, new Vector2(80, 80), typeof(Image)).AddComponent<AlienPowerSlot>();
            stock.GetComponent<Image>().raycastTarget = false;
            Set(stock, "m_power", fizzies[i]);
            stock.itemId = PowerNames[i];
            MakeText("Count", slot.transform, new Vector2(30, -30)).raycastTarget = false;
        }
        GameObject bubbles = MakeUI("Bubbles", tubeObject.transform, Vector2.zero, Vector2.zero);
        CustomParticleSystem particles = bubbles.AddComponent<CustomParticleSystem>();
        particles.SpawnTransform = bubbles.transform;
        particles.IsActive = false;

        // Pressing the loaded fizzie shows the info card beside the dock, with its power.
        AlienPowerInfoDialog info = MakeUI("PowerInfo", canvas, dockOnCanvas + new Vector2(110, 0), new Vector2(100, 100)).AddComponent<AlienPowerInfoDialog>();
        Set(info, "m_powerImage", MakeUI("PowerImage", info.transform, Vector2.zero, new Vector2(60, 60), typeof(Image)).GetComponent<Image>());
        // Its item buttons above it (clear of the ability row below, the dock's menu button and the bottle menu's buttons), for a
        // bill each: one more of the power shown, or one used at once.
        ItemButton<AlienPowerPurchaseItem>("BuyPower", info.transform, new Vector2(52, 105));
        ItemButton<UIPurchaseAndUseItem>("BuyAndUsePower", info.transform, new Vector2(52, 175));
        AlienPowerSelectedPowerSlotButton slotButton = selected.gameObject.AddComponent<AlienPowerSelectedPowerSlotButton>();
        Set(slotButton, "m_menu", tube);
        // The card shows once a press sets its power, so its buttons always buy the power shown.
        info.gameObject.SetActive(false);
        slotButton.onPointerDown.AddListener(() =>
        {
            if (tube.selectedPower == null) return;
            info.gameObject.SetActive(true);
            info.SetPower(tube.selectedPower);
        });

        FizzieSelectMenu menu = BuildFizzieMenu(canvas, dockOnCanvas, tube, slots, particles, levelOver.ConveyorForPlacement.gameObject);
        // The fizzie the window places shows in the dock: the object the dock hides while it is dragged, and shows again when it comes back.
        menu.SelectedFizzieInDock = menu.SelectedFizzieImage = inDock;
        tube.FizzieMenu = menu;
        levelOver.ShipDockHandlerObject.GetComponent<ShipDockHandler>().FizzieMenu = menu;
    }

    /// <summary>A store item button: its press buys the item it is set to.</summary>
    static T ItemButton<T>(string name, Transform parent, Vector2 position) where T : UIPurchaseItem
    {
        Button button = MakeButton(name, parent, position, null);
        T item = button.gameObject.AddComponent<T>();
        button.onClick.AddListener(item.Purchase);
        return item;
    }

    /// <summary>
    /// The vending menu: a button for each fizzie (directly under the menu, as FizzieSelectMenuButton
    /// asks), the confirm page with the buy-one and buy-three buttons, the bills and coins, and the
    /// window the bought fizzie drops into. Its animations run while the game is paused.
    /// </summary>
    static FizzieSelectMenu BuildFizzieMenu(Transform canvas, Vector2 dockOnCanvas, AlienPowerTubeController tube, AlienPowerTubeSlot[] slots, CustomParticleSystem bubbles, GameObject conveyor)
    {
        GameObject menuObject = MakeUI("FizzieMenu", canvas, new Vector2(0, 100), new Vector2(600, 700), typeof(Image), typeof(Animator), typeof(CanvasGroup));
        Animator menuAnimator = menuObject.GetComponent<Animator>();
        menuAnimator.runtimeAnimatorController = Animation("FizzieMenu", "Closed", "FizzieMenuOpen", "FizzieMenuClose");
        // Its clips keep it off the screen while closed; here the closed menu takes no touches.
        foreach (string state in new[] { "Closed", "FizzieMenuOpen", "FizzieMenuClose" })
        {
            menuAnimator.runtimeAnimatorController.AddPose(state, go => go.GetComponent<CanvasGroup>().blocksRaycasts = state == "FizzieMenuOpen");
        }
        menuAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        FizzieSelectMenu menu = menuObject.AddComponent<FizzieSelectMenu>();
        menu.MenuAnimator = menuAnimator;
        menu.TubeToUse = tube;
        menu.bubbles = bubbles;
        menu.ConveyorObject = conveyor;
        menu.CrystalAmountText = MakeText("Bills", menuObject.transform, new Vector2(-200, 320));
        menu.CoinAmount = MakeText("Coins", menuObject.transform, new Vector2(0, 320));
        MakeButton("ExitFizzieMenu", menuObject.transform, new Vector2(200, 320), "Close", menu.ExitFizzieMenu);

        // The arrow below the dock opens and closes the menu; the lock shows while it is locked. Both are small enough
        // to stay left of the ability row.
        menu.DownArrow = MakeButton("DownArrow", canvas, dockOnCanvas + new Vector2(0, -80), null, menu.HitArrow).gameObject;
        ((RectTransform)menu.DownArrow.transform).sizeDelta = new Vector2(60, 60);
        menu.DownArrow.SetActive(false);
        menu.LockIcon = MakeUI("LockIcon", canvas, dockOnCanvas + new Vector2(0, -80), new Vector2(40, 40), typeof(Image));

        // The window in the machine, and the bottles that can stand in it.
        GameObject window = MakeUI("FizzieWindow", menuObject.transform, new Vector2(0, -250), new Vector2(150, 150), typeof(Animator));
        RuntimeAnimatorController windowAnimation = Animation("FizzieWindow", "Empty", "PauseBeforeBottleDrop", "InsertFizzie", "EjectFizzie");
        windowAnimation.AddEvent("PauseBeforeBottleDrop", 0.9f, "ManualCloseFizzieMenu");
        windowAnimation.AddEvent("PauseBeforeBottleDrop", 1f, "ManualPlace");
        window.GetComponent<Animator>().runtimeAnimatorController = windowAnimation;
        window.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        // The machine's clunk as the bottle drops, heard through the menu's pause.
        window.AddComponent<SingleAnimationSound>().SoundToPlay = Sound(window, "vend");
        window.AddComponent<IgnoreListenerPause>();
        windowAnimation.AddEvent("PauseBeforeBottleDrop", 0f, "PlaySound");
        menu.FizzieWindow = window.AddComponent<FizzieWindowMonitor>();
        menu.FizzieWindow.FizzieSelect = menu;
        menu.FizzieHolder = MakeUI("FizzieHolder", menuObject.transform, Vector2.zero, Vector2.zero);
        menu.FizzieHolder.SetActive(false);
        menu.FizziesInSlot = new GameObject[FizzieNames.Length];
        for (int i = 0; i < FizzieNames.Length; i++)
        {
            menu.FizziesInSlot[i] = MakeUI(FizzieNames[i] + " Bottle", menu.FizzieHolder.transform, Vector2.zero, new Vector2(100, 100), typeof(Image));
        }

        // One button for each fizzie: its count, its picture, its lock and the plus sign of an empty stock.
        LevelUnlocks[] unlocks = (LevelUnlocks[])Enum.GetValues(typeof(LevelUnlocks));
        menu.FizzieButtons = new FizzieSelectMenuButton[FizzieNames.Length];
        for (int i = 0; i < FizzieNames.Length; i++)
        {
            GameObject buttonObject = MakeUI(FizzieNames[i], menuObject.transform, new Vector2(-225 + 150 * (i % 4), 150 - 160 * (i / 4)), new Vector2(130, 140), typeof(Image), typeof(Button));
            MakeText("Count", buttonObject.transform, new Vector2(0, -55));
            FizzieSelectMenuButton button = buttonObject.AddComponent<FizzieSelectMenuButton>();
            button.ButtonsFizziePowerup = (FizziePowerup)(i + 1);
            button.LevelPowerIsUnlocked = unlocks[i];
            button.FizzieName = FizzieTitles[i];
            button.PriceForOne = FizziePriceOne;
            button.PriceForThree = FizziePriceThree;
            button.Powerup = slots[i];
            button.FizzieImage = MakeUI("Picture", buttonObject.transform, Vector2.zero, new Vector2(100, 100), typeof(Image)).GetComponent<Image>();
            button.FizzieImage.sprite = slots[i].GetComponent<Image>().sprite;
            button.LockedImage = MakeUI("Locked", buttonObject.transform, Vector2.zero, new Vector2(60, 60), typeof(Image)).GetComponent<Image>();
            button.LockedImage.gameObject.SetActive(false);
            button.PlusSign = MakeUI("PlusSign", buttonObject.transform, new Vector2(40, -55), new Vector2(30, 30), typeof(Image)).GetComponent<Image>();
            button.PlusSign.gameObject.SetActive(false);
            buttonObject.GetComponent<Button>().onClick.AddListener(button.SelectButton);
            menu.FizzieButtons[i] = button;
        }

        // The confirm page: buy one or three of the fizzie picked, or go back.
        menu.ConfirmPage = MakeUI("ConfirmPage", menuObject.transform, Vector2.zero, new Vector2(500, 400), typeof(Image));
        menu.ConfirmPageFizzies = new[] { MakeUI("ConfirmFizzie", menu.ConfirmPage.transform, new Vector2(0, 100), new Vector2(120, 120), typeof(Image)) };
        menu.ConfirmCrystalText = MakeText("ConfirmBills", menu.ConfirmPage.transform, new Vector2(0, 0));
        Button buyOne = MakeButton("BuyOne", menu.ConfirmPage.transform, new Vector2(-120, -90), null, () => menu.PurchaseFizzie(1));
        Button buyThree = MakeButton("BuyThree", menu.ConfirmPage.transform, new Vector2(120, -90), null, () => menu.PurchaseFizzie(3));
        menu.OneFizzieButton = MakeText("Price", buyOne.transform, Vector2.zero);
        menu.ThreeFizzieButton = MakeText("Price", buyThree.transform, Vector2.zero);
        menu.ConfirmButtons = new[] { buyOne.gameObject, buyThree.gameObject };
        MakeButton("BackToSelect", menu.ConfirmPage.transform, new Vector2(0, -170), "Back", menu.ExitConfirmPage);
        menu.ConfirmPage.SetActive(false);

        // The slot a fizzie could be dropped into from the menu.
        FizzieMenuSlots dockSlot = Make("FizzieSlot", tube.transform).AddComponent<FizzieMenuSlots>();
        dockSlot.AlienTube = tube;
        dockSlot.FizzieMenu = menu;
        dockSlot.FizzieImage = tube.transform.Find("SelectedPower").GetComponent<Image>();
        dockSlot.ButtonToOpen = tube.OpenButton;
        menu.FizzieSlots = new[] { dockSlot };

        // The menu's tutorial (the menu keeps it on the fifth level only): the pick, the dock, the drop, the use.
        menu.TutorialObject = FizzieTutorial("FizzieTutorial", canvas, "Tap Huddle Up: the machine drops it into the dock.", 0f);
        menu.SecondTutorial = FizzieTutorial("SecondTutorial", canvas, "Your fizzie waits in the dock. Drop a bottle on the planet first.");
        menu.SecondTutorial.gameObject.AddComponent<TutorialActivate>();
        menu.AfterBlockDropTutorial = FizzieTutorial("AfterBlockDropTutorial", canvas, "Now drag the fizzie from the dock onto the bottle.");
        menu.FizztasticTutorial = FizzieTutorial("FizztasticTutorial", canvas, "Fizztastic!");
        return menu;
    }

    /// <summary>A tutorial overlay at the top of the screen: its words show while it plays, for its seconds (none: until it is hidden).</summary>
    static TutorialHandler FizzieTutorial(string name, Transform canvas, string text, float seconds = 3f)
    {
        TutorialHandler tutorial = MakeUI(name, canvas, new Vector2(0, 470), new Vector2(600, 60)).AddComponent<TutorialHandler>();
        GameObject content = MakeText("Content", tutorial.transform, Vector2.zero, text).gameObject;
        content.SetActive(false);
        Set(tutorial, "m_content", content);
        Set(tutorial, "m_duration", seconds);
        return tutorial;
    }

    /// <summary>
    /// The templates SetBehaviour copies onto a captured block, in alien type order (attract has
    /// none): the power, and the tap responder that hands the block's taps to it. The pushes are
    /// scaled to the blocks here, whose mass is 1.
    /// </summary>
    static BlockBehaviour[] PowerTemplates()
    {
        GameObject blob = Driver.Prefab(MakeSprite("GlueBlob", null, new Vector2(0.4f, 0.4f), 20));
        GameObject frost = Driver.Prefab(Timed(MakeSprite("FrozenBlob", null, new Vector2(0.4f, 0.4f), 20), 10f));
        GameObject blast = Driver.Prefab(Timed(MakeSprite("Blast", null, new Vector2(8f, 8f), 30), 1f));

        GameObject shieldObject = MakeSprite("Shield", null, new Vector2(5f, 5f), 40);
        CircleCollider2D shieldArea = shieldObject.AddComponent<CircleCollider2D>();
        shieldArea.radius = 2.5f;
        shieldArea.isTrigger = true;
        RuntimeAnimatorController shieldStates = Animation("Shield", "Shield Activated", "Shield Hit", "Shield Destroyed");
        // Its clips: the controller is off from the start of the destruction, so the power's enabling brings the shield back
        // up (Shield Activated) at any moment; it swallows what it meets until its destruction has played, then its collider
        // is off until it comes up again.
        shieldStates.AddEnabledKey("Shield Destroyed", 0f, typeof(ShieldController), false);
        shieldStates.AddEnabledKey("Shield Destroyed", 1f, typeof(CircleCollider2D), false);
        shieldStates.AddEnabledKey("Shield Activated", 0f, typeof(CircleCollider2D), true);
        shieldObject.AddComponent<Animator>().runtimeAnimatorController = shieldStates;
        ShieldController shield = shieldObject.AddComponent<ShieldController>();
        Set(shield, "m_layer", (LayerMask)(1 << LayerMask.NameToLayer(MeteorLayer)));
        shield.MeteorHitExplosion = Driver.Prefab(Timed(MakeSprite("MeteorHit", null, new Vector2(1f, 1f), 30), 1f));
        shieldObject.AddComponent<BlockTapForwarder>();
        Driver.Prefab(shieldObject);

        return new[]
        {
            null,
            PowerTemplate<GlueBlock>("Glue", ("m_glueBlob", blob)),
            PowerTemplate<ShakeBlocks>("Speaker", ("m_explosionPower", 1f), ("m_explosionPowerUp", 3f)),
            PowerTemplate<ShieldBlock>("Shield", ("m_shield", shield)),
            PowerTemplate<GravityBlock>("Gravity"),
            PowerTemplate<PlatformBlock>("Platform"),
            PowerTemplate<TimeBombBlock>("TimeBomb", ("m_activePower", false), ("boom", blast), ("m_explosionPower", 2f), ("m_explosionPowerUp", 5f)),
            PowerTemplate<StasisBlock>("Stasis", ("m_freezeDistance", 2), ("FrozenBlobEffect", frost)),
        };
    }

    static BlockBehaviour PowerTemplate<T>(string name, params (string field, object value)[] values) where T : TimedEffectBlock
    {
        GameObject template = Make(name + "Power", null, typeof(BlockBehaviour));
        T power = template.AddComponent<T>();
        foreach ((string field, object value) in values)
        {
            Set(power, field, value);
        }
        template.AddComponent<BlockTapResponder>();
        return Driver.Prefab(template.GetComponent<BlockBehaviour>());
    }

    /// <summary>A fizzie that carries a power: an alien that captures the block it is dropped on, then plays the power's states.</summary>
    static Transform PowerFizzie(int index, BlockBehaviour template)
    {
        AlienPowerController fizzie = MakeAlien(FizzieNames[index], null, Vector2.zero, 0, 0f);
        RuntimeAnimatorController states = Animation("power_alien", "Idle", "Capturing", "Captured", "CanDrop", "CannotDrop", "Calm", "Activate", "Deactivate");
        states.AddState("Warn", WarnSeconds);
        // The fizzie's face follows the alien's states.
        states.AddEvent("Captured", 0f, "SetAnimationCaptured");
        states.AddEvent("Warn", 0f, "SetAnimationAngryWarn");
        states.AddEvent("Calm", 0f, "SetAnimationTapped");
        states.AddEvent("Deactivate", 0f, "SetAnimationDeactivated");
        fizzie.GetComponent<Animator>().runtimeAnimatorController = states;
        fizzie.visualType = (BlockType)index;
        fizzie.m_behaviour = template;
        fizzie.FizzieName = FizzieTitles[index];
        return Driver.Prefab(fizzie.transform);
    }

    /// <summary>
    /// What a block holds for the powers: the glue's gloop, the stasis ice, and the platform's stalk
    /// (its animator on "Root") with the roots that take taps for the block once the stalk is out.
    /// </summary>
    static void AddPowerParts(BlockBody body)
    {
        Vector2 size = body.GetComponent<BoxCollider2D>().size;
        body.GloopEffect = MakeSprite("GloopEffect", body.transform, size, 5);
        body.GloopEffect.SetActive(false);
        GameObject ice = MakeSprite("IceEffect", body.transform, size, 6);
        ice.AddComponent<Animator>().runtimeAnimatorController = Animation("Ice", "Freeze", "Chill");
        ice.SetActive(false);
        Set(body, "m_iceEffect", ice);
        Make("Root", body.transform, typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = Animation("Stalk", "NoStalk", "SpawnStalk", "DespawnStalk");
        body.RootEffect = MakeSprite("Roots", body.transform, new Vector2(0.5f, 3f), -1);
        body.RootEffect.transform.localPosition = new Vector3(0, -size.y / 2f - 1.5f, 0);
        BoxCollider2D stalkArea = body.RootEffect.AddComponent<BoxCollider2D>();
        stalkArea.size = new Vector2(0.5f, 3f);
        stalkArea.isTrigger = true;
        body.RootEffect.AddComponent<BlockTapForwarder>();
        body.RootEffect.SetActive(false);
        // Glue hinges the block to its neighbours: a sudden turn on the hinge creaks.
        body.gameObject.AddComponent<HingeHandler>().RotateSound = Sound(body.gameObject, "creak");
    }

    /// <summary>
    /// A level block's "BlackHole" state, which the black hole's pull plays: its events call the
    /// block's BlackHoleHandler, which sounds the wormhole and frees the block from glue.
    /// </summary>
    static void AddBlackHoleState(BlockBody body)
    {
        body.gameObject.AddComponent<BlackHoleHandler>().WormHoleSound = AudioClip.Create("wormhole", 44100, 1, 44100, false);
        RuntimeAnimatorController states = body.GetComponent<Animator>().runtimeAnimatorController;
        states.AddState("BlackHole", 1f);
        states.AddEvent("BlackHole", 0f, "Absorb");
        states.AddEvent("BlackHole", 0.1f, "RemoveBlockFromFreezeList", body.gameObject);
    }
}
