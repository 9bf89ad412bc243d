using UnityEngine;

/// <summary>
/// Base class for anything that can provide cues (boards) to the TaskDirector.
/// TaskDirector should depend on this abstraction, not concrete board types.
/// </summary>
public abstract class CueSource : ScriptableObject
{
    /// <summary>
    /// Sources must yield cues in non-decreasing startTime, because the director stops prefetching
    /// at the first cue that is too far ahead.
    /// </summary>
    public abstract bool HasMore { get; }

    /// <summary>Returns the next cue without consuming it.</summary>
    public abstract bool TryPeekNext(out CueDef cue);

    /// <summary>Returns the next cue and consumes it.</summary>
    public abstract bool TryPopNext(out CueDef cue);

    public virtual void Initialize(int seed) { }
    public virtual void ResetSource() { }
    
    /// <summary>
    /// This is the peak number of overlapping cues, used as the number of board lanes.
    /// </summary>
    public abstract int GetMaxLanes();
}
