/*
 * Extends the pool player with eight-ball group flags (stripes, solids, black, cue ball) and
 * builds the list of balls the player may aim at. Static accessors read the shared players array,
 * treating index 0 as the main player and index 1 as the opponent. SetActiveBalls reads
 * ModeSelector to choose between any-ball rules and own-group rules, then falls back to the black
 * ball once the group is cleared. The constructor and OnDeactivate clear every group flag. The XP,
 * skill point, token and prize overrides pass straight to the base class.
 */
using System.Collections.Generic;
using UnityEngine;
using BallPool;
using BallPool.Mechanics;

namespace BallPool
{
    public class AightBallPoolPlayer : BallPoolPlayer
    {
        /// <summary>
        /// Null until the players array holds at least one entry; the cast throws if index 0 holds
        /// a player of another type.
        /// </summary>
        public static AightBallPoolPlayer mainPlayer
        {
            get
            {
                if (players != null && players.Length >= 1)
                {
                    return (AightBallPoolPlayer)players[0];
                }
                return null;
            }
        }
        /// <summary>
        /// Null unless a second player exists.
        /// </summary>
        public static AightBallPoolPlayer otherPlayer
        {
            get
            {
                if (players != null && players.Length >= 2)
                {
                    return (AightBallPoolPlayer)players[1];
                }
                return null;
            }
        }

        /// <summary>
        /// Chooses by the main player's myTurn flag alone: when it is false the opponent is
        /// returned, which is null if only one player exists.
        /// </summary>
        public static AightBallPoolPlayer ActivePlayer
        {
            get
            {
                if (mainPlayer.myTurn)
                    return mainPlayer;
                return otherPlayer;
            }
        }

        private bool _isStripes;
        private bool _isSolids;

        /// <summary>
        /// Raised by SetActiveBalls when the player is down to the last nine-ball target or to the
        /// black ball; cleared by OnDeactivate and the constructor.
        /// </summary>
        public bool checkIsBlackInEnd { get; set; }
        public bool isBlack { get; set; }
        public bool isCueBall { get; set; }

        public bool isStripes
        {
            get
            {
                return _isStripes;
            }
            set
            {
                _isStripes = value;
            }
        }

        public bool isSolids
        {
            get
            {
                return _isSolids;
            }
            set
            {
                _isSolids = value;
            }
        }

        public override void OnDeactivate()
        {
            checkIsBlackInEnd = false;
            isBlack = false;
            isCueBall = false;
            _isSolids = false;
            _isStripes = false;
        }

        /// <summary>
        /// Rebuilds this.balls from scratch on each call; a null or empty input returns early and
        /// leaves the previous list untouched. Pocketed balls are never added.
        /// </summary>
        public override void SetActiveBalls(BallPool.Mechanics.Ball[] balls)
        {
            if (balls == null || balls.Length == 0) return;

            this.balls = new List<BallPool.Mechanics.Ball>(0);
            bool firstBallFound = false;

            foreach (BallPool.Mechanics.Ball ball in balls)
            {
                if (!ball.inPocket)
                {
                    //We use this for let the player hit the ball that is in arcade mode or practice mode 
                    if (ModeSelector.GameMode == GameModeSelected.Arcade || ModeSelector.MatchType == MatchTypeSelected.Practice)
                    {
                        // Ball id 0 is left out of the target list in both any-ball branches, so
                        // every other unpocketed ball is a legal target.
                        if(ball.id != 0)
                        {
                            this.balls.Add(ball);
                            firstBallFound = true;
                        }
                    }

                    //We use that in a nine ball game

                    else if (ModeSelector.GameMode == GameModeSelected.nine && ModeSelector.MatchType != MatchTypeSelected.Practice)
                    {
                        if (ball.id != 0)
                        {
                            this.balls.Add(ball);

                            if (firstBallFound == false)
                            {
                                firstBallFound = true;
                            }
                        }
                    }

                    //We use this for the rest of the modes and for the non-arcade mode

                    else if (ModeSelector.MatchType != MatchTypeSelected.Practice && ModeSelector.GameMode != GameModeSelected.Arcade)
                    {
                        // Reached only outside arcade, practice and nine-ball; a player with
                        // neither group flag set gets an empty list here.
                        if (isStripes && AightBallPoolGameLogic.IsStripesBall(ball.id))
                        {
                            this.balls.Add(ball);
                        }
                        else if (isSolids && AightBallPoolGameLogic.IsSolidsBall(ball.id))
                        {
                            this.balls.Add(ball);
                        }
                    }
                }
            }

            // Example: in nine-ball with one unpocketed non-zero ball left, Count is 1 and the
            // flag is raised.
            if (ModeSelector.GameMode == GameModeSelected.nine && this.balls.Count == 1)
            {
                checkIsBlackInEnd = true;
            }


            // Once groups are assigned and no own-group ball is left (Count 0), the black ball
            // becomes the only target, provided it is still on the table.
            if (ModeSelector.GameMode != GameModeSelected.nine && AightBallPoolGameLogic.gameState.playersHasBallType && this.balls.Count == 0)
            {
                Ball blackBall = AightBallPoolGameLogic.GetBlackBall(BallPoolGameManager.Instance.Balls);
                if (!blackBall.inPocket)
                {
                    checkIsBlackInEnd = true;
                    this.balls.Add(blackBall);
                }
            }
        }

       /// <summary>
       /// True only when the id belongs to the group the player holds; with no group assigned it is
       /// false for every id.
       /// </summary>
       public static bool HasPlayerCorrectBallType(AightBallPoolPlayer player, int ballId)
        {
            return (player.isSolids && AightBallPoolGameLogic.IsSolidsBall(ballId)) || (player.isStripes && AightBallPoolGameLogic.IsStripesBall(ballId));
        }

        public AightBallPoolPlayer(int playerId,
                                   string name,
                                   int coins,
                                   object avatar,
                                   string avatarURL,
                                   int XP,
                                   int Level,
                                   int cuelevel) : base( playerId,
                                                         name,
                                                         coins,
                                                         avatar,
                                                         avatarURL,
                                                         XP,
                                                         Level,
                                                         cuelevel)
        {
            _isStripes = false;
            _isSolids = false;
            isBlack = false;
            isCueBall = false;
            checkIsBlackInEnd = false;
        }

        public override void UpdateXPandLevel(int xp, bool save)
        {
            base.UpdateXPandLevel(xp, save);
        }

        public override void UpdateSkillPoints(int SP)
        {
            base.UpdateSkillPoints(SP);
        }

        public override void UpdateTokens(int tokens)
        {
            base.UpdateTokens(tokens);
        }

        protected override void SavePrize(int prize)
        {
            base.SavePrize(prize);
        }

        protected override int GetPrize()
        {
            return base.GetPrize();
        }
    }
}
