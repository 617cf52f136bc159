// Stand-in for the Unity engine (UnityEngine.Renderer, SpriteRenderer, LineRenderer, Material, Texture2D, Sprite, TextMesh,
// ParticleSystem ...): the state the game sets and reads (sprites, colours, sorting, bounds, pixels, particle time); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the rendering state the game sets and reads, with nothing drawn. Textures keep their
    /// pixels in memory, renderers hold materials and sorting, and ParticleSystem counts particles
    /// on its own clock.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels are kept only once they are touched (a blank texture costs nothing).</summary>
    public class Texture2D : Texture
    {
        private Color[] m_pixels;
        private static Texture2D s_white;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap argument is ignored in this stub, whereas Unity builds a mipmap chain for the
        /// texture when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            base.width = width;
            base.height = height;
            this.format = format;
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_white == null) { s_white = new Texture2D(4, 4) { name = "UnityWhite" }; s_white.SetPixels(Fill(16, Color.white)); }
                return s_white;
            }
        }

        static Color[] Fill(int n, Color c) { Color[] a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }
        Color[] Pixels { get { return m_pixels ?? (m_pixels = new Color[Math.Max(0, width * height)]); } }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
            m_pixels = (Color[])colors.Clone();
        }
        /// <summary>The screen is blank: the rectangle read comes in black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        /// <summary>
        /// Does nothing in this stub: pixel writes already take effect in memory, while Unity's
        /// Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        internal Material() { name = "Default-Material"; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        /// <summary>In pixels from the rect's corner, as Unity's.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 centre = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(centre, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }

        /// <summary>Host helper (not Unity's): a blank placeholder sprite of that world size, pivot in the centre.</summary>
        public static Sprite Blank(string name, float widthUnits, float heightUnits)
        {
            int w = Math.Max(1, (int)Math.Round(widthUnits * 100f)), h = Math.Max(1, (int)Math.Round(heightUnits * 100f));
            Sprite s = Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
            s.name = name;
            return s;
        }
    }

    public class Renderer : Component
    {
        private static readonly List<string> s_sortingLayers = new List<string> { "Default" };
        private string m_sortingLayer = "Default";
        [NonSerialized] private bool m_ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get { return m_sortingLayer; } set { m_sortingLayer = value ?? "Default"; } }
        /// <summary>Layers get ids in the order their names are first used.</summary>
        public int sortingLayerID
        {
            get
            {
                int i = s_sortingLayers.IndexOf(m_sortingLayer);
                if (i < 0) { s_sortingLayers.Add(m_sortingLayer); i = s_sortingLayers.Count - 1; }
                return i;
            }
            set { m_sortingLayer = value >= 0 && value < s_sortingLayers.Count ? s_sortingLayers[value] : "Default"; }
        }
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get
            {
                if (!m_ownMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial.name += " (Instance)";
                    m_ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is true only while some camera renders
        /// the object.
        /// </summary>
        public bool isVisible { get { return true; } }
        public Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                Sprite sprite = (this as SpriteRenderer)?.sprite;
                if (sprite == null) return new Bounds(p, Vector3.one);
                Vector3 s = transform.lossyScale;
                Bounds b = sprite.bounds;
                Vector3 c = b.center, size = b.size;
                return new Bounds(p + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private List<Vector3> m_positions = new List<Vector3> { Vector3.zero, Vector3.zero };
        private float m_startWidth = 1f, m_endWidth = 1f;
        private Color m_startColor = Color.white, m_endColor = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return m_positions.Count; }
            set
            {
                int n = Math.Max(0, value);
                while (m_positions.Count > n) m_positions.RemoveAt(m_positions.Count - 1);
                while (m_positions.Count < n) m_positions.Add(Vector3.zero);
            }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_positions[index] = position;
        }
        public Vector3 GetPosition(int index) { return index >= 0 && index < m_positions.Count ? m_positions[index] : Vector3.zero; }
        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
        public void SetColors(Color start, Color end) { m_startColor = start; m_endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
    }

    /// <summary>
    /// Time advances (scaled) while playing; emission makes particles at 10 a second that live 5 s (Unity's defaults),
    /// which is all particleCount tells. A non-looping system stops emitting after its duration and stops once they die.
    /// Simulate leaves the system paused (only Simulate moves it) until Play or Stop, as Unity's does.
    /// </summary>
    public class ParticleSystem : Component
    {
        const float Rate = 10f, Lifetime = 5f;
        public bool enableEmission { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public Color startColor { get; set; } = Color.white;

        [NonSerialized] private bool m_playing, m_paused, m_woken;
        [NonSerialized] private float m_time, m_emitDue;
        [NonSerialized] private List<float> m_ages = new List<float>();

        void Wake()
        {
            if (m_woken || !Awoken || gameObject == null || !gameObject.activeInHierarchy) return;
            m_woken = true;
            if (playOnAwake) m_playing = true;
        }

        public bool isPlaying { get { Wake(); return m_playing && !m_paused; } }
        public bool isStopped { get { Wake(); return !m_playing; } }
        public int particleCount { get { Wake(); return m_ages.Count; } }
        public float time { get { return m_time; } set { m_time = Math.Max(0f, value); } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_woken = true;
                p.m_paused = false;
                if (!p.m_playing) { p.m_playing = true; p.m_time = 0f; }
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p.m_woken = true; p.m_playing = p.m_paused = false; p.m_time = 0f; }
        }
        public void Clear() { foreach (ParticleSystem p in Systems(true)) { p.m_ages.Clear(); p.m_emitDue = 0f; } }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_woken = p.m_paused = true;
                if (restart) { p.m_ages.Clear(); p.m_time = 0f; p.m_emitDue = 0f; p.m_playing = true; }
                p.Advance(t);
            }
        }

        internal override bool HasEngineUpdate { get { return true; } }
        internal override void EngineUpdate(float deltaTime, float unscaledDeltaTime) { Wake(); if (!m_paused) Advance(deltaTime); }

        void Advance(float dt)
        {
            if (dt <= 0f) return;
            for (int i = m_ages.Count - 1; i >= 0; i--)
                if ((m_ages[i] += dt) >= Lifetime) m_ages.RemoveAt(i);
            if (!m_playing) return;
            bool emitting = enableEmission && (loop || m_time < duration);
            m_time += dt;
            if (loop && duration > 0f) m_time %= duration;
            if (emitting && m_ages.Count == 0) m_emitDue = Math.Max(m_emitDue, 1f);
            if (emitting)
                for (m_emitDue += dt * Rate; m_emitDue >= 1f; m_emitDue -= 1f) m_ages.Add(0f);
            else if (!loop && m_time >= duration && m_ages.Count == 0) m_playing = false;
        }
    }
}
