// Stand-in for UnityEngine.Renderer, SpriteRenderer and Sprite (plain C#, no Unity): kept values, bounds from the transform.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get; set; }
        /// <summary>This renderer's own copy of its shared material, made on first use (as Unity does).</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null || !ReferenceEquals(sharedMaterial.m_owner, this))
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Sprites/Default"));
                    sharedMaterial.m_owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>Local bounds of what is drawn, before the transform (none for a plain renderer).</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        /// <summary>World axis-aligned bounds: position + local bounds × lossyScale (rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                Bounds local = LocalBounds;
                var abs = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(p + Vector3.Scale(local.center, s), Vector3.Scale(local.size, abs));
            }
        }

        /// <summary>True when enabled on an active object and its bounds overlap the view of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                var mine = Rect.MinMaxRect(b.min.x, b.min.y, b.max.x, b.max.y);
                return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Any(c =>
                {
                    Rect view = c.ViewRect(b.center.z - c.transform.position.z);
                    return mine.xMax >= view.xMin && mine.xMin <= view.xMax && mine.yMax >= view.yMin && mine.yMin <= view.yMax;
                });
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        /// <summary>Kept as given: channels above 1 are not clamped.</summary>
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : base.LocalBounds; } }
    }

    /// <summary>A blank sprite: a rectangle of a texture with a pivot and a pixels-per-unit scale.</summary>
    public sealed class Sprite : Object
    {
        Sprite() { }

        /// <summary>pivot is normalised (0..1 of the rectangle), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, pivot = Vector2.Scale(pivot, rect.size) };
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public float pixelsPerUnit { get; private set; }
        /// <summary>In pixels from the rectangle's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        /// <summary>In world units around the pivot; depth 0.2 as Unity's sprites have.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit, center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }
}
