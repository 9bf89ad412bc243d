/*
 * Holds one costume part in each of three slots (mask, torso, legs), each tied to an anchor
 * transform. On Awake it adopts parts already placed under the anchors. Afterwards parts are added
 * with TryEquip and removed top-down with TryTakeTopmost. Each change raises OnCostumeChanged with
 * the part type and new costume key, or an empty string when the slot is emptied.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class Mannequin : MonoBehaviour
{
    [Header("Anchors (where parts snap)")]
    public Transform maskAnchor;
    public Transform torsoAnchor;
    public Transform legsAnchor;

    [Header("Equipped (read-only)")]
    [SerializeField] private CostumePart equippedMask;
    [SerializeField] private CostumePart equippedTorso;
    [SerializeField] private CostumePart equippedLegs;
    
    public event System.Action<BodyPart, string> OnCostumeChanged;

    private void Awake()
    {
        InitializeFromAnchors();
    }

    private void InitializeFromAnchors()
    {
        equippedMask = InitializeSlot(maskAnchor, BodyPart.Mask);
        equippedTorso = InitializeSlot(torsoAnchor, BodyPart.Torso);
        equippedLegs = InitializeSlot(legsAnchor, BodyPart.Legs);
    }

    private CostumePart InitializeSlot(Transform anchor, BodyPart expectedPart)
    {
        if (anchor == null)
        {
            return null;
        }

        // The search includes the anchor itself and inactive children, and takes the first part
        // found.
        CostumePart part = anchor.GetComponentInChildren<CostumePart>(includeInactive: true);
        if (part == null)
        {
            return null;
        }

        // A mismatched part type only logs a warning. The part is still snapped and stored in this
        // anchor's slot.
        if (part.data.PartType != expectedPart)
        {
            Debug.LogWarning(
                $"[Mannequin] Part '{part.name}' is under '{anchor.name}' " +
                            $"but has BodyPart {part.data.PartType} (expected {expectedPart}).",  part);
        }

        part.SnapTo(anchor);

        return part;
    }
    
    // Try to take the topmost equipped part 
    public bool TryTakeTopmost(out CostumePart takenPart)
    {
        // Order is mask, then torso, then legs. The first filled slot is emptied and its part
        // returned.
        if (TryTakePart(equippedMask, out takenPart))
        {
            return true;
        }
        if (TryTakePart(equippedTorso, out takenPart))
        {
            return true;
        }
        if (TryTakePart(equippedLegs, out takenPart))
        {
            return true;
        }
        
        takenPart = null;
        return false;
    }
    
    private bool TryTakePart(CostumePart part,out CostumePart takenPart)
    {
        if (part != null)
        {
            takenPart = Unequip(part);
            // The event reports the part's own type with an empty key to signal that the slot is
            // now empty.
            OnCostumeChanged?.Invoke(part.data.PartType, string.Empty);
            return true;
        }
        
        takenPart = null;
        return false;
    }

    

    public bool TryEquip(CostumePart part)
    {
        if (part == null)
        {
            return false;
        }

        // The slot is fetched by reference so assigning to it writes the field directly. A part
        // type outside the three known values throws here, before the anchor check.
        ref CostumePart slot = ref GetSlotRef(part.data.PartType);
        Transform anchor = GetAnchor(part.data.PartType);
        if (anchor == null)
        {
            return false;
        }

        // An occupied slot rejects the incoming part and leaves both parts where they are.
        if (slot != null)
        {
            OnTargetSlotOccupied(part, slot);
            return false;
        }

        slot = part;
        part.SnapTo(anchor);
        OnCostumeChanged?.Invoke(part.data.PartType, part.data.CostumeKey);
        return true;
    }

    private CostumePart Unequip(CostumePart part)
    {
        if (part == null)
        {
            return null;
        }

        ref CostumePart slot = ref GetSlotRef(part.data.PartType);
        // The slot is cleared only if it still holds this exact part.
        if (slot == part)
        {
            slot = null;
        }

        // Only the transform is detached, keeping its world pose. The held and equipped flags and
        // the physics settings are left unchanged.
        part.transform.SetParent(null, true);
        return part;
    }

    private void OnTargetSlotOccupied(CostumePart incomingPart, CostumePart existingPart)
    {
    }

    private Transform GetAnchor(BodyPart part)
    {
        return part switch
        {
            BodyPart.Mask => maskAnchor,
            BodyPart.Torso => torsoAnchor,
            BodyPart.Legs => legsAnchor,
            _ => null
        };
    }

    /// <summary>
    /// Returns a reference to the backing field so callers can read or clear a slot in one place.
    /// Unknown part values throw ArgumentOutOfRangeException.
    /// </summary>
    private ref CostumePart GetSlotRef(BodyPart part)
    {
        switch (part)
        {
            case BodyPart.Mask:
                return ref equippedMask;
            case BodyPart.Torso:
                return ref equippedTorso;
            case BodyPart.Legs:
                return ref equippedLegs;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(part), part, null);
        }
    }
}
