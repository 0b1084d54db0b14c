/*
 * Runs the match by routing the table's physics events into GameLogic, which writes its verdicts
 * into the static AightBallPoolGameLogic.gameState, and in practice and arcade also into
 * LogicManager. Initialize must run before Start, Update or any shot, since they use
 * physicsManager, Balls and the player seats it sets up. After a shot, or when the clock runs out,
 * FinishTurn refreshes each player's balls, flips BallPoolPlayer.turnId when
 * gameState.needToChangeTurn is set, then either completes the game or starts the next turn.
 * StartTurn resets the clock and raises the turn events the scene listens to.
 */
using System;
using BallPool.AI;
using BallPool.Mechanics;
using UnityEngine;

namespace BallPool
{
    /// <summary>
    /// Runs an eight-ball, nine-ball, practice or arcade match: it hears the table's physics, lets
    /// GameLogic judge each shot, passes the turn, keeps the shot clock and tells the scene (the
    /// GameManager) through its events whose turn it is and when the game is over.
    /// </summary>
    public class AightBallPoolGameManager : BallPoolGameManager
    {
        /// <summary>
        /// The share of the shot clock used in this turn, 0 to 1.
        /// </summary>
        public float playTime;
        /// <summary>
        /// Seconds a turn may last; 0 or less means no clock.
        /// </summary>
        public int maxPlayTime;
        /// <summary>
        /// Every physics handler and OnEndShot call into this, so it must be assigned before the
        /// first shot.
        /// </summary>
        public AightBallPoolGameLogic GameLogic;
        private PhysicsManager physicsManager;
        /// <summary>
        /// Whether the clock advances this turn: StartTurn sets it offline, EnableCalculateTime
        /// sets it online, and the start of a shot clears it.
        /// </summary>
        private bool calculateTime;
        /// <summary>
        /// Keeps Update from ending the same turn twice before StartTurn clears it again.
        /// </summary>
        private bool timeIsUp;
        /// <summary>
        /// CompleteGame can be reached from FinishTurn, OpenPlayAgainMenu and the base class's quit
        /// paths; this flag lets OnGameComplete fire once.
        /// </summary>
        private bool gameCompleteRaised;

        public event Action<BallPoolPlayer> OnSetPlayer;
        public event Action<BallPoolPlayer> OnSetAvatar;
        public event Action<BallPoolPlayer, bool> OnSetActivePlayer;
        public event Action<BallPoolPlayer> OnSetActiveBallsIds;
        public event Action<bool> OnEnableControl;
        public event Action OnCalculateAI;
        public event Action OnEndTime;

        public bool IsGameComplete
        {
            get { return AightBallPoolGameLogic.gameState != null && AightBallPoolGameLogic.gameState.gameIsComplete; }
        }

        private static bool isSinglePlayer
        {
            get { return ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade; }
        }

        private static AightBallPoolPlayer shooter
        {
            get { return AightBallPoolPlayer.ActivePlayer; }
        }

        private static AightBallPoolPlayer opponent
        {
            // If the shooter is the slot-0 player, this is the other player; otherwise it is slot
            // 0.
            get { return shooter == AightBallPoolPlayer.mainPlayer ? AightBallPoolPlayer.otherPlayer : AightBallPoolPlayer.mainPlayer; }
        }

        /// <summary>
        /// Takes the table's balls and physics; players missing from the two seats get plain ones.
        /// </summary>
        public void Initialize(PhysicsManager physicsManager, BallPoolAIManager aiManager, Ball[] balls)
        {
            this.physicsManager = physicsManager;
            Balls = balls;
            physicsManager.OnStartShot += PhysicsManager_OnStartShot;
            physicsManager.OnEndShot += OnEndShot;
            physicsManager.OnBallHitBall += PhysicsManager_OnBallHitBall;
            physicsManager.OnBallHitBoard += PhysicsManager_OnBallHitBoard;
            physicsManager.OnBallHitPocket += PhysicsManager_OnBallHitPocket;
            physicsManager.OnBallExitFromPocket += PhysicsManager_OnBallExitFromPocket;
            // Grows the seat array to two and keeps any existing players in their slots; for
            // example, a one-player array becomes [that player, null], and the loop below fills
            // slot 1.
            if (BallPoolPlayer.players == null || BallPoolPlayer.players.Length < 2)
            {
                BallPoolPlayer[] players = new BallPoolPlayer[2];
                BallPoolPlayer.players?.CopyTo(players, 0);
                BallPoolPlayer.players = players;
                BallPoolPlayer.playersCount = 2;
            }
            for (int i = 0; i < 2; i++)
            {
                // Only empty seats are filled, and the seat index becomes playerId, so myTurn
                // compares correctly against turnId.
                BallPoolPlayer.players[i] ??= new AightBallPoolPlayer(i, "PLAYER " + (i + 1), 0, null, null, 0, 0, 0);
            }
            BallPoolPlayer.initialized = true;
        }

