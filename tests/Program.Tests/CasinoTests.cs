using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class CasinoTests : TestGame
    {
        const string HoL = "Higher or Lower Table/Canvas/", BJ = "Blackjack Table/Canvas/";

        /// <summary>Logs in, sets the local wallet (if wallet is above 0), writes the table's preset deck (the card order the code reads from persistentDataPath) and
        /// goes to the casino as the hub's casino launcher does.</summary>
        void EnterCasino(float wallet, string deckFolder, params string[] deck)
        {
            SignUpAndLogIn();
            if (wallet > 0) PlayerPrefs.SetFloat("CasinoWalletCurrentBalance", wallet);
            var folder = Path.Combine(Application.persistentDataPath, "Casino", deckFolder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "PresetCardList.txt"),
                "{" + string.Join(",", deck.Select((card, i) => $"\"Card_List0_{i}_{card}\":\"{card}\"")) + "}");
            LoadingPanel.instance.StartCoroutine(LoadingPanel.instance.OpenScene("CasinoRoom"));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "CasinoRoom" && LauncherManager.instance, 20));
            Play("wait 2");
        }

        /// <summary>At the table's trigger, E opens its panel; Play moves the camera to the table and shows the choices.</summary>
        void SitAt(string table, string panel)
        {
            Play($"enter {table}/Trigger", "key E", $"click UI/{panel}/Play Button", "wait 2");
        }

        [Fact]
        public void HigherOrLowerWinsOnAHigherCardAndPaysFromTheLocalWallet()
        {
            EnterCasino(0, "Higher or Lower", "Five", "Nine");
            Play("enter Higher or Lower Table/Trigger");
            Assert.Contains("UI/InteractionText: Press 'E' to go and play Higher or Lower", Screen());
            Play("key E", "click UI/Higher or Lower UI/Play Button", "wait 4");
            Assert.Equal(GameObject.Find("Higher or Lower Table/CameraPos").transform.position, GameObject.Find("Camera").transform.position);
            var screen = Screen();
            Assert.Contains("UI/Wallet: Wallet: 1000", screen);
            Assert.Contains("Higher or Lower Table/HigherOdds: HIGHER PAYS 12.5 RALVOTIX", screen);
            Play($"click {HoL}Choice/Higher Button");
            Assert.Contains($"{HoL}Confirm Wager/MessageText: You will play (HIGHER) on card (FIVE) You will wager (10 RALVOTIX)", Screen());
            Play($"click {HoL}Confirm Wager/Yes Button", "wait 6");
            screen = Screen();
            Assert.Contains($"{HoL}Win Loss/MessageText: YOU WON 12.5 RALVOTIX", screen);
            Assert.Contains("Higher or Lower Table/StreakText: STREAK: 1", screen);
            Assert.Contains("UI/Wallet: Wallet: 1012.5", screen);
            Assert.Contains("UI/LastTransaction: Previous: 1000 (+12.5)", screen);
            Assert.Equal(1012.5f, PlayerPrefs.GetFloat("CasinoWalletCurrentBalance"));

            // Up from the table, Escape opens the go-home panel, and its yes goes Home.
            Play($"click {HoL}Win Loss/Continue Button", "wait 1", $"click {HoL}Choice/Back Button", "wait 5", "key Escape");
            Assert.Contains("UI/GoHomeUI/YesButton/Text: Go home", Screen());
            Play("click UI/GoHomeUI/YesButton");
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 10), "not back Home");
        }

        void Bet(string table, string choice, float seconds = 6) =>
            Play($"click {table}Choice/{choice} Button", $"click {table}Confirm Wager/Yes Button", $"wait {seconds}");
        void Continue(string table) => Play($"click {table}Win Loss/Continue Button", "wait 1");

        [Fact]
        public void HigherOrLowerDrawsLossesStreaksAndTheWalletRefill()
        {
            EnterCasino(10, "Higher or Lower", "Ten", "Three", "Three", "King");
            SitAt("Higher or Lower Table", "Higher or Lower UI");
            Bet(HoL, "Higher");
            var screen = Screen();
            Assert.Contains($"{HoL}Win Loss/MessageText: YOU LOST, NICE TRY..", screen);
            Assert.Contains("UI/Wallet: Wallet: 0", screen);

            // The casino's key combination (H+O+T+E+L held together) opens it again: the wallet found empty is refilled,
            // and the deck starts over.
            var combo = new[] { KeyCode.H, KeyCode.O, KeyCode.T, KeyCode.E, KeyCode.L };
            foreach (var k in combo) Input.Press(k);
            Play("wait 0.1");
            foreach (var k in combo) Input.Release(k);
            Play("wait 3");
            Assert.Contains("UI/Wallet: Wallet: 1000", Screen());
            SitAt("Higher or Lower Table", "Higher or Lower UI");
            Bet(HoL, "Lower");
            Assert.Contains($"{HoL}Win Loss/MessageText: YOU WON 10 RALVOTIX", Screen());
            Continue(HoL);
            Bet(HoL, "Lower");
            screen = Screen();
            Assert.Contains($"{HoL}Win Loss/MessageText: IT'S A DRAW, YOU GET YOUR WAGER BACK!", screen);
            Assert.Contains("Higher or Lower Table/StreakText: STREAK: 0", screen);
            Assert.Contains("UI/Wallet: Wallet: 1010", screen);
            Continue(HoL);
            Bet(HoL, "Higher");
            Assert.Contains("UI/Wallet: Wallet: 1017.5", Screen());
            Continue(HoL);
            // On a King only Lower can be played.
            var higher = GameObject.Find($"{HoL}Choice/Higher Button");
            Assert.False(higher.GetComponent<UnityEngine.UI.Button>().enabled);
            Assert.True(higher.transform.Find("Disabled Sprite").gameObject.activeSelf);
        }

        [Fact]
        public void BlackjackHitsThenSticksOnSixteenAndWins()
        {
            EnterCasino(0, "Blackjack", "Ten", "Six");
            SitAt("Blackjack Table", "Blackjack UI");
            Assert.Contains("Blackjack Table/CurrentHand: CURRENT HAND 10", Screen());
            Play($"click {BJ}Choice/Hit Button");
            Assert.Contains($"{BJ}Confirm Wager/MessageText: You choose to (HIT) with a hand of (10)", Screen());
            Play($"click {BJ}Confirm Wager/Yes Button", "wait 4");
            var screen = Screen();
            Assert.Contains("Blackjack Table/CurrentHand: CURRENT HAND 16", screen);
            Assert.Contains("Blackjack Table/StickingPays: STICKING PAYS 1 RALVOTIX", screen);
            Assert.Contains("UI/Wallet: Wallet: 990", screen);
            Bet(BJ, "Stick", 3);
            screen = Screen();
            Assert.Contains($"{BJ}Win Loss/MessageText: YOU WIN! YOU PROFITED 1 $RALVOTIX!", screen);
            Assert.Contains("Blackjack Table/StreakText: STREAK: 1", screen);
            Assert.Contains("UI/Wallet: Wallet: 1001", screen);

            // Rounds that bust on a second hit take the wallet under the fee; the table then says so, and Hit opens no wager to charge.
            Continue(BJ);
            for (int round = 0; !Screen().Contains("YOU DO NOT HAVE THE FUNDS"); round++)
            {
                Assert.True(round < 100, "the wallet didn't fall below the fee");
                Bet(BJ, "Hit", 4);
                Bet(BJ, "Hit", 6);
                Continue(BJ);
            }
            Play($"click {BJ}Choice/Hit Button");
            screen = Screen();
            Assert.DoesNotContain($"{BJ}Confirm Wager/", screen);
            Assert.Contains("UI/Wallet: Wallet: 1" + System.Environment.NewLine, screen);
        }

        [Fact]
        public void BlackjackPaysABlackjackBustsOverTwentyOneAndCountsAnAceAsOne()
        {
            // After a bust the round's reset and Continue each move the deck on, so one card (Two) is passed over.
            EnterCasino(0, "Blackjack", "Ace", "King", "Ten", "Six", "King", "Two", "Ace", "Five", "King");
            SitAt("Blackjack Table", "Blackjack UI");
            Bet(BJ, "Hit", 6);
            Assert.Contains($"{BJ}Win Loss/MessageText: BLACKJACK! YOU PROFITED 300 $RALVOTIX!", Screen());
            Continue(BJ);
            Bet(BJ, "Hit", 4);
            Bet(BJ, "Hit", 6);
            var screen = Screen();
            Assert.Contains($"{BJ}Win Loss/MessageText: YOU BUST! NICE TRY...", screen);
            Assert.Contains("Blackjack Table/StreakText: STREAK: 0", screen);
            Assert.Contains("UI/Wallet: Wallet: 1290", screen);
            Continue(BJ);
            Assert.Contains("Blackjack Table/CurrentHand: CURRENT HAND 11", Screen());
            Bet(BJ, "Hit", 4);
            Bet(BJ, "Hit", 4);
            Assert.Contains("Blackjack Table/CurrentHand: CURRENT HAND 16", Screen());
            Bet(BJ, "Stick", 3);
            Assert.Contains("UI/Wallet: Wallet: 1291", Screen());
        }

        /// <summary>Invaders X's High Score game, played with Space and waits: a shot that meets an alien scores 100 and raises
        /// the multiplier by 0.1; an alien's shot that meets the ship costs 100, resets the multiplier and, once the ship's
        /// explosion ends, a life; the game ends when the lives are lost.</summary>
        [Fact]
        public void InvadersXScoresAlienHitsLosesLivesToTheAliensShotsAndEnds()
        {
            // The arcade machines stand in the hub.
            SignUpAndLogIn();
            EnterHub();
            const string Machine = "Hub/Invaders X Machine/", Hud = Machine + "Game/Screen/HUD/";
            Play("wait 1", $"enter {Machine}Trigger");
            Assert.Contains("Hub/LauncherUI/InteractionText: Press 'E' to play : Versus-X | Invaders X", Screen());
            Play("key E", "wait 2", $"click {Machine}Canvas/Arcade UI/Play High Score Button", "wait 1.5");
            string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;
            // A shot a second, each off the screen or into an alien before the next.
            for (int shots = 0; Text(Hud + "Score") == "<mspace=7>000000</mspace>"; shots++)
            {
                Assert.True(shots < 20, "no alien was hit");
                Play("key Space", "wait 1");
            }
            Assert.Equal(("<mspace=7>000100</mspace>", "1.1", "<mspace=7>2</mspace>"), (Text(Hud + "Score"), Text(Hud + "Multiplier"), Text(Hud + "LivesInfo/Lives")));
            // The ship stands still under the marching aliens until their shots have taken its lives; at 20 frames a second
            // to keep the test short.
            var frame = EngineLoop.FrameTime;
            EngineLoop.FrameTime = 0.05f;
            try
            {
                for (int waits = 0; Text(Hud + "LivesInfo/Lives") == "<mspace=7>2</mspace>"; waits++)
                {
                    Assert.True(waits < 300, "the ship wasn't hit");
                    Play("wait 1");
                }
                Assert.Equal(("<mspace=7>000000</mspace>", "1.0", "<mspace=7>1</mspace>"), (Text(Hud + "Score"), Text(Hud + "Multiplier"), Text(Hud + "LivesInfo/Lives")));
                var end = GameObject.Find(Machine + "Canvas").transform.Find("End Game UI");
                Assert.True(EngineLoop.RunUntil(() => end.gameObject.activeSelf, 900), "the game didn't end");
            }
            finally { EngineLoop.FrameTime = frame; }
            // The cabinet weighs the score (0, under the lowest winning score) against the High Score's winnings, shows the
            // result for 3 s of real time, then hands the camera back and reopens its trigger.
            Assert.True(RunUntilReal(() => Screen().Contains($"{Machine}Canvas/End Game UI/MessageText: You Lost Don't Give Up!"), 8));
            var trigger = GameObject.Find($"{Machine}Trigger");
            Assert.False(trigger.activeSelf);
            Assert.True(RunUntilReal(() => trigger.activeSelf, 8));
            Assert.False(GameObject.Find($"{Machine}Game").activeSelf);
        }

        /// <summary>Bustout X's High Score game, the ball cast against the walls, paddle and bricks: a brick scores 100 times the
        /// multiplier and raises it by 0.1; a lost ball costs 100 and a life and resets the multiplier; the game ends with the
        /// lives, and a new ball waits on the paddle for Space.</summary>
        [Fact]
        public void BustoutXScoresBricksWithTheMultiplierAndEndsWhenTheLivesAreLost()
        {
            SignUpAndLogIn();
            EnterHub();
            const string Machine = "Hub/Bustout X Machine/", Hud = Machine + "Game/Screen/HUD/";
            Play("wait 1", $"enter {Machine}Trigger", "key E", "wait 2", $"click {Machine}Canvas/Arcade UI/Play High Score Button", "wait 1.5", "key Space");
            string Text(string path) => GameObject.Find(Hud + path).GetComponent<TMPro.TMP_Text>().text;
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<CyroTra.BreakoutBrick>().Length < 78, 10), "no brick was hit");
            EngineLoop.Step();
            Assert.Equal(("<mspace=7>000100</mspace>", "1.1"), (Text("Score"), Text("Multiplier")));
            var frame = EngineLoop.FrameTime;
            EngineLoop.FrameTime = 0.1f;
            try
            {
                string lives = Text("LivesInfo/Lives"), score = Text("Score");
                for (int frames = 0; lives != "<mspace=7>0</mspace>"; frames++)
                {
                    Assert.True(frames < 10000, "the balls aren't lost");
                    EngineLoop.Step();
                    if (Text("LivesInfo/Lives") == lives) { score = Text("Score"); continue; }
                    ulong before = ulong.Parse(score.Substring(10, 6));
                    Assert.Equal($"<mspace=7>{(before < 100 ? 0 : before - 100):000000}</mspace>", Text("Score"));
                    Assert.Equal("1.0", Text("Multiplier"));
                    lives = Text("LivesInfo/Lives");
                    Play("key Space");
                }
                Assert.True(EngineLoop.RunUntil(() => Screen().Contains(Machine + "Canvas/End Game UI/MessageText: "), 300), "the game didn't end");
            }
            finally { EngineLoop.FrameTime = frame; }
        }
    }
}
