// Stand-in for the Unity engine: plain physics. Box colliders aligned to the axes from
// position and lossy scale; after each fixed step, when two enabled colliders of active
// objects start to overlap and one is a trigger, each side's OnTriggerEnter runs once.
// Rigidbody.velocity moves its object each fixed step. There are no 2D colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;
        bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set => enabledFlag = value;
        }

        /// <summary>
        /// Ignores rotation, because the box comes only from position, center and lossy scale, so a
        /// rotated object keeps an unrotated box; Unity's collider bounds enclose the rotated
        /// collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 extent = Vector3.Scale(size, scale);
                return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(Mathf.Abs(extent.x), Mathf.Abs(extent.y), Mathf.Abs(extent.z)));
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        internal static void Step(float deltaTime)
        {
            foreach (var body in Engine.Active<Rigidbody>())
            {
                body.transform.position += body.velocity * deltaTime;
            }

            var colliders = new List<Collider>();
            foreach (var collider in Engine.Active<Collider>())
            {
                if (collider.enabled) colliders.Add(collider);
            }

            var overlapping = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Bounds first = colliders[i].bounds;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject) continue;
                    if (!first.Intersects(b.bounds)) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    overlapping.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            touching.Clear();
            touching.UnionWith(overlapping);

            foreach (var (a, b) in entered)
            {
                Engine.SendTrigger(a.gameObject, b);
                Engine.SendTrigger(b.gameObject, a);
            }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider => null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Always returns an empty hit whose collider is null, while Unity casts the ray against
        /// the scene's 2D colliders.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D();
    }
}
