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

        /// <summary>Logs in, writes the table's preset deck (the card order the code reads from persistentDataPath) and
        /// goes to the casino as the hub's casino launcher does.</summary>
        void EnterCasino(string deckFolder = null, params string[] deck)
        {
            SignUpAndLogIn();
            if (deckFolder != null)
            {
                var folder = Path.Combine(Application.persistentDataPath, "Casino", deckFolder);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "PresetCardList.txt"),
                    "{" + string.Join(",", deck.Select((card, i) => $"\"Card_List0_{i}_{card}\":\"{card}\"")) + "}");
            }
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
            EnterCasino("Higher or Lower", "Five", "Nine");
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
        }
    }
}
