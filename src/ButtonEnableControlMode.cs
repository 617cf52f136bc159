using UnityEngine;

/// <summary>
/// An ability button in the world: a tap on it enables its control mode, then runs its action.
/// </summary>
public class ButtonEnableControlMode : StandardButton
{
    public ControlMode controlMode;

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        if (controlMode == null)
        {
            return InputPassing.Pass;
        }
        controlMode.enabled = true;
        return base.OnTouchBegan(touch);
    }
}
