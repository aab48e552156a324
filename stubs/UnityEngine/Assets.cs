// Stands in for the Unity engine: asset types (TextAsset, Texture/Texture2D/RenderTexture, Sprite, Material, Shader,
// AudioClip, Font, Mesh, clips). Nothing is drawn or played; every call keeps the values it was given.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text { get { var s = Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public byte[] bytes => data;
        public long dataSize => data.Length;
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48, ASTC_6x6 = 50, ASTC_8x8 = 51 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
        public int mipmapCount => 1;
        public Vector2 texelSize => new Vector2(width == 0 ? 0 : 1f / width, height == 0 ? 0 : 1f / height);
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public bool isReadable => true;
        public byte[] imageBytes { get; private set; }
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; this.format = format; pixels = new Color32[Math.Max(0, width * height)]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }
        public static Texture2D whiteTexture => Filled(Color.white);
        public static Texture2D blackTexture => Filled(Color.black);
        public static Texture2D grayTexture => Filled(Color.gray);
        static Texture2D Filled(Color c) { var t = new Texture2D(4, 4); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = c; return t; }
        public bool Reinitialize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        public bool Resize(int w, int h) => Reinitialize(w, h);
        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => Array.ConvertAll(pixels, p => (Color)p);
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public void Compress(bool highQuality) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public byte[] EncodeToPNG() => imageBytes ?? new byte[0];
        public byte[] EncodeToJPG() => imageBytes ?? new byte[0];
        public byte[] EncodeToJPG(int quality) => EncodeToJPG();
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            imageBytes = data;
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w; height = h; pixels = new Color32[0];
            return true;
        }
        public void LoadRawTextureData(byte[] data) { imageBytes = data; }
        public byte[] GetRawTextureData() => imageBytes ?? new byte[0];
        // reads the picture size from a PNG or JPEG header; the pixels themselves are not decoded
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19]; h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; return true; }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool enableRandomWrite { get; set; }
        public bool created { get; private set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format) { }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public bool IsCreated() => created;
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { temp?.Release(); }
    }

    public enum SpriteMeshType { FullRect, Tight }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Vector2[] uv => new Vector2[0];
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public int maximumLOD { get; set; }
        public bool isSupported => true;
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; } }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void WarmupAllShaders() { }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public struct ShaderVariant
        {
            public Shader shader; public UnityEngine.Rendering.PassType passType; public string[] keywords;
            public ShaderVariant(Shader shader, UnityEngine.Rendering.PassType passType, params string[] keywords) { this.shader = shader; this.passType = passType; this.keywords = keywords; }
        }
        readonly List<ShaderVariant> variants = new List<ShaderVariant>();
        public int shaderCount => variants.Count;
        public int variantCount => variants.Count;
        public bool isWarmedUp { get; private set; }
        public bool Add(ShaderVariant v) { variants.Add(v); return true; }
        public bool Contains(ShaderVariant v) => variants.Contains(v);
        public void Clear() => variants.Clear();
        public void WarmUp() => isWarmedUp = true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords { get => new List<string>(keywords).ToArray(); set { keywords.Clear(); if (value != null) keywords.UnionWith(value); } }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }
        public Material() { }
        static string Key(int id) => "#" + id;
        T Get<T>(string key, T dflt) => props.TryGetValue(key, out var v) && v is T t ? t : dflt;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public bool HasProperty(string name) => props.ContainsKey(name);
        public bool HasProperty(int id) => props.ContainsKey(Key(id));
        public void SetFloat(string name, float v) => props[name] = v;
        public void SetFloat(int id, float v) => props[Key(id)] = v;
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int id) => Get(Key(id), 0f);
        public void SetInt(string name, int v) => props[name] = (float)v;
        public void SetInt(int id, int v) => props[Key(id)] = (float)v;
        public int GetInt(string name) => (int)Get(name, 0f);
        public int GetInt(int id) => (int)Get(Key(id), 0f);
        public void SetColor(string name, Color v) => props[name] = v;
        public void SetColor(int id, Color v) => props[Key(id)] = v;
        public Color GetColor(string name) => Get(name, Color.white);
        public Color GetColor(int id) => Get(Key(id), Color.white);
        public void SetVector(string name, Vector4 v) => props[name] = v;
        public void SetVector(int id, Vector4 v) => props[Key(id)] = v;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Vector4 GetVector(int id) => Get(Key(id), Vector4.zero);
        public void SetTexture(string name, Texture v) => props[name] = v;
        public void SetTexture(int id, Texture v) => props[Key(id)] = v;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int id) => Get<Texture>(Key(id), null);
        public void SetTextureOffset(string name, Vector2 v) => props[name + "_ST_offset"] = v;
        public void SetTextureOffset(int id, Vector2 v) => props[Key(id) + "_ST_offset"] = v;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST_offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 v) => props[name + "_ST_scale"] = v;
        public void SetTextureScale(int id, Vector2 v) => props[Key(id) + "_ST_scale"] = v;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST_scale", Vector2.one);
        public void SetFloatArray(string name, float[] values) => props[name] = values;
        public void SetFloatArray(int id, float[] values) => props[Key(id)] = values;
        public void SetMatrix(string name, Matrix4x4 m) => props[name] = m;
        public void SetMatrix(int id, Matrix4x4 m) => props[Key(id)] = m;
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
        public bool SetPass(int pass) => true;
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public bool isEmpty => props.Count == 0;
        public void Clear() => props.Clear();
        public void SetFloat(string name, float v) => props[name] = v;
        public void SetFloat(int id, float v) => props["#" + id] = v;
        public void SetColor(string name, Color v) => props[name] = v;
        public void SetColor(int id, Color v) => props["#" + id] = v;
        public void SetVector(string name, Vector4 v) => props[name] = v;
        public void SetVector(int id, Vector4 v) => props["#" + id] = v;
        public void SetTexture(string name, Texture v) => props[name] = v;
        public void SetTexture(int id, Texture v) => props["#" + id] = v;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int id) => GetFloat("#" + id);
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool preloadAudioData => true;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / Math.Max(1, frequency) };
        public bool SetData(float[] data, int offsetSamples) => true;
        public bool GetData(float[] data, int offsetSamples) => true;
    }

    public class Font : Object
    {
        public Material material { get; set; }
        public bool dynamic => true;
        public int fontSize { get; set; }
        public Font() { }
        public Font(string name) { this.name = name; }
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetVertices(Vector3[] v) => vertices = v;
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); }
        public void SetUVs(int channel, Vector2[] v) { if (channel == 0) uv = v; }
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public void SetColors(List<Color32> c) => colors32 = c.ToArray();
        public void SetColors(Color[] c) => colors = c;
        public void SetColors(Color32[] c) => colors32 = c;
        public void SetColors(Color32[] c, int start, int length, UnityEngine.Rendering.MeshUpdateFlags flags = 0) { colors32 = (Color32[])c.Clone(); }
        public void SetColors(Color[] c, int start, int length, UnityEngine.Rendering.MeshUpdateFlags flags = 0) { colors = (Color[])c.Clone(); }
        public void SetVertices(Vector3[] v, int start, int length, UnityEngine.Rendering.MeshUpdateFlags flags = 0) { vertices = (Vector3[])v.Clone(); }
        public UnityEngine.Rendering.IndexFormat indexFormat { get; set; }
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => triangles = indices;
        public void SetVertexBufferParams(int vertexCount, params UnityEngine.Rendering.VertexAttributeDescriptor[] attributes) { }
        public void SetIndexBufferParams(int indexCount, UnityEngine.Rendering.IndexFormat format) { }
        public void SetVertexBufferData<T>(T[] data, int dataStart, int meshBufferStart, int count, int stream = 0, UnityEngine.Rendering.MeshUpdateFlags flags = 0) where T : struct { }
        public void SetIndexBufferData<T>(T[] data, int dataStart, int meshBufferStart, int count, UnityEngine.Rendering.MeshUpdateFlags flags = 0) where T : struct { }
        public int subMeshCount { get; set; } = 1;
        public void SetSubMesh(int index, UnityEngine.Rendering.SubMeshDescriptor desc, UnityEngine.Rendering.MeshUpdateFlags flags = 0) { }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
    }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public AnimationClip this[string name] { get => overrides.TryGetValue(name, out var c) ? c : null; set => overrides[name] = value; }
    }
    public class PhysicMaterial : Object { }
    public class Avatar : Object { }
    public class GUISkin : ScriptableObject { }
    public class ComputeShader : Object { }
    public class LightmapSettings { }
}
