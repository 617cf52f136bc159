using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level from start to end: the HUD (pause button, star bar, clocks), the countdown, the bottle
/// purchase menu, the pause menu, the level-over objects (stars, coin counter, trophy, the level-over
/// dialog) and the level types (collection, destruction, timed) that end a level.
/// </summary>
public static partial class Scenes
{
    /// <summary>Where a level's aliens wait, just above the planet's surface.</summary>
    public static readonly Vector2[] AlienPositions = { new Vector2(-3f, 2.2f), new Vector2(0f, 2.5f), new Vector2(3f, 2.2f) };

    /// <summary>Coins (and points) a rescued alien is worth.</summary>
    public const int AlienPoints = 10;

    /// <summary>
    /// Loads a level as a level button does: "Level P-N" becomes the current level key (planet P,
    /// level N-1 of it), then the scene loads behind the loading screen.
    /// </summary>
    public static void LoadLevel(string sceneName)
    {
        if (sceneName.StartsWith("Level ") && sceneName.Contains("-"))
        {
            string[] numbers = sceneName.Substring("Level ".Length).Split('-');
            SaveManager.CurrentLevelKey = numbers[0] + "-" + (int.Parse(numbers[1]) - 1);
        }
        LoadToScene.StartLoad(sceneName);
    }

    /// <summary>A collection level: the aliens to rescue and the controller that ends the level when all are.</summary>
    static void BuildCollectionLevel()
    {
        BuildLevel();
        Transform collectables = GameObject.Find("Collectables").transform;
        for (int i = 0; i < AlienPositions.Length; i++)
        {
            MakeAlien("Alien" + (i + 1), collectables, AlienPositions[i], AlienPoints);
        }
        CollectionLevelController collection = Make("CollectionLevel", collectables.parent).AddComponent<CollectionLevelController>();
        collection.StarEarnedPrefab = Driver.Prefab(Timed(MakeSprite("StarEarned", null, new Vector2(1, 1)), 1.5f));
        collection.StarLostPrefab = Driver.Prefab(Timed(MakeSprite("StarLost", null, new Vector2(1, 1)), 1.5f));
    }

    /// <summary>A destruction level: a collection level with two crates standing and (metal) wrecking balls on the conveyor.</summary>
    static void BuildDestructionLevel()
    {
        BuildCollectionLevel();
        Transform root = GameObject.Find("Level").transform;
        foreach (BlockBody ball in root.Find("Blocks").GetComponentsInChildren<BlockBody>())
        {
            ball.gameObject.name = "WreckingBall";
            ball.gameObject.tag = "Metal";
            Set(ball, "m_blockType", "Metal");
            MakeWreckingBall(ball.gameObject);
        }
        foreach (float x in new[] { -5.5f, 5.5f })
        {
            GameObject crate = MakeBlock("Crate", root, 2f, 2f, BlockStartMode.InLevel);
            crate.transform.position = new Vector3(x, 3f, 0);
            crate.AddComponent<BlockDestructionPoints>();
            crate.AddComponent<BasicBlockEffect>().effect = BurstPrefab("Debris");
        }
        // On the conveyor's object, as the timed level's clock: it finds its conveyor once the conveyor is turned on.
        Make("DestructionLevel", root.Find("ConveyorRoot/Conveyor")).AddComponent<DestructionLevelController>();
    }

    /// <summary>
    /// A timed level: a collection level whose clock runs down from 60 seconds. The clock is on the conveyor's object,
    /// so it starts (and finds its conveyor) when the conveyor is turned on, at once or at the ship's arrival.
    /// </summary>
    static void BuildTimedLevel()
    {
        BuildCollectionLevel();
        TimedLevelController timed = Make("TimedLevel", GameObject.Find("Level").transform.Find("ConveyorRoot/Conveyor")).AddComponent<TimedLevelController>();
        Set(timed, "m_timerText", Driver.SceneObjects().First(g => g.name == "TimerText").GetComponent<Text>());
    }

    /// <summary>A level seen upside down: its camera is turned over (PlacementMode mirrors the touches it takes blocks with).</summary>
    static void BuildUpsidedownLevel()
    {
        BuildCollectionLevel();
        Make("UpsidedownLevel", GameObject.Find("Level").transform, typeof(UpsidedownLevelController));
    }

