/*
 * Checks where a tap on the splash leads, depending on whether the first-run flag is saved.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class SplashTests : World
{
    static void PressStart()
    {
        Driver.LoadScene(Scenes.First);
        // Half a second lets the splash load before the tap; three seconds let its sequence reach
        // the next scene.
        Driver.Run(0.5f);
        Host.Click("SplashSequence");
        Driver.Run(3f);
    }

    [Fact]
    public void FirstRunGoesToTheIntroWithTheFirstLevelKey()
    {
        PressStart();

        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.Equal("1-0", SaveManager.CurrentLevelKey);
    }

    [Fact]
    public void LaterRunsGoToTheLevelSelect()
    {
        // Marks the first run as done before the splash decides where to go.
        SecurePersistentData.Set("firstrun.complete", true, true);

        PressStart();

        Assert.Equal("Level Select Planet", Application.loadedLevelName);
    }
}
