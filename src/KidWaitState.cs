/*
 * Keeps the agent stopped for a random time, then switches the kid to a new KidPatrolState.
 */
using UnityEngine;

public class KidWaitState : IKidState
{
    private readonly KidController m_Kid;
    private readonly float m_WaitTime;

    private float m_Timer;

    public KidWaitState(KidController kid)
    {
        m_Kid = kid;
        // The wait is drawn once per instance from 0.2 to 4 seconds, so every entry into waiting
        // through a new KidWaitState gets a fresh duration.
        m_WaitTime = Random.Range(0.2f, 4f);
    }

    public void Enter()
    {
        m_Timer = 0f;
        m_Kid.Agent.isStopped = true;
    }

    public void Tick(float deltaTime)
    {
        m_Timer += deltaTime;

        if (m_Timer >= m_WaitTime)
        {
            m_Kid.ChangeState(new KidPatrolState(m_Kid));
        }
    }

    public void Exit() { }
}
