/// <summary>
/// The body slots a costume part can fill.
/// </summary>
public enum BodyPart
{
    Mask,
    Torso,
    Legs
}
