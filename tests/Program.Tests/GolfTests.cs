using System;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests
{
    public class GolfTests : TestGame
    {
        readonly ITestOutputHelper log;
        public GolfTests(ITestOutputHelper log) => this.log = log;

        /// <summary>From the start to a golf scene as the launcher opens it: the mode it sets for the launcher's game and mode,
        /// for an arcade mode what its wager panel sets as it opens (RALVOTIX, the second level) and then Free Play, and the
        /// bundle's scene, loaded as DownloadAssetBundle loads it.</summary>
        void StartGolf(Action setMode, string scene, GolfArcadeModes? arcade = null)
        {
            SignUpAndLogIn();
            setMode();
            if (arcade is GolfArcadeModes mode)
            {
                Assert.True(EngineLoop.RunUntil(() => BlockchainApi.instance.MetakeepWalletTokenDatas.Count > 0, 10), "no wallet balances");
                BlockchainApi.instance.SetActiveTokenData("RALVOTIX");
                GameModeSettings.instance.golfWagerOptionSelected = GameModeSettings.instance.GolfArcadeModeSettings[(int)mode].WagerOptions[1];
                GameModeSettings.instance.WagerAmount = 0;
            }
            LoadingPanel.instance.StartCoroutine(LoadingPanel.instance.OpenScene(scene));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().path == scene, 10), "the golf scene didn't load");
            EngineLoop.Run(1f);
        }

        static GameController Controller => GameObject.Find("Game Controller").GetComponent<GameController>();
        static GameObject Ball => GameObject.Find("Golf Ball");

        /// <summary>A swipe: press, drag down (the backswing charges the meter), then up past the press point, and release;
        /// the swing clip then hits the ball.</summary>
        void Swing(float charge = 0.5f)
        {
            Assert.True(EngineLoop.RunUntil(() => Controller.GetSwingManager().swipeReady, 15), "the swing isn't ready");
            Input.mousePosition = new Vector3(960f, 600f, 0f);
            Input.Press(KeyCode.Mouse0);
            EngineLoop.Step();
            Input.mousePosition = new Vector3(960f, 300f, 0f);
            EngineLoop.Run(charge);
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

        /// <summary>Runs frames until the condition holds, for up to 10 real seconds: the results panel waits 3 real seconds.</summary>
        static bool RunUntilReal(Func<bool> condition)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition()) { if (watch.ElapsedMilliseconds > 10000) return false; EngineLoop.Step(); System.Threading.Thread.Sleep(2); }
            return true;
        }

        /// <summary>A Firestore document as the services hold it (null when missing).</summary>
        static System.Collections.Generic.Dictionary<string, object> Document(string collection, string id)
        {
            var read = FirebaseManager.Instance.FirebaseDb.Collection(collection).Document(id).GetSnapshotAsync();
            Assert.True(EngineLoop.RunUntil(() => read.IsCompleted, 5));
            return read.Result.Exists ? read.Result.ToDictionary() : null;
        }

        const string Practice = "Targets/Practice Targets/Target/", Middle = "Targets/Target Golf Targets/Target Middle/", Left = "Targets/Target Golf Targets/Target Left/";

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
            Assert.Equal(0f, GameModeSettings.instance.WagerAmount);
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
            log.WriteLine(screen);
            Assert.Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: You win!", screen);
            var result = Document("DataCollectionGolf", "Result 1");
            Assert.Equal("TargetGolf", result["GameModeName"]);
            Assert.Equal(350L, Convert.ToInt64(result["Score"]));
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
            log.WriteLine(screen);
            Assert.Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: Game over", screen);
            var result = Document("DataCollectionPar3", "Result 1");
            Assert.Equal("HighHill3rd", result["GameModeName"]);
            Assert.Equal(0.0, Convert.ToDouble(result["ClosestShot"]));
        }
    }
}
