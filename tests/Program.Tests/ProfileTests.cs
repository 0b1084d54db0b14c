/*
 * These tests drive the game through sign-up, login and logout to check how the player's profile
 * is created, loaded and saved, and how the inventory equips its NFTs. The `email`, `uid` and
 * `wallet` fields are set by `SignUpThenLogOut` and read later by `LogInAgain` and `ProfileDoc`,
 * so a test calls that helper (or sets the fields itself) before using them. Progress is checked
 * in two ways: in the Firestore documents under `users/{uid}/Profile`, and in the on-screen text
 * returned by `Screen()`.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ProfileTests : TestGame
    {
        /// <summary>
        /// Shared by the helpers within one test: `email` lets `LogInAgain` sign back in, `uid`
        /// locates the Firestore documents, and `wallet` finds the account's NFTs on the backend.
        /// </summary>
        string email, uid, wallet;

        /// <summary>
        /// Builds one compact JSON item for a `receive` command; the stat defaults are 5, 6 and 7,
        /// so a test passes its own values when it needs to recognize a cue on screen, as Blue
        /// Cue's strength of 8 is.
        /// </summary>
        static string Item(string name, int strength = 5, int accuracy = 6, int control = 7) =>
            new JObject { ["name"] = name, ["strength"] = strength, ["accuracy"] = accuracy, ["control"] = control }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>Signs up and logs in, so the backend account and its wallet exist; the NFTs (`receive` commands' arguments,
        /// made once the game has booted) arrive, then the player logs out for the test to set up.</summary>
        void SignUpThenLogOut(System.Func<string[]> nfts = null)
        {
            email = SignUpAndLogIn("ann");
            uid = AuthManager.Instance.User.UserId;
            wallet = Game.Backend.FindAccount(uid).Wallet;
            // With no factory, no NFTs are received.
            foreach (var nft in nfts?.Invoke() ?? new string[0]) Play("receive " + nft);
            AuthManager.Instance.LogOut();
            EngineLoop.Run(1);
        }

        /// <summary>
        /// Signs in through the UI with the stored email, then gives the profile up to 30 seconds
        /// to report `IsInit`; if it doesn't, the test fails.
        /// </summary>
        void LogInAgain()
        {
            Play("click AuthManager/LogInScreen/SignInButton", $"type AuthManager/SignInScreen/Email {email}",
                "type AuthManager/SignInScreen/Password Secret123x", "click AuthManager/SignInScreen/LoginButton");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load");
        }

        /// <summary>
        /// Reads one profile document synchronously. Firestore returns whole numbers as `long`,
        /// which is why the assertions compare against `1L`, `1000L` and so on.
        /// </summary>
        Dictionary<string, object> ProfileDoc(string name) => EngineLoop.Await(FirebaseManager.Instance.FirebaseDb.Collection("users").Document(uid)
            .Collection("Profile").Document(name).GetSnapshotAsync()).ToDictionary();

        [Fact]
        public void LoginCreatesTheProfileThenLoadsTheNftsAndPhoto()
        {
            // The cue carries an image URL, the chip has only a name, and the club uses the
            // default stats.
            SignUpThenLogOut(() => new[] { $"CUES {Game.Backend.BaseUrl}img/cue.png {Item("Red Cue")}", "CHIPS {\"name\":\"XP Chip\"}", "GOLFCLUBS " + Item("Driver") });
            // The first login already wrote these starting values, before any of the changes
            // below.
            Assert.Equal(1L, ProfileDoc("PlayerStats")["PlayerLevel"]);
            Assert.Equal(1000L, ProfileDoc("PlayerStats")["LevelUpXP"]);
            Assert.Equal(0L, ProfileDoc("attributes")["strength"]);
            Assert.Equal(true, ProfileDoc("PlayerData")["UsingSolriLiaPFP"]);

            // The cue's image is served only now, so it can load only on the next login; its width
            // of 64 is checked below.
            Game.Backend.Files["img/cue.png"] = new Texture2D(64, 32).EncodeToPNG();
            var photos = FirebaseManager.Instance.FirebaseStorage.GetReferenceFromUrl(BlockchainApi.instance.BlockchainData.UserPhotosPath);
            // The photo goes under `{uid}.jpeg`; its width of 40 shows later that `ProfilePic`
            // came from this upload.
            photos.Child(uid + ".jpeg").PutBytesAsync(new Texture2D(40, 20).EncodeToPNG(), new Firebase.Storage.MetadataChange());
            // The merge overwrites only `PlayerXP`, leaving the level and threshold written at the
            // first login; 1500 is above the level-1 threshold of 1000.
            FirebaseManager.Instance.FirebaseDb.Collection("users").Document(uid).Collection("Profile").Document("PlayerStats")
                .SetAsync(new Dictionary<string, object> { ["PlayerXP"] = 1500 }, SetOptions.MergeAll);
            LogInAgain();
            Assert.Equal(0L, ProfileDoc("PlayerStats")["PlayerXP"]); // XP stored above the level's threshold is dropped

            var inventory = InventoryManager.Instance;
            Assert.Equal("Red Cue", Assert.Single(inventory.AllCueNFTs).title);
            Assert.Equal(64, inventory.AllCueNFTs[0].thumbnail.width);
            Assert.Equal("XP Chip", Assert.Single(inventory.AllChipNFTs).title);
            Assert.Equal("Driver", Assert.Single(inventory.AllClubNFTs).title);
            Assert.Equal("Red Cue", inventory.CurrentNFTCue.title);
            Assert.Equal(40, AccountProfile.instance.ProfilePic.texture.width);
            Assert.Contains("/LevelText: Level:   1", Screen());
        }

        [Fact]
        public void ProfilePictureIsTheAvatarsImageWhenChosen()
        {
            SignUpThenLogOut();
            LogInAgain();
            // Per the test's name, `false` selects the avatar as the source of the profile
            // picture.
            SettingsSetter.instance.SetCurrentPFPType(false);
            // The doubled braces in the interpolated string produce literal JSON braces.
            Play($"receive RALVOTIX_HIGH_ROLLERS {{\"name\":\"High Roller 7\",\"isdefault\":false,\"image_url\":\"{Game.Backend.BaseUrl}img/avatar.png\"}}");
            AuthManager.Instance.LogOut();
            EngineLoop.Run(1);
            // The avatar image is served only between the logout and the next login.
            Game.Backend.Files["img/avatar.png"] = new Texture2D(128, 64).EncodeToPNG();
            LogInAgain();
            Assert.Equal("High Roller 7", InventoryManager.Instance.CurrentAvatar.title);
            Assert.Equal(16, AccountProfile.instance.ProfilePic.texture.width);
        }

        [Fact]
        public void XpLevelsUpAndSkillPointsBuyAttributes()
        {
            email = SignUpAndLogIn("ann");
            uid = AuthManager.Instance.User.UserId;
            // After a visit to the hub and back Home (the profile bar's Main Menu), the progress is still saved.
            EnterHub();
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3");
            // At level 1 with a threshold of 1000, 1500 XP reaches level 2 with 500 left over, a
            // new threshold of 2000 and one skill point, as asserted below.
            AccountProfile.instance.AddStats(1500);
            Play("wait 4");
            Assert.Contains("/LevelText: Level:   2", Screen());
            Assert.Contains("/levelUpMessage: Congratulations! You've reached Level 2!", Screen());
            var stats = ProfileDoc("PlayerStats");
            Assert.Equal((2L, 500L, 2000L, 1L), (stats["PlayerLevel"], stats["PlayerXP"], stats["LevelUpXP"], stats["SkillPoints"]));

            const string panel = "UI/MainCanvas/HomeMenu/ProfilePanel";
            Play("click UI/MainCanvas/HomeMenu/ProfileButton");
            Assert.Contains($"{panel}/SkillPoints: 1", Screen());
            // With only one point, the second click does nothing, so strength ends at 1 and no
            // points are left.
            Play($"click {panel}/Strength/AddButton", $"click {panel}/Strength/AddButton");
            Assert.Contains($"{panel}/SkillPoints: 0", Screen());
            Assert.Contains($"{panel}/Strength/Slider/CurrentValueText: 1", Screen());
            Assert.Equal(1L, ProfileDoc("attributes")["strength"]);
            // Decreasing the attribute refunds the point.
            Play($"click {panel}/Strength/DecreaseButton");
            Assert.Contains($"{panel}/SkillPoints: 1", Screen());
            Assert.Contains($"{panel}/Strength/Slider/CurrentValueText: 0", Screen());
            // Spent again, then kept at the next login.
            Play($"click {panel}/Strength/AddButton", $"click {panel}/MainPanel/LogOutButton", "wait 1");
            LogInAgain();
            Play("click UI/MainCanvas/HomeMenu/ProfileButton");
            Assert.Contains("/LevelText: Level:   2", Screen());
            Assert.Contains($"{panel}/SkillPoints: 0", Screen());
            Assert.Contains($"{panel}/Strength/Slider/CurrentValueText: 1", Screen());
        }

        /// <summary>
        /// Each row's threshold is its level times 1000. Row one: 3500 XP pays 1000 to reach level
        /// 2, then 2000 to reach level 3, leaving 500. Row two: 8500 plus 1000 would pass 9000, so
        /// the XP is held at 9000.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 0f, 3500, 3, 500, 2, "You've reached Level 3!")]       // one award passes two levels, the rest carries over
        [InlineData(9, 8500, 0f, 1000, 9, 9000, 0, "enough XP to reach Level 10")] // level 10 needs $10 wagered: XP waits at the threshold
        [InlineData(9, 8500, 10f, 1000, 10, 500, 1, "You've reached Level 10!")]   // $10 wagered opens it
        [InlineData(8, 0, 0f, 17500, 9, 9000, 1, "enough XP to reach Level 10")]   // passes 8, then stops at the gate of level 10
        [InlineData(19, 0, 10f, 19500, 19, 19000, 0, "wager a total of $50")]      // level 20 needs $50
        public void LevelUpsAreGatedByTheWageredAmount(int level, int xp, float wagered, int award, int newLevel, int newXp, int points, string message)
        {
            SignUpAndLogIn("ann");
            var stats = AccountProfile.instance.PlayerStats;
            stats.PlayerLevel = level;
            // Called after the level is set so the threshold matches that level; XP is set
            // afterwards.
            AccountProfile.instance.SetLevelUpXP();
            stats.PlayerXP = xp;
            stats.TotalRALVOTIXWagered = wagered;
            // Fixes the token price at 1, so each row's wagered figure reads as the dollars named
            // in that row's comment.
            BlockchainApi.instance.ActiveTokenDataPrice = 1m;
            AccountProfile.instance.AddStats(award);
            // Leaves time for the level-up messages to appear on screen.
            Play("wait 3.5");
            Assert.Equal((newLevel, newXp, points), (stats.PlayerLevel, stats.PlayerXP, stats.SkillPoints));
            Assert.Contains(message, Screen());
        }

        [Fact]
        public void AttributesStopAtTheirLimits()
        {
            SignUpAndLogIn("ann");
            const string panel = "UI/MainCanvas/HomeMenu/ProfilePanel";
            var profile = AccountProfile.instance;
            profile.PlayerStats.SkillPoints = 1;
            // Strength starts at its maximum of 100 and accuracy at 0, so neither click changes
            // anything and the one skill point is neither spent nor refunded.
            profile.Playeratrrib.strength = 100;
            Play("click UI/MainCanvas/HomeMenu/ProfileButton", $"click {panel}/Strength/AddButton", $"click {panel}/Accuracy/DecreaseButton");
            Assert.Equal((100, 0, 1), (profile.Playeratrrib.strength, profile.Playeratrrib.Accuracy, profile.PlayerStats.SkillPoints));
            Assert.Contains($"{panel}/Strength/Slider/CurrentValueText: MAX", Screen());
        }

        [Fact]
        public void InventoryEquipsTheClickedCueAndKeepsItAtTheNextLogin()
        {
            SignUpThenLogOut(() => new[] { "CUES " + Item("Red Cue"), "CUES " + Item("Blue Cue", 8, 9, 10), "GOLFCLUBS " + Item("Driver"), "CHIPS {\"name\":\"XP Chip\"}" });
            // The backend's ID for Blue Cue is what the saved selection must hold after it is
            // equipped.
            var blue = Game.Backend.NftsOf(wallet).Single(n => n.Name == "Blue Cue").Id;
            LogInAgain();
            Play("click UI/MainCanvas/HomeMenu/InventoryButton");
            var tiles = GameObject.Find("UI/MainCanvas/HomeMenu/InventoryPanel/NFT Scroll View/Content").transform;
            const string tile = "UI/MainCanvas/HomeMenu/InventoryPanel/NFT Scroll View/Content/CueTile(Clone)/Button";
            // With no saved selection, the first cue, Red Cue, is the one marked Equipped.
            Assert.Contains($"{tile}/Selected/Text: Equipped\n{tile}/Name: Red Cue", Screen());

            // Every tile has the same path, so the second tile (Blue Cue) is clicked through its
            // object; a lookup by path would find only the first.
            GameConsole.Click(tiles.GetChild(1).Find("Button").gameObject);
            Play("wait 1");
            Assert.Contains($"{tile}/Selected/Text: Equipped\n{tile}/Name: Blue Cue\n{tile}/strength/Slider/CurrentValueText: 8", Screen());
            // Splitting on "Equipped" gives two parts only when exactly one tile shows it.
            Assert.Equal(2, Screen().Split("Equipped").Length);
            Assert.Equal((1, blue), (PlayerPrefs.GetInt("cueselected"), PlayerPrefs.GetString("cueselectedID")));
            // Category 1 lists the golf clubs and category 2 lists the chips.
            Play("pick UI/MainCanvas/HomeMenu/InventoryPanel/Category 1", "wait 1");
            Assert.Contains("ClubTile(Clone)/Button/Name: Driver", Screen());
            Play("pick UI/MainCanvas/HomeMenu/InventoryPanel/Category 2", "wait 1");
            Assert.Contains("CardTile(Clone)/Button/Name: XP Chip", Screen());

            AuthManager.Instance.LogOut();
            EngineLoop.Run(1);
            LogInAgain();
            Assert.Equal("Blue Cue", InventoryManager.Instance.CurrentNFTCue.title);
        }

        [Fact]
        public void SavedCueSelectionIsFoundByIdElseTheFirstCue()
        {
            SignUpThenLogOut(() => new[] { "CUES " + Item("Red Cue"), "CUES " + Item("Blue Cue") });
            var blue = Game.Backend.NftsOf(wallet).Single(n => n.Name == "Blue Cue").Id;
            LogInAgain();
            var inventory = InventoryManager.Instance;
            // The ID takes priority over the index: Blue Cue's ID wins even with index 0. An
            // unknown ID, an empty ID with an out-of-range index of 5, and "Default" all fall back
            // to the first cue, Red Cue.
            foreach (var (index, id, expected) in new[] { (0, blue, "Blue Cue"), (1, "sold", "Red Cue"), (5, "", "Red Cue"), (1, "Default", "Red Cue") })
            {
                PlayerPrefs.SetInt("cueselected", index);
                PlayerPrefs.SetString("cueselectedID", id);
                inventory.GetSelectedInventory();
                Assert.Equal(expected, inventory.CurrentNFTCue.title);
                // The resolved index is written back to the saved `cueselected` setting.
                Assert.Equal(inventory.CurrentCueSelected, PlayerPrefs.GetInt("cueselected"));
            }
        }
    }
}
