/// <summary>
/// Sent as an int in the room's "map" property and cast from HomeMenuController.SetMatchMode's
/// button value, so the order is part of the room and button data.
/// </summary>
public enum MatchTypeSelected
{
    Practice,
    AI,
    online,
    Arcade,
    Replay
}

/// <summary>
/// Cast to and from the room's "gm" int: 0 is eight-ball and 1 nine-ball.
/// </summary>
public enum GameModeSelected
{
    Eight,
    nine,
    Arcade,
    PracticeDrill
}

public enum PracticeModes
{
    Free,
    Drills
}

public enum Par3Modes
{
    HighHill3rd,
    HighHill9th,
    HighHill13th,
    Heretic1st,
    Heretic2nd,
    Heretic3rd
}

/// <summary>
/// The index into GameModeSettings.GolfArcadeModeSettings; the name is the settings document's id.
/// </summary>
public enum GolfArcadeModes
{
    TargetGolf,
    ShrinkingHoles,
    YardWide,
    Par3
}

/// <summary>
/// The index into GameModeSettings.PoolArcadeModeSettings; the name is the settings document's id.
/// </summary>
public enum PoolArcadeModes
{
    SpeedMode,
    Combo,
    ColourPool,
    PerfectPotter
}
