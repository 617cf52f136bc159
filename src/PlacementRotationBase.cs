/*
 * A circular touch area that turns with the held block and claims touches on its outer ring. The
 * OnBlockSelected, OnBlockRotated and OnBlockRotatedAngle messages set its rotation, and touch
 * start and end are passed to PlacementMode as OnRotationHandleDown and OnRotationHandleUp
 * messages.
 */
using UnityEngine;

[RequireComponent (typeof (CircleCollider2D))]
public class PlacementRotationBase : InputResponder
{
    [SerializeField] private PlacementMode m_placementMode;
    [SerializeField] private float m_innerRadiusRatio = 0.9f;

	private void OnBlockRotatedAngle(float angle)
	{
        transform.rotation = Quaternion.Euler(0, 0, angle);
	}

	private void OnBlockRotated(BlockBody block)
	{
		transform.rotation = block.transform.rotation;
	}

	private void OnBlockSelected(BlockBody block)
	{
		// A newly selected block starts the ring at zero rotation.
		transform.rotation = Quaternion.identity;
	}

    /// <summary>
    /// With radius 2 and the default ratio of 0.9, the inner radius is 1.6.
    /// </summary>
    public float innerRadius { get { return GetComponent<CircleCollider2D>().radius * m_innerRadiusRatio; } }
    public float outerRadius { get { return GetComponent<CircleCollider2D>().radius; } }

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        float dist = Vector2.Distance(touch.worldPosition, transform.position);
        // Only touches on the ring between the inner radius and the collider edge are held;
        // touches nearer the centre are passed on.
        if (dist > innerRadius)
        {
            m_placementMode.gameObject.SendMessage("OnRotationHandleDown", SendMessageOptions.DontRequireReceiver);
            return InputPassing.Hold;
        }
        return InputPassing.Pass;
    }

    public override InputPassing OnTouchMoved(InputTouch touch)
    {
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
