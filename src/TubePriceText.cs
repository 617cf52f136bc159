/*
 * When enabled, shows the price of the next tube unlock on a coin or bill button, and dims and
 * disables the button if the player can't afford it. The price index is the count of unlocked
 * tubes, so with 2 unlocked the button shows entry 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class TubePriceText : MonoBehaviour
{
    public bool Coin;
    private int _TubeCount;

    void OnEnable()
    {
        _TubeCount = TubeGrowthPod.UnlockedTubeCount();

        if (Coin)
        {
            // The coin option is removed once four or more tubes are unlocked.
            if (_TubeCount >= 4)
                Destroy(gameObject);
            else
            {
                GetComponentInChildren<Text>().text = TubeUnlocks.AllPriceCoins[_TubeCount].ToString();
                if (StoreData.InventoryCount(Currencies.Coins) < TubeUnlocks.AllPriceCoins[_TubeCount])
                {
                    GetComponent<Button>().interactable = false;
                    // Multiplying white by 0.75 darkens the button as a disabled cue.
                    GetComponent<Image>().color = Color.white * 0.75f;
                }
                else
                {
                    GetComponent<Button>().interactable = true;
                    GetComponent<Image>().color = Color.white;
                }
            }
        }
        else
        {
            GetComponentInChildren<Text>().text = TubeUnlocks.AllPriceBills[_TubeCount].ToString();
            if (StoreData.InventoryCount(Currencies.Bills) < TubeUnlocks.AllPriceBills[_TubeCount])
            {
                GetComponent<Button>().interactable = false;
                GetComponent<Image>().color = Color.white * 0.75f;
            }
            else
            {
                GetComponent<Button>().interactable = true;
                GetComponent<Image>().color = Color.white;
            }
        }
    }
}
