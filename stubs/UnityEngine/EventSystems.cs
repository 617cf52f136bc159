// Stand-in for the Unity engine (UnityEngine.EventSystems): handler interfaces, pointer data, and an EventSystem that turns
// the first touch (else the mouse) into down/up/click/drag events on the topmost UI element under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The EventSystem argument is ignored here, while Unity's BaseEventData keeps it to back
        /// members such as currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
    }

    /// <summary>
    /// The current (last enabled) EventSystem reads the pointer in its Update. A press goes to the nearest down
    /// handler (else click handler) above the hit object; the release sends up there and a click when the
    /// release is over the same click handler. Moving 10 pixels while pressed starts a drag on the nearest drag
    /// handler; a drag on another object than the pressed one cancels the click.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        const float DragThreshold = 10f, MultiClickTime = 0.3f;
        static readonly List<EventSystem> s_enabled = new List<EventSystem>();

        [NonSerialized] private PointerEventData m_pointer;
        [NonSerialized] private GameObject m_pressed, m_dragged;
        [NonSerialized] private bool m_dragging, m_clickable;
        [NonSerialized] private float m_lastClickTime = float.NegativeInfinity;
        [NonSerialized] private int m_lastClickCount;

        /// <summary>
        /// Here current is the system most recently enabled or assigned, and assigning adds it even
        /// when it is not enabled; in Unity current is the first enabled system, and the setter
        /// only reorders systems that are already enabled.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                s_enabled.RemoveAll(e => e == null);
                return s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null;
            }
            set { if (value != null) { s_enabled.Remove(value); s_enabled.Add(value); } }
        }

        private void OnEnable() { s_enabled.Remove(this); s_enabled.Add(this); }
        private void OnDisable() { s_enabled.Remove(this); m_pointer = null; }

        /// <summary>Whether the pointer (the first touch, else the mouse) is over a UI element that blocks raycasts.</summary>
        public bool IsPointerOverGameObject()
        {
            // Unity's parameterless overload checks the mouse pointer id, while this stub takes
            // the first touch when there is one.
            return RaycastTop(Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition) != null;
        }

        /// <summary>Whether the pointer with that id (a touch's fingerId, or -1 for the mouse) is over a UI element that blocks raycasts.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).fingerId == pointerId) return RaycastTop(Input.GetTouch(i).position) != null;
            return pointerId < 0 && RaycastTop(Input.mousePosition) != null;
        }

        /// <summary>
        /// This stub's EventSystem reads input itself and follows only the first touch or the left
        /// mouse button, and it never sends enter or exit events; in Unity an input module such as
        /// StandaloneInputModule does this for every touch and mouse button and also sends hover
        /// events.
        /// </summary>
        private void Update()
        {
            if (current != this) return;
            bool touch = Input.touchCount > 0;
            Touch t = touch ? Input.GetTouch(0) : default(Touch);
            Vector2 pos = touch ? t.position : (Vector2)Input.mousePosition;
            bool down = touch ? t.phase == TouchPhase.Began : Input.GetMouseButtonDown(0);
            bool held = touch ? t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled : Input.GetMouseButton(0);
            if (down && m_pointer != null) Release(m_pointer.position);
            if (down) Press(pos, touch ? t.fingerId : -1);
            if (m_pointer == null) return;
            Move(pos);
            if (!held) Release(pos);
        }

        void Press(Vector2 pos, int pointerId)
        {
            bool multi = Time.unscaledTime - m_lastClickTime < MultiClickTime;
            m_pointer = new PointerEventData(this)
            {
                position = pos, pressPosition = pos, pointerId = pointerId, button = PointerEventData.InputButton.Left,
                clickCount = multi ? m_lastClickCount + 1 : 1
            };
            PointerEventData data = m_pointer;
            GameObject hit = RaycastTop(pos);
            m_pressed = ExecuteHierarchy<IPointerDownHandler>(hit, h => h.OnPointerDown(data)) ?? FindHandler<IPointerClickHandler>(hit);
            m_dragged = FindHandler<IDragHandler>(hit);
            m_dragging = false;
            m_clickable = true;
        }

        void Move(Vector2 pos)
        {
            PointerEventData data = m_pointer;
            data.delta = pos - data.position;
            data.position = pos;
            if (m_dragged == null) return;
            if (!m_dragging)
            {
                if ((pos - data.pressPosition).sqrMagnitude < DragThreshold * DragThreshold) return;
                m_dragging = true;
                // If the drag starts on a different object than the pressed one, Unity sends
                // pointer up to the pressed object at once and clears it; this stub only cancels
                // the click and still sends up on release.
                if (m_dragged != m_pressed) m_clickable = false;
                Execute<IBeginDragHandler>(m_dragged, h => h.OnBeginDrag(data));
            }
            else if (data.delta == Vector2.zero) return;
            Execute<IDragHandler>(m_dragged, h => h.OnDrag(data));
        }

        void Release(Vector2 pos)
        {
            PointerEventData data = m_pointer;
            m_pointer = null;
            data.position = pos;
            GameObject hit = RaycastTop(pos);
            if (m_pressed != null)
            {
                Execute<IPointerUpHandler>(m_pressed, h => h.OnPointerUp(data));
                if (m_clickable && FindHandler<IPointerClickHandler>(hit) == m_pressed)
                {
                    m_lastClickTime = Time.unscaledTime;
                    m_lastClickCount = data.clickCount;
                    Execute<IPointerClickHandler>(m_pressed, h => h.OnPointerClick(data));
                }
            }
            if (m_dragging && m_dragged != null) Execute<IEndDragHandler>(m_dragged, h => h.OnEndDrag(data));
            m_pressed = m_dragged = null;
            m_dragging = false;
        }

        // ---- raycast and delivery ----------------------------------------------------------------

        /// <summary>The last object in hierarchy order (in the highest sorting order canvas) whose raycast target
        /// graphic contains the screen point.</summary>
        internal static GameObject RaycastTop(Vector2 screen)
        {
            GameObject top = null;
            int topOrder = int.MinValue;
            foreach (GameObject root in Engine.AllSceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                foreach (GameObject go in GameObject.Hierarchy(root))
                {
                    if (!go.activeInHierarchy || !(go.transform is RectTransform rect)) continue;
                    if (!go.GetComponents<Graphic>().Any(g => g.isActiveAndEnabled && g.raycastTarget)) continue;
                    if (!CanvasGroup.Allows(go.transform, g => g.blocksRaycasts)) continue;
                    Canvas[] canvases = go.GetComponentsInParent<Canvas>();
                    if (canvases.Any(c => !c.enabled)) continue;
                    Canvas canvas = canvases.LastOrDefault();
                    Camera cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null
                        : canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : (canvas.worldCamera ?? Camera.main);
                    if (!RectTransformUtility.RectangleContainsScreenPoint(rect, screen, cam)) continue;
                    int order = canvas == null ? 0 : canvas.sortingOrder;
                    if (top == null || order >= topOrder) { top = go; topOrder = order; }
                }
            return top;
        }

        static IEnumerable<T> Handlers<T>(GameObject go) where T : class
        {
            if (go == null || !go.activeInHierarchy) return Enumerable.Empty<T>();
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();
        }

        internal static GameObject FindHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (T handler in Handlers<T>(go).ToList())
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject target = FindHandler<T>(go);
            if (target != null) Execute(target, call);
            return target;
        }
    }
}
