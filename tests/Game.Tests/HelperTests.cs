/*
 * Tests the small helper components and the pooled floating score texts in scenes built by hand
 * inside Driver.Build, with each object wired up as a scene would hold it. Private serialized
 * fields are filled in through Scenes.Set. Make creates a named object with its component, At
 * places it, Controller builds an animator controller from state names, and Sound adds a silent
 * clip of a set length. Each test then drives time, mouse, broadcasts or calls and asserts on what
 * the helpers changed.
 */
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The helper components (L1–L8) and the floating score texts (B10), in scenes built as a scene holds them.</summary>
public class HelperTests : World
{
    static T Make<T>(string name, Transform parent = null, params System.Type[] more) where T : Component
    {
        GameObject go = Scenes.Make(name, parent, more);
        // AddComponent cannot add a Transform, which every GameObject already has, so when T is
        // Transform the existing one is returned instead.
        return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    static T At<T>(T component, float x, float y) where T : Component
    {
        component.transform.position = new Vector3(x, y, 0);
        return component;
    }

    static RuntimeAnimatorController Controller(params string[] states)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        // Each state lasts 0.5; the last argument is true only for names starting with "Idle".
        foreach (string state in states) controller.AddState(state, 0.5f, state.StartsWith("Idle"));
        return controller;
    }

