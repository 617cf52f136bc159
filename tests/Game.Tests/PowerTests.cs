using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The alien powers: a fizzie bought in the vending menu, dragged from the dock onto a placed block,
/// and what each power then does to the block and its neighbours.
/// </summary>
public class PowerTests : World
{
    const int Glue = 1, Speaker = 2, Shield = 3, Gravity = 4, Platform = 5, TimeBomb = 6, Stasis = 7;

    static Conveyor Conveyor
    {
        get { return Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement; }
    }

    /// <summary>A player past the fortieth level (every fizzie unlocked) with bills, in a level whose menu the ship has opened.</summary>
    static void StartLevel(int bills, string level = PlainLevel)
    {
        SaveManager.SetStars("4-9", 1, true);
        StoreData.IncrementInventory(Currencies.Bills, bills);
        Driver.LoadScene(level);
        Assert.True(Driver.RunUntil(() => SingletonBehaviour<GamePause>.instance.isPaused, 5f));
    }

    /// <summary>Buys three of a fizzie, which loads it into the dock; the menu then closes.</summary>
    static void Buy(int power)
    {
        Host.Click(Scenes.FizzieNames[power]);
        Host.Click("BuyThree");
        Assert.True(Driver.RunUntil(() => Time.timeScale == 1f, 3f));
    }

    /// <summary>Drops the block waiting in a slot at a point; it falls until it lands.</summary>
    static BlockBody Place(int slot, float x, float y)
    {
        Assert.True(Driver.RunUntil(() => Conveyor.conveyorSlots.All(s => s.block != null && s.readyToGrab), 5f));
        BlockBody block = Conveyor.conveyorSlots[slot].block;
        Host.Drag(Scenes.SlotPositions[slot], new Vector2(x, y), 0.5f);
        Host.Tap(new Vector2(x, y));
        Assert.True(Driver.RunUntil(() => block.hasCollided, 3f));
        return block;
    }

    /// <summary>Drags the docked fizzie onto the block, which it captures.</summary>
    static void Load(BlockBody block)
    {
        Host.Drag(Scenes.DockPosition, (Vector2)block.transform.position - Scenes.FizzieGrabOffset, 0.5f);
        Assert.True(Driver.RunUntil(() => block.GetComponentInChildren<AlienPowerController>() != null, 2f));
    }

    /// <summary>A block on the planet carrying the power, and one more block set on top of it.</summary>
    static (BlockBody powered, BlockBody top) PoweredBlock(int power, bool topFirst = false)
    {
        StartLevel(20);
        Buy(power);
        BlockBody powered = Place(0, 0, 6);
        BlockBody top = topFirst ? Place(1, 0, 7.5f) : null;
        Load(powered);
        return (powered, top ?? Place(1, 0, 7.5f));
    }

    static AnimatorStateInfo Alien(BlockBody block)
    {
        return block.GetComponentInChildren<AlienPowerController>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
    }

    static int Stat(int power, int stat)
    {
        return (int)SecurePersistentData.Get(Achievements.AchievementStat(power, stat), 0);
    }

    static bool Showing(string tutorial)
    {
        return GameObject.Find(tutorial).transform.Find("Content").gameObject.activeSelf;
    }

    [Fact]
    public void K3_TheFifthLevelsMenuTutorialShowsAtTheOpeningThePickTheFirstDropAndTheUse()
    {
        SaveManager.SetStars("1-3", 1, true);
        SaveManager.CurrentLevelKey = "1-4";
        Driver.LoadScene("Level 1-5");
        Assert.True(Driver.RunUntil(() => SingletonBehaviour<GamePause>.instance.isPaused, 5f));
        Assert.True(Showing("FizzieTutorial"));
        Assert.False(Showing("SecondTutorial"));

        Host.Click(Scenes.FizzieNames[0]);
        Assert.False(Showing("FizzieTutorial"));
        Assert.True(Driver.RunUntil(() => Time.timeScale == 1f, 3f));
        Assert.True(Showing("SecondTutorial"));
        // Dropped between the level's aliens.
        BlockBody block = Place(0, 1.5f, 6);
        Assert.True(Showing("AfterBlockDropTutorial"));
        Assert.False(Showing("FizztasticTutorial"));
        Load(block);
        Assert.True(Showing("FizztasticTutorial"));

        // On another level the tutorial's objects are gone (and so is the menu, with the fifth the furthest).
        SaveManager.CurrentLevelKey = "1-3";
        Driver.LoadScene("Level 1-4");
        Driver.Step();
        Assert.Null(Object.FindObjectOfType<TutorialHandler>());
        Assert.Null(Object.FindObjectOfType<FizzieSelectMenu>());
    }

