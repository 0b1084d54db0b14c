using System.Linq;
using Firebase.Firestore;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ProgressTests : TestGame
    {
        public ProgressTests() => ShowNotices = true;

        const string Panel = "PersistentUI/Canvas/QuestPanel";

        /// <summary>The document at collection/document/... as the store holds it now.</summary>
        static DocumentSnapshot Doc(params string[] path)
        {
            var doc = FirebaseManager.Instance.FirebaseDb.Collection(path[0]).Document(path[1]);
            for (int i = 2; i < path.Length; i += 2) doc = doc.Collection(path[i]).Document(path[i + 1]);
            return Wait(doc.GetSnapshotAsync());
        }
        static T Wait<T>(System.Threading.Tasks.Task<T> task) { Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10)); return task.Result; }

        /// <summary>Runs frames until cond holds, for awaits on real time (Task.Delay).</summary>
        static bool RealTime(System.Func<bool> cond) => System.Threading.SpinWait.SpinUntil(() => { EngineLoop.Step(); return cond(); }, 5000);

        [Fact]
        public void AQuestCompletedInAGameIsClaimedForItsXP()
        {
            SignUpAndLogIn("ann");
            Assert.True(EngineLoop.RunUntil(() => QuestManager.instance.quests.Count == 2, 10));
            // The player has been to the hub and back Home (the profile bar's Main Menu): still signed in there.
            EnterHub();
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3");
            Assert.Contains("Scene: Home", Screen());
            Assert.NotNull(AuthManager.Instance.User);
            Play("wait 1", "click UI/MainCanvas/HomeMenu/QuestsButton", "wait 1");
            var screen = Screen();
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/QuestTitle: Arcade Champion", screen);
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/StatusText: Not Started:", screen);
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/RewardDescription: 5000 XP", screen);
            // The arcade card's Play Now (its SELECT button's call) opens the pool hall with pool active.
            QuestUIManager.instance.allQuestCards[1].SelectQuestCard();
            Play("click " + Panel + "/PlayNowButton", "wait 5");
            Assert.Contains("Scene: Pool Hall Interior", Screen());
            // The player arrives at the quest's portal (pool practice), whose launch starts the pool game.
            var portal = "Room/LauncherManager/Triggers/Pool/PoolPracticeTrigger";
            Assert.Equal(GameObject.Find(portal + "/SpawnPos").transform.position, GameObject.Find("Player Holder (male)/Player (male)").transform.position);
            Play("enter " + portal, "key E", "wait 3");
            Assert.Contains("Scene: AightBallPool", Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("ActiveGame"));
            // Three arcade wins there (the pool game's calls) complete the arcade quest, which is saved.
            for (int i = 0; i < 3; i++) QuestManager.instance.UpdateArcadeWinsQuestProgression();
            Play("wait 2");
            Assert.Contains("QuestNotifier(Clone)/Quest Progress: Progress: 100.00%", Screen());
            var uid = AuthManager.Instance.User.UserId;
            Assert.True(Doc("QuestSaves", uid, "QuestSaveData", "Arcade Champion").ConvertTo<QuestData>().IsCompleted);
            // On the quest panel (as the rooms' menu opens it) the quest waits for its claim; claiming pays 5000 XP.
            GameObject.Find("PersistentUI/Canvas").transform.Find("QuestPanel").gameObject.SetActive(true);
            Play("wait 1");
            QuestUIManager.instance.allQuestCards[1].SelectQuestCard();
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/StatusText: Reward Waiting!", Screen());
            int xp = AccountProfile.instance.PlayerStats.PlayerXP;
            Play("click " + Panel + "/ClaimButton", "wait 2");
            Assert.Contains("Reward Received: XP Successfully Claimed!", Screen());
            Assert.True(Doc("QuestSaves", uid, "QuestSaveData", "Arcade Champion").ConvertTo<QuestData>().IsClaimCompleted);
            // The XP comes a real second later (Task.Delay): from level 1, 1000 and 2000 of it pass two levels, 2000 remain.
            var stats = AccountProfile.instance.PlayerStats;
            Assert.Equal((0, 1), (xp, stats.PlayerLevel));
            Assert.True(RealTime(() => stats.PlayerLevel == 3));
            Assert.Equal(2000, stats.PlayerXP);
        }

        [Fact]
        public void LeaderboardsRankThePlayersByTheChosenBoard()
        {
            SignUpAndLogIn("ann");
            // Ann earns XP (AddStats' entries on her boards) and a game's end saves them; a rival holds an all-time score only.
            var board = LeaderboardManager.Instance;
            foreach (var period in new[] { board.GlobalAllTimeLeaderboardData, board.GlobalMonthlyLeaderboardData, board.GlobalWeeklyLeaderboardData }) period.AddToXPLeaderboard(300);
            board.SaveGlobalLeaderboardDatas();
            var db = FirebaseManager.Instance.FirebaseDb;
            var rival = "rival" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            Wait(db.Collection("users").Document(rival).Collection("Profile").Document("ProfileData").SetAsync(new System.Collections.Generic.Dictionary<string, object> { ["userName"] = rival }).ContinueWith(_ => 0));
            Wait(db.Collection("DorvemexGlobalLeaderBoards").Document(rival).Collection("Leaderboards").Document("AllTimeLeaderboard")
                .SetAsync(new System.Collections.Generic.Dictionary<string, object> { ["ExperiencePoints"] = 900000 }).ContinueWith(_ => 0));
            // Opening the boards fetches every player's (the collection-group query) first, as the rooms' menu does.
            Play("click UI/MainCanvas/HomeMenu/LeaderboardsButton", "wait 1");
            var tiles = "PersistentUI/Canvas/LeaderboardsPanel/NFT Scroll View/Content/LeaderboardTile(Clone)/";
            var screen = Screen();
            Assert.True(screen.IndexOf(tiles + "name: " + rival) >= 0 && screen.IndexOf(tiles + "name: " + rival) < screen.IndexOf(tiles + "name: ann"));
            Assert.Contains(tiles + "score: 900000", screen);
            Play("pick PersistentUI/Canvas/LeaderboardsPanel/TimeframeDropdown 2", "wait 1");
            screen = Screen();
            Assert.DoesNotContain(rival, screen);
            Assert.Contains(tiles + "name: ann", screen);
        }

        [Fact]
        public void SettingsAreStoredAsThePlayerChangesThem()
        {
            SignUpAndLogIn("ann");
            Assert.False(AudioManager.instance.IsMuted);
            var page = "PersistentUI/Canvas/SettingsPanel/";
            Play("click UI/MainCanvas/HomeMenu/SettingsButton", "wait 1");
            Assert.Contains(page + "UnitsButton/Text: Metric", Screen());
            Play("click " + page + "UnitsButton", "click " + page + "CameraButton", "pick " + page + "QualityDropdown 0",
                "pick " + page + "ServerDropdown 3", "click " + page + "Audio/SoundSwitch", "click " + page + "Audio/SoundSwitch", "slide " + page + "Audio/Music Volume/Slider Music 0.2", "wait 1");
            Assert.Contains(page + "UnitsButton/Text: Imperial", Screen());
            Assert.Equal("yds", PlayerPrefs.GetString("measurementUnit"));
            Assert.Equal(1, PlayerPrefs.GetInt("is3DCamera"));
            Assert.Equal(1, PlayerPrefs.GetInt("qualitySettingsValue"));
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal("eu", PlayerPrefs.GetString("Server Region"));
            Assert.Equal("eu", Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion);
            // A fresh install starts unmuted ("MusicOn" 0); the switch mutes and unmutes, and the slider then sets the music volume.
            Assert.Equal(0, PlayerPrefs.GetInt("MusicOn"));
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVol"));
            Assert.Equal(0.2f, AudioManager.instance.BackgroundMusic.volume);
            // The resolution steps through the screen's list and the display mode toggles; both are kept when the page opens again.
            Play("click " + page + "NextResolution", "click " + page + "DisplayModeButton", "click " + page + "AimBarButton", "click " + page + "CloseButton",
                "click UI/MainCanvas/HomeMenu/SettingsButton", "wait 1");
            Assert.Contains(page + "Resolution: 1600 x 900", Screen());
            Assert.Contains(page + "DisplayModeButton/Text: Fullscreen", Screen());
            Assert.Equal((1600, 900, true), (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen));
            Assert.Equal((1, 1), (PlayerPrefs.GetInt("positionInResolutionList"), PlayerPrefs.GetInt("isFullScreen")));
            // The next start reads the sound switch as saved: sound on, at the music volume set.
            Restart();
            Play("wait 6");
            Assert.Equal((false, 0.2f), (AudioManager.instance.IsMuted, AudioManager.instance.BackgroundMusic.volume));
            // The aim bar turned on shows on, and its button turns it off.
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance && AccountProfile.instance.IsInit, 30), "the session wasn't restored");
            Play("wait 3", "click UI/MainCanvas/HomeMenu/SettingsButton", "wait 1");
            Assert.Contains(page + "AimBarButton/Text: On", Screen());
            Play("click " + page + "AimBarButton");
            Assert.Equal(0, PlayerPrefs.GetInt("isAimBarEnabled"));
        }

        [Fact]
        public void ABugReportNeedsTwentyCharactersAndCarriesTheUserAndTheLog()
        {
            SignUpAndLogIn("ann");
            var panel = "PersistentUI/Canvas/BugReport/BugReportPanel/";
            var sent = Unity.Services.UserReporting.UserReportingService.Instance.SentReports;
            int before = sent.Count;
            Play("key B", "type " + panel + "Description too short", "click " + panel + "SendButton");
            Assert.Contains(panel + "Warning: PLEASE PROVIDE A MORE DETAILED DESCRIPTION (MINIMUM 20 CHARACTERS)", Screen());
            Play("type " + panel + "Description The ball went through the table", "click " + panel + "SendButton", "wait 1");
            Assert.Contains(panel + "SentSuccessful/Text", Screen());
            var report = sent.Last();
            Assert.Equal(before + 1, sent.Count);
            Assert.Equal("Bug Report - User: ann", report.Summary);
            Assert.Contains("User ID: " + AuthManager.Instance.User.UserId + "; Description: The ball went through the table", report.Description);
            Assert.Contains("profile", System.Text.Encoding.UTF8.GetString(report.Attachments.Single().Data), System.StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ResultsAreNumberedAndExportedByAnAdminBuild()
        {
            Boot();
            Play("wait 6", "click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 2");
            var db = DatabaseManager.instance;
            int count = Wait(FirebaseManager.Instance.FirebaseDb.Collection("DataCollectionArcadeMachine").GetSnapshotAsync()).Count;
            foreach (var score in new[] { 40, 75 })
            {
                db.StartCoroutine(db.SaveResult("ArcadeMachine", arcadeMachineResult: new ArcadeMachineResult { GameModeName = "Blocks", Score = score, PlayerLevel = 3 }));
                Play("wait 1");
            }
            Assert.Equal(40, Doc("DataCollectionArcadeMachine", "Result " + (count + 1)).ConvertTo<ArcadeMachineResult>().Score);
            Assert.Equal(75, Doc("DataCollectionArcadeMachine", "Result " + (count + 2)).ConvertTo<ArcadeMachineResult>().Score);
            // An admin build (createExcelFiles) writes the collected results when Firebase is up.
            Host.Scenes.CreateExcelFiles = true;
            var file = System.IO.Path.Combine(UserFolder, "data", "Data_ArcadeMachine.csv");
            try { Boot(); Assert.True(RealTime(() => System.IO.File.Exists(file))); }
            finally { Host.Scenes.CreateExcelFiles = false; }
            var csv = System.IO.File.ReadAllLines(file);
            Assert.Equal("Game Mode Name;Score;Player Level;Total Wagered Games;Total RALVOTIX Wagered;Total RALVOTIX Won", csv[0]);
            Assert.Contains("Blocks;75;3;0;0;0", csv);
        }

        [Fact]
        public void AnAvatarsSkillBoostIsClaimedFromItsPopupOnHomeOnce()
        {
            // The player wears the game's non-NFT avatar (a default one); an avatar NFT with 3 skill-boost points arrives in
            // their wallet, the profile lists it at the next login, and the popup shows at the next load of Home (from the hub).
            var email = SignUpAndLogIn("ann");
            // "Never show again" ticked on the Heretic Course's control map (4) before hides that map only.
            PlayerPrefs.SetInt("NeverShowAgain4", 1);
            void LogInAgain()
            {
                Play("click UI/MainCanvas/HomeMenu/ProfileButton", "click UI/MainCanvas/HomeMenu/ProfilePanel/MainPanel/LogOutButton", "wait 1",
                    "click AuthManager/LogInScreen/SignInButton", "type AuthManager/SignInScreen/Email " + email,
                    "type AuthManager/SignInScreen/Password Secret123x", "click AuthManager/SignInScreen/LoginButton");
                Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load again");
            }
            Play("receive RALVOTIX_AVATARS {\"name\":\"Neon Fox\",\"skill_boost\":3,\"nft_type\":\"Avatar\",\"isdefault\":false,\"image_url\":\"\"}");
            LogInAgain();
            EnterHub();
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3");
            Assert.True((bool)InventoryManager.Instance.CurrentAvatar.metadata["isdefault"]);
            var popup = "PersistentUI/Canvas/NotificationManager/Notification(Clone)/Panel/";
            var screen = Screen();
            Assert.Contains(popup + "PopupTitleText: Skill Boost", screen);
            Assert.Contains("PopupText:    Your Neon Fox Avatar has 3 points within their 'Skill Boost' Utility.", screen);
            // Another visit to the hub before OK leaves a second popup for the same boost; its OK, after the first's, closes it.
            EnterHub();
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3");
            // OK turns the boost into skill points and clears it on that avatar's NFT, so the next login finds none to grant.
            int points = AccountProfile.instance.PlayerStats.SkillPoints;
            Play("click PersistentUI/Canvas/NotificationManager/Notification(Clone)/OkButton");
            Assert.Equal(points + 3, AccountProfile.instance.PlayerStats.SkillPoints);
            var wallet = Host.Game.Backend.FindAccount(AuthManager.Instance.User.UserId).Wallet;
            Assert.True(RealTime(() => Host.Game.Backend.NftsOf(wallet).Single(n => n.Name == "Neon Fox").Metadata.Contains("\"skill_boost\":0")));
            Play("click PersistentUI/Canvas/NotificationManager/Notification(Clone)#2/OkButton");
            Assert.True(RealTime(() => !Screen().Contains("Notification(Clone)")));
            Assert.Equal(points + 3, AccountProfile.instance.PlayerStats.SkillPoints);
            LogInAgain();
            Assert.Null(UtilityManager.instance.ReturnAvatarWithSkillBoost());
            Assert.Equal(points + 3, AccountProfile.instance.PlayerStats.SkillPoints);
        }
    }
}
