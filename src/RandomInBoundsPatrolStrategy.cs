using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Picks random patrol targets on the NavMesh inside an axis-aligned world box, tested only in XZ.
/// </summary>
public class RandomInBoundsPatrolStrategy : IPatrolStrategy
{
    private readonly Bounds m_PatrolBounds;
    private readonly float m_SampleMaxDistance;
    private readonly int m_MaxAttempts;

    public RandomInBoundsPatrolStrategy(Bounds patrolBounds, float sampleMaxDistance = 2f, int maxAttempts = 12)
    {
        m_PatrolBounds = patrolBounds;
        m_SampleMaxDistance = sampleMaxDistance;
        m_MaxAttempts = maxAttempts;
    }

    public Vector3 GetNextPosition(Vector3 fromPosition)
    {
        // We want points somewhere inside the floor bounds.
        // The bounds may have a y-center depending on how it was authored,
        // so we sample around the kid's current height.
        float sampleY = fromPosition.y;

        // Each attempt samples a random XZ point and snaps it to the NavMesh; with maxAttempts 12,
        // up to 12 samples run per call.
        for (int i = 0; i < m_MaxAttempts; i++)
        {
            Vector3 pointInBounds = RandomPointInBoundsXZ(m_PatrolBounds, sampleY);

            // The snapped point can lie up to m_SampleMaxDistance (2 by default) from the sample,
            // which can take it past the bounds edge.
            if (NavMesh.SamplePosition(pointInBounds, out NavMeshHit navHit, m_SampleMaxDistance, NavMesh.AllAreas))
            {
                // Filter out any sampled point that the NavMesh moved outside the bounds in XZ.
                if (IsInsideBoundsXZ(m_PatrolBounds, navHit.position))
                    return navHit.position;
            }
        }

        // If nothing valid found, don't cross floor boundaries unexpectedly.
        return fromPosition;
    }

    private static Vector3 RandomPointInBoundsXZ(Bounds bounds, float y)
    {
        // Uniform distribution across the XZ rectangle of the bounds.
        float x = Random.Range(bounds.min.x, bounds.max.x);
        float z = Random.Range(bounds.min.z, bounds.max.z);

        return new Vector3(x, y, z);
    }

    private static bool IsInsideBoundsXZ(Bounds bounds, Vector3 point)
    {
        return point.x >= bounds.min.x && point.x <= bounds.max.x &&
               point.z >= bounds.min.z && point.z <= bounds.max.z;
    }
}
