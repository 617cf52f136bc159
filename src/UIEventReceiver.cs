using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Receives pointer presses from the event system and hands them to the listeners wired to it.
/// </summary>
public class UIEventReceiver : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private UnityEvent m_onPointerDown = new UnityEvent();
    [SerializeField]
    private UnityEvent m_onPointerUp = new UnityEvent();

    public UnityEvent onPointerDown
    {
        get { return m_onPointerDown; }
    }

    public UnityEvent onPointerUp
    {
        get { return m_onPointerUp; }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        m_onPointerDown.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        m_onPointerUp.Invoke();
    }
}
