/*
 * Base for components that create one component instance per Spawn call.
 */
using UnityEngine;

public abstract class Spawner<T> : MonoBehaviour where T : MonoBehaviour
{
    public abstract T Spawn();
}
