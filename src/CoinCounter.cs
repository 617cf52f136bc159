/*
 * Drives an animated six-digit coin total. Start shows the stored coin count minus any coins just
 * saved, AddCoins raises the target, and Update steps the shown value toward that target each
 * frame, padding it with zeros. A Fire1 press speeds up counting and shortens the star and Fizzie
 * delays exposed to other code. SaveCoinTotalToAddToStore writes coins to the store, capped at
 * 999999.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinCounter : MonoBehaviour 
{
	private Text _TotalText;

	private float _CurrentCoinAmount;
	private float _TargetCoinAmount; 

	private float _StarDelayTimer = 0.5f;
	public float StarDelayTimer {get {return _StarDelayTimer;}}

	private float _FizzieDelayTimer = 0.3f;
	public float FizzieDelayTimer {get {return _FizzieDelayTimer;}}

	private float _CoinCountingSpeed = 3.5f;
	private int _MaxTotal = 999999;

	private int _StartingCoinValue;

	[SerializeField]
	public AudioSource CoinCollectSound;

	private int JustSavedCoins;
	// Use this for initialization
	void Start () 
	{
		// If SaveCoinTotalToAddToStore ran before Start, the display begins at the old total. For
		// example, 500 stored after saving 120 starts the display at 380, which then counts up.
		_StartingCoinValue = StoreData.InventoryCount(Currencies.Coins) - JustSavedCoins;
		_TotalText = gameObject.GetComponentInChildren<Text>();

		SetCoins(_StartingCoinValue);
		UpdateCoinsText();
	}
	
	// Update is called once per frame
	void Update () 
	{
		CheckIfSkip();

		if(_CurrentCoinAmount != _TargetCoinAmount)
		{
			// The shown value rises by 3.5 per frame, or 4.5 after a skip, and UpdateCoinsText
			// clamps any overshoot back to the target. Going from 10 toward 12 gives 13.5, which
			// is clamped to 12.
			_CurrentCoinAmount+= _CoinCountingSpeed;
			UpdateCoinsText();
		}
	}
	
	public	void AddCoins(int amountToAdd)
	{
		_TargetCoinAmount += amountToAdd;
	}
	
	public	void SetCoins(int amountToSetTo)
	{
		_TargetCoinAmount  = amountToSetTo;
		_CurrentCoinAmount = amountToSetTo;
		
		// This writes the raw number without padding; the padded form appears the next time
		// UpdateCoinsText runs.
		_TotalText.text = amountToSetTo.ToString();
	}
	
	public void UpdateCoinsText()
	{
		string CoinString = string.Empty;
		
		if(_CurrentCoinAmount > _MaxTotal)
			_CurrentCoinAmount = _MaxTotal;
		
		if(_CurrentCoinAmount > _TargetCoinAmount)
			_CurrentCoinAmount = _TargetCoinAmount;
		
		// Pads the value by digit count: 42 becomes 000042, and any value of 10000 or more is
		// shown with no padding.
		if(_CurrentCoinAmount < 10)
		{
			CoinString += "00000" + ((int)_CurrentCoinAmount).ToString();
		}
		else if(_CurrentCoinAmount < 100)
		{
			CoinString += "0000" + ((int)_CurrentCoinAmount).ToString();
		}
		else if(_CurrentCoinAmount < 1000)
		{
			CoinString += "000" + ((int)_CurrentCoinAmount).ToString();
		}
		else if(_CurrentCoinAmount < 10000)
		{
			CoinString += "00" +((int)_CurrentCoinAmount).ToString();
		}
		else
		{
			CoinString += ((int)_CurrentCoinAmount).ToString();
		}
		
		
			_TotalText.text = CoinString;
	}
	
	void CheckIfSkip()
	{
		if(Input.GetButtonDown("Fire1"))
		{
			// These faster timings are never reset inside this class.
			_StarDelayTimer = 0.05f;
			_FizzieDelayTimer = 0.05f;
			_CoinCountingSpeed = 4.5f;
		}
	}
	
	public void SaveCoinTotalToAddToStore(int amount)
	{
		// Caps the store at 999999. With 999000 held, adding 5000 saves only 999, and
		// JustSavedCoins keeps the 999 saved.
		if(StoreData.InventoryCount(Currencies.Coins) + amount > _MaxTotal)
		{
			amount = _MaxTotal - StoreData.InventoryCount(Currencies.Coins);
		}
		JustSavedCoins = amount;
		StoreData.IncrementInventory(Currencies.Coins, amount, true);
	}
}
