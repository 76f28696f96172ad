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
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    // ---------------------------------------------------------------- text and GUI values

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    [Serializable]
    public class GUIContent
    {
        [SerializeField] string m_Text = "";

        public GUIContent() { }

        public override string ToString() => m_Text;
    }

    // ---------------------------------------------------------------- assets

    public class Texture : Object
    {
        public Texture() { }
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;
        public static Texture2D whiteTexture => s_White ??= new Texture2D(4, 4) { name = "UnityWhite" };

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect is a fixed 100 by 100 at 100 pixels per unit; in Unity both come from the
        /// values given to Sprite.Create.
        /// </summary>
        Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        float m_PixelsPerUnit = 100f;
        Texture2D m_Texture;

        public Sprite() { }

        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;
        /// <summary>
        /// Unity gives the texture the sprite was created from. Here one is made on first read,
        /// sized from the rect with at least one pixel per side, and named after the sprite.
        /// </summary>
        public Texture2D texture => m_Texture ??= new Texture2D(Mathf.Max(1, (int)m_Rect.width), Mathf.Max(1, (int)m_Rect.height)) { name = name };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public Shader() { }

        // Every shader exists: Find gives one blank shader per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unity's Shader.Find returns null for a name it cannot find. Here the first call for
            // a name makes the shader, and later calls return that same object.
            if (!s_Found.TryGetValue(name, out var s) || s == null) s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    // Textures, their scales and offsets are kept by name; one never set reads as null, one or zero.
    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material() { }
        /// <summary>
        /// The shader argument is ignored and no shader is kept; Unity's Material(Shader) builds a
        /// material that uses the given shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in mat.m_Scales) m_Scales[p.Key] = p.Value;
            foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public Material material { get; set; }

        // Glyphs are always present: there is no font texture to fill.
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>
        /// This is settable here; in Unity an AnimationClip's length is read-only and comes from
        /// its curves.
        /// </summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
    }

    // ---------------------------------------------------------------- screen and input

    // A landscape phone screen of 1280 x 720; the host may change it.
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    // Input as the host plays it: it sets the pointer and the buttons (SetMouseButton is the stand-in's own).
    public static class Input
    {
        static readonly bool[] s_Mouse = new bool[7];

        public static Vector3 mousePosition { get; set; }

        static bool Button(int b) => b >= 0 && b < s_Mouse.Length;

        public static bool GetMouseButton(int button) => Button(button) && s_Mouse[button];

        public static void SetMouseButton(int button, bool pressed)
        {
            if (Button(button)) s_Mouse[button] = pressed;
        }

        // Releases everything, as when the application loses focus (also used between tests).
        public static void ResetInputAxes() => Array.Clear(s_Mouse, 0, s_Mouse.Length);
    }

    // ---------------------------------------------------------------- renderers

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        Material m_Instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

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
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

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
        [Obsolete] public void SetVertexCount(int count) => positionCount = count;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }

    public class CanvasRenderer : Component
    {
        float m_Alpha = 1f;

        public void SetAlpha(float alpha) => m_Alpha = alpha;
    }

    // ---------------------------------------------------------------- camera and canvas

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
                // Unity gives null when no enabled camera is tagged MainCamera. Here an untagged
                // enabled camera is returned instead, or else a disabled one, and null comes back
                // only when there is no camera at all.
                var found = cameras.FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"))
                    ?? cameras.FirstOrDefault(c => c.enabled) ?? cameras.FirstOrDefault();
                s_Main = found;
                s_MainFrame = Time.frameCount;
                return found;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => Mathf.RoundToInt(rect.width * Screen.width);
        public int pixelHeight => Mathf.RoundToInt(rect.height * Screen.height);
        public Rect pixelRect
        {
            get => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }

        float UnitsPerPixel => pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f;
        Vector3 Position => transform != null ? transform.position : Vector3.zero;
        Quaternion Rotation => transform != null ? transform.rotation : Quaternion.identity;

        /// <summary>
        /// This always maps orthographically, even when orthographic is false, where Unity would
        /// project with the field of view. For example, size 5 on a 720-pixel-high view gives
        /// 10/720 units per pixel, so a point 1 unit along the camera's right lands 72 pixels right
        /// of centre.
        /// </summary>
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

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Rotation * Vector3.forward);
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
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
                // When it returns false, Unity leaves worldPoint at zero. Here a ray aimed away
                // from the plane still reports the crossing point behind its origin.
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
    }

    // ---------------------------------------------------------------- animation

    public struct AnimatorStateInfo
    {
        internal int m_ShortName;
        internal float m_NormalizedTime, m_Length;

        public int shortNameHash => m_ShortName;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
    }

    // Records parameters and the state last played; every state exists, lasts one second and its normalized time
    // grows from the moment it was played (times speed). Triggers stay set until reset (no transitions consume them).
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        int m_ShortName;
        string m_StateName;
        float m_Anchor = Time.time;
        float m_Accumulated;
        float m_Speed = 1f;

        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;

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

        void Enter(int shortName, string stateName, float normalizedTime)
        {
            bool same = m_ShortName == shortName && m_StateName == stateName;
            if (float.IsNegativeInfinity(normalizedTime) && same) return;
            m_ShortName = shortName;
            m_StateName = stateName;
            m_Accumulated = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_Anchor = Time.time;
        }

        void EnterByName(string stateName, float normalizedTime)
        {
            stateName ??= "";
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            Enter(StringToHash(shortName), shortName, normalizedTime);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        /// <summary>
        /// The layer is ignored, and one state is kept for the whole animator. Unity plays the
        /// state on the given layer, with -1 meaning the first layer that holds it.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => EnterByName(stateName, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Enter(stateNameHash, null, normalizedTime);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity, 0f);
        /// <summary>
        /// The transition duration and time are ignored: the new state is entered at once, where
        /// Unity blends from the current state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => EnterByName(stateName, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) => CrossFade(stateHashName, normalizedTransitionDuration, -1, float.NegativeInfinity, 0f);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => CrossFade(stateHashName, normalizedTransitionDuration, layer, normalizedTimeOffset, 0f);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => Enter(stateHashName, null, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, 0f, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset, float normalizedTransitionTime) => EnterByName(stateName, fixedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            m_ShortName = m_ShortName, m_NormalizedTime = StateTime, m_Length = 1f
        };
        public bool HasState(int layerIndex, int stateID) => true;

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(int id) => m_Bools[id] = false;

        public void Rebind()
        {
            m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear();
            m_ShortName = 0; m_StateName = null;
            m_Accumulated = 0f; m_Anchor = Time.time;
        }
    }

    // Legacy Animation: its clip plays for its length (any other name for one second) unless it loops.
    public class Animation : Behaviour, IEnumerable
    {
        string m_Playing;
        float m_Start;
        float m_Length;
        bool m_Loops;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public bool isPlaying => m_Playing != null && (m_Loops || Time.time - m_Start < m_Length);

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => Play(clip != null ? clip.name : "", mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            animation ??= "";
            var c = clip != null && clip.name == animation ? clip : null;
            m_Playing = animation;
            m_Start = Time.time;
            m_Length = c != null ? c.length : 1f;
            var wrap = c != null && c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
            m_Loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
            // Unity's Play returns false when the animation cannot be played, such as a name with
            // no clip; here every call reports true.
            return true;
        }

        public void Stop() => m_Playing = null;

        /// <summary>
        /// This enumerates nothing; Unity's Animation yields an AnimationState for each of its
        /// clips.
        /// </summary>
        public IEnumerator GetEnumerator() => Array.Empty<AnimationClip>().GetEnumerator();
    }

    // ---------------------------------------------------------------- particles

    // Loops until stopped; particles outlive the emission by their start lifetime (five seconds).
    // A system plays on awake: it counts as playing from its creation while its object is active, until told otherwise.
    public class ParticleSystem : Component
    {
        const float StartLifetime = 5f;
        bool m_Emission = true;
        bool m_Told;
        bool m_Playing;
        float m_AliveUntil = float.NegativeInfinity;

        void Wake()
        {
            if (m_Told) return;
            if (gameObject != null && gameObject.activeInHierarchy) { m_Told = true; m_Playing = true; }
        }

        [Obsolete] public bool enableEmission { get => m_Emission; set => m_Emission = value; }

        IEnumerable<ParticleSystem> Family(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() { foreach (var ps in Family(true)) ps.m_Told = ps.m_Playing = true; }

        public void Stop()
        {
            foreach (var ps in Family(true))
            {
                ps.Wake();
                if (ps.m_Playing) ps.m_AliveUntil = Math.Max(ps.m_AliveUntil, Time.time + StartLifetime);
                ps.m_Told = true;
                ps.m_Playing = false;
            }
        }

        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.Wake(); ps.m_AliveUntil = float.NegativeInfinity; } }

        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Wake();
                if (ps.m_Playing || Time.time < ps.m_AliveUntil) return true;
            }
            return false;
        }
    }

    // ---------------------------------------------------------------- audio

    public class AudioSource : Behaviour
    {
        public bool loop { get; set; }
        public bool mute { get; set; }
    }

    // ---------------------------------------------------------------- physics components (no simulation)

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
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
                // Rotation is not applied to the extents. Unity's bounds is the world-space box
                // enclosing the rotated collider, so for a rotated object Unity's box is larger
                // than this one.
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    // Made by whoever reports a contact (nothing collides by itself here).
    public class Collision2D
    {
        public Collision2D() { }
    }

    public class Rigidbody : Component
    {
        // Kinematic moves land at once on the transform.
        public void MovePosition(Vector3 position) => transform.position = position;
        /// <summary>
        /// Both moves set the transform during the call; Unity's Rigidbody applies them in the next
        /// physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }

    public class Rigidbody2D : Component
    {
        public float angularVelocity { get; set; }
    }

    public class Joint2D : Behaviour
    {
    }

    public class AnchoredJoint2D : Joint2D
    {
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    // Stand-in for the Unity engine: the namespace the game imports; nothing in it is used.
    public class LocalUser { }
}
