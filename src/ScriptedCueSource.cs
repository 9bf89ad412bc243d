/*
 * Serves an inspector-authored cue list through a single read cursor: peek reads at the cursor,
 * pop reads and advances, and reset rewinds. On enable, the list can be sorted by start time and
 * blank ids are filled with index-based names. GetMaxLanes reports the largest number of cues
 * active at the same moment.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scripted board that stores an explicit list of cues in the Inspector.
/// </summary>
[CreateAssetMenu(menuName = "Underdressed/Sources/Scripted Cue Source", fileName = "CueSource_Scripted_")]
public class ScriptedCueSource : CueSource
{
    [Tooltip("If true, cues will be sorted by startTime on enable.")]
    [SerializeField] private bool autoSort = true;

    [SerializeField] private List<CueDef> cues = new List<CueDef>();

    private int _index = 0;
    
    private void OnEnable()
    {
        if (autoSort)
        {
            // The sort rewrites the serialized list itself before ids are filled in, so generated
            // ids follow the sorted order.
            cues.Sort((a, b) => a.startTime.CompareTo(b.startTime));
        }

        EnsureIds();
        _index = 0;
    }

    private void EnsureIds()
    {
        for (int i = 0; i < cues.Count; i++)
        {
            var c = cues[i];
            if (string.IsNullOrWhiteSpace(c.id))
            {
                // Index 7 becomes "cue_0007". CueDef is a struct, so the edited copy must be
                // written back into the list.
                c.id = $"cue_{i:D4}";
                cues[i] = c;
            }
        }
    }

    public override void ResetSource()
    {
        _index = 0;
    }

    public override bool HasMore => _index < cues.Count;

    public override bool TryPeekNext(out CueDef cue)
    {
        if (_index < cues.Count)
        {
            cue = cues[_index];
            return true;
        }
        cue = default;
        
        return false;
    }

    public override bool TryPopNext(out CueDef cue)
    {
        if (_index < cues.Count)
        {
            cue = cues[_index];
            _index++;
            return true;
        }
        cue = default;
        return false;
    }

    // Based on cues start time, calculate max required lanes
    public override int GetMaxLanes()
    {
        if (cues == null || cues.Count == 0)
            return 0;

        // This is a sweep count: each cue adds +1 at its start and -1 at its end, and the highest
        // running total is the peak overlap.
        var events = new List<(float time, int delta)>(cues.Count * 2);

        for (int i = 0; i < cues.Count; i++)
        {
            var cue = cues[i];
            float start = cue.startTime;
            float end = cue.startTime + cue.duration;

            // Ignore invalid / instantaneous cues
            if (cue.duration <= 0f)
                continue;
            
            // Lines cannot coincide, skip this case
            if (end <= start)
                continue;

            events.Add((start, +1));
            events.Add((end, -1));
        }

        if (events.Count == 0)
            return 0;

        events.Sort((a, b) =>
        {
            int timeCompare = a.time.CompareTo(b.time);
            if (timeCompare != 0)
                return timeCompare;

            // At the same timestamp, process end (-1) before start (+1),
            // so a cue ending exactly when another starts does not overlap.
            return a.delta.CompareTo(b.delta);
        });

        int current = 0;
        int max = 0;

        // For cues [0,2], [1,3] and [2,4], the sorted events are 0:+1, 1:+1, 2:-1, 2:+1, 3:-1,
        // 4:-1. The running totals are 1, 2, 1, 2, 1, 0, so the result is 2.
        foreach (var (time, delta) in events)
        {
            current += delta;
            if (current > max)
                max = current;
        }

        return max;
    }
}
