/// <summary>
/// Holds the string keys used to store and read a pool match's settings: map and game mode, level
/// location, frame count, shot time, betting limits, aim aid and pocket size, plus match status,
/// cue choice, user, token, avatar and scene name.
/// </summary>
public class PoolMatchSettings
{
    public const string MATCH_TYPE = "map";

    /// <summary>
    /// Game mode and level location are read and written under these keys.
    /// </summary>
    public const string GAME_MODE = "gm";
    public const string LVL_LOCATION = "lvl";

    public const string GAME_FRAMES = "frames";
    public const string SHOT_TIME = "shottime";
    public const string IS_BETTING = "bet";
    public const string MAX_BETTING = "maxbet";
    public const string MIN_BETTING = "minbet";
    public const string AIM_AID = "aim";
    public const string POCKETSIZE = "pocketsize";

    public const string PLAYSTART = "matchstarted";
    public const string CUE = "cue";
    public const string MATCH_AVAILABLE = "matchfinished";
    public const string USERID = "userid";
    public const string TOKEN_NAME = "tokenname";
    public const string AVATAR_PFP_NAME = "avatarpfpname";
    public const string SCENE_NAME = "scenename";
}
