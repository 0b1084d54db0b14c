using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class HubTests : TestGame
    {
        const string Launcher = "Hub/LauncherManager/Triggers/";

        /// <summary>From the start to the hub.</summary>
        void LogInAndEnterHub()
        {
            SignUpAndLogIn("ann");
            EnterHub();
        }

        static Vector3 PlayerPosition => GameObject.Find("Player Holder (male)/Player (male)").transform.position;

        [Fact]
        public void EnteringTheHubJoinsAHubRoomSpawnsTheDressedPlayerAndListsWhoComesAndGoes()
        {
            LogInAndEnterHub();
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
            Assert.StartsWith("HubRoom_", PhotonNetwork.CurrentRoom.Name);
            Assert.True(GameObject.Find("Player Holder (male)").GetComponent<PhotonView>().IsMine);
            Assert.Equal(Vector3.zero, PlayerPosition);
            Assert.Equal(new[] { "Basic", "Basic", "Basic", "None" }, AvatarManager.instance.cc_m.StoredCharacterData.ApparelNames);
            Assert.Contains("UI/WorldMap/PlayersList/PlayerTile(Clone): ann", Screen());

            var bob = PhotonCloud.NewPlayer("bob", new Hashtable { { "Username", "bob" }, { "AvatarMetadata", "{\"image_url\":\"0\"}" } });
            PhotonCloud.Join(bob, PhotonNetwork.CurrentRoom);
            PhotonCloud.Instantiate(bob, "Player Holder (male)", new Vector3(5f, 0f, 5f), Quaternion.identity);
            Play("wait 1");
            var screen = Screen();
            Assert.Contains("UI/WorldMap/PlayerEnteredText: bob ENTERED THE GAME", screen);
            Assert.Contains("PlayerTile(Clone): bob", screen);
            Assert.Contains("Player (male)/Canvas/PlayerNameText: bob", screen);
            PhotonCloud.Leave(bob);
            Play("wait 4");
            Assert.DoesNotContain("bob", Screen());
        }

        [Fact]
        public void LauncherTravelsToNeoTokyoAndGoingHomeFromThereReturnsToItsPortal()
        {
            LogInAndEnterHub();
            Play($"enter {Launcher}NeoTokyo/NeoTokyoTrigger");
            Assert.Contains("Hub/LauncherUI/InteractionText: Press 'E' to go to NeoTokyo Bytes Bar", Screen());
            Play("key E", "wait 3");
            Assert.Contains("Scene: NeoTokyoRoom", Screen());
            Assert.Equal(-3, PlayerPrefs.GetInt("ActiveGame"));
            Play("key Escape");
            Assert.Contains("Room/LauncherUI/GoHomeUI/YesButton/Text: Go home", Screen());
            Play("click Room/LauncherUI/GoHomeUI/YesButton");
            Assert.True(EngineLoop.RunUntil(() => HubMultiplayerManager.playerSpawned, 10));
            Play("wait 1");
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
            Assert.Equal(new Vector3(30f, 0f, 30f), PlayerPosition);
        }

        [Fact]
        public void GolfPracticeDownloadsItsBundleThenLaunchesIt()
        {
            LogInAndEnterHub();
            Play($"enter {Launcher}Golf/AllGolfLauncherTrigger");
            Assert.Contains("Press 'E' to play Golf?", Screen());
            Play("key E");
            Assert.Contains("Hub/LauncherUI/AllGolfUI/GolfPracticeButton/Text: GolfPractice", Screen());
            Play("click Hub/LauncherUI/AllGolfUI/GolfPracticeButton", "wait 5");
            Assert.Contains("Scene: TargetGolfMain", Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("Game0Scene0Version"));
            Assert.Equal(MatchTypeSelected.Practice, ModeSelector.MatchType);
            Assert.Equal(0, PlayerPrefs.GetInt("ActiveGame"));
        }

        [Fact]
        public void UnreleasedAndGatedPortalsOpenTheirPanelsAndLockTheLauncherUntilClosed()
        {
            LogInAndEnterHub();
            Play($"enter {Launcher}ComingSoon/SoccerTrigger", "key E");
            Assert.Contains("Hub/LauncherUI/ComingSoonUI/Message: dorveMex Soccer is coming soon!", Screen());
            // While a panel is open, E reaches no portal.
            Play($"enter {Launcher}Casino/CasinoTrigger", "key E", "wait 2");
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
            Play("click Hub/LauncherUI/ComingSoonUI/CloseButton");
            Assert.DoesNotContain("coming soon", Screen());
            // A player without an NFT avatar gets the wardrobe's gate panel, not the customiser.
            Play($"enter {Launcher}Wardrobe/WardrobeLauncherTrigger", "key E", "wait 2");
            Assert.True(LauncherManager.instance.IsPanelActive);
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
        }

        [Fact]
        public void HubNavigationTeleportsListsBuildingsAndOpensDoors()
        {
            LogInAndEnterHub();
            Play("pick UI/FastTravelDropdown 2", "wait 3");
            Assert.Equal(new Vector3(-60f, 0f, 20f), PlayerPosition);
            Play("enter Hub/Door", "wait 0.1");
            Assert.Contains("InteractPrompt/Text: 'E' TO  OPEN", Screen());
            Play("key E", "wait 2");
            Assert.Equal(90f, GameObject.Find("Hub/Door").transform.localEulerAngles.y, 1);
            Assert.Equal(Door.DoorState.Open, GameObject.Find("Hub/Door").GetComponent<Door>().CurrentDoorState);

            // M opens the buildings list, and the profile bar (kept across scenes) takes the same key as Main Menu: home from the hub.
            Play("key M");
            Assert.Contains("UI/BuildingsList/BuildingsListUI/Title: Buildings", Screen());
            Play("wait 3");
            Assert.Contains("Scene: Home", Screen());
        }
    }
}
