using UnityEngine;

/// <summary>
/// The purchase in the planet unlock dialog. PlanetCameraController sets the item id to
/// "unlock_planet_" and the planet's name, and what to do once it is bought; the dialog then closes.
/// </summary>
public class UnlockPlanet : UIPurchaseItem
{
    public System.Action PlanetUnlocked;

    [SerializeField]
    private GameObject m_dialog;

    protected override void Bought()
    {
        if (PlanetUnlocked != null)
        {
            PlanetUnlocked();
        }
        m_dialog.SetActive(false);
    }
}
