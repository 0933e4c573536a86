// Engine stand-in: UnityEngine.AI acts as if a navmesh covered the ground (the colliders on layer "Island") with straight
// paths; an agent walks each frame straight towards its destination at its speed, on the ground under it (no
// acceleration, avoidance or braking curve).
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        public NavMeshPath()
        {
        }

        /// <summary>A copy of the path's corners, as in Unity.</summary>
        public Vector3[] corners => (Vector3[])_corners.Clone();

        public NavMeshPathStatus status { get; internal set; }

        internal void Set(Vector3[] cornerPoints, NavMeshPathStatus pathStatus)
        {
            _corners = cornerPoints;
            status = pathStatus;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The navmesh lies on the ground (the colliders on layer "Island"): the nearest point on it is where
        /// it crosses the vertical through the source, nearest the source and within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var ground = Physics.RaycastAll(sourcePosition + Vector3.up * maxDistance, Vector3.down, maxDistance * 2f,
                    LayerMask.GetMask("Island"), QueryTriggerInteraction.Ignore)
                .OrderBy(h => Mathf.Abs(h.point.y - sourcePosition.y)).ToArray();
            hit = new NavMeshHit { position = ground.Length > 0 ? ground[0].point : sourcePosition };
            return ground.Length > 0;
        }

        /// <summary>Nothing is in the way: the path goes straight from source to target.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
            return true;
        }
    }

    /// <summary>Each frame (Engine's AI step), while enabled and not stopped, walks straight towards its destination at
    /// its speed, on the navmesh under it, stops stoppingDistance short of it, and turns about the up axis to face where
    /// it goes at its angular speed. Velocity is the last frame's move.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public float acceleration { get; set; } = 8f;

        public float stoppingDistance { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public float baseOffset { get; set; }

        public int avoidancePriority { get; set; } = 50;

        public bool autoBraking { get; set; } = true;

        public bool isStopped { get; set; }

        public Vector3 velocity { get; private set; }

        /// <summary>The destination SetDestination was given, until ResetPath; null when there is none.</summary>
        internal Vector3? Destination { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            Destination = target;
            return true;
        }

        public void ResetPath()
        {
            Destination = null;
        }

        internal void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (isStopped || Destination == null || deltaTime <= 0f)
            {
                return;
            }

            var offset = Destination.Value - transform.position;
            var distance = offset.magnitude;
            var step = Mathf.Min(speed * deltaTime, distance - stoppingDistance);
            if (step <= 0f)
            {
                return;
            }

            var direction = offset / distance;
            var from = transform.position;
            transform.position += direction * step;
            if (NavMesh.SamplePosition(transform.position, out var ground, height, NavMesh.AllAreas))
            {
                transform.position = ground.position;
            }

            velocity = (transform.position - from) / deltaTime;
            if (direction.x != 0f || direction.z != 0f)
            {
                var yaw = transform.eulerAngles.y;
                var turn = Mathf.DeltaAngle(yaw, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
                var maxTurn = angularSpeed * deltaTime;
                transform.rotation = Quaternion.Euler(0f, yaw + Mathf.Clamp(turn, -maxTurn, maxTurn), 0f);
            }
        }
    }
}
