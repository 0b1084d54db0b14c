using System;
using System.Collections.Generic;
using System.Linq;
using BallPool.Mechanics;

namespace BallPool
{
    /// <summary>
    /// Eight-ball and nine-ball rules over gameState; practice and arcade have one player and no
    /// fouls that pass the turn. Eight-ball: the first legal pot after the break gives the shooter
    /// that group (solids 1-7, stripes 9-15); the black wins only for a player already on it, on a
    /// shot without foul, and loses otherwise. Nine-ball: the cue ball must hit the lowest ball
    /// first and a legally potted nine wins. A foul (cue ball potted, no ball or a wrong ball hit
    /// first) passes the turn with the cue ball in hand; so does a shot that pots none of the
    /// shooter's balls.
    /// </summary>
    public class AightBallPoolGameLogic : BallPoolGameLogic
    {
        /// <summary>
        /// The match's state; each new logic starts a fresh one (the first one is there before any
        /// logic, for the table's scripts that read it as they wake).
        /// </summary>
        public static AightBallPoolGameState gameState = new AightBallPoolGameState();
        private readonly List<int> pottedIds = new List<int>();

        public AightBallPoolGameLogic()
        {
            gameState = new AightBallPoolGameState();
        }

        private static bool isSinglePlayer
        {
            get { return ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade; }
        }

        private static bool isNineBall
        {
            get { return ModeSelector.GameMode == GameModeSelected.nine; }
        }

        public static bool IsSolidsBall(int id)
        {
            return id > 0 && id < 8;
        }

        public static bool IsStripesBall(int id)
        {
            return id > 8 && id < 16;
        }

        public static Ball GetBlackBall(Ball[] balls)
        {
            return Array.Find(balls, ball => ball.id == 8);
        }

        public void OnStartShot(AightBallPoolPlayer shooter)
        {
            gameState.cueBallHasHitRightBall = false;
            gameState.cueBallHasHitSomeBall = false;
            gameState.hasRightBallInPocket = false;
            gameState.ballsHitBoardCount = 0;
            gameState.cueBallInPocket = false;
            gameState.cueBallInHand = false;
            gameState.CurrentPotCount = 0;
            gameState.WrongBallPotted = false;
            gameState.IsShotValid = false;
            gameState.needToChangeTurn = false;
            pottedIds.Clear();
            shooter.isCueBall = false;
        }

        /// <summary>
        /// Only the cue ball's first contact counts.
        /// </summary>
        public void OnCueBallHitBall(int ballId, AightBallPoolPlayer shooter)
        {
            if (gameState.cueBallHasHitSomeBall)
            {
                return;
            }
            gameState.cueBallHasHitSomeBall = true;
            gameState.cueBallHasHitRightBall = isSinglePlayer
                || (isNineBall ? ballId == gameState.NextBallToPot
                : gameState.playersHasBallType ? shooter.balls.Exists(ball => ball.id == ballId) : ballId != 8);
        }

        /// <summary>
        /// Counts cushion contacts after the cue ball's first contact.
        /// </summary>
        public void OnBallHitBoard()
        {
            if (gameState.cueBallHasHitSomeBall)
            {
                gameState.ballsHitBoardCount++;
            }
        }

        public void OnBallInPocket(int ballId, AightBallPoolPlayer shooter)
        {
            if (ballId == 0)
            {
                gameState.cueBallInPocket = true;
                shooter.isCueBall = true;
                return;
            }
            pottedIds.Add(ballId);
            gameState.PotCount++;
            gameState.CurrentPotCount++;
            gameState.PottedinBreak |= gameState.tableIsOpened;
            bool right = isSinglePlayer || isNineBall
                || (gameState.playersHasBallType ? AightBallPoolPlayer.HasPlayerCorrectBallType(shooter, ballId) : ballId != 8);
            gameState.hasRightBallInPocket |= right;
            gameState.WrongBallPotted |= !right && ballId != 8;
        }

        /// <summary>
        /// Judges the shot: win or loss on the deciding ball, groups, ball in hand and whether the
        /// turn passes. Practice and arcade end when every object ball is potted (never in Perfect
        /// Potter, which re-racks).
        /// </summary>
        public void OnEndShot(AightBallPoolPlayer shooter, AightBallPoolPlayer opponent, Ball[] balls)
        {
            bool foul = gameState.cueBallInPocket || !gameState.cueBallHasHitRightBall;
            gameState.IsShotValid = !foul;
            gameState.tableIsOpened = false;
            gameState.cueBallInHand = foul;
            if (isSinglePlayer)
            {
                gameState.gameIsComplete = !ModeSelector.IsArcadePerfectPotter() && Array.TrueForAll(balls, ball => ball.id == 0 || ball.inPocket);
                shooter.isWinner = gameState.gameIsComplete;
                return;
            }
            if (pottedIds.Contains(isNineBall ? 9 : 8))
            {
                bool win = !foul && (isNineBall || shooter.checkIsBlackInEnd);
                shooter.isWinner = win;
                opponent.isWinner = !win;
                gameState.gameIsComplete = true;
                return;
            }
            if (!isNineBall && !gameState.playersHasBallType && !foul && gameState.hasRightBallInPocket)
            {
                bool solids = IsSolidsBall(pottedIds[0]);
                shooter.isSolids = opponent.isStripes = solids;
                shooter.isStripes = opponent.isSolids = !solids;
                gameState.playersHasBallType = true;
            }
            if (isNineBall)
            {
                gameState.NextBallToPot = balls.Where(ball => ball.id != 0 && !ball.inPocket).Select(ball => ball.id).DefaultIfEmpty(9).Min();
            }
            gameState.needToChangeTurn = foul || !gameState.hasRightBallInPocket;
        }

        /// <summary>
        /// The shot clock ran out: the turn passes with the cue ball in hand.
        /// </summary>
        public void OnEndTime()
        {
            gameState.cueBallInHand = true;
            gameState.needToChangeTurn = true;
        }
    }
}
