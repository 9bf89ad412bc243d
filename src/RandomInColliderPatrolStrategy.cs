using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Same as the bounds strategy but the area is a box or capsule collider. A box is tested by its
/// world bounds, a capsule by its local XZ radius.
/// </summary>
public class RandomInColliderPatrolStrategy : IPatrolStrategy
{
    private readonly BoxCollider m_Box;
    private readonly CapsuleCollider m_Capsule;
    private readonly float m_SampleMaxDistance;
    private readonly int m_MaxAttempts;

    public RandomInColliderPatrolStrategy(
        Collider patrolCollider,
        float sampleMaxDistance = 2f,
        int maxAttempts = 12)
    {
        // At most one of the two fields is set. With neither set, GetNextPosition takes the
        // capsule branch with a null capsule.
        m_Box = patrolCollider as BoxCollider;
        m_Capsule = patrolCollider as CapsuleCollider;

        if (m_Box == null && m_Capsule == null)
        {
            Debug.LogError("RandomInColliderPatrolStrategy requires a BoxCollider or CapsuleCollider");
        }

        m_SampleMaxDistance = sampleMaxDistance;
        m_MaxAttempts = maxAttempts;
    }

    public Vector3 GetNextPosition(Vector3 fromPosition)
    {
        // Keep a reasonable Y so NavMesh sampling can succeed
        float sampleY = fromPosition.y;

        for (int i = 0; i < m_MaxAttempts; i++)
        {
            Vector3 candidate = m_Box != null
                ? RandomPointInBoxXZ(m_Box, sampleY)
                : RandomPointInCapsuleXZApprox(m_Capsule, sampleY);

            if (NavMesh.SamplePosition(candidate, out NavMeshHit navHit, m_SampleMaxDistance, NavMesh.AllAreas))
            {
                // Filter so we don't sample outside the patrol collider in XZ.
                if (IsInsideColliderXZ(navHit.position))
                    return navHit.position;
            }
        }

        return fromPosition;
    }

    /// <summary>
    /// Box size and center are local, so the point is built in local space and then transformed,
    /// which keeps box rotation and scale.
    /// </summary>
    private static Vector3 RandomPointInBoxXZ(BoxCollider box, float y)
    {
        Vector3 localPoint = new Vector3(
            Random.Range(-0.5f, 0.5f) * box.size.x,
            0f,
            Random.Range(-0.5f, 0.5f) * box.size.z) + box.center;

        Vector3 worldPoint = box.transform.TransformPoint(localPoint);
        // Height is replaced after transforming so the NavMesh sample starts at the kid's level,
        // not the box's.
        worldPoint.y = y;
        return worldPoint;
    }

    /// <summary>
    /// Rejection sampling: a square of side 2r around a disc of radius r hits about 78.5% of the
    /// time, so 10 tries almost always succeed.
    /// </summary>
    private static Vector3 RandomPointInCapsuleXZApprox(CapsuleCollider capsule, float y)
    {
        // Simple, fast approximation:
        // sample a random XZ inside the capsule's XZ bounds,
        // then keep it only if it lies within the projected capsule disk.
        Bounds b = capsule.bounds;
        for (int i = 0; i < 10; i++)
        {
            Vector3 p = new Vector3(Random.Range(b.min.x, b.max.x), y, Random.Range(b.min.z, b.max.z));
            if (IsInsideCapsuleXZ(p, capsule))
                return p;
        }

        // Fallback when all 10 tries miss; the capsule's pivot may not lie on the NavMesh.
        return capsule.transform.position;
    }

    private bool IsInsideColliderXZ(Vector3 point)
    {
        if (m_Box != null)
            return IsInsideBoxXZ(point, m_Box);

        // For capsule, we use a projected XZ test.
        return IsInsideCapsuleXZ(point, m_Capsule);
    }

    /// <summary>
    /// Uses the world AABB, so a rotated box accepts points in its corners beyond the box itself.
    /// </summary>
    private static bool IsInsideBoxXZ(Vector3 point, BoxCollider box)
    {
        // World-space bounds approach
        Bounds b = box.bounds;
        return point.x >= b.min.x && point.x <= b.max.x &&
               point.z >= b.min.z && point.z <= b.max.z;
    }

    private static bool IsInsideCapsuleXZ(Vector3 point, CapsuleCollider capsule)
    {
        // Convert point into capsule local space, then project to XZ and test against radius.
        Vector3 localPoint = capsule.transform.InverseTransformPoint(point) - capsule.center;

        float r = capsule.radius;

        // XZ projection
        Vector2 d = new Vector2(localPoint.x, localPoint.z);
        return d.sqrMagnitude <= r * r;
    }
}
