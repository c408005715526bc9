// Stand-in for Unity's engine: renderers, audio, animation, camera and assets; nothing is drawn or played (only what src/ uses).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] bool _ownMaterial;
        [NonSerialized] readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();
        public int sortingOrder;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material material
        {
            get { if (!_ownMaterial) { m_Material = m_Material == null ? new Material((Shader)null) : new Material(m_Material); _ownMaterial = true; } return m_Material; }
            set { m_Material = value; _ownMaterial = false; }
        }
        /// <summary>
        /// The bounds here are a zero-size box at the transform's position, while Unity's renderer
        /// bounds enclose the drawn geometry in world space.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.values = new Dictionary<int, object>(_block.values);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.values = new Dictionary<int, object>(properties.values);

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var corners = Enumerable.Range(0, 8).Select(i => t.TransformPoint(new Vector3(i % 2 == 0 ? local.min.x : local.max.x, i / 2 % 2 == 0 ? local.min.y : local.max.y, i / 4 == 0 ? local.min.z : local.max.z))).ToArray();
            var min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z));
            var max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z));
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds => sprite == null ? base.bounds : WorldBounds(transform, sprite.bounds);
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        public float startWidth = 1f, endWidth = 1f;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position; else Debug.LogError("LineRenderer.SetPosition index out of bounds!"); }
        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool _playing;
        public bool isPlaying => _playing;
        public void Play(bool withChildren = true) { foreach (var ps in Family(withChildren)) ps._playing = true; }
        /// <summary>
        /// The stop behavior is ignored, since no particles exist here to clear or keep.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var ps in Family(withChildren)) ps._playing = false; }
        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool _playing;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool isPlaying => _playing;
        /// <summary>
        /// Once set, isPlaying stays true until Stop, while in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() => _playing = true;
        public void Stop() => _playing = false;
        /// <summary>
        /// Nothing is played and isPlaying does not change here, while Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) { _parameters[name] = true; Engine.TriggerSet(this, name); }
        public void SetBool(string name, bool value) => _parameters[name] = value;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public static Camera main => Engine.LiveComponents(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// The camera is taken as orthographic and unrotated, looking along +z, and z is simply
        /// added to the camera's z, while Unity uses the camera's real projection and rotation.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v) { var p = transform.position; return new Vector3(p.x + (v.x * 2f - 1f) * orthographicSize * aspect, p.y + (v.y * 2f - 1f) * orthographicSize, p.z + v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), transform.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Dot(normal, inPoint); }
        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public bool Raycast(Ray ray, out float enter)
        {
            float d = Dot(ray.direction, normal), n = -Dot(ray.origin, normal) - distance;
            if (Math.Abs(d) < 1e-6f) { enter = 0f; return false; }
            enter = n / d;
            return enter > 0f;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Vector2 _pivot;
        public Bounds bounds => new Bounds(new Vector3((0.5f - _pivot.x) * rect.width / pixelsPerUnit, (0.5f - _pivot.y) * rect.height / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect, _pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader, made on first request and shared after that, while Unity
        /// returns null for a shader that is not in the build.
        /// </summary>
        public static Shader Find(string name) => shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name };
        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        [NonSerialized] internal Dictionary<int, object> values = new Dictionary<int, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; values = new Dictionary<int, object>(source.values); }
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();
        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; }
        /// <summary>
        /// ReadPixels and Apply do nothing here, since no pixels are stored.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
    }

    public static class ImageConversion
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG data is accepted and only its width and height are read from the header,
            // while Unity also loads JPG data and reads the pixels.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            tex.width = BigEndian(data, 16);
            tex.height = BigEndian(data, 20);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            // The encoded image always holds all-zero RGBA pixels of the texture's size, whatever
            // the texture format, while Unity encodes the texture's real pixels.
            var raw = new byte[(tex.width * 4 + 1) * tex.height];
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, tex.width);
            WriteBigEndian(ihdr, 4, tex.height);
            ihdr[8] = 8; ihdr[9] = 6;
            var png = new MemoryStream();
            png.Write(signature, 0, 8);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
        static void WriteBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var b = new byte[4];
            WriteBigEndian(b, 0, data.Length); s.Write(b, 0, 4);
            s.Write(body, 0, body.Length);
            uint c = 0xFFFFFFFF;
            foreach (var x in body) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            WriteBigEndian(b, 0, (int)~c); s.Write(b, 0, 4);
        }
    }

    public class Font : Object { }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7f;
        public Vector3 angularVelocity;
        /// <summary>Changes the spin at once by the torque in the body's own axes over one physics step (unit inertia), capped at maxAngularVelocity.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            var w = angularVelocity + transform.rotation * torque * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f);
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }
    }

    public class Collider : Component
    {
        /// <summary>
        /// A zero-size box at the transform's position, while Unity's collider bounds enclose the
        /// collider's shape in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
