/*
 * A pass-through state that stops the agent and at once switches the kid to a new KidWaitState, so
 * its Tick and Exit do nothing.
 */
using UnityEngine;

public class KidIdleState : IKidState
{
    private readonly KidController m_Kid;
    private float m_IdleTime;

    public KidIdleState(KidController kid)
    {
        m_Kid = kid;
    }

    public void Enter()
    {
        m_Kid.Agent.isStopped = true;
        m_Kid.ChangeState(new KidWaitState(m_Kid));
    }

    public void Tick(float deltaTime) { }
    public void Exit() { }
}
