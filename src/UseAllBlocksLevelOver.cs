/*
 * Runs the end of a level: it picks the music at start, waits for a game-over signal, then plays
 * the results sequence. The first call to any of the five game-over handlers sets m_gameOver,
 * records the block to watch (or null) and enables the component. Update then waits until that
 * block has collided, a timeout passes, or no aliens remain under Collectables. It broadcasts
 * OnBeginEndGame, starts one of three end paths chosen by the flag properties, and disables itself
 * again. The stability and timeover paths call EndLevel, which pauses the game and runs
 * EndLevelCoroutine; that coroutine scores the collected aliens, then either awards coins and
 * launches the camera, or drops the aliens' blocks back in. PurchasedBottles clears m_gameOver so
 * a later handler call can start the end sequence again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

/// <summary>
/// Awake disables this component, so Update only runs between a game-over handler enabling it and
/// Update disabling it again.
/// </summary>
public class UseAllBlocksLevelOver : MonoBehaviour {
	/// <summary>
	/// Used outside TIME mode unless the current level is the last one of its planet;
	/// IntenseGameMusic covers every other case.
	/// </summary>
	public AudioClip GameMusic;
    public AudioClip IntenseGameMusic;

    [SerializeField]
    private GameObject m_countdownText;
    [SerializeField]
    private GameObject m_timeoverObject;
    [SerializeField]
    private int m_levelOverCountdown = 5;

    [SerializeField]
    private Text m_finalScoreText;
    public Animator EarnedStarAnimator;
    [SerializeField]
    private Animator[] m_firstTimeBonusStars;

    /// <summary>
    /// Block whose collision ends Update's wait; null when the game-over cause is not a dropped
    /// block, which ends the wait on the next unpaused frame.
    /// </summary>
    private BlockBody m_lastBlock;
    /// <summary>
    /// Reset to zero by each game-over handler and advanced only in unpaused Update frames, so
    /// pausing stretches the timeout below.
    /// </summary>
    private float m_timeSinceLastBlockDropped;
    [SerializeField]
    private float m_blockCollidedTimeout = 5.0f;

    /// <summary>
    /// Transform of the scene object named "Collectables", looked up in Awake. Update ends the wait
    /// as soon as it holds no AlienPowerController, and WaitForCollection offers the bottle menu
    /// only while it still holds some.
    /// </summary>
    private Transform _Collectables;
	public GameObject PauseButton;
	public GameObject CamLauncher;
	public GameObject BottleLauncher;
    public GameObject StarObject;
    public GameObject ShipDockHandlerObject;

	private bool m_noValidMoves = false;
    public Animator GameOverAnimation;
    public Animator ShipAnimator;
    /// <summary>
    /// Guards the five game-over handlers so only the first one records a block. Awake and
    /// PurchasedBottles are the only places that clear it.
    /// </summary>
    private bool m_gameOver;
	/// <summary>
	/// Static, so it keeps its value across scene loads until the next Awake resets it to false.
	/// EndLevelCoroutine sets it true as soon as results start.
	/// </summary>
	static public bool NoMoreSticking = false;
    public CoinCounter CoinCountingObject;
    public CoinPopUp CoinPopUpPrefab;
    public CoinPopUp CoinPopUpCanvasPrefab;
    public GameObject TrophyObject;

    public AudioSource FirstTimeStarSound;
    public BottlePurchaseMenu BottleMenu;
    public ScreenShotPreview ScreenShot;
    public PositionConveyer ConveyorObject;
    public LevelTimeAttackText timerForTimeAttack;
    public Conveyor ConveyorForPlacement;

    /// <summary>
    /// Same reference as CoinCountingObject, set in Awake. Every coin addition and both star and
    /// alien delay timers go through it.
    /// </summary>
    private CoinCounter _CoinCounterBeingUsed;
    /// <summary>
    /// Running total of coins shown by both popup methods, including TIME-mode doubling; sent to
    /// analytics at the end of a won level.
    /// </summary>
    private int _CoinsEarned = 0;
    public AudioClip LoseScreenSound;
    public AudioClip WinScreenSound;
    public AudioClip CoinCounting;
    private int m_prevMaxStars;
    public float StarSoundVolume = 1.0f;

	/// <summary>
	/// Static flag set true in Awake and cleared only by LoadingFinished.
	/// </summary>
	static public bool StillLoading = true;


    /// <summary>
    /// While true, Update returns before advancing the timer, so the collision timeout does not run
    /// down.
    /// </summary>
    public bool paused
    {
        get; set;
    }

    /// <summary>
    /// End path with the highest priority in Update: wait for physics to settle, then call
    /// EndLevel.
    /// </summary>
    public bool waitForStability
    {
        get; set;
    }

    /// <summary>
    /// Second-priority end path: show the time-over object and call EndLevel one second later.
    /// </summary>
    public bool skipCountdown
    {
        get; set;
    }

    /// <summary>
    /// Lowest-priority end path, used only when the other two flags are false; PurchasedBottles
    /// sets it.
    /// </summary>
    public bool waitForCollection
    {
        get; set;
    }

    /// <summary>
    /// Reset to zero in Awake.
    /// </summary>
    public int extraBlockBonus
    { 
        get; set; 
    }

    void Awake()
    {
        // TIME mode always plays IntenseGameMusic; other modes use it only on a planet's last
        // level.
        if (GameMode.Active != GameMode.GameType.TIME)
        {
            if (!SaveManager.IsLastLevelOfPlanet())
            {
                SoundManager.Instance.PlayMusic(GameMusic);
            }
            else
            {
               SoundManager.Instance.PlayMusic(IntenseGameMusic);
            }
        }
        else
        {
            SoundManager.Instance.PlayMusic(IntenseGameMusic);
        }

		// Set before the loading check so that the immediate LoadingFinished call below can clear
		// it; while a loading screen is up, it stays true until LoadingFinished is called.
		StillLoading = true;

		if (!NewLoadingScreen.IsLoading) {
			LoadingFinished ();
		}

        _CoinCounterBeingUsed = CoinCountingObject;
        // GameObject.Find returns null when no object has this name, so a scene without
        // "Collectables" throws here.
        _Collectables = GameObject.Find("Collectables").transform;
        if (GameMode.Active == GameMode.GameType.SLOTS)
        {
            _Collectables.gameObject.AddComponent<SlotsWatcher>();
        }
        // Keeps Update from running until a game-over handler enables it.
        enabled = false;
        waitForCollection = false;
        extraBlockBonus = 0;
        
        m_gameOver = false;
        // Static state outlives the previous scene, so it is reset on every level start.
        NoMoreSticking = false;
        TutorialHandler._NeedReset = true;
        BlockBody.ResetCounts();
    }

    /// <summary>
    /// The five handlers share this pattern: only the first call after Awake or PurchasedBottles
    /// takes effect, and later calls are ignored until m_gameOver is cleared.
    /// </summary>
    void OnKeyBlockLost(BlockBody block)
    {
        if (!m_gameOver)
        {
            m_gameOver = true;
            m_lastBlock = block;
            m_timeSinceLastBlockDropped = 0.0f;
            enabled = true;
        }
    }

    /// <summary>
    /// The dropped block becomes m_lastBlock, so Update waits for its hasCollided flag or the
    /// timeout.
    /// </summary>
    void OnLastBlockDropped(BlockBody block)
    {
        if (!m_gameOver)
        {
            m_gameOver = true;
            m_lastBlock = block;
            m_timeSinceLastBlockDropped = 0.0f;
            enabled = true;
        }
    }
    /// <summary>
    /// A null m_lastBlock makes Update's first test true, so the end path starts on the next
    /// unpaused frame.
    /// </summary>
    void OnCollectionGameOver()
    {
        if (!m_gameOver)
        {
            m_gameOver = true;
            m_lastBlock = null;
            m_timeSinceLastBlockDropped = 0.0f;
            enabled = true;
        }
    }
    /// <summary>
    /// Same as the collection case: no block to wait for.
    /// </summary>
    void OnTimeGameOver()
    {
        if (!m_gameOver)
        {
            m_gameOver = true;
            m_lastBlock = null;
            m_timeSinceLastBlockDropped = 0.0f;
            enabled = true;
        }
    }
    
    /// <summary>
    /// Same immediate start as the other null-block cases, and it also marks the end message as
    /// OnNoMoreMoves.
    /// </summary>
    void OnNoValidMoves()
	{
		if (!m_gameOver)
		{
			m_gameOver = true;
			// Never cleared in the shown code. Once set, the end message is OnNoMoreMoves even if
			// stars were earned.
			m_noValidMoves = true;
			m_lastBlock = null;
			m_timeSinceLastBlockDropped = 0.0f;
			enabled = true;
		}
	}

    /// <summary>
    /// Runs only while enabled by a handler. Each unpaused frame adds deltaTime, then checks
    /// whether the end sequence may start.
    /// </summary>
    void Update()
    {
        if (paused)
        {
            return;
        }

        m_timeSinceLastBlockDropped += Time.deltaTime;

        // Any one condition is enough. A destroyed block compares equal to null under Unity's
        // overloaded ==. With a timeout of 5 and a block that never lands, the path starts once 5
        // s of unpaused frames have passed. The alien count is taken fresh every frame, so
        // rescuing or losing the last alien ends the wait immediately.
        if (m_lastBlock == null || m_lastBlock.hasCollided || m_timeSinceLastBlockDropped >= m_blockCollidedTimeout
            || (_Collectables.GetComponentsInChildren<AlienPowerController>().Length == 0))
        {
            BroadcastRoot.BroadcastMessageToAll("OnBeginEndGame");
            // Checked in priority order. If none of the three flags is set, only the broadcast
            // happens and the component still disables itself.
            if (waitForStability)
            {
                StartStabilityWait();
            }
            else if (skipCountdown)
            {
                StartTimeover();
            }
            else if (waitForCollection)
            {
                StartCoroutine(WaitForCollection());
            }
            // Stops Update so the chosen path starts once; new handler calls cannot re-enable it
            // while m_gameOver stays true.
            enabled = false;
        }
    }

    /// <summary>
    /// Waits out any collection in progress, then runs a restartable quiet countdown before showing
    /// the countdown animation. This path does not call EndLevel itself.
    /// </summary>
    IEnumerator WaitForCollection()
    {
        // FindObjectOfType returns null when the scene has no CollectionLevelController, and the
        // property reads below would then throw.
        CollectionLevelController collectionManager = 
            GameObject.FindObjectOfType(typeof(CollectionLevelController)) as CollectionLevelController;

        // Leaves as soon as everything is collected or nothing is being collected.
        while (!collectionManager.allCollected && collectionManager.anyCollecting)
        {
            yield return null;
        }

        BroadcastRoot.BroadcastMessageToAll("OnCountdownBegin");

        // Example with m_levelOverCountdown 5: timer starts at 5 and superTimer at 25. If
        // collection resumes at 4 s, timer goes back to 5, but superTimer keeps falling, so the
        // loop ends by 25 s at the latest.
        float superTimer = m_levelOverCountdown * 5;
        float timer = m_levelOverCountdown;
		while (timer > 0f && superTimer > 0f)
        {
            yield return null;
            // Checked after the yield, so a reset still loses one frame of deltaTime right after
            // it.
            if(!collectionManager.allCollected && collectionManager.anyCollecting)
            {
                Debug.Log("RESET TIMER - Still Collecting");
                timer = m_levelOverCountdown;
            }
            superTimer -= Time.deltaTime;
            timer -= Time.deltaTime;
        }
        PauseButton.SetActive(false);
		// The bottle menu button appears only while aliens remain under Collectables.
		AlienPowerController[] remaining = _Collectables.GetComponentsInChildren<AlienPowerController>();
		if (remaining.Length > 0) {
			BottleMenu.ShowMenuButton ();
		}
        
        // PurchasedBottles plays StopCountdown on this same animator.
        m_countdownText.GetComponent<Animator>().Play("StartCountdown");
    }

    void StartTimeover()
    {
        if (m_timeoverObject != null)
        {
            m_timeoverObject.SetActive(true);
        }

        // Waits one second through CoroutineUtil before EndLevel runs.
        StartCoroutine(CoroutineUtil.CallAfterSeconds(1.0f, EndLevel));
    }

    void StartStabilityWait()
    {
        StartCoroutine(WaitForStability());
        
        return;
    }
    
    /// <summary>
    /// Casts the level's absolute index to LevelUnlocks, so only indices that match an enum member
    /// unlock anything; all others fall through to default. It is called only on a won level.
    /// </summary>
    void DetermineLevelUnlocks()
    {
        // Appended to each powerup name to form the inventory key passed to EnableInventory with
        // false.
        string levelUnlockSuffix = ".unlocked";
        LevelUnlocks unlockToCheck = (LevelUnlocks)SaveManager.AbsoluteLevel(SaveManager.CurrentPlanet, SaveManager.CurrentLevel);

        switch (unlockToCheck)
        {
            case LevelUnlocks.HUDDLEUP:
                // This case acts only once, guarded by the fountain-unlock flag that it then sets,
                // and it also enables powerups and the first tube.
                if( !SaveManager.GetFizzieFountainUnlock() )
                { 
                    StoreData.EnablePowerups(true);
                    StoreData.EnableInventory(Powerups.HuddleUp + levelUnlockSuffix, false);
                    SaveManager.SetFizzieFountainUnlock(true);
                    SaveManager.SetFizzieFountainTutorial(true);
                    StoreData.EnableInventory(TubeUnlocks.Tube1, true);
                }
                break;

            case LevelUnlocks.GLOOP:
                StoreData.EnableInventory(Powerups.Gloop + levelUnlockSuffix, false);
                break;

            case LevelUnlocks.RADICOLA:
                StoreData.EnableInventory(Powerups.Radicola + levelUnlockSuffix, false);
                break;

            case LevelUnlocks.ZONE:
                StoreData.EnableInventory(Powerups.Zone + levelUnlockSuffix, false);
                break;

            case LevelUnlocks.O2LITE:
                StoreData.EnableInventory(Powerups.O2Lite + levelUnlockSuffix, false);
                break;


            case LevelUnlocks.ROOT:
                StoreData.EnableInventory(Powerups.VitaRoot + levelUnlockSuffix, false);
                break;

            case LevelUnlocks.CHERRY:
                StoreData.EnableInventory(Powerups.CherryBoom + levelUnlockSuffix, false);
                break;

            case LevelUnlocks.ZERO_COOL:
                StoreData.EnableInventory(Powerups.ZeroCool + levelUnlockSuffix, false);
                break;

            default:
                break;
        }
    }
    
    /// <summary>
    /// Polls live blocks each frame until none is moving, for at most 8 s of deltaTime, padded by a
    /// 0.25 s wait before and after, then calls EndLevel.
    /// </summary>
    IEnumerator WaitForStability()
    {
        const float maxWaitTime = 8.0f;
        float waitTime = maxWaitTime;

        // Wait for things to settle.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.25f));

        bool stable = false;
        while (!stable && waitTime > 0.0f)
        {
            float maxVelocity = 0.0f;
            foreach (BlockBody block in GameObject.FindObjectsOfType<BlockBody>())
            {
                // Track current counts.
                if (block.isLive)
                {

                    Rigidbody2D rb = block.GetComponent<Rigidbody2D>();
                    if (rb)
                    {
                        // Squared speed, so the 0.01 test below means every live block moves
                        // slower than 0.1 units per second.
                        maxVelocity = Mathf.Max(maxVelocity, rb.velocity.sqrMagnitude);
                    }
                }
            }

            if (maxVelocity < 0.01f)
            {
                stable = true;
            }
            else
            {
                // Yields only while something moves; a stable pass leaves the loop without waiting
                // another frame.
                yield return null;
            }

            // Counted on every pass, so the loop gives up after about 8 s and EndLevel runs even
            // if blocks are still moving.
            waitTime -= Time.deltaTime;
        }

        // Wait for things to settle.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.25f));

        EndLevel();
        yield break;
    }

    /// <summary>
    /// Public entry used by the stability and timeover paths. The placement block is returned and
    /// OnCountdownEnd broadcast before the pause. The coroutine then relies on unscaled animators
    /// and CoroutineUtil waits until each outcome branch calls Unpause.
    /// </summary>
    public void EndLevel()
    {
        GameObject.Find("PlacementMode").GetComponent<PlacementMode>().EndLevelReturnBlock();
        BroadcastRoot.BroadcastMessageToAll("OnCountdownEnd");

        GamePause.instance.Pause();

        StartCoroutine(EndLevelCoroutine());
    }

    void UpdateHighScore()
    {
        // BackEnd.instance is read into a local here, but only SaveManager is written.
        BackEnd backend = BackEnd.instance;

        // Called on a win only after the new-star comparison, so oldStars read earlier in
        // EndLevelCoroutine still holds the previous best.
        SaveManager.SetStars(SaveManager.CurrentLevelKey, LevelScore.instance.stars, false);
    }

    /// <summary>
    /// Decides win or loss, publishes results and broadcasts the outcome. It then counts each
    /// collected alien with a 0.45 s step while revealing stars. A win awards coins and launches
    /// the camera; a loss drops the aliens' blocks back from above the screen.
    /// </summary>
    IEnumerator EndLevelCoroutine()
    {
        BroadcastRoot.BroadcastMessageToAll("DoneCounting");
        // Read before anything is saved, so analytics later receives the star count from before
        // this run.
        int oldStarCount = SaveManager.GetStars(SaveManager.CurrentPlanet, SaveManager.CurrentLevel);
        m_countdownText.SetActive(false);
        NoMoreSticking = true;

        // A win needs at least one star, or three in TIME mode.
        bool levelWon = LevelScore.instance.stars > 0;
        Debug.Log(LevelScore.instance.stars);

        if (GameMode.Active == GameMode.GameType.TIME)
        {
            levelWon = (LevelScore.instance.stars >= 3);
        }

        if (!levelWon)
        {
            GameOverAnimation.Play("EndMenuLost");
			GuruAnalytics.EndOfLevel (SaveManager.GetStars(SaveManager.CurrentPlanet,  SaveManager.CurrentLevel), LevelScore.instance.stars, 0);
        }

        Debug.LogWarning("LEVEL COMPLETE: won? " + levelWon);

        // Copies the three star thresholds, score, stars and scene name into BackEnd before the
        // end menus are broadcast.
        BackEnd.instance.starScores[0] = LevelScore.instance.GetStarScore(0);
        BackEnd.instance.starScores[1] = LevelScore.instance.GetStarScore(1);
        BackEnd.instance.starScores[2] = LevelScore.instance.GetStarScore(2);
        BackEnd.instance.score = LevelScore.instance.score;
        BackEnd.instance.stars = LevelScore.instance.stars;
        BackEnd.instance.lastLevelPlayed = Application.loadedLevelName;

        // Exactly one outcome message is sent, then OnShowEndGameMenu is always sent.
        if (m_noValidMoves)
        {
            BroadcastRoot.BroadcastMessageToAll("OnNoMoreMoves");
        }
        else if (levelWon)
        {
            BroadcastRoot.BroadcastMessageToAll("OnLevelSuccess");
        }
        else
        {
            BroadcastRoot.BroadcastMessageToAll("OnLevelFailure");
        }
        BroadcastRoot.BroadcastMessageToAll("OnShowEndGameMenu");

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));


        ConveyorObject.gameObject.SetActive(false);
        ShipAnimator.Play("ShipTakesOff");
        BottleLauncher.GetComponent<Animator>().Play("Bottles-ShipLeaves");

        // Used only in the win branch to switch off bonus zones; a scene without it throws there.
        CollectionLevelController collectionManager = FindObjectOfType(typeof(CollectionLevelController)) as CollectionLevelController;
        // A deferred LINQ query: every foreach below reruns FindObjectsOfType and the isCollected
        // filter, so the four loops can see different aliens if objects change in between.
        var collectables = FindObjectsOfType(typeof(AlienPowerController))
            .Select(c => (AlienPowerController)c)
            .Where(c => c.isCollected);

        int curScore = 0;
        int curCollected = 0;
        // Counts stars revealed in the counting loop, at most one per scored alien, and is later
        // compared with the saved best.
        int curStars = 0;
        int bonusPoints = 0;
        float bonusMod = 0f;
        int starCounter = 0;

        if (levelWon)
        {
             
            if (GameMode.Active != GameMode.GameType.TIME)
            {
				StarObject.SetActive (true);
            }
            DetermineLevelUnlocks();
        }

        // Add up score in real time
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

        // Trophy only for a won TIME level. A saved time of 0 counts as no record, so the first
        // win always stores a time. Otherwise a lower elapsed time than the saved one is a new
        // best.
        if (GameMode.Active == GameMode.GameType.TIME && levelWon == true)
        {
            TrophyObject.SetActive(true);

            int oldTime = SaveManager.GetTime(SaveManager.CurrentPlanet, SaveManager.CurrentLevel);
            if (oldTime > timerForTimeAttack.ElapsedTime || oldTime == 0)
            {
                TrophyObject.GetComponent<Animator>().Play("TrophySpawnWon");
                // The comparison uses timerForTimeAttack, but the saved value comes from the
                // LevelTimeAttackText found among this object's children.
                SaveManager.SetTime(GetComponentInChildren<LevelTimeAttackText>().ElapsedTime, true);
            }
            else
            {
                TrophyObject.GetComponent<Animator>().Play("TrophySpawnLost");
            }
        }

        // Destroys guns and shields, releases glue and disables block effects so nothing acts on
        // the blocks during counting.
        foreach (Barrage gun in FindObjectsOfType<Barrage>())
        {
            Destroy(gun.gameObject);
        }

        foreach (ShieldController shield in FindObjectsOfType<ShieldController>())
        {
            Destroy(shield.gameObject);
        }

        foreach (GlueBlock gloop in FindObjectsOfType<GlueBlock>())
        {
            gloop.ReleaseGlue();
        }

        foreach (BaseBlockEffect power in FindObjectsOfType<BaseBlockEffect>())
        {
            power.enabled = false;
        }

        // Toggles for each alien, so the count sound plays on the 1st, 3rd, 5th alien and so on.
        bool LastWentOff = false;

        foreach (AlienPowerController alien in collectables)
        {
            alien.isSaved = true;
            alien.enabled = false;
            
            BlockBody bb = alien.GetComponentInParent<BlockBody>();
            // Every collected alien plays the count animation, including ones the player placed.
            bb.SetAnimationState("Count");
            if (!LastWentOff)
            {
                LastWentOff = true;
                alien.PlayCountSound = true;

            }
            else
            {
                LastWentOff = false;
            }
            GlueBlock glue = bb.GetComponent<GlueBlock>();
            if (null != glue)
            {
                glue.ReleaseGlue();
            }
            StasisBlock freeze = bb.GetComponent<StasisBlock>();
            if (null != freeze)
            {
                freeze.RemoveStasis();
            }

            if (bb.GetComponent<PlatformBlock>())
                bb.GetComponent<PlatformBlock>().RemoveStalk();

            foreach (Animator anim in bb.GetComponentsInChildren<Animator>())
            {
                // Keeps these animators running while GamePause is active, since game time is not
                // used to drive them.
                anim.updateMode = AnimatorUpdateMode.UnscaledTime;
                anim.gameObject.AddComponent<AnimateWhilePaused>();
            }
            
            // One 0.45 s step per alien, which sets the pace of the counting.
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.45f));
            // Aliens the player placed are animated but add no score, stars or achievement.
            if (!alien.wasPlacedByPlayer)
            {
                Achievements.AlienRescued(alien.GetAlienType());
                Hashtable moveParams = new Hashtable();
                moveParams["time"] = 0.25f;
                moveParams["ignoretimescale"] = true;
                moveParams["easeType"] = iTween.EaseType.easeInOutBounce;
                // Indexed by curStars, so this needs an entry for every star value reached, even
                // in modes that reveal no stars.
                moveParams["position"] = m_firstTimeBonusStars[curStars].transform.position;

                curScore += alien.points;
                curCollected++;
                // The star count comes from the number of scored aliens so far; level key "1-0"
                // gets one extra star.
                int StarsForScore = LevelScore.instance.GetStarsForScore(curCollected);
                if (SaveManager.CurrentLevelKey.Equals("1-0"))
                {
                    StarsForScore = LevelScore.instance.GetStarsForScore(curCollected) + 1;
                }
                // Star reveals happen only in CLASSIC and SLOTS; other modes only count.
                if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC) || GameMode.Active == GameMode.GameType.SLOTS)
                {
                    // At most one star per alien. If two collected aliens are already worth two
                    // stars, star one appears on the first and star two on the next scored alien.
                    if (curStars < StarsForScore)
                    {
                        if (curStars == 0)
                        {
                            if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                            {
                                m_firstTimeBonusStars[0].gameObject.SetActive(true);
                            }
                            else if (GameMode.Active == GameMode.GameType.SLOTS)
                            {
                                m_firstTimeBonusStars[3].gameObject.SetActive(true);
                            }

                        }
                        else if (curStars == 1)
                        {
                            if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                            {
                                m_firstTimeBonusStars[1].gameObject.SetActive(true);

                            }
                            else if (GameMode.Active == GameMode.GameType.SLOTS)
                            {
                                m_firstTimeBonusStars[4].gameObject.SetActive(true);
                            }

                            // On absolute level 0, the third star image is also shown after 0.45
                            // s, yet curStars still only rises by one here.
                            if (SaveManager.AbsoluteLevel(SaveManager.CurrentPlanet, SaveManager.CurrentLevel) == 0)
                            {
                                yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.45f));
                                m_firstTimeBonusStars[2].gameObject.SetActive(true);
                            }
                        }
                        else if (curStars == 2)
                        {
                            if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                            {
                                m_firstTimeBonusStars[2].gameObject.SetActive(true);
                            }
                            else if (GameMode.Active == GameMode.GameType.SLOTS)
                            {
                                m_firstTimeBonusStars[5].gameObject.SetActive(true);
                            }

                        }
                        SoundManager.Instance.PlaySoundOnce(FirstTimeStarSound, StarSoundVolume);
                        curStars++;
                    }

                }
            }
        }

        // Make sure thing are updated and show all stars, etc.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

        // Show final totals screen.
        BroadcastRoot.BroadcastMessageToAll("OnShowFinalEndGameMenu");

        // Saved before the win and loss branches, and before UpdateHighScore writes the new stars.
        SecurePersistentData.Save();

        if (levelWon)
        {
            // Still the previous best, because UpdateHighScore runs later in this branch.
            int oldStars = SaveManager.GetStars(SaveManager.CurrentPlanet, SaveManager.CurrentLevel);
            // Computed apart from the popups: it sums points of every collected alien,
            // player-placed ones included, with no TIME doubling, plus each newly crossed star
            // bonus. Points 10 and 20 with oldStars 1 and curStars 2 give 30 +
            // firstTimeStarValue[1].
            int coinTotal = 0;

            foreach (AlienPowerController alien in collectables)
            {
                coinTotal += alien.points;
            }

            if (curStars >= 1 && oldStars < 1)
            {
                coinTotal += LevelScore.instance.firstTimeStarValue[0];
            }

            if (curStars >= 2 && oldStars < 2)
            {
                coinTotal += LevelScore.instance.firstTimeStarValue[1];
            }
            
            if (curStars >= 3 && oldStars < 3)
            {
                coinTotal += LevelScore.instance.firstTimeStarValue[2];
            }

            // Game time resumes here, so the WaitForSeconds calls below run on scaled time.
            GamePause.instance.Unpause();
            
             Camera camera = Camera.main;
             
             // Each saved block is parented to the camera and made kinematic with trigger
             // colliders, so it travels with the camera's launch animation instead of falling.
             foreach (AlienPowerController alien in collectables)
             {
                BlockBody bb = alien.GetComponentInParent<BlockBody>();
                bb.SetAnimationState("Saved");
                 bb.transform.parent = camera.transform;

                foreach (Rigidbody2D rb in bb.GetComponentsInChildren<Rigidbody2D>())
                {
                    rb.isKinematic = true;
                }

                foreach (Collider2D col in bb.GetComponentsInChildren<Collider2D>())
                {
                    col.isTrigger = true;
                }
            }

            // Stops every bonus zone from counting further collection.
            foreach (AnyInsideBonusZone zone in collectionManager.collectables)
            {
                zone.collectable = false;
            }
			
			// line up the camera faces the AlienSpacecraft
			Animator camAnimator = CamLauncher.GetComponent<Animator>();
			// Enables and plays the launch animation and turns off CameraScaleEnforcer on the same
			// object.
			if (null != camAnimator)
			{
				camAnimator.enabled = true;
				camAnimator.Play ("Launch");
				camAnimator.GetComponent<CameraScaleEnforcer>().enabled = false;
			}

            yield return new WaitForSeconds(3.5f);

            // Show preview screenshot
            ScreenShot.ShowPreview();
            
            _CoinCounterBeingUsed.gameObject.SetActive(true);

            yield return new WaitForSeconds(1);
            //add to high score only after effects are finished
            UpdateHighScore();

            // Pops only stars above the previous best. Each one adds its first-time coin popup,
            // plays a sound and waits StarDelayTimer. For example, oldStars 1 and curStars 3 pop
            // CLASSIC stars 1 and 2, or SLOTS stars 4 and 5.
            if (oldStars < curStars)
            {
                // Animated new stars
                if (oldStars == 0)
                {
                    if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                    {
                        m_firstTimeBonusStars[0].GetComponent<Animator>().Play("Pop");
                        AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[0], m_firstTimeBonusStars[0].gameObject);
                    }
                    else if (GameMode.Active == GameMode.GameType.SLOTS)
                    {
                        m_firstTimeBonusStars[3].GetComponent<Animator>().Play("Pop");
                        AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[0], m_firstTimeBonusStars[3].gameObject);
                    }
                    PlayFirstStarSound();
                    yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);

                    if (curStars >= 2)
                    {
                        if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                        {
                            m_firstTimeBonusStars[1].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[1], m_firstTimeBonusStars[1].gameObject);
                        }
                        else if (GameMode.Active == GameMode.GameType.SLOTS)
                        {
                            m_firstTimeBonusStars[4].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[1], m_firstTimeBonusStars[4].gameObject);
                        }

                        PlayFirstStarSound();
                        yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);
                    }

                    if (curStars >= 3)
                    {
                        if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                        {
                            m_firstTimeBonusStars[2].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[2].gameObject);
                        }
                        else if (GameMode.Active == GameMode.GameType.SLOTS)
                        {
                            m_firstTimeBonusStars[5].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[5].gameObject);
                        }


                        PlayFirstStarSound();

                        yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);
                    }
                }
                else if (oldStars == 1)
                {
                    if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                    {
                        m_firstTimeBonusStars[1].GetComponent<Animator>().Play("Pop");
                        AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[1], m_firstTimeBonusStars[1].gameObject);
                    }
                    else if (GameMode.Active == GameMode.GameType.SLOTS)
                    {
                        m_firstTimeBonusStars[4].GetComponent<Animator>().Play("Pop");
                        AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[1], m_firstTimeBonusStars[4].gameObject);
                    }
                    PlayFirstStarSound();

                    yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);

                    if (curStars >= 3)
                    {
                        if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                        {
                            m_firstTimeBonusStars[2].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[2].gameObject);
                        }
                        else if (GameMode.Active == GameMode.GameType.SLOTS)
                        {
                            m_firstTimeBonusStars[5].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[5].gameObject);
                        }


                        PlayFirstStarSound();

                        yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);
                    }
                }
                else if (oldStars == 2)
                {
                    if (curStars >= 3)
                    {
                        if ((int)(GameMode.Active) == (int)(GameMode.GameType.CLASSIC))
                        {
                            m_firstTimeBonusStars[2].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[2].gameObject);
                        }
                        else if (GameMode.Active == GameMode.GameType.SLOTS)
                        {
                            m_firstTimeBonusStars[5].GetComponent<Animator>().Play("Pop");
                            AddImageCoinEffect(LevelScore.instance.firstTimeStarValue[2], m_firstTimeBonusStars[5].gameObject);
                        }


                        PlayFirstStarSound();

                        yield return new WaitForSeconds(_CoinCounterBeingUsed.StarDelayTimer);
                    }
                }
            }

            // The win sound follows 1.6 s after the coin-counting sound, on a separate coroutine.
            SoundManager.Instance.PlaySoundClip(CoinCounting, 1.0f);
            StartCoroutine(WaitToPlaySuccessSound());
            
            // Only aliens the player did not place get a coin popup, each after FizzieDelayTimer.
            foreach (AlienPowerController alien in collectables)
            {
                if (!alien.wasPlacedByPlayer)
                {
                    yield return new WaitForSeconds(_CoinCounterBeingUsed.FizzieDelayTimer);
                     AddCoinEffect(alien.points, alien.transform.position);
                }
            }

			// Sends the star count before this run, the current stars and the coins shown by the
			// popups.
			GuruAnalytics.EndOfLevel (oldStarCount, LevelScore.instance.stars, _CoinsEarned);
						
            // Passes coinTotal, not _CoinsEarned, to the counter.
            _CoinCounterBeingUsed.SaveCoinTotalToAddToStore(coinTotal);
            yield return new WaitForSeconds(1.0f);
        }
        else  // level lost
        {
            // Loss branch: resumes the game and throws the collected aliens' blocks back into
            // play.
            GamePause.instance.Unpause();
            SoundManager.Instance.PlaySoundClip(LoseScreenSound, 1.0f);
            foreach (AlienPowerController alien in collectables)
            {
                BlockBody bb = alien.GetComponentInParent<BlockBody>();
                // GetComponentInParent also matches the alien's own object, so this disables the
                // nearest Animator at or above it.
                alien.GetComponentInParent<Animator>().enabled = false;
                foreach (Animator anim in bb.GetComponentsInChildren<Animator>())
                {
                    if (anim.runtimeAnimatorController.name == "good_alien")
                    {
                        anim.enabled = false;
                    }
                }
                // Colliders off and bodies kinematic so the blocks can be moved without physics
                // reacting; the next loop restores both.
                foreach (Collider2D col in bb.GetComponentsInChildren<Collider2D>())
                {
                    col.enabled = false;
                    col.attachedRigidbody.isKinematic = true;
                }
                if (bb != null)
                {
                    foreach (Transform trans in bb.GetComponentsInChildren<Transform>())
                    {
                        // For each child named "tank", resets its pose and teleports the whole
                        // block above the screen. It is placed at viewport x 0.5, y 1.2, shifted
                        // by a random -3.5 to 3.5 units and 2 units up, with z forced to 0. It
                        // then gets a random rotation and a torque of 20.
                        if (trans.name == "tank")
                        {
                            trans.localPosition = new Vector3 (0f, 0f, trans.localPosition.z);
                            trans.localRotation = Quaternion.Euler(0f, 0f, 0f);
                            trans.parent.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                            bb.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1.2f, -1));
                            bb.transform.Translate(Random.Range(-3.5f, 3.5f), 2, 0);
                            bb.transform.position += new Vector3(0, 0, -bb.transform.position.z);
                            bb.GetComponent<Rigidbody2D>().AddTorque(20f);
                            bb.transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
					    }
					   
	                    // Hides the take_off and count children and disables any component named
	                    // FaceUp, found by string lookup.
	                    if (trans.name == "take_off")
			            {
				            trans.gameObject.SetActive(false);
	                     }
	                 
					   if (trans.name == "count")
			           {
				       trans.gameObject.SetActive(false);
					   }
					         
					    if (trans.GetComponent("FaceUp"))
					
				        {
                        MonoBehaviour faceUp = trans.GetComponent("FaceUp") as MonoBehaviour; 
                        faceUp.enabled=false;
				        }					
                    }
                }
            }

            // Restores physics one collider at a time, 0.2 s apart, so the blocks fall back in
            // sequence rather than together.
            foreach (AlienPowerController alien in collectables)
            {
                BlockBody bb = alien.GetComponentInParent<BlockBody>();
                foreach (Collider2D col in bb.GetComponentsInChildren<Collider2D>())
                {
                    alien.isSaved = false;
                    col.enabled = true;
                    col.attachedRigidbody.isKinematic = false;
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
    }

    IEnumerator WaitToPlaySuccessSound()
    {
        // Scaled-time wait, started once the game has been unpaused.
        yield return new WaitForSeconds(1.6f);
        SoundManager.Instance.PlaySoundClip(WinScreenSound, 1.0f);
    }

    void PlayFirstStarSound()
    {
        // Uses a fixed volume of 1.0, unlike the counting loop, which uses StarSoundVolume.
        SoundManager.Instance.PlaySoundOnce(FirstTimeStarSound, 1.0f);
    }

    void AddCoinEffect(int amountToAdd, Vector2 coinPosition)
    {
        // TIME mode doubles the award: 15 points become 30 coins, both in the popup and in the
        // counter.
        if (GameMode.Active == GameMode.GameType.TIME)
        {
            amountToAdd = amountToAdd * 2;
        }
        
        _CoinsEarned += amountToAdd;
        CoinPopUp CoinEffectObject = Instantiate(CoinPopUpPrefab, coinPosition, Quaternion.identity) as CoinPopUp;
        // The world-space popup is parented to the camera so it moves with the launch animation.
        CoinEffectObject.transform.parent = Camera.main.transform;
        CoinEffectObject.SetCoinAmount(amountToAdd);

        _CoinCounterBeingUsed.AddCoins(amountToAdd);
    }

    /// <summary>
    /// Canvas popup for star bonuses, parented to the star object and never doubled.
    /// </summary>
    void AddImageCoinEffect(int amountToAdd, GameObject coinPosition)
    {
        _CoinsEarned += amountToAdd;
        CoinPopUp CoinEffectObject = Instantiate(CoinPopUpCanvasPrefab, coinPosition.transform.position, Quaternion.identity) as CoinPopUp;
        CoinEffectObject.transform.parent = coinPosition.transform;
        CoinEffectObject.SetCoinAmount(amountToAdd);

        _CoinCounterBeingUsed.AddCoins(amountToAdd);
        CoinEffectObject.GetComponent<Animator>().Play("CoinPopUpImage");
    }

    /// <summary>
    /// Pauses the game while the end-of-level bottle menu is open; ClosedEndBottleMenu resumes it.
    /// </summary>
    public void OpenedEndBottleMenu()
    {
        GamePause.instance.Pause();
    }

    public void ClosedEndBottleMenu()
    {
        GamePause.instance.Unpause();
    }

    /// <summary>
    /// Rearms the end sequence after a bottle purchase. The next game-over handler call is accepted
    /// again, and its path goes through WaitForCollection unless the stability or skip flags are
    /// set. The countdown animation is stopped and the pause button comes back.
    /// </summary>
    public void PurchasedBottles()
    {
        waitForCollection = true;
        m_gameOver = false;
        m_countdownText.GetComponent<Animator>().Play("StopCountdown");
        PauseButton.SetActive(true);
        // Stays disabled until a handler enables it.
        enabled = false;
    }

	/// <summary>
	/// Shows the conveyor, plays the ship's arrival and clears StillLoading. Awake calls it
	/// directly when no loading screen is up.
	/// </summary>
	public void LoadingFinished() {
		ConveyorObject.gameObject.SetActive (true);
		ShipDockHandlerObject.GetComponent<ShipDockHandler> ().PlayArriveAnimation ();
		StillLoading = false;
	}
}
