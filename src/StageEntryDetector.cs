/*
 * Raises OnStageEntry with a kid id and worn-parts map, either from a direct report or when a
 * kid-tagged collider enters this trigger. For triggers, the KidController is found on the
 * collider or a parent, and acting kids are ignored. The kid's one-shot flag stops repeated
 * contacts from reporting twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports kids entering the stage volume, once per kid. Exposed
/// independently of costumes so the broadcast system stays generic.
/// </summary>
public class StageEntryDetector : MonoBehaviour
{
    public event Action<StageEntryEvent> OnStageEntry;

    public void ReportStageEntry(KidData kidData)
    {
        if (kidData == null)
        {
            Debug.LogError("ReportStageEntry called with null KidData");
            return;
        }

        ReportStageEntry(kidData.Id, kidData.WornParts);
    }

    public void ReportStageEntry(string kidId, IReadOnlyDictionary<BodyPart, string> wornParts)
    {
        // The event holds the dictionary reference as passed, with no copy made here. A caller
        // that reuses its map changes what listeners later read.
        OnStageEntry?.Invoke(new StageEntryEvent(kidId, wornParts));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(KidController.KID_TAG))
            return;

        var kidController = other.GetComponentInParent<KidController>();
        if (kidController == null) return;
        if (kidController.IsActing) return;

        // Once per kid.
        if (!kidController.TryMarkStageEntryReported()) return;

        ReportStageEntry(kidController.Data);
    }
}

public readonly struct StageEntryEvent
{
    public readonly string kidId;
    public readonly IReadOnlyDictionary<BodyPart, string> wornParts;

    public StageEntryEvent(string kidId, IReadOnlyDictionary<BodyPart, string> wornParts)
    {
        this.kidId = kidId;
        this.wornParts = wornParts;
    }
}