        /// <summary>
        /// Starts the frame: the players are cleared and shown, and the first turn begins. In
        /// practice and arcade it is always this device's turn; against the AI, from the second
        /// frame on, the winner of the last frame breaks.
        /// </summary>
        public void Start()
        {
            foreach (BallPoolPlayer player in BallPoolPlayer.players)
            {
                player.OnDeactivate();
                player.isWinner = false;
            }
            // Any other match keeps whatever turnId it already has.
            if (isSinglePlayer)
            {
                BallPoolPlayer.turnId = 0;
            }
            else if (ModeSelector.MatchType == MatchTypeSelected.AI && GameModeSettings.instance.FrameCount > 0)
            {
                BallPoolPlayer.turnId = GameModeSettings.instance.WhoWonLastFrame;
            }
            // Balls are handed out before the players are announced, so the ball ids are already
            // set when the avatars are shown.
            GetandSetActiveBalls(Balls);
            foreach (BallPoolPlayer player in BallPoolPlayer.players)
            {
                OnSetPlayer?.Invoke(player);
                OnSetAvatar?.Invoke(player);
            }
            StartTurn();
        }

        public void SetBALLS(Ball[] balls)
        {
            Balls = balls;
        }

        /// <summary>
        /// Gives each player the balls they may hit now; an eight-ball player left with only the
        /// black is on the black.
        /// </summary>
        public void GetandSetActiveBalls(Ball[] balls)
        {
            foreach (AightBallPoolPlayer player in BallPoolPlayer.players)
            {
                player.SetActiveBalls(balls);
                // The black flag is only refreshed in eight-ball; nine-ball leaves it as it is.
                if (ModeSelector.GameMode != GameModeSelected.nine)
                {
                    player.isBlack = player.checkIsBlackInEnd;
                }
                OnSetActiveBallsIds?.Invoke(player);
            }
        }

        /// <summary>
        /// Counts the shot clock while the player on turn may shoot; online the clock starts when
        /// EnableCalculateTime is called and the opponent's clock comes from the network.
        /// </summary>
        public void Update(float deltaTime)
        {
            // The clock stands still while balls move, after a timeout, after the game ends, and
            // in practice and arcade.
            if (IsGameComplete || timeIsUp || physicsManager.inMove || maxPlayTime <= 0 || isSinglePlayer)
            {
                return;
            }
            if (calculateTime && !BallPoolGameLogic.controlFromNetwork)
            {
                // The clock runs as a fraction of maxPlayTime: with 30 seconds and a 0.5 s frame,
                // it grows by 1/60. Clamp01 stops it at 1.
                playTime = Mathf.Clamp01(playTime + deltaTime / maxPlayTime);
            }
            // This check runs even when the clock is not counting, so a playTime written from
            // outside that reaches 1 still ends the turn.
            if (playTime >= 1f)
            {
                timeIsUp = true;
                OnEndTime?.Invoke();
                // GameLogic.OnEndTime sets needToChangeTurn and ball in hand, so FinishTurn passes
                // the turn; false keeps OnShotEnded from being raised.
                GameLogic.OnEndTime();
                FinishTurn(false);
            }
        }

        public void EnableCalculateTime()
        {
            calculateTime = true;
        }

        /// <summary>
        /// The shot is over: GameLogic judges it, then the turn passes or the game ends.
        /// </summary>
        public void OnEndShot()
        {
            // Ignores shot ends that arrive after the game is over, so nothing is judged twice and
            // no new turn starts.
            if (IsGameComplete)
            {
                return;
            }
            // This must come before FinishTurn, which reads needToChangeTurn and gameIsComplete
            // from the verdict.
            GameLogic.OnEndShot(shooter, opponent, Balls);
            if (isSinglePlayer)
            {
                LogicManager.OnEndShot();
            }
            FinishTurn(true);
        }

        /// <summary>
        /// The arcade clock ran out.
        /// </summary>
        public void OpenPlayAgainMenu()
        {
            CompleteGame();
        }

        public override bool IsLastShotValid()
        {
            // Practice and arcade ask LogicManager for validity; other matches use GameLogic's
            // last verdict.
            return isSinglePlayer ? LogicManager.IsLastShotValid : AightBallPoolGameLogic.gameState.IsShotValid;
        }

        protected override void CompleteGame()
        {
            // The flag is set on every call, even after the event has already fired.
            AightBallPoolGameLogic.gameState.gameIsComplete = true;
            if (!gameCompleteRaised)
            {
                gameCompleteRaised = true;
                CallOnGameComplete();
            }
        }

        public void OnDisable()
        {
            calculateTime = false;
        }

        public override void OnDestroy()
        {
            // Assumes Initialize has run; otherwise physicsManager is null here.
            physicsManager.OnStartShot -= PhysicsManager_OnStartShot;
            physicsManager.OnEndShot -= OnEndShot;
            physicsManager.OnBallHitBall -= PhysicsManager_OnBallHitBall;
            physicsManager.OnBallHitBoard -= PhysicsManager_OnBallHitBoard;
            physicsManager.OnBallHitPocket -= PhysicsManager_OnBallHitPocket;
            physicsManager.OnBallExitFromPocket -= PhysicsManager_OnBallExitFromPocket;
            base.OnDestroy();
        }

