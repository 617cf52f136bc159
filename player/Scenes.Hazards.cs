using System;
using StandIn;
using UnityEngine;

/// <summary>
/// The hazard levels of planet 2: the level scene with a hazard group's objects added, and some of
/// the conveyor's blocks turned into the special blocks that go with them.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The effects the hazards load by name, and the project's 2D physics setting they rely on: the
    /// UI layer (the rotation ring, the conveyor's area) touches no body, so the ring of a held
    /// block does not set off the blocks it passes over.
    /// </summary>
    static void RegisterHazards()
    {
        Driver.RegisterResource("burn", () => Burst("burn", 0f));
        Driver.RegisterResource("explode", () => Burst("explode", 1f));
    }

    /// <summary>A rescue level with the hazards that the method adds to its root.</summary>
    static Action HazardLevel(Action<Transform> addHazards)
    {
        return () =>
        {
            BuildCollectionLevel();
            // The hazards' scripts take every collider they meet for a body, so the planet has a
            // kinematic one here, and the Metal tag that wrecking and fire spare.
            GameObject planet = GameObject.Find("Planet");
            planet.AddComponent<Rigidbody2D>().isKinematic = true;
            planet.tag = "Metal";
            addHazards(GameObject.Find("Level").transform);
        };
    }

    // ---- helpers ------------------------------------------------------------------------------

    /// <summary>A particle effect; one that lasts a time removes itself after it.</summary>
    static GameObject Burst(string name, float lasts)
    {
        GameObject burst = Make(name, null, typeof(ParticleSystem));
        if (lasts > 0f) burst.AddComponent<DestroyTimer>().timer = lasts;
        return burst;
    }

    static GameObject BurstPrefab(string name) { return Driver.Prefab(Burst(name, 1f)); }

    /// <summary>An effect child whose emission the hazard switches on and off.</summary>
    static GameObject Emitter(string name, Transform parent)
    {
        GameObject emitter = Make(name, parent, typeof(ParticleSystem));
        emitter.GetComponent<ParticleSystem>().enableEmission = false;
        return emitter;
    }

    static AudioSource Sound(GameObject holder, string clip, float seconds = 1f)
    {
        AudioSource source = holder.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);
        return source;
    }

    static Animator MakeAnimator(GameObject holder, params string[] states)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = holder.name };
        foreach (string state in states) controller.AddState(state, 1f, state == states[0]);
        controller.defaultState = states[0];
        Animator animator = holder.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    /// <summary>The level's block of that conveyor order, named for what it becomes.</summary>
    static GameObject LevelBlock(Transform root, int order, string name)
    {
        GameObject block = root.Find("Blocks").GetChild(order).gameObject;
        block.name = name;
        return block;
    }

    // ---- Level 2-1: cows ----------------------------------------------------------------------

    static void AddCows(Transform root)
    {
        GameObject pen = Make("CowPen", root);
        pen.transform.position = new Vector3(-7f, 2.6f, 0);
        GameObject cow = MakeSprite("Cow", pen.transform, new Vector2(1.6f, 1f));
        cow.tag = "Cow";
        cow.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1f);
        Sound(cow, "moo");
        iTweenEvent walk = Tween(cow, iTweenEvent.TweenType.MoveTo, 6f);
        walk.tweenName = "mooveIn";
        walk.Values["position"] = new Vector3(6f, 0, 0);
        walk.Values["islocal"] = true;
        // Shooed, the cow runs back into its pen and comes out again later.
        iTweenEvent shoo = Tween(cow, iTweenEvent.TweenType.MoveTo, 1f);
        shoo.tweenName = "shoo";
        shoo.Values["position"] = Vector3.zero;
        shoo.Values["islocal"] = true;
        shoo.Values["oncomplete"] = "Reset";

        GameObject mouth = Make("Mouth", cow.transform);
        mouth.transform.localPosition = new Vector3(1f, 0, 0);
        BoxCollider2D bite = mouth.AddComponent<BoxCollider2D>();
        bite.size = new Vector2(0.4f, 0.6f);
        bite.isTrigger = true;
        CowEat eat = mouth.AddComponent<CowEat>();
        eat.cowBody = cow;
        eat.effect = Emitter("Chewing", mouth.transform);

        CowMove move = cow.AddComponent<CowMove>();
        move.appearTimerMin = 2f;
        move.appearTimerMax = 4f;
        move.cow = cow;
        move.cowMouth = mouth;
        move.splat = BurstPrefab("Splat");

        // A turret block lasers the cows that come within its reach.
        MakeTurret(LevelBlock(root, 2, "Turret"));
    }

    // ---- Level 2-2: wind ----------------------------------------------------------------------

    static void AddWind(Transform root)
    {
        GameObject wind = Make("Wind", root);
        wind.transform.position = new Vector3(0, 4f, 0);
        BoxCollider2D area = wind.AddComponent<BoxCollider2D>();
        area.size = new Vector2(24f, 8f);
        area.isTrigger = true;
        // An updraft: each gust lifts the blocks in it, and they fall back when it stops.
        Wind gusts = wind.AddComponent<Wind>();
        gusts.vertical = true;
        gusts.power = 11f;
        gusts.waitTime = 6f;
        gusts.pushTime = 3f;
        gusts.effect = Emitter("Gust", wind.transform);

        // The background wind: its sound and tint follow the effector's force, which its clip raises and lets fall with each
        // gust (the first a second in, then one every waitTime seconds, lasting pushTime) and holds at 0 between them.
        GameObject ambience = Make("WindAmbience", root, typeof(AreaEffector2D), typeof(Animator));
        RuntimeAnimatorController force = new RuntimeAnimatorController { name = "WindAmbience" };
        force.AddState("Calm", 1f);
        force.AddState("Gusts", gusts.waitTime, true);
        force.AddExit("Calm", "Gusts");
        float gustPart = gusts.pushTime / gusts.waitTime;
        force.AddCurve("Gusts", (go, t) => go.GetComponent<AreaEffector2D>().forceMagnitude = t < gustPart ? 800f * Mathf.Sin(Mathf.PI * t / gustPart) : 0f);
        ambience.GetComponent<Animator>().runtimeAnimatorController = force;
        Make("Streaks", ambience.transform, typeof(ParticleSystem));
        WindHandler handler = ambience.AddComponent<WindHandler>();
        handler.Wind = true;
        handler.EntireScreen = true;
        handler.WindSound = Sound(ambience, "wind", 4f);
        handler.WindBackground = MakeSprite("WindBackground", ambience.transform, new Vector2(24f, 24f)).GetComponent<SpriteRenderer>();
    }

    // ---- Level 2-3: earthquake ----------------------------------------------------------------

    static void AddEarthquake(Transform root)
    {
        GameObject ground = MakeSprite("QuakeGround", root, new Vector2(8f, 1f));
        ground.transform.position = new Vector3(0, PlanetTop - 0.5f, 0);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(8f, 1f);
        ground.layer = LayerMask.NameToLayer("Ground");
        iTweenEvent move = Tween(ground, iTweenEvent.TweenType.ShakePosition, 1.5f);
        move.tweenName = "move";
        move.Values["amount"] = new Vector3(0.5f, 0, 0);

        GameObject quake = Make("EarthQuake", root);
        Sound(quake, "rumble", 2f);
        EarthQuake earthQuake = quake.AddComponent<EarthQuake>();
        earthQuake.@base = ground;
        earthQuake.myTimer = 8f;
        earthQuake.warnTime = 3f;
    }

    // ---- Level 2-4: fire, water and a flaming meteor --------------------------------------------

    static void AddFire(Transform root)
    {
        GameObject bonfire = MakeSprite("Bonfire", root, new Vector2(1f, 1f));
        bonfire.transform.position = new Vector3(3f, 1.7f, 0);
        bonfire.AddComponent<FireEnvironment>().radius = 1.5f;

        GameObject water = LevelBlock(root, 1, "Water");
        water.AddComponent<BlockTapResponder>();
        WaterBlock douse = water.AddComponent<WaterBlock>();
        douse.radius = 2f;
        douse.ReadyButton = MakeSprite("Ready", water.transform, new Vector2(0.5f, 0.5f), 1);
        douse.NotReadyButton = MakeSprite("NotReady", water.transform, new Vector2(0.5f, 0.5f), 1);
        douse.effect = Emitter("Spray", water.transform);

        // It falls slowly from high up, onto whatever stands below it by then.
        GameObject meteor = MakeSprite("FlamingMeteor", root, new Vector2(0.8f, 0.8f), 2);
        meteor.layer = LayerMask.NameToLayer(MeteorLayer);
        meteor.transform.position = new Vector3(-2.5f, 30f, 0);
        meteor.AddComponent<CircleCollider2D>().radius = 0.4f;
        meteor.AddComponent<Rigidbody2D>().gravityScale = 0.05f;
        meteor.AddComponent<FlamingMeteor>();
        meteor.AddComponent<MeteorImpact>();
    }

    // ---- Level 2-5: guns ----------------------------------------------------------------------

    static void AddGuns(Transform root)
    {
        GameObject bullet = Driver.Prefab(MakeSprite("Bullet", null, new Vector2(0.4f, 0.4f)));
        bullet.tag = "Bullet";
        bullet.AddComponent<CircleCollider2D>().radius = 0.2f;
        bullet.AddComponent<Rigidbody2D>();

        GameObject gun = MakeSprite("Barrage", root, new Vector2(1f, 1f));
        gun.transform.position = new Vector3(-11f, 4f, 0);
        MakeAnimator(gun, "Idle", "WarnAnim");
        Sound(Make("WarnSound", gun.transform), "warn");
        Barrage barrage = gun.AddComponent<Barrage>();
        barrage.bulletPrefab = bullet.transform;
        // About half its shots fall on the planet; the rest fly over it.
        barrage.bulletVelocityXmin = 7f;
        barrage.bulletVelocityXmax = 9f;
        barrage.bulletVelocityYmin = 7f;
        barrage.bulletVelocityYmax = 9f;
        barrage.fireMin = 2f;
        barrage.fireMax = 4f;

        // Bullets that miss everything fall into this zone below the planet.
        GameObject floor = Make("BulletKillZone", root);
        floor.transform.position = new Vector3(0, -14f, 0);
        BoxCollider2D zone = floor.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(60f, 4f);
        zone.isTrigger = true;
        floor.AddComponent<KillZone>();

        MakeTurret(LevelBlock(root, 1, "Turret"));
    }

    static void MakeTurret(GameObject block)
    {
        GameObject barrel = MakeSprite("Barrel", block.transform, new Vector2(0.3f, 1f), 1);
        barrel.transform.localPosition = new Vector3(0, 1.5f, 0);
        Turret turret = block.AddComponent<Turret>();
        turret.turret = barrel;
        turret.laser = barrel.AddComponent<LineRenderer>();
        turret.explosion = BurstPrefab("Zap");
        turret.radius = 6f;
    }

    // ---- Level 2-6: a kill zone and a black hole --------------------------------------------------

    static void AddKillZones(Transform root)
    {
        GameObject breakage = BurstPrefab("BottleBreak");
        GameObject zone = Make("KillZone", root);
        zone.transform.position = new Vector3(7.5f, 0, 0);
        BoxCollider2D area = zone.AddComponent<BoxCollider2D>();
        area.size = new Vector2(4f, 10f);
        area.isTrigger = true;
        Sound(zone, "crack");
        KillZone kill = zone.AddComponent<KillZone>();
        kill.BottleBreakPrefab = breakage;
        kill.BottleBreakWithFizziePrefab = breakage;

        // Its pull reaches 1.5 units; what comes to its middle is swallowed.
        GameObject hole = MakeSprite("BlackHole", root, new Vector2(3f, 3f));
        hole.transform.position = new Vector3(-7.3f, 2.8f, 0);
        CircleCollider2D pull = hole.AddComponent<CircleCollider2D>();
        pull.radius = 1.5f;
        pull.isTrigger = true;
        GameObject middle = Make("Mouth", hole.transform);
        CircleCollider2D mouth = middle.AddComponent<CircleCollider2D>();
        mouth.radius = 0.5f;
        mouth.isTrigger = true;
        Sound(middle, "crack");
        KillZone swallow = middle.AddComponent<KillZone>();
        swallow.BottleBreakPrefab = breakage;
        swallow.BottleBreakWithFizziePrefab = breakage;
        hole.AddComponent<BlackHoleHandler>().WormHoleSound = AudioClip.Create("wormhole", 44100, 1, 44100, false);
        Animator swirl = MakeAnimator(hole, "Swirl");
        swirl.runtimeAnimatorController.AddEvent("Swirl", 0.5f, "Absorb");

        // The kill zone's switch: a bottle dropped on its pad (which hands the touch to the switch) is
        // taken, the pad goes, the kill zone's trigger turns off and a hint says so.
        LayerMask blocks = 1 << LayerMask.NameToLayer("Blocks");
        GameObject hint = MakeUI("KillZoneOffHint", GameObject.Find("_FinalCanvas").transform, new Vector2(0, 300), new Vector2(400, 60));
        TutorialStandard shown = hint.AddComponent<TutorialStandard>();
        shown.enabled = false;
        GameObject words = MakeText("Content", hint.transform, Vector2.zero, "The kill zone is off.").gameObject;
        words.SetActive(false);
        Set(shown, "m_content", words);
        GameObject killSwitch = Make("KillSwitch", root);
        killSwitch.transform.position = new Vector3(1.5f, PlanetTop, 0);
        DisableTriggerOnTrigger off = killSwitch.AddComponent<DisableTriggerOnTrigger>();
        off.layers = blocks;
        Set(off, "m_objects", new[] { zone });
        EnableOnTrigger showHint = killSwitch.AddComponent<EnableOnTrigger>();
        showHint.layers = blocks;
        Set(showHint, "m_behaviours", new MonoBehaviour[] { shown });
        GameObject pad = MakeSprite("Pad", killSwitch.transform, new Vector2(1f, 0.4f));
        pad.layer = killSwitch.layer = LayerMask.NameToLayer("Ignore Raycast");
        BoxCollider2D press = pad.AddComponent<BoxCollider2D>();
        press.size = new Vector2(1f, 0.4f);
        press.isTrigger = true;
        pad.AddComponent<TriggerForwarder>();
        pad.AddComponent<DestroyOnTrigger>().layers = blocks;
        pad.AddComponent<DestroyOtherOnTrigger>().layers = blocks;
    }

    // ---- Level 2-7: unstable characters and a vanishing block ---------------------------------

    static void AddUnstable(Transform root)
    {
        GameObject vanish = LevelBlock(root, 0, "Vanish");
        vanish.AddComponent<BlockTapResponder>();
        Sound(vanish, "tap");
        VanishBlock vanishing = vanish.AddComponent<VanishBlock>();
        vanishing.myTimer = 6f;
        vanishing.character = Make("Face", vanish.transform);
        MakeAnimator(vanishing.character, "idle", "warn");
        vanishing.effect = BurstPrefab("Poof");

        MakeUnstable(LevelBlock(root, 1, "Unstable"));
        MakeUnstable(LevelBlock(root, 2, "Unstable"));

        // The demo: both warn, a tap calms one, the other rages and shakes.
        GameObject[] demo = Demo(root, "RageTutorial");
        TutorialRageBlock rage = demo[0].transform.parent.gameObject.AddComponent<TutorialRageBlock>();
        rage.block1 = rage.shaker = demo[0];
        rage.block2 = demo[1];
        rage.hand = demo[2];
        iTweenEvent shake = Tween(demo[0], iTweenEvent.TweenType.ShakePosition, 1f);
        shake.tweenName = "shake";
        shake.Values["amount"] = new Vector3(0.2f, 0.2f, 0);
    }

    /// <summary>
    /// A hazard's demo at the top of the screen: two blocks whose faces act it out, and the hand
    /// that mimes the tap on the second.
    /// </summary>
    static GameObject[] Demo(Transform root, string name)
    {
        Transform demo = Make(name, root).transform;
        demo.position = new Vector3(-6f, 13f, 0);
        GameObject[] parts = { MakeSprite("Block1", demo, Vector2.one), MakeSprite("Block2", demo, Vector2.one), MakeSprite("Hand", demo, Vector2.one * 0.5f, 1) };
        parts[0].transform.localPosition = Vector3.left;
        parts[1].transform.localPosition = parts[2].transform.localPosition = Vector3.right;
        MakeAnimator(parts[0], "idle", "warn", "relief", "rage");
        MakeAnimator(parts[1], "idle", "warn", "relief", "rage");
        return parts;
    }

    /// <summary>
    /// An unstable block: it explodes when it touches another, and its character grows angrier
    /// for each other unstable body near it.
    /// </summary>
    static ExplosiveBlock MakeUnstable(GameObject block)
    {
        block.tag = "Unstable";
        Vector2 size = block.GetComponent<BoxCollider2D>().size;
        block.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(block.name, size.x, size.y);
        block.AddComponent<BlockPlacementPoints>();
        GameObject face = Make("Face", block.transform);
        MakeAnimator(face, "idle", "det").runtimeAnimatorController.AddParameter("count", AnimatorControllerParameterType.Int);
        GameObject eye = Make("Eye", face.transform);

        // The sensor's range is no target for rays (the wrecking ball's looks through it to the block).
        GameObject sensor = Make("Sensor", block.transform);
        sensor.layer = LayerMask.NameToLayer("Ignore Raycast");
        CircleCollider2D range = sensor.AddComponent<CircleCollider2D>();
        range.radius = 3.5f;
        range.isTrigger = true;
        Sound(sensor, "grumble");
        UnstableCharacter character = sensor.AddComponent<UnstableCharacter>();
        character.body = face;
        character.eyes = new[] { eye };
        character.parent = block;

        ExplosiveBlock explosive = block.AddComponent<ExplosiveBlock>();
        explosive.radius = 4f;
        explosive.power = 1f;
        explosive.upForce = 2f;
        explosive.body = new[] { face };
        explosive.toRemove = new GameObject[0];
        explosive.bodySpawn = block.transform;
        explosive.boom = BurstPrefab("Boom");
        explosive.deadbody = BurstPrefab("DeadBody");
        explosive.contactEffect = BurstPrefab("Spark");
        return explosive;
    }

    // ---- Level 2-8: explosive blocks and the wrecking ball ------------------------------------

    static void AddExplosives(Transform root)
    {
        GameObject boom = BurstPrefab("Boom");
        // What the wreck leaves: a pile of debris that clatters when a fast body strikes it.
        GameObject debris = Driver.Prefab(Burst("Debris", 0f));
        debris.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1f);
        debris.AddComponent<Rigidbody2D>();
        debris.AddComponent<DebrisHandler>().CollideSound = AudioClip.Create("debris", 22050, 1, 44100, false);
        LevelBlock(root, 0, "Plain").AddComponent<BasicBlockEffect>().effect = debris;
        MakeUnstable(LevelBlock(root, 4, "Unstable"));

        MakeWreckingBall(LevelBlock(root, 1, "WreckingBall"));

        GameObject detonate = LevelBlock(root, 2, "Detonate");
        detonate.AddComponent<BlockTapResponder>();
        DetonateBlock detonator = detonate.AddComponent<DetonateBlock>();
        detonator.radius = 4f;
        detonator.power = 1f;
        detonator.upForce = 2f;
        detonator.boom = boom;

        ExplosiveTouch touch = LevelBlock(root, 3, "ExplosiveTouch").AddComponent<ExplosiveTouch>();
        touch.radius = 4f;
        touch.power = 1f;
        touch.upForce = 2f;
        touch.boom = boom;

        GameObject beats = LevelBlock(root, 5, "Beats");
        Sound(beats, "beats", 3f);
        ExtendedBeatsBlock pulse = beats.AddComponent<ExtendedBeatsBlock>();
        pulse.radius = 4f;
        pulse.power = 1f;
        pulse.beatsTime = new[] { 1f, 1f, 1f };
        pulse.beatsStrength = new[] { 1f, 1f, 1f };
        pulse.boom = Emitter("Pulse", beats.transform);

        // The demo: both bombs warn, a tap calms one, the other blows up (its blast kept to the demo).
        GameObject[] demo = Demo(root, "TimeBombTutorial");
        TutorialTimeBomb bombs = demo[0].transform.parent.gameObject.AddComponent<TutorialTimeBomb>();
        bombs.block1 = demo[0];
        bombs.block2 = demo[1];
        bombs.hand = demo[2];
        foreach (GameObject bomb in new[] { demo[0], demo[1] })
        {
            TimeBomb fuse = bomb.AddComponent<TimeBomb>();
            fuse.radius = 1f;
            fuse.boom = boom;
        }
    }

    /// <summary>A wrecking ball: it hangs above its pivot, so the ray it casts down starts below its own collider.</summary>
    static void MakeWreckingBall(GameObject ball)
    {
        BoxCollider2D collider = ball.GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, collider.size.y / 2f + 0.1f);
        WreckingBall wrecking = ball.AddComponent<WreckingBall>();
        wrecking.target = Make("Target", ball.transform);
        wrecking.target.SetActive(false);
    }
}
