// Engine stand-in: UnityEngine.Physics queries the enabled colliders of active objects as their shapes (see Shapes.cs),
// filtered by the layer mask (1 << gameObject.layer) and QueryTriggerInteraction (UseGlobal hits triggers, as Unity's
// default queriesHitTriggers does); hits come nearest first, one a collider. Nothing moves by itself: there are no
// forces and no collisions (a humanoid's root motion falls, see Animator). After each FixedUpdate the physics step sends
// OnTriggerEnter/OnTriggerExit(other) to the scripts of both objects (and of a Rigidbody's object) when a trigger collider
// and another collider start or stop overlapping, one of the two being a CharacterController or moved by a Rigidbody (on
// its object or a parent); a collider that is disabled, deactivated or destroyed leaves its pairs without OnTriggerExit,
// as in Unity.
// CharacterController.Move moves its object by the motion and stands it on the ground under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        /// <summary>The Rigidbody's transform when the collider is under one, as in Unity, else the collider's.</summary>
        public Transform transform => collider == null ? null : collider.GetComponentInParent<Rigidbody>()?.transform ?? collider.transform;
    }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        private const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The pairs (a collider, a trigger collider) that overlapped at the last physics step.</summary>
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        /// <summary>A collider the ball already touches where it starts is hit at distance 0, with no point and the normal
        /// against the cast, as in Unity.</summary>
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction);
            var count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var ball = new CapsulePiece(position, position, radius);
            var count = 0;
            foreach (var collider in Colliders(layerMask, queryTriggerInteraction))
            {
                if (count < results.Length && Overlaps(collider, ball))
                {
                    results[count++] = collider;
                }
            }

            return count;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            return CheckBox(center, halfExtents, orientation, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var box = new BoxPiece(center, orientation, Shapes.Abs(halfExtents));
            return Colliders(layerMask, queryTriggerInteraction).Any(c => Overlaps(c, box));
        }

        private static bool Overlaps(Collider collider, Piece query)
        {
            var shape = Shapes.Of(collider);
            return shape != null && Shapes.Overlap(shape, query);
        }

        /// <summary>The nearest hit on each collider a ball of the radius (0: a ray) meets along the ray, nearest first.</summary>
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            var hits = new List<RaycastHit>();
            var unit = Shapes.Unit(direction);
            if (unit == Vector3.zero || maxDistance < 0f)
            {
                return hits;
            }

            foreach (var collider in Colliders(layerMask, query))
            {
                var shape = Shapes.Of(collider);
                if (shape != null && Shapes.Cast(shape, origin, unit, radius, maxDistance, out var distance, out var point, out var normal))
                {
                    hits.Add(new RaycastHit { collider = collider, point = point, normal = normal, distance = distance });
                }
            }

            return hits.OrderBy(h => h.distance).ToList();
        }

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
        {
            return Collider.Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
                && !(c.isTrigger && query == QueryTriggerInteraction.Ignore));
        }

        /// <summary>The physics step, after FixedUpdate: trigger messages for the pairs that began or stopped overlapping.</summary>
        internal static void Step()
        {
            var live = Collider.Live();
            var bodies = live.Select(Body).ToArray();
            var shapes = new Shape[live.Length];
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < live.Length; i++)
            {
                if (!live[i].isTrigger)
                {
                    continue;
                }

                var trigger = live[i];
                var triggerShape = shapes[i] ??= Shapes.Of(trigger);
                for (var j = 0; j < live.Length; j++)
                {
                    // A pair of triggers is seen once; one of the two must be moved by a body, and not the same one.
                    var other = live[j];
                    var body = bodies[j];
                    if (j == i || other.isTrigger && j < i || body == null && bodies[i] == null || body != null && body == bodies[i])
                    {
                        continue;
                    }

                    var otherShape = shapes[j] ??= Shapes.Of(other);
                    if (triggerShape != null && otherShape != null && Shapes.Overlap(triggerShape, otherShape))
                    {
                        now.Add((other, trigger));
                    }
                }
            }

            var ended = _touching.Where(pair => !now.Contains(pair)).ToArray();
            var began = now.Where(pair => !_touching.Contains(pair)).ToArray();
            _touching.Clear();
            _touching.UnionWith(now);
            foreach (var (other, trigger) in ended)
            {
                if (live.Contains(other) && live.Contains(trigger))
                {
                    Tell(other, "OnTriggerExit", trigger);
                    Tell(trigger, "OnTriggerExit", other);
                }
            }

            foreach (var (other, trigger) in began)
            {
                Tell(other, "OnTriggerEnter", trigger);
                Tell(trigger, "OnTriggerEnter", other);
            }
        }

        /// <summary>What moves the collider in the physics world: its CharacterController, or the Rigidbody on it or a parent.</summary>
        private static Component Body(Collider collider)
        {
            return collider is CharacterController ? collider : (Component)collider.GetComponentInParent<Rigidbody>();
        }

        /// <summary>Sends the message to the scripts of the collider's object and of its Rigidbody's, disabled ones too.</summary>
        private static void Tell(Collider collider, string message, Collider other)
        {
            var body = collider.GetComponentInParent<Rigidbody>();
            var targets = body == null || body.gameObject == collider.gameObject
                ? new[] { collider.gameObject }
                : new[] { collider.gameObject, body.gameObject };
            foreach (var behaviour in targets.SelectMany(t => t.GetComponents<MonoBehaviour>()))
            {
                if (!behaviour.IsDestroyed)
                {
                    Engine.Send(behaviour, message, other);
                }
            }
        }
    }

    public class Collider : Component
    {
        /// <summary>Every collider made so far; the destroyed ones are dropped when the list is read.</summary>
        private static readonly List<Collider> _colliders = new List<Collider>();

        public Collider()
        {
            _colliders.Add(this);
        }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The enabled colliders of active objects.</summary>
        internal static Collider[] Live()
        {
            _colliders.RemoveAll(c => c.IsDestroyed);
            return _colliders.Where(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy).ToArray();
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;
    }

    /// <summary>A capsule along its direction (0: x, 1: y, 2: z).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public int direction { get; set; } = 1;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Marks an object the physics world moves: its colliders, and its children's, get trigger messages.</summary>
    public class Rigidbody : Component
    {
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }

        public float height { get; set; } = 2f;

        public float radius { get; set; } = 0.5f;

        public float skinWidth { get; set; } = 0.08f;

        public float slopeLimit { get; set; } = 45f;

        public float stepOffset { get; set; } = 0.3f;

        public float minMoveDistance { get; set; } = 0.001f;

        /// <summary>Whether the last Move left the feet on the ground.</summary>
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Moves the object by the motion and stands its feet (the bottom of the capsule) on the ground: the highest
        /// non-trigger collider, not its own, under the capsule's middle, from stepOffset above the feet down to them (a
        /// stepOffset lower while it stood on the ground, so that it follows the ground down). What stands higher in the
        /// body's way blocks the move across, and the body slides along x or z alone if it can; what is already in the body
        /// (it moved in, or the body was put there) does not block it.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var position = transform.position;
            RaycastHit[] under = null;
            Collider[] inTheWay = null;
            var moves = new[] { motion, new Vector3(motion.x, motion.y, 0f), new Vector3(0f, motion.y, motion.z), Vector3.up * motion.y };
            foreach (var move in moves)
            {
                position = transform.position + move;
                under = Under(position);
                var higher = Higher(under, position);
                if (move.x == 0f && move.z == 0f || higher.Length == 0)
                {
                    break;
                }

                // Only looked for when something is in the way: what is in the body where it stands now.
                inTheWay ??= Higher(Under(transform.position), transform.position);
                if (higher.All(inTheWay.Contains))
                {
                    break;
                }
            }

            var ground = under.FirstOrDefault(h => h.point.y <= Feet(position) + stepOffset);
            isGrounded = ground.collider != null;
            if (isGrounded)
            {
                position.y += ground.point.y - Feet(position);
            }

            transform.position = position;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        /// <summary>The colliders of the hits that stand higher than a step over the feet at the position.</summary>
        private Collider[] Higher(RaycastHit[] under, Vector3 position)
        {
            return under.Where(h => h.point.y > Feet(position) + stepOffset).Select(h => h.collider).ToArray();
        }

        private float Feet(Vector3 position)
        {
            return position.y + center.y - height * 0.5f;
        }

        /// <summary>What the vertical through the capsule's middle at the position meets, from its top down to the
        /// lowest ground it may stand on, highest first.</summary>
        private RaycastHit[] Under(Vector3 position)
        {
            var origin = new Vector3(position.x, Feet(position) + height, position.z);
            var reach = height + (isGrounded ? stepOffset : skinWidth);
            return Physics.RaycastAll(origin, Vector3.down, reach, ~(1 << 2), QueryTriggerInteraction.Ignore)
                .Where(h => h.collider.GetComponentInParent<CharacterController>() != this).ToArray();
        }
    }

    public enum CollisionFlags
    {
        None = 0,
        Below = 4
    }
}
