using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reads the touches each frame and hands each phase to the responders, in order: those on the
/// colliders under the touch (drawn on top first), then the current ControlMode, then the other
/// responders that have no collider. Began goes down the list until one does not Pass; Hold keeps
/// the later phases of that touch with the holder until it Consumes or Passes, or is disabled. The
/// later phases of a touch nobody holds go down the list again without the colliders' responders,
/// which take a touch only as it begins (so a ControlMode that the Began enabled gets the rest).
/// Two touches that turn about each other are a twist, handed down the list as OnInputRotated.
/// While the game is paused, a touch that begins over a UI element that blocks raycasts is the event
/// system's, not the level's (unpaused, the dock's fizzie is picked up through its UI image).
/// </summary>
public class InputDispatcher : MonoBehaviour
{
    class TouchState
    {
        public Vector2 beganWorld;
        public Vector2 prevWorld;
        public float prevTime;
        public InputResponder holder;
        public bool overUI;
    }

    Dictionary<int, TouchState> m_touches = new Dictionary<int, TouchState>();
    float m_twistAngle = float.NaN;

    void Update()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Dispatch(touch, camera);
        }
        HandleTwist(camera);
    }

    void Dispatch(Touch touch, Camera camera)
    {
        Vector2 world = camera.ScreenToWorldPoint(touch.position);
        TouchState state;
        if (touch.phase == TouchPhase.Began || !m_touches.TryGetValue(touch.fingerId, out state))
        {
            state = new TouchState { beganWorld = world, prevWorld = world, prevTime = Time.realtimeSinceStartup };
            GamePause pause = SingletonBehaviour<GamePause>.instance;
            state.overUI = pause != null && pause.isPaused && EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId);
            m_touches[touch.fingerId] = state;
        }
        float now = Time.realtimeSinceStartup;
        InputTouch inputTouch = new InputTouch(touch.position, world, state.beganWorld, state.prevWorld, now - state.prevTime, now);
        state.prevWorld = world;
        state.prevTime = now;

        bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
        if (state.holder != null && !state.holder.isActiveAndEnabled)
        {
            state.holder = null;
        }
        if (state.overUI)
        {
            // The event system hands it to that element.
        }
        else if (state.holder != null)
        {
            InputPassing held = Send(state.holder, touch.phase, inputTouch);
            if (held != InputPassing.Hold)
            {
                state.holder = null;
            }
        }
        else
        {
            foreach (InputResponder responder in Responders(world, touch.phase == TouchPhase.Began))
            {
                if (!responder.isActiveAndEnabled)
                {
                    continue;
                }
                InputPassing result = Send(responder, touch.phase, inputTouch);
                if (result == InputPassing.Hold)
                {
                    state.holder = responder;
                }
                if (result != InputPassing.Pass)
                {
                    break;
                }
            }
        }
        if (ended)
        {
            m_touches.Remove(touch.fingerId);
        }
    }

    static InputPassing Send(InputResponder responder, TouchPhase phase, InputTouch touch)
    {
        switch (phase)
        {
            case TouchPhase.Began:
                return responder.OnTouchBegan(touch);
            case TouchPhase.Moved:
                return responder.OnTouchMoved(touch);
            case TouchPhase.Stationary:
                return responder.OnTouchStationary(touch);
            default:
                return responder.OnTouchEnded(touch);
        }
    }

    /// <summary>
    /// The responders for a point: on the colliders under it (when asked), topmost first; then the
    /// current control mode; then the responders without a collider.
    /// </summary>
    static List<InputResponder> Responders(Vector2 world, bool withHits = true)
    {
        List<InputResponder> list = new List<InputResponder>();
        IEnumerable<Collider2D> hits = (withHits ? Physics2D.OverlapPointAll(world) : new Collider2D[0])
            .OrderByDescending(c => SortingOrder(c))
            .ThenBy(c => c.transform.position.z);
        foreach (Collider2D hit in hits)
        {
            foreach (InputResponder responder in hit.GetComponents<InputResponder>())
            {
                if (!list.Contains(responder))
                {
                    list.Add(responder);
                }
            }
        }
        if (ControlMode.current != null && !list.Contains(ControlMode.current))
        {
            list.Add(ControlMode.current);
        }
        foreach (InputResponder responder in FindObjectsOfType<InputResponder>())
        {
            if (!list.Contains(responder) && responder.GetComponent<Collider2D>() == null)
            {
                list.Add(responder);
            }
        }
        return list;
    }

    static int SortingOrder(Collider2D collider)
    {
        Renderer renderer = collider.GetComponent<Renderer>();
        return renderer != null ? renderer.sortingOrder : int.MinValue;
    }

    void HandleTwist(Camera camera)
    {
        if (Input.touchCount != 2)
        {
            m_twistAngle = float.NaN;
            return;
        }
        Vector2 a = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
        Vector2 b = camera.ScreenToWorldPoint(Input.GetTouch(1).position);
        Vector2 between = b - a;
        float angle = Mathf.Atan2(between.y, between.x) * Mathf.Rad2Deg;
        if (!float.IsNaN(m_twistAngle))
        {
            float delta = Mathf.DeltaAngle(m_twistAngle, angle);
            if (delta != 0f)
            {
                foreach (InputResponder responder in Responders((a + b) / 2f))
                {
                    if (responder.isActiveAndEnabled && responder.OnInputRotated(delta) != InputPassing.Pass)
                    {
                        break;
                    }
                }
            }
        }
        m_twistAngle = angle;
    }
}
