using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the transaction between the player and the store interface aka the fizzie menu
/// Also handles the transaction between the player and the fizzie fountain where the are able
/// to purchase fizzies using bills and save dem for later
/// </summary>
public class FizzieSelectMenu : MonoBehaviour
{
    public AudioClip MenuOpenSound;
    public AudioClip MenuCloseSound;

    /// <summary>
    /// Static, so every instance shares it. PlaceFizzieInSlot sets it to the stock of the fizzie
    /// just placed.
    /// </summary>
    public static int InvOfCurrentFizzie = 0;

    //the amount of bills required to purchase one fizzie
    private int OneFizziePurchasePrice = 0;

    //the amount of bills required to purchase 3 fizzies
    private int ThreeFizziePurchasePrice = 0;

    public Text OneFizzieButton;
    public Text ThreeFizzieButton;

    private bool FizzieMenuUnlocked;

    public CustomParticleSystem bubbles;

    //Text on the confirm screen indicating how many gems the user currently has. It's green if that's enough
    //to purchase the fizzie and red if it's not
    public Text ConfirmCrystalText;

    //Text indicating how many bills the user has
    public Text CrystalAmountText;

    //Text indicating how many coins the user has
    public Text CoinAmount;
    
    //The object to switch to when the user preselects and is confirming the selection of the fizzie
    //to purchase (or if he has enough fizzies in inventory, to use next)
    public GameObject ConfirmPage;

    //An array of fizzies to use in the select screen. This array is populated with a duplicate
    //of the image associated with the fizzie the user is presently selecting
    //I have to use an array because of the way graphics work; even changing the sprite in the image object on runtime
    //won't work
    public GameObject[] ConfirmPageFizzies;

    /// <summary>
    /// The image of the fizzie present in the faddab machine
    /// </summary>
    public GameObject SelectedFizzieImage;

    //The different buttons in the menu
    public FizzieSelectMenuButton[] FizzieButtons;

    //The slots that fizzies get placed into before getting used
    public FizzieMenuSlots[] FizzieSlots;

    //The animator used to open the menu
    public Animator MenuAnimator;

    //The fizzie machine that powerups are sent into
    public AlienPowerTubeController TubeToUse;

    /// <summary>
    /// Index 0 is the buy-one button and index 1 is the buy-three button. Both are tinted in
    /// ChangeMenuState.
    /// </summary>
    public GameObject[] ConfirmButtons;

    //The lock icon which shows the user when he has to click on the arrow object to open the conveyor
    public GameObject LockIcon;

    public GameObject DownArrow;

    public GameObject SelectedFizzieInDock;

    public FizzieWindowMonitor FizzieWindow;

    /// <summary>
    /// Indexed by FizziePowerup value minus one, so the array order must match the enum order.
    /// </summary>
    public GameObject[] FizziesInSlot;

    /// <summary>
    /// The holder object for the fizzies that are inactive
    /// </summary>
    public GameObject FizzieHolder;

    public TutorialHandler TutorialObject;
    public TutorialHandler SecondTutorial;
    public TutorialHandler AfterBlockDropTutorial;
    private bool TutorialFirstOpen = true;
    public TutorialHandler FizztasticTutorial;
    public bool TutorialActive = false;

    //Whether the menu is presently the select screen, the confirm screen, or the gem purchase screen
    private FizzieMenuState _CurrentMenuState;

    //The amount of crystals (currency for the gem shop only) that the user currently has
    private int _CrystalAmount;

    //Which powerup the user currently has selected. This is used after the select screen -> confirm screen transition
    //and is used when the purchase is confirmed, by placing the selected fizzie into _SlotToUse
    private FizziePowerup SelectedPowerup = FizziePowerup.NONE;

    //Whether the user has selected a fizzie from the select screen. Once he has, he can't pick again
    private bool _HasPicked = false;

    //The slot that will use the selected fizzie
    private AlienPowerTubeSlot _SlotToUse = AlienPowerTubeSlot.NONE;

