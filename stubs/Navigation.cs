// Stand-in for the Unity engine (not the engine): the NavMesh is the floor boxes of the
// NavMeshSurfaces at their height, and agents walk straight over it at their speed.
using System.Linq;
using Unity.AI.Navigation;

namespace Unity.AI.Navigation
{
    /// <summary>Its box, seen from above, is the walkable floor.</summary>
    public class NavMeshSurface : UnityEngine.Behaviour
    {
        public UnityEngine.Vector3 center;
        public UnityEngine.Vector3 size = new UnityEngine.Vector3(10f, 0f, 10f);
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest floor point within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (NavMeshSurface surface in Engine.Active<NavMeshSurface>())
            {
                Vector3 c = surface.transform.position + surface.center;
                Vector3 half = surface.size * 0.5f;
                var point = new Vector3(
                    Mathf.Clamp(sourcePosition.x, c.x - half.x, c.x + half.x),
                    c.y,
                    Mathf.Clamp(sourcePosition.z, c.z - half.z, c.z + half.z));
                float distance = (sourcePosition - point).magnitude;
                if (distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hit = new NavMeshHit { position = point, distance = distance, hit = true };
                }
            }
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;

        [System.NonSerialized] private bool m_HasPath;
        [System.NonSerialized] private Vector3 m_Destination;

        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Paths are found at once here, so this is always false, whereas Unity can compute a path
        /// over several frames.
        /// </summary>
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus { get; private set; }

        public float remainingDistance
        {
            get
            {
                if (!m_HasPath)
                {
                    return 0f;
                }
                Vector3 toGo = m_Destination - transform.position;
                toGo.y = 0f;
                return toGo.magnitude;
            }
        }

        /// <summary>A destination off the floor gives a partial path to the nearest floor point.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out NavMeshHit hit, float.PositiveInfinity, NavMesh.AllAreas))
            {
                pathStatus = NavMeshPathStatus.PathInvalid;
                m_HasPath = false;
                return false;
            }
            pathStatus = hit.distance < 0.01f ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            m_Destination = hit.position;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            velocity = Vector3.zero;
        }

        /// <summary>Moves at once, kept on the floor.</summary>
        public void Move(Vector3 offset)
        {
            if (NavMesh.SamplePosition(transform.position + offset, out NavMeshHit hit, float.PositiveInfinity, NavMesh.AllAreas))
            {
                transform.position = hit.position;
            }
        }

        public bool Warp(Vector3 newPosition)
        {
            // Always succeeds and does not snap to the floor, whereas Unity's Warp returns false
            // when no NavMesh is near the position.
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        internal static void StepAll(float dt)
        {
            foreach (NavMeshAgent agent in Engine.Active<NavMeshAgent>().ToList())
            {
                agent.Step(dt);
            }
        }

        private void Step(float dt)
        {
            float distance = remainingDistance;
            if (!m_HasPath || isStopped || distance <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 direction = (m_Destination - transform.position) / distance;
            direction.y = 0f;
            velocity = direction * speed;
            transform.rotation = Quaternion.LookRotation(direction);
            // The agent walks in a straight line at full speed from the first step and ends
            // exactly on the destination, because this stub never reads stoppingDistance and has
            // no acceleration or avoidance as Unity does.
            transform.position = distance <= speed * dt
                ? new Vector3(m_Destination.x, transform.position.y, m_Destination.z)
                : transform.position + velocity * dt;
        }
    }
}
