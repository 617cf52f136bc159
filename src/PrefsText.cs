/*
 * Formats one saved total (stars, coins or bills) into a Text. It refreshes on Awake, on each
 * enable and whenever UpdateText is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefsText : MonoBehaviour
{
	public enum Data
	{
		Stars,
		Coins,
		Bills,
	}
	
	public Data DataToDisplay;
	
	[SerializeField] private Text m_text;
	[SerializeField] private string m_format = "{0}";
	
	private void Awake()
	{
		if (null == m_text)
		{
			m_text = GetComponent<Text>();
		}
		SetText();
	}

	private void OnEnable()
	{
		SetText();
	}
	
	private void SetText()
	{
		// Awake leaves this null if no Text is assigned or found on the object; in that case
		// nothing is shown.
		if (m_text == null)
		{
			return;
		}
		
		switch (DataToDisplay)
		{
		case Data.Stars:
			m_text.text = string.Format(m_format, SaveManager.GetTotalStars());
			// In TIME mode, the star display shows total trophies instead of stars.
			if (GameMode.Active == GameMode.GameType.TIME)
			{
				m_text.text = string.Format(m_format, SaveManager.GetTotalTrophies());
			}
			break;
		case Data.Coins:
			m_text.text = string.Format(m_format, StoreData.InventoryCount(Currencies.Coins));
			break;
		// Any value outside the enum falls through to bills.
		default:
		case Data.Bills:
			m_text.text = string.Format(m_format, StoreData.InventoryCount(Currencies.Bills));
			break;
		}
	}

	public void UpdateText()
	{
		SetText();
	}
}
