/*
 * Records which costume key a kid wears on each body part. A dictionary serves lookups, and three
 * serialized string fields mirror it for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class KidData
{
    public readonly string Id;
    public IReadOnlyDictionary<BodyPart, string> WornParts => m_WornParts;
    /// <summary>
    /// Starts with an empty-string entry for each of Mask, Torso and Legs, so lookups for these
    /// parts always find a value.
    /// </summary>
    private Dictionary<BodyPart, string> m_WornParts = new();

    [Header("Equipped (read-only)")]
    [SerializeField] private string maskCostumeId;
    [SerializeField] private string torsoCostumeId;
    [SerializeField] private string legsCostumeId;

    public KidData(string id)
    {
        Id = id;
        // Empty string stands for nothing worn on that part. Only the dictionary is seeded, so the
        // mirrored fields start unset.
        m_WornParts[BodyPart.Mask] = string.Empty;
        m_WornParts[BodyPart.Torso] = string.Empty;
        m_WornParts[BodyPart.Legs] = string.Empty;
    }

    public void SetCostumePart(BodyPart partType, string costumeId)
    {
        // The dictionary is written before the mirror. For a part outside the three known values,
        // the entry is stored and then the switch throws.
        m_WornParts[partType] = costumeId;
        UpdateSerializedProperties(partType, costumeId);
    }

    private void UpdateSerializedProperties(BodyPart partType, string costumeId)
    {
        // Keeps the per-part field in step with the dictionary. Only Mask, Torso and Legs have a
        // field.
        switch (partType)
        {
            case BodyPart.Mask:
                maskCostumeId = costumeId;
                break;
            case BodyPart.Torso:
                torsoCostumeId = costumeId;
                break;
            case BodyPart.Legs:
                legsCostumeId = costumeId;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