        private void StartTurn()
        {
            playTime = 0f;
            timeIsUp = false;
            // Online, the clock waits for EnableCalculateTime.
            calculateTime = !BallPoolGameLogic.isOnLine;
            foreach (BallPoolPlayer player in BallPoolPlayer.players)
            {
                OnSetActivePlayer?.Invoke(player, player.myTurn);
            }
            // Input is enabled on this device only for its own turn, except in practice and
            // arcade, where it is always enabled.
            OnEnableControl?.Invoke(isSinglePlayer || BallPoolPlayer.mainPlayer.myTurn);
            // Against the AI, any turn that is not the local player's asks the scene to compute
            // the AI's shot.
            if (ModeSelector.MatchType == MatchTypeSelected.AI && !BallPoolPlayer.mainPlayer.myTurn)
            {
                OnCalculateAI?.Invoke();
            }
        }

        private void FinishTurn(bool shotEnded)
        {
            // Balls are reassigned before the turn flips, so groups won on this shot are already
            // reflected when the next turn starts.
            GetandSetActiveBalls(Balls);
            if (!IsGameComplete && !isSinglePlayer && AightBallPoolGameLogic.gameState.needToChangeTurn)
            {
                // With two seats, 1 - turnId swaps 0 and 1.
                BallPoolPlayer.turnId = 1 - BallPoolPlayer.turnId;
            }
            if (shotEnded)
            {
                CallOnShotEnded();
            }
            // OnShotEnded has already fired when completion is checked, so listeners see the last
            // shot before the end of the game.
            if (IsGameComplete)
            {
                CompleteGame();
            }
            else
            {
                StartTurn();
            }
        }

        private Ball GetBall(int id)
        {
            return Array.Find(Balls, ball => ball.id == id);
        }

        private void PhysicsManager_OnStartShot()
        {
            calculateTime = false;
            GameLogic.OnStartShot(shooter);
            // Clearing the first hit lets SetFirstHit record this shot's first contact.
            Balls[0].firstHitInfo = default;
            Balls[0].impulse = physicsManager.impulse;
            if (isSinglePlayer)
            {
                LogicManager.OnStartShot();
            }
        }

        private void PhysicsManager_OnBallHitBall(BallListener listener, BallListener ball, bool inSimulate)
        {
            // Only contacts where the listener is the cue ball count; the other ball's id goes to
            // the rules.
            if (listener.id != 0)
            {
                return;
            }
            SetFirstHit(ShapeType.Ball, listener);
            GameLogic.OnCueBallHitBall(ball.id, shooter);
            if (isSinglePlayer)
            {
                LogicManager.OnCueBallHitBall(ball.id);
            }
        }

        /// <summary>
        /// Cushion contacts from every ball are passed on, but GameLogic counts only those after
        /// the cue ball's first contact.
        /// </summary>
        private void PhysicsManager_OnBallHitBoard(BallListener listener, bool inSimulate)
        {
            if (listener.id == 0)
            {
                SetFirstHit(ShapeType.Board, listener);
            }
            GameLogic.OnBallHitBoard();
            if (isSinglePlayer)
            {
                LogicManager.OnBallHitBoard(listener.id);
            }
        }

        private void PhysicsManager_OnBallHitPocket(BallListener listener, PocketListener pocket, bool inSimulate)
        {
            listener.pocket = pocket;
            // Array.Find gives null when no ball has this id; the pocket is still reported to the
            // rules.
            Ball ball = GetBall(listener.id);
            if (ball)
            {
                ball.inPocket = true;
                ball.BeenPotted = true;
            }
            // Id 0 is the cue ball, which GameLogic records as potted instead of counting it as a
            // pot.
            GameLogic.OnBallInPocket(listener.id, shooter);
            if (isSinglePlayer)
            {
                LogicManager.OnBallInPocket(listener.id);
            }
        }

        private void PhysicsManager_OnBallExitFromPocket(BallListener listener, PocketListener pocket, BallExitType exitType, bool inSimulate)
        {
            // Leaving a pocket clears only inPocket; BeenPotted stays set.
            Ball ball = GetBall(listener.id);
            if (ball)
            {
                ball.inPocket = false;
            }
        }

        private void SetFirstHit(ShapeType shapeType, BallListener cueBall)
        {
            // Only the first ball or cushion contact after the reset in PhysicsManager_OnStartShot
            // is kept; later contacts are ignored.
            if (Balls[0].firstHitInfo.shapeType == ShapeType.None)
            {
                Balls[0].firstHitInfo = new FirstHitInfo { shapeType = shapeType, positionInHit = cueBall.transform.position };
            }
        }
    }
}
