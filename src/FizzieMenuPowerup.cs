/*
 * Holds the selected power tube slot and its powerup, both set together through SetPowerup.
 */
using UnityEngine;

public class FizzieMenuPowerup : MonoBehaviour 
{
    public AlienPowerTubeSlot PowerHoldSelected;

    public FizziePowerup CurrentPowerup;

    public void SetPowerup(AlienPowerTubeSlot PowerupSelected,FizziePowerup Powerup)
    {
        this.PowerHoldSelected = PowerupSelected;
        this.CurrentPowerup = Powerup;
    }
}
