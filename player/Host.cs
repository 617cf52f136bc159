using System.Collections.Generic;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the player's commands do to the running game: presses, touches at world points, and a listing
/// of the scene. Tests use it too.
/// </summary>
public static class Host
{
    /// <summary>
    /// Presses the Button (or other click handler) on the first active object of that name (or path) that a touch could
    /// reach; else says why none can be pressed.
    /// </summary>
    public static string Click(string name)
    {
        List<GameObject> named = Driver.SceneObjects().Where(g => g.activeInHierarchy && g.name == name).ToList();
        GameObject byPath = named.Count == 0 ? GameObject.Find(name) : null;
        if (byPath != null) named.Add(byPath);
        if (named.Count == 0) return "[player] no active object named \"" + name + "\"";
        bool outOfReach = false, notInteractable = false;
        foreach (GameObject go in named)
        {
            IPointerClickHandler handler = go.GetComponents<Component>().OfType<IPointerClickHandler>().FirstOrDefault();
            if (handler == null && go.GetComponentInChildren<Collider2D>() != null)
            {
                // A button in the world takes a touch on its collider (or its child's, at the same place) in the camera's view.
                Vector3 view = Camera.main != null ? Camera.main.WorldToViewportPoint(go.transform.position) : new Vector3(0.5f, 0.5f);
                if (view.x < 0f || view.x > 1f || view.y < 0f || view.y > 1f)
                {
                    outOfReach = true;
                    continue;
                }
                Tap(go.transform.position);
                return "[player] tapped \"" + name + "\"";
            }
            if (handler == null) continue;
            Button button = handler as Button;
            // A button switched off takes no click, so it need only be shown: nothing above it.
            bool switchedOff = button != null && !(button.isActiveAndEnabled && button.IsInteractable());
            Vector2? reach = Reach(go, screen =>
            {
                if (!switchedOff) return Driver.ClickTargetAt(screen) == go;
                GameObject top = Driver.UITopAt(screen);
                return top != null && top.transform.IsChildOf(go.transform);
            });
            if (reach == null) outOfReach = true;
            else if (switchedOff) notInteractable = true;
            else
            {
                try { handler.OnPointerClick(new PointerEventData(EventSystem.current) { position = reach.Value }); }
                catch (System.Exception e) { Debug.LogException(e); }
                return "[player] pressed \"" + name + "\"";
            }
        }
        return "[player] \"" + name + "\" " + (notInteractable ? "is not interactable" : outOfReach ? "is out of a touch's reach" : "has nothing to press");
    }

    /// <summary>A screen point (its middle first, else another on its rect) where a touch would find the object as asked:
    /// nothing that blocks raycasts is above it there, and no CanvasGroup lets raycasts through it.</summary>
    static Vector2? Reach(GameObject go, System.Func<Vector2, bool> found)
    {
        RectTransform rect = go.transform as RectTransform;
        float[] at = { 0.5f, 0.1f, 0.9f, 0.3f, 0.7f };
        if (rect != null)
            foreach (float y in at)
                foreach (float x in at)
                {
                    Vector2 screen = rect.TransformPoint(new Vector2(Mathf.Lerp(rect.rect.xMin, rect.rect.xMax, x), Mathf.Lerp(rect.rect.yMin, rect.rect.yMax, y)));
                    if (found(screen)) return screen;
                }
        return null;
    }

    static Vector2 ToScreen(Vector2 world)
    {
        Camera cam = Camera.main;
        return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : world;
    }

