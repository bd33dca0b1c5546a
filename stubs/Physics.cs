// Stand-in for Unity, written from the scripts' use (not Unity's code): plain 2D physics. Box colliders are
// axis-aligned rectangles (rotation ignored), nothing blocks anything, and overlaps send the trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual Vector2 extent => Vector2.zero;
        internal bool works => enabled && !go.destroyed && !go.dying && go.activeInHierarchy;

        internal Rect bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale, center = transform.position;
                float width = Math.Abs(extent.x * scale.x), height = Math.Abs(extent.y * scale.y);
                return new Rect(center.x + offset.x * scale.x - width / 2, center.y + offset.y * scale.y - height / 2, width, height);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extent => size;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float linearDamping; // set by the host
        public Vector2 linearVelocity;
        Vector2? target;

        public Vector2 velocity { get => linearVelocity; set => linearVelocity = value; }
        public Vector2 position => transform.position;
        public void MovePosition(Vector2 position) => target = position;

        public void AddForce(Vector2 force, ForceMode2D mode) =>
            linearVelocity += (mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime) / mass;

        internal void Step()
        {
            Vector2 next = target ?? position + linearVelocity * Time.fixedDeltaTime;
            target = null;
            transform.position = new Vector3(next.x, next.y, transform.position.z);
            linearVelocity *= 1 / (1 + Time.fixedDeltaTime * linearDamping);
        }
    }

    public static class Physics2D
    {
        internal static List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Engine.Live<Collider2D>().Where(c => c.works).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Colliders().Where(c =>
        {
            Rect r = c.bounds;
            float dx = point.x - Math.Clamp(point.x, r.x, r.x + r.width), dy = point.y - Math.Clamp(point.y, r.y, r.y + r.height);
            return dx * dx + dy * dy <= radius * radius;
        }).ToArray();

        // Moves the bodies, then sends enter, stay and exit for every pair of overlapping colliders to both objects.
        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody2D>()) if (body.gameObject.activeInHierarchy) body.Step();
            List<Collider2D> colliders = Colliders();
            var bounds = colliders.Select(c => c.bounds).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && bounds[i].Overlaps(bounds[j])) now.Add((colliders[i], colliders[j]));
            var was = new HashSet<(Collider2D, Collider2D)>(touching);
            var still = new HashSet<(Collider2D, Collider2D)>(now);
            foreach (var (a, b) in touching.Where(p => !still.Contains(p)))
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            touching = new List<(Collider2D, Collider2D)>();
            foreach (var (a, b) in now)
            {
                // Neither object needs a Rigidbody2D or a trigger collider for these messages
                // here, unlike Unity, which sends them only when at least one collider is a
                // trigger and at least one object has a Rigidbody2D.
                if (!a.works || !b.works) continue;
                string message = was.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                touching.Add((a, b));
                Tell(a, message, b);
                if (a.works && b.works) Tell(b, message, a);
            }
        }

        static void Tell(Collider2D to, string message, Collider2D other)
        {
            if (to.go.destroyed || to.go.dying) return;
            foreach (var behaviour in to.go.components.OfType<MonoBehaviour>().ToList()) behaviour.Send(message, other);
        }
    }
}