    /// <summary>A level whose blocks are worth twice their placement points.</summary>
    static void BuildDoublePointsLevel()
    {
        BuildCollectionLevel();
        foreach (BlockBody block in GameObject.Find("Level").transform.Find("Blocks").GetComponentsInChildren<BlockBody>())
        {
            Set(block.gameObject.AddComponent<BlockPlacementPointMultiplier>(), "m_multiplier", 2f);
        }
    }

    /// <summary>A block as the level holds it: physics, the visuals, the placement points.</summary>
    static GameObject MakeBlock(string name, Transform parent, float width, float height, BlockStartMode mode)
    {
        GameObject visual = Driver.Prefab(Make(name + " Visual"));
        MakeSprite("Sprite", visual.transform, new Vector2(width, height));
        GameObject block = Make(name, parent, typeof(Rigidbody2D), typeof(Animator));
        block.layer = LayerMask.NameToLayer("Blocks");
        block.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        BlockBody body = block.AddComponent<BlockBody>();
        body.BlockName = name;
        Set(body, "m_startMode", mode);
        Set(body, "m_blockTemplate", visual.transform);
        Set(body, "m_visuals", new List<BlockVisual>());
        AddBlockParts(body);
        return block;
    }

    /// <summary>What a block needs in a level: its animations, its look (tinted) once it carries an alien, where the alien mounts, its points.</summary>
    static void AddBlockParts(BlockBody body)
    {
        RuntimeAnimatorController bottle = Animation("Bottle", "Idle", "Conveyor", "Dropped", "Placed", "Collecting", "Count", "Saved", "CanPlace", "CannotPlace", "Hilite");
        // A wrecking ball held above the block lights it up for a moment.
        bottle.AddTransition(null, "hilite", "Hilite");
        bottle.AddExit("Hilite", "Placed");
        // The bottle's sounds at the level's end: its water shakes while it is counted, and it lifts off once saved.
        AnimationSound sounds = body.gameObject.AddComponent<AnimationSound>();
        sounds.WaterShake = Sound(body.gameObject, "watershake");
        sounds.LiftOff = Sound(body.gameObject, "liftoff", 2f);
        bottle.AddEvent("Count", 0f, "PlayWaterShake");
        bottle.AddEvent("Count", 0.95f, "StopWaterShake");
        bottle.AddEvent("Saved", 0f, "PlayLiftOff");
        body.GetComponent<Animator>().runtimeAnimatorController = bottle;
        GameObject upgraded = Driver.Prefab(Make(body.BlockName + " Upgraded"));
        MakeSprite("Sprite", upgraded.transform, body.GetComponent<BoxCollider2D>().size).AddComponent<BlockTintedSprite>();
        // The bottle's tank, which a lost level throws back in with its alien.
        Make("tank", upgraded.transform);
        Set(body, "m_upgradedTemplate", upgraded.transform);
        Make("MountPoint", body.transform, typeof(BlockMountPoint));
        body.gameObject.AddComponent<BlockPlacementPoints>();
        AddPowerParts(body);
    }

    static GameObject Timed(GameObject go, float seconds)
    {
        go.AddComponent<DestroyTimer>().timer = seconds;
        return go;
    }

    static StandardButton MakeWorldButton(string name, Transform parent, Vector2 position, UnityEngine.Events.UnityAction action)
    {
        GameObject go = MakeSprite(name, parent, new Vector2(2, 1), 200);
        go.transform.position = position;
        BoxCollider2D area = go.AddComponent<BoxCollider2D>();
        area.size = new Vector2(2, 1);
        area.isTrigger = true;
        StandardButton button = go.AddComponent<StandardButton>();
        button.onPressed.AddListener(action);
        go.SetActive(false);
        return button;
    }

