/*
 * A draggable knob that turns its parent to point at the touch, snapped to PlacementMode's
 * rotation step. It sends the snapped angle to PlacementMode, which snaps the held block the same
 * way, and reports touch start and end as OnRotationHandleDown and OnRotationHandleUp messages.
 */
using UnityEngine;

public class PlacementRotationHandle : InputResponder
{
    [SerializeField] private PlacementMode m_placementMode;
    [SerializeField] private bool m_flipped;

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        m_placementMode.gameObject.SendMessage("OnRotationHandleDown", SendMessageOptions.DontRequireReceiver);
        return InputPassing.Hold;
    }

    public override InputPassing OnTouchMoved(InputTouch touch)
    {
        Vector2 vector = touch.worldPosition - new Vector2(transform.parent.position.x, transform.parent.position.y);
        // Touches within 0.2 of the parent's centre are ignored, since the direction there swings
        // sharply with tiny movements.
        if (vector.magnitude > 0.2f)
        {
            // Subtracting 90 makes a touch straight above read 0: vector (0,1) gives 90 - 90 = 0,
            // and (-1,0) gives 180 - 90 = 90.
            float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - 90;
            if (m_flipped)
            {
                // A flipped knob points the other way: 0 becomes -180 and is wrapped to 180.
                angle -= 180;
                if (angle < 0)
                    angle += 360;
            }
            // Rounds to the nearest step by adding half a step before flooring, the same rule as
            // OnRotationHandleMoved, so knob and block agree.
            float snap = Mathf.Floor((angle + m_placementMode.rotationIncrement * 0.5f) / m_placementMode.rotationIncrement);
            angle = m_placementMode.rotationIncrement * snap;
            transform.parent.eulerAngles = new Vector3(0, 0, angle);
            m_placementMode.gameObject.SendMessage("OnRotationHandleMoved", angle, SendMessageOptions.DontRequireReceiver);
        }
        return InputPassing.Hold;
    }
    public override InputPassing OnTouchStationary(InputTouch touch)
    {
        return InputPassing.Hold;
    }

    public override InputPassing OnTouchEnded(InputTouch touch)
    {
        m_placementMode.gameObject.SendMessage("OnRotationHandleUp", SendMessageOptions.DontRequireReceiver);
        return InputPassing.Consume;
    }

    public override InputPassing OnInputRotated(float deltaDegrees)
    {
        return InputPassing.Pass;
    }
}
