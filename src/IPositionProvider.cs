using UnityEngine;

/// <summary>
/// Chooses where a spawned object is placed.
/// </summary>
public interface IPositionProvider
{
    Vector3 GetSpawnPosition();
}
