// Engine stand-in: UnityEngine.AI acts as if a navmesh covered the whole world with straight paths; agents keep their
// settings and destination but never move.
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

        /// <summary>The navmesh is everywhere: the nearest point on it is the source position itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        /// <summary>Nothing is in the way: the path goes straight from source to target.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
            return true;
        }
    }

    /// <summary>Keeps its settings and destination; nothing moves, so velocity is always zero.</summary>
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

        public Vector3 velocity => Vector3.zero;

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
    }
}
