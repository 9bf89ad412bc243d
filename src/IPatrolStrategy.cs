using UnityEngine;

/// <summary>
/// Chooses where a patrolling kid walks next.
/// </summary>
public interface IPatrolStrategy
{
    Vector3 GetNextPosition(Vector3 fromPosition);
}
