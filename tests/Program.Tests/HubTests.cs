/*
 * Hub tests that drive the game through TestGame's console commands (Play) and read the outcome
 * from the Screen() text, Photon's room state, PlayerPrefs and object transforms. Every test first
 * runs LogInAndEnterHub, then works through portals, fast travel, launcher panels or hub props.
 * Trigger paths are built on the shared Launcher prefix. Position checks go through
 * PlayerPosition, which looks the player up by path on each read, so it also works after the hub
 * has been reloaded.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class HubTests : TestGame
    {
        /// <summary>
        /// Trigger paths are appended to this prefix, so "Golf/AllGolfLauncherTrigger" becomes
        /// "Hub/LauncherManager/Triggers/Golf/AllGolfLauncherTrigger".
        /// </summary>
        const string Launcher = "Hub/LauncherManager/Triggers/";

        /// <summary>From the start to the hub.</summary>
        void LogInAndEnterHub()
        {
            // The name "ann" is the one later asserts expect in the player list.
            SignUpAndLogIn("ann");
            EnterHub();
        }

        /// <summary>
        /// GameObject.Find runs on every read, so after a return from a room this finds the newly
        /// spawned player. If the object is missing, Find returns null and the .transform access
        /// throws.
        /// </summary>
        static Vector3 PlayerPosition => GameObject.Find("Player Holder (male)/Player (male)").transform.position;

        /// <summary>
        /// A first entry spawns the player at the origin in default apparel. A remote player's join
        /// shows on the banner, the player list and a name tag, and after his leave no text on
        /// screen mentions him.
        /// </summary>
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

            Play("remote join bob", "wait 1");
            var screen = Screen();
            Assert.Contains("UI/WorldMap/PlayerEnteredText: bob ENTERED THE GAME", screen);
            Assert.Contains("PlayerTile(Clone): bob", screen);
            Assert.Contains("Player (male)/Canvas/PlayerNameText: bob", screen);
            // Four seconds is long enough that even the entered banner no longer names bob.
            Play("remote leave bob", "wait 4");
            Assert.DoesNotContain("bob", Screen());
        }

        [Fact]
        public void LauncherTravelsToNeoTokyoAndGoingHomeFromThereReturnsToItsPortal()
        {
            LogInAndEnterHub();
            // Fast travel from the golf portal straight to NeoTokyo's: the first is left before the second is entered.
            Play("pick UI/FastTravelDropdown 3", "wait 3");
            Assert.Contains("Press 'E' to play Golf?", Screen());
            Play("pick UI/FastTravelDropdown 5", "wait 3");
            Assert.Contains("Hub/LauncherUI/InteractionText: Press 'E' to go to NeoTokyo Bytes Bar", Screen());
            Play("key E", "wait 3");
            Assert.Contains("Scene: NeoTokyoRoom", Screen());
            // The launcher stores -3 in ActiveGame for this room; the golf practice test expects 0
            // there.
            Assert.Equal(-3, PlayerPrefs.GetInt("ActiveGame"));
            Play("key Escape");
            Assert.Contains("Room/LauncherUI/GoHomeUI/YesButton/Text: Go home", Screen());
            Play("click Room/LauncherUI/GoHomeUI/YesButton");
            // Going home reloads the hub, so the test waits for the spawn flag before reading the
            // screen a second later.
            Assert.True(EngineLoop.RunUntil(() => HubMultiplayerManager.playerSpawned, 10));
            Play("wait 1");
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
            // A return from NeoTokyo spawns the player at (30, 0, 30), while a fresh entry spawns
            // at the origin.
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
            // A download the server fails leaves the launcher free: the portal prompts again, and the next try plays.
            var bundle = Host.Game.Backend.Files["bundles/golf0"];
            Host.Game.Backend.Files.Remove("bundles/golf0");
            Play("click Hub/LauncherUI/AllGolfUI/GolfPracticeButton", "wait 2");
            Host.Game.Backend.Files["bundles/golf0"] = bundle;
            Play($"leave {Launcher}Golf/AllGolfLauncherTrigger", $"enter {Launcher}Golf/AllGolfLauncherTrigger");
            Assert.Contains("Press 'E' to play Golf?", Screen());
            Play("key E", "click Hub/LauncherUI/AllGolfUI/GolfPracticeButton", "wait 5");
            Assert.Contains("Scene: TargetGolfMain", Screen());
            // The stored version is 1 only after a successful download of the golf bundle.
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
            // The gate panel sets this flag, and the flag stays set until the close button clears
            // it.
            Assert.True(LauncherManager.instance.IsPanelActive);
            Assert.Contains("Scene: MetaverseHubBuilding", Screen());
            Assert.Contains("Hub/LauncherUI/GoWardrobeUI/Message: The wardrobe is open to holders of an NFT avatar.", Screen());
            Play("click Hub/LauncherUI/GoWardrobeUI/CloseButton");
            Assert.False(LauncherManager.instance.IsPanelActive);
            Assert.DoesNotContain("GoWardrobeUI", Screen());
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
            // A precision of 1 compares to one decimal place, so after two seconds the door must
            // have swung to 90 degrees.
            Assert.Equal(90f, GameObject.Find("Hub/Door").transform.localEulerAngles.y, 1);
            Assert.Equal(Door.DoorState.Open, GameObject.Find("Hub/Door").GetComponent<Door>().CurrentDoorState);

            // The hub's other things: E on the bench; the crate held, then dropped; the scooter ridden until the player leaves it.
            var player = GameObject.Find("Player Holder (male)/Player (male)");
            var interactor = player.GetComponent<Interactor>();
            Play("enter Hub/Bench");
            Assert.Contains("InteractPrompt/Text: 'E' TO  SIT", Screen());
            Play("key E", "leave Hub/Bench", "enter Hub/Crate", "key E", "wait 1");
            var crate = GameObject.Find("Hub/Crate").GetComponent<RandomPickUp>();
            // The second E, at the crate, picks it up because the bench was left first.
            Assert.Same(crate, interactor.CurrentHeldObject);
            // The held crate's rigidbody is kinematic; after the drop physics takes it back, so
            // isKinematic is false.
            Assert.True(crate.PickuP_RB.isKinematic);
            Play("key E", "leave Hub/Crate");
            Assert.Null(interactor.CurrentHeldObject);
            Assert.False(crate.PickuP_RB.isKinematic);
            Play("enter Hub/Scooter", "key E", "wait 1");
            var scooter = GameObject.Find("Hub/Scooter");
            Assert.True(scooter.GetComponent<Vehicle2Wheel>().Running);
            // While riding, the player is parented to the scooter and carried to its seat at a
            // height of 0.5.
            Assert.Same(scooter.transform, player.transform.parent);
            Assert.Equal(new Vector3(-10f, 0.5f, -22f), player.transform.position);
            Play("leave Hub/Scooter", "wait 0.5");
            Assert.False(scooter.GetComponent<Vehicle2Wheel>().Running);
            // Leaving the scooter re-parents the player to the holder, 1.5 m along x from the seat
            // and back at ground height.
            Assert.Same(GameObject.Find("Player Holder (male)").transform, player.transform.parent);
            Assert.Equal(new Vector3(-8.5f, 0f, -22f), PlayerPosition);
            // Quick travel from its terminal; the jogger on its round; the minimap's map moved opposite the player's pin (40, -10) from its mask's centre.
            Play("enter Hub/QuickTravelTerminal", "key E");
            // The terminal frees the cursor so that the quick travel buttons can be clicked.
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Play("click UI/QuickTravel/PierButton", "wait 0.1");
            Assert.Equal(new Vector3(40f, 0f, -40f), PlayerPosition);
            var jogger = GameObject.Find("Hub/NPCs/Jogger").GetComponent<UnityEngine.AI.NavMeshAgent>();
            // The jogger has moved off (10, 0, -40), and its destination is one of the three
            // points of its round.
            Assert.NotEqual(new Vector3(10f, 0f, -40f), jogger.transform.position);
            Assert.Contains(jogger.destination, new[] { new Vector3(20f, 0f, -40f), new Vector3(20f, 0f, -50f), new Vector3(10f, 0f, -40f) });
            Assert.Equal(new Vector2(10f, 60f), ((RectTransform)GameObject.Find("UI/Minimap/Mask/Map").transform).anchoredPosition);

            // M opens the buildings list, and the profile bar (kept across scenes) takes the same key as Main Menu: home from the hub.
            Play("key M");
            Assert.Contains("UI/BuildingsList/BuildingsListUI/Title: Buildings", Screen());
            // Three seconds give the Home scene time to load after the key.
            Play("wait 3");
            Assert.Contains("Scene: Home", Screen());
        }
    }
}
