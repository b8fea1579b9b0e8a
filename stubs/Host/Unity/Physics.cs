// Stand-in for Unity's physics (UnityEngine): colliders with plain axis-aligned bounds and layers,
// sphere overlaps and ray casts over the scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum CollisionDetectionMode { ContinuousDynamic = 2 }

    public abstract class Collider : Component
    {
        public Vector3 center;

        protected abstract Vector3 LocalSize { get; }

        /// <summary>
        /// Ignores rotation and scales axes apart; Unity's bounds enclose the rotated shape and
        /// scale a sphere's radius by its largest axis.
        /// </summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, LocalSize));

        /// <summary>
        /// Measured on the box bounds; Unity uses the collider's real shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 point) => bounds.ClosestPoint(point);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 LocalSize => Vector3.one * radius * 2f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        protected override Vector3 LocalSize => new Vector3(radius * 2f, height, radius * 2f);
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }

        public static bool GetIgnoreCollision(Collider a, Collider b) => ignored.Contains((a, b));

        /// <summary>Colliders of the scene on the masked layers.</summary>
        public static IEnumerable<Collider> Colliders(int layerMask) =>
            GameObject.scene.ToArray().Where(go => go && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<Collider>())
                .Where(c => c);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction trigger = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction trigger = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Ray ray = new Ray(origin, direction);
            float best = maxDistance;
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                if (collider.bounds.IntersectRay(ray, out float distance) && distance <= best)
                {
                    best = distance;
                    found = true;
                    Vector3 point = ray.GetPoint(distance);
                    // The normal runs from the box center to the hit point, unlike Unity, which
                    // gives the surface normal of the face hit.
                    hitInfo = new RaycastHit { point = point, distance = distance, collider = collider, normal = (point - collider.bounds.center).normalized };
                }
            }
            return found;
        }
    }
}
