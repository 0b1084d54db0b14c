using UnityEngine;

//Static so we can access the values from anywhere. Simply change the varialbes here to swap between modes.
public static class ModeSelector
{
    /// <summary>
    /// Global state shared by every scene; each setter overwrites only the fields it names and
    /// leaves the rest as they were.
    /// </summary>
    public static bool IsSpectating = false;
    public static bool IsOnline = false;

    public static MatchTypeSelected MatchType;     //Defines the type of game
    public static GameModeSelected GameMode;   //Deinfes the type of rules

    //For Arcade Mode
    public static GolfArcadeModes GolfArcadeGameMode;    //Defines the game mode
    public static Par3Modes Par3GameMode;
    public static PoolArcadeModes PoolArcadeGameMode;    //Defines the game mode

    public static PracticeModes PracticeType; //Defines the type of practice

    [SerializeReference]
    public static MultiplayerGameOptions M_MultiplayerGameOptions;

    #region Practice Modes
    /// <summary>
    /// Free practice reuses the eight-ball rules. PracticeType is set here but is not reset by the
    /// other setters.
    /// </summary>
    public static void SetPraticeModeFree() //Call this to set the mode to practice mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Practice;
        GameMode = GameModeSelected.Eight;

        PracticeType = PracticeModes.Free;
    }

    /// <summary>
    /// GameModeSettings and PracticeDrills must both exist, and DrillNumber must be a valid index,
    /// before this is called.
    /// </summary>
    public static void SetPraticeModeDrills()
    {
        IsSpectating = false;
        GameMode = GameModeSelected.PracticeDrill;
        MatchType = MatchTypeSelected.Practice;
        PracticeType = PracticeModes.Drills;
        GameModeSettings.instance.SetNumberOfBalls(
            PracticeDrills.instance.Drills[PracticeDrills.instance.DrillNumber].BallsToUse.Length);
    }
    #endregion
    #region Arcade Modes
    /// <summary>
    /// The golf arcade setters leave GameMode alone, so the pool rules from a previous selection
    /// carry over.
    /// </summary>
    public static void SetArcadeModeTargetGolf() //Call this to set the mode to golf arcade target mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        GolfArcadeGameMode = GolfArcadeModes.TargetGolf;
    }
    public static void SetArcadeModeShrinkingHoles() //Call this to set the mode to golf arcade shrinking mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        GolfArcadeGameMode = GolfArcadeModes.ShrinkingHoles;
    }
    public static void SetArcadeModeYardWide() //Call this to set the mode to golf arcade yrd wide
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        GolfArcadeGameMode = GolfArcadeModes.YardWide;
    }
    public static void SetArcadeModePar3() //Call this to set the mode to Par 3
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        GolfArcadeGameMode = GolfArcadeModes.Par3;
    }

    ///<summary>
    /// Call this to set the mode to tournament game mode(online use)
    /// </summary>
    public static void SetTournamentMode()
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.online;
        GameMode = GameModeSelected.Eight;
        // Here the frame count is set before the ball count; the multiplayer setter does it the
        // other way round, and both end in the same state.
        GameModeSettings.instance.SetFrames(1);
        SetEightballMode();

    }
    ///<summary>
    /// Call this to set the mode to multiplayer game mode(online use)
    /// </summary>
    public static void SetMultiplayerMode()
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.online;
        GameMode = GameModeSelected.Eight;
        SetEightballMode();
        GameModeSettings.instance.SetFrames(1);
    }

    /// <summary>
    /// Each pool arcade mode sets its own ball count: 11 for speed, 16 for combo and perfect
    /// potter, 7 for colour.
    /// </summary>
    public static void SetArcadeModeSpeed() //Call this to set the mode to pool arcade mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        PoolArcadeGameMode = PoolArcadeModes.SpeedMode;
        GameMode = GameModeSelected.Arcade;
        GameModeSettings.instance.SetNumberOfBalls(11);
    }

    public static void SetArcadeModeCombo() //Call this to set the mode to pool arcade mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        PoolArcadeGameMode = PoolArcadeModes.Combo;
        GameMode = GameModeSelected.Arcade;
        GameModeSettings.instance.SetNumberOfBalls(16);
    }

    public static void SetArcadeModeColour() //Call this to set the mode to pool arcade mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        PoolArcadeGameMode = PoolArcadeModes.ColourPool;
        GameMode = GameModeSelected.Arcade;
        GameModeSettings.instance.SetNumberOfBalls(7);
    }
    public static void SetArcadeModePerfectPotter() //Call this to set the mode to pool arcade mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Arcade;
        PoolArcadeGameMode = PoolArcadeModes.PerfectPotter;
        GameMode = GameModeSelected.Arcade;
        GameModeSettings.instance.SetNumberOfBalls(16);
    }
    #endregion



    /// <summary>
    /// Unlike SetPraticeModeFree, this sets the ball count and leaves PracticeType as it was.
    /// </summary>
    public static void SetPoolPracticeMode() //Call this to set the mode to pool practice mode
    {
        IsSpectating = false;
        MatchType = MatchTypeSelected.Practice;
        GameMode = GameModeSelected.Eight;

        GameModeSettings.instance.SetNumberOfBalls(16);
    }

    /// <summary>
    /// Only changes the ball count (9 balls plus the cue ball); MatchType and GameMode are left as
    /// they were.
    /// </summary>
    public static void SetNineballMode() //Call this to set the game to 9 ball mode
    {
        GameModeSettings.instance.SetNumberOfBalls(10);
    }

    //Spectator Mode
    public static void SetSpectatorMode() //Call this to set the mode to spectator mode
    {
        // Only turns spectating on; every other setter turns it off again.
        IsSpectating = true;
    }

    //Games
    public static void SetEightballMode() //Game is set to eightball
    {
        // 16 means 15 object balls plus the cue ball.
        GameModeSettings.instance.SetNumberOfBalls(16);
    }
    #region Getters For UI manager
    /// <summary>
    /// The mode field alone is not enough, since it keeps its old value after leaving arcade, so
    /// MatchType is checked too.
    /// </summary>
    public static bool IsArcadeTargetGolfMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.GolfArcadeGameMode == GolfArcadeModes.TargetGolf)
        {
            return true;
        }
        else
            return false;
    }
    public static bool IsArcadeShrinkingHolesMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.GolfArcadeGameMode == GolfArcadeModes.ShrinkingHoles)
        {
            return true;
        }
        else
            return false;
    }
    public static bool IsArcadeYardWideMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.GolfArcadeGameMode == GolfArcadeModes.YardWide)
        {
            return true;
        }
        else
            return false;
    }
    public static bool IsArcadePar3Mode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.GolfArcadeGameMode == GolfArcadeModes.Par3)
        {
            return true;
        }
        else
            return false;
    }

    public static bool IsArcadeColourMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
        {
            return true;
        }
        else
            return false;
    }
    public static bool IsArcadeSpeedMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.SpeedMode)
        {
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// The name says Row but this checks the Combo arcade mode.
    /// </summary>
    public static bool IsArcadeRowMode()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.Combo)
        {
            return true;
        }
        else
            return false;
    }

    public static bool IsArcadePerfectPotter()
    {
        if (ModeSelector.PoolArcadeGameMode == PoolArcadeModes.PerfectPotter && ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            return true;
        }
        return false;
    }
    #endregion
}
