/*
 * Lets the player pick up one costume part at a time and put it on or take it off mannequins in
 * front of them. TryGrab first looks for the nearest loose part in a cone ahead of the player. If
 * there is none, it takes whatever TryTakeTopmost yields from the nearest mannequin in the cone.
 * Release tries to equip the held part onto the nearest mannequin in the cone, and otherwise drops
 * it with a forward impulse. Both cone searches flatten the direction to each target onto the XZ
 * plane and rank targets by XZ distance.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CostumeGrabber : MonoBehaviour
{
    [Header("Hold")]
    public Transform holdPoint;

    [Header("Targeting (cone in front of player)")]
    public float searchRadius = 2.0f;
    [Tooltip("Cone angle in degrees (80 = default).")]
    [Range(1f, 180f)]
    public float coneAngleDegrees = 80f;
    [Tooltip("Only mannequins on these layers are considered.")]
    public LayerMask mannequinLayerMask = ~0;

    [Header("Drop feel")]
    public float dropForwardImpulse = 1.5f;

    /// <summary>
    /// Null means the player's hands are empty. TryGrab only fills this when it is null, and
    /// Release always clears it after equipping or dropping.
    /// </summary>
    private CostumePart heldPart;

    public void TryGrab()
    {
        // Grabbing is refused while a part is already held, or when there is no hold point to
        // attach a part to.
        if (heldPart != null || holdPoint == null)
        {
            return;
        }

        // 1) Prefer loose parts first.
        CostumePart loose = FindLoosePartInCone();
        if (loose != null)
        {
            heldPart = loose;
            heldPart.SetHeld(holdPoint);
            return;
        }

        // 2) Otherwise, take from a mannequin if one is in cone.
        Mannequin mannequin = FindBestMannequinInCone();
        if (mannequin == null)
        {
            return;
        }

        // The part has to be checked as well, because a successful take could still hand back null
        // and holding null would leave nothing to release.
        if (mannequin.TryTakeTopmost(out CostumePart takenPart) && takenPart != null)
        {
            heldPart = takenPart;
            heldPart.SetHeld(holdPoint);
        }
    }

    public void Release()
    {
        if (heldPart == null)
        {
            return;
        }

        // Try equip onto mannequin in cone.
        Mannequin mannequin = FindBestMannequinInCone();

        bool equipped = false;
        if (mannequin != null)
        {
            // If TryEquip returns false, the part stays with the player and falls through to the
            // drop below.
            equipped = mannequin.TryEquip(heldPart);
        }

        // If not equipped, drop loose on ground,
        // optionally give it a tiny forward push so it doesn't pop under the player.
        if (!equipped)
        {
            // A zero or negative dropForwardImpulse gives Vector3.zero, so the part just falls
            // where it is.
            Vector3 impulse = dropForwardImpulse > 0f ? transform.forward * dropForwardImpulse : Vector3.zero;
            heldPart.Drop(impulse);
        }

        // This is cleared whether the part was equipped or dropped, so the next TryGrab can pick
        // something up.
        heldPart = null;
    }

    private CostumePart FindLoosePartInCone()
    {
        Vector3 origin = transform.position;
        Vector3 forward = transform.forward;

        // Ground plane math: ignore Y differences (ground-only mode).
        Collider[] hits = Physics.OverlapSphere(origin, searchRadius, ~0, QueryTriggerInteraction.Ignore);

        // This is the cosine of the half-angle. For the default 80 degrees that is cos(40°) ≈
        // 0.766, so a part passes only if its flat direction has a dot product of at least 0.766
        // with forward.
        float cosThreshold = Mathf.Cos(Mathf.Deg2Rad * (coneAngleDegrees * 0.5f));
        CostumePart best = null;
        float bestDistXZ = float.PositiveInfinity;

        for (int i = 0; i < hits.Length; i++)
        {
            // Loose parts are searched on every layer (~0). GetComponentInParent maps a hit on a
            // child collider to its part. A part with several colliders can be visited more than
            // once, which is harmless because only a strictly nearer candidate replaces best.
            CostumePart part = hits[i].GetComponentInParent<CostumePart>();
            // Parts that are held or already equipped on a mannequin are not loose, so they are
            // skipped.
            if (part == null || part.IsHeld || part.IsEquipped)
            {
                continue;
            }

            Vector3 toPart = part.transform.position - origin;
            toPart.y = 0f;

            float dist = toPart.magnitude;
            // A part almost exactly at the player's XZ position has no usable direction, so it is
            // skipped rather than divided by about zero.
            if (dist < 0.0001f)
            {
                continue;
            }

            Vector3 dir = toPart / dist;

            float dot = Vector3.Dot(forward, dir);
            if (dot < cosThreshold)
            {
                continue;
            }

            // The comparison is strict, so on equal distances the first collider returned by the
            // overlap wins.
            if (dist < bestDistXZ)
            {
                bestDistXZ = dist;
                best = part;
            }
        }

        return best;
    }

    private Mannequin FindBestMannequinInCone()
    {
        Vector3 origin = transform.position;
        Vector3 forward = transform.forward;

        // Ground plane math: ignore Y differences (ground-only mode).
        Collider[] hits = Physics.OverlapSphere(origin, searchRadius, mannequinLayerMask, QueryTriggerInteraction.Ignore);
        // With nothing in range there is no mannequin to return, and the cone threshold is not
        // computed.
        if (hits == null || hits.Length == 0)
        {
            return null;
        }

        float cosThreshold = Mathf.Cos(Mathf.Deg2Rad * (coneAngleDegrees * 0.5f));

        Mannequin best = null;
        float bestDistXZ = float.PositiveInfinity;

        for (int i = 0; i < hits.Length; i++)
        {
            // A mannequin is found through its collider's parents, so colliders on child objects
            // count as well.
            Mannequin mannequin = hits[i].GetComponentInParent<Mannequin>();
            if (mannequin == null)
            {
                continue;
            }

            Vector3 toMannequin = mannequin.transform.position - origin;
            toMannequin.y = 0f;

            float dist = toMannequin.magnitude;
            if (dist < 0.0001f)
            {
                continue;
            }

            Vector3 dir = toMannequin / dist;

            // Cone test using only flat direction
            float dot = Vector3.Dot(forward, dir);
            if (dot < cosThreshold)
            {
                continue;
            }

            if (dist < bestDistXZ)
            {
                bestDistXZ = dist;
                best = mannequin;
            }
        }

        return best;
    }
}
