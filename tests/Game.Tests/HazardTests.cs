/*
 * Plays hazard levels through the scene driver with simulated drags and taps, then checks what the
 * level's objects did. It also builds small scenes from scratch to test each hazard rule on its
 * own. Level tests go through StartLevel, which loads the scene, takes the conveyor from the
 * level-over component and waits for the conveyor to fill. Place then drops a slot's block at a
 * point, so it works only after StartLevel has set m_conveyor. Rule tests create gravity-free
 * bodies with Body inside Driver.Build, run the clock for measured times and assert on components,
 * positions and velocities.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class HazardTests : World
{
    /// <summary>
    /// Set by StartLevel and read by WaitForConveyor, Place and one test. Tests that call
    /// Driver.LoadScene directly leave it unset, so they never call Place.
    /// </summary>
    Conveyor m_conveyor;

    void StartLevel(string name)
    {
        Driver.LoadScene(name);
        // FindObjectOfType returns null when the scene has no UseAllBlocksLevelOver, and reading
        // ConveyorForPlacement then throws, so only levels with that component can go through
        // StartLevel.
        m_conveyor = Object.FindObjectOfType<UseAllBlocksLevelOver>().ConveyorForPlacement;
        WaitForConveyor();
    }

    void WaitForConveyor()
    {
        // The wait ends only when every slot both holds a block and reports readyToGrab; a slot
        // that is filled but still moving into place keeps it going, up to the 10f limit.
        Assert.True(Driver.RunUntil(() => m_conveyor.conveyorSlots.All(s => s.block != null && s.readyToGrab), 10f));
    }

    /// <summary>Drags the slot's block to the point and taps to drop it there.</summary>
    BlockBody Place(int slot, float x, float y = 6f)
    {
        // Waits again so a slot refilled after the previous drop is ready before it is dragged.
        WaitForConveyor();
        // Read before the drag so the returned block is the one that was dropped, whatever the
        // slot holds afterward.
        BlockBody block = m_conveyor.conveyorSlots[slot].block;
        Host.Drag(Scenes.SlotPositions[slot], new Vector2(x, y), 0.5f);
        Host.Tap(new Vector2(x, y));
        // isLive confirms the drop actually put the block into play rather than leaving it held or
        // returned.
        Assert.True(block.isLive);
        return block;
    }

    static void NoExceptions()
    {
        // Any logged line containing "Exception" fails the test, including exceptions the game
        // caught and logged itself.
        Assert.DoesNotContain(Driver.Log, line => line.Contains("Exception"));
    }

    static GameObject Body(string name, float x, float y)
    {
        GameObject body = Scenes.Make(name, null, typeof(BoxCollider2D));
        body.transform.position = new Vector3(x, y, 0);
        // Gravity is off so each body stays where it was put, and any velocity a rule test reads
        // comes from the component under test.
        body.AddComponent<Rigidbody2D>().gravityScale = 0f;
        return body;
    }

    static bool Playing(GameObject holder, string state)
    {
        // Only animator layer 0 is checked, by state name.
        return holder.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    // ---- the jobs, in their levels -------------------------------------------------------------

    [Fact]
    public void CowsWalkOutEatABlockAndAreSplattedByAFallingOne()
    {
        StartLevel("Level 2-1");
        Transform cow = GameObject.Find("Cow").transform;
        BlockBody food = Place(0, 0f);
        // Unity's overloaded == makes a destroyed block compare equal to null, which is how the
        // cow eating it is detected.
        Assert.True(Driver.RunUntil(() => food == null, 14f));
        float stoppedAt = cow.position.x;
        // The cow stops to eat where the block landed at x 0, so its position must fall between -3
        // and -1.5.
        Assert.InRange(stoppedAt, -3f, -1.5f);

        // It walks on; a block dropped onto it splats it back into its pen.
        Driver.Run(0.5f);
        // The cow keeps walking, so the block is dropped half a unit ahead of where it is now.
        Place(0, cow.position.x + 0.5f);
        Assert.True(Driver.RunUntil(() => GameObject.Find("Splat(Clone)") != null, 2f));
        // A splat sends the cow back to local position zero, and its collider becomes a trigger.
        Assert.Equal(Vector3.zero, cow.localPosition);
        Assert.True(cow.GetComponent<Collider2D>().isTrigger);
        NoExceptions();
    }

    [Fact]
    public void ATurretBlockSplatsACowThatComesWithinItsReach()
    {
        StartLevel("Level 2-1");
        Transform cow = GameObject.Find("Cow").transform;
        // The block in slot 2 of this level is dropped at x 1.5, within the turret's reach of the
        // cow's path.
        Place(2, 1.5f);
        Assert.True(Driver.RunUntil(() => GameObject.Find("Splat(Clone)") != null, 5f));
        Assert.NotNull(GameObject.Find("Zap(Clone)"));
        Assert.Equal(Vector3.zero, cow.localPosition);
        // One shot: the turret aims again only once the last aim is done, and the cow is back out of reach.
        Driver.Run(0.2f);
        // After a further 0.2 s there is still exactly one splat, which shows the turret fired
        // only once.
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Splat(Clone)");
        NoExceptions();
    }

    [Fact]
    public void AGustLiftsThePlacedBlocksAndTheyFallBackWhenItStops()
    {
        StartLevel("Level 2-2");
        Wind wind = Object.FindObjectOfType<Wind>();
        BlockBody block = Place(0, 0f);
        // Waits for the current gust to end and the next to start, so the block has settled before
        // a whole gust acts on it.
        Assert.True(Driver.RunUntil(() => !wind.blowing, 7f));
        Assert.True(Driver.RunUntil(() => wind.blowing, 7f));
        Driver.Run(2f);
        Assert.True(block.GetComponent<Rigidbody2D>().velocity.y > 0f);
        Assert.True(block.transform.position.y > 4f);
        Assert.True(Driver.RunUntil(() => !wind.blowing, 2f));
        Driver.Run(2.5f);
        // With the gust over, 2.5 s lets the block fall back and come to rest at a height of about
        // 3.
        Assert.InRange(block.transform.position.y, 2.9f, 3.1f);

        // The wind's sound and background follow the effector's force, which rises and falls with each gust.
        AudioSource sound = GameObject.Find("WindAmbience").GetComponent<AudioSource>();
        // Read between gusts, when the ambience must be silent.
        Assert.False(sound.isPlaying);
        Assert.True(Driver.RunUntil(() => wind.blowing, 2f));
        Driver.Run(1.5f);
        Assert.True(sound.isPlaying);
        Assert.True(sound.volume > 0.5f);
        // The background's alpha matches the sound's volume to 3 decimal places.
        Assert.Equal(sound.volume, GameObject.Find("WindBackground").GetComponent<SpriteRenderer>().color.a, 3);
    }

    [Fact]
    public void TheEarthquakeWarnsThenMovesTheGroundAndRepeats()
    {
        // No block is needed here, so the scene is loaded without waiting on the conveyor.
        Driver.LoadScene("Level 2-3");
        EarthQuake quake = Object.FindObjectOfType<EarthQuake>();
        Driver.Run(5.1f);
        Assert.True(quake.warning);
        Assert.True(quake.GetComponent<AudioSource>().isPlaying);
        // The ground moving shows up as an iTween component added to the quake's base.
        Assert.True(Driver.RunUntil(() => quake.@base.GetComponent<iTween>() != null, 3f));
        Assert.False(quake.warning);
        // Once shaking starts, myTimer is back between 7.5 and 8, which counts down to the next
        // quake.
        Assert.InRange(quake.myTimer, 7.5f, 8f);
    }

    [Fact]
    public void TheFlamingMeteorFallsThroughAHeldBlocksRingAndSetsTheBlockBelowAlight()
    {
        StartLevel("Level 2-4");
        BlockBody below = Place(0, -2.5f);
        // The next block is held above it, so that its rotation ring lies in the meteor's way.
        WaitForConveyor();
        // The drag has no tap after it, so the block stays held above the first one.
        Host.Drag(Scenes.SlotPositions[1], new Vector2(-2.5f, 6f), 0.5f);
        Assert.True(Driver.RunUntil(() => below.GetComponent<FireBlock>() != null, 15f));
        Assert.Null(GameObject.Find("FlamingMeteor"));
        NoExceptions();
    }

    [Fact]
    public void TheBonfireLightsAPlacedBlockAndATappedWaterBlockPutsItOut()
    {
        StartLevel("Level 2-4");
        BlockBody block = Place(0, 2.2f);
        Assert.True(Driver.RunUntil(() => block.GetComponent<FireBlock>() != null, 15f));
        // One more step lets the flame object be created under the block.
        Driver.Step();
        Assert.NotNull(block.transform.Find("burn(Clone)"));
        // Each flame is the child of what burns: the bonfire's and the block's, and no stray copies.
        Assert.All(Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.StartsWith("burn")), p => Assert.NotNull(p.transform.parent));

        BlockBody water = Place(1, 0.2f);
        // One second lets the water block settle before it is tapped.
        Driver.Run(1f);
        Host.Tap(water.transform.position);
        Driver.Run(2f);
        Assert.Null(block.GetComponent<FireBlock>());
        Assert.Null(block.transform.Find("burn(Clone)"));
        Assert.Contains("SPLOOSH", Driver.Log);
        NoExceptions();
    }

    [Fact]
    public void TheTurretLasersTheBarragesBullets()
    {
        StartLevel("Level 2-5");
        // Waits for a bullet to exist before the turret block is placed, so it has a target.
        Assert.True(Driver.RunUntil(() => GameObject.Find("Bullet(Clone)") != null, 5f));
        Place(1, -1f);
        Assert.True(Driver.RunUntil(() => GameObject.Find("Zap(Clone)") != null, 8f));
        Assert.True(Driver.RunUntil(() => GameObject.Find("Bullet(Clone)") == null, 2f));
        NoExceptions();
    }

    [Fact]
    public void ABulletThatMissesThePlanetFallsIntoTheKillZone()
    {
        Driver.LoadScene("Level 2-5");
        GameObject missed = null;
        // The assignment inside the lambda keeps the first bullet found below y -8 for the next
        // check.
        Assert.True(Driver.RunUntil(() => (missed = GameObject.FindGameObjectsWithTag("Bullet").FirstOrDefault(b => b.transform.position.y < -8f)) != null, 40f));
        Assert.True(Driver.RunUntil(() => missed == null, 1f));
    }

    [Fact]
    public void KillZonesBreakBottlesAndFarBlocksAreLost()
    {
        StartLevel("Level 2-6");
        // Dropped at x 7, off the side of the planet, so it falls into a kill zone.
        BlockBody fallen = Place(0, 7f, 7.5f);
        Assert.True(Driver.RunUntil(() => fallen == null, 3f));
        Assert.NotNull(GameObject.Find("BottleBreak(Clone)"));

        BlockBody far = Place(0, 0f);
        Driver.Run(1f);
        // Moved straight out to x 36, far from the planet, where it must be removed within 0.1 s.
        far.transform.position = new Vector3(36f, 0, 0);
        Driver.Run(0.1f);
        Assert.True(far == null);

        // After a won level the zones break nothing more.
        foreach (KillZone zone in Object.FindObjectsOfType<KillZone>()) zone.OnLevelSuccess();
        BlockBody kept = Place(0, -7f, 7.5f);
        Driver.Run(1f);
        Assert.True(kept != null);
    }

    [Fact]
    public void UnstableNeighboursGetAngryAndTheVanishingBlockGoes()
    {
        StartLevel("Level 2-7");
        BlockBody vanish = Place(0, -4f);
        BlockBody first = Place(1, 0f);
        // Dropped from out of each other's range, they come into it falling.
        BlockBody second = Place(2, 2.5f, 8.5f);
        Driver.Run(1f);
        // Each block counts one unstable neighbour, the first through its UnstableCharacter and
        // the second through its face animator.
        Assert.Equal(1, first.GetComponentInChildren<UnstableCharacter>().counter);
        Assert.Equal(1, second.transform.Find("Face").GetComponent<Animator>().GetInteger("count"));
        Assert.True(Driver.RunUntil(() => vanish == null, 6f));
        Assert.NotNull(GameObject.Find("Poof(Clone)"));

        // Told to explode (as wreck mode does), an unstable block blasts its neighbour after its fuse.
        first.SendMessage("Explode");
        // The fuse lies between 0.9 and 1.1 s: the block still exists after the first wait and is
        // gone after the second.
        Driver.Run(0.9f);
        Assert.True(first != null);
        Driver.Run(0.2f);
        Assert.True(first == null);
        Assert.Contains("boom", Driver.Log);
        // The second block sits to the right of the first, at x 2.5 against 0, so the blast pushes
        // it toward +x.
        Assert.True(second.GetComponent<Rigidbody2D>().velocity.x > 0f);
        NoExceptions();
    }

    [Fact]
    public void AnExplosiveTouchBlowsUpOnABlockAndATappedDetonatorBlastsItsNeighbours()
    {
        StartLevel("Level 2-8");
        BlockBody plain = Place(0, 0f);
        // Dropped from y 8, 0.3 to the right, so it lands on the plain block.
        BlockBody touch = Place(0, 0.3f, 8f);
        Assert.True(Driver.RunUntil(() => touch == null, 2f));
        Assert.NotNull(GameObject.Find("Boom(Clone)"));

        BlockBody detonator = Place(2, 2.5f);
        Driver.Run(1f);
        Host.Tap(detonator.transform.position);
        Assert.True(detonator == null);
        // The plain block lies to the left of the detonator, so the blast drives it toward -x
        // faster than 1.
        Assert.True(plain.GetComponent<Rigidbody2D>().velocity.x < -1f);
        NoExceptions();
    }

    [Fact]
    public void TheWreckingBallWrecksTheBlockItLandsOn()
    {
        StartLevel("Level 2-8");
        BlockBody plain = Place(0, 0f);
        Driver.Run(1f);
        BlockBody ball = Place(1, 0f, 8f);
        // On landing, the ball turns kinematic and becomes a child of the block it hit.
        Assert.True(ball.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Same(plain.transform, ball.transform.parent);
        Driver.Run(0.3f);
        Assert.True(plain == null && ball == null);
        Assert.NotNull(GameObject.Find("Debris(Clone)"));
    }

    [Fact]
    public void AHeldWreckingBallLightsUpTheBlockBelowAndSetsOffAnUnstableOne()
    {
        StartLevel("Level 2-8");
        // The first three blocks all come from slot 0.
        Place(0, 4f);
        // The explosive touch blows up away from the rest; the unstable block comes next.
        Place(0, -4.5f);
        BlockBody unstable = Place(0, -1.5f);
        Driver.Run(1f);
        // The ball is read before the drag, because the slot holds a different block afterward.
        BlockBody ball = m_conveyor.conveyorSlots[1].block;
        Host.Drag(Scenes.SlotPositions[1], new Vector2(-1.5f, 7.5f), 0.5f);
        // Holding the ball above the unstable block, without dropping it, plays that block's
        // "Hilite" state.
        Assert.True(Playing(unstable.gameObject, "Hilite"));

        Host.Tap(new Vector2(-1.5f, 7.5f));
        Assert.True(Driver.RunUntil(() => unstable == null && ball == null, 2f));
        NoExceptions();
    }

    [Fact]
    public void AWreckBesideTheGroundLeavesThePlanetStanding()
    {
        StartLevel("Level 2-8");
        BlockBody block = Place(0, -1.5f);
        Driver.Run(1f);
        Host.Click("WreckButton");
        // Tapped at y 2.05, just above the ground, where the block rests at x -1.5.
        Host.Tap(new Vector2(-1.5f, 2.05f));
        Driver.Step();
        Assert.True(block == null);
        // Only the block is destroyed, and the planet is still found.
        Assert.NotNull(GameObject.Find("Planet"));
    }

    [Fact]
    public void TheHazardDemosPlayTheirTimelinesInTheLevelsTheyIntroduce()
    {
        Driver.LoadScene("Level 2-8");
        Transform demo = GameObject.Find("TimeBombTutorial").transform;
        GameObject bomb1 = demo.Find("Block1").gameObject, bomb2 = demo.Find("Block2").gameObject, hand = demo.Find("Hand").gameObject;
        // The demo's timeline: both bombs warn by 1.5 s, the hand shows by 3 s, and by 3.7 s the
        // hand is hidden, the first bomb has blown up and the second is idle again.
        Driver.Run(1.5f);
        Assert.True(Playing(bomb1, "warn") && Playing(bomb2, "warn"));
        Driver.Run(1.5f);
        Assert.True(hand.activeSelf);
        Driver.Run(0.7f);
        Assert.False(hand.activeSelf);
        Assert.True(bomb1 == null);
        Assert.True(Playing(bomb2, "idle"));
        Assert.NotNull(GameObject.Find("Boom(Clone)"));

        Driver.LoadScene("Level 2-7");
        demo = GameObject.Find("RageTutorial").transform;
        GameObject rage = demo.Find("Block1").gameObject, calm = demo.Find("Block2").gameObject;
        // The rage demo shows rage and relief by 3.7 s, and the angry block is idle again 2 s
        // later.
        Driver.Run(3.7f);
        Assert.True(Playing(rage, "rage") && Playing(calm, "relief"));
        Driver.Run(2f);
        Assert.True(Playing(rage, "idle"));
    }

    // ---- the rules ----------------------------------------------------------------------------

    [Fact]
    public void FireSpreadsOneNeighbourEachSpreadTimeAndBurnsOutUnlessItIsABase()
    {
        GameObject burning = null, baseFire = null;
        GameObject[] neighbours = null;
        Driver.Build(() =>
        {
            // Without a collider of its own, each spread finds only the neighbours.
            burning = Scenes.Make("Burning", null, typeof(Rigidbody2D));
            burning.GetComponent<Rigidbody2D>().gravityScale = 0f;
            burning.AddComponent<FireBlock>();
            neighbours = new[] { Body("Left", -1f, 0f), Body("Right", 1f, 0f) };
            baseFire = Body("Base", 10f, 0f);
            baseFire.AddComponent<FireBlock>().isBase = true;
        });
        // Spread time is bracketed near 7 s: no neighbour burns at 6.9 s, exactly one does at 7.1
        // s, and both do by 14.1 s.
        Driver.Run(6.9f);
        Assert.All(neighbours, n => Assert.Null(n.GetComponent<FireBlock>()));
        Driver.Run(0.2f);
        Assert.Single(neighbours, n => n.GetComponent<FireBlock>() != null);
        Driver.Run(7f);
        Assert.All(neighbours, n => Assert.NotNull(n.GetComponent<FireBlock>()));
        // By 20.1 s the non-base fire has burned out and been destroyed, while the base keeps its
        // FireBlock.
        Driver.Run(6f);
        Assert.True(burning == null);
        Assert.NotNull(baseFire.GetComponent<FireBlock>());
        // A single "explode" particle system shows only the one burned-out block went up.
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("explode"));

        // Douse leaves a base fire in place.
        baseFire.GetComponent<FireBlock>().Douse();
        Driver.Step();
        Assert.NotNull(baseFire.GetComponent<FireBlock>());
    }

    [Fact]
    public void AFlamingMeteorThatLandsOnBareGroundIsLeftWhole()
    {
        GameObject meteor = null;
        Driver.Build(() =>
        {
            // A 4 by 1 ground box at the origin, with the meteor 2 above it under normal gravity.
            Scenes.Make("Ground", null, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
            meteor = Body("Meteor", 0f, 2f);
            meteor.GetComponent<Rigidbody2D>().gravityScale = 1f;
            meteor.AddComponent<FlamingMeteor>();
        });
        Driver.Run(1.5f);
        // The meteor still exists after landing on ground that holds no block.
        Assert.True(meteor != null);
        NoExceptions();
    }

    [Fact]
    public void WaterDousesTheFiresWithinItsRadiusOnlyThenCoolsDown()
    {
        WaterBlock water = null;
        GameObject near = null, far = null;
        Driver.Build(() =>
        {
            water = Body("Water", 0f, 0f).AddComponent<WaterBlock>();
            // With radius 2, Near at distance 2 is doused and Far at distance 3 keeps burning.
            water.radius = 2f;
            water.ReadyButton = Scenes.Make("Ready", water.transform, typeof(SpriteRenderer));
            water.NotReadyButton = Scenes.Make("NotReady", water.transform, typeof(SpriteRenderer));
            water.effect = Scenes.Make("Spray", water.transform, typeof(ParticleSystem));
            near = Body("Near", 2f, 0f);
            far = Body("Far", 3f, 0f);
            near.AddComponent<FireBlock>();
            far.AddComponent<FireBlock>();
        });
        Driver.Step();
        water.SendMessage("OnTapped");
        // Tapping spends the water at once, and it is still not ready 2 s later.
        Assert.False(water.isReady);
        Driver.Run(2f);
        Assert.Null(near.GetComponent<FireBlock>());
        Assert.Null(near.transform.Find("burn(Clone)"));
        Assert.NotNull(far.GetComponent<FireBlock>());
        Assert.False(water.isReady);
        Driver.Run(5f);
        // Ready again by 7 s after the tap.
        Assert.True(water.isReady);
    }

    [Fact]
    public void AnExplosionPushesTheBodiesWithinItsRadiusAndNoneBeyond()
    {
        DetonateBlock detonator = null;
        Rigidbody2D near = null, far = null;
        Driver.Build(() =>
        {
            detonator = Body("Detonator", 0f, 0f).AddComponent<DetonateBlock>();
            // With radius 3, Near at distance 2 is pushed and Far at distance 4 stays still.
            detonator.radius = 3f;
            detonator.boom = Driver.Prefab(Scenes.Make("Boom"));
            near = Body("Near", 2f, 0f).GetComponent<Rigidbody2D>();
            far = Body("Far", -4f, 0f).GetComponent<Rigidbody2D>();
        });
        Driver.Step();
        detonator.SendMessage("OnTapped");
        Driver.Run(0.1f);
        // Both components are positive, so the push on Near has an upward part as well as an
        // outward one.
        Assert.True(near.velocity.x > 0f && near.velocity.y > 0f);
        Assert.Equal(Vector2.zero, far.velocity);
        Assert.True(detonator == null);
    }

    [Fact]
    public void AVanishingBlockIsResetByATap()
    {
        VanishBlock vanish = null;
        Driver.Build(() =>
        {
            vanish = Body("Vanish", 0f, 0f).AddComponent<VanishBlock>();
            // A clip of 4410 samples at 44100 Hz, which lasts 0.1 s.
            vanish.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("tap", 4410, 1, 44100, false);
            vanish.character = Scenes.Make("Face", vanish.transform, typeof(Animator));
            vanish.effect = Driver.Prefab(Scenes.Make("Poof"));
        });
        Driver.Run(4f);
        // Four seconds after the start, the face is playing its warning.
        Assert.True(Playing(vanish.character, "warn"));
        vanish.SendMessage("OnTapped");
        // A tap resets myTimer to 5 and sets the face back to idle.
        Assert.Equal(5f, vanish.myTimer);
        Assert.True(Playing(vanish.character, "idle"));
        Driver.Run(4f);
        Assert.True(vanish != null);
        Driver.Run(1.2f);
        // The block vanishes between 4 and 5.2 s after the tap.
        Assert.True(vanish == null);
    }

    [Fact]
    public void ThePulseBlockBeatsOncePerBeatTime()
    {
        ExtendedBeatsBlock beats = null;
        Rigidbody2D pushed = null;
        Driver.Build(() =>
        {
            beats = Body("Beats", 0f, 0f).AddComponent<ExtendedBeatsBlock>();
            beats.gameObject.AddComponent<AudioSource>();
            // Beats come 1 s apart, so the first push lands between 0.5 and 1.1 s.
            beats.beatsTime = new[] { 1f, 1f };
            beats.power = 0.01f;
            pushed = Body("Pushed", 2f, 0f).GetComponent<Rigidbody2D>();
        });
        Driver.Run(0.5f);
        Assert.Equal(Vector2.zero, pushed.velocity);
        Driver.Run(0.6f);
        float afterOne = pushed.velocity.y;
        Assert.True(afterOne > 0f);
        Driver.Run(1f);
        // Gravity is off and nothing else acts on the body, so the second equal beat doubles its
        // upward speed, to within 3 decimal places.
        Assert.Equal(2 * afterOne, pushed.velocity.y, 3);
    }
}