    static Touch MakeTouch(Vector2 screen, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = 0, position = screen, deltaPosition = delta, deltaTime = Driver.FrameTime, tapCount = 1, phase = phase };
    }

    /// <summary>A touch at a world point: it begins in one frame and ends in the next.</summary>
    public static void Tap(Vector2 world)
    {
        Vector2 s = ToScreen(world);
        Driver.QueueTouches(new[] { new[] { MakeTouch(s, Vector2.zero, TouchPhase.Began) }, new[] { MakeTouch(s, Vector2.zero, TouchPhase.Ended) } });
        Driver.Run(3 * Driver.FrameTime);
    }

    /// <summary>A touch that moves in a straight line between two world points over the given seconds.</summary>
    public static void Drag(Vector2 from, Vector2 to, float seconds)
    {
        int steps = Mathf.Max(2, Mathf.RoundToInt(seconds / Driver.FrameTime));
        List<Touch[]> frames = new List<Touch[]>();
        Vector2 prev = ToScreen(from);
        frames.Add(new[] { MakeTouch(prev, Vector2.zero, TouchPhase.Began) });
        for (int i = 1; i <= steps; i++)
        {
            Vector2 s = ToScreen(Vector2.Lerp(from, to, (float)i / steps));
            frames.Add(new[] { MakeTouch(s, s - prev, TouchPhase.Moved) });
            prev = s;
        }
        frames.Add(new[] { MakeTouch(prev, Vector2.zero, TouchPhase.Ended) });
        Driver.QueueTouches(frames);
        Driver.Run((frames.Count + 1) * Driver.FrameTime);
    }

    /// <summary>The active objects (or the one named, active or not) with their texts.</summary>
    public static string Show(string name)
    {
        StringBuilder text = new StringBuilder();
        if (name != null)
        {
            GameObject go = Driver.SceneObjects().FirstOrDefault(g => g.name == name);
            if (go == null) return "[player] no object named \"" + name + "\"\n";
            Describe(go.transform, 0, text, true);
        }
        else
        {
            text.Append("[scene \"" + Application.loadedLevelName + "\"" + (Time.timeScale == 0f ? ", paused" : "") + "]\n");
            foreach (GameObject root in Driver.Roots()) Describe(root.transform, 0, text, false);
        }
        return text.ToString();
    }

    /// <summary>The animator's state, a body's physics (kinematic, gravity, motion), glue joints and a block's power.</summary>
    static void DescribePowers(GameObject go, StringBuilder text)
    {
        System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
        Animator animator = go.GetComponent<Animator>();
        AnimationClip state = animator == null || animator.runtimeAnimatorController == null ? null
            : animator.runtimeAnimatorController.animationClips.FirstOrDefault(c => animator.GetCurrentAnimatorStateInfo(0).IsName(c.name));
        if (state != null && animator.isActiveAndEnabled) text.Append(" anim=" + state.name);
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        if (body != null && body.isKinematic) text.Append(" kinematic");
        if (body != null && body.gravityScale != 1f) text.Append(string.Format(invariant, " gravity={0:0.##}", body.gravityScale));
        if (body != null && body.velocity.magnitude > 0.05f) text.Append(string.Format(invariant, " v=({0:0.#}, {1:0.#})", body.velocity.x, body.velocity.y));
        foreach (HingeJoint2D joint in go.GetComponents<HingeJoint2D>())
        {
            text.Append(" joint->" + (joint.connectedBody != null ? joint.connectedBody.name : "world"));
        }
        BaseBlockEffect power = go.GetComponent<BaseBlockEffect>();
        if (power != null)
        {
            object powerState = typeof(TimedEffectBlock).GetField("m_state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(power);
            text.Append(" power=" + power.GetType().Name + "(" + powerState + ")");
        }
    }

    /// <summary>For `show NAME`: a playing sound and its volume, a sprite's alpha other than 1, and the animator's parameters.</summary>
    static void DescribeEffects(GameObject go, StringBuilder text)
    {
        System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
        foreach (AudioSource sound in go.GetComponents<AudioSource>().Where(s => s.isPlaying))
        {
            text.Append(string.Format(invariant, " sound={0} volume={1:0.##}", sound.clip != null ? sound.clip.name : "", sound.volume));
        }
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.color.a != 1f) text.Append(string.Format(invariant, " alpha={0:0.##}", sprite.color.a));
        Animator animator = go.GetComponent<Animator>();
        foreach (AnimatorControllerParameter p in animator != null ? animator.parameters : new AnimatorControllerParameter[0])
        {
            object value = p.type == AnimatorControllerParameterType.Float ? animator.GetFloat(p.name) : p.type == AnimatorControllerParameterType.Int ? animator.GetInteger(p.name) : (object)animator.GetBool(p.name);
            text.Append(string.Format(invariant, " {0}={1}", p.name, value));
        }
    }

    static void Describe(Transform t, int depth, StringBuilder text, bool all)
    {
        GameObject go = t.gameObject;
        if (!all && !go.activeInHierarchy) return;
        text.Append(new string(' ', depth * 2)).Append(go.name);
        if (!go.activeSelf) text.Append(" [inactive]");
        Vector3 p = t.position;
        text.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " @({0:0.##}, {1:0.##})", p.x, p.y));
        if (Mathf.Abs(Mathf.DeltaAngle(t.eulerAngles.z, 0)) > 0.5f) text.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " rot {0:0.#}", t.eulerAngles.z));
        Text ui = go.GetComponent<Text>();
        if (ui != null) text.Append(" text=\"" + ui.text + "\"");
        TextMesh mesh = go.GetComponent<TextMesh>();
        if (mesh != null) text.Append(" text=\"" + mesh.text + "\"");
        ControlMode mode = go.GetComponent<ControlMode>();
        if (mode != null && mode == ControlMode.current) text.Append(" [current control mode]");
        BlockBody block = go.GetComponent<BlockBody>();
        if (block != null && !string.IsNullOrEmpty(block.blockType)) text.Append(" type=" + block.blockType);
        if (go.GetComponent<SpriteRenderer>() is SpriteRenderer tint && tint.color != new Color(1, 1, 1, tint.color.a)) text.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " colour=({0:0.##}, {1:0.##}, {2:0.##})", tint.color.r, tint.color.g, tint.color.b));
        DescribePowers(go, text);
        if (all) DescribeEffects(go, text);
        Image image = go.GetComponent<Image>();
        if (image != null && image.color.a < 1f) text.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " alpha={0:0.##}", image.color.a));
        text.Append('\n');
        foreach (Transform child in t) Describe(child, depth + 1, text, all);
    }
}
