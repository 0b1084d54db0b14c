/*
 * Plain data holder pairing a BallType with a count and a break flag.
 */
using BallPool;

public class PotInfo
{
    public BallType PottedBallType { get; set; }
    public int PottedBallCount { get; set; }
    public bool IsPottedInBreak { get; set; }
}
