/*
 * Pushes the nearest kid found in a flat cone in front of this object by switching it into
 * KidPushedState along the facing direction. UpdatePush is rate-limited by a cooldown and returns
 * true only when a push was actually applied.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class KidsPusher : MonoBehaviour
{
    [SerializeField] private float m_PushRadius = 1.75f;
    [SerializeField][Range(1f, 180f)] private float m_PushConeAngleDegrees = 70f;
    [SerializeField] private LayerMask m_KidLayerMask = ~0;

    [SerializeField] private float m_PushSpeed = 6f;
    [SerializeField] private float m_PushDuration = 0.35f;
    [SerializeField] private float m_PushCooldown = 0.25f;

    private float m_NextPushTime;

    public bool UpdatePush()
    {
        if (Time.time < m_NextPushTime)
        {
            return false;
        }
        // The cooldown restarts on every allowed call, even when no kid is found or the kid
        // refuses the push. With 0.25 seconds, a call at t = 1.0 blocks every further call until t
        // = 1.25.
        m_NextPushTime = Time.time + m_PushCooldown;

        KidController kid = FindBestKidInCone();
        if (kid == null)
        {
            return false;
        }
        
        // A kid that's actively grabbing should not accept pushes.
        if (kid.IsActing)
        {
            return false;
        }

        // Push direction ground-only: ignore y.
        Vector3 pushDir = transform.forward;
        // pushDir is not normalized here; KidPushedState normalizes it and falls back to
        // Vector3.forward when it is nearly zero.
        pushDir.y = 0f;
        
        kid.ChangeState(new KidPushedState(kid, pushDir, m_PushDuration, m_PushSpeed));
        return true;
    }

    private KidController FindBestKidInCone()
    {
        Vector3 origin = transform.position;
        Vector3 forward = transform.forward;
        // Forward is flattened and renormalized so the cone test is purely horizontal. If this
        // object faces straight up or down, world forward is used instead.
        forward.y = 0f;

        if (forward.sqrMagnitude <= 0.0001f)
        {
            forward = Vector3.forward;
        }
        else
        {
            forward.Normalize();
        }

        Collider[] hits = Physics.OverlapSphere(origin, m_PushRadius, m_KidLayerMask, QueryTriggerInteraction.Ignore);
        if (hits == null || hits.Length == 0)
        {
            return null;
        }

        // For the default 70 degrees this is cos(35°) ≈ 0.819, so kids more than 35 degrees off
        // the flat forward direction are excluded.
        float cosThreshold = Mathf.Cos(Mathf.Deg2Rad * (m_PushConeAngleDegrees * 0.5f));

        KidController best = null;
        float bestDistXZ = float.PositiveInfinity;

        foreach (Collider h in hits)
        {
            // A kid is found through its collider's parents, so hits on child colliders count as
            // well.
            KidController kid = h.GetComponentInParent<KidController>();
            if (kid == null)
            {
                continue;
            }

            Vector3 toKid = kid.transform.position - origin;
            toKid.y = 0f;

            float dist = toKid.magnitude;
            if (dist < 0.0001f)
            {
                continue;
            }

            Vector3 dir = toKid / dist;

            float dot = Vector3.Dot(forward, dir);
            if (dot < cosThreshold)
            {
                continue;
            }
            
            // On equal distances the first kid returned by the overlap is kept.
            if (dist < bestDistXZ)
            {
                bestDistXZ = dist;
                best = kid;
            }
        }

        return best;
    }
}
