using System;
using System.Collections;
using BallPool.Mechanics;
using PoolGame.Logic;
using UnityEngine;

namespace BallPool
{
    /// <summary>
    /// Base of a match's manager: the balls, the practice and arcade logic, and the events around
    /// shots and the end of the game. The manager of the table in play is Instance.
    /// </summary>
    public abstract class BallPoolGameManager
    {
        public static BallPoolGameManager Instance { get; private set; }
        private LogicManager logicManager;

        public Ball[] Balls { get; protected set; }

        /// <summary>
        /// Made on first use, once the scene's GameUIController is up for its messages.
        /// </summary>
        public LogicManager LogicManager
        {
            get { return logicManager ??= new LogicManager(); }
        }

        public event Action OnShotEnded;
        public event Action OnGameComplete;
        public event Action<string> OnSetGameInfo;

        protected BallPoolGameManager()
        {
            Instance = this;
        }

        public abstract bool IsLastShotValid();

        /// <summary>
        /// Marks the game complete and raises OnGameComplete, once.
        /// </summary>
        protected abstract void CompleteGame();

        public void SetGameInfo(string localizationEntryReference)
        {
            OnSetGameInfo?.Invoke(localizationEntryReference);
        }

        /// <summary>
        /// The LogicManager's game mode has finished. Only Perfect Potter's rules live there, so only
        /// that arcade ends the game this way.
        /// </summary>
        public void CallOnGameCompleted()
        {
            if (ModeSelector.IsArcadePerfectPotter())
            {
                CompleteGame();
            }
        }

        /// <summary>
        /// The opponent has left: the player with this id is the winner.
        /// </summary>
        public void OnForceGoHome(int playerId)
        {
            foreach (BallPoolPlayer player in BallPoolPlayer.players)
            {
                if (player != null)
                {
                    player.isWinner = player.playerId == playerId;
                }
            }
        }

        /// <summary>
        /// Ends the game a second after the opponent has left.
        /// </summary>
        public IEnumerator OnForceGoHomeCO()
        {
            yield return new WaitForSeconds(1f);
            CompleteGame();
        }

        /// <summary>
        /// The opponent has quit the game: the player with this id wins at once.
        /// </summary>
        public void OnPlayerQuitHome(int playerId)
        {
            OnForceGoHome(playerId);
            CompleteGame();
        }

        protected void CallOnShotEnded()
        {
            OnShotEnded?.Invoke();
        }

        protected void CallOnGameComplete()
        {
            OnGameComplete?.Invoke();
        }

        public virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
