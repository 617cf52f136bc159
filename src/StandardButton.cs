using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A button in the world (a TextMesh or sprite with a collider): a tap on it runs its action. A
/// disabled button lets taps pass.
/// </summary>
public class StandardButton : InputResponder
{
    [SerializeField]
    private UnityEvent m_onPressed = new UnityEvent();

    public UnityEvent onPressed
    {
        get { return m_onPressed; }
    }

    public override InputPassing OnTouchBegan(InputTouch touch)
    {
        if (!isActiveAndEnabled)
        {
            return InputPassing.Pass;
        }
        m_onPressed.Invoke();
        return InputPassing.Consume;
    }
}
