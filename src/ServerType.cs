/// <summary>
/// Names two server kinds, Development and Test, and no others.
/// </summary>
public enum ServerType
{
    Development,
    Test
}
