/*
 * Builds the level select scene, the end-level transition and the ship's character assets, all
 * registered with Driver by RegisterLevelSelect. BuildLevelSelect makes the two planets and their
 * level loaders, the hidden map with one icon per planet, the three ship menus, the unlock dialog
 * and the share window. It then wires them into PlanetCameraController, ShipMenuController and the
 * share button. The level scene names come from one place: PlanetLevels builds a planet's ten
 * names, and LevelScenes concatenates them for BackEnd. The character resource paths in
 * CharacterPaths are loaded both by BuildBackEnd and by the character selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level select ("Level Select Planet"): two planets with their level buttons, the planet map with
/// its locks and the unlock dialog, the ship's menus (planets, characters and postcard, options), and
/// the share window. BackEnd, which holds the game's level list across loads, starts in the splash.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Scene name under which BuildLevelSelect is registered.
    /// </summary>
    public const string LevelSelect = "Level Select Planet";

    /// <summary>Levels on each planet: SaveManager counts ten a planet.</summary>
    public const int LevelsPerPlanet = 10;

    /// <summary>
    /// Its length sets how many planets, map icons and level lists are built; each entry also names
    /// its planet object and map icon.
    /// </summary>
    public static readonly string[] PlanetNames = { "Planet 1", "Planet 2" };

    /// <summary>What unlocking a planet costs, in coins (the code holds no price).</summary>
    public const int PlanetPrice = 100;

    /// <summary>The level scenes of a planet (counted from 0), in play order: "Level 1-1" ... "Level 1-10".</summary>
    public static List<string> PlanetLevels(int planet)
    {
        // Numbers are 1-based in the name although the planet index is 0-based: PlanetLevels(1)
        // yields "Level 2-1" through "Level 2-10".
        return Enumerable.Range(1, LevelsPerPlanet).Select(level => "Level " + (planet + 1) + "-" + level).ToList();
    }

    /// <summary>Every level scene of the game, planet after planet.</summary>
    public static List<string> LevelScenes
    {
        // Built fresh on each read; with two planets it holds 20 names, "Level 1-1" to "Level
        // 1-10" and then "Level 2-1" to "Level 2-10".
        get { return Enumerable.Range(0, PlanetNames.Length).SelectMany(PlanetLevels).ToList(); }
    }

    /// <summary>Where the planets sit (the zoomed camera goes to their height) and where the map is.</summary>
    public const float PlanetSpacing = 40f;
    /// <summary>
    /// Map icons are laid out around this x and y, away from the planets at x 0.
    /// </summary>
    public static readonly Vector3 MapPosition = new Vector3(100f, 20f, -10f);

    /// <summary>
    /// Registers the two scene builders and the three character resources; the resource paths match
    /// CharacterPaths, which BuildBackEnd and BuildCharacterSelector load.
    /// </summary>
    static void RegisterLevelSelect()
    {
        Driver.RegisterScene(LevelSelect, BuildLevelSelect);
        Driver.RegisterScene("End Level Transition", BuildEndLevelTransition);
        Driver.RegisterResource("Characters/Pilot", () => Character("Pilot", "Flies the ship to every planet."));
        Driver.RegisterResource("Characters/Engineer", () => Character("Engineer", "Builds the tallest towers."));
        Driver.RegisterResource("Characters/Scout", () => Character("Scout", "Finds the lost aliens."));
    }

    /// <summary>
    /// Order matters: the first entry becomes BackEnd's starting character, and the list order is
    /// the carousel order.
    /// </summary>
    static readonly string[] CharacterPaths = { "Characters/Pilot", "Characters/Engineer", "Characters/Scout" };

    /// <summary>
    /// Builds a character asset; the given name goes both into the object name and into the Name
    /// field the selector shows.
    /// </summary>
    static CharacterDescription Character(string name, string description)
    {
        CharacterDescription character = new CharacterDescription { name = name, Name = name, Description = description };
        // The large portrait is a 2 by 3 sprite turned into a prefab.
        character.Large = Driver.Prefab(MakeSprite(name + " Large", null, new Vector2(2, 3)));
        return character;
    }

    /// <summary>
    /// The BackEnd of the splash scene, kept across loads: the game's level list, the first character
    /// and the postcard.
    /// </summary>
    static GameObject BuildBackEnd()
    {
        GameObject backEndObject = Make("BackEnd", null, typeof(BroadcastRoot));
        BackEnd backEnd = backEndObject.AddComponent<BackEnd>();
        // Holds every level of every planet in play order, taken from LevelScenes.
        backEnd.levels = LevelScenes;
        // Starts with the Pilot, the first of CharacterPaths.
        backEnd.activeCharacter = Resources.Load<CharacterDescription>(CharacterPaths[0]);
        backEnd.postcardTexture = new Texture2D(200, 100) { name = "Postcard" };
        return backEndObject;
    }

    /// <summary>
    /// The order of steps matters. The map view and the last-level icon are hidden before the menu
    /// Show/Hide clips are built, so those clips skip them. The camera controller must exist before
    /// the map icons, because each icon calls its MoveTo.
    /// </summary>
    static void BuildLevelSelect()
    {
        MakeCamera(12f);
        GameObject root = Make("LevelSelect", null, typeof(BroadcastRoot));
        Make("InputDispatcher", root.transform, typeof(InputDispatcher));
        Make("GamePause", root.transform, typeof(GamePause));
        PlanetViewSpawner spawner = Make("PlanetViewSpawner", root.transform).AddComponent<PlanetViewSpawner>();
        // A one-minute stereo clip at 44100 samples a second: 44100 * 60 samples.
        spawner.LevelSelectMusic = AudioClip.Create("LevelSelectMusic", 44100 * 60, 2, 44100, false);
        Transform canvas = MakeCanvas("Canvas");

        // One prefab, shared by every level loader on every planet.
        GameObject levelButton = LevelButtonPrefab();
        Animator planetMenu = Menu("PlanetMenu", root.transform, Vector3.zero);
        List<GameObject> planets = new List<GameObject>();
        for (int i = 0; i < PlanetNames.Length; i++)
        {
            planets.Add(BuildPlanet(i, planetMenu.transform, levelButton));
        }
        Animator characterMenu = Menu("CharacterMenu", root.transform, new Vector3(0, -100f, 0));
        BuildCharacterSelector(characterMenu.transform);
        Animator optionsMenu = Menu("OptionsMenu", root.transform, new Vector3(0, -200f, 0));

        // The map lives under the planet menu, so it moves with that menu.
        GameObject mapView = Make("MapView", planetMenu.transform);
        GameObject lastLevelIcon = MakeSprite("LastLevelIcon", planetMenu.transform, new Vector2(1, 1), 20);
        lastLevelIcon.SetActive(false);

        GameObject cameraObject = Make("PlanetCamera", root.transform);
        PlanetCameraController cameraController = cameraObject.AddComponent<PlanetCameraController>();
        GameObject planetView = MakeUI("PlanetView", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        GameObject unlockDialog = BuildUnlockPlanetDialog(canvas);
        // Hands the camera controller the planets, the map, the full-screen planet view, the
        // unlock dialog and the map position it moves to.
        Set(cameraController, "m_planets", planets);
        Set(cameraController, "m_lastLevelIcon", lastLevelIcon.AddComponent<FollowTransform>());
        Set(cameraController, "m_mapView", mapView);
        Set(cameraController, "m_planetView", planetView);
        Set(cameraController, "m_unlockPlanetDialog", unlockDialog);
        Set(cameraController, "m_mapPosition", MapPosition);

        // Each map icon gets the planet of the same index, so planets and PlanetNames must stay in
        // step.
        for (int i = 0; i < planets.Count; i++)
        {
            BuildMapPlanet(i, planets[i], mapView.transform, cameraController);
        }
        AddFrontEnd(mapView.transform, spawner);
        // Hidden before the Show/Hide loop below, which only adds children active at that moment;
        // if the map were still active, showing the planet menu would switch it on.
        mapView.SetActive(false);
        // The map button only calls the camera controller; switching to the map is left to that
        // controller.
        Button(canvas, "MapButton", new Vector2(-300, 450)).onClick.AddListener(cameraController.MapView);
        MakeFountainButton(canvas, new Vector2(-300, 350));

        // Only the current menu (the first) shows: a hidden menu's clip turns its contents off, so they take no taps.
        foreach (Animator menu in new[] { planetMenu, characterMenu, optionsMenu })
        {
            // Only direct children are listed, so each planet is toggled as a whole with its
            // loaders and star counter.
            foreach (Transform content in menu.transform)
            {
                if (!content.gameObject.activeSelf) continue;
                menu.runtimeAnimatorController.AddActive("Show", content.name, true);
                menu.runtimeAnimatorController.AddActive("Hide", content.name, false);
            }
        }
        // Chained assignment: the character and options menus start hidden, while the planet menu
        // keeps the "Show" default set in Menu.
        characterMenu.runtimeAnimatorController.defaultState = optionsMenu.runtimeAnimatorController.defaultState = "Hide";
        ShipMenuController ship = Make("ShipMenu", root.transform).AddComponent<ShipMenuController>();
        // The array order is the order PrevMenu and NextMenu step through: planets, characters,
        // then options.
        Set(ship, "m_menus", new[] { planetMenu, characterMenu, optionsMenu });
        GameObject newPowerDialog = MakeUI("NewPowerDialog", canvas, Vector2.zero, new Vector2(400, 300), typeof(Image));
        newPowerDialog.SetActive(false);
        Set(ship, "m_newPowerDialog", newPowerDialog);
        Button(canvas, "PrevMenu", new Vector2(-300, -450)).onClick.AddListener(ship.PrevMenu);
        Button(canvas, "NextMenu", new Vector2(300, -450)).onClick.AddListener(ship.NextMenu);

        // The options: reset the stats of the levels shown (accepted at once), and share.
        ResetStats resetStats = Make("ResetStats", optionsMenu.transform).AddComponent<ResetStats>();
        // The button sends the accept message straight to the ResetStats object, with no dialog in
        // between. That object is created after the Show/Hide loop, so the options menu's clips do
        // not toggle it.
        Button(canvas, "ResetStatsButton", new Vector2(300, 450)).onClick.AddListener(() => resetStats.gameObject.SendMessage("OnButtonAccepted"));
        // The same share window builder is public so a level can make its own.
        ScreenShotPreview preview = BuildShareWindow(canvas);
        GameObject share = Button(canvas, "ShareButton", new Vector2(0, -450)).gameObject;
        ShareButtonScript shareScript = share.AddComponent<ShareButtonScript>();
        shareScript.AndroidImage = MakeUI("AndroidImage", share.transform, Vector2.zero, new Vector2(60, 60), typeof(Image)).GetComponent<Image>();
        shareScript.IOSImage = MakeUI("IOSImage", share.transform, Vector2.zero, new Vector2(60, 60), typeof(Image)).GetComponent<Image>();
        // The capture is read at the end of the frame; the preview shows a moment later, as in a level.
        share.GetComponent<Button>().onClick.AddListener(preview.TakePreview);
        // The preview is shown 0.1 seconds after the capture request made by the listener above.
        share.GetComponent<Button>().onClick.AddListener(() => preview.Invoke("ShowPreview", 0.1f));
    }

    /// <summary>
    /// The transition a won level leaves through: in, then the level select loads, then out (its
    /// TransitionEvents start the load and show a new power).
    /// </summary>
    static void BuildEndLevelTransition()
    {
        // Two in/out states, each leading by an exit to its "Complete" state.
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "EndLevelTransition" };
        controller.AddState("TransitionIn", 1f);
        controller.AddState("TransitionInComplete", 1f, true);
        controller.AddState("TransitionOut", 1f);
        controller.AddState("TransitionOutComplete", 1f, true);
        controller.AddExit("TransitionIn", "TransitionInComplete");
        controller.AddExit("TransitionOut", "TransitionOutComplete");
        // One TransitionEvents instance serves both complete states.
        TransitionEvents events = new TransitionEvents();
        controller.AddBehaviour("TransitionInComplete", events);
        controller.AddBehaviour("TransitionOutComplete", events);
        // Made as a root object with no parent, outside any scene hierarchy built here.
        GameObject transition = Make("End Level Transition", null, typeof(Animator), typeof(TransitionController));
        transition.GetComponent<Animator>().runtimeAnimatorController = controller;
    }

    /// <summary>
    /// Each menu gets its own controller with Show and Hide states of 0.3 seconds each, starting on
    /// Show. BuildLevelSelect later adds the children each state turns on and off.
    /// </summary>
    static Animator Menu(string name, Transform parent, Vector3 position)
    {
        GameObject menu = Make(name, parent);
        menu.transform.position = position;
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
        controller.AddState("Show", 0.3f);
        controller.AddState("Hide", 0.3f);
        controller.defaultState = "Show";
        Animator animator = menu.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    /// <summary>
    /// Every UI button built here is 160 by 80, with an Image and a Button.
    /// </summary>
    public static Button Button(Transform parent, string name, Vector2 position)
    {
        return MakeUI(name, parent, position, new Vector2(160, 80), typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    /// <summary>A level's button: the world button, its lock, three stars and the trophy.</summary>
    static GameObject LevelButtonPrefab()
    {
        // The collider matches the 2 by 2 sprite, so taps over the whole button register.
        GameObject button = MakeSprite("LevelButton", null, new Vector2(2, 2), 10);
        button.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        StandardButton standard = button.AddComponent<StandardButton>();
        ButtonLoadLevel load = button.AddComponent<ButtonLoadLevel>();
        // A press on the world button goes to ButtonLoadLevel, which also gets the button, lock,
        // stars and trophy through Set.
        standard.onPressed.AddListener(load.OnPressed);
        Set(load, "m_button", standard);
        Set(load, "m_lock", MakeSprite("Lock", button.transform, new Vector2(1, 1), 11));
        GameObject[] stars = new GameObject[3];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = MakeSprite("Star" + (i + 1), button.transform, new Vector2(0.5f, 0.5f), 11);
            // The three stars sit at x -0.6, 0 and 0.6 under the button, at y -1.2.
            stars[i].transform.localPosition = new Vector3(-0.6f + 0.6f * i, -1.2f, 0);
        }
        Set(load, "m_stars", stars);
        GameObject trophy = MakeSprite("Trophy", button.transform, new Vector2(0.6f, 0.6f), 11);
        // The trophy takes the middle star's place, at (0, -1.2).
        trophy.transform.localPosition = new Vector3(0, -1.2f, 0);
        Set(load, "m_trophy", trophy);
        return Driver.Prefab(button);
    }

    /// <summary>A planet: its PlanetBase, the star counter and a loader per level ("Level1" ... "Level10").</summary>
    static GameObject BuildPlanet(int index, Transform parent, GameObject levelButton)
    {
        GameObject planet = MakeSprite(PlanetNames[index], parent, new Vector2(10, 10));
        // Planets stack upward by PlanetSpacing: planet 0 is at y 0 and planet 1 at y 40.
        planet.transform.position = new Vector3(0, index * PlanetSpacing, 0);
        PlanetBase planetBase = planet.AddComponent<PlanetBase>();
        planetBase.index = index;
        planetBase.planetName = PlanetNames[index];
        // The same names PlanetLevels gives LevelScenes, so the planet's level list matches
        // BackEnd's.
        planetBase.levels = PlanetLevels(index);

        GameObject counter = Make("StarCounter", planet.transform);
        counter.transform.localPosition = new Vector3(0, 10f, 0);
        StarCounter starCounter = counter.AddComponent<StarCounter>();
        starCounter.StarImage = MakeSprite("StarImage", counter.transform, new Vector2(1, 1)).GetComponent<SpriteRenderer>();
        starCounter.NormalStar = Sprite.Blank("NormalStar", 1, 1);
        starCounter.RainbowStar = Sprite.Blank("RainbowStar", 1, 1);
        starCounter.TrophyStar = Sprite.Blank("TrophyStar", 1, 1);
        Make("Count", counter.transform, typeof(TextMesh));

        for (int level = 0; level < LevelsPerPlanet; level++)
        {
            GameObject loader = MakeSprite("Level" + (level + 1), planet.transform, new Vector2(2, 2));
            // Two rows of five loaders: levels 1 to 5 at y 7, levels 6 to 10 at y -7, with x going
            // from -8 to 8 in steps of 4. For example, index 6 (Level7) is at x -4, y -7.
            loader.transform.localPosition = new Vector3(-8f + 4f * (level % 5), level < 5 ? 7f : -7f, 0);
            loader.AddComponent<LevelPrefabLoader>().LevelPrefab = levelButton;
        }
        return planet;
    }

    /// <summary>A planet on the map: a button that moves the camera to it, with its lock.</summary>
    static void BuildMapPlanet(int index, GameObject planet, Transform mapView, PlanetCameraController controller)
    {
        GameObject icon = MakeSprite(PlanetNames[index] + " Icon", mapView, new Vector2(4, 4), 10);
        // Icons sit 20 apart from 10 below the map: planet 0 at (100, 10), planet 1 at (100, 30).
        icon.transform.position = new Vector3(MapPosition.x, MapPosition.y - 10f + 20f * index, 0);
        icon.AddComponent<CircleCollider2D>().radius = 2f;
        PlanetMapSelect select = icon.AddComponent<PlanetMapSelect>();
        select.planet = planet.GetComponent<PlanetBase>();
        select.lockImage = MakeSprite("Lock", icon.transform, new Vector2(1, 1), 11).GetComponent<SpriteRenderer>();
        // The lambda captures this call's planet parameter, so each icon moves the camera to its
        // own planet.
        icon.AddComponent<StandardButton>().onPressed.AddListener(() => controller.MoveTo(planet));
    }

    /// <summary>The dialog to buy a locked planet: the purchase and a close button.</summary>
    static GameObject BuildUnlockPlanetDialog(Transform canvas)
    {
        // The dialog root carries a CanvasGroup besides its Image, and PopupDialog is added to it.
        GameObject dialog = MakeUI("UnlockPlanetDialog", canvas, Vector2.zero, new Vector2(500, 400), typeof(Image), typeof(CanvasGroup));
        dialog.AddComponent<PopupDialog>();
        Button buy = Button(dialog.transform, "UnlockPlanet", new Vector2(0, -50));
        UnlockPlanet unlock = buy.gameObject.AddComponent<UnlockPlanet>();
        Set(unlock, "m_dialog", dialog);
        // Every planet costs the same PlanetPrice, in coins.
        Set(unlock, "m_price", PlanetPrice);
        Set(unlock, "m_currency", Currencies.Coins);
        buy.onClick.AddListener(unlock.Purchase);
        // Closing only hides the dialog; it is also hidden at the end of this method, so it starts
        // closed.
        Button(dialog.transform, "CloseUnlock", new Vector2(0, -150)).onClick.AddListener(() => dialog.SetActive(false));
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>The character carousel (swipe it to turn) with the name, the description and the postcard.</summary>
    static void BuildCharacterSelector(Transform menu)
    {
        GameObject selectorObject = Make("CharacterSelector", menu);
        selectorObject.transform.localPosition = Vector3.zero;
        selectorObject.AddComponent<BoxCollider2D>().size = new Vector2(16, 10);
        GameObject pivot = Make("Pivot", selectorObject.transform);
        GameObject characterCamera = Make("CharacterCamera", selectorObject.transform, typeof(Camera));
        // The character camera is created disabled.
        characterCamera.GetComponent<Camera>().enabled = false;
        GameObject name = Make("CharacterName", selectorObject.transform, typeof(TextMesh));
        name.transform.localPosition = new Vector3(0, 4f, 0);
        GameObject description = Make("CharacterDescription", selectorObject.transform, typeof(TextMesh));
        description.transform.localPosition = new Vector3(0, -4f, 0);

        CharacterSelector selector = selectorObject.AddComponent<CharacterSelector>();
        // Loads the characters from CharacterPaths in order, so the carousel holds the same assets
        // as BackEnd.
        Set(selector, "m_characters", CharacterPaths.Select(path => Resources.Load<CharacterDescription>(path)).ToList());
        Set(selector, "m_camera", characterCamera.GetComponent<Camera>());
        Set(selector, "m_radius", 3f);
        Set(selector, "m_pivot", pivot.transform);
        Set(selector, "m_characterName", name.GetComponent<TextMesh>());
        Set(selector, "m_characterDescription", description.GetComponent<TextMesh>());
        // The swipe object becomes a prefab with a 0.3 second RotateTo tween attached, and the
        // selector gets both the prefab and the tween.
        GameObject swipe = Driver.Prefab(Make("SwipeReaction"));
        Set(selector, "m_swipeRotateTo", Tween(swipe, iTweenEvent.TweenType.RotateTo, 0.3f));
        Set(selector, "m_swipeReaction", swipe);

        // The postcard is a sibling of the selector in the menu, 8 units below it, and its
        // PostcardLoader sits on the same object.
        GameObject postcard = Make("Postcard", menu, typeof(SpriteRenderer), typeof(PostcardLoader));
        postcard.transform.localPosition = new Vector3(0, -8f, 0);
    }

    /// <summary>
    /// The share window: the screenshot preview, the sharing menu with the text to post, and the
    /// Facebook and Twitter posts. A level can use it for its end-of-level screenshot too.
    /// </summary>
    public static ScreenShotPreview BuildShareWindow(Transform canvas)
    {
        // Full screen, sized from Screen.width and Screen.height at build time.
        GameObject window = MakeUI("ScreenShotPreview", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "ScreenShotPreview" };
        // Starts in Idle; PreviewStartShowing runs for 0.5 seconds.
        controller.AddState("Idle", 1f, true);
        controller.AddState("PreviewStartShowing", 0.5f);
        controller.defaultState = "Idle";
        window.AddComponent<Animator>().runtimeAnimatorController = controller;
        FacebookHandler facebook = window.AddComponent<FacebookHandler>();
        ScreenShotPreview preview = window.AddComponent<ScreenShotPreview>();
        preview.FBhandler = facebook;

        GameObject thumbnail = MakeUI("ScreenShotImage", window.transform, new Vector2(250, 350), new Vector2(200, 260), typeof(RawImage), typeof(Button));
        thumbnail.GetComponent<Button>().onClick.AddListener(preview.OpenShareWindow);
        // The thumbnail starts hidden; clicking it opens the share window.
        thumbnail.SetActive(false);
        preview.ScreenShotImage = thumbnail.GetComponent<RawImage>();

        GameObject menu = MakeUI("SharingMenu", window.transform, Vector2.zero, new Vector2(600, 800), typeof(Image));
        preview.SharingMenu = menu;
        preview.MenuPreview = MakeUI("MenuPreview", menu.transform, new Vector2(0, 150), new Vector2(400, 400), typeof(RawImage)).GetComponent<RawImage>();
        preview.TextToPost = MakeUI("TextToPost", menu.transform, new Vector2(0, -100), new Vector2(500, 60), typeof(Text)).GetComponent<Text>();
        preview.AutoGenTextToPost = MakeUI("AutoGenTextToPost", menu.transform, new Vector2(0, -160), new Vector2(500, 60), typeof(Text)).GetComponent<Text>();
        preview.AutoGenTextToPost.text = "Look at the tower I built!";
        // The sharing menu's parent is the window, so offline popups are placed in the window,
        // outside the menu that may be hidden.
        preview.OfflinePopupParent = menu.transform.parent.gameObject;
        preview.OfflinePrefab = Driver.Prefab(MakeUI("OfflinePopup", null, Vector2.zero, new Vector2(400, 200), typeof(Image)));

        TwitterHandler twitter = window.AddComponent<TwitterHandler>();
        twitter.PinField = MakeUI("PinField", menu.transform, new Vector2(0, -220), new Vector2(300, 60), typeof(Text)).GetComponent<Text>();
        twitter.PinField.text = "0000";
        twitter.PostField = preview.TextToPost;
        // Twitter reads the same text fields as the preview instead of its own copies, so edits in
        // the menu reach both posts.
        twitter.DefaultTweetField = preview.AutoGenTextToPost;

        Button(menu.transform, "PostToFacebook", new Vector2(-200, -300)).onClick.AddListener(preview.PostToFB);
        Button(menu.transform, "ConnectTwitter", new Vector2(0, -300)).onClick.AddListener(twitter.GetRequestToken);
        Button(menu.transform, "SubmitPin", new Vector2(200, -300)).onClick.AddListener(twitter.SubmitPin);
        // The lambda reads preview._MadeTexture at click time, so it posts the most recent
        // capture, not whatever was there at build time.
        Button(menu.transform, "PostToTwitter", new Vector2(0, -380)).onClick.AddListener(() => twitter.PostToTwitter(preview._MadeTexture));
        Button(menu.transform, "CloseShare", new Vector2(250, 350)).onClick.AddListener(preview.CloseShareWindow);
        // The sharing menu starts hidden; the preview's open and close calls are its only switches
        // here.
        menu.SetActive(false);
        return preview;
    }
}