    static AudioSource Sound(GameObject go, float seconds)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        // At 1000 samples per second, seconds * 1000 samples last exactly that long: 1f gives 1000
        // samples, one second. The cast truncates, so anything under a thousandth of a second is
        // dropped.
        source.clip = AudioClip.Create(go.name, (int)(seconds * 1000), 1, 1000, false);
        return source;
    }

    // L1 timed lifetime
    [Fact]
    public void TimersEndObjectsOnScaledOrRealTime()
    {
        GamePause pause = null;
        GameObject scaled = null, real = null, flash = null, pop = null;
        Driver.Build(() =>
        {
            pause = Make<GamePause>("GamePause");
            scaled = Make<DestroyTimer>("Scaled").gameObject;
            DestroyTimer timer = Make<DestroyTimer>("Real");
            timer.realtime = true;
            real = timer.gameObject;
            flash = Make<DisableTimer>("Flash").gameObject;
            flash.GetComponent<DisableTimer>().timer = 0.5f;
            // Both destroy timers run for 1 s; only "Real" counts real time.
            scaled.GetComponent<DestroyTimer>().timer = timer.timer = 1f;
            pop = Make<DestroyAtEnd>("Pop", null, typeof(Animator)).gameObject;
            RuntimeAnimatorController controller = Controller("Pop");
            controller.AddEvent("Pop", 1f, "DestroyMe");
            pop.GetComponent<Animator>().runtimeAnimatorController = controller;
        });

        Driver.Run(0.7f);
        // By 0.7 s the 0.5 s disable timer has fired, and the animation event has destroyed Pop.
        Assert.False(flash.activeSelf);
        Assert.True(pop == null);

        pause.Pause();
        Driver.Run(0.5f);
        // During the pause the real-time timer reaches 1.2 s and ends its object, while the scaled
        // one stays at 0.7 s.
        Assert.True(real == null);
        Assert.False(scaled == null);

        pause.Unpause();
        Driver.Run(0.5f);
        // After unpausing, scaled time reaches 0.7 + 0.5 = 1.2 s, past the 1 s timer.
        Assert.True(scaled == null);
    }

    // L2 trigger actions and relays
    [Fact]
    public void TriggersActOnlyOnTheirLayers()
    {
        int blocks = LayerMask.NameToLayer("Blocks");
        GameObject bottle = null, cow = null;
        RotateObject spinner = null;
        BoxCollider2D box = null;
        Driver.Build(() =>
        {
            GameObject zone = Make<DestroyOtherOnTrigger>("KillZone").gameObject;
            // The mask holds only the Blocks bit, so an object on any other layer passes through.
            zone.GetComponent<DestroyOtherOnTrigger>().layers = 1 << blocks;
            // The trigger lives on a child sensor, and the TriggerForwarder on that child passes
            // its hits up to the kill zone.
            BoxCollider2D sensor = At(Make<BoxCollider2D>("Sensor", zone.transform, typeof(TriggerForwarder)), 0, -3);
            sensor.size = new Vector2(10, 1);
            sensor.isTrigger = true;
            bottle = At(Make<CircleCollider2D>("Bottle", null, typeof(Rigidbody2D)), -2, 0).gameObject;
            bottle.layer = blocks;
            // The cow stays on the default layer, so falling through the sensor must leave it
            // alive.
            cow = At(Make<CircleCollider2D>("Cow", null, typeof(Rigidbody2D)), 2, 0).gameObject;

            spinner = Make<RotateObject>("Target", null, typeof(EnableOnTrigger));
            spinner.enabled = false;
            spinner.GetComponent<EnableOnTrigger>().layers = 1 << blocks;
            // Only the behaviours listed in m_behaviours are switched on, here just the disabled
            // spinner.
            Scenes.Set(spinner.GetComponent<EnableOnTrigger>(), "m_behaviours", new MonoBehaviour[] { spinner });
            ColliderTriggerTester tester = At(Make<ColliderTriggerTester>("Tester", null, typeof(CircleCollider2D)), 6, 0);
            tester.targetCollider = tester.GetComponent<CircleCollider2D>();
            tester.targetObject = spinner.gameObject;
            Scenes.Set(tester, "m_message", "OnTriggerEnter2D");
            Scenes.Set(tester, "m_layers", new[] { "Blocks" });
            // The crate overlaps the tester's circle on the Blocks layer, so the tester sends
            // OnTriggerEnter2D to the spinner's object.
            At(Make<BoxCollider2D>("Crate"), 6.5f, 0).gameObject.layer = blocks;
            box = At(Make<BoxCollider2D>("Box"), 6.5f, 0.8f);
            box.size = new Vector2(3, 1);
            box.gameObject.layer = blocks;
        });

        Driver.Run(1.5f);

        Assert.True(bottle == null);
        Assert.False(cow == null);
        Assert.True(spinner.enabled);
        // A box on a tested layer finds the crate across its bottom edge past itself.
        Assert.True(ColliderTriggerTester.Test(box, 1 << blocks, c => c.name == "Crate", (c, at) => { }, false));
    }

    // L3 transform helpers
    [Fact]
    public void TransformHelpersFollowTurnAndScale()
    {
        CopyPos arm = null;
        Transform planet = null, label = null, art = null;
        Camera camera = null;
        Driver.Build(() =>
        {
            CameraScaleEnforcer rig = Make<CameraScaleEnforcer>("CameraRig");
            camera = Scenes.MakeCamera(5f);
            camera.transform.SetParent(rig.transform, true);
            Transform ship = At(Make<Transform>("Ship"), 1, 1), block = At(Make<Transform>("Block"), 2, 2);
            arm = Make<CopyPos>("Arm");
            // The arm takes the ship's position and turns toward the block.
            arm.SetPosToCopy(ship.gameObject);
            arm.SetLookAtObject(block.gameObject);
            planet = Make<RotateObject>("Planet").transform;
            label = Make<FixedRotation>("Label", planet).transform;
            FrontEndMouseOver button = At(Make<FrontEndMouseOver>("PlanetButton", null, typeof(BoxCollider2D)), -2, -2);
            button.art = Scenes.Make("Art", button.transform);
            art = button.art.transform;
            // The rig sets the camera's size and height from baseWidth: 5.12 and -5.12 here.
            rig.baseWidth = 384f;
        });
        Driver.SetMouse(camera.WorldToScreenPoint(new Vector3(-2, -2, 0)), false);
        Driver.Run(10 * Driver.FrameTime);

        Assert.Equal(new Vector3(1, 1, 0), arm.transform.position);
        Assert.Equal(315f, arm.transform.eulerAngles.z, 2);
        Assert.Equal(335f, planet.eulerAngles.z, 2);
        // The label keeps z rotation 0 while its parent planet turns.
        Assert.Equal(0f, label.eulerAngles.z, 2);
        Assert.Equal(5.12f, camera.orthographicSize, 3);
        Assert.Equal(-5.12f, camera.transform.position.y, 3);
        // With the mouse over the button, its art grows to 1.05; moving the mouse away returns it
        // to 1.
        Assert.Equal(1.05f, art.localScale.x, 3);

        Driver.SetMouse(camera.WorldToScreenPoint(new Vector3(3, 3, 0)), false);
        Driver.Step();
        Assert.Equal(1f, art.localScale.x, 3);
    }

    // L4 fades, tints, sorting, toggles
    [Fact]
    public void FadesFollowTheDrivingAlphaAndSortingComesLate()
    {
        SpriteRenderer glow = null, icon = null;
        TextMesh caption = null, title = null;
        MeshRenderer score = null;
        Driver.Build(() =>
        {
            glow = Make<SpriteRenderer>("Popup", null, typeof(AlphaController));
            icon = Make<SpriteRenderer>("Icon", glow.transform);
            caption = Make<TextMesh>("Caption", glow.transform);
            SpriteRenderer badge = Make<SpriteRenderer>("Badge");
            badge.color = new Color(1, 1, 1, 0.25f);
            title = Make<TextMesh>("Title", null, typeof(AlphaColorCopy));
            title.color = Color.red;
            title.GetComponent<AlphaColorCopy>().ObjectToMimicAlpha = badge;
            AddSortingLayer sorting = Make<AddSortingLayer>("Score", null, typeof(MeshRenderer));
            sorting.SortingLayerName = "UI";
            sorting.SortingOrder = 7;
            score = sorting.GetComponent<MeshRenderer>();
        });
        Driver.Step();
        // After one step the AlphaController has set its children's alpha to 0.
        Assert.Equal(0f, icon.color.a);
        Assert.Equal(0f, caption.color.a);

        glow.color = new Color(1, 1, 1, 0.5f);
        // The children follow the popup's new alpha of 0.5 within 3.1 s.
        Driver.Run(3.1f);

        Assert.Equal(0.5f, icon.color.a, 3);
        Assert.Equal(0.5f, caption.color.a, 3);
        // The title keeps its own red colour and takes only the badge's 0.25 alpha.
        Assert.Equal(new Color(1, 0, 0, 0.25f), title.color);
        Assert.Equal("UI", score.sortingLayerName);
        // The sorting layer and order are only checked once the frames have run.
        Assert.Equal(7, score.sortingOrder);
    }

    // L5 animation and particle drivers
    [Fact]
    public void AnimationAndParticleDriversRunTheirObjects()
    {
        Animator hud = null, fizzie = null;
        Transform spawn = null;
        Driver.Build(() =>
        {
            hud = Make<Animator>("Hud", Make<BroadcastRoot>("Root").transform, typeof(GameHudController));
            hud.runtimeAnimatorController = Controller("Idle", "Leave");
            fizzie = Make<Animator>("Fizzie", null, typeof(FizzieAnimator));
            fizzie.runtimeAnimatorController = Controller("Idle", "Blink");
            fizzie.runtimeAnimatorController.AddExit("Blink", "Idle");

            CustomParticleSystem bubbles = Make<CustomParticleSystem>("Bubbles");
            bubbles.BubblePrefab = Driver.Prefab(Scenes.MakeUI("Bubble", null, Vector2.zero, new Vector2(10, 10), typeof(Image), typeof(Animator), typeof(ParticleBaseClass)));
            bubbles.SpawnTransform = spawn = Scenes.Make("Spawn", bubbles.transform).transform;
            // Equal min and max give bubbles every 0.5 s, so two exist by 0.6 s, and the first has
            // risen above 1 at an upward speed of 2.
            bubbles.TimeBetweenBubblesMIN = bubbles.TimeBetweenBubblesMAX = 0.5f;
            bubbles.Velocity = new Vector2(0, 2);
        });

        // The broadcast reaches the HUD through its root, and within 0.6 s the HUD has moved to y
        // -0.5.
        BroadcastRoot.BroadcastMessageToAll("OnBlockSelected");
        Driver.Run(0.6f);
        Assert.Equal(-0.5f, hud.transform.position.y, 3);
        Assert.Equal(2, spawn.childCount);
        Assert.True(spawn.GetChild(0).localPosition.y > 1f);
        BroadcastRoot.BroadcastMessageToAll("OnCountdownEnd");
        Driver.Step();
        Assert.True(hud.GetCurrentAnimatorStateInfo(0).IsName("Leave"));

        // The FizzieAnimator enters Blink on its own within 8 s.
        Assert.True(Driver.RunUntil(() => fizzie.GetCurrentAnimatorStateInfo(0).IsName("Blink"), 8f));
    }

    // L6 sound hooks
    [Fact]
    public void SoundHooksLoopStopAndPlayThroughThePause()
    {
        AnimationSound ship = null;
        InGamePause menu = null;
        Driver.Build(() =>
        {
            ship = Make<AnimationSound>("Ship");
            ship.WaterShake = Sound(ship.gameObject, 1f);
            menu = Make<InGamePause>("PauseMenu");
            Sound(menu.gameObject, 5f);
            menu.gameObject.AddComponent<IgnoreListenerPause>();
        });

        ship.PlayWaterShake();
        menu.GetComponent<AudioSource>().Play();
        // At 2.5 s the 1 s clip is still playing, so PlayWaterShake loops it.
        Driver.Run(2.5f);
        Assert.True(ship.WaterShake.isPlaying);

        menu.StartPause();
        Assert.False(ship.WaterShake.isPlaying);
        // The pause stops the ship's sound, but the menu's source has IgnoreListenerPause and
        // keeps playing.
        Assert.True(menu.GetComponent<AudioSource>().isPlaying);
        menu.EndPause();

        ship.StopWaterShake();
        Assert.False(ship.WaterShake.isPlaying);
    }

    // L7 number and text displays
    [Fact]
    public void DisplaysShowSavedNumbers()
    {
        // Saved before the scene is built, so PlayerPrefText reads 4 when it starts.
        PlayerPrefs.SetInt("profile/retries", 4);
        Text bills = null, retries = null;
        CoinPopUp popUp = null;
        Driver.Build(() =>
        {
            Transform canvas = Scenes.MakeCanvas("Canvas");
            bills = Scenes.MakeUI("Bills", canvas, Vector2.zero, new Vector2(100, 40), typeof(Text), typeof(PrefsText), typeof(PrefsTextUpdater)).GetComponent<Text>();
            bills.GetComponent<PrefsText>().DataToDisplay = PrefsText.Data.Bills;
            // The "x{0}" format turns the saved count of 0 into "x0".
            Scenes.Set(bills.GetComponent<PrefsText>(), "m_format", "x{0}");
            retries = Scenes.MakeUI("Retries", canvas, Vector2.zero, new Vector2(100, 40), typeof(Text), typeof(PlayerPrefText)).GetComponent<Text>();
            Scenes.Set(retries.GetComponent<PlayerPrefText>(), "m_id", "profile/retries");
            popUp = Make<CoinPopUp>("CoinPopUp");
            Make<TextMesh>("Amount", popUp.transform);
        });
        Driver.Step();
        Assert.Equal("x0", bills.text);

        StoreData.IncrementInventory(Currencies.Bills, 12);
        popUp.SetCoinAmount(25);
        // The updater refreshes the bills text after the increment, within one step, giving "x12".
        Driver.Step();

        Assert.Equal("x12", bills.text);
        Assert.Equal("4", retries.text);
        Assert.Equal("25", popUp.GetComponentInChildren<TextMesh>().text);
    }

    // L8 plumbing and debug
    [Fact]
    public void PlumbingSpawnsMissingPartsAndHandsInputToTheDialog()
    {
        CanvasGroup hud = null;
        GameObject dialog = null, card = null;
        Driver.Build(() =>
        {
            EnsurePrefabInScene ensure = Make<EnsurePrefabInScene>("Ensure");
            Scenes.Set(ensure, "m_requiredType", "GamePause");
            // The scene starts with no GamePause instance, so EnsurePrefabInScene creates one from
            // the prefab of the m_requiredType type.
            Scenes.Set(ensure, "m_prefab", Driver.Prefab(Make<GamePause>("GamePause").gameObject));
            Transform canvas = Scenes.MakeCanvas("Canvas");
            hud = Scenes.MakeUI("Hud", canvas, Vector2.zero, new Vector2(768, 1024), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            card = Scenes.MakeUI("Card", hud.transform, new Vector2(0, -200), new Vector2(100, 100), typeof(Image), typeof(ObjectDragger));
            dialog = Scenes.MakeUI("Dialog", canvas, Vector2.zero, new Vector2(300, 300), typeof(CanvasGroup), typeof(PopupDialog));
            dialog.SetActive(false);
        });
        Assert.NotNull(SingletonBehaviour<GamePause>.instance);

        Vector3 start = card.transform.position;
        card.GetComponent<ObjectDragger>().onDrag = (item, data) => card.name = "Moved";
        Host.Drag(start, start + new Vector3(200, 0, 0), 0.2f);
        Assert.Equal("Moved", card.name);
        // onDrag was called during the drag, but the card itself ends back where it started.
        Assert.Equal(start, card.transform.position);
        // A drag that canDrag refuses leaves the card alone.
        card.GetComponent<ObjectDragger>().canDrag = item => false;
        card.name = "Card";
        Host.Drag(start, start + new Vector3(200, 0, 0), 0.2f);
        Assert.Equal("Card", card.name);

        dialog.SetActive(true);
        // While the dialog is active, the HUD stops blocking raycasts and the dialog blocks them
        // instead; hiding the dialog gives the HUD its raycasts back.
        Assert.False(hud.blocksRaycasts);
        Assert.True(dialog.GetComponent<CanvasGroup>().blocksRaycasts);
        dialog.SetActive(false);
        Assert.True(hud.blocksRaycasts);
    }

    // B10 floating score text
    [Fact]
    public void ScoreTextsComeFromThePoolAndGoBackAfterTheirReaction()
    {
        BlockPointsTextPool pool = null;
        Driver.Build(() =>
        {
            iTweenEvent rise = Driver.Prefab(Make<iTweenEvent>("Rise"));
            rise.type = iTweenEvent.TweenType.MoveBy;
            rise.Values["amount"] = new Vector3(0, 1, 0);
            // The reaction moves its object up 1 over 0.5 s.
            rise.Values["time"] = 0.5f;
            pool = Make<BlockPointsTextPool>("BlockPointsTextPool");
            Scenes.Set(pool, "m_textToClone", Driver.Prefab(Make<TextMesh>("PointsText").gameObject));
            Scenes.Set(pool, "m_plusReaction", rise.gameObject);
            Scenes.Set(pool, "m_minusReaction", rise.gameObject);
            // Only the fourth icon slot is filled.
            Scenes.Set(pool, "m_plusIcons", new[] { null, null, null, Driver.Prefab(Make<SpriteRenderer>("Plus10Icon").gameObject) });
            Scenes.Set(pool, "m_plusIconReaction10", rise.gameObject);
        });

        BlockPointsTextPool.instance.PlayPlus("+100", new Vector2(1, 2));
        GameObject shown = GameObject.Find("PointsText(Clone)");
        Assert.Equal("+100", shown.GetComponent<TextMesh>().text);
        Driver.Run(0.6f);
        Assert.False(shown.activeSelf);
        // Shown at y 2 and raised by 1, the text rests at y 3 and is deactivated by 0.6 s.
        Assert.Equal(3f, shown.transform.position.y, 2);

        pool.PlayMinus("-50", new Vector2(0, 0));
        // The minus text reuses the same pooled object, now active again with the new string.
        Assert.True(shown.activeSelf);
        Assert.Equal("-50", shown.GetComponent<TextMesh>().text);

        pool.PlayPlusIcon(new Vector2(4, 4), 6f);
        // Two icon requests at the same point, with values 6 and 1.
        pool.PlayPlusIcon(new Vector2(4, 4), 1f);
        GameObject icon = GameObject.Find("Plus10Icon(Clone)");
        Assert.Equal(new Vector3(4, 4, 0), icon.transform.position);
        Driver.Run(0.6f);
        Assert.False(icon.activeSelf);
        // By 0.6 s both the icon and the text have been deactivated and gone back to the pool.
        Assert.False(shown.activeSelf);
    }
}

/// <summary>Sets a serialized field as the scene file held its value.</summary>
