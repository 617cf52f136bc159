/*
 * A UI event receiver that holds a tube controller reference; its pointer-up handler just passes
 * the event to the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AlienPowerSelectedPowerSlotButton : UIEventReceiver {

    [SerializeField]
    private AlienPowerTubeController m_menu;

    public override void OnPointerUp(PointerEventData eventData) {
        base.OnPointerUp(eventData);
    }


}
