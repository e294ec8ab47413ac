// Stand-in for the Unity engine's rendering, audio and asset types. Nothing is drawn or played:
// these hold the values the mod sets, so the host can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, Color> _globales = new Dictionary<int, Color>();
        public bool isSupported = true;

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }

        public static void SetGlobalColor(int nameID, Color value) => _globales[nameID] = value;
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> m_valores = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) => m_valores[nameID] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        private readonly MaterialPropertyBlock _bloque = new MaterialPropertyBlock();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            foreach (var par in _bloque.m_valores) properties.m_valores[par.Key] = par.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            foreach (var par in properties.m_valores) _bloque.m_valores[par.Key] = par.Value;
        }
    }

    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        /// <summary>
        /// Here the count is taken from the array and the points are not kept. In Unity,
        /// positionCount must be set first and SetPositions stores the points.
        /// </summary>
        public void SetPositions(Vector3[] positions) => positionCount = positions.Length;
    }

    public class ParticleSystem : Component
    {
        public bool m_bucle;
        public float m_duracion = 1f;
        public bool m_emitiendo = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public bool loop { get => _ps.m_bucle; set => _ps.m_bucle = value; }
            public float duration => _ps.m_duracion;
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps.m_emitiendo; set => _ps.m_emitiendo = value; }
        }
    }

    public class Light : Behaviour
    {
        public float range = 10f;
        public float intensity = 1f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Texture
    {
        private Color32[] _pixeles;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixeles = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])_pixeles.Clone();
        public void SetPixels32(Color32[] colors) => _pixeles = (Color32[])colors.Clone();
        public void Apply(bool updateMipmaps = true) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>
        /// Here this only makes a new object named after the path, while Unity returns its built-in
        /// asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// Asset bundles hold engine-made content that cannot be read here: opening one gives null, the
    /// engine's answer for data it cannot load.
    /// </summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308,
    }
}
