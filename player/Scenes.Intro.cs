using StandIn;
using UnityEngine;

/// <summary>
/// "Intro", the tutorial level a new install starts in: the level with TutorialIntro, which runs
/// six guided placements (its messages, ghost blocks and hints), releases the first fizzie after
/// the third, and has the last bottle laid on its side before the level ends.
/// </summary>
public static partial class Scenes
{
    /// <summary>Where the tutorial asks the player to hold each bottle before tapping: from x -3, 1.6 further right each time.</summary>
    public static readonly Vector3 IntroHoldStart = new Vector3(-3f, 7f, 0f);
    public static readonly Vector3 IntroHoldStep = new Vector3(1.6f, 0f, 0f);

    /// <summary>Where each of the six bottles lands when dropped from its hold point (its ghost shows it there).</summary>
    public static readonly Vector2[] IntroGhosts =
    {
        new Vector2(-3f, 2.66f), new Vector2(-1.4f, 3.43f), new Vector2(0.2f, 3.5f),
        new Vector2(1.8f, 3.86f), new Vector2(3.4f, 2.5f), new Vector2(5f, 4f)
    };

    /// <summary>The first fizzie: where the fourth bottle lands.</summary>
    public static readonly Vector2 IntroProbe = new Vector2(1.8f, 3.5f);

    static void BuildIntro()
    {
        BuildLevel();
        Transform root = GameObject.Find("Level").transform;
        UseAllBlocksLevelOver levelOver = root.GetComponentInChildren<UseAllBlocksLevelOver>();
        // The tutorial takes the conveyor at load: it is on from the start and the script runs it.
        levelOver.ConveyorObject.gameObject.SetActive(true);
        levelOver.ConveyorForPlacement.gameObject.SetActive(true);

        // The first fizzie waits hidden; the collection controller ends the level once the blocks are used.
        AlienPowerController probe = MakeAlien("FirstProbe", GameObject.Find("Collectables").transform, IntroProbe, AlienPoints);
        probe.gameObject.SetActive(false);
        CollectionLevelController collection = Make("CollectionLevel", root).AddComponent<CollectionLevelController>();
        collection.StarEarnedPrefab = Driver.Prefab(Timed(MakeSprite("StarEarned", null, new Vector2(1, 1)), 1.5f));
        collection.StarLostPrefab = Driver.Prefab(Timed(MakeSprite("StarLost", null, new Vector2(1, 1)), 1.5f));

        // The tutorial's trigger: the band above the planet where a held bottle is ready to drop.
        GameObject tutorialObject = Make("TutorialIntro", root);
        tutorialObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        tutorialObject.transform.position = new Vector3(1f, IntroHoldStart.y, 0f);
        BoxCollider2D zone = tutorialObject.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(12f, 3f);
        zone.isTrigger = true;
        TutorialIntro tutorial = tutorialObject.AddComponent<TutorialIntro>();

        GameObject[] ghosts = new GameObject[IntroGhosts.Length];
        for (int i = 0; i < ghosts.Length; i++)
        {
            (string name, float width, float height) block = LevelBlocks[i];
            ghosts[i] = MakeSprite("Ghost" + (i + 1), tutorialObject.transform, new Vector2(block.width, block.height), -1);
            ghosts[i].transform.position = IntroGhosts[i];
            // The last bottle lies on its side.
            if (i == ghosts.Length - 1) ghosts[i].transform.rotation = Quaternion.Euler(0, 0, 90);
            ghosts[i].SetActive(false);
        }
        Set(tutorial, "m_ghostBlocks", ghosts);
        Set(tutorial, "m_blockMarkerLocation", IntroHoldStart);
        Set(tutorial, "m_blockMarkerOffset", IntroHoldStep);
        Set(tutorial, "m_firstProbe", probe.gameObject);

        // The hints: a hand from the conveyor down, the drag target, the tap hand and its words, the ring to turn.
        Set(tutorial, "m_tapAndDragAnimation", Hint(MakeSprite("TapAndDragHint", tutorialObject.transform, new Vector2(1, 1), 150), SlotPositions[0]));
        Set(tutorial, "m_dragHint", Hint(MakeSprite("DragHint", tutorialObject.transform, new Vector2(1, 1), 150), IntroHoldStart));
        Set(tutorial, "m_tapHand", Hint(MakeSprite("TapHand", tutorialObject.transform, new Vector2(1, 1), 150), IntroHoldStart));
        Transform canvas = GameObject.Find("_FinalCanvas").transform;
        Set(tutorial, "m_tapMessage", Hint(MakeText("TapMessage", canvas, new Vector2(0, 300), "Tap to drop the bottle").gameObject, null));
        Set(tutorial, "m_rotationHint", Hint(MakeText("RotationHint", canvas, new Vector2(0, 300), "Swipe, or turn the ring's handle, to lay the bottle on its side").gameObject, null));

        // While the bottle must be turned the blocker covers the drop band: the placement test finds it
        // (the intro's bottles may not be placed touching the ground), so a tap does not drop the bottle.
        GameObject blocker = Make("PlacementBlocker", root);
        blocker.transform.position = tutorialObject.transform.position;
        blocker.layer = LayerMask.NameToLayer("Ground");
        BoxCollider2D blockerArea = blocker.AddComponent<BoxCollider2D>();
        blockerArea.size = new Vector2(14f, 5f);
        blockerArea.isTrigger = true;
        blocker.SetActive(false);
        foreach (BlockBody body in root.Find("Blocks").GetComponentsInChildren<BlockBody>())
        {
            Set(body, "m_canPlaceOnGround", false);
        }
        Set(tutorial, "m_placementBlocker", blocker);

        Set(tutorial, "m_messageIntro", IntroMessage("MessageIntro", canvas, tutorial, "Build on the planet: drag a bottle down from the conveyor, then tap to drop it."));
        Set(tutorial, "m_messageBonus", IntroMessage("MessageBonus", canvas, tutorial, "A fizzie! Drop the next bottle on it to rescue it."));
        Set(tutorial, "m_messageRotate", IntroMessage("MessageRotate", canvas, tutorial, "Lay the last bottle on its side: swipe beside it, or turn the ring's handle."));
        Set(tutorial, "m_messageEnd", IntroMessage("MessageEnd", canvas, tutorial, "Well done! Rescue fizzies to earn stars."));
    }

    static GameObject Hint(GameObject hint, Vector3? position)
    {
        if (position.HasValue) hint.transform.position = position.Value;
        hint.SetActive(false);
        return hint;
    }

    /// <summary>A message panel whose Accept button tells the tutorial it was read.</summary>
    static GameObject IntroMessage(string name, Transform canvas, TutorialIntro tutorial, string text)
    {
        GameObject panel = MakeUI(name, canvas, new Vector2(0, 200), new Vector2(600, 300), typeof(UnityEngine.UI.Image));
        MakeText("Text", panel.transform, new Vector2(0, 50), text);
        MakeButton("Accept", panel.transform, new Vector2(0, -80), "OK", () => tutorial.SendMessage("OnButtonAccepted"));
        panel.SetActive(false);
        return panel;
    }
}
