// Stand-in for UnityEngine.Physics2D, RaycastHit2D and LayerMask (plain C#, no Unity): queries test the axis-aligned bounds of enabled colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        /// <summary>distance / the query's length (0 for an unbounded ray).</summary>
        public float fraction { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>Layers: Unity's built-ins and the game's own (see Names).</summary>
    public struct LayerMask
    {
        // 0-7 are Unity's built-in slots; the game's own layers start at 8.
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Terrain" };

        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        /// <summary>
        /// Only the names in s_names resolve, so any other layer name gives -1, while Unity looks
        /// the name up in the project's layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Length ? s_names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(Collider2D, Collider2D)> s_ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        static readonly bool[,] s_ignoredLayers = new bool[32, 32];

        /// <summary>
        /// The value is only stored and nothing here applies it, while Unity uses it to accelerate
        /// dynamic bodies every physics step.
        /// </summary>
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        /// <summary>Off here (Unity's default is on): the game casts from inside blocks and expects them not to be hit.</summary>
        public static bool queriesStartInColliders { get; set; } = false;

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { s_ignoredPairs.Add((collider1, collider2)); s_ignoredPairs.Add((collider2, collider1)); }
            else { s_ignoredPairs.Remove((collider1, collider2)); s_ignoredPairs.Remove((collider2, collider1)); }
        }
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return s_ignoredPairs.Contains((collider1, collider2)); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { s_ignoredLayers[layer1, layer2] = s_ignoredLayers[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignoredLayers[layer1, layer2]; }

        // Enabled colliders on active objects in the scene, on a layer in the mask, in the physics world.
        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (Collider2D c in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                Rigidbody2D body = c.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                yield return c;
            }
        }

        static void MinMax(Collider2D c, out Vector2 min, out Vector2 max) { Bounds b = c.bounds; min = b.min; max = b.max; }

        // ---- overlaps ----
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return Candidates(layerMask).FirstOrDefault(c => c.OverlapPoint(point)); }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return OverlapCircleAll(point, radius, layerMask).FirstOrDefault(); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            // The circle is tested against each collider's bounds, not against its real shape as
            // in Unity. For example, with a circle collider of radius 1 at the origin, the point
            // (0.9, 0.9) with radius 0 counts as a hit because it lies inside the 2 by 2 bounds,
            // although it is outside the circle.
            return Candidates(layerMask).Where(c =>
            {
                MinMax(c, out Vector2 min, out Vector2 max);
                float dx = point.x - Mathf.Clamp(point.x, min.x, max.x), dy = point.y - Mathf.Clamp(point.y, min.y, max.y);
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }

        /// <summary>The box's angle is ignored (axis-aligned).</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) { return OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault(); }
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Vector2 h = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return Candidates(layerMask).Where(c =>
            {
                MinMax(c, out Vector2 min, out Vector2 max);
                return min.x <= point.x + h.x && max.x >= point.x - h.x && min.y <= point.y + h.y && max.y >= point.y - h.y;
            }).ToArray();
        }

        // ---- rays ----
        /// <summary>The nearest hit within distance (a default hit, false, if none).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Every hit within distance, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            if (dir == Vector2.zero) return hits.ToArray();
            if (distance < 0 || float.IsNaN(distance)) distance = Mathf.Infinity;
            foreach (var c in Candidates(layerMask))
            {
                MinMax(c, out Vector2 min, out Vector2 max);
                bool inside = origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y;
                if (inside)
                {
                    if (queriesStartInColliders) hits.Add(new RaycastHit2D { collider = c, point = origin, normal = -dir, distance = 0f });
                    continue;
                }
                // Hits land on the faces of the bounds, so the normal is always (±1, 0) or (0,
                // ±1), while Unity gives the normal of the real shape, such as a radial one for a
                // circle collider.
                if (SlabEntry(origin, dir, min, max, out float t, out Vector2 normal) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t, fraction = float.IsInfinity(distance) ? 0f : (distance > 0 ? t / distance : 0f) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        // Where a ray from outside first enters the box, and that face's outward normal.
        static bool SlabEntry(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float tEnter, out Vector2 normal)
        {
            tEnter = float.NegativeInfinity; normal = Vector2.zero;
            float tExit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (Mathf.Min(t1, t2) > tEnter)
                {
                    tEnter = Mathf.Min(t1, t2);
                    normal = axis == 0 ? new Vector2(-Mathf.Sign(da), 0f) : new Vector2(0f, -Mathf.Sign(da));
                }
                tExit = Mathf.Min(tExit, Mathf.Max(t1, t2));
            }
            if (tEnter > tExit || tExit < 0f) return false;
            tEnter = Mathf.Max(tEnter, 0f);
            return true;
        }
    }
}
