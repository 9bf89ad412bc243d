/*
 * Draws one uniform random point inside an axis-aligned box and snaps it to the nearest navigation
 * mesh point within 15 units. If none is found, it logs an error and returns the world origin.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomBoundsPositionProvider : IPositionProvider
{
    private readonly Bounds m_Bounds;

    public RandomBoundsPositionProvider(Bounds bounds) => m_Bounds = bounds;

    public Vector3 GetSpawnPosition()
    {
        var boundsMin = m_Bounds.min;
        var boundsMax = m_Bounds.max;
        float posX = UnityEngine.Random.Range(boundsMin.x, boundsMax.x);
        float posY = UnityEngine.Random.Range(boundsMin.y, boundsMax.y);
        float posZ = UnityEngine.Random.Range(boundsMin.z, boundsMax.z);

        var pos = new Vector3(posX, posY, posZ);
        
        if (EvaluateNavMeshPosition(pos, out var pointOnMesh))
            return pointOnMesh; 
        
        Debug.LogError("RandomBoundsPositionProvider: wasn't able to generate a random point on nav mesh surface");
        return Vector3.zero;
    }
    
    private bool EvaluateNavMeshPosition(Vector3 position, out Vector3 pointOnMesh)
    {
        // The search covers all nav mesh areas within 15 units of the point.
        if (NavMesh.SamplePosition(position, out var hit, 15f, NavMesh.AllAreas))
        {
            pointOnMesh = hit.position;
            return true;
        }

        pointOnMesh = Vector3.zero;
        return false;
    }
}
