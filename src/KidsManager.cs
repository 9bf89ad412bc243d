/*
 * On Start, builds a position provider over the spawn collider, hands it and OnKidSpawned to the
 * KidsSpawner, and spawns one kid per configured name. Each spawned kid gets its own
 * random-in-collider patrol strategy, starts in KidIdleState (which passes straight into waiting),
 * and is stored by name.
 */
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.Events;

public class KidsManager : MonoBehaviour
{
    [SerializeField] private KidsSpawner m_KidsSpawner;
    [SerializeField] private NavMeshSurface m_NavMeshSurface;

    [SerializeField] private string[] m_KidsNames;

    [SerializeField] private Collider m_SpawnCollider;

    private Dictionary<string, KidController> m_Kids;
    private IPositionProvider m_PositionProvider;

    private void Start()
    {
        m_Kids = new Dictionary<string, KidController>(m_KidsNames.Length);
        m_PositionProvider = new RandomColliderPositionProvider(m_SpawnCollider);

        m_KidsSpawner.Initialize(m_PositionProvider, OnKidSpawned);
        m_KidsSpawner.SpawnMany(m_KidsNames);
    }

    private void OnKidSpawned(string kidName, KidController controller)
    {
        var patrolStrategy = new RandomInColliderPatrolStrategy(m_SpawnCollider);
        controller.SetPatrolStrategy(patrolStrategy);
        // The patrol strategy is set before the state machine starts, because the patrol state
        // later reads it from the controller.
        controller.ChangeState(new KidIdleState(controller));

        // With a duplicate name, TryAdd keeps the first controller. The later kid still spawns and
        // runs but is not stored.
        m_Kids.TryAdd(kidName, controller);
    }
}
