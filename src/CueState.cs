/// <summary>
/// Runtime status of a cue, from fetched to finished.
/// </summary>
public enum CueState
{
    Unseen,
    Visible,
    Resolved,
    Failed
}
