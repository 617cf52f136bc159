using UnityEngine;
using UnityEngine.UI;

//Handles the buttons in the select page part of the store. Ideally this would be straight out of the box, but it has to do calculations
//as to whether this particular thing is unlocked
public class FizzieSelectMenuButton : MonoBehaviour
{
    /// <summary>
    /// Appended to the powerup name to form the stored unlock flag.
    /// </summary>
    private const string UNLOCKEDKEY = ".unlocked";

    //Reference to the menu we are a part of
    private FizzieSelectMenu _FizzieMenu;

    private int _InventoryCount;

    //The text on the button of how much inventory we have
    private Text _InvText;

    //The unlock key that is associated with whether this object has been unlocked. Compared to the value obtained
    //from SaveManager any time we need to check if this is unlocked
    public LevelUnlocks LevelPowerIsUnlocked;

    //The type of Fizzie that this button represents
    public FizziePowerup ButtonsFizziePowerup;

    //The fizzie the user has selected, will become the object that gets placed into the window in the eventual animations
    public Image FizzieImage;

    //The price of one of this particular Fizzie
    public int PriceForOne;

    //The price of three of this particular Fizzie
    public int PriceForThree;

    //Id for which fizzie machine (1 of 3 on the left) this fizzie belongs to
    public AlienPowerTubeSlot Powerup;

    //The name of the fizzie this is
    public string FizzieName;

    //Image indicating to the user that this fizzie type has not yet been unlocked
    public Image LockedImage;

    public Image PlusSign;

    //Whether this one, in specific, has been unlocked
    private bool _Unlocked = true;


    public void Start()
    {
        //Catches design errors where the button isn't placed under the menu
        if (transform.parent.GetComponent<FizzieSelectMenu>())
        {
            _FizzieMenu = transform.parent.GetComponent<FizzieSelectMenu>();
        }
        else
        {
            Debug.Log("WARNING: Fizzie select menu button needs to be a child of the fizzie menu");
        }

        _InvText = gameObject.GetComponentInChildren<Text>();
        string powerUpToPurchase = (Powerups.All[(int)ButtonsFizziePowerup - 1]);

        if (_FizzieMenu.TutorialActive)
        {
            // In the tutorial, only the fizzie named exactly "Huddle Up" stays unlocked.
            if (FizzieName != "Huddle Up")
            {
                _Unlocked = false;
                LockedImage.gameObject.SetActive(true);
            }
        }
        else
        {
            // The stored flag is checked first. Otherwise a furthest level strictly greater than
            // LevelPowerIsUnlocked unlocks the button: 10 unlocks at 11. The flag is then saved so
            // the unlock persists.
            _Unlocked = StoreData.IsInventoryEnabled(powerUpToPurchase + UNLOCKEDKEY);
            if (!_Unlocked)
            {
                if (SaveManager.GetFurthestLevel() > (int)LevelPowerIsUnlocked)
                { 
                    _Unlocked = true;
                    StoreData.EnableInventory(powerUpToPurchase + UNLOCKEDKEY, true);
                }
                else
                {
                    LockedImage.gameObject.SetActive(true);
                    // Locked buttons skip the inventory read.
                    return;
                }
            }
        }

        UpdateInventory();
    }

    public void UpdateInventory()
    {
        // In the tutorial the store is not read, and the text always shows "1".
        if (_FizzieMenu.TutorialActive)
        {
            UpdateInvText();
            return;
        }

        string powerUpToPurchase = string.Empty;
        powerUpToPurchase = (Powerups.All[(int)ButtonsFizziePowerup-1]);

        if (powerUpToPurchase == string.Empty)
        {
            Debug.Log("ERROR: chosen powerup in object " + gameObject.name + "is not set");
            return;
        }

        _InventoryCount = StoreData.InventoryCount(powerUpToPurchase);
        UpdateInvText();
    }


    private void UpdateInvText()
    {
        if (!_Unlocked)
        {
            _InvText.text = string.Empty;
            return;
        }

        if (_FizzieMenu.TutorialActive)
        {
            _InvText.text = "1";
            return;
        }

        string inventoryText = string.Empty;

        if (_InventoryCount > 0)
        {
            
            // Pads the count to two digits: 7 shows "07" and 12 shows "12".
            if (_InventoryCount < 10)
            {
                inventoryText += "0";
            }
            _InvText.text = inventoryText + _InventoryCount.ToString();
            PlusSign.gameObject.SetActive(false);
        }
        else
        {
            // At zero or below the count is blank and the plus sign invites a purchase.
            _InvText.text = string.Empty;
            PlusSign.gameObject.SetActive(true);
        }
    }

    public void SelectButton()
    {
        if (_Unlocked)
        {
            if (_FizzieMenu.TutorialActive)
            {
                // In the tutorial _InventoryCount stays 0, so the SelectFizzie call below also
                // runs. It is ignored because placing has already set _HasPicked.
                _FizzieMenu.PlaceFizzieInSlot(ButtonsFizziePowerup, Powerup);
            }

            // Stock on hand skips the purchase. Otherwise the confirm page opens with this
            // button's prices.
            if ((_InventoryCount > 0))
            {
                _FizzieMenu.PlaceFizzieInSlot(ButtonsFizziePowerup, Powerup);
            }
            else
            {
                _FizzieMenu.SelectFizzie(ButtonsFizziePowerup, FizzieImage, Powerup, FizzieName, PriceForOne, PriceForThree);
            }
        }
    }
}
