// Stand-in for the Unity engine (UnityEngine): renderers, camera, canvas, input, screen, animation, particles, audio,
// physics components and assets. They keep and report what they were told; nothing is drawn, heard or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // ---------------------------------------------------------------- plain geometry for the camera

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) { m_Normal = Vector3.Cross(b - a, c - a).normalized; m_Distance = -Vector3.Dot(m_Normal, a); }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Plane flipped => new Plane(-m_Normal, -m_Distance);
        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public void Set3Points(Vector3 a, Vector3 b, Vector3 c) => this = new Plane(a, b, c);
        public void Flip() { m_Normal = -m_Normal; m_Distance = -m_Distance; }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
        public bool SameSide(Vector3 a, Vector3 b) => GetSide(a) == GetSide(b);
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
        public Rect Add(Rect rect) => new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
        public Rect Remove(Rect rect) => new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
        public override string ToString() => "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
    }

    // ---------------------------------------------------------------- text and GUI values

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [Serializable]
    public class GUIContent
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Texture m_Image;
        [SerializeField] string m_Tooltip = "";

        public static GUIContent none => new GUIContent("");

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { m_Text = src.m_Text; m_Image = src.m_Image; m_Tooltip = src.m_Tooltip; }

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Texture image { get => m_Image; set => m_Image = value; }
        public string tooltip { get => m_Tooltip; set => m_Tooltip = value ?? ""; }
        public override string ToString() => m_Text;
    }

    // ---------------------------------------------------------------- assets

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public Texture() { }
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize => new Vector2(width == 0 ? 0f : 1f / width, height == 0 ? 0f : 1f / height);
    }

    // Pixels are kept only once one is set; a blank texture reads as white.
    public class Texture2D : Texture
    {
        static Texture2D s_White, s_Black;
        public static Texture2D whiteTexture => s_White ??= new Texture2D(4, 4) { name = "UnityWhite" };
        public static Texture2D blackTexture => s_Black ??= new Texture2D(4, 4, Color.black) { name = "UnityBlack" };

        Color[] m_Pixels;
        readonly Color m_Fill = Color.white;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        Texture2D(int width, int height, Color fill) : this(width, height) { m_Fill = fill; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        public bool isReadable => true;

        Color[] Pixels()
        {
            if (m_Pixels == null || m_Pixels.Length != width * height)
            {
                m_Pixels = new Color[Math.Max(0, width * height)];
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = m_Fill;
            }
            return m_Pixels;
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return m_Fill;
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels == null ? m_Fill : m_Pixels[y * width + x];
        }
        public Color GetPixelBilinear(float u, float v) => GetPixel(Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height));
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels()[y * width + x] = color;
        }
        public Color[] GetPixels() => (Color[])Pixels().Clone();
        public void SetPixels(Color[] colors) { var p = Pixels(); Array.Copy(colors, p, Math.Min(colors.Length, p.Length)); }
        public Color32[] GetPixels32() => GetPixels().Select(c => (Color32)c).ToArray();
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; m_Pixels = null; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

        // Takes the size from a PNG header; other images keep the present size.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                m_Pixels = null;
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        Vector2 m_Pivot = new Vector2(50f, 50f);
        float m_PixelsPerUnit = 100f;
        Texture2D m_Texture;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight);
        // The pivot is given normalized (0..1 of the rect) and kept in pixels, as Unity reports it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) =>
            new Sprite
            {
                name = texture != null ? texture.name : "",
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit
            };

        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public bool packed => false;
        public Texture2D texture => m_Texture ??= new Texture2D(Mathf.Max(1, (int)m_Rect.width), Mathf.Max(1, (int)m_Rect.height)) { name = name };
        public Texture2D associatedAlphaSplitTexture => null;
        public Bounds bounds => new Bounds(new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f),
            new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f));
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();

        public Shader() { }

        // Every shader exists: Find gives one blank shader per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Found.TryGetValue(name, out var s) || s == null) s_Found[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count + 1; s_Ids[name] = id; s_Names.Add(name); }
            return id;
        }
        internal static string IdToName(int id) => id > 0 && id <= s_Names.Count ? s_Names[id - 1] : "#" + id;

        public bool isSupported => true;
        public int renderQueue => 2000;
        public int maximumLOD { get; set; } = -1;
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
    }

    // Properties are kept by name; a property never set reads as white, zero or null.
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        Shader m_Shader;
        int m_RenderQueue = -1;

        public Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            CopyPropertiesFromMaterial(source);
            foreach (var k in source.m_Keywords) m_Keywords.Add(k);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public int passCount => 1;
        public bool enableInstancing { get; set; }
        public string[] shaderKeywords { get => m_Keywords.ToArray(); set { m_Keywords.Clear(); if (value != null) foreach (var k in value) m_Keywords.Add(k); } }

        public bool HasProperty(string name) => true;
        public bool HasProperty(int nameID) => true;

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var v) ? v : Color.white;
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var v) ? v : null;
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in mat.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in mat.m_Scales) m_Scales[p.Key] = p.Value;
            foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in end.m_Floats) m_Floats[p.Key] = Mathf.Lerp(start.GetFloat(p.Key), p.Value, t);
            foreach (var p in end.m_Colors) m_Colors[p.Key] = Color.Lerp(start.GetColor(p.Key), p.Value, t);
        }
    }

    public class Font : Object
    {
        public static event Action<Font> textureRebuilt;

        public Font() { }
        public Font(string name) { this.name = name; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontNames = new[] { fontname } };
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "") { fontNames = fontnames };
        public static string[] GetOSInstalledFontNames() => new string[0];

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic => true;
        public int fontSize => 0;
        public int ascent => 16;
        public int lineHeight => 20;

        // Glyphs are always present: there is no font texture to fill.
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool HasCharacter(char c) => true;
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public bool legacy { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public bool empty => false;
        public Bounds localBounds { get; set; }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public bool preloadAudioData => true;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // ---------------------------------------------------------------- screen and input

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A landscape phone screen of 1280 x 720; the host may change it.
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    // Input as the host plays it: it sets the pointer, buttons, keys and touches (the Set... members are the stand-in's own).
    // A press or release set between frames shows in GetMouseButtonDown/Up (GetKeyDown/Up) during the next frame.
    public static class Input
    {
        static readonly bool[] s_Mouse = new bool[7];
        static readonly int[] s_MouseDown = Enumerable.Repeat(int.MinValue, 7).ToArray();
        static readonly int[] s_MouseUp = Enumerable.Repeat(int.MinValue, 7).ToArray();
        static readonly Dictionary<KeyCode, bool> s_Keys = new Dictionary<KeyCode, bool>();
        static readonly Dictionary<KeyCode, int> s_KeyDown = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_KeyUp = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, bool> s_Buttons = new Dictionary<string, bool>();
        static readonly Dictionary<string, int> s_ButtonDown = new Dictionary<string, int>();
        static readonly Dictionary<string, int> s_ButtonUp = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent => true;
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static string inputString { get; set; } = "";
        public static string compositionString => "";
        public static Vector3 acceleration { get; set; }
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];

        static int NextFrame => Time.frameCount + 1;
        static bool Button(int b) => b >= 0 && b < s_Mouse.Length;

        public static bool GetMouseButton(int button) => Button(button) && s_Mouse[button];
        public static bool GetMouseButtonDown(int button) => Button(button) && s_MouseDown[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => Button(button) && s_MouseUp[button] == Time.frameCount;

        public static void SetMouseButton(int button, bool pressed)
        {
            if (!Button(button) || s_Mouse[button] == pressed) return;
            s_Mouse[button] = pressed;
            if (pressed) s_MouseDown[button] = NextFrame; else s_MouseUp[button] = NextFrame;
        }

        public static bool GetKey(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButton(key - KeyCode.Mouse0) : s_Keys.TryGetValue(key, out var v) && v;
        public static bool GetKeyDown(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButtonDown(key - KeyCode.Mouse0) : s_KeyDown.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButtonUp(key - KeyCode.Mouse0) : s_KeyUp.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);
        static bool TryKey(string name, out KeyCode key) => Enum.TryParse((name ?? "").Replace(" ", ""), true, out key);

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (GetKey(key) == pressed && !(key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)) return;
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) { SetMouseButton(key - KeyCode.Mouse0, pressed); return; }
            s_Keys[key] = pressed;
            if (pressed) s_KeyDown[key] = NextFrame; else s_KeyUp[key] = NextFrame;
        }

        public static bool GetButton(string buttonName) => s_Buttons.TryGetValue(buttonName, out var v) && v;
        public static bool GetButtonDown(string buttonName) => s_ButtonDown.TryGetValue(buttonName, out var f) && f == Time.frameCount;
        public static bool GetButtonUp(string buttonName) => s_ButtonUp.TryGetValue(buttonName, out var f) && f == Time.frameCount;
        public static void SetButton(string buttonName, bool pressed)
        {
            if (GetButton(buttonName) == pressed) return;
            s_Buttons[buttonName] = pressed;
            if (pressed) s_ButtonDown[buttonName] = NextFrame; else s_ButtonUp[buttonName] = NextFrame;
        }

        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        public static void SetTouches(params Touch[] touches) => s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();

        public static bool anyKey => s_Mouse.Any(b => b) || s_Keys.Values.Any(v => v) || s_Touches.Length > 0;
        public static bool anyKeyDown => s_MouseDown.Any(f => f == Time.frameCount) || s_KeyDown.Values.Any(f => f == Time.frameCount);

        // Releases everything, as when the application loses focus (also used between tests).
        public static void ResetInputAxes()
        {
            Array.Clear(s_Mouse, 0, s_Mouse.Length);
            for (int i = 0; i < s_MouseDown.Length; i++) s_MouseDown[i] = s_MouseUp[i] = int.MinValue;
            s_Keys.Clear(); s_KeyDown.Clear(); s_KeyUp.Clear();
            s_Buttons.Clear(); s_ButtonDown.Clear(); s_ButtonUp.Clear();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            mouseScrollDelta = Vector2.zero;
        }
    }

    // ---------------------------------------------------------------- renderers

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        Material m_Instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public bool forceRenderingOff { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (m_Instance == null || !ReferenceEquals(shared, m_Instance))
                {
                    m_Instance = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                    sharedMaterial = m_Instance;
                }
                return m_Instance;
            }
            set { sharedMaterial = value; m_Instance = value; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) return new[] { material };
                var first = material;
                var result = sharedMaterials;
                result[0] = first;
                return result;
            }
            set { sharedMaterials = value; m_Instance = m_Materials.Length > 0 ? m_Materials[0] : null; }
        }

        public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; if (value != null) m_Size = (Vector2)value.bounds.size; } }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public float adaptiveModeThreshold { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null || transform == null) return base.bounds;
                var b = m_Sprite.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }
    public enum LineAlignment { View, Local, TransformZ = 1 }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                value = Math.Max(0, value);
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }
        [Obsolete] public int numPositions { get => positionCount; set => positionCount = value; }
        [Obsolete] public void SetVertexCount(int count) => positionCount = count;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
        public void SetPositions(Vector3[] positions) { m_Positions = new List<Vector3>(positions ?? new Vector3[0]); }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        [Obsolete] public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        [Obsolete] public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineTextureMode textureMode { get; set; }
        public LineAlignment alignment { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool emitting { get; set; } = true;
        public bool autodestruct { get; set; }
        public int positionCount => 0;
        public void Clear() { }
    }

    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        float m_Alpha = 1f;

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Alpha = alpha;
        public float GetAlpha() => m_Alpha;

        // The alpha seen on screen: this one times the enabled CanvasGroups above, up to one that ignores its parents.
        public float GetInheritedAlpha()
        {
            float a = m_Alpha;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.alpha;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return a;
        }

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public bool hasMoved => false;
        public int absoluteDepth => -1;
        public int materialCount { get; set; }
        public void Clear() { }
        public void SetMaterial(Material material, int index) { }
        public void SetTexture(Texture texture) { }
    }

    // ---------------------------------------------------------------- camera and canvas

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    // Screen and world meet through a plain orthographic mapping centred on the camera: the screen's middle is the
    // camera's position, orthographicSize world units span half the screen height, along the camera's right and up.
    public class Camera : Behaviour
    {
        static Camera s_Main;
        static int s_MainFrame = -1;

        // The first enabled camera tagged MainCamera on an active object; else the first enabled camera, else any.
        public static Camera main
        {
            get
            {
                if (s_MainFrame == Time.frameCount && s_Main != null && s_Main.isActiveAndEnabled && s_Main.CompareTag("MainCamera")) return s_Main;
                var cameras = FindObjectsOfType<Camera>();
                var found = cameras.FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"))
                    ?? cameras.FirstOrDefault(c => c.enabled) ?? cameras.FirstOrDefault();
                s_Main = found;
                s_MainFrame = Time.frameCount;
                return found;
            }
        }

        public static Camera current => main;
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public static int allCamerasCount => allCameras.Length;

        float m_Aspect = -1f;

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public int targetDisplay { get; set; }

        public int pixelWidth => Mathf.RoundToInt(rect.width * Screen.width);
        public int pixelHeight => Mathf.RoundToInt(rect.height * Screen.height);
        public Rect pixelRect
        {
            get => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1f;

        float UnitsPerPixel => pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f;
        Vector3 Position => transform != null ? transform.position : Vector3.zero;
        Quaternion Rotation => transform != null ? transform.rotation : Quaternion.identity;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var rot = Rotation;
            var d = position - Position;
            float upp = UnitsPerPixel;
            float x = upp > 0f ? Vector3.Dot(d, rot * Vector3.right) / upp : 0f;
            float y = upp > 0f ? Vector3.Dot(d, rot * Vector3.up) / upp : 0f;
            var pr = pixelRect;
            return new Vector3(pr.x + pr.width * 0.5f + x, pr.y + pr.height * 0.5f + y, Vector3.Dot(d, rot * Vector3.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var rot = Rotation;
            var pr = pixelRect;
            float upp = UnitsPerPixel;
            float x = (position.x - pr.x - pr.width * 0.5f) * upp;
            float y = (position.y - pr.y - pr.height * 0.5f) * upp;
            return Position + rot * Vector3.right * x + rot * Vector3.up * y + rot * Vector3.forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position) => ScreenToViewportPoint(WorldToScreenPoint(position));
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var pr = pixelRect;
            return new Vector3(pr.width > 0f ? (position.x - pr.x) / pr.width : 0f, pr.height > 0f ? (position.y - pr.y) / pr.height : 0f, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Rotation * Vector3.forward);
        public Ray ViewportPointToRay(Vector3 position) => ScreenPointToRay(ViewportToScreenPoint(position));

        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();
        static Material s_DefaultMaterial;
        public static Material GetDefaultCanvasMaterial() => s_DefaultMaterial ??= new Material { name = "Default UI Material" };

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public int targetDisplay { get; set; }
        public float normalizedSortingGridSize { get; set; } = 0.1f;
        public int renderOrder => 0;
        public bool isRootCanvas => transform == null || transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform != null ? transform.parent : null; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
    }

    // Plain maths between the screen and a RectTransform's plane: with no camera the screen point is the world point.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            var pos = new Vector3(screenPos.x, screenPos.y, -100f);
            return new Ray(pos, Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (rect == null) return false;
            var ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float dist))
            {
                // A ray lying in the plane, or starting behind it, still lands where the plane meets its line.
                float vdot = Vector3.Dot(ray.direction, plane.normal);
                if (Mathf.Approximately(vdot, 0f)) return false;
                dist = (-Vector3.Dot(ray.origin, plane.normal) - plane.distance) / vdot;
                worldPoint = ray.GetPoint(dist);
                return false;
            }
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world))
            {
                localPoint = rect.InverseTransformPoint(world);
                return true;
            }
            return false;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect != null && ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rt = child as RectTransform;
            if (rt == null) return new Bounds(Vector3.zero, Vector3.zero);
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var b = new Bounds(root.InverseTransformPoint(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(root.InverseTransformPoint(corners[i]));
            return b;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);
    }

    // ---------------------------------------------------------------- animation

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed, m_SpeedMultiplier;
        internal bool m_Loop;

        public int fullPathHash => m_FullPath;
        [Obsolete] public int nameHash => m_FullPath;
        public int shortNameHash => m_ShortName;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public int tagHash => m_Tag;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    // Records parameters and the state last played; every state exists, lasts one second and its normalized time
    // grows from the moment it was played (times speed). Triggers stay set until reset (no transitions consume them).
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        int m_ShortName, m_FullPath;
        string m_StateName;
        float m_Anchor = Time.time;
        float m_Accumulated;
        float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public bool hasBoundPlayables => false;
        public bool isOptimizable => false;
        public int layerCount => 1;
        public int parameterCount => m_Floats.Count + m_Ints.Count + m_Bools.Count;
        public string currentStateName => m_StateName;

        public float speed
        {
            get => m_Speed;
            set { m_Accumulated = StateTime; m_Anchor = Time.time; m_Speed = value; }
        }

        float StateTime => m_Accumulated + (Time.time - m_Anchor) * m_Speed;

        // Animator hashes are CRC-32 of the name.
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        void Enter(int shortName, int fullPath, string stateName, float normalizedTime)
        {
            bool same = m_ShortName == shortName && m_StateName == stateName;
            if (float.IsNegativeInfinity(normalizedTime) && same) return;
            m_ShortName = shortName;
            m_FullPath = fullPath;
            m_StateName = stateName;
            m_Accumulated = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_Anchor = Time.time;
        }

        void EnterByName(string stateName, float normalizedTime)
        {
            stateName ??= "";
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            string fullPath = dot >= 0 ? stateName : "Base Layer." + stateName;
            Enter(StringToHash(shortName), StringToHash(fullPath), shortName, normalizedTime);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => EnterByName(stateName, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Enter(stateNameHash, stateNameHash, null, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => EnterByName(stateName, fixedTime);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(stateNameHash, stateNameHash, null, fixedTime);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => CrossFade(stateName, normalizedTransitionDuration, layer, normalizedTimeOffset, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => EnterByName(stateName, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) => CrossFade(stateHashName, normalizedTransitionDuration, -1, float.NegativeInfinity, 0f);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) => CrossFade(stateHashName, normalizedTransitionDuration, layer, float.NegativeInfinity, 0f);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => CrossFade(stateHashName, normalizedTransitionDuration, layer, normalizedTimeOffset, 0f);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => Enter(stateHashName, stateHashName, null, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, 0f, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, 0f, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, fixedTimeOffset, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset, float normalizedTransitionTime) => EnterByName(stateName, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) => CrossFadeInFixedTime(stateHashName, fixedTransitionDuration, -1, 0f, 0f);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer) => CrossFadeInFixedTime(stateHashName, fixedTransitionDuration, layer, 0f, 0f);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer, float fixedTimeOffset) => CrossFadeInFixedTime(stateHashName, fixedTransitionDuration, layer, fixedTimeOffset, 0f);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer, float fixedTimeOffset, float normalizedTransitionTime) => Enter(stateHashName, stateHashName, null, fixedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            m_FullPath = m_FullPath, m_ShortName = m_ShortName, m_NormalizedTime = StateTime,
            m_Length = 1f, m_Speed = 1f, m_SpeedMultiplier = 1f, m_Loop = false
        };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public bool IsInTransition(int layerIndex) => false;
        public bool HasState(int layerIndex, int stateID) => true;

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out var v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Bools[id] = false;

        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : (layerIndex == 0 ? 1f : 0f);
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "";
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;

        // Advances the current state by hand, as a manual Animator.Update does.
        public void Update(float deltaTime) => m_Accumulated += deltaTime * m_Speed;

        public void Rebind()
        {
            m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear();
            m_ShortName = m_FullPath = 0; m_StateName = null;
            m_Accumulated = 0f; m_Anchor = Time.time;
        }
        public void StartPlayback() { }
        public void StopPlayback() { }
    }

    // Legacy Animation: a clip plays for its length (one second for a clip it does not hold) unless it loops.
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        string m_Playing;
        float m_Start;
        float m_Length;
        bool m_Loops;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public bool animatePhysics { get; set; }

        public bool isPlaying => m_Playing != null && (m_Loops || Time.time - m_Start < m_Length);
        public bool IsPlaying(string name) => isPlaying && m_Playing == name;

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => Play(clip != null ? clip.name : "", mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            animation ??= "";
            var c = GetClip(animation) ?? (clip != null && clip.name == animation ? clip : null);
            m_Playing = animation;
            m_Start = Time.time;
            m_Length = c != null ? c.length : 1f;
            var wrap = c != null && c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
            m_Loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { }

        public void Stop() => m_Playing = null;
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
        public void Rewind() => m_Start = Time.time;
        public void Rewind(string name) { if (m_Playing == name) m_Start = Time.time; }
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName) { if (clip != null) m_Clips[newName] = clip; }
        public void RemoveClip(string clipName) => m_Clips.Remove(clipName);
        public void RemoveClip(AnimationClip clip) { foreach (var k in m_Clips.Where(p => p.Value == clip).Select(p => p.Key).ToArray()) m_Clips.Remove(k); }
        public int GetClipCount() => m_Clips.Count;
        public AnimationClip GetClip(string name) => name != null && m_Clips.TryGetValue(name, out var c) ? c : null;
        public IEnumerator GetEnumerator() => m_Clips.Values.ToArray().GetEnumerator();
    }

    // ---------------------------------------------------------------- particles

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    // Plays for its duration (for ever when looping); particles outlive the emission by their start lifetime.
    // A system set to play on awake counts as playing from its creation while its object is active, until told otherwise.
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; constantMin = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? constantMax : constant;
            public float Evaluate(float time, float lerpFactor) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public Color Evaluate(float time) => color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) => this.ps = ps;
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public bool prewarm { get; set; }
            public MinMaxCurve startDelay { get => ps.m_StartDelay; set => ps.m_StartDelay = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public float startLifetimeMultiplier { get => ps.m_StartLifetime.constant; set { var c = ps.m_StartLifetime; c.constant = value; ps.m_StartLifetime = c; } }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public float startSpeedMultiplier { get => ps.m_StartSpeed.constant; set { var c = ps.m_StartSpeed; c.constant = value; ps.m_StartSpeed = c; } }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public float startSizeMultiplier { get => ps.m_StartSize.constant; set { var c = ps.m_StartSize; c.constant = value; ps.m_StartSize = c; } }
            public MinMaxCurve startRotation { get => ps.m_StartRotation; set => ps.m_StartRotation = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public MinMaxCurve gravityModifier { get => ps.m_Gravity; set => ps.m_Gravity = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.m_Space; set => ps.m_Space = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
            public ParticleSystemScalingMode scalingMode { get => ps.m_ScalingMode; set => ps.m_ScalingMode = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public int maxParticles { get => ps.m_MaxParticles; set => ps.m_MaxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) => this.ps = ps;
            public bool enabled { get => ps.m_Emission; set => ps.m_Emission = value; }
            public MinMaxCurve rateOverTime { get => ps.m_Rate; set => ps.m_Rate = value; }
            public float rateOverTimeMultiplier { get => ps.m_Rate.constant; set { var c = ps.m_Rate; c.constant = value; ps.m_Rate = c; } }
            public MinMaxCurve rateOverDistance { get; set; }
            [Obsolete] public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
            public int burstCount => 0;
        }

        float m_Duration = 5f;
        bool m_Loop = true;
        MinMaxCurve m_StartDelay = 0f;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartSpeed = 5f;
        MinMaxCurve m_StartSize = 1f;
        MinMaxCurve m_StartRotation = 0f;
        MinMaxGradient m_StartColor = Color.white;
        MinMaxCurve m_Gravity = 0f;
        ParticleSystemSimulationSpace m_Space;
        ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        float m_SimulationSpeed = 1f;
        bool m_PlayOnAwake = true;
        int m_MaxParticles = 1000;
        bool m_Emission = true;
        MinMaxCurve m_Rate = 10f;

        readonly float m_Created = Time.time;
        bool m_Told;
        bool m_Playing;
        bool m_Paused;
        float m_PlayStart;
        float m_PausedAt;
        float m_AliveUntil = float.NegativeInfinity;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        void Wake()
        {
            if (m_Told) return;
            if (m_PlayOnAwake && gameObject != null && gameObject.activeInHierarchy) { m_Told = true; m_Playing = true; m_PlayStart = m_Created; }
        }

        float Elapsed => (m_Paused ? m_PausedAt : Time.time) - m_PlayStart;

        bool Running
        {
            get
            {
                Wake();
                if (!m_Playing) return false;
                if (!m_Loop && Elapsed >= m_Duration)
                {
                    m_Playing = false;
                    m_AliveUntil = Math.Max(m_AliveUntil, m_PlayStart + m_Duration + m_StartLifetime.constant);
                    return false;
                }
                return true;
            }
        }

        public bool isPlaying => Running && !m_Paused;
        public bool isPaused { get { Wake(); return m_Paused; } }
        public bool isEmitting => isPlaying && m_Emission;
        public bool isStopped => !Running && !IsAlive(false);
        public float time { get => Running ? Elapsed : 0f; set { if (Running) m_PlayStart = (m_Paused ? m_PausedAt : Time.time) - value; } }
        public int particleCount
        {
            get
            {
                if (!IsAlive(false)) return 0;
                if (!isEmitting) return Time.time < m_AliveUntil ? 1 : 0;
                return Math.Max(1, Math.Min(m_MaxParticles, (int)(m_Rate.constant * Math.Min(Elapsed, m_StartLifetime.constant))));
            }
        }

        [Obsolete] public bool enableEmission { get => m_Emission; set => m_Emission = value; }
        [Obsolete] public float emissionRate { get => m_Rate.constant; set => m_Rate = value; }
        [Obsolete] public float duration => m_Duration;
        [Obsolete] public bool loop { get => m_Loop; set => m_Loop = value; }
        [Obsolete] public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        [Obsolete] public float startLifetime { get => m_StartLifetime.constant; set => m_StartLifetime = value; }
        [Obsolete] public float startSpeed { get => m_StartSpeed.constant; set => m_StartSpeed = value; }
        [Obsolete] public float startSize { get => m_StartSize.constant; set => m_StartSize = value; }
        [Obsolete] public Color startColor { get => m_StartColor.color; set => m_StartColor = value; }
        [Obsolete] public float startDelay { get => m_StartDelay.constant; set => m_StartDelay = value; }
        [Obsolete] public int maxParticles { get => m_MaxParticles; set => m_MaxParticles = value; }
        [Obsolete] public float playbackSpeed { get => m_SimulationSpeed; set => m_SimulationSpeed = value; }
        [Obsolete] public float gravityModifier { get => m_Gravity.constant; set => m_Gravity = value; }

        IEnumerable<ParticleSystem> Family(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                bool running = ps.Running;
                ps.m_Told = true;
                if (ps.m_Paused) { ps.m_PlayStart += Time.time - ps.m_PausedAt; ps.m_Paused = false; }
                else if (!running) { ps.m_Playing = true; ps.m_PlayStart = Time.time; }
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
            {
                bool running = ps.Running;
                ps.m_Told = true;
                if (running && stopBehavior == ParticleSystemStopBehavior.StopEmitting)
                    ps.m_AliveUntil = Math.Max(ps.m_AliveUntil, Time.time + ps.m_StartLifetime.constant);
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_AliveUntil = float.NegativeInfinity;
                ps.m_Playing = false;
                ps.m_Paused = false;
            }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
                if (ps.Running && !ps.m_Paused) { ps.m_Paused = true; ps.m_PausedAt = Time.time; }
        }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.Wake(); ps.m_AliveUntil = float.NegativeInfinity; } }

        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.m_Told = true;
                if (restart || !ps.m_Playing) { ps.m_Playing = true; ps.m_PlayStart = Time.time - t; }
                else ps.m_PlayStart -= t;
                ps.m_Paused = true;
                ps.m_PausedAt = Time.time;
            }
        }

        public void Emit(int count)
        {
            Wake();
            if (count > 0) m_AliveUntil = Math.Max(m_AliveUntil, Time.time + m_StartLifetime.constant);
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
                if (ps.Running || Time.time < ps.m_AliveUntil) return true;
            return false;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public int sortingFudge { get; set; }
    }

    // ---------------------------------------------------------------- audio

    public class AudioSource : Behaviour
    {
        float m_Start;
        bool m_Playing;
        bool m_Paused;
        float m_PausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioClip lastOneShot { get; private set; }

        float Length => clip != null ? clip.length : 0f;
        public bool isPlaying => m_Playing && !m_Paused && isActiveAndEnabled && (loop || (Time.time - m_Start) * Mathf.Abs(pitch) < Length);
        public float time
        {
            get => m_Playing ? ((m_Paused ? m_PausedAt : Time.time) - m_Start) * Mathf.Abs(pitch) % Math.Max(Length, 1e-6f) : 0f;
            set => m_Start = (m_Paused ? m_PausedAt : Time.time) - value / Math.Max(Mathf.Abs(pitch), 1e-6f);
        }

        public void Play() { m_Playing = true; m_Paused = false; m_Start = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); m_Start += delay; }
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.time; } }
        public void UnPause() { if (m_Paused) { m_Start += Time.time - m_PausedAt; m_Paused = false; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // ---------------------------------------------------------------- physics components (no simulation)

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                if (transform == null) return new Bounds(center, size);
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform != null ? transform.TransformPoint(center) : center, Vector3.one * radius * 2f);
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; } = Vector2.zero;
        public bool usedByEffector { get; set; }
        public float density { get; set; } = 1f;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public virtual Bounds bounds => new Bounds(transform != null ? transform.TransformPoint(offset) : (Vector3)offset, Vector3.zero);
        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        public override Bounds bounds
        {
            get
            {
                if (transform == null) return new Bounds(offset, size);
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                float s = transform != null ? Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y)) : 1f;
                return new Bounds(transform != null ? transform.TransformPoint(offset) : (Vector3)offset, new Vector3(2f * radius * s, 2f * radius * s, 0f));
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
        public int pathCount => 1;
    }

    // Made by whoever reports a contact (nothing collides by itself here).
    public class Collision2D
    {
        public Collision2D() { }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get; set; }
        public Rigidbody2D otherRigidbody { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public bool enabled { get; set; } = true;
        public int contactCount => 0;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : rigidbody != null ? rigidbody.gameObject : null;
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }

        // Kinematic moves land at once on the transform.
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / Math.Max(mass, 1e-6f); break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force * Time.fixedDeltaTime / Math.Max(mass, 1e-6f); break;
            }
        }
        public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime / Math.Max(mass, 1e-6f); }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() => velocity == Vector3.zero && angularVelocity == Vector3.zero;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
        public bool enablePreprocessing { get; set; } = true;
    }

    public class HingeJoint : Joint
    {
        public bool useMotor { get; set; }
        public bool useLimits { get; set; }
        public bool useSpring { get; set; }
        public float angle => 0f;
        public float velocity => 0f;
    }

    public class FixedJoint : Joint { }

    public class Rigidbody2D : Component
    {
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public float inertia { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }
        public bool useAutoMass { get; set; }
        public Vector2 centerOfMass { get; set; }

        public void MovePosition(Vector2 position) => this.position = position;
        public void MoveRotation(float angle) => rotation = angle;
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            velocity += mode == ForceMode2D.Impulse ? force / Math.Max(mass, 1e-6f) : force * Time.fixedDeltaTime / Math.Max(mass, 1e-6f);
        }
        public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            float deg = torque * Mathf.Rad2Deg / Math.Max(inertia, 1e-6f);
            angularVelocity += mode == ForceMode2D.Impulse ? deg : deg * Time.fixedDeltaTime;
        }
        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0f; }
        public void WakeUp() { }
        public bool IsSleeping() => velocity == Vector2.zero && angularVelocity == 0f;
        public bool IsAwake() => !IsSleeping();
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public Vector2 reactionForce => Vector2.zero;
        public float reactionTorque => 0f;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
        public bool useLimits { get; set; }
        public JointMotor2D motor { get; set; } = new JointMotor2D { maxMotorTorque = 10000f };
        public JointAngleLimits2D limits { get; set; } = new JointAngleLimits2D { min = 0f, max = 359f };
        public float referenceAngle => 0f;
        public float jointAngle => transform != null ? transform.eulerAngles.z : 0f;
        public float jointSpeed => attachedRigidbody != null ? attachedRigidbody.angularVelocity : 0f;
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    // Stand-in for the Unity engine: the namespace the game imports; nothing in it is used.
    public class LocalUser { }
}
