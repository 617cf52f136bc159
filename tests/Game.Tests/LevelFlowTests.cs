/*
 * Plays levels through Driver and Host input and checks scoring, winning and losing, saved
 * progress, timers, the bottle menu and the pause menu. StartLevel loads a level and waits until
 * every conveyor slot holds a bottle ready to grab. Place then drags the first ready bottle to
 * height 8 above an x and taps it down, and the rescue and lose helpers call Place once per alien
 * or once per fixed x. Tests that set the static GameMode.Active to TIME put STANDARD back in a
 * finally block, so the mode does not carry into the tests that follow.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelFlowTests : World
{
    static Conveyor StartLevel(string level)
    {
        Scenes.LoadLevel(level);
        // One step lets the level's objects exist before they are looked up.
        Driver.Step();
        Conveyor conveyor = Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement;
        // Fails unless all slots are filled and ready within ten seconds.
        Assert.True(Driver.RunUntil(() => conveyor.conveyorSlots.All(s => s.block != null && s.readyToGrab), 10f));
        return conveyor;
    }

    /// <summary>Drags the first block ready on the conveyor above x and drops it there.</summary>
    static BlockBody Place(Conveyor conveyor, float x)
    {
        // FindIndex below returns the lowest ready index, so waiting on the first three slots
        // makes it land on one of them.
        Assert.True(Driver.RunUntil(() => conveyor.conveyorSlots.Take(3).Any(s => s.block != null && s.readyToGrab), 5f));
        int slot = conveyor.conveyorSlots.FindIndex(s => s.block != null && s.readyToGrab);
        BlockBody block = conveyor.conveyorSlots[slot].block;
        Host.Drag(Scenes.SlotPositions[slot], new Vector2(x, 8), 0.3f);
        Host.Tap(new Vector2(x, 8));
        return block;
    }

    static void RescueEveryAlien(Conveyor conveyor)
    {
        // Aliens are rescued in AlienPositions order, one bottle each.
        foreach (Vector2 alien in Scenes.AlienPositions) Place(conveyor, alien.x);
    }

    /// <summary>Rescues every alien of the level, then runs until the level's end shows what is waited for.</summary>
    static void Win(string level, System.Func<bool> shown)
    {
        RescueEveryAlien(StartLevel(level));
        Assert.True(Driver.RunUntil(shown, 40f));
    }

    static void PlaceEveryBlockAwayFromTheAliens(Conveyor conveyor)
    {
        // Six drops, with -5.5 and 1.5 each used twice.
        foreach (float x in new[] { -5.5f, -1.5f, 1.5f, 5.5f, -5.5f, 1.5f }) Place(conveyor, x);
    }

    static T Find<T>(string name) where T : Component
    {
        // First throws if no scene object has the name, and the component looked up may still be
        // null.
        return Driver.SceneObjects().First(g => g.name == name).GetComponent<T>();
    }

    /// <summary>
    /// Tests wait for this text to turn non-empty as the sign that the level's end screen is up.
    /// </summary>
    static string Title { get { return Find<TextMesh>("Title").text; } }

    [Fact]
    public void StarsAreTheThresholdsTheRescuedCountReaches()
    {
        LevelScore score = new GameObject("LevelScore").AddComponent<LevelScore>();
        score.starScores = new[] { 1, 3, 5 };
        // With thresholds 1, 3 and 5, counts 0 to 6 give 0, 1, 1, 2, 2, 3, 3: one star for each
        // threshold reached, so 4 reaches 1 and 3 but not 5.
        Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3 }, Enumerable.Range(0, 7).Select(score.GetStarsForScore));
    }

    [Fact]
    public void ALevelLoadedBehindTheLoadingScreenDocksTheShipAndStartsItsClock()
    {
        Driver.LoadScene(Scenes.First);
        Scenes.LoadLevel("Level 1-1");
        // The loading flag is set right after the call and cleared once the level scene is loaded.
        Assert.True(NewLoadingScreen.IsLoading);
        Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "Level 1-1", 3f));
        Assert.False(NewLoadingScreen.IsLoading);
        Assert.False(UseAllBlocksLevelOver.StillLoading);
        // The time attack clock must pass one second within five, so it runs after loading.
        Assert.True(Driver.RunUntil(() => Find<LevelTimeAttackText>("TimeAttackTimer").ElapsedTime >= 1, 5f));
        Assert.NotNull(GameObject.Find("Collectables").GetComponent<CollectableMonitor>());
    }

    [Fact]
    public void ABlockStayingOnAnAlienRescuesIt()
    {
        Conveyor conveyor = StartLevel("Level 1-1");
        BlockBody block = Place(conveyor, Scenes.AlienPositions[1].x);
        Driver.Run(3f);

        // The rescued alien ends up as a child of the block that stayed on it.
        AlienPowerController alien = block.GetComponentInChildren<AlienPowerController>();
        Assert.Equal("Alien2", alien.name);
        Assert.True(alien.isSaved && block.isUpgraded);
        Assert.Equal(1, LevelScore.instance.stars);
        // The score is the block's 100 drop points plus the alien's points.
        Assert.Equal(100 + Scenes.AlienPoints, LevelScore.instance.score);
        Assert.Equal("StarWon", Find<Image>("Indicator").sprite.name);
    }

    [Fact]
    public void AnotherBlockLeavingAnAlienKeepsTheRescueUnderwayAndTurningTheAlienOffStopsIt()
    {
        Conveyor conveyor = StartLevel("Level 1-1");
        AlienPowerController alien = Find<AlienPowerController>("Alien2");
        // With a 4 second collect time, the rescue is still going after the 2 second run below and
        // must finish within the next 2.5.
        alien.minCollectTime = 4f;
        BlockBody first = Place(conveyor, -0.9f);
        BlockBody second = Place(conveyor, 0.65f);
        Driver.Run(2f);
        Host.Click("TeleportButton");
        Host.Drag(second.transform.position, new Vector2(5f, 7f), 0.5f);
        Assert.False(first.isUpgraded);
        Assert.True(Driver.RunUntil(() => first.isUpgraded, 2.5f));
        Host.Tap(new Vector2(5f, 7f));

        alien = Find<AlienPowerController>("Alien3");
        alien.minCollectTime = 4f;
        BlockBody third = Place(conveyor, Scenes.AlienPositions[2].x);
        Assert.True(Driver.RunUntil(() => third.isCollecting, 2f));
        // Switching Alien3 off while it is being collected stops the collecting, and the log must
        // hold no NullReferenceException.
        alien.TriggerOff();
        Driver.Run(0.5f);
        Assert.False(third.isCollecting);
        Assert.DoesNotContain(Driver.Log, l => l.Contains("NullReferenceException"));
    }

    [Fact]
    public void ADroppedBlockShowsItsPointsFloatingUp()
    {
        Conveyor conveyor = StartLevel("Level 1-1");
        Place(conveyor, -1.5f);
        // One step lets the points text appear.
        Driver.Step();

        TextMesh text = Find<TextMesh>("PointsText(Clone)");
        Assert.Equal("+100", text.text);
        Assert.True(text.gameObject.activeSelf);
        Driver.Run(1f);
        // Within a second the text rises above y 9 and then hides.
        Assert.True(text.transform.position.y > 9f);
        Assert.False(text.gameObject.activeSelf);
    }

    [Fact]
    public void RescuingEveryAlienWinsSavesTheStarsAndPaysTheCoins()
    {
        Conveyor conveyor = StartLevel("Level 1-1");
        RescueEveryAlien(conveyor);
        Assert.True(Driver.RunUntil(() => Find<Animator>("Countdown").GetCurrentAnimatorStateInfo(0).IsName("StartCountdown"), 15f));
        // The countdown animation comes first, and the title fills in up to 30 seconds after it.
        Assert.True(Driver.RunUntil(() => Title != "", 30f));
        Driver.Run(0.5f);

        // Level 1-1 is stored under (0, 0), and winning it moves the furthest level to 2.
        Assert.Equal(3, SaveManager.GetStars(0, 0));
        Assert.Equal(2, SaveManager.GetFurthestLevel());
        // If this and the CoinTotal check both hold, AlienPoints is 10: 3 × 10 + 60 = 90 coins,
        // shown padded to six digits, and the score 330 is three drops of 100 plus 3 × 10.
        Assert.Equal(3 * Scenes.AlienPoints + 10 + 20 + 30, StoreData.InventoryCount(Currencies.Coins));
        Assert.Equal("Level complete!", Title);
        Assert.Equal("330", Find<TextMesh>("Score").text);
        Assert.True(Find<StandardButton>("Next").isActiveAndEnabled);
        Assert.True(Enumerable.Range(1, 3).All(i => GameObject.Find("EarnedStar" + i) != null && GameObject.Find("Star" + i) != null));
        Assert.Equal("000090", Find<Text>("CoinTotal").text);
    }

    [Fact]
    public void NextAfterAWinLoadsTheFollowingLevelUnderItsOwnKey()
    {
        Win("Level 1-1", () => Find<StandardButton>("Next").isActiveAndEnabled);

        Host.Click("Next");
        Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "Level 1-2", 5f));
        // Once Next has loaded Level 1-2, the current key reads 1-1, so keys count from zero.
        Assert.Equal("1-1", SaveManager.CurrentLevelKey);
    }

    [Fact]
    public void AWonLevelThatGivesAPowerLeavesThroughTheTransitionAndTheLevelSelectShowsThePower()
    {
        Win("Level 1-5", () => GameObject.Find("Menu") != null);

        Host.Click("Menu");
        Assert.True(Driver.RunUntil(() => Application.loadedLevelName == Scenes.LevelSelect, 5f));
        Assert.NotNull(GameObject.Find("End Level Transition"));
        Assert.True(Driver.RunUntil(() => GameObject.Find("NewPowerDialog") != null, 3f));
        // Winning Level 1-5 saves 1 under power/attract.
        Assert.Equal(1, PlayerPrefs.GetInt("power/attract"));
        // The transition object is gone by the time the power dialog shows.
        Assert.Null(GameObject.Find("End Level Transition"));
    }

    [Fact]
    public void TheShipsTakeOffCapturesAWonLevelWhosePreviewSharesIt()
    {
        Win("Level 1-1", () => GameObject.Find("ScreenShotImage") != null);

        Host.Click("ScreenShotImage");
        Driver.Step();
        Host.Click("PostToFacebook");
        // The post is checked through its log line, which carries the message and a 768x1024
        // picture.
        Assert.Contains("[facebook] would post \"Look at the tower I built!\" with 768x1024 picture", Driver.Log);
    }

    [Fact]
    public void PlacingEveryBlockWithNoAlienRescuedCountsDownAndLosesWithoutSaving()
    {
        Conveyor conveyor = StartLevel("Level 1-1");
        PlaceEveryBlockAwayFromTheAliens(conveyor);
        Assert.True(Driver.RunUntil(() => GameObject.Find("1") != null, 15f));
        Assert.True(Driver.RunUntil(() => Title != "", 10f));

        Assert.Equal("Level failed", Title);
        Assert.Null(GameObject.Find("EarnedStar1"));
        // On a loss the Next button is still there but disabled.
        Assert.False(Find<StandardButton>("Next").enabled);
        Assert.NotNull(GameObject.Find("Replay"));
        Driver.Run(3f);
        // Three seconds later nothing has been saved: no stars, the furthest level is still 1, and
        // there are no coins.
        Assert.Equal(0, SaveManager.GetStars(0, 0));
        Assert.Equal(1, SaveManager.GetFurthestLevel());
        Assert.Equal(0, StoreData.InventoryCount(Currencies.Coins));
    }

    [Fact]
    public void WreckingTheCratesWithOnlyWreckingBallsLeftEndsWithNoMoreMoves()
    {
        Conveyor conveyor = StartLevel("Level 1-2");
        foreach (BlockDestructionPoints crate in Object.FindObjectsOfType<BlockDestructionPoints>()) Object.Destroy(crate.gameObject);
        Driver.Step();
        // Destroying the crates awards their points, and 2000 for the two crates that the next
        // test starts with matches its at least 1000 for one.
        Assert.Equal(2000, LevelScore.instance.score);
        Place(conveyor, -1.5f);

        Assert.True(Driver.RunUntil(() => Title != "", 15f));
        // With the crates gone, one drop leaves only wrecking balls, and the level ends with this
        // title.
        Assert.Equal("No more moves", Title);
        Assert.Equal(0, SaveManager.GetStars(0, 1));
    }

    [Fact]
    public void AWreckingBallDroppedOverACrateWrecksItForItsPoints()
    {
        Conveyor conveyor = StartLevel("Level 1-2");
        Place(conveyor, 5.5f);
        Driver.Run(1f);
        // x 5.5 is over one crate, so one of the two is left.
        Assert.Single(Object.FindObjectsOfType<BlockDestructionPoints>());
        Assert.True(LevelScore.instance.score >= 1000);
    }

    [Fact]
    public void ATimedLevelEndsWhenItsClockRunsOut()
    {
        StartLevel("Level 1-3");
        Driver.Run(10f);
        // Ten seconds in, the timer text starts with 4; in the later test, where the clock starts
        // only once the ship has brought the conveyor, it starts with 5.
        Assert.StartsWith("4", Find<Text>("TimerText").text);

        Assert.True(Driver.RunUntil(() => GameObject.Find("TimeOver") != null, 60f));
        Assert.Null(GameObject.Find("TimerText"));
        Assert.True(Driver.RunUntil(() => Title != "", 5f));
        Assert.Equal("Level failed", Title);
        // The conveyor leaves with a bottle in its preview slot, and the preview with it.
        Driver.Run(1f);
        Assert.DoesNotContain(Driver.Log, line => line.Contains("Exception"));
    }

    [Fact]
    public void PastTheFifthLevelATimedLevelsClockRunsOnceTheShipHasBroughtTheConveyor()
    {
        // Stars saved on 1-5 make Level 1-3 open paused on a menu that ExitFizzieMenu closes.
        SaveManager.SetStars("1-5", 1, true);
        Scenes.LoadLevel("Level 1-3");
        Assert.True(Driver.RunUntil(() => SingletonBehaviour<GamePause>.instance != null && SingletonBehaviour<GamePause>.instance.isPaused, 5f));
        Host.Click("ExitFizzieMenu");
        Driver.Run(10f);
        Assert.StartsWith("5", Find<Text>("TimerText").text);
        Assert.True(Driver.RunUntil(() => GameObject.Find("TimeOver") != null, 60f));
    }

    [Fact]
    public void TimeModeNeedsThreeStarsToWin()
    {
        GameMode.Active = GameMode.GameType.TIME;
        try
        {
            Conveyor conveyor = StartLevel("Level 1-1");
            // Three aliens reach thresholds 1 and 2 but not 4, so the level gives two stars, one
            // short of the three TIME mode needs.
            LevelScore.instance.starScores = new[] { 1, 2, 4 };
            RescueEveryAlien(conveyor);
            Assert.True(Driver.RunUntil(() => Title != "", 30f));
            Driver.Run(3f);

            Assert.Equal("Level failed", Title);
            Assert.Equal(0, SaveManager.GetStars(0, 0));
            // Neither stars nor a time are saved.
            Assert.Equal(0, SaveManager.GetTime(0, 0));
        }
        finally
        {
            GameMode.Active = GameMode.GameType.STANDARD;
        }
    }

    [Fact]
    public void ALostLevelThrowsItsRescuedAliensBackIn()
    {
        GameMode.Active = GameMode.GameType.TIME;
        try
        {
            Conveyor conveyor = StartLevel("Level 1-1");
            BlockBody rescuer = Place(conveyor, Scenes.AlienPositions[0].x);
            // Only the first alien is rescued, and the other five drops avoid the aliens, so TIME
            // mode loses.
            foreach (float x in new[] { -5.5f, 5.5f, -1.5f, 1.5f, -5.5f }) Place(conveyor, x);

            Assert.True(Driver.RunUntil(() => rescuer.transform.position.y > 12f, 30f));
            Assert.Equal("Level failed", Title);
            // After rising above y 12, the rescuer must fall back faster than 1 unit per second.
            Assert.True(Driver.RunUntil(() => rescuer.GetComponent<Rigidbody2D>().velocity.y < -1f, 3f));
        }
        finally
        {
            GameMode.Active = GameMode.GameType.STANDARD;
        }
    }

    [Theory]
    [InlineData(1000, false)]
    [InlineData(1, true)]
    public void TimeModeKeepsTheBestTimeOnlyWhenFaster(int storedTime, bool kept)
    {
        GameMode.Active = GameMode.GameType.TIME;
        try
        {
            Conveyor conveyor = StartLevel("Level 1-1");
            // The best time is stored once the level has started; 1000 is slower than any run this
            // test accepts and 1 is faster.
            SaveManager.SetTime(storedTime, true);
            RescueEveryAlien(conveyor);
            Assert.True(Driver.RunUntil(() => StoreData.InventoryCount(Currencies.Coins) > 0, 40f));

            int elapsed = Find<LevelTimeAttackText>("TimeAttackTimer").ElapsedTime;
            Assert.InRange(elapsed, 2, 30);
            // A stored 1000 is replaced by the elapsed time, and a stored 1 is kept.
            Assert.Equal(kept ? storedTime : elapsed, SaveManager.GetTime(0, 0));
            Assert.Equal(3, SaveManager.GetStars(0, 0));
        }
        finally
        {
            GameMode.Active = GameMode.GameType.STANDARD;
        }
    }

    [Fact]
    public void TheUpsideDownLevelTurnsTheCameraAndTheMultiplierLevelScalesABlocksPoints()
    {
        Conveyor conveyor = StartLevel("Level 1-6");
        Place(conveyor, -1.5f);
        // Level 1-6 doubles the 100 drop points to 200.
        Assert.Equal(200, LevelScore.instance.score);

        conveyor = StartLevel("Level 1-4");
        // Level 1-4 turns the camera by 180 degrees.
        Assert.Equal(180f, Camera.main.transform.eulerAngles.z, 1);
        BlockBody block = conveyor.conveyorSlots[0].block;
        // The conveyor takes the touch mirrored; the drag and the drop follow the finger.
        Host.Drag(-Scenes.SlotPositions[0], new Vector2(-3, 8), 0.3f);
        Host.Tap(new Vector2(-3, 8));
        Driver.Run(1f);
        // The bottle lands at x -3, where the finger let it go.
        Assert.Equal(-3f, block.transform.position.x, 1);
    }

    [Theory]
    [InlineData(5, "BuyBottles", 3, 0)]
    [InlineData(4, "BuyBottles", 0, 4)]
    [InlineData(0, "WatchAd", 3, 0)]
    public void TheBottleMenuSellsThreeBottlesForFiveBillsOrAnAd(int bills, string button, int bottles, int billsLeft)
    {
        // Rows: 5 bills buy 3 bottles and leave 0; 4 bills buy nothing, so all 4 stay and the game
        // stays paused; the ad gives 3 bottles for no bills.
        StoreData.IncrementInventory(Currencies.Bills, bills);
        Conveyor conveyor = StartLevel("Level 1-1");
        PlaceEveryBlockAwayFromTheAliens(conveyor);
        Animator menu = Find<Animator>("BottleMenu");
        // The menu's button fades in once the bottles run out with no alien rescued.
        Assert.True(Driver.RunUntil(() => menu.GetCurrentAnimatorStateInfo(0).IsName("FadeButtonIn"), 15f));

        Host.Click("OpenBottleMenu");
        Assert.True(GamePause.instance.isPaused);
        Host.Click(button);
        Driver.Run(0.5f);

        Assert.Equal(billsLeft, StoreData.InventoryCount(Currencies.Bills));
        Assert.Equal(bottles, BlockBody.inventoryCount);
        // The game stays paused only when nothing was bought.
        Assert.Equal(bottles == 0, GamePause.instance.isPaused);
    }

    [Fact]
    public void TouchesUnderThePauseMenuReachTheUIAndNotTheLevel()
    {
        Driver.LoadScene(Scenes.First);
        Conveyor conveyor = StartLevel("Level 1-1");
        Host.Click("Pause Button");
        BlockBody waiting = Place(conveyor, -3f);
        // While paused, the drag does not take the bottle: it stays in slot 0 and is not live.
        Assert.False(waiting.isLive);
        Assert.Same(waiting, conveyor.conveyorSlots[0].block);

        Host.Click("Resume");
        BlockBody block = Place(conveyor, -3f);
        Assert.True(block.isLive);
    }

    [Fact]
    public void TheLevelMenuPausesResumesRetriesAndQuitsThroughTheFade()
    {
        Driver.LoadScene(Scenes.First);
        StartLevel("Level 1-1");
        LevelScore first = LevelScore.instance;

        // Retries are reset so that one retry below leaves exactly 1.
        GameMenuController.NumOfRetries = 0;
        Host.Click("Pause Button");
        // Pausing sets timeScale to 0, and Resume sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(GameObject.Find("PauseFade"));
        Host.Click("Resume");
        Assert.Equal(1f, Time.timeScale);

        Host.Click("Pause Button");
        Host.Click("Retry");
        // Retry puts time back to normal at once.
        Assert.Equal(1f, Time.timeScale);
        Image fade = Find<Image>("BlackFade");
        // A new LevelScore instance marks the reloaded level while the black fade is still almost
        // opaque, and the fade clears within the next 1.5 seconds.
        Assert.True(Driver.RunUntil(() => LevelScore.instance != first, 3f));
        Assert.True(fade.color.a > 0.9f);
        Driver.Run(1.5f);
        Assert.Equal(0f, fade.color.a);
        Assert.Equal(1, GameMenuController.NumOfRetries);

        Host.Click("Pause Button");
        Host.Click("Quit");
        // Quit leaves through the level select planet scene.
        Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "Level Select Planet", 3f));
    }
}
