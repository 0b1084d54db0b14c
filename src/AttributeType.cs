/// <summary>
/// Whose stats an attribute button changes: the player's or the cue's.
/// </summary>
public enum AttributeType
{
    Player,
    Cue
}
