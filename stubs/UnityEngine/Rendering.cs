// Stands in for the Unity engine's rendering side: renderers, meshes, materials, textures, sprites, fonts, the camera,
// gizmos and GUI, plain holders of what is set and read; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// <summary>
        /// The engine has no parameterless Material constructor; it needs a Shader or a Material to
        /// copy.
        /// </summary>
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var c in source.colors) colors[c.Key] = c.Value; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }

        // Reading material gives this renderer its own copy, as in the engine.
        public Material material
        {
            get { Instance(); return shared[0]; }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }

        void Instance()
        {
            if (instanced && shared.Length > 0) return;
            if (shared.Length == 0) shared = new Material[1];
            shared = shared.Select(m => m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        /// <summary>
        /// Does nothing, since no trail points are kept; the engine's Clear removes all points of
        /// the trail.
        /// </summary>
        public void Clear() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];

        // Joins the meshes into this one, each baked through its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int start = v.Count;
                v.AddRange(c.mesh.vertices.Select(p => c.transform.MultiplyPoint3x4(p)));
                t.AddRange(c.mesh.triangles.Select(i => i + start));
            }
            vertices = v.ToArray();
            triangles = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh current;

        public Mesh sharedMesh { get; set; }

        // Reading mesh gives this filter its own copy, as in the engine.
        public Mesh mesh
        {
            get
            {
                if (current == null)
                {
                    current = new Mesh { name = sharedMesh == null ? "" : sharedMesh.name + " Instance" };
                    if (sharedMesh != null) { current.vertices = (Vector3[])sharedMesh.vertices.Clone(); current.triangles = (int[])sharedMesh.triangles.Clone(); }
                    sharedMesh = current;
                }
                return current;
            }
            set { current = value; sharedMesh = value; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    // A pixel store; it has no Rotate method (the game adds an extension of that name).
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(new Color(0.804f, 0.804f, 0.804f, 1f), width * height).ToArray();
        }

        // Resizes the pixel store; its contents are undefined until set, as in the engine.
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here. The engine clamps or repeats them by
        /// the texture's wrapMode, which defaults to Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public Color32[] GetPixels32() { return pixels.Select(c => (Color32)c).ToArray(); }

        // The array must cover the texture, as the engine requires.
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        // A placeholder sprite (art not here) is a small blank image, as every sprite has a texture.
        public Texture2D texture { get; private set; } = new Texture2D(16, 16);
        public Rect rect { get; private set; } = new Rect(0, 0, 16, 16);
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                Vector3 center = new Vector3(rect.width / 2 - pivot.x, rect.height / 2 - pivot.y, 0) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        // pivot is relative (0..1), as in the engine.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Font : Object { }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        /// <summary>
        /// Always derived from Screen and read-only here. The engine's aspect follows the camera's
        /// viewport rect and can be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera")); }
        }

        // Orthographic mapping: the screen spans 2*orthographicSize world units high around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The orthographic flag is not read, so a perspective camera is mapped as if it were
            // orthographic. The engine projects through the view frustum when orthographic is
            // false.
            Vector3 c = transform.position;
            float h = orthographicSize * 2, w = h * aspect;
            Vector3 local = new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, p.z);
            return c + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3((local.x / w + 0.5f) * Screen.width, (local.y / h + 0.5f) * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) { }
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in names are known, so a project's own layer names give -1 and layers
        /// from 6 up give an empty name, while the engine reads the project's layer settings. Here
        /// LayerMask is a static class; the engine's is a struct.
        /// </summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName); }

        public static string LayerToName(int layer) { return layer >= 0 && layer < builtIn.Length ? builtIn[layer] : ""; }
    }
}