    //the name of the fizzie the user presently has selected
    private string _CurrentlySelectedFizzieName;

    private bool _IsOpen = false;

    public static FizzieSelectMenu Instance;

    public GameObject ConveyorObject;

    //First reference is for swapping, second is for the power type being used up
    private FizziePowerup FizzieToSwap;
    private AlienPowerTubeSlot FizzieTubeToSwap;

    private bool IsAtBeginning = true;

    private bool isFirstLevel = false;

    private bool Locked = false;

    public AudioClip VendingButtonPressSound;
    public AudioClip VendingBottleSound;
    public AudioClip VendingPurchaseSound;

    private GameObject FizzieInWindow;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        _IsOpen = false;
        // Cached bill count. Purchases compare prices against this value, and it is refreshed only
        // on OpenMenu and after a purchase.
        _CrystalAmount = StoreData.InventoryCount(Currencies.Bills);

        CoinAmount.text = StoreData.InventoryCount(Currencies.Coins).ToString();

        UpdateCrystalText();

        // The tutorial runs only in STANDARD mode when furthest level is exactly 5 and
        // CurrentLevel + 1 is 5, so CurrentLevel 4 matches.
        if ((GameMode.Active == GameMode.GameType.STANDARD) && (SaveManager.GetFurthestLevel() == 5) && (SaveManager.CurrentLevel + 1 == 5))
        {
            TutorialActive = true;
        }
        else
        {
            // Outside the tutorial every tutorial object is removed, so later calls find them null
            // and skip them. Each one is checked because the reference may be unassigned.
            if (TutorialObject != null)
            {
                Destroy(TutorialObject.gameObject);
            }
            if (SecondTutorial != null)
            {
                Destroy(SecondTutorial.gameObject);
            }

            if (AfterBlockDropTutorial != null)
            {
                Destroy(AfterBlockDropTutorial.gameObject);
            }

            if (FizztasticTutorial != null)
            {
                Destroy(FizztasticTutorial.gameObject);
            }
        }

