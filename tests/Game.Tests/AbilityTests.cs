/*
 * Tests the in-game ability row by loading the plain level, driving it with simulated clicks,
 * taps, drags and queued touches, and stepping frames until a condition holds. Each test calls
 * StartLevel first, which sets the shared conveyor and drops blocks from it at the given x
 * positions. The test then picks an ability and checks ControlMode.current, Ability.activeAbility,
 * the HUD animator's state and what happened to the blocks or the rock. Most tests end by checking
 * that control is back in PlacementMode.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class AbilityTests : World
{
    /// <summary>
    /// Set by StartLevel from the loaded level. Tests read its slots to wait for the next block and
    /// to grab it.
    /// </summary>
    Conveyor m_conveyor;

    /// <summary>Starts the level and places a block at each x (they land on the planet at y≈3).</summary>
    BlockBody[] StartLevel(params float[] xs)
    {
        Driver.LoadScene(PlainLevel);
        // Past the fifth level the ship's arrival opens the vending menu; closed, it leaves its arrow below the dock.
        if (SaveManager.GetFurthestLevel() > 5)
        {
            // Waits up to 5 s for the arriving menu to pause the game and fails the test if it
            // never does. Only then is the menu's exit button clicked.
            Assert.True(Driver.RunUntil(() => GamePause.instance.isPaused, 5f));
            Host.Click("ExitFizzieMenu");
        }
        m_conveyor = Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement;
        // For each x in turn, the next block is dragged from slot 0 and dropped. ToArray runs the
        // Select at once and in order. For example, StartLevel(0, -3, 4) places three blocks one
        // after another.
        return xs.Select(x =>
        {
            // Waiting until every slot holds a block ready to grab, up to 10 s, makes slot 0 hold
            // the next block to be dragged.
            Assert.True(Driver.RunUntil(() => m_conveyor.conveyorSlots.All(s => s.block != null && s.readyToGrab), 10f));
            BlockBody block = m_conveyor.conveyorSlots[0].block;
            // Drags over half a second to (x, 6), above the planet, then taps there to let go. The
            // block is returned only after it has collided.
            Host.Drag(Scenes.SlotPositions[0], new Vector2(x, 6), 0.5f);
            Host.Tap(new Vector2(x, 6));
            Assert.True(Driver.RunUntil(() => block.hasCollided, 5f));
            return block;
        }).ToArray();
    }

    static ControlMode Mode(string ability)
    {
        // The ControlMode on the scene object named after the ability, for example "Wreck".
        return GameObject.Find(ability).GetComponent<ControlMode>();
    }

    static bool HudIn(string state)
    {
        // Compares the current state of the HUD animator's layer 0 by name.
        return GameObject.Find("HUD").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void EachAbilityButtonEnablesItsModeAndTheHudFollows()
    {
        StartLevel();
        Assert.IsType<PlacementMode>(ControlMode.current);
        foreach (string name in Scenes.AbilityNames)
        {
            // Each button is named after its ability plus "Button". One Step lets the click take
            // effect before the asserts.
            Host.Click(name + "Button");
            Driver.Step();
            Assert.Same(Mode(name), ControlMode.current);
            Assert.Same(GameObject.Find(name).GetComponent<Ability>(), Ability.activeAbility);
            Assert.True(HudIn("UsingAbility"));
            // Cancelling puts control back in placement, so the next button in the row can be
            // clicked.
            ControlMode.current.Cancel();
        }
        // The hidden bottle menu's buttons below took none of the taps.
        Assert.True(GameObject.Find("BottleMenu").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ButtonHidden"));
    }

    [Fact]
    public void APickedAbilityHidesTheRowUntilItIsUsedSoControlComesBackToPlacement()
    {
        BlockBody block = StartLevel(0f)[0];
        Host.Click("WreckButton");
        // With Wreck picked, the row is hidden, so the click on Modify finds no active object. The
        // tap then uses Wreck on the block.
        Assert.Contains("no active object", Host.Click("ModifyButton"));
        Host.Tap(block.transform.position);

        // Once Wreck has been used, control is back in placement and the row answers clicks again.
        Assert.IsType<PlacementMode>(ControlMode.current);
        Host.Click("ModifyButton");
        Assert.Same(Mode("Modify"), ControlMode.current);
    }

    [Fact]
    public void AnAbilityWithNothingToUseItOnIsGivenUpWithTheHudsCancelControl()
    {
        StartLevel();
        Host.Click("WreckButton");
        Driver.Step();
        Assert.True(HudIn("UsingAbility"));

        // Cancelling with nothing to wreck puts the HUD back in Placing. The Wreck button comes
        // back and the cancel control goes away.
        Host.Click("CancelAbility");
        Driver.Step();
        Assert.IsType<PlacementMode>(ControlMode.current);
        Assert.True(HudIn("Placing"));
        Assert.NotNull(GameObject.Find("WreckButton"));
        Assert.Null(GameObject.Find("CancelAbility"));
    }

    [Fact]
    public void WreckDestroysTheBlocksWithinItsRadiusAndGivesControlBack()
    {
        // Past the fifth level, with no fizzie docked: the dock's arrow shows beside the row and takes no tap of it.
        SaveManager.SetStars("1-4", 1, true);
        // The blocks land near y≈3 at x 0, -3 and 4. The tap at (-0.9, 3) is 0.9 from the first
        // block, 2.1 from the second and 4.9 from the third, so the radius lies between 2.1 and
        // 4.9.
        BlockBody[] blocks = StartLevel(0f, -3f, 4f);
        Host.Click("WreckButton");
        Host.Tap(new Vector2(-0.9f, 3f));
        Driver.Step();

        // A destroyed Unity object compares equal to null only through Unity's overloaded ==,
        // which is why these checks use Assert.True rather than Assert.Null.
        Assert.True(blocks[0] == null && blocks[1] == null);
        Assert.True(blocks[2] != null);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.IsType<PlacementMode>(ControlMode.current);
        // The HUD reaches Placing one frame after control returns.
        Driver.Step();
        Assert.True(HudIn("Placing"));
    }

    [Fact]
    public void TeleportLiftsALiveBlockAndPlacementDropsItElsewhere()
    {
        BlockBody block = StartLevel(0f)[0];
        Host.Click("TeleportButton");
        // Let go over the conveyor, it stays in hand: it came from the world, not from a slot.
        Host.Drag(block.transform.position, new Vector2(0f, 11f), 0.5f);
        // Letting go over the conveyor must not log an exception.
        Assert.DoesNotContain(Driver.Log, line => line.Contains("Exception"));
        Host.Drag(new Vector2(0f, 11f), new Vector2(4f, 7f), 0.5f);
        Assert.IsType<PlacementMode>(ControlMode.current);
        // While the lifted block is in hand it is not live.
        Assert.False(block.isLive);

        Host.Tap(new Vector2(4f, 7f));
        Assert.True(Driver.RunUntil(() => block.isLive && block.hasCollided, 5f));
        // Precision 1 rounds both values to one decimal, so the block must land within about 0.05
        // of x = 4.
        Assert.Equal(4f, block.transform.position.x, 1);
    }

    [Fact]
    public void WhileABottleIsHeldTheRowTakesNoTapUntilItIsDroppedOrTakenBack()
    {
        BlockBody placed = StartLevel(0f)[0];
        // Waits for slot 0 to refill after the placed block before grabbing a second one to hold.
        Assert.True(Driver.RunUntil(() => m_conveyor.conveyorSlots[0].readyToGrab, 10f));
        BlockBody held = m_conveyor.conveyorSlots[0].block;
        Host.Drag(Scenes.SlotPositions[0], new Vector2(3f, 7f), 0.5f);
        // While the bottle is held, the row is hidden: the click finds no active object, and the
        // tap where ability button 1 would be drops the bottle instead.
        Assert.Contains("no active object", Host.Click("TeleportButton"));
        Host.Tap(Scenes.AbilityButtonPosition(1));
        Assert.IsType<PlacementMode>(ControlMode.current);
        Assert.True(Driver.RunUntil(() => held.hasCollided && HudIn("Placing"), 5f));

        // Teleport's lifted block is held too; the row is back once it is placed.
        Host.Click("TeleportButton");
        Host.Drag(placed.transform.position, new Vector2(-3f, 7f), 0.5f);
        // Lifting a block with Teleport does not open the ability select dialog.
        Assert.Null(GameObject.Find("AbilitySelectDialog"));
        Host.Tap(new Vector2(-3f, 7f));
        Assert.True(Driver.RunUntil(() => placed.hasCollided && GameObject.Find("TeleportButton") != null, 5f));

        Assert.True(Driver.RunUntil(() => m_conveyor.conveyorSlots[0].readyToGrab, 10f));
        // Dragging out of slot 0 and back into it takes the bottle back, and the row shows again
        // after a Step.
        Host.Drag(Scenes.SlotPositions[0], new Vector2(0f, 7f), 0.5f);
        Host.Drag(new Vector2(0f, 7f), Scenes.SlotPositions[0], 0.5f);
        Driver.Step();
        Assert.NotNull(GameObject.Find("TeleportButton"));
    }

    [Fact]
    public void ChainLinksTwoBlocks()
    {
        BlockBody[] blocks = StartLevel(0f, -3f);
        Host.Click("ChainButton");
        // Tapping 0.5 to the left of block 0's centre picks it as the first end of the chain.
        Host.Tap(blocks[0].transform.position + new Vector3(-0.5f, 0));
        // In the frame of the second touch the scaled links lie end to end, each hinge's two anchors together.
        Driver.QueueTouches(new[] { new[] { new Touch { position = Camera.main.WorldToScreenPoint(blocks[1].transform.position + new Vector3(0.4f, 0)), phase = TouchPhase.Began } } });
        Driver.Step();
        // For each hinge, its own anchor and its connected body's anchor, both in world space,
        // must lie within 0.15 of each other.
        Assert.All(Object.FindObjectsOfType<HingeJoint2D>(), j => Assert.True((j.transform.TransformPoint(j.anchor) - j.connectedBody.transform.TransformPoint(j.connectedAnchor)).magnitude < 0.15f));

        HingeJoint2D[] joints = Object.FindObjectsOfType<HingeJoint2D>();
        Assert.Contains(joints, j => j.connectedBody == blocks[0].GetComponent<Rigidbody2D>());
        Assert.Contains(joints, j => j.connectedBody == blocks[1].GetComponent<Rigidbody2D>());
        Assert.IsType<PlacementMode>(ControlMode.current);
        // The chain holds a block that would rise on its own.
        Vector3 at = blocks[1].transform.position;
        // With negative gravity, block 1 would rise on its own. Over 2 s it must move less than
        // 0.05, held by the chain.
        blocks[1].GetComponent<Rigidbody2D>().gravityScale = -0.5f;
        Driver.Run(2f);
        Assert.True((blocks[1].transform.position - at).magnitude < 0.05f);
    }

    [Fact]
    public void ChainOnTheSameBlockTwiceCancelsAndRestoresThePreviousMode()
    {
        BlockBody block = StartLevel(0f)[0];
        Host.Click("ChainButton");
        Host.Tap(block.transform.position);
        // The first tap marks the block yellow. A second tap on the same block cancels, leaves no
        // joint and turns it white again.
        Assert.Equal(Color.yellow, block.GetComponentInChildren<SpriteRenderer>().color);
        Host.Tap(block.transform.position);
        Driver.Step();

        Assert.IsType<PlacementMode>(ControlMode.current);
        Assert.Empty(Object.FindObjectsOfType<HingeJoint2D>());
        Assert.Equal(Color.white, block.GetComponentInChildren<SpriteRenderer>().color);
        Assert.True(HudIn("Placing"));
    }

    [Fact]
    public void AFastSwipeSlicesTheRockIntoTwoPiecesThatGoAway()
    {
        StartLevel();
        GameObject rock = GameObject.Find("Rock");
        Vector2 at = rock.transform.position;
        Host.Click("SliceButton");
        // A swipe of 5 units in 0.1 s, about 50 units a second, passes through the rock 0.2 above
        // its centre.
        Host.Drag(at + new Vector2(-2.5f, 0.2f), at + new Vector2(2.5f, 0.2f), 0.1f);

        Assert.True(rock == null);
        GameObject[] pieces = Driver.SceneObjects().Where(g => g.name == "Rock piece").ToArray();
        Assert.Equal(2, pieces.Length);
        // Both pieces are on the Unslicable layer, and both are gone after 2.1 s.
        Assert.All(pieces, p => Assert.Equal(LayerMask.NameToLayer("Unslicable"), p.layer));
        Assert.IsType<PlacementMode>(ControlMode.current);
        Driver.Run(2.1f);
        Assert.All(pieces, p => Assert.True(p == null));
    }

    [Fact]
    public void ASlowSwipeSlicesNothingAndAFastMissCancels()
    {
        StartLevel();
        GameObject rock = GameObject.Find("Rock");
        Vector2 at = rock.transform.position;
        Host.Click("SliceButton");
        // A swipe of 3 units in 20 s, about 0.15 units a second, leaves the rock whole and keeps
        // Slice active.
        Host.Drag(at + new Vector2(-1.5f, 0.2f), at + new Vector2(1.5f, 0.2f), 20f);
        Assert.True(rock != null);
        Assert.Same(Mode("Slice"), ControlMode.current);

        // A fast swipe of 4 units in 0.3 s at y 9 misses the rock and cancels the ability.
        Host.Drag(new Vector2(-2f, 9f), new Vector2(2f, 9f), 0.3f);
        Assert.True(rock != null);
        Assert.IsType<PlacementMode>(ControlMode.current);
        Driver.Step();
        Assert.True(HudIn("Placing"));
    }

    [Fact]
    public void ModifyChangesTheBlocksType()
    {
        BlockBody block = StartLevel(0f)[0];
        Host.Click("ModifyButton");
        Host.Tap(block.transform.position);

        // Modify turns the block into a Metal block.
        Assert.Equal("Metal", block.blockType);
        Assert.IsType<PlacementMode>(ControlMode.current);
    }

    [Fact]
    public void TapsReachABlocksEffectOnlyInPlacementMode()
    {
        BlockBody block = StartLevel(0f)[0];
        // As a behaviour template would: the effect and the tap responder on the block, a forwarder on a child.
        block.gameObject.AddComponent<GravityBlock>();
        block.gameObject.AddComponent<BlockTapResponder>();
        GameObject stalk = Scenes.Make("Stalk", block.transform);
        stalk.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        stalk.AddComponent<BoxCollider2D>().isTrigger = true;
        stalk.AddComponent<BlockTapForwarder>();
        Rigidbody2D body = block.GetComponent<Rigidbody2D>();
        Driver.Step();
        Assert.Equal(-0.5f, body.gravityScale);

        // In placement, a tap on the block, or on the child trigger that forwards taps, resets the
        // gravity scale to 1.
        Host.Tap(block.transform.position);
        Assert.Equal(1f, body.gravityScale);
        body.gravityScale = -0.5f;
        Host.Tap(stalk.transform.position);
        Assert.Equal(1f, body.gravityScale);

        body.gravityScale = -0.5f;
        // With Modify active, the tap goes to Modify: the gravity scale stays at -0.5 and the
        // block becomes Metal.
        Host.Click("ModifyButton");
        Host.Tap(block.transform.position);
        Assert.Equal(-0.5f, body.gravityScale);
        Assert.Equal("Metal", block.blockType);
    }
}