    /// <summary>The HUD, the menus and the level-over objects every level holds.</summary>
    static void AddLevelFlow(Transform root)
    {
        UseAllBlocksLevelOver levelOver = root.GetComponentInChildren<UseAllBlocksLevelOver>();
        Transform shared = levelOver.transform;
        Conveyor conveyor = levelOver.ConveyorForPlacement;
        Camera camera = Object.FindObjectOfType<Camera>();

        // With no fizzie menu in the level, the conveyor starts at once.
        Make("BlockSpawner", root).AddComponent<BlockSpawner>().ConveyorObject = conveyor.gameObject;
        foreach (BlockBody block in root.Find("Blocks").GetComponentsInChildren<BlockBody>())
        {
            AddBlockParts(block);
        }

        // The camera launches with the rescued aliens; its scale enforcer keeps the level's view.
        camera.gameObject.AddComponent<Animator>().runtimeAnimatorController = Animation("CamLauncher", "Idle", "Launch");
        camera.GetComponent<Animator>().enabled = false;
        CameraScaleEnforcer enforcer = camera.gameObject.AddComponent<CameraScaleEnforcer>();
        Set(enforcer, "m_baseWidth", 900f);
        Set(enforcer, "m_baseSize", 9f);
        levelOver.CamLauncher = camera.gameObject;
        levelOver.BottleLauncher = Make("BottleLauncher", root, typeof(Animator));
        levelOver.BottleLauncher.GetComponent<Animator>().runtimeAnimatorController = Animation("BottleLauncher", "Idle", "Bottles-ShipLeaves");
        Animator shipAnimator = levelOver.ShipDockHandlerObject.GetComponent<Animator>();
        levelOver.ShipAnimator = shipAnimator;
        shipAnimator.runtimeAnimatorController.AddEvent("ShipArrive", 0.95f, "StartTheTimer");

        Transform canvas = MakeCanvas("_FinalCanvas");
        canvas.gameObject.AddComponent<BroadcastRoot>();
        MakeUI("Popups", canvas, Vector2.zero, new Vector2(600, 600));
        // The next bottle, on a canvas in the world over the conveyor's preview slot (it leaves with the conveyor), and the
        // count of bottles left below it.
        GameObject previewSlot = MakeUI("PreviewSlot", conveyor.transform, Vector2.zero, new Vector2(1.9f, 2.8f), typeof(Canvas), typeof(Image));
        previewSlot.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        previewSlot.transform.position = SlotPositions[3];
        previewSlot.AddComponent<PreviewSlot>().ConveyorObject = conveyor;
        MakeText("BlockInventoryCount", canvas, new Vector2(192, 260)).gameObject.AddComponent<BlockInventoryCountText>();

        // The clocks: the time attack clock counts up from the ship's arrival; a timed level's runs down.
        LevelTimeAttackText timer = Make("TimeAttackTimer", shared).AddComponent<LevelTimeAttackText>();
        Set(timer, "m_text", MakeText("TimeAttackText", canvas, new Vector2(250, 470), ""));
        levelOver.timerForTimeAttack = timer;
        levelOver.ShipDockHandlerObject.GetComponent<ShipDockHandler>().TimerObject = timer;
        MakeText("TimerText", canvas, new Vector2(0, 470), "").gameObject.SetActive(false);
        GameObject timeOver = MakeText("TimeOver", canvas, Vector2.zero, "Time's up!").gameObject;
        timeOver.SetActive(false);
        Set(levelOver, "m_timeoverObject", timeOver);

        // The star bar fills as aliens are captured.
        GameObject bar = MakeUI("StarBar", canvas, new Vector2(-250, 470), new Vector2(100, 30));
        MakeUI("Mask", bar.transform, Vector2.zero, new Vector2(0, 100));
        MakeUI("Tier1", bar.transform, Vector2.zero, new Vector2(4, 30));
        MakeUI("Tier2", bar.transform, Vector2.zero, new Vector2(4, 30));
        StarProgression progression = MakeUI("Progress", bar.transform, Vector2.zero, new Vector2(100, 30)).AddComponent<StarProgression>();
        progression.Indicator = MakeUI("Indicator", bar.transform, new Vector2(60, 0), new Vector2(30, 30), typeof(Image)).GetComponent<Image>();
        progression.WonTexture = Sprite.Blank("StarWon", 1, 1);
        progression.LostTexture = Sprite.Blank("StarLost", 1, 1);
        progression.LevelProgressionObject = bar;

        // The pause menu.
        GameMenuController menu = Make("GameMenu", canvas).AddComponent<GameMenuController>();
        GameObject pauseMenu = MakeUI("PauseMenu", menu.transform, Vector2.zero, new Vector2(400, 400), typeof(Animator), typeof(InGamePause), typeof(CanvasGroup));
        RuntimeAnimatorController pauseAnimation = Animation("PauseMenu", "Hidden", "Show", "Hide");
        // Its clips keep it off the screen while hidden; here the hidden menu lets touches through and the shown one takes them.
        pauseAnimation.AddPose("Hidden", go => go.GetComponent<CanvasGroup>().blocksRaycasts = false);
        pauseAnimation.AddPose("Show", go => go.GetComponent<CanvasGroup>().blocksRaycasts = true);
        pauseAnimation.AddPose("Hide", go => go.GetComponent<CanvasGroup>().blocksRaycasts = false);
        pauseAnimation.AddEvent("Show", 0f, "StartPause");
        pauseAnimation.AddEvent("Hide", 0f, "EndPause");
        pauseMenu.GetComponent<Animator>().runtimeAnimatorController = pauseAnimation;
        pauseMenu.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        Set(menu, "m_pauseMenu", pauseMenu.GetComponent<Animator>());
        MakeButton("Resume", pauseMenu.transform, new Vector2(0, 80), null, menu.ResumeGame);
        MakeButton("Retry", pauseMenu.transform, new Vector2(0, 0), null, menu.ReloadGame);
        MakeButton("Quit", pauseMenu.transform, new Vector2(0, -80), null, menu.LoadLevelSelect);
        InGameSettingsButton settings = MakeButton("SettingsButton", pauseMenu.transform, new Vector2(0, -160), null).gameObject.AddComponent<InGameSettingsButton>();
        settings.GetComponent<Button>().onClick.AddListener(settings.OpenSettings);
        settings.SettingsPrefab = MakePopupPrefab("Settings", "Settings");
        settings.CanvasObject = canvas;
        menu.BlackFadeImage = MakeUI("PauseFade", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(Image)).GetComponent<Image>();
        menu.BlackFadeImage.gameObject.SetActive(false);
        menu.transform.SetAsLastSibling(); // the fade lies behind the menu
        levelOver.PauseButton = MakeButton("Pause Button", canvas, new Vector2(320, 470), null, menu.PauseGame).gameObject;

        // The bottle purchase menu: three more bottles for 5 bills or an ad.
        Make("Advertiser", canvas).AddComponent<Advertiser>().OfflinePrefab = Driver.Prefab(MakeText("OfflinePopup", null, Vector2.zero, "No connection").gameObject);
        GameObject bottleObject = MakeUI("BottleMenu", canvas, new Vector2(0, -300), new Vector2(400, 300), typeof(Animator));
        RuntimeAnimatorController bottleAnimation = Animation("BottleMenu", "ButtonHidden", "FadeButtonIn", "FadeButtonOut", "BottleMenu-OpenMenu", "BottleMenu-CloseMenu");
        bottleObject.GetComponent<Animator>().runtimeAnimatorController = bottleAnimation;
        BottlePurchaseMenu bottles = bottleObject.AddComponent<BottlePurchaseMenu>();
        bottles.LevelShared = levelOver;
        bottles.ConveyorObject = conveyor;
        bottles.BlockHolderTransform = root.Find("Blocks");
        bottles.BottlePrefab2x3 = Driver.Prefab(MakeBlock("2x3", null, 2f, 3f, BlockStartMode.InInventory));
        bottles.BottlePrefab2x2 = Driver.Prefab(MakeBlock("2x2", null, 2f, 2f, BlockStartMode.InInventory));
        bottles.CrystalAmount = MakeText("BillCount", bottleObject.transform, new Vector2(0, 100), "");
        MakeButton("OpenBottleMenu", bottleObject.transform, new Vector2(0, 0), null, bottles.OpenMenu);
        bottles.CrystalPurchasingButton = MakeButton("BuyBottles", bottleObject.transform, new Vector2(-100, -80), null, bottles.PurchaseWithCrystrals);
        MakeUI("BillIcon", bottles.CrystalPurchasingButton.transform, Vector2.zero, new Vector2(30, 30), typeof(Image));
        bottles.AdWatchingButton = MakeButton("WatchAd", bottleObject.transform, new Vector2(100, -80), null, bottles.ShowAd);
        MakeButton("CloseBottleMenu", bottleObject.transform, new Vector2(0, -140), null, bottles.CloseMenu);
        // Its clips keep its buttons off the screen until they show, so the hidden ones take no touches (the close button
        // lies over the ability row): its button once faded in, the menu's own while it is open.
        foreach (Button part in bottleObject.GetComponentsInChildren<Button>()) part.gameObject.AddComponent<CanvasGroup>();
        foreach (string state in bottleAnimation.animationClips.Select(clip => clip.name))
        {
            bottleAnimation.AddPose(state, go =>
            {
                foreach (CanvasGroup part in go.GetComponentsInChildren<CanvasGroup>())
                    part.blocksRaycasts = part.name == "OpenBottleMenu" ? state == "FadeButtonIn" || state == "BottleMenu-CloseMenu" : state == "BottleMenu-OpenMenu";
            });
        }
        levelOver.BottleMenu = bottles;

        // The countdown: the digits, the tick, and the level's end when it runs out.
        GameObject countdown = MakeUI("Countdown", canvas, new Vector2(0, 200), new Vector2(200, 200), typeof(Animator), typeof(AudioSource));
        RuntimeAnimatorController countAnimation = Animation("Countdown", "Hidden", "Count1", "StopCountdown");
        countAnimation.AddState("StartCountdown", 3f);
        countAnimation.AddExit("StartCountdown", "Hidden");
        countAnimation.AddExit("StopCountdown", "Hidden");
        List<GameObject> digits = new List<GameObject>();
        for (int count = 1; count <= 3; count++)
        {
            GameObject digit = MakeText(count.ToString(), countdown.transform, Vector2.zero, count.ToString()).gameObject;
            digit.AddComponent<DisableTimer>().timer = 0.9f;
            digit.SetActive(false);
            digits.Add(digit);
            countAnimation.AddEvent("StartCountdown", (3 - count) / 3f, "PlayCount", count);
            countAnimation.AddEvent("StartCountdown", (3 - count) / 3f, "PlaySound");
        }
        countAnimation.AddEvent("StartCountdown", 0.95f, "RemoveBottleMenu");
        countAnimation.AddEvent("StartCountdown", 1f, "FinishCountdown");
        countdown.GetComponent<Animator>().runtimeAnimatorController = countAnimation;
        CountDown countDown = countdown.AddComponent<CountDown>();
        countDown.LevelShare = levelOver;
        countDown.BottleMenu = bottles;
        Set(countdown.AddComponent<CountdownText>(), "m_numbers", digits.ToArray());
        Set(levelOver, "m_countdownText", countdown);

        // After a win: the stars earned (classic 0-2, slots 3-5), the coins and their counter.
        GameObject stars = MakeUI("StarObject", canvas, new Vector2(0, 300), new Vector2(400, 100));
        Animator[] bonusStars = new Animator[6];
        for (int i = 0; i < bonusStars.Length; i++)
        {
            GameObject star = MakeUI((i < 3 ? "Star" : "RainbowStar") + (i % 3 + 1), stars.transform, new Vector2(-100 + 100 * (i % 3), 0), new Vector2(80, 80), typeof(Image), typeof(Animator));
            bonusStars[i] = star.GetComponent<Animator>();
            bonusStars[i].runtimeAnimatorController = Animation("BonusStar", "Shown", "Pop");
            star.SetActive(false);
        }
        stars.SetActive(false);
        levelOver.StarObject = stars;
        Set(levelOver, "m_firstTimeBonusStars", bonusStars);
        GameObject coinCounter = MakeUI("CoinCounter", canvas, new Vector2(0, 380), new Vector2(200, 50));
        MakeText("CoinTotal", coinCounter.transform, Vector2.zero, "");
        levelOver.CoinCountingObject = coinCounter.AddComponent<CoinCounter>();
        coinCounter.SetActive(false);
        GameObject coinPopUp = Timed(Driver.Prefab(Make("CoinPopUp")), 1.5f);
        Make("Amount", coinPopUp.transform, typeof(TextMesh));
        levelOver.CoinPopUpPrefab = coinPopUp.AddComponent<CoinPopUp>();
        GameObject coinImage = Timed(Driver.Prefab(MakeUI("CoinPopUpImage", null, Vector2.zero, new Vector2(60, 40), typeof(Animator))), 1.5f);
        coinImage.GetComponent<Animator>().runtimeAnimatorController = Animation("CoinPopUpImage", "Idle", "CoinPopUpImage");
        MakeText("Amount", coinImage.transform, Vector2.zero, "");
        levelOver.CoinPopUpCanvasPrefab = coinImage.AddComponent<CoinPopUp>();

        // Time mode's trophy: this run against the best time.
        GameObject trophy = MakeUI("Trophy", canvas, new Vector2(0, 100), new Vector2(200, 200), typeof(Animator));
        trophy.GetComponent<Animator>().runtimeAnimatorController = Animation("Trophy", "Idle", "TrophySpawnWon", "TrophySpawnLost");
        TimeTrophyHandler trophyTimes = trophy.AddComponent<TimeTrophyHandler>();
        trophyTimes.Won_BestTime = MakeText("BestTime", trophy.transform, new Vector2(0, 40), "");
        trophyTimes.Lose_TimeToBeat = MakeText("TimeToBeat", trophy.transform, new Vector2(0, 0), "");
        trophyTimes.Lose_PlayerTime = MakeText("PlayerTime", trophy.transform, new Vector2(0, -40), "");
        trophyTimes.Timer = timer;
        trophy.SetActive(false);
        levelOver.TrophyObject = trophy;

        // The ship's take-off captures the level; the preview shares it as the level select's does.
        ScreenShotPreview preview = BuildShareWindow(canvas);
        levelOver.ScreenShot = preview;
        levelOver.ShipDockHandlerObject.GetComponent<ShipDockHandler>().CaptureImageObject = preview;

        // The floating points of a dropped block.
        BlockPointsTextPool pool = Make("BlockPointsTextPool", root).AddComponent<BlockPointsTextPool>();
        GameObject pointsText = Driver.Prefab(Make("PointsText", null, typeof(TextMesh)));
        Set(pool, "m_textToClone", pointsText);
        GameObject rise = Driver.Prefab(Make("RiseReaction"));
        Tween(rise, iTweenEvent.TweenType.MoveBy, 0.75f).Values["amount"] = new Vector3(0, 1.5f, 0);
        Set(pool, "m_plusReaction", rise);
        Set(pool, "m_minusReaction", rise);

        AddLevelOverDialog(root, menu, levelOver);
    }

