// Stand-in for Unity's rendering types: Shader, Material, MaterialPropertyBlock, Texture2D, Sprite, Mesh,
// MeshFilter, Renderer, LineRenderer, Light, Camera, ParticleSystem, Gizmos. They keep the values the game
// sets (pixels, mesh arrays, material properties) so they can be read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    // Shader property values by Shader.PropertyToID
    class PropertyValues : Dictionary<int, object>
    {
        public PropertyValues() { }
        public PropertyValues(IDictionary<int, object> source) : base(source) { }

        public T Get<T>(string name) { return TryGetValue(Shader.PropertyToID(name), out object v) ? (T)v : default(T); }
        public void Set(string name, object value) { this[Shader.PropertyToID(name)] = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        Shader() { }

        /// <summary>
        /// This stub makes a new Shader for any name. Unity returns null for a name with no shader,
        /// and returns the same Shader object on every call with one name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        /// <summary>
        /// The body is empty, so nothing is stored. In Unity the texture becomes the global value
        /// for that property, but no Material getter here looks for global values.
        /// </summary>
        public static void SetGlobalTexture(string name, Texture value) { }
    }

    public class Material : Object
    {
        internal PropertyValues values = new PropertyValues();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            values = new PropertyValues(source.values);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return values.Get<Texture>("_MainTex"); } set { values.Set("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return values.Get<Vector2>("_MainTex_ST"); } set { values.Set("_MainTex_ST", value); } }

        public Color GetColor(string name) { return values.Get<Color>(name); }
        public void SetColor(string name, Color value) { values.Set(name, value); }
        public float GetFloat(string name) { return values.Get<float>(name); }
        public void SetFloat(string name, float value) { values.Set(name, value); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyValues values = new PropertyValues();

        public void SetColor(string name, Color value) { values.Set(name, value); }
        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public void SetFloat(string name, float value) { values.Set(name, value); }
        public void SetFloatArray(string name, float[] values) { this.values.Set(name, values.Clone()); }
        public void SetTexture(string name, Texture value) { values.Set(name, value); }
        public Color GetColor(string name) { return values.Get<Color>(name); }
        public float GetFloat(string name) { return values.Get<float>(name); }
        public float[] GetFloatArray(string name) { return values.Get<float[]>(name); }
        public Texture GetTexture(string name) { return values.Get<Texture>(name); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // outside the texture, coordinates repeat (the default wrap mode)
        int Index(int x, int y) { return ((y % height + height) % height) * width + (x % width + width) % width; }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept and rect and pivot are ignored, while a Unity sprite keeps both
        /// and reports them through its properties.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public sealed class Mesh : Object
    {
        internal MeshFilter owner;
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];

        // like Unity, the arrays are copied in and out
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
        /// <summary>
        /// Any indices are stored here, while Unity rejects a triangle array that indexes past the
        /// current vertices and logs an error.
        /// </summary>
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }

        internal Mesh Copy(MeshFilter newOwner)
        {
            Mesh copy = (Mesh)MemberwiseClone();
            copy.owner = newOwner;
            copy.name = name + " Instance";
            return copy;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // like Unity, reading mesh gives this filter its own copy of a shared mesh
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) sharedMesh = sharedMesh.Copy(this);
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        PropertyValues block = new PropertyValues();

        public Material sharedMaterial { get; set; }

        // like Unity, reading material gives this renderer its own copy of a shared material
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                    sharedMaterial = new Material(sharedMaterial) { owner = this, name = sharedMaterial.name + " (Instance)" };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = new PropertyValues(properties.values); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.values = new PropertyValues(block); }
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        public float startWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;

        /// <summary>
        /// Only the start values are kept and SetPosition stores nothing, while Unity's
        /// LineRenderer also keeps the end width, the end color and each position.
        /// </summary>
        public void SetWidth(float start, float end) { startWidth = start; }
        public void SetColors(Color start, Color end) { startColor = start; }
        public void SetPosition(int index, Vector3 position) { }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
    }

    public sealed class Camera : Behaviour { }

    public sealed class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
