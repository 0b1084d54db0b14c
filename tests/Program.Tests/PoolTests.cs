using System.Linq;
using BallPool;
using BallPool.Mechanics;
using NetworkManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class PoolTests : TestGame
    {
        static GameManager Table => Object.FindObjectOfType<GameManager>();
        static ShotController Cue => Table.shotController;
        static PhysicsManager Physics => Cue.physicsManager;
        static AightBallPoolGameState State => AightBallPoolGameLogic.gameState;
        static BallListener Ball(int id) => Physics.AllballsListener[id];

        /// <summary>Signs up and sits at the table against the AI, as the pool room's menus leave it.</summary>
        void StartAIMatch(bool nineBall = false)
        {
            SignUpAndLogIn();
            AccountProfile.instance.StartCoroutine(NetworkManager.LoadMainPlayer(null));
            ModeSelector.MatchType = MatchTypeSelected.AI;
            ModeSelector.GameMode = nineBall ? GameModeSelected.nine : GameModeSelected.Eight;
            if (nineBall) ModeSelector.SetNineballMode(); else ModeSelector.SetEightballMode();
            SceneManager.LoadScene(Host.Scenes.PoolScene);
            Assert.True(EngineLoop.RunUntil(() => Table && Cue.ballInHand, 10), "no ball in hand for the break");
        }

        /// <summary>The player's stroke: with the ball in hand it is put down where it lies (the drag onto the cloth needs a
        /// raycast, which the engine stand-in doesn't do) and confirmed with the place button; then the mouse is pressed on the
        /// screen below the cue ball (which may have rolled off the cushionless table), pulled down and released. Returns once
        /// the balls roll.</summary>
        void Shoot()
        {
            if (Cue.ballInHand)
            {
                Cue.isPlacedTable = true;
                Play("click GameUI/placeBallButton", "wait 1");
            }
            var ball = Camera.main.WorldToScreenPoint(Cue.cueBall.position);
            Input.mousePosition = new Vector3(UnityEngine.Screen.width / 2f, ball.y - 100f, 0f);
            Input.Press(KeyCode.Mouse0);
            EngineLoop.Step();
            for (int i = 0; i < 10; i++)
            {
                Input.mousePosition -= new Vector3(0f, 20f, 0f);
                EngineLoop.Step();
            }
            Input.Release(KeyCode.Mouse0);
            Assert.True(EngineLoop.RunUntil(() => Physics.inMove, 2), $"the shot didn't start {Cue.force} {Cue.inShot} {Cue.inMove} {Cue.ballInHand} {Cue.enabled} {Cue.cueStateType} {ball} {Cue.isPlacedTable}");
        }

        /// <summary>The engine's contacts during a shot: the cue ball touches a ball, balls drop into a pocket.</summary>
        static void Hit(int id) => EngineLoop.SendToScripts(Ball(0).gameObject, "OnCollisionEnter",
            new Collision { collider = Ball(id).col, contacts = new[] { new ContactPoint { point = Ball(id).transform.position } } });
        static void Pot(params int[] ids)
        {
            foreach (int id in ids) EngineLoop.SendToScripts(Ball(id).gameObject, "OnTriggerEnter", Object.FindObjectOfType<PocketListener>().GetComponent<Collider>());
        }

        /// <summary>Runs the loop until the task, whose awaits continue on the loop, is done.</summary>
        static T Await<T>(System.Threading.Tasks.Task<T> task) { Await((System.Threading.Tasks.Task)task); return task.Result; }
        static void Await(System.Threading.Tasks.Task task) => Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10), "the call didn't end");

        /// <summary>Runs until every ball has stopped and the shot is judged.</summary>
        static void Settle() => Assert.True(EngineLoop.RunUntil(() => !Physics.inMove, 30), "the balls didn't stop");

        [Fact]
        public void EightBallBreakGivesTheGroupAndAWrongFirstHitPassesTheTurnWithBallInHand()
        {
            StartAIMatch();
            Shoot();
            Hit(1);
            Pot(3);
            Settle();
            Assert.True(AightBallPoolPlayer.mainPlayer.isSolids && AightBallPoolPlayer.otherPlayer.isStripes);
            Assert.Equal(0, BallPoolPlayer.turnId);

            Shoot();
            Hit(9);
            Settle();
            Assert.Equal(1, BallPoolPlayer.turnId);
            Assert.True(State.cueBallInHand);
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void TheBlackWinsOnlyForAPlayerOnItWithoutAFoul(bool clearGroupFirst, bool cueBallFollows, bool wins)
        {
            StartAIMatch();
            Shoot();
            Hit(1);
            if (clearGroupFirst) Pot(1, 2, 3, 4, 5, 6, 7); else Pot(3);
            Settle();
            Shoot();
            Hit(clearGroupFirst ? 8 : 2);
            Pot(8);
            if (cueBallFollows) Pot(0);
            Settle();
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete);
            Assert.Equal(wins, AightBallPoolPlayer.mainPlayer.isWinner);
            Assert.Equal(!wins, AightBallPoolPlayer.otherPlayer.isWinner);
        }
    
        [Fact]
        public void NineBallMustHitTheLowestBallFirstAndTheNineWinsForTheAI()
        {
            StartAIMatch(nineBall: true);
            Shoot();
            Hit(2);
            Settle();
            Assert.Equal(1, BallPoolPlayer.turnId);
            Assert.True(State.cueBallInHand);

            Assert.True(EngineLoop.RunUntil(() => Physics.inMove, 10), "the AI didn't shoot");
            Hit(1);
            Pot(9);
            Settle();
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete);
            Assert.True(AightBallPoolPlayer.otherPlayer.isWinner);
            Assert.False(AightBallPoolPlayer.mainPlayer.isWinner);
        }
    
        [Fact]
        public void ComboArcadeWithAWagerCountsPotsInARowAndPaysTheOddsWhenTheClockRunsOut()
        {
            SignUpAndLogIn();
            var settings = GameModeSettings.instance;
            string wallet = BlockchainApi.instance.GetWalletAddress();
            Host.Game.Backend.SetBalance(wallet, "RALVOTIX", 100m);
            Await(BlockchainApi.instance.GetTokenBalances());
            ModeSelector.SetArcadeModeCombo();
            settings.poolWagerOptionSelected = settings.PoolArcadeModeSettings[(int)PoolArcadeModes.Combo].WagerOptions[0];
            settings.WagerAmount = 10f;
            BlockchainApi.instance.SetActiveTokenData("RALVOTIX");
            settings.SetPoolArcadeTimer();
            AccountProfile.instance.StartCoroutine(NetworkManager.LoadMainPlayer(null));
            settings.CurrentGameId = Await(BlockchainApi.instance.CreateSPGame(settings.WagerAmount, BlockchainApi.instance.ActiveTokenData.contractAddress));
            SceneManager.LoadScene(Host.Scenes.PoolScene);
            Assert.True(EngineLoop.RunUntil(() => Table && Cue.ballInHand, 10), "no ball in hand for the break");
            for (int id = 1; id <= 5; id++)
            {
                Shoot();
                Hit(id);
                Pot(id);
                Settle();
            }
            Assert.Contains("GameUI/ArcadeCounter/Count: 5", Screen());
            Assert.True(EngineLoop.RunUntil(() => Host.Game.Backend.Games.Single(g => g.Id == settings.CurrentGameId).Settled, settings.ArcadeTimer + 10), "no result was sent");
            Assert.Equal(110m + 15m * 0.95m, Host.Game.Backend.GetBalance(wallet, "RALVOTIX"));
        }
    }
}
