// Stand-in for UnityEngine.Resources and the asset types the game names (TextAsset, Sprite, Texture, Material, Shader, Mesh, Font):
// Resources loads from the stand-in's asset database; art is blank (a name and the values it is given).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)StandIn.Assets.LoadResource(path, typeof(T));
        public static Object Load(string path) => StandIn.Assets.LoadResource(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => StandIn.Assets.LoadResource(path, systemTypeInstance);
        public static T[] LoadAll<T>(string path) where T : Object => StandIn.Assets.LoadAllResources(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => StandIn.Assets.LoadAllResources(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance) => StandIn.Assets.LoadAllResources(path, systemTypeInstance);
        /// <summary>
        /// Loads at once and returns a request that is already done with its asset set. Unity's
        /// LoadAsync loads in the background and completes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
        /// <summary>
        /// Frees nothing and returns an operation that is already complete. Unity unloads assets
        /// that nothing references, and finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// The body is empty here, while Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Goes through FindObjectsOfType with inactive objects included. Unity's version also
        /// returns loaded assets and hidden objects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }
        internal ResourceRequest(Object asset) { this.asset = asset; Complete(); }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        internal byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
        public byte[] bytes => m_Bytes ?? Encoding.UTF8.GetBytes(m_Text);
        public long dataSize => bytes.Length;
        public override string ToString() => m_Text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Each call makes a new blank 4x4 texture, whereas Unity hands out one shared texture
        /// filled with white or black.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
        /// <summary>
        /// SetPixel and Apply store nothing, and GetPixel always gives clear. In Unity, pixels that
        /// are set and applied can be read back.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public void Apply() { }
        /// <summary>
        /// Returns an empty array, while Unity returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => Array.Empty<byte>();
        /// <summary>
        /// Reads nothing, keeps the size and always returns true. Unity decodes the image into the
        /// texture and returns false on data it can't load.
        /// </summary>
        public bool LoadImage(byte[] data) => true;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Rect m_Rect;
        internal Vector2 m_Pivot;
        internal float m_PixelsPerUnit = 100f;

        public Sprite() { }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        /// <summary>
        /// The bounds are centred on the origin whatever the pivot, while Unity offsets them by the
        /// pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0));
        public Vector4 border => Vector4.zero;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>
        /// Makes a shader for any name, while Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }

        internal static string IdToName(int id) => s_Ids.FirstOrDefault(p => p.Value == id).Key ?? id.ToString();

        /// <summary>
        /// The global setters keep nothing, while Unity applies the value to every shader.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalFloat(int nameID, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
    }

    /// <summary>A material keeps the values set on it (no shading happens).</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Values) m_Values[p.Key] = p.Value;
            foreach (var k in source.m_Keywords) m_Keywords.Add(k);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public int renderQueue { get; set; }
        public string[] shaderKeywords { get => m_Keywords.ToArray(); set { m_Keywords.Clear(); foreach (var k in value) m_Keywords.Add(k); } }

        static string N(int id) => Shader.IdToName(id);

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int nameID, float value) => m_Values[N(nameID)] = value;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(N(nameID));
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetInt(int nameID, int value) => m_Values[N(nameID)] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetInteger(int nameID, int value) => SetInt(nameID, value);
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int nameID, Color value) => m_Values[N(nameID)] = value;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
        public Color GetColor(int nameID) => GetColor(N(nameID));
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetVector(int nameID, Vector4 value) => m_Values[N(nameID)] = value;
        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out var v) && v is Vector4 c ? c : Vector4.zero;
        public Vector4 GetVector(int nameID) => GetVector(N(nameID));
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[N(nameID)] = value;
        public Texture GetTexture(string name) => m_Values.TryGetValue(name, out var v) ? v as Texture : null;
        public Texture GetTexture(int nameID) => GetTexture(N(nameID));
        /// <summary>
        /// True only once a value was set under that name, while Unity asks the shader whether it
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) => m_Values.ContainsKey(name);
        public bool HasProperty(int nameID) => m_Values.ContainsKey(N(nameID));
        public bool HasFloat(string name) => m_Values.ContainsKey(name);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var p in mat.m_Values) m_Values[p.Key] = p.Value; }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int nameID, float value) => m_Values[Shader.IdToName(nameID)] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int nameID, Color value) => m_Values[Shader.IdToName(nameID)] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Clear() => m_Values.Clear();
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Bounds bounds { get; set; }
        /// <summary>
        /// Leaves the bounds as they were set, while Unity computes them from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; internal set; } = Array.Empty<AnimationClip>();
    }

    public sealed class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// Gets null and ignores sets, while Unity gets or sets the override for the named clip.
        /// </summary>
        public AnimationClip this[string name] { get => null; set { } }
        public AnimationClip this[AnimationClip clip] { get => clip; set { } }
    }
}