    [Fact]
    public void TheMenuSellsFizziesForBillsAndLoadsOneIntoTheDock()
    {
        StartLevel(20);
        Host.Click("Gloop");
        Host.Click("ZeroCool"); // a second pick while confirming changes nothing
        Host.Click("BuyThree");

        Assert.Equal(20 - Scenes.FizziePriceThree, StoreData.InventoryCount(Currencies.Bills));
        Assert.Equal(3, StoreData.InventoryCount(Powerups.Gloop));
        Assert.Equal("03", GameObject.Find("Gloop").transform.Find("Count").GetComponent<Text>().text);
        Assert.Equal("glue", Object.FindObjectOfType<AlienPowerTubeController>().selectedPower.itemId);
        // The bottle drops into the window, then the menu closes and the level goes on.
        Assert.True(Driver.RunUntil(() => Time.timeScale == 1f, 3f));
    }

    [Theory]
    [InlineData(1, "BuyOne")]
    [InlineData(4, "BuyThree")]
    public void BuyingIsRefusedWithoutEnoughBills(int bills, string button)
    {
        StartLevel(bills);
        Host.Click("Gloop");
        Host.Click(button);
        Driver.Run(1f);

        Assert.Equal(bills, StoreData.InventoryCount(Currencies.Bills));
        Assert.Equal(0, StoreData.InventoryCount(Powerups.Gloop));
        Assert.Null(Object.FindObjectOfType<AlienPowerTubeController>().selectedPower);
        Assert.NotNull(GameObject.Find("ConfirmPage"));
        Assert.True(SingletonBehaviour<GamePause>.instance.isPaused);
    }

    [Fact]
    public void ADockedFizzieDraggedOntoAPlacedBlockCapturesItAndHandsItThePower()
    {
        StartLevel(20);
        Buy(Glue);
        BlockBody block = Place(0, 0, 6);

        // Dropped where no live block is, the fizzie goes back to the dock unused.
        Host.Drag(Scenes.DockPosition, new Vector2(6, 8), 0.5f);
        Driver.Run(0.5f);
        Assert.Equal(3, StoreData.InventoryCount(Powerups.Gloop));
        Assert.False(block.isUpgraded);
        // It shows in the dock again, whose button opens the menu.
        Assert.NotNull(GameObject.Find("SelectedFizzieInDock").transform.Find("Gloop Bottle"));
        Host.Click("OpenFizzieMenu");
        Assert.True(SingletonBehaviour<GamePause>.instance.isPaused);
        Host.Click("ExitFizzieMenu");
        Assert.True(Driver.RunUntil(() => Time.timeScale == 1f, 3f));

        Load(block);
        Assert.True(block.isUpgraded);
        Assert.True(block.GetComponent<GlueBlock>().isActive);
        Assert.Equal("Gloop", block.GetComponentInChildren<AlienPowerController>().FizzieName);
        Assert.Equal(2, StoreData.InventoryCount(Powerups.Gloop));
        Assert.Equal(1, Stat(Glue, 3));
        // The press on the loaded fizzie showed its power in the info card.
        Assert.Equal("Gloop", GameObject.Find("PowerImage").GetComponent<Image>().overrideSprite.name);
    }

