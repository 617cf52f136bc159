using UnityEngine;

/// <summary>
/// The tube room's unlock dialog. Its buttons buy the unlock item (gems or coins) and then call
/// UnlockTube, which opens the tube once either item is owned.
/// </summary>
public class UnlockTubeController : TubeDialog
{
    public UIPurchaseItem unlockGems;
    public UIPurchaseItem unlockCoins;

    public void UnlockTube()
    {
        if (Owned(unlockGems) || Owned(unlockCoins))
        {
            m_tube.Unlock();
            gameObject.SetActive(false);
        }
    }

    private static bool Owned(UIPurchaseItem item)
    {
        return item != null && StoreData.InventoryCount(item.itemId) > 0;
    }
}
