/*
 * Turns table events (pots, the cue ball's first contact, cushion hits and shot ends) into calls
 * on a PerfectPotter game mode, and into reward grants in Practice and Arcade matches. The
 * constructor builds the mode and wires its events. Turn results set the flag that IsLastShotValid
 * returns, and a finished game is passed on to BallPoolGameManager. The break is tracked by
 * isFirstShot, which stays true until the first OnEndShot and can be set again with
 * ResetTableBreak. Pot streaks live in currentPotCount and in the shared GameModeSettings row
 * counters, and potting the cue ball clears them.
 */
using UnityEngine;
using PoolGame.GameModes;
using PoolGame.Balls;
using BallPool;

namespace PoolGame.Logic
{
    public class LogicManager
    {
        public GameMode ActiveGameMode { get; private set; }

        /// <summary>
        /// Set by the first OnCueBallHitBall of a shot and cleared in OnEndShot, so each shot sends
        /// at most one HitInfo to the mode.
        /// </summary>
        private bool cueBallHasHitSomeBall;

        /// <summary>
        /// Counts non-cue pots in Practice and Arcade matches; nothing in this class lowers it.
        /// </summary>
        private int totalPotCount;
        /// <summary>
        /// Pots since the last cue ball pot or the last read of IsLastShotValid. It picks which
        /// per-pot reward SetGetRewards grants.
        /// </summary>
        private int currentPotCount;
        /// <summary>
        /// Cushion contacts are counted only while the break shot is running; SetBreakInfo compares
        /// the count with 4.
        /// </summary>
        private int ballsHitBoardCount;
        private bool isLastShotValid;
        /// <summary>
        /// Reading this changes state, so read it once per turn. The value returned is whatever the
        /// last TurnSuccessful or TurnFailed event stored.
        /// </summary>
        public bool IsLastShotValid {
            get {
                currentPotCount = 0; // we want to reset the pot count after calling this, so we don't get combos even after a fault
                return isLastShotValid;
            } 
        }
        private bool isFirstShot = true;
        public LogicManager()
        {
            CreatePerfectPotter();
        }

        /// <summary>
        /// SendUIMessage is bound to GameUIController.Instance here, so that instance must exist
        /// before a LogicManager is constructed.
        /// </summary>
        private void CreatePerfectPotter()
        {
            ActiveGameMode = new PerfectPotter();
            ActiveGameMode.SendUIMessage += GameUIController.Instance.DisplayPopUp;
            ActiveGameMode.GameFinished += ActiveGameMode_GameFinished;

            ActiveGameMode.TurnFailed += ActiveGameMode_TurnFailed;
            ActiveGameMode.TurnSuccessful += ActiveGameMode_TurnSuccessful;
        }
        
        private void ActiveGameMode_TurnSuccessful()
        {
            isLastShotValid = true;
        }

        private void ActiveGameMode_TurnFailed()
        {
            isLastShotValid = false;
        }

        private void ActiveGameMode_GameFinished(bool isWin)
        {
            BallPoolGameManager.Instance.CallOnGameCompleted();
        }

        public void OnBallInPocket(int ballId)
        {
            PotInfo potInfo = new PotInfo();
            potInfo.IsPottedInBreak = isFirstShot;
            potInfo.PottedBallType = GetBallType(ballId);
            // This is read before SetGetRewards counts the current ball, so it holds only earlier
            // pots. The first pot of a practice game sends 0 and the second sends 1.
            potInfo.PottedBallCount = totalPotCount;

            ActiveGameMode.OnBallPotted(potInfo);
           
            // Rewards are checked after the mode has seen the pot. isFirstShot still holds the
            // break flag because it only clears at the end of the shot.
            SetGetRewards(isFirstShot, ballId);
        }

        public void OnStartShot()
        {

        }

        public void OnEndShot()
        {
            // SetBreakInfo runs first, so on the break the mode gets OnTableBreak before
            // OnEndShot, and isFirstShot is already false for the next shot.
            SetBreakInfo();
            ActiveGameMode.OnEndShot();
            cueBallHasHitSomeBall = false;
        }

        public void OnCueBallHitBall(int ballId)
        {
            // Only the first contact per shot is recorded. cueBallHasHitSomeBall is cleared in
            // OnEndShot, so each shot records its own first hit.
            if(cueBallHasHitSomeBall)
            {
                return;
            }
            cueBallHasHitSomeBall = true;

            HitInfo hitInfo = new HitInfo();
            hitInfo.HitBallType = GetBallType(ballId);
            ActiveGameMode.HitInfo = hitInfo;

        }

        public void OnBallHitBoard(int ballId)
        {
            // After the break, cushion hits are ignored.
            if(!isFirstShot) { return; }

            ballsHitBoardCount++;
        }

        void SetBreakInfo()
        {
            if (!isFirstShot) { return; }
            ActiveGameMode.OnTableBreak();
            var msg = "";
            // Four or more cushion contacts on the break select the message. Otherwise an empty
            // string is still passed to SetGameInfo.
            if(ballsHitBoardCount >= 4)
            {
                msg = "Pop up Message 26";
            }
                BallPoolGameManager.Instance.SetGameInfo(msg);
            isFirstShot = false;
        }

        public void ResetTableBreak()
        {
            isFirstShot=true;
        }

