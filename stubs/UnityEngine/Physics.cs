// Stand-in for Unity's physics: rigidbodies moved by their velocity, box colliders, ray casts and
// contact messages. No gravity, no forces, no bounce.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The world box around the transformed box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;

        internal Collision(Collider other) { collider = other; }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) =>
            Raycast(new Ray(origin, direction), out hit);

        /// <summary>The nearest box that the ray enters; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Collider c in Engine.All<Collider>())
            {
                // Rays are tested against the axis-aligned bounds, so a rotated box can be hit
                // where Unity's exact box test misses.
                float t = c.bounds.Enter(ray);
                if (t >= 0 && t < best)
                {
                    best = t;
                    hit.collider = c;
                }
            }
            return hit.collider is not null;
        }

        /// <summary>Moves every rigidbody, then sends OnTriggerEnter or OnCollisionEnter to both sides of each new overlap.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.All<Rigidbody>())
                rb.transform.position += rb.velocity * dt;

            var all = Engine.All<Collider>().Select(c => (c, b: c.bounds, rb: c.GetComponent<Rigidbody>() is not null)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(x => x.rb))
            {
                foreach (var b in all)
                {
                    if (b.c == a.c || b.c.gameObject == a.c.gameObject || !a.b.Intersects(b.b)) continue;
                    var pair = b.rb && b.c.GetHashCode() < a.c.GetHashCode() ? (b.c, a.c) : (a.c, b.c);
                    if (!now.Add(pair) || contacts.Contains(pair)) continue;
                    if (a.c.isTrigger || b.c.isTrigger)
                    {
                        Engine.Send(a.c.gameObject, "OnTriggerEnter", true, b.c, false);
                        Engine.Send(b.c.gameObject, "OnTriggerEnter", true, a.c, false);
                    }
                    else
                    {
                        Engine.Send(a.c.gameObject, "OnCollisionEnter", true, new Collision(b.c), false);
                        Engine.Send(b.c.gameObject, "OnCollisionEnter", true, new Collision(a.c), false);
                    }
                }
            }
            contacts = now;
        }
    }
}
