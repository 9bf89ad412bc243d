/*
 * Picks the next patrol point by sampling the NavMesh near a random point within a radius of the
 * kid's current position.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomPatrolStrategy : IPatrolStrategy
{
    private readonly float m_Radius;

    public RandomPatrolStrategy(float radius)
    {
        m_Radius = radius;
    }

    /// <summary>
    /// The random offset comes from Random.insideUnitSphere, so it can move up or down as well. The
    /// sample search distance equals the radius, so the returned hit can lie up to twice the radius
    /// from the start.
    /// </summary>
    public Vector3 GetNextPosition(Vector3 fromPosition)
    {
        // If sampling fails the kid stays where it is.
        return NavMesh.SamplePosition(Random.insideUnitSphere * m_Radius + fromPosition, out NavMeshHit navHit, m_Radius, NavMesh.AllAreas)
            ? navHit.position : fromPosition;
    }
}
