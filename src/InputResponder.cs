using UnityEngine;

/// <summary>
/// Something that touches are handed to by the InputDispatcher. Each phase passes by default.
/// </summary>
public abstract class InputResponder : MonoBehaviour
{
    public virtual InputPassing OnTouchBegan(InputTouch touch)
    {
        return InputPassing.Pass;
    }

    public virtual InputPassing OnTouchMoved(InputTouch touch)
    {
        return InputPassing.Pass;
    }

    public virtual InputPassing OnTouchStationary(InputTouch touch)
    {
        return InputPassing.Pass;
    }

    public virtual InputPassing OnTouchEnded(InputTouch touch)
    {
        return InputPassing.Pass;
    }

    /// <summary>
    /// A two-finger twist, in degrees, counter-clockwise positive.
    /// </summary>
    public virtual InputPassing OnInputRotated(float deltaDegrees)
    {
        return InputPassing.Pass;
    }
}
