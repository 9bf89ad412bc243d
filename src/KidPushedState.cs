using UnityEngine;
using UnityEngine.AI;

public class KidPushedState : IKidState
{
    private readonly KidController m_Controller;
    private readonly Vector3 m_PushDir;
    private readonly float m_Duration;
    private readonly float m_Speed;

    private float m_TimeLeft;

    public KidPushedState(KidController controller, Vector3 pushDir, float duration, float speed)
    {
        m_Controller = controller;
        // A near-zero direction falls back to world forward so the push always moves the kid.
        m_PushDir = pushDir.sqrMagnitude > 0.0001f ? pushDir.normalized : Vector3.forward;
        m_Duration = duration;
        m_Speed = speed;
    }

    public void Enter()
    {
        m_TimeLeft = m_Duration;
        NavMeshAgent agent = m_Controller.Agent;
        if (agent == null)
        {
            return;
        }
        
        // Stop pathing so the AI doesn't fight the push.
        agent.ResetPath();
    }

    public void Tick(float dt)
    {
        NavMeshAgent agent = m_Controller.Agent;
        if (agent == null)
        {
            return;
        }

        // Advance push movement.
        m_TimeLeft -= dt;

        // Move moves the agent directly, so the push ignores the path but stays bound to the
        // NavMesh as agent movement does.
        Vector3 delta = m_PushDir * (m_Speed * dt);
        agent.Move(delta);

        // Exit push state and go back to idle (which will repick a patrol destination).
        if (m_TimeLeft <= 0f)
        {
            // Snapping must happen before the idle state, whose wait leads to a patrol that calls
            // SetDestination.
            SnapBackToNavMesh(agent);

            m_Controller.ChangeState(new KidIdleState(m_Controller));
        }
    }

    public void Exit() { }

    /// <summary>
    /// Fixes the common "agent can't call SetDestination because it's off the mesh" situation:
    /// if the agent pushed slightly outside the NavMesh, warp it back onto the nearest NavMesh position.
    /// </summary>
    private static void SnapBackToNavMesh(NavMeshAgent agent)
    {
        if (!agent.enabled)
        {
            return;
        }

        // Sample the nearest point on the NavMesh from where the agent is now.
        if (NavMesh.SamplePosition(agent.transform.position, out NavMeshHit navHit, 1f, NavMesh.AllAreas))
        {
            agent.Warp(navHit.position);
        }
    }
}
