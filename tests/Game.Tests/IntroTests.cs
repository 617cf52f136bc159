/*
 * Plays the intro tutorial and the first-start flow from end to end through Driver and Host input,
 * and checks what shows, where bottles land and which saved flags change. Helpers start the game
 * from the first scene, wait for the Accept prompt and click it, and carry a bottle from a
 * conveyor slot to a hold point, where a tap drops it. Restart resets the Driver onto the same
 * DataFolder, so a test can check what the next start does with data the first one saved. The
 * fountain test plays a level under another level key and then follows its win into the fountain
 * scene.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The intro tutorial (K1), the first start through it to the level select (I1), and the fountain tutorial a fifth level's win opens (K3).</summary>
public class IntroTests : World
{
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// Clicks the splash after half a second, then runs three seconds so the scene it leads to has
    /// loaded before the caller checks loadedLevelName.
    /// </summary>
    static void PressStart()
    {
        Driver.LoadScene(Scenes.First);
        Driver.Run(0.5f);
        Host.Click("SplashSequence");
        Driver.Run(3f);
    }

    /// <summary>The game started again on the same saved data.</summary>
    void Restart()
    {
        Driver.Reset(DataFolder);
        Scenes.RegisterAll();
    }

    static void Accept()
    {
        // The test fails if no Accept prompt shows within fifteen seconds.
        Assert.True(Driver.RunUntil(() => Shown("Accept"), 15f));
        Host.Click("Accept");
        Driver.Run(0.6f);
    }

    /// <summary>
    /// Hold points lie on a line, so placement 5 is IntroHoldStart plus five IntroHoldStep.
    /// </summary>
    static Vector2 Hold(int placement) { return Scenes.IntroHoldStart + Scenes.IntroHoldStep * placement; }

    /// <summary>Drags the bottle the slot hands out down to a point (it stays held there).</summary>
    static BlockBody Take(int slot, Vector2 to)
    {
        ConveyorSlot from = Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement.conveyorSlots[slot];
        // Waits for a bottle that is ready to grab, then one more second, before it drags from the
        // slot's own position.
        Assert.True(Driver.RunUntil(() => from.block != null && from.readyToGrab, 15f));
        Driver.Run(1f);
        BlockBody block = from.block;
        Host.Drag(from.transform.position, to, 0.5f);
        return block;
    }

    static void Drop(int slot, Vector2 at)
    {
        Take(slot, at);
        // The tap at the hold point lets go of the bottle, and the two seconds give it time to
        // land.
        Host.Tap(at);
        Driver.Run(2f);
    }

    [Fact]
    public void K1_TheIntroGuidesEachPlacementAndTheLastBottleMustLieOnItsSide()
    {
        Driver.LoadScene("Intro");
        Accept();
        // Slots are used in turn by n % 3, so placements 3 and 4 take slots 0 and 1 again.
        for (int n = 0; n < 5; n++)
        {
            BlockBody block = Take(n % 3, Hold(n));
            // The ghost for this placement, numbered from 1, must show while the bottle is held.
            Assert.True(Shown("Ghost" + (n + 1)));
            Host.Tap(Hold(n));
            Driver.Run(2f);
            // Once dropped, the bottle must lie within 0.2 of this placement's ghost point.
            Assert.True(((Vector2)block.transform.position - Scenes.IntroGhosts[n]).magnitude < 0.2f);
            // Prompts come after the third and fifth placements.
            if (n == 2) Accept();
            if (n == 4) Accept();
        }
        BlockBody last = Take(2, Hold(5));
        Host.Tap(Hold(5));
        // Upright, the sixth bottle is not let go by the tap and stays not live.
        Assert.False(last.isLive);
        // Turned to 135 by the ring's handle, then swiped on to 180: upside down is not sideways (S11).
        Host.Drag(Hold(5) + new Vector2(0, 2.5f), Hold(5) + new Vector2(-1.77f, -1.77f), 0.3f);
        Host.Drag(new Vector2(1, 6), new Vector2(-5, 6), 0.1f);
        Driver.Run(0.3f);
        Assert.Equal(180f, last.transform.eulerAngles.z, 1);
        Assert.True(Shown("PlacementBlocker") && Shown("RotationHint"));
        // A second swipe like the first is needed before the tap will let the bottle go.
        Host.Drag(new Vector2(1, 6), new Vector2(-5, 6), 0.1f);
        Driver.Run(0.3f);
        Host.Tap(Hold(5));
        Driver.Run(2f);

        Assert.True(last.isLive);
        Assert.True(Object.FindObjectOfType<AlienPowerController>().isCollected);
        // The first-run flag stays unset until the last Accept, and it must be set within three
        // seconds of it.
        Assert.False((bool)SecurePersistentData.Get("firstrun.complete", false));
        Accept();
        Assert.True(Driver.RunUntil(() => (bool)SecurePersistentData.Get("firstrun.complete", false), 3f));
    }

    [Fact]
    public void I1_AFirstStartGoesThroughTheIntroToTheLevelSelectAndTheNextStraightThere()
    {
        PressStart();
        Assert.Equal("Intro", Application.loadedLevelName);
        Accept();
        for (int n = 0; n < 5; n++)
        {
            Drop(n % 3, Hold(n));
            if (n == 2 || n == 4) Accept();
        }
        Take(2, Hold(5));
        // This one left-to-right swipe turns the held bottle enough for the tap to let it go.
        Host.Drag(new Vector2(-5, 6), new Vector2(1, 6), 0.1f);
        Driver.Run(0.3f);
        Host.Tap(Hold(5));
        Accept();
        Assert.True(Driver.RunUntil(() => Shown("Menu"), 40f));
        Assert.Equal("Level complete!", GameObject.Find("Title").GetComponent<TextMesh>().text);
        Host.Click("Menu");
        Driver.Run(3f);
        Assert.Equal(Scenes.LevelSelect, Application.loadedLevelName);

        // After a restart on the same data, the start goes straight to the level select, so the
        // finished intro is kept.
        Restart();
        PressStart();
        Assert.Equal(Scenes.LevelSelect, Application.loadedLevelName);
    }

    [Fact]
    public void LeavingTheIntroBeforeItsEndBringsTheNextStartBackToIt()
    {
        PressStart();
        Accept();
        Host.Click("Pause Button");
        Host.Click("Quit");
        Assert.True(Driver.RunUntil(() => Application.loadedLevelName == Scenes.LevelSelect, 3f));

        // Quitting before the intro's end leaves the flag unset, so the next start on the same
        // data opens Intro again.
        Restart();
        PressStart();
        Assert.Equal("Intro", Application.loadedLevelName);
    }

    [Fact]
    public void K3_TheFifthLevelsWinOpensTheFountainWithItsTutorialFromTheLevelSelect()
    {
        Driver.LoadScene(Scenes.First);
        // Keys count from zero, so the key 1-4 makes the loaded Level 1-1 play as the fifth level.
        SaveManager.CurrentLevelKey = "1-4";
        Driver.LoadScene("Level 1-1");
        // Alien i gets the bottle from slot i, dropped from height 8 straight above it.
        for (int i = 0; i < Scenes.AlienPositions.Length; i++) Drop(i, new Vector2(Scenes.AlienPositions[i].x, 8));
        Assert.True(Driver.RunUntil(() => Shown("Menu"), 40f));
        Assert.True(SaveManager.GetFizzieFountainTutorial());
        Host.Click("Menu");
        Driver.Run(3f);

        Host.Click("FizzieFountainButton");
        Driver.Run(2f);
        Assert.Equal(Scenes.Fountain, Application.loadedLevelName);
        // The fountain opens with one bill in the store, and its back button stays locked while
        // the tutorial runs.
        Assert.Equal(1, StoreData.InventoryCount(Currencies.Bills));
        Assert.False(GameObject.Find("BackButton").GetComponent<Button>().interactable);
        // Leaving the scene lets go of the held buttons (their list outlives a reset of the world).
        Driver.LoadScene(Scenes.First);
    }
}
