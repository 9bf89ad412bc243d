/// <summary>
/// Produced by TaskResolver when a stage entry is resolved against the cues.
/// </summary>
public readonly struct CueResolvedEvent
{
    /// <summary>
    /// Null when result is NoMatchingCue.
    /// </summary>
    public readonly CueInstance cue;
    public readonly ResolveResult result;

    // For scoring
    public readonly float overlapRatio;      // 0..1 (0 if no match)
    /// <summary>
    /// This is the director's ShowTime at the moment of resolution, not wall-clock time.
    /// </summary>
    public readonly float actualStartTime;   // time when resolved

    public CueResolvedEvent(CueInstance cue, ResolveResult result, float overlapRatio, float actualStartTime)
    {
        this.cue = cue;
        this.result = result;
        this.overlapRatio = overlapRatio;
        this.actualStartTime = actualStartTime;
    }
}
