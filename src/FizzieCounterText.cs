/*
 * Shows how many of one power-up the player owns, chosen by its index into Powerups.All, in a
 * child Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FizzieCounterText : MonoBehaviour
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
		_Text.text = StoreData.InventoryCount(Powerups.All[FizzieIndex]).ToString();
	}
}
