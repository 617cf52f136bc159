/*
 * A purchase item that appends a fixed suffix to any id assigned to it, and whose button stays
 * usable only while a PlayerPrefs integer keyed by that suffixed id is above zero.
 */
using UnityEngine;

public class AlienPowerPurchaseItem : UIPurchaseItem {

    [SerializeField]
    string m_suffix = string.Empty;

    public override string itemId {
        get {
            return base.itemId;
        }
        set {
            // The getter then returns the suffixed id, so a suffix of "_x" turns an assigned "abc"
            // into "abc_x".
            base.itemId = value + m_suffix;
        }
    }

    protected override void UpdateButtonState() {

        base.UpdateButtonState();

        // This can only narrow the base result: a button the base class disabled is never
        // re-enabled here.
        if(m_button != null && m_button.interactable){
            var dockItemId = itemId;
            m_button.interactable = PlayerPrefs.GetInt(dockItemId, 0) > 0;
        }
    }

}
