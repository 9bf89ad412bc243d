/*
 * Walks the kid toward a point from the controller's patrol strategy and switches to KidWaitState
 * on arrival. Tick picks a new destination through Recover when no complete path exists, when the
 * remaining distance is unknown (infinite), or when the agent has barely moved for MAX_STUCK_TIME
 * seconds.
 */
using UnityEngine;
using UnityEngine.AI;

public class KidPatrolState : IKidState
{
    private const float MAX_STUCK_TIME = 10f;
    
    private readonly KidController m_Kid;
    private float m_StuckTimer;

    public KidPatrolState(KidController kid)
    {
        m_Kid = kid;
    }

    public void Enter()
    {
        m_Kid.Agent.isStopped = false;
        m_StuckTimer = 0f;
        TrySetNextDestination();
    }

    public void Tick(float deltaTime)
    {
        var agent = m_Kid.Agent;

        // Wait until path is computed.
        if (agent.pathPending)
        {
            return;
        }

        // Failed to compute a path.
        if (agent.pathStatus != NavMeshPathStatus.PathComplete)
        {
            Recover();
            return;
        }

        // remainingDistance can be Infinity while the agent does not know its distance, so it
        // cannot be compared with stoppingDistance.
        if (float.IsInfinity(agent.remainingDistance))
        {
            Recover();
            return;
        }

        // Reached destination.
        if (agent.remainingDistance <= agent.stoppingDistance)
        {
            m_Kid.ChangeState(new KidWaitState(m_Kid));
            return;
        }

        // Stuck detection.
        if (agent.velocity.sqrMagnitude < 0.01f)
        {
            // sqrMagnitude below 0.01 means a speed under 0.1 units per second. The timer grows
            // only over consecutive slow frames, and a single faster frame resets it to zero.
            m_StuckTimer += deltaTime;

            if (m_StuckTimer >= MAX_STUCK_TIME)
            {
                Recover();
            }
        }
        else
        {
            m_StuckTimer = 0f;
        }
    }

    private void TrySetNextDestination()
    {
        // The controller must have a patrol strategy set before this state is entered, because the
        // next point is taken from it.
        Vector3 pos = m_Kid.PatrolStrategy.GetNextPosition(m_Kid.transform.position);
        m_Kid.Agent.SetDestination(pos);
    }

    private void Recover()
    {
        // Clearing the current path first makes the new destination replace the failed or stuck
        // one.
        m_Kid.Agent.ResetPath();
        m_StuckTimer = 0f;
        TrySetNextDestination();
    }

    public void Exit() { }
}
