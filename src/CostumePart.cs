/*
 * Moves a costume piece between three states: held at a hold point, loose under physics, or
 * snapped to an anchor. Each transition sets the two flags and toggles physics before reparenting.
 */
using UnityEngine;

public class CostumePart : MonoBehaviour
{
    [Header("Config")]
    public CostumePartData data;

    [Tooltip("Local offset when snapped (if anchor isn't perfect).")]
    public Vector3 snapLocalPositionOffset;

    [Tooltip("Local euler offset when snapped.")]
    public Vector3 snapLocalEulerOffset;

    [Header("Runtime (read-only)")]
    [SerializeField] private bool isHeld;
    [SerializeField] private bool isEquipped;

    [Space]
    [SerializeField] private Rigidbody rb;
    [SerializeField] private Collider partCollider;

    public bool IsHeld => isHeld;
    public bool IsEquipped => isEquipped;

    public void SetHeld(Transform holdPoint)
    {
        isHeld = true;
        isEquipped = false;
        // Physics goes off so the kinematic body follows its new parent rather than falling.
        SetPhysicsEnabled(false);

        // Passing false keeps the local pose, which is then reset so the part sits exactly on the
        // hold point.
        transform.SetParent(holdPoint, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }
    
    public void Drop(Vector3 optionalImpulseWorld)
    {
        isHeld = false;
        isEquipped = false;

        // Unparenting keeps the world pose, so the part drops from where it was held. Physics is
        // turned on before the impulse so AddForce acts on a non-kinematic body.
        transform.SetParent(null, worldPositionStays: true);
        SetPhysicsEnabled(true);

        // The squared threshold 0.0001 ignores impulses shorter than 0.01, so Vector3.zero means a
        // plain drop.
        if (rb != null && optionalImpulseWorld.sqrMagnitude > 0.0001f)
        {
            rb.AddForce(optionalImpulseWorld, ForceMode.Impulse);
        }
    }
    
    public void SnapTo(Transform anchor)
    {
        isHeld = false;
        isEquipped = true;
        SetPhysicsEnabled(false);

        transform.SetParent(anchor, false);
        // Unlike SetHeld, the local pose comes from the configured offsets, allowing per-part
        // tuning against the anchor.
        transform.localPosition = snapLocalPositionOffset;
        transform.localRotation = Quaternion.Euler(snapLocalEulerOffset);
    }

    private void SetPhysicsEnabled(bool enabled)
    {
        if (rb != null)
        {
            // Velocities are zeroed both ways, so a part neither keeps momentum when picked up nor
            // inherits stale motion when dropped. The collider tracks the same flag.
            rb.isKinematic = !enabled;
            rb.useGravity = enabled;
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
        if (partCollider != null)
        {
            partCollider.enabled = enabled;
        }
    }
}
