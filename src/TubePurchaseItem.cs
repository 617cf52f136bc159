/*
 * On top of the base checks, the button stays enabled only while PlayerPrefs holds a positive
 * count under "power/" plus itemId.
 */
using UnityEngine;

using DataUtils.Purchasing;
using DataUtils.Store2;

public class TubePurchaseItem : UIPurchaseItem
{
	protected override void UpdateButtonState()
	{
		base.UpdateButtonState();

		// Can only narrow an enabled state and never enables a button.
		if (m_button != null && m_button.interactable == true)
		{
			string key = "power/" + itemId;
			m_button.interactable = PlayerPrefs.GetInt(key, 0) > 0;
		}
	}
}