    /// <summary>
    /// The level-over dialog in the world, above the planet: its animator takes the end messages
    /// (through the AnimationDispatcher) and hands the dialog its title.
    /// </summary>
    static void AddLevelOverDialog(Transform root, GameMenuController menu, UseAllBlocksLevelOver levelOver)
    {
        GameObject dialogObject = Make("LevelOver", root, typeof(Animator));
        dialogObject.transform.position = new Vector3(0, 8, 0);
        // A win's dialog comes once the tally has saved the stars and paid the coins.
        RuntimeAnimatorController dialogAnimation = Animation("LevelOver", "Hidden", "EndMenuLost", "NoMoreMoves");
        dialogAnimation.AddState("Won", 12f);
        dialogAnimation.AddTransition(null, "LevelWin", "Won");
        dialogAnimation.AddTransition(null, "NoMoreMoves", "NoMoreMoves");
        dialogAnimation.AddEvent("Won", 1f, "OnLevelOver", "Level complete!");
        dialogAnimation.AddEvent("EndMenuLost", 0.2f, "OnLevelOver", "Level failed");
        dialogAnimation.AddEvent("NoMoreMoves", 0.2f, "OnLevelOver", "No more moves");
        Animator animator = dialogObject.GetComponent<Animator>();
        animator.runtimeAnimatorController = dialogAnimation;
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        dialogObject.AddComponent<AnimationDispatcher>();
        levelOver.GameOverAnimation = animator;
        Set(menu, "m_endGameMenu", animator);

        LevelOverDialog dialog = dialogObject.AddComponent<LevelOverDialog>();
        GameObject title = Make("Title", dialogObject.transform, typeof(TextMesh));
        title.transform.localPosition = new Vector3(0, 2, 0);
        Set(dialog, "m_titleText", title.GetComponent<TextMesh>());
        GameObject score = Make("Score", dialogObject.transform, typeof(TextMesh));
        score.transform.localPosition = new Vector3(0, 1, 0);
        Set(dialog, "m_scoreText", score.GetComponent<TextMesh>());
        GameObject banner = MakeSprite("WinBanner", dialogObject.transform, new Vector2(6, 1));
        banner.SetActive(false);
        Set(dialog, "m_winBanner", banner);
        GameObject[] earned = new GameObject[3];
        GameObject[] missed = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            earned[i] = MakeSprite("EarnedStar" + (i + 1), dialogObject.transform, new Vector2(1, 1));
            missed[i] = MakeSprite("MissedStar" + (i + 1), dialogObject.transform, new Vector2(1, 1));
            earned[i].SetActive(false);
            missed[i].SetActive(false);
        }
        Set(dialog, "m_earnedStars", earned);
        Set(dialog, "m_missedStars", missed);

        Set(dialog, "m_nextButton", MakeWorldButton("Next", dialogObject.transform, new Vector2(3, 5.5f), menu.LoadNextLevel));
        Set(dialog, "m_otherButtons", new[]
        {
            MakeWorldButton("Replay", dialogObject.transform, new Vector2(0, 5.5f), menu.ReloadGame).gameObject,
            MakeWorldButton("Menu", dialogObject.transform, new Vector2(-3, 5.5f), menu.LoadLevelSelect).gameObject
        });
        Set(dialog, "m_toDeactivate", new[] { levelOver.PauseButton, GameObject.Find("StarBar") });
    }
}
