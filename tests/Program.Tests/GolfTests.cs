using System;
using System.Linq;
using Host;
using static Host.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class GolfTests : TestGame
    {
        /// <summary>From the start to a golf scene as the launcher opens it: the mode it sets for the launcher's game and mode,
        /// for an arcade mode what its wager panel sets as it opens (RALVOTIX, the second level) and the wager (0 for Free
        /// Play; with a wager, Start Game first creates the single-player game on the server), then the bundle's scene,
        /// loaded as DownloadAssetBundle loads it.</summary>
        void StartGolf(Action setMode, string scene, GolfArcadeModes? arcade = null, float wager = 0)
        {
            SignUpAndLogIn();
            setMode();
            if (arcade is GolfArcadeModes mode)
            {
                Assert.True(EngineLoop.RunUntil(() => BlockchainApi.instance.MetakeepWalletTokenDatas.Count > 0, 10), "no wallet balances");
                BlockchainApi.instance.SetActiveTokenData("RALVOTIX");
                GameModeSettings.instance.golfWagerOptionSelected = GameModeSettings.instance.GolfArcadeModeSettings[(int)mode].WagerOptions[1];
                GameModeSettings.instance.WagerAmount = wager;
                if (wager > 0)
                {
                    var game = BlockchainApi.instance.CreateSPGame(wager, BlockchainApi.instance.ActiveTokenData.contractAddress);
                    Assert.True(EngineLoop.RunUntil(() => game.IsCompleted, 10));
                    GameModeSettings.instance.CurrentGameId = game.Result;
                }
            }
            LoadingPanel.instance.StartCoroutine(LoadingPanel.instance.OpenScene(scene));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().path == scene, 10), "the golf scene didn't load");
            EngineLoop.Run(1f);
        }

        static GameController Controller => GameObject.Find("Game Controller").GetComponent<GameController>();
        static GameObject Ball => GameObject.Find("Golf Ball");

        /// <summary>A swipe: press, drag down (the backswing charges the meter), then up past the press point, and release;
        /// the swing clip then hits the ball.</summary>
        void Swing()
        {
            Assert.True(EngineLoop.RunUntil(() => Controller.GetSwingManager().swipeReady, 15), "the swing isn't ready");
            Input.mousePosition = new Vector3(960f, 600f, 0f);
            Input.Press(KeyCode.Mouse0);
            EngineLoop.Step();
            Input.mousePosition = new Vector3(960f, 300f, 0f);
            EngineLoop.Run(0.5f);
            Input.mousePosition = new Vector3(960f, 700f, 0f);
            EngineLoop.Step();
            Input.Release(KeyCode.Mouse0);
            Assert.True(EngineLoop.RunUntil(() => Controller.GetShotManager().ballHit, 3), "the ball wasn't hit");
        }

        /// <summary>A shot that comes down on the collider at path (the ground, a target's ring, the cup): the engine's contact,
        /// sent to the scripts on both sides as the ball reaches the ground; when the shot has ended and the ball is back on
        /// the tee, the contact ends.</summary>
        void Shot(string path, Action landed = null, Action ended = null)
        {
            Swing();
            Assert.True(EngineLoop.RunUntil(() => Ball.transform.position.y <= 0f, 10), "the ball didn't come down");
            Contact(path, "OnCollisionEnter");
            landed?.Invoke();
            Assert.True(EngineLoop.RunUntil(() => Controller.GetShotManager().shotEnded, 30), "the ball didn't stop");
            ended?.Invoke();
            Assert.True(EngineLoop.RunUntil(() => !Controller.GetShotManager().ballHit, 10), "the shot didn't end");
            Contact(path, "OnCollisionExit");
        }

        static void Contact(string path, string message)
        {
            var other = GameObject.Find(path);
            bool trigger = message.StartsWith("OnTrigger");
            EngineLoop.SendToScripts(other, message, trigger ? Ball.GetComponent<Collider>() : new Collision { collider = Ball.GetComponent<Collider>() });
            EngineLoop.SendToScripts(Ball, message, trigger ? other.GetComponent<Collider>() : new Collision { collider = other.GetComponent<Collider>() });
        }

        /// <summary>The documents of a Firestore collection, as the services hold them.</summary>
        static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> Documents(string collection)
        {
            var read = FirebaseManager.Instance.FirebaseDb.Collection(collection).GetSnapshotAsync();
            Assert.True(EngineLoop.RunUntil(() => read.IsCompleted, 5));
            return read.Result.Documents.Select(d => d.ToDictionary()).ToList();
        }

        /// <summary>The server's games that the wallet plays.</summary>
        static System.Collections.Generic.List<global::Backend.Game> GamesOf(string wallet) =>
            Game.Backend.Games.Where(g => g.Players.Contains(wallet, StringComparer.OrdinalIgnoreCase)).ToList();

        const string Practice = "Targets/Practice Targets/Target/", Middle = "Targets/Target Golf Targets/Target Middle/", Left = "Targets/Target Golf Targets/Target Left/";

        /// <summary>The driving range (the launcher's golf mode 0): each swing counts a shot, a landing on a target's ring shows
        /// its reward, and the ball comes back to the tee for the next shot.</summary>
        [Fact]
        public void PracticeCountsShotsAndScoresTheTargets()
        {
            StartGolf(ModeSelector.SetPraticeModeFree, Scenes.GolfTargetScene);
            var tee = Ball.transform.position;
            Shot(Practice + "CenterRing/InTheMoneyCollider", () =>
            {
                Assert.Contains("Game Controller/Canvas/Main/FreePlayShots: Shots taken: 1", Screen());
                Assert.True(EngineLoop.RunUntil(() => Screen().Contains("Reward Popup/MessageHolder/Message: Ring 1!"), 3), Screen());
            });
            Assert.Equal(tee, Ball.transform.position);
            Swing();
            Assert.Contains("Shots taken: 2", Screen());
        }

        /// <summary>Target golf with the default level (5 shots, 100 to win): rings score by ring and band, landings in a row
        /// multiply, a miss scores 0 and breaks the run; the round ends with the result saved and shown.</summary>
        [Fact]
        public void TargetGolfRoundScoresRingsAndEndsWithTheResult()
        {
            StartGolf(ModeSelector.SetArcadeModeTargetGolf, Scenes.GolfTargetScene, GolfArcadeModes.TargetGolf);
            // Ring 1 (50) x band 1; ring 2 (40) x 1 x 2 in a row; a miss; ring 5 (10) x band 2; ring 1 (50) x 2 x 2 in a row.
            var landings = new[] { Middle + "CenterRing/InTheMoneyCollider", Middle + "ring1/InTheMoneyCollider", "Environment/Target Golf Terrain",
                Left + "ring4/InTheMoneyCollider", Left + "CenterRing/InTheMoneyCollider" };
            foreach (var landing in landings)
            {
                Shot(landing);
                if (landing == landings[3])
                {
                    var board = Screen();
                    foreach (var (shot, score) in new[] { (1, "50"), (2, "80"), (3, "0"), (4, "20"), (5, "--") })
                        Assert.Contains($"Scoreboard/Shot{shot}: {score}", board);
                    Assert.Contains("Scoreboard/Total: 150", board);
                }
            }
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            Assert.Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: You win!", screen);
            Assert.Contains(Documents("DataCollectionGolf"), d => (string)d["GameModeName"] == "TargetGolf" && Convert.ToInt64(d["Score"]) == 350);
            Play("click PersistentUI/Canvas/EndGamePanel/BuyButton", "click PersistentUI/Canvas/EndGamePanel/ContinueButton", "wait 2");
            Assert.EndsWith("/marketplace", Application.OpenedUrls[^1]);
            Assert.Equal("MetaverseHubBuilding", SceneManager.GetActiveScene().name);
            Assert.False(EndGamePanel.instance.gameObject.activeSelf);
        }

        /// <summary>A wagered Yard Wide round from the hub's golf portal and its wager panel (10 RALVOTIX at level 2: 3 shots,
        /// 100 to win at odds 2): the win settles the server's game with its win percentage, the panel shows the payout less
        /// the 5% house fee, and Play Again wagers again and replays the scene.</summary>
        [Fact]
        public void WageredYardWideWinIsPaidOutAndPlayAgainWagersAgain()
        {
            SignUpAndLogIn();
            string wallet = BlockchainApi.instance.GetWalletAddress();
            Game.Backend.SetBalance(wallet, "RALVOTIX", 100);
            Game.Backend.SetBalance(wallet, "MATIC", 1);
            EnterHub();
            Play("enter Hub/LauncherManager/Triggers/Golf/AllGolfLauncherTrigger", "key E", "click Hub/LauncherUI/AllGolfUI/YardWideButton", "wait 5");
            Assert.Contains("Hub/PoolUI/WagerPanel/shotsNumber: 3", Screen());
            Play("type Hub/PoolUI/WagerPanel/BetAmount 10", "wait 2", "click Hub/PoolUI/WagerPanel/StartButton");
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().path == Scenes.GolfTargetScene, 10), "the golf scene didn't load");
            EngineLoop.Run(1f);
            Assert.Equal(90, Game.Backend.GetBalance(wallet, "RALVOTIX"));
            // 300+ yards (80), then 150-200 (30) x 2 in a row, then 50-100 (10) x 3 in a row: 170.
            foreach (var ring in new[] { 4, 2, 1 })
                Shot("Environment/Yard Wide Terrain", () => Contact($"Targets/Yard Wide Targets/Zone{ring}/Yards{ring}/InTheMoneyCollider", "OnCollisionEnter"));
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            foreach (var text in new[] { "EndMessage: You win!", "Wager/WagerAmount: 10.00", "WinLoss: Win", "WinLoss/WinLossAmount: +20.00",
                "HouseFee/HouseFeeAmount: -1.00", "TotalRALVOTIX: Total RALVOTIX Gained", "TotalRALVOTIX/TotalRALVOTIXAmount: +19.00" })
                Assert.Contains("PersistentUI/Canvas/EndGamePanel/" + (text.StartsWith("End") ? "" : "MainPanel/") + text, screen);
            var game = Assert.Single(GamesOf(wallet));
            Assert.True(game.Settled);
            Assert.Equal(19m, game.Payout);
            Assert.Equal(109, Game.Backend.GetBalance(wallet, "RALVOTIX"));
            Assert.Contains(Documents("DataCollectionGolf"), d => (string)d["GameModeName"] == "YardWide" && Convert.ToInt64(d["Score"]) == 170);

            Play("click PersistentUI/Canvas/EndGamePanel/PlayAgainButton");
            Assert.True(EngineLoop.RunUntil(() => GamesOf(wallet).Count == 2 && !EndGamePanel.instance.gameObject.activeSelf, 10), "no new game");
            Assert.Equal(99, Game.Backend.GetBalance(wallet, "RALVOTIX"));
            Assert.Equal(GamesOf(wallet)[1].Id, GameModeSettings.instance.CurrentGameId);
            Assert.True(EngineLoop.RunUntil(() => Screen().Contains("ShotsTaken: 1/3"), 5), Screen());
        }

        /// <summary>Par 3 at High Hill Forest's 3rd (the launcher's mode 4): after the fly-by, a shot shows its distance to the
        /// hole; a hole in one ends the round with its reward and the celebration, and the result is saved.</summary>
        [Fact]
        public void Par3ShowsTheDistanceToTheHoleAndCelebratesAHoleInOne()
        {
            StartGolf(() =>
            {
                PlayerPrefs.SetInt("Par3HoleSelected", 0);
                ModeSelector.SetArcadeModePar3();
                ModeSelector.Par3GameMode = Par3Modes.HighHill3rd;
            }, Scenes.HighHillScene, GolfArcadeModes.Par3);
            const string hole = "Course/Hole 3rd/Hole/";
            Shot("Environment/Course Terrain", ended: () =>
                Assert.True(EngineLoop.RunUntil(() => Screen().Contains($"BallDistanceCanvas/BallDistance: {Controller.GetPar3Manager().GetDistanceToHole():F2}m"), 1), Screen()));
            Shot("Environment/Course Terrain", () => { Contact(hole + "HoleCollider", "OnTriggerEnter"); Contact(hole + "CupRing/InTheMoneyCollider", "OnCollisionEnter"); });
            Assert.True(EngineLoop.RunUntil(() => Screen().Contains("Reward Popup/MessageHolder/Message: Hole in one!"), 2), Screen());
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            Assert.Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: Game over", screen);
            Assert.Contains(Documents("DataCollectionPar3"), d => (string)d["GameModeName"] == "HighHill3rd" && Convert.ToDouble(d["ClosestShot"]) == 0);
        }

        /// <summary>A wagered Shrinking Holes round that is lost: a hit shrinks its hole, so the next hit there scores the
        /// smaller size; the loss takes the wager and settles nothing; Play Again with the wallet emptied fails to wager and
        /// returns to the hub.</summary>
        [Fact]
        public void WageredShrinkingHolesLossAndAFailedRewager()
        {
            string wallet = null;
            StartGolf(() =>
            {
                wallet = BlockchainApi.instance.GetWalletAddress();
                Game.Backend.SetBalance(wallet, "RALVOTIX", 10);
                var balances = BlockchainApi.instance.GetTokenBalances();
                Assert.True(EngineLoop.RunUntil(() => balances.IsCompleted, 10));
                ModeSelector.SetArcadeModeShrinkingHoles();
            }, Scenes.GolfTargetScene, GolfArcadeModes.ShrinkingHoles, 10);
            const string hole = "Targets/Shrinking Hole Targets/Hole Middle/";
            // Size 100 (10), then size 80 (30) x 2 in a row, then three misses: 70, short of 100.
            Shot(hole + "CenterRing/InTheMoneyCollider");
            Assert.Equal(80, GameObject.Find(hole.TrimEnd('/')).GetComponent<Target>().decreasedAmount);
            Shot(hole + "CenterRing/InTheMoneyCollider");
            for (int i = 0; i < 3; i++) Shot("Environment/Shrinking Holes Terrain");
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            foreach (var text in new[] { "EndMessage: You lose", "MainPanel/WinLoss: Loss", "MainPanel/WinLoss/WinLossAmount: -10.00",
                "MainPanel/TotalRALVOTIX: Total RALVOTIX Lost", "MainPanel/TotalRALVOTIX/TotalRALVOTIXAmount: -10.00" })
                Assert.Contains("PersistentUI/Canvas/EndGamePanel/" + text, screen);
            Assert.DoesNotContain("HouseFee", screen);
            Assert.False(Assert.Single(GamesOf(wallet)).Settled);
            Assert.Contains(Documents("DataCollectionGolf"), d => (string)d["GameModeName"] == "ShrinkingHoles" && Convert.ToInt64(d["Score"]) == 70);

            Play("click PersistentUI/Canvas/EndGamePanel/PlayAgainButton", "wait 1");
            Assert.StartsWith("Wagering with RALVOTIX failed.", Get<TMPro.TMP_Text>(LoadingPanel.instance, "infoText").text);
            Assert.True(RunUntilReal(() => SceneManager.GetActiveScene().name == "MetaverseHubBuilding"), "not back in the hub");
            Assert.Single(GamesOf(wallet));
        }
    }
}
