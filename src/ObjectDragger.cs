using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Drags a UI element with the pointer. On release it returns to where the drag began, unless
/// onDrop returns true.
/// </summary>
public class ObjectDragger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public RectTransform rectTransform;
    private Vector3 m_originalPosition;
    private bool m_dragging = false;

    public Func<Transform, bool> canDrag = null;
    public Action<Transform, PointerEventData> onBeginDrag = null;
    public Action<Transform, PointerEventData> onDrag = null;
    public Func<Transform, PointerEventData, bool> onDrop = null;

    // Use this for initialization
    void Start() {
        // get the rect transform
        if (null == rectTransform)
            rectTransform = GetComponent<RectTransform>();
    }

    public virtual void OnBeginDrag(PointerEventData eventData) {
        // check for the callback
        if (null != canDrag && !canDrag(this.transform)) return;

        // save where the drag started
        m_dragging = true;
        // World position saved so OnEndDrag can restore it.
        m_originalPosition = transform.position;

        // notify if requested
        if (null != onBeginDrag)
            onBeginDrag(this.transform, eventData);
    }

    public virtual void OnDrag(PointerEventData eventData) {

        // stop if we aren't dragging
        if (!m_dragging) return;

        // get the drag location
        Vector3 position;
        // A null camera maps the screen point as on a Screen Space Overlay canvas, onto the plane
        // of rectTransform.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.rectTransform, eventData.position, null, out position);

        // move us
        transform.position = position;

        // notify if requested
        if (null != onDrag)
            onDrag(this.transform, eventData);

    }

    /// <summary>
    /// If onDrop returns true, the callback owns the final position and no reset happens.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData) {

        // stop if we aren't dragging
        if (!m_dragging) return;
        m_dragging = false;

        // call the end drag callback if one is available
        //	NOTE	if a callback is handling the drop, then it is up to the callback to 
        //	handle it either by moving us to a new location or reseting the position
        //	manually
        if (null != onDrop && onDrop(this.transform, eventData))
            return;

        // if we aren't being handled then move us back to the original position
        transform.position = m_originalPosition;

    }

}
