// Stand-in for Unity's asset types (the engine is not rebuilt): text assets hold their file; art is a blank placeholder that keeps what the code sets.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }
        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text.
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public class Texture : Object
    {
        internal int m_Width = 2, m_Height = 2;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize => new Vector2(1f / Math.Max(1, m_Width), 1f / Math.Max(1, m_Height));
        /// <summary>
        /// Always a zero pointer: no texture exists on a GPU, unlike Unity.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount => 1;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { this.format = format; }
        /// <summary>
        /// A new texture on each read, whose pixels are never set to white, unlike Unity's shared
        /// texture of white pixels.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4) { m_Name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { m_Name = "black" };

        Color[] Pixels => m_Pixels ??= new Color[Math.Max(0, m_Width * m_Height)];
        /// <summary>
        /// Out-of-range coordinates are always clamped, whatever wrapMode says; Unity clamps or
        /// repeats by the wrap mode. A 2×2 texture read at (5, -1) gives pixel (1, 0).
        /// </summary>
        public Color GetPixel(int x, int y) { var p = Pixels; return p.Length == 0 ? Color.clear : p[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        /// <summary>
        /// Picks the nearest pixel with no blending, unlike Unity's bilinear filtering.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * m_Width), (int)(v * m_Height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = c; }
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        public Color32[] GetPixels32() => Array.ConvertAll(Pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) { if (colors != null) SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Compress(bool highQuality) { }

        // Takes the size from a PNG or JPEG header; the picture itself is not decoded (nothing is drawn).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(BE(data, 16), BE(data, 20));
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]); return true; }
                    i += 2 + len;
                }
                return true;
            }
            return false;
        }
        public void LoadRawTextureData(byte[] data) { }
        /// <summary>
        /// Zero bytes, four per pixel whatever the format, unlike Unity, which gives the texture's
        /// own data.
        /// </summary>
        public byte[] GetRawTextureData() => new byte[m_Width * m_Height * 4];
        static int BE(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];
        /// <summary>
        /// Both encoders give an empty array, unlike Unity, which returns the encoded picture.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
        public byte[] EncodeToJPG() => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        /// <summary>
        /// A fresh texture on every call, and ReleaseTemporary does nothing; Unity reuses textures
        /// from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depth) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; internal set; }
        public Vector4 border { get; internal set; }
        public float pixelsPerUnit { get; internal set; } = 100f;
        /// <summary>
        /// Centered on zero whatever the pivot, unlike Unity, where the pivot moves the center.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, m_Name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Never null: any name gives a new shader, unlike Unity, which gives null for a shader it
        /// can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_Name = name };
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        public bool isSupported => true;
        public int renderQueue => 2000;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get; set; } = new string[0];
        public Material(Shader shader) { this.shader = shader; m_Name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; renderQueue = source.renderQueue; m_Name = source.m_Name;
            foreach (var p in source.m_Props) m_Props[p.Key] = p.Value;
        }
        public Material(string contents) { m_Name = "material"; }
        internal Material() { }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST", Vector2.one); set => m_Props["_MainTex_ST"] = value; }
        public int passCount => 1;
        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out var v) && v is T t ? t : def;
        /// <summary>
        /// Always true, unlike Unity, which gives false for a property the shader lacks.
        /// </summary>
        public bool HasProperty(string name) => true;
        public bool HasProperty(int id) => true;
        public void SetColor(string name, Color c) => m_Props[name] = c;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float v) => m_Props[name] = v;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int v) => m_Props[name] = (float)v;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetVector(string name, Vector4 v) => m_Props[name] = v;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTexture(string name, Texture t) => m_Props[name] = t;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 o) => m_Props[name + "_Offset"] = o;
        public Vector2 GetTextureOffset(string name) => Get(name + "_Offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 s) => m_Props[name + "_Scale"] = s;
        public Vector2 GetTextureScale(string name) => Get(name + "_Scale", Vector2.one);
        public void SetMatrix(string name, Matrix4x4 m) => m_Props[name] = m;
        public void CopyPropertiesFromMaterial(Material m) { if (m != null) foreach (var p in m.m_Props) m_Props[p.Key] = p.Value; }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        /// <summary>
        /// Always false, even after EnableKeyword, which, like DisableKeyword, keeps nothing; Unity
        /// tracks a material's keywords.
        /// </summary>
        public bool IsKeywordEnabled(string keyword) => false;
        public bool SetPass(int pass) => true;
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
        public int glyphWidth, glyphHeight, bearing, minX, maxX, minY, maxY;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { m_Name = name; }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic => true;
        public int fontSize { get; set; } = 16;
        public int ascent => fontSize;
        public int lineHeight => fontSize + 2;
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];
        public static event Action<Font> textureRebuilt;
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        // Every glyph is as wide as half its size: enough for code that measures text.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            // Unity can give false for a character not yet in the font texture; this one always
            // succeeds. Size 20 gives advance 10.
            int s = size > 0 ? size : fontSize;
            info = new CharacterInfo { index = ch, size = s, style = style, advance = s / 2, glyphWidth = s / 2, glyphHeight = s, maxX = s / 2, maxY = s };
            return true;
        }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) => GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info) => GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
        public static string[] GetOSInstalledFontNames() => new string[0];
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples => (int)(length * frequency);
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool preloadAudioData => true;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        /// <summary>
        /// Both leave the array as it is and report success; Unity copies real sample data.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) => true;
        public bool SetData(float[] data, int offsetSamples) => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { m_Name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool empty => length <= 0f;
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
        /// <summary>
        /// Keeps no curve: only stretches length to the last key's time, unlike Unity, which stores
        /// the curve.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time); }
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // Piecewise linear between keys (enough for code that samples a curve).
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            var l = new List<Keyframe>(keys) { key };
            l.Sort((a, b) => a.time.CompareTo(b.time));
            keys = l.ToArray();
            return l.IndexOf(key);
        }
        /// <summary>
        /// Tangents and both wrap modes are ignored: times outside the keys give the first or last
        /// value, where Unity uses the wrap modes and curves by tangents. Keys (0, 0) and (2, 10)
        /// at time 0.5 give 2.5.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        /// <summary>
        /// A straight line here, unlike Unity's curve that eases at both ends.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => Linear(timeStart, valueStart, timeEnd, valueEnd);
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) => Clear();
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public int[] GetTriangles(int submesh) => triangles;
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public void SetColors(List<Color32> c) => colors32 = c.ToArray();
    }
}
