/*
 * Picks spawn points inside a box or capsule collider and snaps them onto the navigation mesh.
 * GetSpawnPosition makes up to 20 attempts and returns the first point within 15 units of the
 * mesh. If every attempt misses, it logs an error and returns the world origin.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomColliderPositionProvider : IPositionProvider
{
    private readonly BoxCollider m_Box;
    private readonly CapsuleCollider m_Capsule;

    public RandomColliderPositionProvider(Collider collider)
    {
        // At most one of these is non-null, because a collider cannot be both types; the box is
        // sampled when present.
        m_Box = collider as BoxCollider;
        m_Capsule = collider as CapsuleCollider;
        
        if (m_Box == null && m_Capsule == null)
            Debug.LogError("RandomColliderPositionProvider requires a BoxCollider or CapsuleCollider");
    }
    
    public Vector3 GetSpawnPosition()
    {
        for (int i = 0; i < 20; i++)
        {
            var pos = m_Box != null ? SampleBox(m_Box) : SampleCapsuleApprox(m_Capsule);

            if (EvaluateNavMeshPosition(pos, out var pointOnMesh))
                return pointOnMesh;
        }

        Debug.LogError("RandomColliderPositionProvider: failed to find valid NavMesh point");
        return Vector3.zero;
    }

    private static Vector3 SampleBox(BoxCollider box)
    {
        // Offsets in -0.5..0.5 are scaled by size and shifted by center to get a local point in
        // the box, and TransformPoint applies the collider's position, rotation and scale.
        var local = new Vector3(
            UnityEngine.Random.Range(-0.5f, 0.5f) * box.size.x,
            UnityEngine.Random.Range(-0.5f, 0.5f) * box.size.y,
            UnityEngine.Random.Range(-0.5f, 0.5f) * box.size.z
        ) + box.center;
        return box.transform.TransformPoint(local);
    }
    
    private static Vector3 SampleCapsuleApprox(CapsuleCollider capsule)
    {
        // To keep things simple, we are just finding a random point
        // on capsule bounds, and discarding it if point isn't inside the capsule
        var bounds = capsule.bounds;
        // This is rejection sampling, with up to 10 draws from the world bounds. If none falls
        // inside, the capsule's transform position is returned.
        for (int i = 0; i < 10; i++)
        {
            var p = new Vector3(
                UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
                UnityEngine.Random.Range(bounds.min.y, bounds.max.y),
                UnityEngine.Random.Range(bounds.min.z, bounds.max.z)
            );

            if (PointInsideCapsule(p, capsule))
                return p;
        }
        return capsule.transform.position;
    }
    
    private static bool PointInsideCapsule(Vector3 worldPoint, CapsuleCollider capsule)
    {
        var point = capsule.transform.InverseTransformPoint(worldPoint) - capsule.center;

        float r = capsule.radius;
        // The inner segment joins the two hemisphere centers. Height 2 with radius 0.5 gives
        // halfSegment 0.5, and a height under twice the radius gives 0, which makes the shape a
        // sphere.
        float halfSegment = Mathf.Max((capsule.height * 0.5f) - r, 0f);

        var axis = capsule.direction switch
        {
            0 => Vector3.right,   // X
            1 => Vector3.up,      // Y
            _ => Vector3.forward, // Z
        };

        // project onto axis and clamp to the inner segment
        float t = Vector3.Dot(point, axis);
        t = Mathf.Clamp(t, -halfSegment, halfSegment);

        var nearest = axis * t;

        // A point is inside when it lies within the radius of the nearest segment point; squared
        // values avoid a square root.
        var dist2 = (point - nearest).sqrMagnitude;
        return dist2 <= (r * r);
    }
    
    
    private static bool EvaluateNavMeshPosition(Vector3 pos, out Vector3 pointOnMesh)
    {
        if (NavMesh.SamplePosition(pos, out var hit, 15f, NavMesh.AllAreas))
        {
            pointOnMesh = hit.position;
            return true;
        }
        
        pointOnMesh = Vector3.zero;
        return false;
    }
}
