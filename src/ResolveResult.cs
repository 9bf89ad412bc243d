/// <summary>
/// Outcome of resolving a stage entry against the cues.
/// </summary>
public enum ResolveResult
{
    Success,
    Fail,
    FailTooLowOverlap,
    NoMatchingCue
}