    [Fact]
    public void GlueHoldsWhatItTouchesUntilItsWarningRunsOutAndATapReArmsIt()
    {
        (BlockBody glue, BlockBody top) = PoweredBlock(Glue);
        GlueBlock power = glue.GetComponent<GlueBlock>();
        Assert.Same(glue.GetComponent<Rigidbody2D>(), top.GetComponent<HingeJoint2D>().connectedBody);

        // An active power: Active for its time, then it warns; untapped, the warning ends in Inactive.
        Assert.True(Driver.RunUntil(() => Alien(glue).IsName("Warn"), 9f));
        Assert.True(power.isActive);
        Assert.True(Driver.RunUntil(() => !power.isActive, Scenes.WarnSeconds + 0.5f));
        Assert.True(Alien(glue).IsName("Deactivate"));
        Driver.Step();
        Assert.Null(top.GetComponent<HingeJoint2D>());

        Host.Tap(glue.transform.position);
        Assert.True(power.isActive);
        Assert.True(Alien(glue).IsName("Calm"));
        Assert.NotNull(top.GetComponent<HingeJoint2D>());
        Assert.Equal(1, Stat(Glue, 4));
    }

    [Fact]
    public void AGluedBlockGivenLiftStaysOnTheGlueUntilTheGlueLetsGo()
    {
        (BlockBody glue, BlockBody top) = PoweredBlock(Glue);
        float y = top.transform.position.y;
        // As O2 Lite's power does: the block now falls upward.
        top.gameObject.AddComponent<GravityBlock>();
        Driver.Run(3f);
        Assert.Equal(-0.5f, top.GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(y, top.transform.position.y, 1);

        Assert.True(Driver.RunUntil(() => top.GetComponent<HingeJoint2D>() == null, 10f));
        Driver.Run(1f);
        Assert.True(top.transform.position.y > y + 1f);
    }

    [Fact]
    public void ABlockTeleportedOffAGlueWithoutBlobsIsGluedAgainWhereItLands()
    {
        StartLevel(20);
        Buy(Glue);
        BlockBody glue = Place(0, 0, 6);
        Load(glue);
        // This glue leaves no blob where it holds.
        Scenes.Set(glue.GetComponent<GlueBlock>(), "m_glueBlob", null);
        BlockBody top = Place(1, 0, 7.5f);
        Host.Click("TeleportButton");
        Host.Drag(top.transform.position, new Vector2(0, 7.5f), 0.5f);
        Host.Tap(new Vector2(0, 7.5f));
        Assert.True(Driver.RunUntil(() => top.isLive && top.hasCollided, 5f));
        Assert.NotNull(top.GetComponent<HingeJoint2D>());
    }

    [Fact]
    public void ATimeBombWaitsCalmThenWarnsAndExplodesPushingItsNeighbours()
    {
        (BlockBody bomb, BlockBody top) = PoweredBlock(TimeBomb);
        TimeBombBlock power = bomb.GetComponent<TimeBombBlock>();
        Assert.False(power.isActive);

        // A passive power: Inactive for its time, then it warns; untapped, the warning ends in its blast.
        Assert.True(Driver.RunUntil(() => Alien(bomb).IsName("Warn"), 9f));
        Assert.True(Driver.RunUntil(() => top.GetComponent<Rigidbody2D>().velocity.y > 1f, Scenes.WarnSeconds + 0.5f));
        Assert.NotNull(GameObject.Find("Blast(Clone)"));
        Assert.False(power.isActive);
    }

    [Theory]
    [InlineData(TimeBomb, false)]
    [InlineData(Glue, true)]
    public void ATapDuringTheWarningCalmsThePower(int kind, bool activeAfter)
    {
        BlockBody block = PoweredBlock(kind).powered;
        TimedEffectBlock power = block.GetComponent<TimedEffectBlock>();
        Assert.True(Driver.RunUntil(() => Alien(block).IsName("Warn"), 9f));

        Host.Tap(block.transform.position);
        Assert.True(Alien(block).IsName("Calm"));
        Assert.Equal(activeAfter, power.isActive);
        // The warning's end no longer turns the power: the bomb is defused, the glue holds on.
        Driver.Run(Scenes.WarnSeconds + 1f);
        Assert.Equal(activeAfter, power.isActive);
        Assert.Null(GameObject.Find("Blast(Clone)"));
    }

    [Fact]
    public void StasisFreezesItsBlockAndSpreadsOneHopLessEachTime()
    {
        (BlockBody stasis, BlockBody second) = PoweredBlock(Stasis);
        BlockBody third = Place(1, 0, 8.3f);

        Assert.Equal(new[] { 2, 1, 0 }, new[] { stasis.freezeDistance, second.freezeDistance, third.freezeDistance });
        Assert.True(stasis.GetComponent<Rigidbody2D>().isKinematic && second.GetComponent<Rigidbody2D>().isKinematic && third.GetComponent<Rigidbody2D>().isKinematic);
        Assert.NotNull(GameObject.Find("FrozenBlob(Clone)"));

        // When its warning runs out, the stasis lets go of every block it froze.
        Assert.True(Driver.RunUntil(() => !stasis.GetComponent<StasisBlock>().isActive, 12f));
        Assert.False(stasis.isFrozen || second.isFrozen || third.isFrozen);
        Assert.False(third.GetComponent<Rigidbody2D>().isKinematic);
    }

    [Fact]
    public void AStasisBlockDestroyedWhileActiveLetsGoOfTheBlocksItFroze()
    {
        (BlockBody stasis, BlockBody second) = PoweredBlock(Stasis);
        Assert.True(second.isFrozen);
        // Wrecked, say.
        Object.Destroy(stasis.gameObject);
        Driver.Step();
        Assert.False(second.isFrozen || second.GetComponent<Rigidbody2D>().isKinematic);
    }

    [Fact]
    public void GravityTurnsUpsideDownAfterAMomentAndATapPutsItBack()
    {
        StartLevel(20);
        Buy(Gravity);
        BlockBody block = Place(0, 0, 6);
        Load(block);
        Rigidbody2D body = block.GetComponent<Rigidbody2D>();

        Assert.True(Driver.RunUntil(() => body.gravityScale < 0f, 1.5f));
        Assert.Equal(-0.5f, body.gravityScale);
        Driver.Run(0.5f);
        Assert.True(block.transform.position.y > 3.1f);

        // A calm of a second from here on.
        Scenes.Set(block.GetComponent<GravityBlock>(), "m_timeToWarn", 1f);
        Host.Tap(block.transform.position);
        Assert.Equal(1f, body.gravityScale);
        Assert.Equal(1, Stat(Gravity, 4));
        // Untapped, it warns before each turn.
        Assert.True(Driver.RunUntil(() => Alien(block).IsName("Warn"), 1.5f));
        Assert.True(Driver.RunUntil(() => body.gravityScale < 0f, Scenes.WarnSeconds + 0.5f));
        Assert.True(Driver.RunUntil(() => Alien(block).IsName("Warn"), 1.5f));
    }

    [Fact]
    public void APlatformStandsOnItsStalkUntilTheWarningEnds()
    {
        StartLevel(20);
        Buy(Platform);
        BlockBody block = Place(0, 0, 6);
        Load(block);
        Rigidbody2D body = block.GetComponent<Rigidbody2D>();
        Animator stalk = block.transform.Find("Root").GetComponent<Animator>();

        Assert.True(body.isKinematic);
        Assert.True(stalk.GetCurrentAnimatorStateInfo(0).IsName("SpawnStalk"));
        Assert.True(Driver.RunUntil(() => !body.isKinematic, 8f + Scenes.WarnSeconds + 0.5f));
        Assert.True(stalk.GetCurrentAnimatorStateInfo(0).IsName("DespawnStalk"));

        // The stalk's roots take taps for the block too.
        Host.Tap(block.RootEffect.transform.position);
        Assert.True(body.isKinematic);
        Assert.True(stalk.GetCurrentAnimatorStateInfo(0).IsName("SpawnStalk"));
    }

    [Fact]
    public void ASpeakerPushesTheBodiesAroundIt()
    {
        (BlockBody speaker, BlockBody top) = PoweredBlock(Speaker, topFirst: true);
        Assert.True(Driver.RunUntil(() => top.GetComponent<Rigidbody2D>().velocity.y > 1f, 1f));
    }

    [Fact]
    public void AShieldDestroysMeteorsUntilItsWarningRunsOut()
    {
        (BlockBody block, BlockBody top) = PoweredBlock(Shield);
        ShieldController shield = block.GetComponentInChildren<ShieldController>();
        Assert.True(shield.enabled);

        GameObject meteor = Scenes.Make("Meteor", null, typeof(CircleCollider2D), typeof(Rigidbody2D));
        meteor.layer = LayerMask.NameToLayer(Scenes.MeteorLayer);
        meteor.transform.position = new Vector3(4, 3, 0);
        meteor.GetComponent<Rigidbody2D>().velocity = new Vector2(-10, 0);
        Assert.True(Driver.RunUntil(() => meteor == null, 1f));
        Assert.NotNull(GameObject.Find("MeteorHit(Clone)"));

        Assert.True(Driver.RunUntil(() => !block.GetComponent<ShieldBlock>().isActive, 8f + Scenes.WarnSeconds));
        Assert.True(shield.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shield Destroyed"));
    }

    [Fact]
    public void AShieldBreaksTheFireLevelsMeteorAndARearmingTapBringsItBackUp()
    {
        StartLevel(20, "Level 2-4");
        Buy(Shield);
        BlockBody block = Place(0, -1.6f, 6);
        Load(block);
        // The flaming meteor falls onto the block: the shield breaks it, and the block does not burn.
        GameObject meteor = GameObject.Find("FlamingMeteor");
        GameObject later = Object.Instantiate(meteor);
        later.SetActive(false);
        Assert.True(Driver.RunUntil(() => meteor == null, 8f));
        Assert.Null(block.GetComponent<FireBlock>());

        // A tap as the shield goes down brings it back up.
        ShieldController shield = block.GetComponentInChildren<ShieldController>();
        Animator states = shield.GetComponent<Animator>();
        Assert.True(Driver.RunUntil(() => states.GetCurrentAnimatorStateInfo(0).IsName("Shield Destroyed"), 8f + Scenes.WarnSeconds + 0.5f));
        Host.Tap(block.transform.position);
        Assert.True(shield.enabled);
        Assert.True(states.GetCurrentAnimatorStateInfo(0).IsName("Shield Activated"));

        // Once it has gone down, a meteor comes into it unharmed, until a re-arming tap brings it back up.
        Assert.True(Driver.RunUntil(() => !shield.GetComponent<Collider2D>().enabled, 8f + Scenes.WarnSeconds + 1.5f));
        later.transform.position = block.transform.position + Vector3.up * 2f;
        later.SetActive(true);
        Driver.Run(1f);
        Assert.True(later != null);
        Host.Tap(block.transform.position);
        Assert.True(Driver.RunUntil(() => later == null, 0.5f));
    }

    [Fact]
    public void TheBlackHolesPullFreesABlockFromGlue()
    {
        // A block glued to the left edge of a glue block reaches into the black hole's pull.
        StartLevel(20, "Level 2-6");
        Buy(Glue);
        BlockBody glue = Place(0, -4.6f, 8f);
        Load(glue);
        BlockBody pulled = Place(1, -5.8f, 7f);
        Assert.NotNull(pulled.GetComponent<HingeJoint2D>());

        Driver.Run(0.3f);
        Assert.Null(pulled.GetComponent<HingeJoint2D>());
        Assert.True(pulled.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BlackHole"));
        Assert.True(glue.GetComponent<GlueBlock>().isActive);
        // Its blob went with it; the one that holds the rock stays.
        Assert.Single(glue.GetComponentsInChildren<Transform>(), t => t.name == "GlueBlob(Clone)");
    }
}
