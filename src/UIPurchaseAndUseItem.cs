/*
 * Takes one unit of itemId out of inventory as soon as the item is bought.
 */
using UnityEngine;
using DataUtils.Purchasing;
using DataUtils.Store2;

public class UIPurchaseAndUseItem : UIPurchaseItem
{
	override protected void Bought()
	{
		StoreData.DecrementInventory(itemId, 1, false);
	}
}
