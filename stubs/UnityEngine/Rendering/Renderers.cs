// Stand-in for Unity's renderers, meshes, materials, sprites and render textures (Unity engine): state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[1];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        /// <summary>The renderer's own copies of its materials, made on first use (a blank material where none is set).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] == null || mats[i].owner != this) { var m = mats[i]?.Copy() ?? new Material(); m.owner = this; mats[i] = m; }
                return (Material[])mats.Clone();
            }
            set => mats = (Material[])value.Clone();
        }
        public Material material { get => materials.Length > 0 ? materials[0] : null; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public void Clear() { } }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount { get => points.Length; set => System.Array.Resize(ref points, Mathf.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>The sprite's world-space box: its size in units, scaled, around the pivot at the object's position.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                // Rotation is ignored, so this box matches Unity's world-space bounds only for
                // unrotated sprites; Unity's bounds enclose the rotated sprite.
                var s = transform.lossyScale; var r = sprite.rect;
                var size = new Vector3(r.width / sprite.pixelsPerUnit * s.x, r.height / sprite.pixelsPerUnit * s.y, 0f);
                var off = new Vector3((0.5f - sprite.pivot.x / r.width) * size.x, (0.5f - sprite.pivot.y / r.height) * size.y, 0f);
                return new Bounds(transform.position + off, size);
            }
        }
    }

    public class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
    public class Mesh : Object { }

    public class Material : Object
    {
        internal Renderer owner;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        internal Material Copy()
        {
            var m = new Material { name = name + " (Instance)", color = color };
            foreach (var p in offsets) m.offsets[p.Key] = p.Value;
            foreach (var p in props) m.props[p.Key] = p.Value;
            return m;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Sprites here are not packed in atlases: the same as rect.</summary>
        public Rect textureRect => rect;
        /// <summary>The pivot in pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>pivot is normalized (0..1) within rect, as Unity takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class RenderTexture : Texture
    {
        /// <summary>The render texture that ReadPixels copies from.</summary>
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public static class Graphics
    {
        /// <summary>Copies the source into the destination, scaled (nearest pixel).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // In Unity, dest becomes the active render target after Blit; here
            // RenderTexture.active is left unchanged, so a later ReadPixels still reads whatever
            // was active before.
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.Pixels[y * dest.width + x] = source == null ? default : source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public class TextMesh : Component { public string text { get; set; } = ""; }
}
