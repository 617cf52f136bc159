/*
 * Offers extra bottle blocks at the end of a level, bought either with 5 Bills or by watching an
 * ad. The menu button fades in and out, and opening the menu pauses the game and notifies
 * LevelShared. Either purchase path spawns the bottles, tells the conveyor and the level, then
 * closes the menu and hides the button.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class BottlePurchaseMenu : MonoBehaviour
{

    /// <summary>
    /// Because it is static, it stays set for every instance once any purchase spawns bottles.
    /// </summary>
    public static bool Purchased = false;

    Animator _Animator;
    public UseAllBlocksLevelOver LevelShared;
    int _BottleCost = 5;

    public Conveyor ConveyorObject;
    public GameObject BottlePrefab2x3;
    public GameObject BottlePrefab2x2;

    public Transform BlockHolderTransform;

    public Text CrystalAmount;
    public Button CrystalPurchasingButton;
    public Button AdWatchingButton;

    public bool Opened;

    public AudioClip PurchaseSound;

    void Start()
    {
        _Animator = GetComponent<Animator>();
        CrystalAmount.text = StoreData.InventoryCount(Currencies.Bills).ToString();
    }

    public void ShowMenuButton()
    {
        Opened = true;
        gameObject.SetActive(true);
        _Animator.Play("FadeButtonIn");
    }

    public void HideMenuButton()
    {
        // Plays the fade-out only when the button was shown, so repeated calls do not restart it.
        if (Opened)
        {
            Opened = false;
            _Animator.Play("FadeButtonOut");
        }
    }

    public void OpenMenu()
    {
        // Ignores the tap while the button is fading out.
        if (_Animator.GetCurrentAnimatorStateInfo(0).IsName("FadeButtonOut"))
        {
            return;
        }

        //Disable the crystal purchase if the player doesn't have enough crystals
        if (StoreData.InventoryCount(Currencies.Bills) < _BottleCost)
        {
            CrystalPurchasingButton.interactable = false;
            // Greys the second Image found under the button, which depends on the button's child
            // layout.
            CrystalPurchasingButton.GetComponentsInChildren<Image>()[1].color = Color.grey;
        }
        else
        {
            CrystalPurchasingButton.interactable = true;
        }

        if (Advertiser.CanShowAd())
        {
            AdWatchingButton.interactable = true;
        } else
        {
            AdWatchingButton.interactable = false;
        }

        _Animator.Play("BottleMenu-OpenMenu");

        // CloseMenu undoes this pause, and every purchase path calls CloseMenu.
        SingletonBehaviour<GamePause>.instance.Pause();
        LevelShared.OpenedEndBottleMenu();
    }

    public void CloseMenu()
    {
        _Animator.Play("BottleMenu-CloseMenu");
        // for now just unpause
        SingletonBehaviour<GamePause>.instance.Unpause();
        LevelShared.ClosedEndBottleMenu();
    }

    public void SpawnAdditionalBottles()
    {
        Purchased = true;

        //Bottles come with the basket
        var block = Instantiate(BottlePrefab2x3) as GameObject;
        // Three bottles are spawned under BlockHolderTransform, two 2x3 and one 2x2, each with
        // order -1.
        block.transform.parent = BlockHolderTransform;
        block.GetComponent<BlockBody>().order = -1;

        block = Instantiate(BottlePrefab2x3) as GameObject;
        block.transform.parent = BlockHolderTransform;
        block.GetComponent<BlockBody>().order = -1;

        block = Instantiate(BottlePrefab2x2) as GameObject;
        block.transform.parent = BlockHolderTransform;
        block.GetComponent<BlockBody>().order = -1;

        ConveyorObject.AddNewBottles();

        LevelShared.PurchasedBottles();

        CloseMenu();
        HideMenuButton();
    }

    void UpdateCrystalCount()
    {
        CrystalAmount.text = StoreData.InventoryCount(Currencies.Bills).ToString();
    }

    public void PurchaseWithCrystrals()
    {
        // Spawns the bottles before taking the 5 Bills, then refreshes the label and saves the
        // inventory.
        if (StoreData.InventoryCount(Currencies.Bills) >= _BottleCost)
        {
            SoundManager.Instance.PlaySoundClip(PurchaseSound, 1f);
            SpawnAdditionalBottles();
            StoreData.DecrementInventory(Currencies.Bills, _BottleCost, true);
            UpdateCrystalCount();
            StoreData.SaveInventory();
            GuruAnalytics.BuyBlocks("Crystals");
        }
    }

    public void ShowAd()
    {
        // Nothing happens when no ad is ready.
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
            GuruAnalytics.BuyBlocks("Watched Ad");
            SpawnAdditionalBottles();
        }
    }

}
