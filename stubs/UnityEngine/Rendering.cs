// Part of the stand-in for the Unity engine: rendering, kept inert (values kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where Shader.Find returns null for a shader name it does not know, this stub
    /// makes a new Shader for any name, so the result is never null.
    /// </summary>
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        /// <summary>
        /// This stub answers true for every name, while Unity answers true only when the material's
        /// shader has that property.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 offset) ? offset : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];

        public Texture2D() { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Outside the texture this stub returns Color.clear, while Unity clamps or repeats the
        /// coordinates according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }
        public void Apply() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; colors = new Color[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;
        public Mesh mesh { get { return meshValue ?? (meshValue = new Mesh()); } set { meshValue = value; } }
    }

    /// <summary>Shown when enabled on an active object; its material is its own copy, as in Unity.</summary>
    public class Renderer : Component
    {
        Material materialValue;
        public bool enabled { get; set; } = true;
        public Material material { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public float time { get; set; }
    }

    public class ParticleSystem : Component
    {
    }
}
