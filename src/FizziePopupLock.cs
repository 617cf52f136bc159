/*
 * At start, shows a lock over a power-up entry unless its ".unlocked" inventory flag is set; while
 * locked, the icon and price buttons are disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FizziePopupLock : MonoBehaviour
{
	public FizziePriceText PriceText;
	
	public Button Icon;
	public Button Price;
	public Image Lock;
	
	private void Start()
	{
		// The power-up index is read from the price button's FizziePriceText, so that component
		// must be on the Price object.
		var index = Price.GetComponent<FizziePriceText>().FizzieIndex;
		string fizzie = Powerups.All[index];

		if (StoreData.IsInventoryEnabled(fizzie + ".unlocked"))
		{
			Lock.enabled = false;
		}
		else
		{
			Lock.enabled = true;
			Price.enabled = false;
			Icon.enabled = false;
		}
	}
}
