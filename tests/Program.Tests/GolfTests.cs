using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using static Host.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class GolfTests : TestGame
    {
        /// <summary>From the hub's golf portal (E at its trigger) to the launcher's button of a mode; an arcade mode's wager
        /// panel then starts the game (free play, unless wager says otherwise), and the bundle's scene loads.</summary>
        void StartGolf(string mode, string scene, Action wager = null)
        {
            EnterHub();
            Play("enter Hub/LauncherManager/Triggers/Golf/AllGolfLauncherTrigger", "key E", $"click Hub/LauncherUI/AllGolfUI/{mode}Button", "wait 5");
            if (wager != null) wager();
            else if (mode != "GolfPractice") Play("click Hub/PoolUI/WagerPanel/FreePlayButton");
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().path == scene, 10), "the golf scene didn't load");
            EngineLoop.Run(1f);
        }

        /// <summary>Wagers the amount at the open wager panel and starts the game.</summary>
        void Wager(int amount) => Play($"type Hub/PoolUI/WagerPanel/BetAmount {amount}", "wait 2", "click Hub/PoolUI/WagerPanel/StartButton");

        static GameController Controller => GameObject.Find("Game Controller").GetComponent<GameController>();

        /// <summary>A swipe from the console: aim (the aim slider turns the golfer), press, drag down (the backswing charges the
        /// meter for the seconds given, which set the power), then up past the press point, and release; the swing clip then
        /// hits the ball.</summary>
        void Swing(float charge, float aim = 0f)
        {
            Assert.True(EngineLoop.RunUntil(() => Controller.GetSwingManager().swipeReady, 15), "the swing isn't ready");
            Play($"slide Game Controller/Canvas/Main/Aim Slider {aim}", "mouse 960 600", "press Mouse0", "mouse 960 300", $"wait {charge}",
                "mouse 960 700", "release Mouse0");
            Assert.True(EngineLoop.RunUntil(() => Controller.GetShotManager().ballHit, 3), "the ball wasn't hit");
        }

        /// <summary>A shot: the swing, the flight and the landing (what the ball meets there is the engine's); when the ball has
        /// stopped, ended runs before it goes back to the tee.</summary>
        void Shot(float charge, float aim = 0f, Action ended = null)
        {
            Swing(charge, aim);
            Assert.True(EngineLoop.RunUntil(() => Controller.GetShotManager().shotEnded, 30), "the ball didn't stop");
            ended?.Invoke();
            Assert.True(EngineLoop.RunUntil(() => !Controller.GetShotManager().ballHit, 10), "the shot didn't end");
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

        /// <summary>The driving range (the launcher's golf mode 0, from the hub): each swing counts a shot and shows its distance,
        /// a landing on a target's ring shows its reward, and the ball comes back to the tee for the next shot.</summary>
        [Fact]
        public void PracticeCountsShotsAndScoresTheTargets()
        {
            SignUpAndLogIn();
            StartGolf("GolfPractice", Scenes.GolfTargetScene);
            var tee = Controller.GetMoveBall().transform.position;
            Shot(0.4167f, ended: () =>
            {
                Assert.Contains("Game Controller/Canvas/Main/FreePlayShots: Shots taken: 1", Screen());
                Assert.True(EngineLoop.RunUntil(() => Screen().Contains("Reward Popup/MessageHolder/Message: Ring 1!"), 3), Screen());
            });
            Assert.Equal(tee, Controller.GetMoveBall().transform.position);
            Shot(0.5f, ended: () =>
            {
                var screen = Screen();
                Assert.Contains("Shots taken: 2", screen);
                var shown = Regex.Match(screen, @"BallDistanceCanvas/BallDistance: ([0-9.]+)m");
                Assert.InRange(float.Parse(shown.Groups[1].Value, CultureInfo.InvariantCulture), 110f, 150f);
            });
        }

        /// <summary>The input picked on Home's settings page is the one golf starts with.</summary>
        [Fact]
        public void GolfStartsWithTheInputPickedInSettings()
        {
            SignUpAndLogIn();
            Play("click UI/MainCanvas/HomeMenu/SettingsButton", "wait 1", "click PersistentUI/Canvas/SettingsPanel/InputButton", "click PersistentUI/Canvas/SettingsPanel/CloseButton");
            StartGolf("GolfPractice", Scenes.GolfTargetScene);
            // The driving range shows the three-click input picked, not the swipe.
            Assert.Contains("Game Controller/Canvas/Main/CurrentInputText: Input: Three Click", Screen());
        }

        /// <summary>Target golf with the default level (5 shots, 100 to win), played for free: rings score by ring and band (the
        /// middle target straight ahead, the left one aimed at), landings in a row multiply, a miss scores 0 and breaks the run;
        /// the round ends with the result saved and shown.</summary>
        [Fact]
        public void TargetGolfRoundScoresRingsAndEndsWithTheResult()
        {
            SignUpAndLogIn();
            StartGolf("TargetGolf", Scenes.GolfTargetScene);
            // Ring 1 (50) x band 1; ring 2 (40) x 1 x 2 in a row; a miss (long); ring 5 (10) x band 2; ring 1 (50) x 2 x 2 in a row.
            // The middle target is 100 m out, the left one 160 m out 35 degrees to the left (the aim slider's -0.467 of 75 degrees);
            // ring 2 is 8-16 m from the centre (12 m left of the middle's at 7 degrees), ring 5 32-40 m (183 m out at 44 degrees).
            foreach (var (charge, aim) in new[] { (0.4167f, 0f), (0.4167f, -0.0927f), (0.7f, 0f), (0.7833f, -0.597f) })
                Shot(charge, aim);
            var board = Screen();
            foreach (var (shot, score) in new[] { (1, "50"), (2, "80"), (3, "0"), (4, "20"), (5, "--") })
                Assert.Contains($"Scoreboard/Shot{shot}: {score}", board);
            Assert.Contains("Scoreboard/Total: 150", board);
            Shot(0.6833f, -0.4667f);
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
            Play("receive RALVOTIX 100", "receive MATIC 1");
            StartGolf("YardWide", Scenes.GolfTargetScene, () =>
            {
                Assert.Contains("Hub/PoolUI/WagerPanel/shotsNumber: 3", Screen());
                Wager(10);
            });
            Assert.Equal(90, Game.Backend.GetBalance(wallet, "RALVOTIX"));
            // 300+ yards (80), then 150-200 (30) x 2 in a row, then 50-100 (10) x 3 in a row: 170.
            foreach (var charge in new[] { 1.3f, 0.6833f, 0.35f })
                Shot(charge);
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
            // The same swing played again shows the same distance (within 1.4 m); the replay's first swing is left out, as it is hit twice.
            var shown = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 3; i++)
                Shot(0.675f, ended: () => shown.Add(float.Parse(Regex.Match(Screen(), @"BallDistanceCanvas/BallDistance: ([0-9.]+)m").Groups[1].Value, CultureInfo.InvariantCulture)));
            Assert.InRange(shown[2], shown[1] - 1.4f, shown[1] + 1.4f);
        }

        /// <summary>Par 3 at the Heretic Course's 1st (the launcher's mode 7, the course's 4th): after the fly-by, a shot shows
        /// the ball's distance to the hole; a hole in one with a club picked from the bag ends the round with its reward and the
        /// celebration, and the result is saved.</summary>
        [Fact]
        public void Par3ShowsTheDistanceToTheHoleAndCelebratesAHoleInOne()
        {
            SignUpAndLogIn();
            // The server lists the course's bundle at version 0: the launcher still loads it.
            EngineLoop.Await(FirebaseManager.Instance.FirebaseDb.Collection("VersionControl").Document("AssetBundles").SetAsync(
                new System.Collections.Generic.Dictionary<string, object> { ["TGolfAssetBundleVersions"] = new[] { 1, 1, 0 } }, Firebase.Firestore.SetOptions.MergeAll));
            StartGolf("Heretic1st", Scenes.HereticScene);
            // The hole is 120 m out: the hole's pitching wedge comes down some 76 m out; then the driver (the bag's first club),
            // swung a little harder, comes down short of the cup and rolls onto it.
            Shot(0.4f, ended: () =>
            {
                Assert.True(EngineLoop.RunUntil(() => Screen().Contains($"BallDistanceCanvas/BallDistance: {Controller.GetPar3Manager().GetDistanceToHole():F2}m"), 1), Screen());
                Assert.InRange(Controller.GetPar3Manager().GetDistanceToHole(), 1f, 100f);
            });
            Play("click Game Controller/Canvas/Main/ClubSelection/Content/ClubDisplay(Clone)#1");
            Shot(0.4833f);
            Assert.True(EngineLoop.RunUntil(() => Screen().Contains("Reward Popup/MessageHolder/Message: Hole in one!"), 2), Screen());
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            Assert.Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: Game over", screen);
            Assert.Contains(Documents("DataCollectionPar3"), d => (string)d["GameModeName"] == "Heretic1st" && Convert.ToDouble(d["ClosestShot"]) == 0);
        }

        /// <summary>A wagered Shrinking Holes round that is lost: a hit shrinks its hole, so the next hit there scores the
        /// smaller size; the loss takes the wager and settles nothing; Play Again with the wallet emptied fails to wager and
        /// returns to the hub.</summary>
        [Fact]
        public void WageredShrinkingHolesLossAndAFailedRewager()
        {
            SignUpAndLogIn();
            string wallet = BlockchainApi.instance.GetWalletAddress();
            Play("receive RALVOTIX 10", "receive MATIC 1");
            StartGolf("ShrinkingHoles", Scenes.GolfTargetScene, () => Wager(10));
            // Size 100 (10), then size 80 (30) x 2 in a row on the middle hole 100 m out, then three long misses: 70, short of 100.
            Shot(0.4167f);
            Assert.Equal(80, GameObject.Find("Targets/Shrinking Hole Targets/Hole Middle").GetComponent<Target>().decreasedAmount);
            Shot(0.4167f);
            for (int i = 0; i < 3; i++) Shot(0.7f);
            Assert.True(RunUntilReal(() => EndGamePanel.instance.WasOpened), "no end panel");
            var screen = Screen();
            foreach (var text in new[] { "EndMessage: You lose", "MainPanel/WinLoss: Loss", "MainPanel/WinLoss/WinLossAmount: -10.00",
                "MainPanel/TotalRALVOTIX: Total RALVOTIX Lost", "MainPanel/TotalRALVOTIX/TotalRALVOTIXAmount: -10.00" })
                Assert.Contains("PersistentUI/Canvas/EndGamePanel/" + text, screen);
            Assert.DoesNotContain("HouseFee", screen);
            Assert.False(Assert.Single(GamesOf(wallet)).Settled);
            Assert.Contains(Documents("DataCollectionGolf"), d => (string)d["GameModeName"] == "ShrinkingHoles" && Convert.ToInt64(d["Score"]) == 70);

            Play("click PersistentUI/Canvas/EndGamePanel/PlayAgainButton", "wait 1");
            Assert.Contains("UI/LoadingPanel/Holder/InfoText: You don't have enough tokens to place a wager. Returning to the hub.", Screen());
            Assert.True(RunUntilReal(() => SceneManager.GetActiveScene().name == "MetaverseHubBuilding"), "not back in the hub");
            Assert.Single(GamesOf(wallet));
        }
    }
}
