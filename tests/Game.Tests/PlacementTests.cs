/*
 * Plays the placing of blocks in the plain level through simulated drags, taps and touches. A
 * block is picked from a conveyor slot and held under the finger, can be turned by a swipe or a
 * two-finger twist, and is dropped by a tap, after which it falls and lands. StartLevel waits
 * until every slot holds a block ready to grab and returns the conveyor. PickFromSlot reads a
 * slot's block before dragging it away, because the slot is refilled once that block is used. The
 * tests then check the block's flags, animator state and pose, and the conveyor's slots.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class PlacementTests : World
{
    static Conveyor StartLevel()
    {
        Driver.LoadScene(PlainLevel);
        Conveyor conveyor = Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement;
        // RunUntil runs frames until the condition holds or 10 s pass. Wrapping it in Assert.True
        // turns a timeout into a failed test.
        Assert.True(Driver.RunUntil(() => conveyor.conveyorSlots.All(s => s.block != null && s.readyToGrab), 10f));
        return conveyor;
    }

    static BlockBody PickFromSlot(Conveyor conveyor, int slot, Vector2 to)
    {
        BlockBody block = conveyor.conveyorSlots[slot].block;
        Host.Drag(Scenes.SlotPositions[slot], to, 0.5f);
        return block;
    }

    [Fact]
    public void DraggedBlockIsDroppedByATapAndLandsOnThePlanet()
    {
        Conveyor conveyor = StartLevel();
        int inventory = BlockBody.inventoryCount;

        BlockBody block = PickFromSlot(conveyor, 0, new Vector2(0, 6));
        // While held, the block sits within 0.01 of the finger's point and is not yet live; only
        // the tap releases it.
        Assert.True(((Vector2)block.transform.position - new Vector2(0, 6)).magnitude < 0.01f);
        Assert.False(block.isLive);
        Host.Tap(new Vector2(0, 6));
        Driver.Run(3f);

        Assert.True(block.isLive);
        Assert.True(block.hasCollided);
        // After falling, the block rests between 0.9 and 1.1 above the planet's top, and the block
        // inventory is one lower.
        Assert.InRange(block.transform.position.y, Scenes.PlanetTop + 0.9f, Scenes.PlanetTop + 1.1f);
        Assert.Equal(inventory - 1, BlockBody.inventoryCount);
    }

    [Fact]
    public void ADropOverlappingAPlacedBlockIsRefusedUntilTheBlockIsClearOfIt()
    {
        Conveyor conveyor = StartLevel();
        PickFromSlot(conveyor, 0, new Vector2(0, 6));
        Host.Tap(new Vector2(0, 6));
        Driver.Run(2f);

        // The second block is held at (0, 4), overlapping the block placed at the same x. Its tap
        // is refused, and the animator shows CannotPlace.
        BlockBody block = PickFromSlot(conveyor, 1, new Vector2(0, 4));
        Host.Tap(new Vector2(0, 4));
        Driver.Run(0.5f);
        Assert.False(block.isLive);
        Assert.True(block.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CannotPlace"));

        // Moving the block up to (0, 6), clear of the placed block, switches its animator to
        // CanPlace at once, and the next tap makes it live.
        Host.Drag(new Vector2(0, 4), new Vector2(0, 6), 0.3f);
        Assert.True(block.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CanPlace"));
        Host.Tap(new Vector2(0, 6));
        Driver.Run(0.5f);
        Assert.True(block.isLive);
    }

    [Fact]
    public void ASwipeTurnsTheHeldBlockAQuarter()
    {
        Conveyor conveyor = StartLevel();
        BlockBody block = PickFromSlot(conveyor, 1, new Vector2(0, 6));

        // A left-to-right drag beside the held block turns it to 270°, a quarter turn clockwise.
        // The opposite drag turns it back.
        Host.Drag(new Vector2(-8, 6), new Vector2(-2, 6), 0.1f);
        Driver.Run(0.5f);
        Assert.Equal(270f, block.transform.eulerAngles.z, 1);

        Host.Drag(new Vector2(8, 6), new Vector2(2, 6), 0.1f);
        Driver.Run(0.5f);
        // DeltaAngle is used because eulerAngles may report 360 rather than 0 for the same
        // rotation.
        Assert.Equal(0f, Mathf.DeltaAngle(block.transform.eulerAngles.z, 0f), 1);
    }

    [Fact]
    public void ATwoFingerTwistTurnsTheHeldBlockByWholeIncrements()
    {
        Conveyor conveyor = StartLevel();
        BlockBody block = PickFromSlot(conveyor, 0, new Vector2(0, 6));

        // Two fingers 3 units either side of the block turn 20° about it over 10 frames.
        List<Touch[]> frames = new List<Touch[]>();
        // Frames 0 to 11 use an arm angle of 2° × min(i, 10): 0° at the Began frame, 10° at frame
        // 5, and 20° from frame 10 through the Ended frame 11.
        for (int i = 0; i <= 11; i++)
        {
            Vector2 arm = Quaternion.Euler(0, 0, 2f * Mathf.Min(i, 10)) * new Vector2(3, 0);
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
            // Fingers 0 and 1 sit at opposite ends of the rotated arm around (0, 6), converted to
            // screen points.
            frames.Add(new[] { -arm, arm }.Select((a, f) => new Touch { fingerId = f, phase = phase, position = Camera.main.WorldToScreenPoint(new Vector2(0, 6) + a) }).ToArray());
        }
        Driver.QueueTouches(frames);
        Driver.Run(0.5f);
        // The 20° twist is expected to leave the block at 15°, so the turn snaps to an increment
        // rather than following the fingers exactly.
        Assert.Equal(15f, block.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void TheConveyorHandsOutBlocksInOrderAndRefillsItsSlots()
    {
        Conveyor conveyor = StartLevel();
        List<BlockBody> slots = conveyor.conveyorSlots.Select(s => s.block).ToList();
        Assert.Equal(new[] { "2x2", "1x3", "2x3", "1x4" }, slots.Select(b => b.BlockName));
        // Slot 3 is the preview slot: its block's sprite is the one that GetPreviewSlotBottle
        // returns.
        Assert.Same(slots[3].GetComponentInChildren<SpriteRenderer>().sprite, conveyor.GetPreviewSlotBottle());

        PickFromSlot(conveyor, 0, new Vector2(0, 6));
        Host.Tap(new Vector2(0, 6));
        // Waits up to 3 s until both slot 0 and the preview slot hold a block again.
        Assert.True(Driver.RunUntil(() => conveyor.conveyorSlots[0].block != null && conveyor.conveyorSlots[3].block != null, 3f));

        // The preview block moves into the emptied slot, and the queue's next one becomes the preview.
        Assert.Same(slots[3], conveyor.conveyorSlots[0].block);
        Assert.Equal("2x2", conveyor.conveyorSlots[3].block.BlockName);
        // The preview bottle settles in its slot, the HUD's preview shows it and the count of bottles left goes down.
        Driver.Run(0.5f);
        Assert.Equal(Scenes.SlotPositions[3], (Vector2)conveyor.conveyorSlots[3].block.transform.position);
        Assert.Same(conveyor.GetPreviewSlotBottle(), GameObject.Find("PreviewSlot").GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Equal("5", GameObject.Find("BlockInventoryCount").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ABlockDraggedBackOntoTheConveyorReturnsToItsSlot()
    {
        Conveyor conveyor = StartLevel();
        BlockBody block = PickFromSlot(conveyor, 0, new Vector2(0, 6));

        // Dragging the held block back onto slot 0's position is expected to return the same block
        // to that slot, still not live.
        Host.Drag(new Vector2(0, 6), Scenes.SlotPositions[0], 0.5f);
        Driver.Run(1f);

        Assert.Same(block, conveyor.conveyorSlots[0].block);
        Assert.False(block.isLive);
    }
}
