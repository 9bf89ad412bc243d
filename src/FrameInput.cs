using UnityEngine;

/// <summary>
/// Input gathered for one frame: the held direction and the one-frame event flags.
/// </summary>
public struct FrameInput
{
    public Vector2 Direction;
    public bool ActionPressed;
    public bool ActionReleased;
    public bool PushPressed;
    public bool MoveStarted;
    public bool MoveEnded;
}
