/*
 * Scores each stage entry against the director's active cues. For each open cue that asks for a
 * costume, the costume's completion ratio for the worn parts is multiplied by the time overlap.
 * That overlap is between the cue's window and an entry window that starts now and lasts the cue's
 * duration. The best cue fails below the threshold and resolves otherwise; with no candidate,
 * NoMatchingCue is reported.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Listens to stage entry events, attempts to match against active cues from TaskDirector,
/// reports costume match ratio, and finalizes success (to score) or fail
/// if no valid match is found.
/// </summary>
public class TaskResolver : MonoBehaviour
{
    [SerializeField] private TaskDirector director;
    [SerializeField] private StageEntryDetector stageEntry;
    [SerializeField] private CostumeDatabase costumeDb;

    /// <summary>
    /// Falls back to 0.4 without a director, which equals the director's default threshold.
    /// </summary>
    private float FailThreshold
    {
        get
        {
            if (director != null)
                return director.FailThreshold;

            return 0.4f;
        }
    }

    public event Action<CueResolvedEvent> OnCueResolved;

    private void Awake()
    {
        if (director == null)
        {
            Debug.LogError("TaskResolver requires a TaskDirector");
        }

        if (stageEntry == null)
        {
            Debug.LogError("TaskResolver requires a StageEntryDetector");
        }
    }

    private void OnEnable()
    {
        if (stageEntry != null)
            stageEntry.OnStageEntry += HandleStageEntry;
    }

    private void OnDisable()
    {
        if (stageEntry != null)
            stageEntry.OnStageEntry -= HandleStageEntry;
    }

    private void HandleStageEntry(StageEntryEvent e)
    {
        float actualStartTimeSeconds = director.ShowTime;
        
        IReadOnlyList<CueInstance> activeCues = director.ActiveCues;

        CueInstance bestMatch = null;
        // Because the best score starts below zero, any candidate with some costume completion
        // becomes the match, even with zero time overlap. It is then judged against the threshold
        // instead of being reported as no match.
        float bestOverlap = -1f;

        Debug.Log($"{nameof(HandleStageEntry)} called with [{e.kidId}; {PrintWornParts(e.wornParts)}] at {actualStartTimeSeconds}.)");
        
        for (int i = 0; i < activeCues.Count; i++)
        {
            var cue = activeCues[i];
            
            if (cue.state is CueState.Resolved or CueState.Failed)
                continue;

            if (cue.IsIntermission || cue.IsLevelEnd)
                continue;

            if (string.IsNullOrWhiteSpace(cue.def.costumeId))
                continue;
            
            if (!costumeDb.TryGet(cue.def.costumeId, out var costumeDef))
            {
                Debug.LogWarning($"No CostumeDefinition found for id '{cue.def.costumeId}'.");
                continue;
            }

            float wornCompletionPercentage = costumeDef.GetCompletionRatio(e.wornParts);
            if (wornCompletionPercentage <= 0f)
                continue;

            float idealEnd = cue.StartTime + cue.Duration;
            float compareEnd = actualStartTimeSeconds + cue.Duration;
            
            // Time overlap between the cue and the entry, weighted by how complete the worn costume is
            float overlapRatio = ComputeOverlapRatio(cue.StartTime, idealEnd, actualStartTimeSeconds, compareEnd) * wornCompletionPercentage;
            
            // On a tie, the earlier cue in the list keeps the match.
            if (overlapRatio > bestOverlap)
            {
                bestOverlap = overlapRatio;
                bestMatch = cue;
            }
        }

        if (bestMatch == null)
        {
            OnCueResolved?.Invoke(new CueResolvedEvent(null, ResolveResult.NoMatchingCue, 0f, actualStartTimeSeconds));
            return;
        }

        // The cue is changed in place, so the director's shared list sees the new state and skips
        // it when auto-failing.
        bestMatch.matchedActualStartTime = actualStartTimeSeconds;
        bestMatch.overlapRatio = Mathf.Clamp01(bestOverlap);

        if (bestMatch.overlapRatio < FailThreshold)
        {
            bestMatch.state = CueState.Failed;
            OnCueResolved?.Invoke(new CueResolvedEvent(
                bestMatch,
                ResolveResult.FailTooLowOverlap,
                bestMatch.overlapRatio,
                actualStartTimeSeconds));
            return;
        }

        bestMatch.state = CueState.Resolved;
        OnCueResolved?.Invoke(new CueResolvedEvent(
            bestMatch,
            ResolveResult.Success,
            bestMatch.overlapRatio,
            actualStartTimeSeconds));
    }

    /// <summary>
    /// The ratio divides overlap by the ideal length. For a cue at 10..14 and an entry at 11, the
    /// windows overlap from 11 to 14, so the ratio is 0.75; with completion 0.5 the score is 0.375,
    /// under the 0.4 default. The 0.0001 floor prevents division by zero.
    /// </summary>
    private static float ComputeOverlapRatio(float idealStart, float idealEnd, float actualStart, float actualEnd)
    {
        float start = Mathf.Max(idealStart, actualStart);
        float end = Mathf.Min(idealEnd, actualEnd);
        float overlap = Mathf.Max(0f, end - start);

        float denom = Mathf.Max(0.0001f, idealEnd - idealStart);
        return overlap / denom;
    }

    private string PrintWornParts(IReadOnlyDictionary<BodyPart, string> wornParts)
    {
        var sb = new StringBuilder();

        foreach (var (bodyPart, wornPiece) in wornParts)
            sb.Append($"{{{bodyPart}, {wornPiece}}}");

        return sb.ToString();
    }
}
