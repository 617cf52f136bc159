using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A drop target. It remembers which dragged fizzie the pointer is over and fills itself with that
/// fizzie when the drag ends.
/// </summary>
public class FizzieMenuSlots : MonoBehaviour
{
    private FizziePowerup CurrentPowerup;  ///< The powerup currently selected

    public GameObject FizzieToPutIn;       ///<The fizzie that will potentially be placed into the slot

    public AlienPowerTubeController AlienTube;  ///< The controller of the tube which turns specific colors into products

    public Image FizzieImage;               ///< The image of the fizzie to be used in the slot

    public GameObject ButtonToOpen;

    public FizzieSelectMenu FizzieMenu;

    //Handles whether the icon goes back into the original selection menu or onto the faddab thingy
    public void PointerEntered(GameObject FizzieCurrentlyGrabbed)
    {
        // PointerNotInside clears this, so a drag released outside the slot leaves the slot
        // unchanged.
        FizzieToPutIn = FizzieCurrentlyGrabbed;
    }
    //Handles whether the icon goes back into the original selection menu or onto the faddab thingy
    public void PointerNotInside()
    {
        FizzieToPutIn = null;
    }

    /// <summary>
    /// Places the dragged fizzie's image into the slot when the drag ends over it
    /// </summary>
    public void EndDrag()
    {
        if (FizzieToPutIn == null)
        {
            return; 
        }

        // Only the sprite is copied. The dragged object is then pushed 1000 units along x instead
        // of being destroyed.
        FizzieImage.sprite = FizzieToPutIn.GetComponent<Image>().sprite;
        FizzieImage.color = Color.white;
        PlaceFizzieInSlot();
        // The open button stops receiving raycasts once the slot has been filled.
        ButtonToOpen.GetComponent<Image>().raycastTarget = false;
        if (FizzieToPutIn != null)
        {
            FizzieToPutIn.transform.Translate(1000, 0, 0);
        }
        // Cleared so that a later EndDrag with no new PointerEntered does nothing.
        FizzieToPutIn = null;

    }

    public void PlaceFizzieInSlot()
    {

    }

    /// <summary>
    /// Used up the powerup the user has set
    /// </summary>
    public void UseUpPowerup()
    {
        CurrentPowerup = FizziePowerup.NONE;
    }


}
