/*
 * Runs one growth pod under a TubeGrowthManager. A locked pod sells its own unlock. An empty pod
 * opens a picker and starts growing the chosen powerup. A growing pod counts down and sells a
 * speed-up, and a finished pod plays a growth transition and pays out when tapped. The pod's
 * content and completion time are persisted per Index in SecurePersistentData, so Start rebuilds
 * the state from those keys and Update moves _Time on each frame. Shared dialogs on _Parent report
 * back through handlers that the tapped pod attaches and that each handler detaches when it is
 * called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TubeGrowthPod : MonoBehaviour
{
    /// <summary>
    /// Key parts combine as POD + Index + suffix, so Index 3 uses "pod.3.content" and
    /// "pod.3.timetocomplete".
    /// </summary>
    private const string POD = "pod.";
    private const string CONTENT = ".content";
    private const string TIME = ".timetocomplete";
    /// <summary>
    /// Factor in the time multiplier that ProcessPayment and ProcessAdWatch set after a speed-up.
    /// </summary>
    private const int INSTANT_GROW_SPEED = 5000;
    private const int INSTANT_GROW_PRICE = 5;

    public GameObject Fizz;
    public GameObject FizzAdult;
    public GameObject FizzSleepingParticle;
    public RectTransform Mask;
	public GameObject Stream;
	public GameObject StreamDetail;
	public RectTransform Splash;
	public RectTransform SplashDetail;
	public GameObject PodHolder;
	public GameObject Pod;
    public Text Screen;
    public GameObject PlusOneAnimation;
    public Animator[] AdultFizzieAnimators;

    public int Index;
    public CustomParticleSystem TransitionFizz;

    /// <summary>
    /// Supplies sprites, colors, the shared dialogs and their events. It is found in Start, and
    /// every other method relies on it being set.
    /// </summary>
    private TubeGrowthManager _Parent;
    private bool _IsLocked = true;
    private string _Current = string.Empty;
    /// <summary>
    /// Seconds left until growth completes. Update counts it down, scaled by _TimeMultiplier.
    /// </summary>
    private float _Time;
    private float _TimeMultiplier = 1.0f;
    /// <summary>
    /// Stays false until HandleFizzieGrowthTransition ends. OnPressed only collects once it is
    /// true.
    /// </summary>
    private bool _DoneTransitioning;
    private float _BlinkTimer;
    private bool _IsAdult;
    /// <summary>
    /// Set when a speed-up is bought and cleared in DoneGrowing. While it is set, taps are ignored
    /// and the tap prompt is suppressed.
    /// </summary>
    private bool _SpeedingUp;
    /// <summary>
    /// Index into Powerups.All for the current content. It selects the growth time and the adult
    /// animator.
    /// </summary>
    private int FizzieIndex;

    /// <summary>
    /// Full fill height, captured in Start before an empty pod collapses the mask to zero.
    /// </summary>
    private float _MaskHeight;
    private Image _FillGraphic;
    private Button _FillButton;
    public AudioClip CollectFizzieSound;
    public AudioClip CollectedFizzieSoundAfter;


    public bool IsLocked
    {
        get
        {
            return _IsLocked;
        }
    }

    /// <summary>
    /// Inventory key whose enabled state decides whether this pod is unlocked.
    /// </summary>
    private string Id
    {
        get
        {
            return TubeUnlocks.All[Index];
        }
    }

    public float getTime
    {
        get
        {
            return _Time;
        }
    }


    #region Static Functions

    /// <summary>
    /// Parses the stored completion time string for the given pod.
    /// </summary>
    public static DateTime TimeToComplete(int podNumber)
    {
        return Convert.ToDateTime(SecurePersistentData.Get(POD + podNumber.ToString() + TIME));
    }

    public static string GrowthTubeContent(int podNumber)
    {
        return (string)SecurePersistentData.Get(POD + podNumber.ToString() + CONTENT);
    }

    public static void ResetGrowthTubeContent(int podNumber)
    {
        SecurePersistentData.Set(POD + podNumber.ToString() + CONTENT, null, true);
    }

    public static void ResetTimeToComplete(int podNumber)
    {
        SecurePersistentData.Set(POD + podNumber.ToString() + TIME, null, true);
    }

    #endregion

    private float HoursToGrowFizzie(int index)
    {
        return Powerups.GrowthTime[index];
    }

    /// <summary>
    /// Counts enabled tubes. Callers use the result as an index into the unlock price arrays, so
    /// with 2 tubes unlocked the price charged is the entry at index 2.
    /// </summary>
    public static int UnlockedTubeCount()
    {
        int count = 0;
        foreach (var tube in TubeUnlocks.All)
            if (StoreData.IsInventoryEnabled(tube))
                count++;
        return count;
    }

    void Start()
	{
		Fizz.GetComponent<Animator>().speed = UnityEngine.Random.Range(0.5f, 1.0f);

		// Must be resolved before the branches below, which read sprites from the parent.
		_Parent = GetComponentInParent<TubeGrowthManager>();
		// The fill button is found by its object name, so renaming it in the scene leaves these
		// fields null.
		foreach (Button b in GetComponentsInChildren<Button>())
		{
			if(b.name == "FillButton")
			{
				_FillGraphic = b.GetComponent<Image>();
				_FillButton = b;
			}
		}

		// Restores the persisted content. Null or empty means the pod holds nothing.
		_Current = GrowthTubeContent(Index);

		_MaskHeight = Mask.sizeDelta.y;
		Screen.text = string.Empty;

		if(_Current == null || _Current.Equals(string.Empty) || _Current.Equals(string.Empty))
		{
			Fizz.GetComponent<RectTransform>().localScale = Vector3.zero;
			Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, 0.0f);
			Mask.gameObject.SetActive(false);
			Stream.SetActive(false);
			StreamDetail.SetActive(false);
			Splash.gameObject.SetActive(false);
			SplashDetail.gameObject.SetActive(false);
			PodHolder.SetActive(false);
			Pod.SetActive(false);
		}
		else
		{
			Fizz.GetComponent<RectTransform>().localScale = Vector3.one;
			int i = Array.IndexOf(Powerups.All, _Current);
			FizzieIndex = i;

			SetGrowthPodSprites(i);
		}

		// A pod whose unlock inventory is disabled stays locked and shows the out-of-order sprites
		// on its fill button.
		if(StoreData.IsInventoryEnabled(Id))
			_IsLocked = false;
		else
		{
			_FillGraphic.sprite = _Parent.OutOfOrder;
			SpriteState s = _FillButton.spriteState;
			s.highlightedSprite = _Parent.OutOfOrderLit;
			s.pressedSprite = _Parent.OutOfOrderLit;
			s.disabledSprite = _Parent.OutOfOrder;
			_FillButton.spriteState = s;
		}

		// Remaining seconds come from the stored completion time. If that time has passed, _Time
		// is 0, so Update goes straight to DoneGrowing.
		if(System.DateTime.Now > TimeToComplete(Index))
		{
			_Time = 0.0f;
		}
		else
		{
			_Time = (float) (TimeToComplete(Index) - System.DateTime.Now).TotalSeconds;
		}
	}

    void Update()
    {
        if (!_IsLocked)
        {
            if (_IsAdult)
            {
                _BlinkTimer -= Time.deltaTime;
                if (_BlinkTimer < 0f)
                {
                    // The integer overload of Random.Range excludes its maximum, so the next blink
                    // comes 6 to 9 seconds later.
                    _BlinkTimer = UnityEngine.Random.Range(6, 10);
                    FizzAdult.GetComponent<Animator>().Play("Blink");
                }
            }

            if (_Current != null && !_Current.Equals(string.Empty) && !_Current.Equals(string.Empty))
            {
			    int i = Array.IndexOf(Powerups.All, _Current);

			    // Both conditions must hold. A speed-up drives _Time to zero quickly and also
			    // rewrites the stored time to the moment of purchase, which satisfies the clock
			    // check.
			    if((_Time <= 0.0f) && (System.DateTime.Now > TimeToComplete(Index)))
			    {
				    DoneGrowing(i);
			    }
			    else
			    {
				    // Splits the seconds into hh:mm:ss. For example, _Time 3725 gives 1 hour, 2
				    // minutes and 5 seconds, shown as "01:02:05".
				    int hours = Mathf.FloorToInt(_Time / 60.0f / 60.0f);
				    int mins = Mathf.FloorToInt((_Time - hours * 60 * 60) / 60.0f);
				    int secs = Mathf.FloorToInt((_Time - hours * 60 * 60 - mins * 60));
				    Screen.text = hours.ToString("D2") + ":" + mins.ToString("D2") + ":" + secs.ToString("D2");
                    // Whenever the seconds part is a multiple of 15, the countdown is replaced by
                    // the localized tap prompt for that second.
                    if (secs % 15 == 0 && !_SpeedingUp)
                    {
                        Screen.text = "Speed up?";
                        Screen.text = Localization.Instance.GetText("TUBES_TAP");
                    }

				    // Fraction of the growth time still left, taken before this frame's decrement.
				    // For a 2-hour growth with 1800 s left, p is 0.25 and the fill ratio is 0.75.
				    float p = _Time / ((HoursToGrowFizzie(i)) * 60.0f * 60.0f);
				    _Time -= Time.deltaTime * _TimeMultiplier;	
  
				    float ratio = 1.0f - Mathf.Max(0.0f, Mathf.Min(1.0f, p));
				    // The fill never drops below 10%, so a freshly started pod still shows some
				    // liquid.
				    if(ratio < 0.1f) ratio = 0.1f;

				    Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, _MaskHeight * ratio);
				    // Keeps the splash at the top edge of the fill.
				    Splash.anchoredPosition = Mask.anchoredPosition + new Vector2(0.0f, _MaskHeight * ratio);
                    SplashDetail.anchoredPosition = Splash.anchoredPosition;
			    }
            }
            else
            {
                // An empty unlocked pod is reset to the empty look on every frame.
                ResetTubeGraphics();
            }
        }
    }

    public void OnPressed()
    {
        if (_SpeedingUp)
            return;

        // HandleTut returns false on every path, so after starting a tutorial step the tap still
        // falls through to normal handling.
        if (TubeGrowthManager.TutorialActive)
        {
            if (IsLocked)
                return;
            if (HandleTut())
                return;
        }

        if (!_IsLocked)
        {
            
            if (_Current == null || _Current.Equals(string.Empty) || _Current.Equals(string.Empty))
            {
                _Parent.Dialog.OpenDialog();
                foreach (PrefsText pt in _Parent.Dialog.GetComponentsInChildren<PrefsText>())
                    pt.UpdateText();

                // The handler replaces any attached one, so repeat taps don't stack and a pod whose
                // picker was closed without a choice does not take this pod's choice.
                _Parent.Dialog.ChoiceMade = ProcessChoice;
            }
            else if (System.DateTime.Now < TimeToComplete(Index))
            {
                _Parent.Purchase.SetActive(true);
                foreach (PrefsText pt in _Parent.Purchase.GetComponentsInChildren<PrefsText>())
                    pt.UpdateText();

                foreach(Button b in _Parent.Purchase.GetComponentsInChildren<Button>())
                {
                    if(b.name == "GemButton")
                    {
                        // The speed-up price is five bills per full day remaining plus one. With
                        // 10 hours left, floor(0.4167 × 5) + 1 = 3. ProcessPayment recomputes this
                        // from _Time when the purchase is confirmed.
                        if(StoreData.InventoryCount(Currencies.Bills) < (Mathf.FloorToInt(_Time / 86400.0f * 5) +1) )
                        {
                            b.interactable = false;
                            b.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                        }
                        else
                        {
                            b.interactable = true;
                            b.GetComponent<Image>().color = new Color(0.95f, 0.9f, 0.05f, 1.0f);
                        }

                        b.GetComponentInChildren<Text>().text = (Mathf.FloorToInt(_Time / 86400.0f * 5) +1).ToString("D1");
                    }
                }

                // These replace the handlers another pod left attached (its ad handler once it paid
                // bills, or its bill handler once it watched an ad), so the result reaches this pod.
                _Parent.PaidUnlockEvent = ProcessPayment;
                _Parent.Ads.AdPlayback = ProcessAdWatch;
            }
            else if (TubeGrowthPod.GrowthTubeContent(Index) != null && TubeGrowthPod.GrowthTubeContent(Index) != string.Empty && TubeGrowthPod.GrowthTubeContent(Index) != string.Empty && _DoneTransitioning)
            {
                // Minutes since completion are reported as an absolute value.
                TimeSpan collected = System.DateTime.Now - TimeToComplete(Index);
                // Must run before GetFizzie, which clears _Current. The +1 reports the inventory
                // count after this collection.
                GuruAnalytics.TubeRoomCollectFizzie(_Current, StoreData.InventoryCount(_Current) + 1, Mathf.Abs((int)collected.TotalMinutes));

                SoundManager.Instance.PlaySoundClip(CollectFizzieSound, 1f);
                StartCoroutine(WaitTillEndOfSound());


                // The popup is placed at the Fizz position before GetFizzie scales Fizz to zero.
                GameObject popup = Instantiate(PlusOneAnimation, Fizz.transform.position, Quaternion.identity) as GameObject;
                popup.transform.SetParent(transform);
                popup.transform.localScale = new Vector3(5,5,1);
                GetFizzie();
                // Clearing both persisted keys makes the next Start see an empty pod.
                TubeGrowthPod.ResetGrowthTubeContent(Index);
                TubeGrowthPod.ResetTimeToComplete(Index);
            }
        }
        else
        {
            _Parent.TubeUnlock.SetActive(true);
            
            foreach (PrefsText pt in _Parent.TubeUnlock.GetComponentsInChildren<PrefsText>())
                pt.UpdateText();

            // Accept buttons are matched by name prefix and are greyed out when the player can't
            // pay the price for the next tube.
            if (StoreData.InventoryCount(Currencies.Coins) < TubeUnlocks.AllPriceCoins[UnlockedTubeCount()])
            {
                List<Button> buttons = _Parent.TubeUnlock.FindComponentsInChildren<Button>();
                foreach (Button b in buttons)
                    if (b.name.StartsWith("AcceptCoin"))
                    {
                        b.interactable = false;
                        b.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                    }

            }
            if (StoreData.InventoryCount(Currencies.Bills) < TubeUnlocks.AllPriceBills[UnlockedTubeCount()])
            {
                List<Button> buttons = _Parent.TubeUnlock.FindComponentsInChildren<Button>();
                foreach (Button b in buttons)
                    if (b.name.StartsWith("AcceptGem"))
                    {
                        b.interactable = false;
                        b.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                    }
            }

            // A handler is attached only when none is present, so one pod listens at a time.
            // ProcessTube detaches itself when the dialog answers.
            if (_Parent.UnlockTubeEvent == null)
                _Parent.UnlockTubeEvent += ProcessTube;
        }
    }

    /// <summary>
    /// Applies the content's color and button sprites and turns on the fill, stream and splash. A
    /// finished pod stops the sleeping animation and the transition effect. A growing pod plays the
    /// sleeping animation and resets the multiplier to normal speed.
    /// </summary>
    private void SetGrowthPodSprites(int index)
    {
        if (_Current == null)
        {
            Fizz.GetComponent<RectTransform>().localScale = Vector3.zero;
            return;
        }

        PodHolder.SetActive(true);
        Pod.SetActive(true);
        Fizz.GetComponent<RectTransform>().localScale = Vector3.one;
        if (System.DateTime.Now > TimeToComplete(Index))
        {
            Fizz.GetComponent<Image>().sprite = _Parent.BabyFizzie;
            Fizz.GetComponent<Image>().color = _Parent.AlienColors[index];
            Fizz.GetComponent<Image>().SetNativeSize();
            FizzSleepingParticle.GetComponent<Animator>().Play("StopSleepingAnime");
            FizzSleepingParticle.GetComponent<Animator>().speed = UnityEngine.Random.Range(0.75f, 1.0f);
            TransitionFizz.IsActive = false;
        }
        else
        {
            _TimeMultiplier = 1.0f;
            Fizz.GetComponent<Image>().sprite = _Parent.BabyFizzie;
            Fizz.GetComponent<Image>().color = _Parent.AlienColors[index];
            Fizz.GetComponent<Image>().SetNativeSize();
            FizzSleepingParticle.GetComponent<Animator>().Play("SleepingAnimation");
            FizzSleepingParticle.GetComponent<Animator>().speed = UnityEngine.Random.Range(0.75f, 1.0f);
        }

        Mask.gameObject.SetActive(true);
        Mask.GetChild(0).GetComponent<Image>().color = _Parent.AlienColors[index];
        Stream.SetActive(true);
        Splash.gameObject.SetActive(true);
        StreamDetail.SetActive(true);
        SplashDetail.gameObject.SetActive(true);
        Stream.GetComponent<Image>().color = _Parent.AlienColors[index];
        Splash.GetComponent<Image>().color = _Parent.AlienColors[index];

        _FillGraphic.sprite = _Parent.Buttons[index];
        SpriteState s = _FillButton.spriteState;
        s.highlightedSprite = _Parent.ButtonsLit[index];
        s.pressedSprite = _Parent.ButtonsLit[index];
        s.disabledSprite = _Parent.Buttons[index];
        _FillButton.spriteState = s;
    }

    /// <summary>
    /// Reads the price before EnableInventory, while UnlockedTubeCount still excludes this tube.
    /// With one tube unlocked, both the charge and the analytics use price entry 1. Enabling the
    /// tube first would charge the next tube's price.
    /// </summary>
    private void ProcessTube(bool accepted, bool coin)
    {
        _Parent.UnlockTubeEvent -= ProcessTube;

        if(accepted == true)
        {
            _IsLocked = false;
            ResetTubeGraphics();

            if(coin)
            {
                StoreData.DecrementInventory(Currencies.Coins, TubeUnlocks.AllPriceCoins[UnlockedTubeCount()], false);
                GuruAnalytics.TubeRoomUnlockTube(Index + 1, TubeUnlocks.AllPriceCoins[UnlockedTubeCount()], 0);
            }
            else
            {
                StoreData.DecrementInventory(Currencies.Bills, TubeUnlocks.AllPriceBills[UnlockedTubeCount()], false);
                GuruAnalytics.TubeRoomUnlockTube(Index + 1, 0, TubeUnlocks.AllPriceBills[UnlockedTubeCount()]);
            }
            StoreData.EnableInventory(TubeUnlocks.All[Index], true);
        }
    }

    /// <summary>
    /// Charges bills from the same formula shown in the purchase panel, using _Time at the moment
    /// of confirmation.
    /// </summary>
    private void ProcessPayment(bool accepted)
    {
        _Parent.PaidUnlockEvent -= ProcessPayment;

        if(accepted == true)
        {
            StoreData.DecrementInventory(Currencies.Bills, Mathf.FloorToInt(_Time / 86400.0f * 5) + 1, false);
            TimeSpan collected = System.DateTime.Now - TimeToComplete(Index);
            GuruAnalytics.TubeRoomSpeedUpGrowth("Gems", _Current, Mathf.Abs((int)collected.TotalMinutes));

            _SpeedingUp = true;
            // Growth of 4 hours gives (4 / 2) × 5000 = 10000, so each real second removes 10000
            // seconds and 14400 s drain in about 1.4 s.
            _TimeMultiplier = ((HoursToGrowFizzie(FizzieIndex) / 2) * INSTANT_GROW_SPEED);
            // Moving the stored completion time to now lets DoneGrowing fire as soon as _Time
            // reaches zero, and also after a reload.
            SecurePersistentData.Set(POD + Index.ToString() + TIME, (System.DateTime.Now.ToString()),  true);
            ResetAllNotifications();
        }
    }

    /// <summary>
    /// Applies the same speed-up as ProcessPayment, without any charge, when the ad played.
    /// </summary>
    private void ProcessAdWatch(bool playback)
    {
        _Parent.Ads.AdPlayback -= ProcessAdWatch;

        if(playback == true)
        {
            TimeSpan collected = System.DateTime.Now - TimeToComplete(Index);
            GuruAnalytics.TubeRoomSpeedUpGrowth("Ad Watched", _Current, Mathf.Abs((int)collected.TotalMinutes));

            _SpeedingUp = true;
            _TimeMultiplier = ((HoursToGrowFizzie(FizzieIndex) / 2) * INSTANT_GROW_SPEED);
            SecurePersistentData.Set(POD + Index.ToString() + TIME, (System.DateTime.Now.ToString()), true);
            ResetAllNotifications();
        }
    }

    private void StartCollectingAnimation()
    {
    }

    /// <summary>
    /// Hides the baby image and shows the adult with the animator for FizzieIndex. The first blink
    /// comes 5 seconds later.
    /// </summary>
    public void SwapFizzieForGrown()
    {
        _IsAdult = true;
        _BlinkTimer = 5f;
        Fizz.GetComponent<Image>().enabled = false;
        FizzAdult.SetActive(true);
        FizzAdult.GetComponent<Animator>().runtimeAnimatorController = _Parent.AdultFizzies[FizzieIndex].runtimeAnimatorController;
        FizzAdult.GetComponent<Animator>().Play("DelayBeforeHappy");
        FizzAdult.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Adds the grown content to inventory, records the achievement and clears the in-memory state.
    /// The caller clears the persisted keys. Collecting also ends the tube tutorial.
    /// </summary>
    private void GetFizzie()
    {
        _IsAdult = false;
        TransitionFizz.IsActive = false;

        Fizz.GetComponent<RectTransform>().localScale = Vector3.zero;

        ResetTubeGraphics();

        StoreData.IncrementInventory(_Current, 1, true);
        Achievements.AlienGrown(Array.IndexOf(Powerups.All, _Current));
        _Current = string.Empty;
        _Time = 0;

        TubeGrowthManager.TutorialActive = false;
    }

    /// <summary>
    /// Returns the pod to its empty look: plain fill button, hidden liquid graphics, blank screen
    /// and baby image restored.
    /// </summary>
    private void ResetTubeGraphics()
    {
		_FillGraphic.sprite = _Parent.Fill;
		SpriteState s = _FillButton.spriteState;
		s.highlightedSprite = _Parent.FillLit;
		s.pressedSprite = _Parent.FillLit;
		s.disabledSprite = _Parent.Fill;
		_FillButton.spriteState = s;

		Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, 0.0f);
		Mask.gameObject.SetActive(false);
		Stream.SetActive(false);
		StreamDetail.SetActive(false);
		Splash.gameObject.SetActive(false);
		SplashDetail.gameObject.SetActive(false);	
		PodHolder.SetActive(false);
		Pod.SetActive(false);
		Screen.text = string.Empty;
        TransitionFizz.IsActive = false;
        
        Fizz.GetComponent<Image>().enabled = true;
        FizzAdult.SetActive(false);
    }

    private void ResetAllNotifications()
    {
    }

    private void CreateNotification(int index)
    {
    }

    /// <summary>
    /// Detaches itself, then reads the picker's choice. If the player has enough coins, it stores
    /// the content and completion time, derives _Time from the stored value so both agree, and then
    /// charges the coins. Otherwise nothing is stored and the pod stays empty.
    /// </summary>
    private void ProcessChoice()
    {
        _Parent.Dialog.ChoiceMade -= ProcessChoice;

        int result = _Parent.Dialog.RetrieveChoice();
        FizzieIndex = result;

        if (StoreData.InventoryCount(Currencies.Coins) >= Powerups.AllPriceCoins[result])
        {
            _Current   = Powerups.All[result];
            
            SecurePersistentData.Set(POD + Index.ToString() + CONTENT, _Current, false);
            SecurePersistentData.Set(POD + Index.ToString() + TIME, System.DateTime.Now.AddHours(HoursToGrowFizzie(result)).ToString(), false);
            _Time = (float) (TimeToComplete(Index) - System.DateTime.Now).TotalSeconds;
            SetGrowthPodSprites(result);
            CreateNotification(Index);
            StoreData.DecrementInventory(Currencies.Coins, Powerups.AllPriceCoins[result], true);
        }
        else
        {
            Debug.LogWarning("Error? Buying powerup without money.");
        }
    }

    /// <summary>
    /// Called on every frame once growth is done. The active-splash check runs the transition once,
    /// because this method hides the splash.
    /// </summary>
    private void DoneGrowing(int id)
    {
        Screen.text = "Collect!";
        Screen.text = Localization.Instance.GetText("TUBES_COLLECT");

        if (Splash.gameObject.activeSelf)
        {
            _SpeedingUp = false;
            // SetGrowthPodSprites turns the stream and splash back on, so they are hidden again
            // after it runs.
            SetGrowthPodSprites(id);
            Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, _MaskHeight);
            Stream.SetActive(false);
            StreamDetail.SetActive(false);
            Splash.gameObject.SetActive(false); 
            SplashDetail.gameObject.SetActive(false);

            StartCoroutine(HandleFizzieGrowthTransition());
        }
    }

    /// <summary>
    /// Starts the first tutorial object it finds, checking in this order: pick, pay, then the end
    /// step. The end step also marks the tutorial finished.
    /// </summary>
    private bool HandleTut()
    {
        if (GameObject.Find("PickHuddleTutorial") != null)
        {
            GameObject.Find("PickHuddleTutorial").GetComponent<TutorialGeneric>().StartTutorial();
        }
        else if (GameObject.Find("PayCrystalArrowTutorial") != null)
        {
            GameObject.Find("PayCrystalArrowTutorial").GetComponent<TutorialGeneric>().StartTutorial();
            if (GameObject.Find("PayForHuddleTutorial").GetComponent<TutorialStandard>() != null && !GameObject.Find("PayForHuddleTutorial").GetComponent<TutorialStandard>()._Activated)
                Destroy(GameObject.Find("PayForHuddleTutorial").GetComponent<TutorialStandard>());
        }
        else if (GameObject.Find("FizzieFountainEndTutorial") != null)
        {
            GameObject.Find("FizzieFountainEndTutorial").GetComponent<TutorialGeneric>().StartTutorial();
            TutorialRestrictor.FinishedTutorial();
            if (GameObject.Find("TapToCollectHuddleTutorial") != null)
                Destroy(GameObject.Find("TapToCollectHuddleTutorial"));
        }
        return false;
    }

    /// <summary>
    /// The 0.5 s delay comes first. Each wait after that lasts as long as the clip current on the
    /// animator just after Play. Collection is allowed only when the coroutine finishes.
    /// </summary>
    private IEnumerator HandleFizzieGrowthTransition()
    {
        _DoneTransitioning = false;
        TransitionFizz.IsActive = true;
        yield return new WaitForSeconds(0.5f);

        Fizz.GetComponent<Animator>().Play("BabyFadeOut");
        yield return new WaitForSeconds(Fizz.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);

        SwapFizzieForGrown();

        Fizz.GetComponent<Animator>().Play("FizzieGrowthAdultAnime");
        TransitionFizz.IsActive = false;
        yield return new WaitForSeconds(Fizz.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);
        _DoneTransitioning = true;
    }

    private IEnumerator WaitTillEndOfSound()
    {
        // The follow-up clip starts once the first collect sound has had its full length.
        yield return new WaitForSeconds(CollectFizzieSound.length);
        SoundManager.Instance.PlaySoundClip(CollectedFizzieSoundAfter, 1f);
    }
}
