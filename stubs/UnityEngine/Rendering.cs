// Stand-in for Unity's rendering types (UnityEngine.CoreModule graphics part, UnityEngine.Rendering enums): renderers, materials, shaders, meshes, textures, sprites, cameras, lights keep what is set and answer it back; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    /// <summary>Keeps a part of an object's state with the object it belongs to: a copy made by Instantiate (a memberwise clone) gets its own copy on first use, as the engine's deep copy would.</summary>
    internal struct Owned<T> where T : class
    {
        object m_Owner;
        T m_Value;
        public T Of(object owner, Func<T> make, Func<T, T> copy)
        {
            if (!ReferenceEquals(m_Owner, owner)) { m_Value = m_Value == null ? make() : copy(m_Value); m_Owner = owner; }
            return m_Value;
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RFloat = 14, DefaultHDR = 9 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }
    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public enum SpriteMeshType { FullRect, Tight }

    public partial class Shader
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();

        // The properties the built-in shaders the game's materials use declare (of those the game sets or asks for).
        static readonly Dictionary<string, string[]> s_Declared = new Dictionary<string, string[]>
        {
            ["Standard"] = new[] { "_Color", "_MainTex", "_BumpMap", "_MetallicGlossMap", "_ParallaxMap", "_OcclusionMap", "_DetailMask", "_DetailAlbedoMap", "_EmissionColor" },
            ["UI/Default"] = new[] { "_Color", "_MainTex" },
        };
        internal string[] m_Properties = new string[0];

        public int renderQueue { get; set; } = 2000;

        /// <summary>The stand-in has every shader the game asks for: one object per name.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Shaders.TryGetValue(name, out var s) && s) return s;
            // Any name not seen before gets a new shader, so a non-empty name never gives null
            // here. Unity's Shader.Find returns null when no shader of that name exists.
            return s_Shaders[name] = new Shader { name = name, m_Properties = s_Declared.TryGetValue(name, out var p) ? p : new string[0] };
        }
        public static int PropertyToID(string name)
        {
            if (s_Ids.TryGetValue(name, out int id)) return id;
            s_Names.Add(name);
            return s_Ids[name] = s_Names.Count;
        }
        internal static string IdToName(int id) => id >= 1 && id <= s_Names.Count ? s_Names[id - 1] : "#" + id;

        public static void SetGlobalFloat(string name, float value) => s_Globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int id, float value) => s_Globals[id] = value;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static float GetGlobalFloat(int id) => s_Globals.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public static void EnableKeyword(string keyword) => s_GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_GlobalKeywords.Remove(keyword);
    }

    /// <summary>Keeps every property value set on it, by property name; keywords and render queue too. It has the properties its shader declares and those set.</summary>
    public partial class Material
    {
        Owned<Dictionary<string, object>> m_PropsBox;
        Owned<HashSet<string>> m_KeywordsBox;
        internal Dictionary<string, object> m_Props => m_PropsBox.Of(this, () => new Dictionary<string, object>(), d => new Dictionary<string, object>(d));
        internal HashSet<string> m_Keywords => m_KeywordsBox.Of(this, () => new HashSet<string>(), h => new HashSet<string>(h));
        int m_RenderQueue = -1;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }
        internal Material() { }

        public Shader shader { get; set; }
        /// <summary>
        /// Always 1, whatever the shader is. In Unity this is the number of passes in the
        /// material's shader.
        /// </summary>
        public int passCount => 1;
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; set => m_RenderQueue = value; }
        public string[] shaderKeywords { get => m_Keywords.ToArray(); set { m_Keywords.Clear(); m_Keywords.UnionWith(value ?? new string[0]); } }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(string name, T fallback) => m_Props.TryGetValue(name, out var v) && v is T t ? t : fallback;
        /// <summary>
        /// Also true for any name that was set on this material, or given a texture offset, even
        /// when the shader does not declare it. Unity answers only from the shader's own
        /// properties.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name) || m_Props.ContainsKey(name + "_ST") || shader != null && Array.IndexOf(shader.m_Properties, name) >= 0;
        public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) ? v is float f ? f : v is int i ? i : 0f : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public void SetInt(int nameID, int value) => SetInt(Shader.IdToName(nameID), value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => GetInt(Shader.IdToName(nameID));
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : default;
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out var v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default;
        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));
        public void SetTextureOffset(string name, Vector2 value) { var st = Get(name + "_ST", new Vector4(1, 1, 0, 0)); m_Props[name + "_ST"] = new Vector4(st.x, st.y, value.x, value.y); }
        public void SetTextureOffset(int nameID, Vector2 value) => SetTextureOffset(Shader.IdToName(nameID), value);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords.Clear(); m_Keywords.UnionWith(mat.m_Keywords);
            m_RenderQueue = mat.m_RenderQueue;
        }
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.m_Props)
            {
                if (!end.m_Props.TryGetValue(kv.Key, out var e)) continue;
                if (kv.Value is float a && e is float b) m_Props[kv.Key] = Mathf.Lerp(a, b, t);
                else if (kv.Value is Color ca && e is Color cb) m_Props[kv.Key] = Color.Lerp(ca, cb, t);
            }
        }
        internal Material Copy() => new Material(this);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public void Clear() => m_Props.Clear();
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
    }

    public partial class Renderer
    {
        Material[] m_Shared = new Material[0];
        bool[] m_Instanced = new bool[0];
        MaterialPropertyBlock m_Block;
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>Nothing is drawn, so no renderer is ever seen by a camera.</summary>
        public bool isVisible => false;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Mesh m = mf != null ? mf.sharedMesh : null;
                return m != null ? Collider.WorldBox(transform, m.bounds.center, m.bounds.size) : new Bounds(transform.position, Vector3.zero);
            }
        }

        public Material sharedMaterial
        {
            get => m_Shared.Length > 0 ? m_Shared[0] : null;
            set { if (m_Shared.Length == 0) { m_Shared = new Material[1]; m_Instanced = new bool[1]; } m_Shared[0] = value; m_Instanced[0] = false; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Shared.Clone();
            set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = new bool[m_Shared.Length]; }
        }
        // As the engine: the first use of material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { if (m_Shared.Length == 0) return null; Instance(0); return m_Shared[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Shared.Length; i++) Instance(i); return (Material[])m_Shared.Clone(); }
            set => sharedMaterials = value;
        }
        void Instance(int i)
        {
            if (m_Instanced[i] || m_Shared[i] == null) return;
            var copy = m_Shared[i].Copy();
            copy.name = m_Shared[i].name + " (Instance)";
            m_Shared[i] = copy;
            m_Instanced[i] = true;
        }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_Shared); }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_Block = null; return; }
            m_Block = new MaterialPropertyBlock();
            foreach (var kv in properties.m_Props) m_Block.m_Props[kv.Key] = kv.Value;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null) foreach (var kv in m_Block.m_Props) dest.m_Props[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class SkinnedMeshRenderer : Renderer
    {
        Owned<Dictionary<int, float>> m_WeightsBox;
        Dictionary<int, float> m_Weights => m_WeightsBox.Of(this, () => new Dictionary<int, float>(), d => new Dictionary<int, float>(d));
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public void SetBlendShapeWeight(int index, float value) => m_Weights[index] = value;
        public float GetBlendShapeWeight(int index) => m_Weights.TryGetValue(index, out var w) ? w : 0f;
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Own;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Own = false; } }
        // As the engine: the first use of mesh gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Own && m_Mesh) return m_Mesh;
                var copy = new Mesh();
                if (m_Mesh != null) { copy.CopyFrom(m_Mesh); copy.name = m_Mesh.name + " Instance"; }
                m_Mesh = copy; m_Own = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = true; }
        }
    }

    public partial class Mesh
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Owned<List<int[]>> m_SubMeshesBox;
        List<int[]> m_SubMeshes => m_SubMeshesBox.Of(this, () => new List<int[]> { new int[0] }, l => l.Select(s => (int[])s.Clone()).ToList());

        public Mesh() { }
        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); while (m_SubMeshes.Count > Math.Max(1, value)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1); }
        }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(s => s).ToArray();
            set { m_SubMeshes.Clear(); m_SubMeshes.Add((int[])(value ?? new int[0]).Clone()); RecalculateBounds(); }
        }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        /// <summary>
        /// Only channels 0 and 1 are kept, and any other channel is silently dropped. Unity keeps
        /// UVs in channels 0 to 7.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }
        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            m_SubMeshes[submesh] = (int[])tris.Clone();
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> tris, int submesh) => SetTriangles(tris.ToArray(), submesh, true);
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes.Clear(); m_SubMeshes.Add(new int[0]);
            bounds = default;
        }
        Owned<List<string>> m_BlendShapesBox;
        List<string> m_BlendShapes => m_BlendShapesBox.Of(this, () => new List<string>(), l => new List<string>(l));
        public int blendShapeCount => m_BlendShapes.Count;
        public string GetBlendShapeName(int shapeIndex) => m_BlendShapes[shapeIndex];
        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapes.IndexOf(blendShapeName);
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var sub in m_SubMeshes)
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    int a = sub[i], b = sub[i + 1], c = sub[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        /// <summary>
        /// Every tangent is left as a zero vector. Unity works tangents out from the mesh's normals
        /// and UVs.
        /// </summary>
        public void RecalculateTangents() { m_Tangents = new Vector4[m_Vertices.Length]; }
        internal void CopyFrom(Mesh o)
        {
            m_Vertices = o.m_Vertices; m_Normals = o.m_Normals; m_Tangents = o.m_Tangents; m_Uv = o.m_Uv; m_Uv2 = o.m_Uv2; m_Colors = o.m_Colors;
            m_SubMeshes.Clear(); m_SubMeshes.AddRange(o.m_SubMeshes.Select(s => (int[])s.Clone()));
            bounds = o.bounds; indexFormat = o.indexFormat;
            m_BlendShapes.Clear(); m_BlendShapes.AddRange(o.m_BlendShapes);
        }
    }

    public partial class Texture
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps its size, format, raw bytes and the pixels set on it; image files are not decoded and nothing is drawn.</summary>
    public partial class Texture2D
    {
        byte[] m_Raw = new byte[0];
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width; this.height = height; format = textureFormat;
        }
        public TextureFormat format { get; private set; }
        Color[] m_Pixels;
        Color[] Pixels => m_Pixels != null && m_Pixels.Length == width * height ? m_Pixels : m_Pixels = new Color[Math.Max(0, width * height)];
        /// <summary>
        /// Always clamps out-of-range coordinates, even with the default Repeat wrap mode. Unity
        /// clamps or repeats by wrapMode. LoadImage never fills the pixel buffer, so reads after
        /// loading an image give default colours, where Unity would give the decoded pixels.
        /// </summary>
        public Color GetPixel(int x, int y) => width > 0 && height > 0 ? Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] : default;
        /// <summary>Bilinear read at normalized coordinates, clamped at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
        }
        /// <summary>
        /// Does nothing, since nothing is drawn. Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Leaves the texture unchanged. Unity copies pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void LoadRawTextureData(byte[] data) => m_Raw = (byte[])data.Clone();
        public bool Reinitialize(int width, int height) { this.width = width; this.height = height; return true; }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        /// <summary>Reads a PNG's size from its header and keeps the bytes; other formats are refused.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            m_Raw = (byte[])data.Clone();
            format = TextureFormat.RGBA32;
            return true;
        }
        /// <summary>
        /// Always returns an empty array. Unity returns the encoded image bytes.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
        public byte[] EncodeToJPG() => new byte[0];
        public byte[] EncodeToJPG(int quality) => new byte[0];
    }

    public partial class RenderTexture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        bool m_Created;
        /// <summary>
        /// Always true. Unity returns false when the render texture cannot be created.
        /// </summary>
        public bool Create() => m_Created = true;
        public void Release() => m_Created = false;
        public static RenderTexture active { get; set; }
    }

    public partial class Sprite
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
    }

    public partial class Camera
    {
        public static Camera current { get; internal set; }
        /// <summary>The first enabled camera, on an active object, tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth => targetTexture != null ? targetTexture.width : Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : Mathf.RoundToInt(Screen.height * rect.height);
        float m_Aspect = -1f;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set => m_Aspect = value; }
        /// <summary>
        /// Draws nothing, and targetTexture is left as it was. Unity renders the camera's view
        /// here.
        /// </summary>
        public void Render() { }

        // Projection worked out from the camera's transform, field of view (or orthographic size) and aspect.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x, y;
            if (orthographic) { x = p.x / (orthographicSize * aspect); y = p.y / orthographicSize; }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                float z = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
                x = p.x / (z * t * aspect); y = p.y / (z * t);
            }
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f, z = position.z;
            Vector3 local = orthographic
                ? new Vector3(x * orthographicSize * aspect, y * orthographicSize, z)
                : new Vector3(x * z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, y * z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Mathf.Max(1, pixelWidth), position.y / Mathf.Max(1, pixelHeight), position.z);
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 origin = orthographic ? near : transform.position;
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }

    public partial class Light
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public class ReflectionProbe : Behaviour
    {
        int m_NextRender = 1;
        public float intensity { get; set; } = 1f;
        public ReflectionProbeMode mode { get; set; }
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        /// <summary>
        /// Renders nothing and only returns a counter that starts at 1 and goes up by one per call.
        /// Unity starts a probe render and returns an id for that render.
        /// </summary>
        public int RenderProbe() => m_NextRender++;
        public int RenderProbe(RenderTexture targetTexture) => m_NextRender++;
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; fadeTransitionWidth = 0f;
        }
    }
    public class LODGroup : Component
    {
        LOD[] m_Lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public float size { get; set; } = 1f;
        public int lodCount => m_Lods.Length;
        public LOD[] GetLODs() => (LOD[])m_Lods.Clone();
        public void SetLODs(LOD[] lods) => m_Lods = (LOD[])(lods ?? new LOD[0]).Clone();
        /// <summary>
        /// Does nothing, so size keeps whatever was set. Unity recomputes the group's bounds from
        /// its renderers.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }
        public bool loop { get; set; }
        public LineTextureMode textureMode { get; set; }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void Clear() { }
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 2f;
    }

    public class OcclusionPortal : Component
    {
        public bool open { get; set; } = true;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Font font { get; set; }
    }

    /// <summary>Colour keys and alpha keys, evaluated as the engine blends them.</summary>
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
    public enum GradientMode { Blend, Fixed }
    public class Gradient
    {
        GradientColorKey[] m_Colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }
        public Color Evaluate(float time)
        {
            Color c = Pick(m_Colors.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            float a = Pick(m_Alphas.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time).x;
            return new Color(c.r, c.g, c.b, a);
        }
        Vector4 Pick((float t, Vector4 v)[] keys, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= keys[0].t) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].t)
                {
                    if (mode == GradientMode.Fixed) return keys[i].v;
                    float f = (time - keys[i - 1].t) / Mathf.Max(1e-6f, keys[i].t - keys[i - 1].t);
                    return Vector4.Lerp(keys[i - 1].v, keys[i].v, f);
                }
            return keys[keys.Length - 1].v;
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent, inWeight, outWeight;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f;
        }
    }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    /// <summary>Keys kept in time order; Evaluate is the engine's cubic Hermite between keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            int i = m_Keys.FindIndex(k => k.time > key.time);
            if (i < 0) i = m_Keys.Count;
            m_Keys.Insert(i, key);
            return i;
        }
        public void SmoothTangents(int index, float weight)
        {
            // The weight argument is ignored. An inner key gets the straight slope between its
            // neighbours: for neighbours at (0,0) and (2,4), both tangents become 2. The first and
            // last keys are made flat. Unity uses the weight in smoothing.
            if (index <= 0 || index >= m_Keys.Count - 1) { var e = m_Keys[index]; e.inTangent = e.outTangent = 0f; m_Keys[index] = e; return; }
            Keyframe a = m_Keys[index - 1], k = m_Keys[index], b = m_Keys[index + 1];
            float s = (b.value - a.value) / Mathf.Max(1e-6f, b.time - a.time);
            k.inTangent = k.outTangent = s;
            m_Keys[index] = k;
        }
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (m_Keys.Count == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Count - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }

    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum ShadowmaskMode { Shadowmask, DistanceShadowmask }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    /// <summary>The quality levels and their settings, kept as set.</summary>
    public static class QualitySettings
    {
        static int s_Level = 5;
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// applyExpensiveChanges is ignored, and only the level index is stored, clamped to 0
        /// through 5. In Unity the flag decides whether costly changes such as anti-aliasing are
        /// applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static ShadowmaskMode shadowmaskMode { get; set; } = ShadowmaskMode.DistanceShadowmask;
        public static float shadowDistance { get; set; } = 150f;
        public static float shadowNearPlaneOffset { get; set; } = 3f;
        public static bool softParticles { get; set; } = true;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static int pixelLightCount { get; set; } = 4;
        public static float lodBias { get; set; } = 2f;
        public static int particleRaycastBudget { get; set; } = 4096;
        public static int antiAliasing { get; set; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Light sun { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    /// <summary>A 1920x1080 display; SetResolution and the full-screen settings are kept and answered back.</summary>
    public static class Screen
    {
        static int s_Width = 1920, s_Height = 1080;
        static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;
        public static int width => s_Width;
        public static int height => s_Height;
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set => s_Mode = value ? (s_Mode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : s_Mode) : FullScreenMode.Windowed;
        }
        public static FullScreenMode fullScreenMode { get => s_Mode; set => s_Mode = value; }
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            // Screen.width and Screen.height change at once, and any preferred refresh rate is
            // dropped. Unity applies a resolution change only when the current frame ends.
            s_Width = width; s_Height = height; s_Mode = fullscreenMode;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D texture { get; private set; }
        /// <summary>
        /// Only the texture is kept; the hotspot and cursor mode are ignored. Unity uses both to
        /// draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays { get; } = { main };
        public bool active { get; private set; } = true;
        public void Activate() => active = true;
    }
}
