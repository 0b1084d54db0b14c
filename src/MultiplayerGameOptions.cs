/// <summary>
/// Plain holder for a match's frames, shot timer and aiming-line setting.
/// </summary>
public class MultiplayerGameOptions
{
    public int Frames;
    public float ShotTimer;
    public bool UseAimingLine;
}
