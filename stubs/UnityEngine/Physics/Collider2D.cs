// Stand-in for UnityEngine.Collider2D, BoxCollider2D, Collision2D, Effector2D and PlatformEffector2D (plain C#, no Unity): kept values, bounds from the transform.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool usedByEffector { get; set; }
        public Rigidbody2D attachedRigidbody { get { return IsAlive ? GetComponentInParent<Rigidbody2D>() : null; } }

        /// <summary>Size in local units before scale (none for a plain Collider2D).</summary>
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        /// <summary>World axis-aligned bounds: position + offset × lossyScale, size × |lossyScale| (rotation ignored); zero when disabled.</summary>
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = transform.lossyScale, p = transform.position;
                Vector2 size = LocalSize;
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return isActiveAndEnabled && point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    /// <summary>What OnCollision*2D receives. The host or a test builds it and delivers it with Engine.Send.</summary>
    public class Collision2D
    {
        /// <summary>collider: the incoming object's collider; otherCollider: the receiver's own.</summary>
        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity = default(Vector2))
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Vector2 relativeVelocity { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Effector2D : Behaviour
    {
        public bool useColliderMask { get; set; } = true;
        public int colliderMask { get; set; } = -1;
    }

    public sealed class PlatformEffector2D : Effector2D
    {
        public bool useOneWay { get; set; } = true;
        public bool useOneWayGrouping { get; set; }
        public float surfaceArc { get; set; } = 180f;
        public float rotationalOffset { get; set; }
        public bool useSideFriction { get; set; }
        public bool useSideBounce { get; set; }
        public float sideArc { get; set; } = 1f;
    }
}
