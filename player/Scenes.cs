using System;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs, built in code from the game's own classes as the scene files held them,
/// with just the objects and values the game's jobs need. Art is left blank.
/// </summary>
public static partial class Scenes
{
    public const string First = "Splash";

    /// <summary>Registers every scene the player can build, in build order (the splash is scene 0).</summary>
    public static void RegisterAll()
    {
        Driver.RegisterScene(First, BuildSplash);
        // The project's collision settings: the UI layer (the rotation ring's handle, the conveyor's area) touches nothing.
        for (int layer = 0; layer < 32; layer++) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("UI"), layer);
        RegisterLevels();
        RegisterMenus();
        RegisterFountain();
        RegisterLevelSelect();
        RegisterHazards();
    }

    // ---- helpers the builders share ----------------------------------------------------------

    /// <summary>Sets a serialized field as the scene file would, private ones included.</summary>
    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    public static Button MakeButton(string name, Transform parent, Vector2 position, string label, params UnityAction[] onClick)
    {
        GameObject go = MakeUI(name, parent, position, new Vector2(160, 60), typeof(Image), typeof(Button));
        if (label != null) MakeUI("Text", go.transform, Vector2.zero, new Vector2(160, 60), typeof(Text)).GetComponent<Text>().text = label;
        Button button = go.GetComponent<Button>();
        foreach (UnityAction call in onClick) button.onClick.AddListener(call);
        return button;
    }

    public static Text MakeText(string name, Transform parent, Vector2 position, string text = "")
    {
        Text t = MakeUI(name, parent, position, new Vector2(200, 40), typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>An object with a blank sprite of that size in world units.</summary>
    public static GameObject MakeSprite(string name, Transform parent, Vector2 size, int sortingOrder = 0)
    {
        GameObject go = Make(name, parent, typeof(SpriteRenderer));
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Blank(name, size.x, size.y);
        sprite.sortingOrder = sortingOrder;
        return go;
    }

    public static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject MakeUI(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
    {
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        GameObject go = Make(name, parent, all);
        RectTransform rect = (RectTransform)go.transform;
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return go;
    }

    public static Camera MakeCamera(float size)
    {
        GameObject go = Make("Main Camera", null, typeof(Camera));
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Camera cam = go.GetComponent<Camera>();
        cam.orthographicSize = size;
        return cam;
    }

    public static Transform MakeCanvas(string name)
    {
        GameObject canvas = MakeUI(name, null, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(Canvas));
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        if (EventSystem.current == null) Make("EventSystem", null, typeof(EventSystem));
        return canvas.transform;
    }

    // ---- the splash ---------------------------------------------------------------------------

    static void BuildSplash()
    {
        MakeCamera(5f).gameObject.AddComponent<ResetSleepTimeout>();
        Transform canvas = MakeCanvas("Canvas");
        canvas.gameObject.AddComponent<BroadcastRoot>();

        GameObject splash = MakeUI("SplashSequence", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(Image), typeof(Button));
        SplashSequence sequence = splash.AddComponent<SplashSequence>();
        sequence.GuruLogo = MakeUI("GuruLogo", splash.transform, Vector2.zero, new Vector2(400, 400), typeof(Image));
        sequence.PRRLogo = MakeUI("PRRLogo", splash.transform, Vector2.zero, new Vector2(400, 400), typeof(Image));
        sequence.PRRLogo.SetActive(false);
        splash.GetComponent<Button>().onClick.AddListener(sequence.OnPressed);

        // A root of its own: it is kept across scene loads.
        GameObject fade = MakeUI("BlackFade", null, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(Canvas), typeof(Image));
        fade.transform.position = canvas.position;
        fade.GetComponent<Image>().raycastTarget = false;
        fade.AddComponent<BlackFade>();

        BuildBackEnd();
    }
}
