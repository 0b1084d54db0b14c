/// <summary>
/// The kind of a pool ball by eight-ball numbering: white 0, solid 1-7, black 8, stripe 9-15. Null
/// is any other id; None is the cue ball as PerfectPotter reads it.
/// </summary>
public enum BallType
{
    None,
    white = None,
    Null,
    solid,
    black,
    stripe
}

// LogicManager imports this namespace; BallType lives in the global one so every caller sees it.
namespace PoolGame.Balls { }
