/*
 * Builds every level scene from code. RegisterLevels maps scene names to builder methods, and each
 * level builder shown starts with BuildLevel, which lays down what all levels share under one
 * "Level" root. BuildLevel makes the conveyor, then the ship that is handed that conveyor, then
 * placement mode. Their results are wired into the LevelShared object's UseAllBlocksLevelOver
 * before the blocks and the later steps, which look those objects up again. The conveyor is built
 * inactive, and placement mode is only enabled once everything else exists.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

/// <summary>
/// The level scenes: the planet to build on, the conveyor that hands out the bottle blocks, the
/// placement mode with its cursor, rotation ring and arm, the ship that brings the conveyor in,
/// and the level's shared objects (LevelShared, Collectables, LevelScore, GamePause, the touch
/// dispatcher).
/// </summary>
public static partial class Scenes
{
    /// <summary>The blocks a level hands out, in conveyor order: name, width and height.</summary>
    public static readonly (string name, float width, float height)[] LevelBlocks =
    {
        ("2x2", 2f, 2f), ("1x3", 1f, 3f), ("2x3", 2f, 3f), ("1x4", 1f, 4f), ("2x2", 2f, 2f), ("1x3", 1f, 3f)
    };

    /// <summary>Where the conveyor's slots sit; the last one is the preview slot.</summary>
    public static readonly Vector2[] SlotPositions = { new Vector2(-4.5f, 11f), new Vector2(-1.5f, 11f), new Vector2(1.5f, 11f), new Vector2(4.5f, 11f) };

    /// <summary>The top of the planet's surface, where dropped blocks land.</summary>
    public const float PlanetTop = 2f;

    static void RegisterLevels()
    {
        Driver.RegisterScene("Intro", BuildIntro);
        Driver.RegisterScene("Level 1-1", BuildCollectionLevel);
        Driver.RegisterScene("Level 1-2", BuildDestructionLevel);
        Driver.RegisterScene("Level 1-3", BuildTimedLevel);
        Driver.RegisterScene("Level 1-4", BuildUpsidedownLevel);
        Driver.RegisterScene("Level 1-6", BuildDoublePointsLevel);
        Driver.RegisterScene("Level 2-1", HazardLevel(AddCows));
        Driver.RegisterScene("Level 2-2", HazardLevel(AddWind));
        Driver.RegisterScene("Level 2-3", HazardLevel(AddEarthquake));
        Driver.RegisterScene("Level 2-4", HazardLevel(AddFire));
        Driver.RegisterScene("Level 2-5", HazardLevel(AddGuns));
        Driver.RegisterScene("Level 2-6", HazardLevel(AddKillZones));
        Driver.RegisterScene("Level 2-7", HazardLevel(AddUnstable));
        Driver.RegisterScene("Level 2-8", HazardLevel(AddExplosives));
        // The game's other levels are rescue levels like the first.
        foreach (string level in LevelScenes)
        {
            // HasScene skips every name registered above, so the explicit builders are not
            // replaced by the collection builder; the loop has to stay after them.
            if (!Driver.HasScene(level)) Driver.RegisterScene(level, BuildCollectionLevel);
        }
    }

    /// <summary>
    /// Other builders call this first and then find what it made by name ("Level", "Collectables",
    /// "Blocks", "ConveyorRoot/Conveyor"), so those names must stay as they are.
    /// </summary>
    public static void BuildLevel()
    {
        Camera camera = MakeCamera(12f);
        camera.transform.position = new Vector3(0, 3, -10);

        // The root that later steps find with GameObject.Find("Level").
        GameObject level = Make("Level", null, typeof(BroadcastRoot));
        Transform root = level.transform;
        // The BackEnd lives across scenes; a level started on its own brings one.
        EnsurePrefabInScene ensure = Make("EnsureBackEnd", root).AddComponent<EnsurePrefabInScene>();
        Set(ensure, "m_requiredType", "BackEnd");
        Set(ensure, "m_prefab", Driver.Prefab(BuildBackEnd()));
        Make("InputDispatcher", root, typeof(InputDispatcher));
        Make("GamePause", root, typeof(GamePause));
        LevelScore score = Make("LevelScore", root).AddComponent<LevelScore>();
        score.starScores = new[] { 1, 2, 3 };
        score.firstTimeStarValue = new[] { 10, 20, 30 };
        // Every fifth level gives a power, in the order LevelUnlocks gives them; its LevelScore names it.
        int levelIndex = LevelScenes.IndexOf(Application.loadedLevelName);
        // Gives a power for index 4 (PowerNames[0]), index 9 (PowerNames[1]) and so on; indexes
        // 0-3 get none. A scene not in LevelScenes gives -1, and -1 % 5 is -1 in C#, so it gets
        // none too.
        score.powerUnlocked = levelIndex % 5 == 4 ? PowerNames[levelIndex / 5] : string.Empty;

        GameObject planet = MakeSprite("Planet", root, new Vector2(12, 12));
        // The centre sits 6 below PlanetTop and the radius is 6, so the planet's top lies exactly
        // at PlanetTop (y 2).
        planet.transform.position = new Vector3(0, PlanetTop - 6f, 0);
        planet.AddComponent<CircleCollider2D>().radius = 6f;
        planet.layer = LayerMask.NameToLayer("Ground");

        Make("Collectables", root);

        // The conveyor comes first because the ship's ShipDockHandler is given it.
        Conveyor conveyor = BuildConveyor(root);
        BuildShip(root, conveyor);
        PlacementMode placement = BuildPlacement(root);

        GameObject shared = Make("LevelShared", root);
        UseAllBlocksLevelOver levelOver = shared.AddComponent<UseAllBlocksLevelOver>();
        levelOver.ConveyorForPlacement = conveyor;
        // BuildConveyor puts the PositionConveyer on the conveyor's parent, ConveyorRoot.
        levelOver.ConveyorObject = conveyor.transform.parent.GetComponent<PositionConveyer>();
        // GameObject.Find only finds active objects; the ship is active here, but its name must
        // stay "Ship".
        levelOver.ShipDockHandlerObject = GameObject.Find("Ship");
        shared.AddComponent<LevelStart>();

        // Blocks must exist before AddLevelFlow, which gives every child of "Blocks" its parts and
        // reads the UseAllBlocksLevelOver wired above.
        BuildBlocks(root);
        AddAbilities(root);
        AddLevelFlow(root);
        AddPowers(root);
        // Enabled last, once the cursor, ring, blocks and conveyor it refers to exist.
        placement.enabled = true;
    }

    static Conveyor BuildConveyor(Transform root)
    {
        GameObject conveyorRoot = Make("ConveyorRoot", root, typeof(PositionConveyer));
        GameObject conveyorObject = Make("Conveyor", conveyorRoot.transform);
        // The conveyor sits at the slots' height (y 11). Its 12-wide trigger spans x -6 to 6 and
        // covers all four slots.
        conveyorObject.transform.position = new Vector3(0, SlotPositions[0].y, 0);
        BoxCollider2D area = conveyorObject.AddComponent<BoxCollider2D>();
        area.size = new Vector2(12f, 3f);
        area.isTrigger = true;
        conveyorObject.layer = LayerMask.NameToLayer("UI");
        Conveyor conveyor = conveyorObject.AddComponent<Conveyor>();
        conveyor.ConveyorBaseObject = Make("ConveyorBase", conveyorObject.transform).transform;

        List<ConveyorSlot> slots = new List<ConveyorSlot>();
        // One slot per entry of SlotPositions, in order, so slot 3 is the preview slot.
        for (int i = 0; i < SlotPositions.Length; i++)
        {
            GameObject slotObject = Make("Slot" + i, conveyorObject.transform);
            slotObject.transform.position = SlotPositions[i];
            ConveyorSlot slot = slotObject.AddComponent<ConveyorSlot>();
            slot.ForceFieldLight = Make("ForceFieldLight", slotObject.transform);
            slots.Add(slot);
        }
        Set(conveyor, "m_slots", slots);

        // The reactions: the tweens a block makes into a slot and back to it.
        GameObject shift = Driver.Prefab(Make("ShiftReaction"));
        // The shift prefab carries two tweens, a move and a scale of 0.25 s each; the return
        // prefab carries only a move.
        Set(conveyor, "m_shiftMoveTo", Tween(shift, iTweenEvent.TweenType.MoveTo, 0.25f));
        Set(conveyor, "m_shiftScaleTo", Tween(shift, iTweenEvent.TweenType.ScaleTo, 0.25f));
        Set(conveyor, "m_shiftReaction", shift);
        GameObject back = Driver.Prefab(Make("ReturnReaction"));
        Set(conveyor, "m_returnMoveTo", Tween(back, iTweenEvent.TweenType.MoveTo, 0.25f));
        Set(conveyor, "m_returnReaction", back);

        // The ship's arrival turns the conveyor on.
        conveyorObject.SetActive(false);
        // The root goes off as well as the conveyor, so both must be turned on before the conveyor
        // runs.
        conveyorRoot.SetActive(false);
        return conveyor;
    }

    /// <summary>
    /// Adds a new component on each call, so one holder can carry several tweens. Only the "time"
    /// value is set; callers add others, such as "amount", to the returned tween.
    /// </summary>
    public static iTweenEvent Tween(GameObject holder, iTweenEvent.TweenType type, float time)
    {
        iTweenEvent tween = holder.AddComponent<iTweenEvent>();
        tween.type = type;
        tween.Values["time"] = time;
        return tween;
    }

    static void BuildShip(Transform root, Conveyor conveyor)
    {
        GameObject ship = MakeSprite("Ship", root, new Vector2(4, 2));
        // Starts at y 14, above the conveyor's row at y 11.
        ship.transform.position = new Vector3(0, 14f, 0);
        ShipDockHandler dock = ship.AddComponent<ShipDockHandler>();
        dock.ConveyorObject = conveyor;
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Ship" };
        // Idle loops and is the default state. ShipArrive runs one second and then returns to
        // Idle. Both of its events fire at 0.95 of the clip, and AddLevelFlow adds StartTheTimer
        // at the same point.
        controller.AddState("Idle", 1f, true);
        controller.AddState("ShipArrive", 1f);
        controller.AddExit("ShipArrive", "Idle");
        controller.AddEvent("ShipArrive", 0.95f, "ActivateFizzieMenuFromAnimation");
        controller.AddEvent("ShipArrive", 0.95f, "StartTutorial");
        controller.AddState("ShipTakesOff", 1f);
        // ShipTakesOff is given no exit; its screenshot event fires early, at 0.1 of the clip.
        controller.AddEvent("ShipTakesOff", 0.1f, "TakeScreenShot");
        controller.defaultState = "Idle";
        ship.AddComponent<Animator>().runtimeAnimatorController = controller;
    }

    static PlacementMode BuildPlacement(Transform root)
    {
        // One segment prefab serves as the arm's plain, end and full-end segment.
        GameObject segment = Driver.Prefab(MakeSprite("ArmSegment", null, new Vector2(4, 0.5f)));
        GameObject arm = Make("CANadaArm Base", root);
        // The arm's base sits just below the ship at y 14.
        arm.transform.position = new Vector3(0, 13.9f, 0);
        CANadaArm canArm = arm.AddComponent<CANadaArm>();
        Set(canArm, "m_segmentPrefab", segment.transform);
        Set(canArm, "m_endSegmentPrefab", segment.transform);
        Set(canArm, "m_fullEndSegmentPrefab", segment.transform);

        GameObject cursor = Make("Cursor", root, typeof(PlacementCursor));
        // The cursor starts well above the ship and the conveyor.
        cursor.transform.position = new Vector3(0, 20f, 0);
        Make("Pivot", cursor.transform);
        // The ring is no target for rays, such as the one a held wrecking ball casts from inside it, and touches no body:
        // its collider is off and only gives its size; its handle takes the touches that turn the block.
        GameObject ring = MakeSprite("RotationRing", cursor.transform, new Vector2(5, 5), 100);
        ring.layer = LayerMask.NameToLayer("Ignore Raycast");
        CircleCollider2D ringArea = ring.AddComponent<CircleCollider2D>();
        // The radius matches half the ring sprite's width of 5, and the handle sits at local y
        // 2.5, on the ring's edge.
        ringArea.radius = 2.5f;
        ringArea.enabled = false;
        PlacementRotationBase ringBase = ring.AddComponent<PlacementRotationBase>();
        GameObject handle = MakeSprite("RotationHandle", ring.transform, new Vector2(1, 1), 101);
        // Unlike the ring, the handle is on the UI layer and keeps an enabled collider, so it is
        // the part that receives touches.
        handle.layer = LayerMask.NameToLayer("UI");
        handle.transform.localPosition = new Vector3(0, 2.5f, 0);
        handle.AddComponent<CircleCollider2D>().radius = 0.5f;
        PlacementRotationHandle rotationHandle = handle.AddComponent<PlacementRotationHandle>();
        // HandleImage is a child of the ring, not of the handle.
        GameObject handleImage = Make("HandleImage", ring.transform);

        GameObject placementObject = Make("PlacementMode", root);
        ColliderTriggerTester tester = placementObject.AddComponent<ColliderTriggerTester>();
        // These are the message names the tester is given for a hit and for no hit.
        Set(tester, "m_message", "CheckForBlockedPlacement");
        Set(tester, "m_noHitMessage", "CheckForUnBlockedPlacement");
        PlacementMode placement = placementObject.AddComponent<PlacementMode>();
        placement.enabled = false;
        Set(placement, "m_cursor", cursor);
        // m_rotationHandle is given the whole ring, not the handle object.
        Set(placement, "m_rotationHandle", ring);
        placement.RotationHandleImage = handleImage;
        // Both ring parts point back at the same PlacementMode.
        Set(ringBase, "m_placementMode", placement);
        Set(rotationHandle, "m_placementMode", placement);

        // A swipe turns the block (and the ring with it) to the next quarter.
        GameObject swipe = Driver.Prefab(Make("SwipeReaction"));
        Set(placement, "m_swipeRotateTo", Tween(swipe, iTweenEvent.TweenType.RotateTo, 0.2f));
        Set(placement, "m_swipeReaction", swipe);
        return placement;
    }

    static void BuildBlocks(Transform root)
    {
        GameObject blocks = Make("Blocks", root);
        Dictionary<string, Transform> visuals = new Dictionary<string, Transform>();
        // LevelBlocks has six entries but only four distinct names, so four visual prefabs are
        // made and the repeated 2x2 and 1x3 blocks share theirs. IntroGhosts reads LevelBlocks by
        // the same index, so the two arrays need the same length.
        for (int i = 0; i < LevelBlocks.Length; i++)
        {
            (string name, float width, float height) spec = LevelBlocks[i];
            if (!visuals.ContainsKey(spec.name))
            {
                GameObject visual = Driver.Prefab(Make(spec.name + " Visual"));
                MakeSprite("Sprite", visual.transform, new Vector2(spec.width, spec.height));
                visuals[spec.name] = visual.transform;
            }
            // Each block's collider matches its sprite's size. Its animations, tank and points are
            // not added here; AddLevelFlow adds them later through AddBlockParts.
            GameObject block = Make(spec.name, blocks.transform, typeof(Rigidbody2D), typeof(Animator));
            block.layer = LayerMask.NameToLayer("Blocks");
            block.AddComponent<BoxCollider2D>().size = new Vector2(spec.width, spec.height);
            BlockBody body = block.AddComponent<BlockBody>();
            body.BlockName = spec.name;
            // The index in LevelBlocks becomes the block's order.
            body.order = i;
            Set(body, "m_startMode", BlockStartMode.InInventory);
            Set(body, "m_blockTemplate", visuals[spec.name]);
            Set(body, "m_visuals", new List<BlockVisual>());
        }
    }
}
