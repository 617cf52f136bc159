// Stand-in for the Unity engine's UI (UnityEngine.UI Graphic, Text, Image, Button, ScrollRect ...; UnityEngine Canvas,
// CanvasGroup, RectTransformUtility): the state the game sets and reads, onClick on clicks, scrolling; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Component
    {
        private float m_alpha = 1f;
        public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>Whether every group on the object and its parents (up to one that ignores its parents) has the flag.</summary>
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!flag(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Without a camera (an overlay canvas) world units are screen pixels: the point at the rect's z.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // Always returns true, and with a camera takes its screen-to-world point with z set to
            // the rect's, where Unity casts a ray onto the rect's plane and returns false on a
            // miss.
            float z = rect.position.z;
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            worldPoint.z = z;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 p);
            Vector3[] c = new Vector3[4];
            rect.GetWorldCorners(c);
            // Tests the axis-aligned box around the world corners, so a rotated rect takes in
            // points that Unity, testing in the rect's own plane, rejects; a rect with no width or
            // height contains nothing.
            float xMin = Mathf.Min(Mathf.Min(c[0].x, c[1].x), Mathf.Min(c[2].x, c[3].x)), xMax = Mathf.Max(Mathf.Max(c[0].x, c[1].x), Mathf.Max(c[2].x, c[3].x));
            float yMin = Mathf.Min(Mathf.Min(c[0].y, c[1].y), Mathf.Min(c[2].y, c[3].y)), yMax = Mathf.Max(Mathf.Max(c[0].y, c[1].y), Mathf.Max(c[2].y, c[3].y));
            return p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax && xMax > xMin && yMax > yMin;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string m_text = "";
        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private Sprite m_overrideSprite;
        private float m_fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_overrideSprite != null ? m_overrideSprite : sprite; } set { m_overrideSprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get; set; }

        /// <summary>Sizes the rect to the shown sprite's size in pixels.</summary>
        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public SpriteState spriteState { get; set; }
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }

        /// <summary>Interactable, and no CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable() { return interactable && CanvasGroup.Allows(transform, g => g.interactable); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_onClick.Invoke();
        }
    }

    /// <summary>The normalized positions move the content against this object's own rect (the viewport):
    /// 0 shows the content's bottom (left) edge, 1 its top (right) edge.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; } = true;
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }

        static void Extent(RectTransform rect, int axis, out float min, out float max)
        {
            Vector3[] c = new Vector3[4];
            rect.GetWorldCorners(c);
            min = float.MaxValue; max = float.MinValue;
            foreach (Vector3 p in c) { float v = axis == 0 ? p.x : p.y; min = Mathf.Min(min, v); max = Mathf.Max(max, v); }
        }

        float Hidden(int axis, out float viewMin, out float contentMin)
        {
            Extent((RectTransform)transform, axis, out viewMin, out float viewMax);
            Extent(content, axis, out contentMin, out float contentMax);
            return (contentMax - contentMin) - (viewMax - viewMin);
        }

        float GetNormalized(int axis)
        {
            if (content == null || !(transform is RectTransform)) return 0f;
            float hidden = Hidden(axis, out float viewMin, out float contentMin);
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            if (content == null || !(transform is RectTransform)) return;
            float hidden = Hidden(axis, out float viewMin, out float contentMin);
            float d = viewMin - value * hidden - contentMin;
            content.position += axis == 0 ? new Vector3(d, 0f, 0f) : new Vector3(0f, d, 0f);
            Vector3 local = content.localPosition;
            content.anchoredPosition = new Vector2(local.x, local.y);
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
}
