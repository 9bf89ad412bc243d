/// <summary>
/// One cue as seen by TaskDirector, wrapping its def with runtime status.
/// </summary>
public class CueInstance
{
    /// <summary>
    /// Several properties read from def, so def must be set before the instance is used.
    /// </summary>
    public CueDef def;
    public CueState state = CueState.Unseen;

    // Filled when the cue is matched by a kid entering the stage
    public float? matchedActualStartTime;
    /// <summary>
    /// Set to the clamped ratio on a match, and reset to 0 when the cue is auto-failed.
    /// </summary>
    public float overlapRatio;

    public float StartTime => def.startTime;
    public float EndTime => def.EndTime;
    public float Duration => def.duration;
    public bool IsIntermission => def.isIntermission;
    public bool IsLevelEnd => def.isLevelEnd;
}
