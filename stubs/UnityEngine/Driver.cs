// Not Unity's API: the small driver the host (the player, the tests) uses to run the engine stand-in:
// step frames or run for a time, register scene and resource builders, hand over input, reset the world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class Driver
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<string> s_log = new List<string>();

        /// <summary>Every line the game logged since the last Reset.</summary>
        public static IReadOnlyList<string> Log { get { return s_log; } }
        /// <summary>Called with each line the game logs (the player prints them).</summary>
        public static event Action<string> LogWritten;

        static Driver()
        {
            Debug.Written += (type, text) =>
            {
                s_log.Add(text);
                LogWritten?.Invoke(text);
            };
        }

        /// <summary>Destroys every object, clears time, input, loads and the layer collision matrix, and points saved data at a folder.</summary>
        public static void Reset(string dataFolder = null)
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            Physics2D.Reset();
            AudioListener.Reset();
            UnityEngine.Advertisements.Advertisement.Reset();
            UnityEngine.Purchasing.UnityPurchasing.Reset();
            s_log.Clear();
            if (dataFolder != null)
            {
                Directory.CreateDirectory(dataFolder);
                Application.persistentDataPath = dataFolder;
            }
            PlayerPrefs.Reload();
            Application.SetLoaded("", -1);
        }

        /// <summary>Scenes are numbered in the order they are registered (their build index).</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.SceneBuilders[name] = build;
            if (!Engine.SceneOrder.Contains(name)) Engine.SceneOrder.Add(name);
        }
        public static bool HasScene(string name) { return Engine.SceneBuilders.ContainsKey(name); }

        public static void RegisterResource(string path, Func<UnityEngine.Object> build) { Resources.Builders[path] = build; }

        /// <summary>Loads a scene now, as the player does at its start.</summary>
        public static void LoadScene(string name) { Engine.LoadScene(name, false); }

        /// <summary>Runs code that builds objects as a scene file would: Awake and OnEnable run once it has finished.</summary>
        public static void Build(Action build)
        {
            Engine.DeferAwake++;
            try { build(); }
            finally { Engine.DeferAwake--; }
            Engine.FlushAwake();
        }

        /// <summary>Makes an object a prefab: out of the scene, never updated, kept across loads.</summary>
        public static T Prefab<T>(T obj) where T : UnityEngine.Object
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.IsAsset = true;
            return obj;
        }

        public static void Step(float dt = FrameTime) { Engine.Step(dt); }

        public static void Run(float seconds, float dt = FrameTime)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / dt));
            for (int i = 0; i < frames; i++) Engine.Step(dt);
        }

        /// <summary>Runs frames until the condition holds or the time runs out; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = FrameTime)
        {
            for (float t = 0; t < maxSeconds; t += dt)
            {
                if (condition()) return true;
                Engine.Step(dt);
            }
            return condition();
        }

        /// <summary>Queues the touches of the coming frames, one array a frame.</summary>
        public static void QueueTouches(IEnumerable<Touch[]> frames) { foreach (Touch[] f in frames) Input.Queue(f); }
        public static bool TouchesPending { get { return Input.HasQueued; } }
        public static void SetMouse(Vector3 screenPosition, bool down) { Input.SetMouse(screenPosition, down); }
        /// <summary>The topmost UI element at a screen point that blocks raycasts.</summary>
        public static GameObject UITopAt(Vector2 screen) { return UnityEngine.EventSystems.EventSystem.RaycastTop(screen); }
        /// <summary>The object a press at a screen point would click: the click handler nearest above the topmost UI element there.</summary>
        public static GameObject ClickTargetAt(Vector2 screen) { return UnityEngine.EventSystems.EventSystem.FindHandler<UnityEngine.EventSystems.IPointerClickHandler>(UITopAt(screen)); }

        /// <summary>The scene's objects (not prefabs), active or not.</summary>
        public static IEnumerable<GameObject> SceneObjects() { return Engine.AllSceneObjects(); }
        public static IEnumerable<GameObject> Roots() { return Engine.AllSceneObjects().Where(g => g.transform.parent == null); }
    }
}
