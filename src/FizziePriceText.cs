/*
 * Shows a power-up's coin price. It enables both this button and the parent button, or greys them
 * out, depending on whether the player holds enough coins. ResetText can be called again after the
 * balance changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FizziePriceText : MonoBehaviour
{
	public int FizzieIndex;
	
	private Text _Text;
	
	private void Awake()
	{
		_Text = GetComponentInChildren<Text>();
		ResetText();
	}
	
	public void ResetText()
	{
		_Text.text = Powerups.AllPriceCoins[FizzieIndex].ToString();

		// With a price of 50, holding 30 coins disables both buttons. Holding exactly 50 is
		// enough, since the test is strictly less than.
		if (StoreData.InventoryCount(Currencies.Coins) < Powerups.AllPriceCoins[FizzieIndex])
		{
			GetComponent<Button>().interactable = false;
			transform.parent.GetComponent<Button>().interactable = false;
			// Multiplying white by 0.75 also lowers alpha, so the disabled image is dimmer and
			// partly transparent.
			GetComponent<Image>().color = Color.white * .75f;
		}
		else
		{
			GetComponent<Button>().interactable = true;
			transform.parent.GetComponent<Button>().interactable = true;
			GetComponent<Image>().color = Color.white;
		}
	}
}
