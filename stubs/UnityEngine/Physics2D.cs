// Stand-in for the Unity engine's 2D physics, plain: Rigidbody2D.velocity moves its transform each
// frame; circle and box colliders overlap-test each frame, and when two active colliders start, keep or
// stop overlapping and one is a trigger, OnTriggerEnter2D/Stay2D/Exit2D reach both objects' scripts.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Bodies move only by their velocity, with no gravity and no collision response, whereas
    /// Unity's Rigidbody2D falls under gravity by default.
    /// </summary>
    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        internal Vector2 Center => transform.position;
        public virtual Bounds bounds => new Bounds(Center, Vector3.zero);
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
        internal float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
        public override Bounds bounds => new Bounds(Center, new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0f));
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1f, 1f);
        public override Bounds bounds => new Bounds(Center, new Vector3(Mathf.Abs(size.x * transform.lossyScale.x), Mathf.Abs(size.y * transform.lossyScale.y), 0f));
    }

    public static class Physics2D {
        private static readonly HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D() { Engine.Resetting += () => s_touching.Clear(); }

        private static bool Overlaps(Collider2D a_a, Collider2D a_b) {
            if (a_a is CircleCollider2D ca && a_b is CircleCollider2D cb) {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.Center - cb.Center).sqrMagnitude <= r * r;
            }
            if (a_a is CircleCollider2D c1) { return CircleBox(c1, a_b); }
            if (a_b is CircleCollider2D c2) { return CircleBox(c2, a_a); }
            Bounds x = a_a.bounds, y = a_b.bounds;
            return x.min.x <= y.max.x && x.max.x >= y.min.x && x.min.y <= y.max.y && x.max.y >= y.min.y;
        }

        private static bool CircleBox(CircleCollider2D a_circle, Collider2D a_box) {
            Bounds b = a_box.bounds;
            Vector2 c = a_circle.Center;
            Vector2 closest = new Vector2(Mathf.Clamp(c.x, b.min.x, b.max.x), Mathf.Clamp(c.y, b.min.y, b.max.y));
            return (closest - c).sqrMagnitude <= a_circle.WorldRadius * a_circle.WorldRadius;
        }

        /// <summary>Moves bodies by their velocity and sends the trigger messages.</summary>
        internal static void Simulate(float a_deltaTime) {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) {
                if (body.velocity != Vector2.zero) { body.position += body.velocity * a_deltaTime; }
            }
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) { if (c.enabled) { colliders.Add(c); } }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Here any two enabled colliders get messages when either one is a trigger;
                    // Unity sends trigger messages only when at least one of the pair has a
                    // Rigidbody2D.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlaps(a, b)) { continue; }
                    (Collider2D, Collider2D) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair);
                    Send(pair, s_touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach ((Collider2D, Collider2D) pair in s_touching) {
                if (!now.Contains(pair)) { Send(pair, "OnTriggerExit2D"); }
            }
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        private static void Send((Collider2D a, Collider2D b) a_pair, string a_message) {
            if (a_pair.a != null && a_pair.a.gameObject != null) { Engine.SendMessage(a_pair.a.gameObject, a_message, a_pair.b); }
            if (a_pair.b != null && a_pair.b.gameObject != null && a_pair.a != null) { Engine.SendMessage(a_pair.b.gameObject, a_message, a_pair.a); }
        }
    }
}
