/*
 * Adds feedback for one creature to the bonus-zone collection flow. It overrides the start, stop,
 * finish and collected hooks to drive sounds, the Animator on this object, an optional sprite
 * Animator and a capture line drawn toward the block being collected. When collection completes,
 * it records analytics according to its parent's name, reparents itself onto the block's mount
 * point and sends OnActivated to both objects. While the creature is carried, FixedUpdate turns a
 * per-step trigger count into a CanDrop or CannotDrop state. Public helpers let other code switch
 * the sprite, warning and tap-indicator visuals and play take-off or jump sounds.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Animator))]
public class AlienPowerController : AnyInsideBonusZone
{
    /// <summary>
    /// Explicit type index. Any value of zero or more overrides the mapping from visualType, and
    /// the default -1 defers to that mapping.
    /// </summary>
    public int alienType = -1;
    
    /// <summary>
    /// Returns alienType if it is set, otherwise maps visualType to an index from 0 to 7, with -1
    /// for unlisted types. Indices 1, 5 and 6 gate the sleep-particle and tap-indicator handling
    /// below. For example, visualType Platform with alienType -1 yields 5.
    /// </summary>
    public int GetAlienType()
    {
        if (alienType >= 0)
            return alienType;

        var alienIndex = -1;
        switch (this.visualType)
        {
            case BlockType.Attract:
                alienIndex = 0;
                break;
            case BlockType.Glue:
                alienIndex = 1;
                break;
            case BlockType.Speaker:
                alienIndex = 2;
                break;
            case BlockType.Shield:
                alienIndex = 3;
                break;
            case BlockType.Gravity:
                alienIndex = 4;
                break;
            case BlockType.Platform:
                alienIndex = 5;
                break;
            case BlockType.TimeBomb:
                alienIndex = 6;
                break;
            case BlockType.Stasis:
                alienIndex = 7;
                break;
            default:
                alienIndex = -1;
                break;
        }
        return alienIndex;
    }
    
    public string FizzieName = "";
    public AudioSource Splash = null;
    public AudioSource WaterCollecting = null;

    // for when you drop it onto a block and you are about to drop it, the Fizzie takes off
    public AudioSource TakeOff = null;
    // for when you drop it onto a block and you are about to drop it, the Fizzie jumps aboard
    public AudioSource JumpSound = null;

    public AudioSource Yelp = null;
    public AudioSource Yelp2 = null;
    public AudioSource Yelp3 = null;
    public AudioSource Yelp4 = null;
    /// <summary>
    /// Set by OnObjectDropped. FinishCollecting uses it to choose CatchedParticleNoSavedObject over
    /// CatchedParticleObject.
    /// </summary>
    public bool wasPlacedByPlayer = false;
    /// <summary>
    /// Set only when the capture happens under a parent named Collectables.
    /// </summary>
    public bool isSaved = false;

    public GameObject TappedIconIndicator = null;

    // generic fizzies make different sounds 
    public bool GenericFizz = false;

    // then if you are a generic fizz, your sounds change
    public AudioClip TakeOffSound1 = null;
    public AudioClip TakeOffSound2 = null;
    public AudioClip TakeOffSound3 = null;
    public AudioClip TakeOffSound4 = null;
    public AudioClip TakeOffSound5 = null;
    /// <summary>
    /// Gates TakeOffSound entirely: when false, that method plays nothing.
    /// </summary>
    public bool PlayCountSound = false;

    [SerializeField]
    private LineRenderer m_captureLine = null;

    private Animator m_animator = null;
    public Animator FizzieSpriteAnimator = null;
    public Animator WarnAnimator = null;
    public GameObject CatchedParticleObject = null;
    public GameObject CatchedParticleNoSavedObject = null;
    public GameObject SleepParticle = null;

    /// <summary>
    /// Incremented by CheckForBlockedPlacement for each qualifying overlap and reset at the end of
    /// every FixedUpdate while placement is tracked, so it reflects only the latest physics step.
    /// </summary>
    private int m_triggerCount = 0;
    /// <summary>
    /// True between pickup and drop. FixedUpdate only updates canDrop while it is set.
    /// </summary>
    private bool m_trackPlacement = false;
    private BlockBody m_blocker = null;

    public bool canDrop = false;


    [SerializeField]    // for if we have the Fizz powerup
    public int FizzieID = -1;

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<Animator>();
        // A random speed between 0.8 and 1.2 keeps several idle instances out of step.
        // StartCollecting forces the speed to 1, and StopCollecting picks a new random speed.
        m_animator.speed = Random.Range(0.8f, 1.2f);
    }

    /// <summary>
    /// Re-enables the component and starts in the CannotDrop state. canDrop is reset, so the first
    /// FixedUpdate with a nonzero trigger count switches to CanDrop.
    /// </summary>
    void OnObjectPickedUp()
    {
        enabled = true;
        canDrop = false;
        m_trackPlacement = true;
        m_animator.Play("CannotDrop");
    }


    /// <summary>
    /// Ends placement tracking and re-enables the collider, so the base zone's trigger callbacks
    /// can start collecting blocks.
    /// </summary>
    void OnObjectDropped()
    {
        wasPlacedByPlayer = true;
        m_trackPlacement = false;
        enabled = true;
        GetComponent<Collider2D>().enabled = true;

        m_animator.Play("Capturing");
    }

    void OnReturnToMenu()
    {
        Destroy(gameObject);
    }


    /// <summary>
    /// Runs the base bookkeeping first, then plays one of four yelps at random when Yelp is
    /// assigned. Random.Range with integer bounds excludes 4, so YelpType is 0 to 3.
    /// </summary>
    protected override void Collected(BlockBody block)
    {

        base.Collected(block);

        if (Yelp != null)
        {
            int YelpType = Random.Range(0, 4);
            if (YelpType == 0)
            {
                SoundManager.Instance.PlaySoundOnce(Yelp, 1f);
            }
            else if (YelpType == 1)
            {
                SoundManager.Instance.PlaySoundOnce(Yelp2, 1f);
            }
            else if (YelpType == 2)
            {
                SoundManager.Instance.PlaySoundOnce(Yelp3, 1f);
            }
            else if (YelpType == 3)
            {
                SoundManager.Instance.PlaySoundOnce(Yelp4, 1f);
            }
        }

        // The parent name decides whether this counts as a saved creature (star progress, collect
        // analytics, HumanPlaced cleared) or as a power-up use. The parent is read before the
        // reparenting below changes it.
        var parent = base.gameObject.transform.parent;
        if (parent.name == "Collectables")    // not a catcher or powerup
        {
            isSaved = true;

            // ANALYST METRICS                                                         
            GuruAnalytics.CollectFizzie(this, block);

            StarProgression._Instance.CaptureAlien();

            block.HumanPlaced = false;
        }
        else    // catcher or powerup
        {
            // GA stuff.
            GameplayAnalytics.UsePowerUps();

            // GURU METRICS
            GuruAnalytics.UsePowerUp(this, block);
        }
        //////END ANALYST METRICS
        
        m_animator.Play("Captured");

        // The sprite shows Satisfied only when no behaviour is handed to the block.
        if (m_behaviour == null && FizzieSpriteAnimator != null)
            FizzieSpriteAnimator.Play("Satisfied");

        // Falls back to the block's own transform when the block has no BlockMountPoint child.
        Transform mountPoint = block.transform;
        BlockMountPoint mount = block.GetComponentInChildren<BlockMountPoint>();
        if (null != mount)
            mountPoint = mount.mountPoint;

        // Resetting the local transform makes the creature sit exactly on the mount point, with no
        // leftover offset, rotation or scale.
        transform.parent = mountPoint;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        // Both the block and this object receive OnActivated with this controller as the argument.
        // DontRequireReceiver makes a missing handler harmless.
        block.SendMessage("OnActivated", this, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnActivated", this, SendMessageOptions.DontRequireReceiver);
    }

    public BlockBody blocker
    {
        get { return m_blocker; }
    }

    private void CheckForUnBlockedPlacement()
    {

    }

    /// <summary>
    /// Caches the overlapped BlockBody as blocker. It counts and highlights the block only if the
    /// block is not upgraded, has collided and is not already collecting.
    /// </summary>
    private void CheckForBlockedPlacement(Collider2D coll)
    {
        m_blocker = coll.GetComponent<BlockBody>();

        if (m_blocker.isUpgraded == false && m_blocker.hasCollided == true && m_blocker.isCollecting == false)
        {
            m_blocker.SetFizziePowerupHighlight();
            m_triggerCount++;
        }
    }

    /// <summary>
    /// For type 5, hides the sleep particle while collecting; StopCollecting shows it again.
    /// </summary>
    protected override void StartCollecting(BlockBody block)
    {
        if (GetAlienType() == 5 && SleepParticle != null){
            SleepParticle.SetActive(false);
        }
        
        SoundManager.Instance.PlaySoundOnce(WaterCollecting, 1f); //WATER

        // The base call starts the block's own collecting state before the animators are set.
        base.StartCollecting(block);
        m_animator.speed = 1f;
        m_animator.Play("Capturing");
        SetFizzieAnimation("Capturing");

        if (null != m_captureLine)
        {
            m_captureLine.gameObject.SetActive(true);
            // Sets the line's end point to the vector from this object to the block being
            // collected. FixedUpdate keeps it current and scrolls the texture.
            m_captureLine.SetPosition(1, m_curCollecting.transform.position - transform.position);
            m_captureLine.material.mainTextureOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Spawns a capture particle as a child, using the no-saved variant when the player placed the
    /// creature. It then swaps the collecting loop for the splash sound and hides the capture line.
    /// </summary>
    protected override void FinishCollecting(BlockBody block)
    {
        if (wasPlacedByPlayer)
        {
            //Treat this a little differently because I can't check BlockType
            if (CatchedParticleNoSavedObject != null)
            {
                GameObject CatchedParticle = Instantiate(CatchedParticleNoSavedObject, transform.position, Quaternion.identity) as GameObject;
                CatchedParticle.transform.SetParent(transform);
            }
        }
        else
        {
            if (CatchedParticleObject != null)
            {
                GameObject CatchedParticle = Instantiate(CatchedParticleObject, transform.position, Quaternion.identity) as GameObject;
                CatchedParticle.transform.SetParent(transform);
            }
        }

        SoundManager.Instance.StopSound(WaterCollecting); //WATER
        SoundManager.Instance.PlaySoundOnce(Splash, 1f); //WATER
        base.FinishCollecting(block);

        if (null != m_captureLine)
            m_captureLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes StartCollecting: it restores the sleep particle for type 5, stops the water loop, and
    /// returns both animators to Idle with a new random speed.
    /// </summary>
    protected override void StopCollecting(BlockBody block)
    {
        if (GetAlienType() == 5 && SleepParticle != null)
        {
            SleepParticle.SetActive(true);
        }
        
        // then, stop the audio
        SoundManager.Instance.StopSound(WaterCollecting); //WATER

        base.StopCollecting(block);
        m_animator.speed = Random.Range(0.8f, 1.2f);
        m_animator.Play("Idle");
        
        if (null != m_captureLine)
            m_captureLine.gameObject.SetActive(false);

        SetFizzieAnimation("Idle");
    }

    /// <summary>
    /// Scrolls the capture line texture left by one fixedDeltaTime per step. For example, with a
    /// 0.02 step the offset drops by 1 every 50 steps.
    /// </summary>
    void FixedUpdate()
    {
        if (isCollecting && m_captureLine != null)
        {
            m_captureLine.SetPosition(1, m_curCollecting.transform.position - transform.position);
            Vector2 offset = m_captureLine.material.mainTextureOffset;
            offset.x -= Time.fixedDeltaTime;
            m_captureLine.material.mainTextureOffset = offset;
        }

        if (m_trackPlacement)
        {
            // The Animator only gets a new state when canDrop flips, so the state is not restarted
            // every step.
            bool dropIt = m_triggerCount > 0;
            if (canDrop != dropIt)
            {
                canDrop = dropIt;
                if (canDrop)
                    m_animator.Play("CanDrop");
                else
                    m_animator.Play("CannotDrop");
            }
            // Cleared each step. The trigger callbacks must count again before the next
            // FixedUpdate for canDrop to stay true.
            m_triggerCount = 0;
        }
    }

    /// <summary>
    /// Sets the base _IsDone flag, which makes the base trigger callbacks return early, then
    /// settles the visuals on bottle idle and Calm.
    /// </summary>
    public void DoneCounting()
    {
        _IsDone = true;
        RemoveTapIndicator();
        SetAnimationBottleIdle();
        m_animator.Play("Calm");

    }

    public void PlayJumpSound()
    {
        if (JumpSound != null)
        {
            SoundManager.Instance.PlaySoundOnce(JumpSound, 1f);
        }
    }

    public void StartTapIndicator()
    {
        if (TappedIconIndicator != null)
        {
            TappedIconIndicator.SetActive(true);
        }
    }

    public void RemoveTapIndicator()
    {
        if (TappedIconIndicator != null)
        {
            TappedIconIndicator.SetActive(false);
        }
    }

    public void SetAnimationBottleIdle()
    {
        SetFizzieAnimation("IdleBottle");
    }

    public void SetAnimationSatisfied()
    {
        SetFizzieAnimation("Satisfied");
    }

    /// <summary>
    /// Plays GoOff plus a per-type extra: type 6 hides the tap indicator, and types 5 and 1 show
    /// the sleep particle.
    /// </summary>
    public void SetAnimationPreExplosion()
    {
        SetFizzieAnimation("GoOff");
        
        var alienType = GetAlienType();
        if (alienType == 6)
        {
            if (TappedIconIndicator != null)
                TappedIconIndicator.SetActive(false);
        }
        else if (alienType == 5 || 
                 alienType == 1)
        {
            if (SleepParticle != null)
            {
                SleepParticle.SetActive(true);
            }
        }
    }

    public void SetAnimationCaptured()
    {
        SetFizzieAnimation("Captured");
    }

    public void SetAnimationAngryWarn()
    {
        SetFizzieAnimation("AngryWarn");
    }

    /// <summary>
    /// For types 5 and 1, hides the sleep particle that SetAnimationPreExplosion turned on.
    /// </summary>
    public void SetAnimationTapped()
    {
        RemoveTapIndicator();
        SetFizzieAnimation("Tapped");
        var alienType = GetAlienType();
        if (alienType == 5 || 
            alienType == 1)
        {
            if (SleepParticle != null)
            {
                SleepParticle.SetActive(false);
            }
        }
    }

    public void SetAnimationDeactivated()
    {
        SetFizzieAnimation("GoOff");
    }

    // then, a function to play the animation you want on the Fizzie
    private void SetFizzieAnimation(string animationName)
    {
        if (FizzieSpriteAnimator != null)
        {
            // Layer 0 at normalized time 0 restarts the state even if it is already playing.
            FizzieSpriteAnimator.Play(animationName, 0, 0f);
        }
    }

    public void StartWarnAnimation()
    {
        if (WarnAnimator != null)
        {
            // Layer -1 lets the Animator pick the layer, and time 0 restarts the shake on each
            // call.
            WarnAnimator.Play("Shake", -1, 0f);
        }
    }

    public void TurnOffWarnAnimation()
    {
        if (WarnAnimator != null)
        {
            WarnAnimator.Play("Idle");
        }
    }

    /// <summary>
    /// Non-generic creatures always use TakeOffSound1. Generic ones pick one of five clips, because
    /// Random.Range(0, 5) returns 0 to 4.
    /// </summary>
    public void TakeOffSound()
    {
        if (PlayCountSound == true)
        {
            if (GenericFizz == false)
            {
                SoundManager.Instance.PlaySoundClip(TakeOffSound1, 1f);
            }
            else
            {
                int SoundSelector = Random.Range(0, 5);
                if (SoundSelector == 0)
                {
                    SoundManager.Instance.PlaySoundClip(TakeOffSound1, 1f);
                }
                else if (SoundSelector == 1)
                {
                    SoundManager.Instance.PlaySoundClip(TakeOffSound2, 1f);
                }
                else if (SoundSelector == 2)
                {
                    SoundManager.Instance.PlaySoundClip(TakeOffSound3, 1f);
                }
                else if (SoundSelector == 3)
                {
                    SoundManager.Instance.PlaySoundClip(TakeOffSound4, 1f);
                }
                else if (SoundSelector == 4)
                {
                    SoundManager.Instance.PlaySoundClip(TakeOffSound5, 1f);
                }
            }
        }
    }

}
