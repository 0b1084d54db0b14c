/*
 * Plain data holder exposing one settable BallType property for a hit ball.
 */
using BallPool;

public class HitInfo
{
    public BallType HitBallType { get; set; }
}