        private void SetGetRewards(bool fromBreak,int id)
        {
            // Potting the cue ball ends both streaks: the local count and the shared row counters
            // go to 0, in any match type.
            if (IsCueBall(id))
            {
                currentPotCount = 0;
                GameModeSettings.instance.ArcadeRowCount = 0;
                GameModeSettings.instance.CurrentPotRowCount = 0;
                if (ModeSelector.PoolArcadeGameMode == PoolArcadeModes.Combo)
                    ArcadeModeManager.Instance.CheckCurrentBestCombo(currentPotCount);


            }
            else if (ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade)
            {
                // Only Practice and Arcade matches count pots and grant rewards here. Other match
                // types leave every counter unchanged.
                totalPotCount++;
                currentPotCount++;
                GameModeSettings.instance.CurrentPotRowCount++;

                if (fromBreak)
                {
                    var islegalbreak = GameUIController.Instance.gameManager.balls[id].listener.FirstHitState;
                    // On the break, each pot grants one reward based on the running count. Three
                    // balls in on the break give PotOneBallBreak for the first and
                    // PotMoreOneBallBreak for the second and third.
                    if (currentPotCount == 1)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotOneBallBreak, false);
                    }
                    else if (currentPotCount > 1)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotMoreOneBallBreak, false);
                    }
                }
                else
                {
                    // The potted ball's listener records what last hit it. HitState.OtherBall
                    // grants PotBallPlant on top of the rewards below.
                    var lasthitstate = GameUIController.Instance.gameManager.balls[id].listener.LastHitState;
                    switch (lasthitstate)
                    {
                        case HitState.OtherBall:
                            RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotBallPlant, false);
                            break;
                        default:
                            break;
                    }
                    // The equality test fires PotBallRow5 once, when the fifth pot in a row is
                    // counted. A sixth pot does not fire it again unless a cue ball pot has reset
                    // the row.
                    if (GameModeSettings.instance.CurrentPotRowCount == 5)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotBallRow5, false);
                    }


                    // The cue ball distance stored on this ball's listener is tested first, then
                    // the potted ball's own distance, and either above 1.4 grants PotLongBall.
                    // Because this is an else-if chain, a long pot skips the count-based rewards:
                    // with currentPotCount 2 and a distance of 1.5, only PotLongBall is granted.
                    var dist = GameUIController.Instance.gameManager.balls[id].listener.CueBallDistanceTravelled;
                    if (dist > 1.4f)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotLongBall, false);
                    }
                    else if ((dist = GameUIController.Instance.gameManager.balls[id].listener.DistanceTravelled) > 1.4f)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotLongBall, false);
                    }
                    else if (currentPotCount == 1)
                    {
                    RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.PotOneBall, false);
                       
                    }
                    else if (currentPotCount > 1)
                    {
                        RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.Pot2BallsSameShot, false);
                    }
                }

            }
        }

        private void ResetForTurn()
        {
            isLastShotValid = false;
        }

        private static void SetGameWinInfo()
        {
            string msg = "";
            if (AightBallPoolPlayer.mainPlayer.myTurn == true)
            {
                AightBallPoolPlayer.mainPlayer.isWinner = AightBallPoolPlayer.mainPlayer.isBlack && !AightBallPoolPlayer.mainPlayer.isCueBall;

                AightBallPoolPlayer.otherPlayer.isWinner = !AightBallPoolPlayer.mainPlayer.isWinner;

                msg = AightBallPoolPlayer.otherPlayer.isWinner ? " YOU POTTED THE BLACK " + (AightBallPoolPlayer.mainPlayer.isCueBall ? "WITH THE CUE BALL" : "") : "";
            }
            else
            {
                AightBallPoolPlayer.otherPlayer.isWinner = AightBallPoolPlayer.otherPlayer.isBlack && !AightBallPoolPlayer.otherPlayer.isCueBall;

                AightBallPoolPlayer.mainPlayer.isWinner = !AightBallPoolPlayer.otherPlayer.isWinner;
                msg = AightBallPoolPlayer.mainPlayer.isWinner ?
                    AightBallPoolPlayer.otherPlayer.name + " BLACK WAS POTTED " + (AightBallPoolPlayer.otherPlayer.isCueBall ? "WITH CUE BALL" : "") : "";
            }
            BallPoolGameManager.Instance.SetGameInfo(msg);
        }
        /// <summary>
        /// 0 is the cue ball, 8 is black, 1 to 7 are solids and 9 to 15 are stripes. Any other id,
        /// such as -1 or 16, gives BallType.Null.
        /// </summary>
        static BallType GetBallType(int ballId)
        {
            return ballId switch
            {
                0 => BallType.white,
                8 => BallType.black,
                var num when ballId > 0 && ballId < 8 => BallType.solid,
                var num when ballId > 8 && ballId < 16 => BallType.stripe,
                _ => BallType.Null,
            };
        }  
        
        /// <summary>
        /// These static checks use the same id ranges as GetBallType.
        /// </summary>
        public static bool IsCueBall(int id)
        {
            return id == 0;
        }
        public static bool isBlackBall(int id)
        {
            return id == 8;
        }
        public static bool isNineBall(int id)
        {
            return id == 9;
        }
        public static bool isStripesBall(int id)
        {
            return id > 8 && id < 16;
        }
        public static bool isSolidsBall(int id)
        {
            return id > 0 && id < 8;
        }
    }
}
