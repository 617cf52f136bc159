/*
 * Writes a coin value into a child TextMesh if one exists, otherwise into a child UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinPopUp : MonoBehaviour {
	
	private int _CoinAmount;
	
	public void SetCoinAmount(int coinValue)
	{
		if (GetComponentInChildren<TextMesh>())
		{
			GetComponentInChildren<TextMesh>().text = coinValue.ToString();
		}
		else
		{
			GetComponentInChildren<Text>().text = coinValue.ToString();
		}
	}
}