        // There are three outcomes. Furthest level 5 while playing another level removes the menu
        // and marks it Locked. Furthest level 5 on level 5, or anything past 5, keeps the menu.
        // Below 5 the menu is removed.
        if (SaveManager.GetFurthestLevel() == 5 && SaveManager.CurrentLevel + 1 != 5)
        {
            Locked = true;
            DestroyImmediate(SelectedFizzieInDock);
            DestroyImmediate(gameObject);
        }
        else if (SaveManager.GetFurthestLevel() >= 5) //If you are in or past first puzzle completed
        {
            // Powerups are switched on for this session (the argument only says not to save), and
            // OpenMenu only opens the menu while StoreData reports them enabled.
            StoreData.EnablePowerups(false);
            //if our fizzie menu is unlocked
            if (!isFirstLevel)
            {
                LockIcon.SetActive(false);
                DownArrow.SetActive(true);
            }
        }
        else
        {
            DestroyImmediate(SelectedFizzieInDock);
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// The user just selected a fizzie from the select screen and we have filled in the values required to move to
    /// the confirm screen. Happens when the user selects the fizzie, and the preview image gets changed to the appropriate fizzie
    /// </summary>
    /// <param name="FizziePowerupToPurchase">The fizzie powerup that the fizzie icon the user just selected corresponds to</param>
    /// <param name="SpriteToPlaceInConfirmPage">The sprite the user just selected; we pass it in so we can crop out the transparency</param>
    /// <param name="slot">The tube that the user selected to place the fizzie in</param>
    /// <param name="fizzieName">The name of the fizzie the user selected</param>
    /// <param name="PriceOne">How much it costs to buy one fizzie</param>
    /// <param name="PriceThree">How much it costs to buy three fizzies</param>
    public void SelectFizzie(FizziePowerup FizziePowerupToPurchase, Image SpriteToPlaceInConfirmPage, AlienPowerTubeSlot slot, string fizzieName, int PriceOne, int PriceThree)
    {
        // Only one fizzie can be picked per opening. OpenMenu clears _HasPicked, and placing or
        // closing sets it.
        if (!_HasPicked)
        {
            // Only the select screen moves on to confirm, so a second tap while confirming changes
            // nothing.
            if (_CurrentMenuState != FizzieMenuState.SELECT_SCREEN) //prevent selecting two fizzies at once
            {
                return;
            }
            OneFizzieButton.text = PriceOne.ToString();
            ThreeFizzieButton.text = PriceThree.ToString();

            OneFizziePurchasePrice = PriceOne;
            ThreeFizziePurchasePrice = PriceThree;


            //set your local variables to the necessary values
            _CurrentlySelectedFizzieName = fizzieName;
            _SlotToUse = slot;

            // The prices must be stored before this call, because the transition tints the buy
            // buttons by comparing those prices with the cached bills.
            ChangeMenuState(FizzieMenuState.CONFIRM_SCREEN);
            SelectedPowerup = FizziePowerupToPurchase;

            //We have to set the fizzie in each of the confirm and "don't have enough" confirm images because this image is
            //cropped so much that it's a pain that it changes it for us.
            for (int i = 0; i < ConfirmPageFizzies.Length; ++i)
            {
                // Every Image under each confirm fizzie gets the sprite, including nested ones.
                Image[] children = ConfirmPageFizzies[i].GetComponentsInChildren<Image>();
                foreach (Image child in children)
                {
                    child.sprite = SpriteToPlaceInConfirmPage.sprite;
                }
            }    
        }

    }

	/// <summary>
    /// Handles when the menu changes states, which swaps the respective menu object to active or inactive based on what just happened
	/// </summary>
	/// <param name="NewState">New state to change into</param>
    public void ChangeMenuState(FizzieMenuState NewState)
    {
        // Only select→confirm (show the page and tint the buttons) and confirm→select (hide the
        // page) have effects. Every other pair just records the new state.
        switch (_CurrentMenuState) //determine which state we were in
        {
            case FizzieMenuState.SELECT_SCREEN: //if we were in the select screen
                switch (NewState) //follow up with if we are now going to the confirm screen
                {
                    case FizzieMenuState.CONFIRM_SCREEN:
                    ConfirmPage.SetActive(true);
					//Set the confirm buttons color to grey if we don't have enough currency otherwise make it white
                    if (_CrystalAmount < OneFizziePurchasePrice)
                    {
                        // The grey tint is only visual. PurchaseFizzie checks the amount again.
                        ConfirmButtons[0].GetComponent<Image>().color = Color.grey;
                    }
                    else
                    {
                        ConfirmButtons[0].GetComponent<Image>().color = Color.white;
                    }
                    if (_CrystalAmount < ThreeFizziePurchasePrice)
                    {
                        ConfirmButtons[1].GetComponent<Image>().color = Color.grey;
                    }
                    else
                    {
                       ConfirmButtons[1].GetComponent<Image>().color = Color.white;
                    }
                    break;
                }
                break;
            
            case FizzieMenuState.CONFIRM_SCREEN: //if we were in the confirm screen
                switch (NewState) //follow up with if we are now going back to the select menu
                {
                    case FizzieMenuState.SELECT_SCREEN:
                        ConfirmPage.SetActive(false);
                        break;

                    case FizzieMenuState.GEM_PURCHASE_SCREEN: //follow up with if we are now going to the gem purchase screen
                    break;
                }
                break;

            case FizzieMenuState.GEM_PURCHASE_SCREEN: //if we were in the gem purchase screen
                break;
        }
        // The new state is always recorded, even for transitions with no effect.
        _CurrentMenuState = NewState;
    }

    /// <summary>
    /// Opens the actual menu up
    /// </summary>
    public void OpenMenu()
    {
        // Locked is set in Awake when the menu was removed for this level.
        if(Locked)
        {
            return;
        }
        // During the tutorial the menu opens only the first time. ExitFizzieMenu clears
        // TutorialFirstOpen.
        if (isFirstLevel || (TutorialActive && !TutorialFirstOpen))
        {
            return; //no menu in first level
        }

        // Everything below runs only while powerups are enabled.
        if (StoreData.IsPowerupsEnabled())
        {
            //make sure we pause the game and play our stinger sound
            SoundManager.Instance.PauseAllSound();
            SoundManager.Instance.PlaySoundIndefinetly(MenuOpenSound);
            _IsOpen = true;
            // When NoMoreSticking is set, _IsOpen is already true but nothing is shown and the
            // game is not paused.
            if (UseAllBlocksLevelOver.NoMoreSticking)
            {
                return;
            }
            // Cleared so that one fizzie can be picked during this opening.
            _HasPicked = false;
    
            //update in case the user purchased stuff outside of the gem shop
            _CrystalAmount = StoreData.InventoryCount(Currencies.Bills);
            UpdateCrystalText();

            //we are down, so enable it
            if (this != null)
            {
                // The check above relies on Unity's equality override, which reports a destroyed
                // component as null.
                gameObject.SetActive(true);

                MenuAnimator.Play("FizzieMenuOpen");
                GamePause.instance.Pause();
            }
        }
    }
    
    /// <summary>
    /// Closes the menu up
    /// </summary>
    public void ExitFizzieMenu()
    {
        // On the first tutorial opening the menu cannot close until a fizzie has been picked.
        if (TutorialActive && (!_HasPicked && TutorialFirstOpen))
        {
            return; //can't close until you scan the fizzie
        }

        //start the 2nd tutorial 
        if (TutorialActive && GameObject.Find("SecondTutorial") != null)
        {
            // GameObject.Find returns only active objects whose name matches exactly
            // "SecondTutorial".
            GameObject.Find("SecondTutorial").GetComponent<TutorialActivate>().Activate();
        }

        //make sure we get to animate the conveyor
        if (!ConveyorObject.activeSelf)
        {
            ConveyorObject.SetActive(true);
        }

        //allow the sound to continue and play our stinger sound
        SoundManager.Instance.ResumeAllSound();
        SoundManager.Instance.PlaySoundClip(MenuCloseSound, 1f);

        _IsOpen = false;
        // Set so that any selection is ignored until OpenMenu clears it again.
        _HasPicked = true;
        MenuAnimator.Play("FizzieMenuClose");
        GamePause.instance.Unpause();
        // After the first close, purchases are reported to analytics as not at the beginning.
        IsAtBeginning = false;
        // Once cleared, OpenMenu refuses to reopen the menu while the tutorial is active.
        TutorialFirstOpen = false;
    }

    /// <summary>
	/// Indicates the user wants to cancel the purchase; from the confirm page, we back to the select page
	/// </summary>
    public void ExitConfirmPage()
    {
        ChangeMenuState(FizzieMenuState.SELECT_SCREEN);
    }

    /// <summary>
    /// Indicates the user wants to move the fizzie into the active slot
    /// </summary>
    /// <param name="FizzieToPlaceIntoSlot">The fizzie that the user has selected to place into the slot</param>
    public void PlaceFizzieInSlot(FizziePowerup FizzieToPlaceIntoSlot, AlienPowerTubeSlot slotToUse)
    {
        // Only one placement is allowed per opening. Purchase and selection paths both end up
        // here.
        if (!_HasPicked)
        {
            //mark that we have selected a fizzie, so we can't scan the bottle again
            //and indicate which fizzie the tube leads to
            SoundManager.Instance.PlaySoundClip(VendingButtonPressSound, 1f);
            
            _HasPicked = true;
            if (TutorialObject != null)
            {
                TutorialObject.HideTutorial();
            }

            if (FizzieWindow.PlaceFizzie())
            {
                TubeToUse.SelectPower(slotToUse, FizzieToPlaceIntoSlot);

                //find the fizzie in the other menu and copy it's image to the faddab machine
                //all previous fizzies are moved back to the holder and hidden
                foreach (GameObject g in FizziesInSlot)
                {
                    g.transform.SetParent(FizzieHolder.transform);
                    g.SetActive(false);
                }

                // FizziePowerup value minus one indexes FizziesInSlot. For example, value 3 picks
                // element 2.
                GameObject FizzieToPlace = FizziesInSlot[(int)FizzieToPlaceIntoSlot - 1];
                FizzieToPlace.transform.SetParent(SelectedFizzieImage.transform); ;
                // Centred in the new parent in x and y, with its own z kept.
                FizzieToPlace.transform.localPosition = new Vector3(0, 0, FizzieToPlace.transform.localPosition.z);
                FizzieToPlace.SetActive(true);
                FizzieInWindow = FizzieToPlace;

                SelectedFizzieImage.SetActive(true);
                // This is read after any purchase has been added, so buying three with none in
                // stock records 3.
                InvOfCurrentFizzie = (StoreData.InventoryCount(Powerups.All[(int)FizzieToPlaceIntoSlot-1]));
                // The arrow stays hidden while a fizzie is docked. UseFizzie shows it again when
                // stock runs out.
                DownArrow.SetActive(false);
            }
            else
            {
                FizzieToSwap = FizzieToPlaceIntoSlot;
                FizzieTubeToSwap = slotToUse;
            }
        }
    }

    /// <summary>
    /// Indicates whether to open the menu or close the menu
    /// </summary>
    public void HitArrow()
    {
        // During the tutorial the arrow does nothing, and closing goes straight through
        // ExitFizzieMenu.
        if (TutorialActive)
        {
            return;
        }
        if (_IsOpen)
        {
            ExitFizzieMenu();
        }
        else
        {
            OpenMenu();
        }
    }

    public void ReturnFizzieBack()
    {
            SelectedFizzieImage.SetActive(true);
    }

    public void SwitchFizzie()
    {
        // Uses the values that only PlaceFizzieInSlot stores. Unlike that method, it leaves
        // FizzieInWindow and InvOfCurrentFizzie unchanged.
        TubeToUse.SelectPower(FizzieTubeToSwap, FizzieToSwap);

        //find the fizzie in the other menu and copy it's image to the faddab machine
        //all previous fizzies are moved back to the holder and hidden
        foreach (GameObject g in FizziesInSlot)
        {
            g.transform.SetParent(FizzieHolder.transform);
            g.SetActive(false);
        }

        GameObject FizzieToPlace = FizziesInSlot[(int)FizzieToSwap - 1];
        FizzieToPlace.transform.SetParent(SelectedFizzieImage.transform); ;
        FizzieToPlace.transform.localPosition = new Vector3(0, 0, FizzieToPlace.transform.localPosition.z);
        FizzieToPlace.SetActive(true);

        SelectedFizzieImage.SetActive(true);
        DownArrow.SetActive(false);
    }

    /// <summary>
    /// Updates both the text on the store menu and the confirm menu with the respective currency the user has
    /// </summary>
    private void UpdateCrystalText()
    {
        CrystalAmountText.text = _CrystalAmount.ToString();
        ConfirmCrystalText.text = _CrystalAmount.ToString();
    }

    /// <summary>
    /// The user has confirmed that he wants to purchase the fizzie, so we add inventory for the fizzie if he has the available currency
    /// </summary>
    /// <param name="AmountOfFizziesToBuy">How many fizzies the user wants to buy</param>
    public void PurchaseFizzie(int AmountOfFizziesToBuy)
    {
        bool fizzieWasPurchased = false;
        // SelectedPowerup must already be set by SelectFizzie, since its value minus one indexes
        // Powerups.All.
        string powerUpToPurchase = (Powerups.All[(int) SelectedPowerup - 1]);
        // Only amounts 1 and 3 buy anything. Any other amount does nothing.
        if (AmountOfFizziesToBuy == 1)
        {
            // Compared against the cached _CrystalAmount, not a fresh read from the store.
            if (_CrystalAmount >= OneFizziePurchasePrice)
            {
                SoundManager.Instance.PlaySoundClip(VendingPurchaseSound, 1f);
                StoreData.IncrementInventory(powerUpToPurchase, 1, true);
                StoreData.DecrementInventory(Currencies.Bills, OneFizziePurchasePrice, true);
                fizzieWasPurchased = true;
            }
        }
        else if (AmountOfFizziesToBuy == 3 && _CrystalAmount >= ThreeFizziePurchasePrice)
        {
            SoundManager.Instance.PlaySoundClip(VendingPurchaseSound, 1f);
            StoreData.IncrementInventory(powerUpToPurchase, 3, true);
            StoreData.DecrementInventory(Currencies.Bills, ThreeFizziePurchasePrice, true);
            fizzieWasPurchased = true;
        }

        if (fizzieWasPurchased)
        {
            // Re-read from the store after the deduction. For example, 20 bills minus a price of
            // 12 shows 8.
            _CrystalAmount = StoreData.InventoryCount(Currencies.Bills);
            GuruAnalytics.PurchaseFizzie(_CurrentlySelectedFizzieName, AmountOfFizziesToBuy, IsAtBeginning, _CrystalAmount);
            UpdateCrystalText();
            // FizzieButtons must hold at least 8 entries, or this throws.
            for (int i = 0; i < 8; i++)
            {
                FizzieButtons[i].UpdateInventory();
            }
            // The screen returns to select before placing, so the confirm page is hidden first.
            ChangeMenuState(FizzieMenuState.SELECT_SCREEN);
            
            // Uses the slot stored by SelectFizzie. It does nothing if a fizzie was already picked
            // during this opening.
            PlaceFizzieInSlot(SelectedPowerup, _SlotToUse);                                             
        }
    }

    /// <summary>
    /// Used when the user wants to use the fizzie he has selected. This accomplishes the following: Decrements inventory of fizzies, moves the next
    /// fizzie from inventory to the active slot, and gives the direction to the fizzie to tell the tube it is to lead to
    /// </summary>
    /// <param name="PowerupToUse">The type of fizzie the user uses</param>
    public void UseFizzie(FizziePowerup PowerupToUse, int SlotNum)
    {
        // During the tutorial no stock is spent. The IsPlaying check keeps the Fizztastic tutorial
        // from restarting.
        if (TutorialActive)
        {
            if (FizztasticTutorial != null && !FizztasticTutorial.IsPlaying)
            {
                FizztasticTutorial.StartTutorial();
                bubbles.StopBubbles();
            }
            return;
        }
        //use one up
        string powerUpToPurchase = (Powerups.All[(int)PowerupToUse - 1]);
        // The stock is not checked before the decrement.
        StoreData.DecrementInventory(powerUpToPurchase, 1, true);

        //update the inventory of the one we're using
        for (int i = 0; i < 8; i++)
        {
            FizzieButtons[i].UpdateInventory();
        }

        //generate a new fizzie in the slot if we have more available
        int InvLeft = StoreData.InventoryCount(Powerups.All[(int)PowerupToUse - 1]);
        if (InvLeft <= 0)
        {
            DownArrow.SetActive(true);
            bubbles.StopBubbles();
        }
        else
        {
            FizzieWindow.PlaceNextFizzie();
        }
    }

    public void BlockDropTut()
    {
        // Null outside the tutorial, because Awake destroyed it. The IsPlaying check prevents a
        // restart.
        if (AfterBlockDropTutorial != null && !AfterBlockDropTutorial.IsPlaying)
        {
            AfterBlockDropTutorial.StartTutorial();
        }
    }

    public void StartFizzieTut()
    {
        if (TutorialObject != null)
        {
            TutorialObject.StartTutorial();
        }
    }

}
