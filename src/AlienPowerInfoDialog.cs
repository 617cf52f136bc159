/*
 * Shows the chosen tube slot's sprite in the dialog and gives every child purchase item that
 * slot's item id, so the dialog's buttons act on that power.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlienPowerInfoDialog : MonoBehaviour {

    [SerializeField]
    private Image m_powerImage;

    

    public void SetPower(AlienPowerTubeSlot slot) {

        m_powerImage.overrideSprite = slot.GetComponent<Image>().sprite;

        UIPurchaseItem[] items = GetComponentsInChildren<UIPurchaseItem>();

        foreach(var item in items){
            item.itemId = slot.itemId;
        }

        
    }
}
