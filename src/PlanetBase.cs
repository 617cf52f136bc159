using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A planet of the level select: its index, its name and its levels' scene names. The first planet
/// is always open; the others once bought, which is saved in the store.
/// </summary>
public class PlanetBase : MonoBehaviour
{
    public int index;
    public string planetName = "";
    public List<string> levels = new List<string>();

    string UnlockId
    {
        get { return "unlock_planet_" + planetName; }
    }

    public bool IsPlanetUnlocked()
    {
        return index == 0 || StoreData.IsInventoryEnabled(UnlockId);
    }

    public void UnlockPlanet()
    {
        StoreData.EnableInventory(UnlockId, true);
    }

    /// <summary>
    /// A planet beside or leaving the view is shown in the background.
    /// </summary>
    public void SetupAnimationExit()
    {
        BroadcastMessage("OnPlanetSetBackground", SendMessageOptions.DontRequireReceiver);
    }
}
