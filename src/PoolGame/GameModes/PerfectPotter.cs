/*
 * A single-player mode in which every shot has to pot a ball or the game is lost. The
 * isBallPottedThisTurn flag links the calls: a normal pot or the table break sets it, and
 * OnEndShot then reads it. If it is set, ResetShot clears it for the next shot. If it is not, a
 * message is sent and the game ends as a loss. Potting the white ball also ends the game at once.
 */
using Firebase.Firestore;
using UnityEngine;

namespace PoolGame.GameModes
{
    public class PerfectPotter : OnePlayerGameMode
    {
        bool isBallPottedThisTurn = false;

        /// <summary>
        /// Starts the player on solids rather than the base class's unassigned type, because the
        /// base Init is not called.
        /// </summary>
        public override void Init()
        {
            PlayerBallType = BallType.solid;
        }

        public override void OnEndShot()
        {
            // OnEndShot is replaced here, so only the pot flag decides whether the game goes on.
            if (isBallPottedThisTurn)
            {
                ResetShot();
            }
            else
            {
                if (ModeSelector.MatchType == MatchTypeSelected.online)
                {
                    CallSendUIMessage("Pop up Message 23");
                }
                else
                {
                    CallSendUIMessage("Pop up Message 27");
                }
                OnGameFinished(false);
            }
        }

        protected override void CheckPotConditions(PotInfo potInfo)
        {
            // Only None, which stands for the white ball, ends the game. Every other type, black
            // included, counts as a normal pot.
            switch (potInfo.PottedBallType)
            {
                // pot white ball
                case BallType.None:
                    OnWhiteBallPotted();
                    break;
                case BallType.solid:
                case BallType.stripe:
                    OnNormalBallPotted(potInfo);
                    break;
                default:
                    OnNormalBallPotted(potInfo);
                    break;
            }
        }

        protected override void OnWhiteBallPotted()
        {
            base.OnWhiteBallPotted();
            OnGameFinished(false);
        }

        protected override void OnNormalBallPotted(PotInfo potInfo)
        {
            // The count goes up before OnTotalPotChanged and SetBestScore, so the first pot
            // reports 1 to both.
            OnTurnSuccessful();
            CallSendUIMessage("Pop up Message 28");
            isBallPottedThisTurn = true;
            
            // Colour Pool counts only a ball in its own colour's pocket, which BallListener adds.
            if (!ModeSelector.IsArcadeColourMode()) ArcadeModeManager.Instance.AddBallCount(0f);
            pottedBallCount++;
            
            OnTotalPotChanged(pottedBallCount);
            SetBestScore();
            QuestManager.instance.UpdatePerfectPotterQuestProgression();
        }

        protected override void ResetShot()
        {
            base.ResetShot();
            isBallPottedThisTurn = false;
        }

        public override void OnTableBreak()
        {
            // The break counts as a potted shot, so the first OnEndShot after it does not end the
            // game.
            isBallPottedThisTurn = true;
        }

        void SetBestScore()
        {
            // The same running count is offered to the all-time, weekly and monthly leaderboards.
            LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SetPerfectPotterBestScore(pottedBallCount);
            LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SetPerfectPotterBestScore(pottedBallCount);
            LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SetPerfectPotterBestScore(pottedBallCount);
        }
    }
}
