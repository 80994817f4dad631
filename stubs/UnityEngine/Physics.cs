// Stands in for Unity's 2D physics: bodies that move by their velocity, circle colliders, and the
// contact messages; there is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The scripts push only with impulses, which change the velocity at once.
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
        /// <summary>
        /// Moves the object at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector2 position) => transform.position = position;
    }

    // Every collider is a circle.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new(), ignored = new();

        static List<Collider2D> Colliders() => Engine.Parts().OfType<Collider2D>().ToList();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && (c.transform.position - point).magnitude <= radius + c.radius);

        public static void IgnoreCollision(Collider2D a, Collider2D b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }

        // One fixed step: bodies move, then each pair that has begun to overlap gets its message once.
        internal static void Simulate()
        {
            // No gravity or drag acts here, unlike Unity, where a new Rigidbody2D falls with
            // gravity scale 1.
            foreach (var body in Engine.Parts().OfType<Rigidbody2D>()) body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
            var all = Colliders();
            var bodies = all.Select(c => c.GetComponent<Rigidbody2D>() != null).ToArray();
            var places = all.Select(c => c.transform.position).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(bodies[i] || bodies[j]) || (places[i] - places[j]).magnitude > a.radius + b.radius || ignored.Contains((a, b))) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Message(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.Message(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Engine.Message(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Engine.Message(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            touching = now;
        }
    }
}
