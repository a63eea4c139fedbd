// The headless player's plain contact pass (the host's part, not a Unity API): the engine stand-in
// has no physics solver, so when the game runs interactively the host moves dynamic bodies by their
// velocity and gravity, carries them with the solid they stand on, stops them at solid colliders, and
// sends OnCollisionEnter2D when a contact begins and OnTriggerEnter2D/Stay2D/Exit2D for the contacts,
// as the physics engine would. Tests send contacts themselves.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public sealed class HostPhysics : MonoBehaviour
    {
        readonly HashSet<(Collider2D, Collider2D)> m_touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>The solid contacts of the last step.</summary>
        HashSet<(Collider2D, Collider2D)> m_contacts = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>The solid each body stood on at the last step, and where that solid was then.</summary>
        Dictionary<Rigidbody2D, (Collider2D, Vector3)> m_ground = new Dictionary<Rigidbody2D, (Collider2D, Vector3)>();

        /// <summary>Creates the pass once; it lives across scene loads.</summary>
        public static void Start(bool enabled)
        {
            if (!enabled) return;
            var go = new GameObject("~HostPhysics");
            DontDestroyOnLoad(go);
            go.AddComponent<HostPhysics>();
        }

        void FixedUpdate()
        {
            var colliders = FindObjectsOfType<Collider2D>();
            var solids = colliders.Where(c => !c.isTrigger).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            var ground = new Dictionary<Rigidbody2D, (Collider2D, Vector3)>();
            foreach (var body in FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.simulated || body.bodyType != RigidbodyType2D.Dynamic) continue;
                var own = body.GetComponentsInChildren<Collider2D>();
                if (m_ground.TryGetValue(body, out var stood) && stood.Item1)
                {
                    Vector2 carry = stood.Item1.transform.position - stood.Item2;
                    Move(body, own, solids, new Vector2(0, carry.y), contacts);
                    Move(body, own, solids, new Vector2(carry.x, 0), contacts);
                }
                Vector2 v = body.velocity + Physics2D.gravity * body.gravityScale * Time.deltaTime;
                v.x = Move(body, own, solids, new Vector2(v.x * Time.deltaTime, 0), contacts) ? 0 : v.x;
                Collider2D floor = Move(body, own, solids, new Vector2(0, v.y * Time.deltaTime), contacts);
                // Stopped while falling (the way its gravity pulls): it stands on that solid.
                if (floor && v.y * body.gravityScale * Physics2D.gravity.y > 0) ground[body] = (floor, floor.transform.position);
                v.y = floor ? 0 : v.y;
                body.velocity = v;
                foreach (var mine in own)
                    foreach (var other in colliders)
                        if (other.isTrigger != mine.isTrigger && !own.Contains(other) && Overlaps(mine, other))
                            touching.Add((mine, other));
            }
            foreach (var pair in touching)
            {
                string message = m_touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Engine.Send(pair.Item1.gameObject, message, pair.Item2);
                Engine.Send(pair.Item2.gameObject, message, pair.Item1);
            }
            foreach (var pair in m_touching.Where(p => !touching.Contains(p) && p.Item1 && p.Item2))
            {
                Engine.Send(pair.Item1.gameObject, "OnTriggerExit2D", pair.Item2);
                Engine.Send(pair.Item2.gameObject, "OnTriggerExit2D", pair.Item1);
            }
            m_touching.Clear();
            m_touching.UnionWith(touching);
            m_contacts = contacts;
            m_ground = ground;
        }

        /// <summary>Moves the body by delta unless its solid colliders would then overlap another solid; the solid that stopped it, else null.</summary>
        Collider2D Move(Rigidbody2D body, Collider2D[] own, Collider2D[] solids, Vector2 delta, HashSet<(Collider2D, Collider2D)> contacts)
        {
            if (delta == Vector2.zero) return null;
            Transform t = body.transform;
            t.position += (Vector3)delta;
            foreach (var mine in own.Where(c => !c.isTrigger))
                foreach (var other in solids)
                    if (!own.Contains(other) && Overlaps(mine, other))
                    {
                        t.position -= (Vector3)delta;
                        if (contacts.Add((mine, other)) && !m_contacts.Contains((mine, other)))
                        {
                            Engine.Send(mine.gameObject, "OnCollisionEnter2D", new Collision2D(other, mine, delta / Time.deltaTime));
                            Engine.Send(other.gameObject, "OnCollisionEnter2D", new Collision2D(mine, other, -delta / Time.deltaTime));
                        }
                        return other;
                    }
            return null;
        }

        static bool Overlaps(Collider2D a, Collider2D b)
        {
            Bounds x = a.bounds, y = b.bounds;
            return x.size != Vector3.zero && y.size != Vector3.zero && x.min.x < y.max.x && x.max.x > y.min.x && x.min.y < y.max.y && x.max.y > y.min.y;
        }
    }
}
