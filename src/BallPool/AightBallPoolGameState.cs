/*
 * Stores the state of a pool game as public mutable fields on top of GameState, with no logic of
 * its own. A new instance starts with an open table, the cue ball in hand, all counters at zero,
 * every other flag false and ball 1 as NextBallToPot.
 */
namespace BallPool
{
    public class AightBallPoolGameState : GameState
    {
        public AightBallPoolGameState()
        {
            // IsShotValid is not assigned here, so it starts at its default of false.
            tableIsOpened = true;
            playersHasBallType = false;
            ballsHitBoardCount = 0;
            cueBallHasHitRightBall = false;
            cueBallHasHitSomeBall = false;
            hasRightBallInPocket = false;
            cueBallInHand = true;
            cueBallInPocket = false;
            NextBallToPot = 1;
            PotCount = 0;
            CurrentPotCount = 0;
            PottedinBreak = false;
            alreadyPotted = false;
            PottedfromCushion = false;
            WrongBallPotted = false;
        }

        public bool tableIsOpened = true;

        public bool playersHasBallType;

        public int ballsHitBoardCount;

        public bool cueBallHasHitRightBall;

        public bool cueBallHasHitSomeBall;

        public bool hasRightBallInPocket;

        public bool cueBallInHand = true;

        public bool cueBallInPocket;

        public bool IsShotValid;

        public int NextBallToPot = 1;

        public int PotCount;

        public int CurrentPotCount;

        public bool alreadyPotted;

        public bool PottedinBreak;

        public bool PottedfromCushion;

        public bool WrongBallPotted;
    }
}
