using System;
using UnityEngine;

namespace PoolGame.GameModes
{
    /// <summary>
    /// Base class for all gamemodes
    /// </summary>
    public abstract class GameMode
    {
        /// <summary>
        /// The argument is true for a win and false for a loss.
        /// </summary>
        public event Action<bool> GameFinished;

        public event Action TurnFailed;

        public event Action<string> SendUIMessage;

        public event Action<int> TotalPotChanged;
        public event Action TurnSuccessful;

        public HitInfo HitInfo { get; set; }
        public int TotalBallCount { get; set; }

        public BallType PlayerBallType { get; set; }

        protected int pottedBallCount;

        protected abstract void OnNormalBallPotted(PotInfo potInfo);

        public virtual void Init()
        {
            // no ball type, so the first ball to be potted will determine it
            PlayerBallType = BallType.Null;
        }

        public void CallSendUIMessage(string message)
        {
            SendUIMessage?.Invoke(message);
        }

        // classes which inherit this base class need to know that
        // the game is finished and it will then process the results
        protected virtual void OnGameFinished(bool isWin)
        {
            GameFinished?.Invoke(isWin);
        }


        // this method must be executed whenever a turn failed for any reason
        protected virtual void OnTurnFailed()
        {
            TurnFailed?.Invoke();
        }

        // this method is executed when number of balls potted changed for
        // the player it's attached to. So that player can increase its stats
        protected void OnTotalPotChanged(int total)
        {
            TotalPotChanged?.Invoke(total);
        }

        protected virtual void OnTurnSuccessful()
        {
            TurnSuccessful?.Invoke();
        }

        #region Table Break

        public virtual void OnTableBreak()
        {

        }

        #endregion

        #region End Shot
        /// <summary>
        /// Hit conditions read HitInfo, so they must be checked before ResetShot clears it.
        /// </summary>
        public virtual void OnEndShot()
        {
            CheckHitConditions(HitInfo);
            ResetShot();
        }

        #endregion

        #region Pot handling

        public virtual void OnBallPotted(PotInfo potInfo)
        {
            CheckPotConditions(potInfo);
        }

        protected virtual void CheckPotConditions(PotInfo potInfo)
        {

        }

        /// <summary>
        /// Potting black wins only when it is the last ball, that is when the potted count equals
        /// TotalBallCount. Any earlier black pot loses. The event is raised directly, so
        /// OnGameFinished overrides do not run here.
        /// </summary>
        protected virtual void OnBlackBallPotted(PotInfo potInfo)
        {
            if (potInfo.PottedBallCount == TotalBallCount)
            {
                GameFinished?.Invoke(true);
                return;
            }

            GameFinished?.Invoke(false);
        }

        protected virtual void OnWhiteBallPotted()
        {
            SendUIMessage?.Invoke("Pop up Message 4");
        }


        #endregion


        #region Hit handling

        protected virtual void CheckHitConditions(HitInfo hitInfo)
        {
            // A null HitInfo means the shot touched no ball.
            if (hitInfo == null)
            {
                OnNoHit();
                return;
            }

            if (hitInfo.HitBallType == BallType.black)
            {
                OnBlackBallHit(hitInfo);
                return;
            }
            OnNormalBallHit(hitInfo);
        }

        protected virtual void OnBlackBallHit(HitInfo hitInfo)
        {
            // Black may only be hit first when exactly one ball is left before it. For example,
            // with TotalBallCount 8 this needs pottedBallCount 7. The event is raised directly, so
            // OnTurnFailed overrides are skipped.
            if (pottedBallCount != TotalBallCount - 1) 
            { 
                TurnFailed?.Invoke(); 
                return;
            }
        }


        protected virtual void OnNormalBallHit(HitInfo hitInfo)
        { 
           
        }

        protected virtual void OnNoHit()
        {
            SendUIMessage?.Invoke("Pop up Message 15");
        }



        #endregion

        protected virtual void ResetShot()
        {
            HitInfo = null;
        }

    }
}
