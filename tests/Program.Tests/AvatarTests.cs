/*
 * End-to-end tests of NFT avatars and of the game library. HighRoller builds the metadata of a
 * minted High Roller, GiveHighRollerAndLogInAgain credits it to the signed-in player's wallet and
 * logs in again so ownership is read afresh, and OpenWardrobe goes through the hub's wardrobe
 * portal. The wardrobe test then mints a default avatar with its apparel and checks the backend's
 * NFTs, saved files and editor state; the generator test mints a random High Roller as an admin.
 * The library test downloads, installs and launches a game, then launches it again after a new
 * boot.
 */
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AvatarTests : TestGame
    {
        /// <summary>
        /// Path prefix of the avatar editor's controls inside the customiser scene.
        /// </summary>
        const string Editor = "Canvas/Tabs/Menus/AvatarEditorMenu/";

        /// <summary>A High Roller avatar as the generator mints them: every trait, no clothing, not default.</summary>
        static JObject HighRoller()
        {
            var metadata = new JObject();
            // Every trait is set to "0" first, so the fields set after this overwrite only the
            // ones they name.
            foreach (var name in Scenes.AvatarTraits) metadata[name] = "0";
            metadata["name"] = "High Roller 1";
            metadata["gender"] = "Male";
            metadata["skin_type"] = "Skin Type 1";
            metadata["hair_colour"] = "Black";
            metadata["eye_colour"] = "805740FF";
            // Unlike the other fields, the eyebrow style is stored as a number, not a string.
            metadata["eyebrow_style"] = 1;
            metadata["background"] = "Blue";
            metadata["uid"] = System.Guid.NewGuid().ToString();
            metadata["isdefault"] = false;
            metadata["attributes"] = new JArray();
            return metadata;
        }

        /// <summary>Gives the signed-in player a High Roller NFT; the player logs out (the profile's Log Out) and in again.</summary>
        string GiveHighRollerAndLogInAgain(string email)
        {
            // Read before the log out, while the player is still signed in; the caller uses it to
            // look up NFTs on the backend.
            var wallet = BlockchainApi.instance.GetWalletAddress();
            // The metadata is written without indentation as part of the receive step; the player
            // then logs out through the profile panel and back in.
            Play("receive RALVOTIX_HIGH_ROLLERS " + HighRoller().ToString(Newtonsoft.Json.Formatting.None),
                "click UI/MainCanvas/HomeMenu/ProfileButton", "click UI/MainCanvas/HomeMenu/ProfilePanel/MainPanel/LogOutButton", "wait 1",
                "click AuthManager/LogInScreen/SignInButton", $"type AuthManager/SignInScreen/Email {email}",
                "type AuthManager/SignInScreen/Password Secret123x", "click AuthManager/SignInScreen/LoginButton");
            // Waiting for the profile is what lets ownership of the new NFT be read, as the caller
            // then checks.
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load again");
            return wallet;
        }

        /// <summary>From the home menu to the hub and through its Wardrobe portal, open to a player with a High Roller NFT.</summary>
        void OpenWardrobe()
        {
            EnterHub();
            // Stepping into the portal's trigger and pressing E opens the wardrobe.
            Play("enter Hub/LauncherManager/Triggers/Wardrobe/WardrobeLauncherTrigger", "key E");
        }

        [Fact]
        public void WardrobeMintsTheDefaultAvatarWithItsApparel()
        {
            var email = SignUpAndLogIn("ann");
            // A fresh account owns no High Roller, so the wardrobe is closed to it until one is
            // given.
            Assert.False(AvatarManager.instance.PlayerHasHighRollerNFT);
            var wallet = GiveHighRollerAndLogInAgain(email);
            Assert.True(AvatarManager.instance.PlayerHasHighRollerNFT);

            OpenWardrobe();
            // The slider at 0.5 and the one Next on background are checked below in the minted
            // metadata as 0.5 and Red.
            Play("wait 4", $"slide {Editor}Muscle/Slider 0.5", $"click {Editor}Background/Next", $"click {Editor}HairColour/Next", $"click {Editor}MintButton");
            // Minting goes through the backend in real time, so the wait is up to 60 real seconds;
            // Screen() is shown on failure.
            Assert.True(RunUntilReal(() => Screen().Contains("SUCCESSFULLY MINTED: Default Avatar"), 60), Screen());
            Assert.True(RunUntilReal(() => GameObject.Find("Canvas/BackButton").activeSelf, 10), "the wardrobe didn't come back");

            var nfts = Game.Backend.NftsOf(wallet);
            // The backend appends " (TEST)" to the name; Single fails if the default avatar was
            // minted zero or two times.
            var avatar = nfts.Single(n => n.Name == "Default Avatar (TEST)");
            Assert.True(avatar.IsDefault);
            var metadata = JObject.Parse(avatar.Metadata);
            Assert.Equal(0.5f, (float)metadata["muscle"]);
            Assert.Equal("Red", (string)metadata["background"]);
            // The image uploaded for the avatar is served under the backend's ipfs path.
            Assert.StartsWith(Game.Backend.BaseUrl + "ipfs/", (string)metadata["image_url"]);
            var clothes = nfts.Where(n => n.Name.StartsWith("Tracksuit")).ToList();
            // The three apparel NFTs come in this order, top first.
            Assert.Equal(new[] { "Tracksuit - Top", "Tracksuit - Pants", "Tracksuit - Shoes" }, clothes.Select(n => n.Name));
            // The avatar's upper clothing refers to the top's NFT by its uid.
            Assert.Equal(JObject.Parse(clothes[0].Metadata)["uid"], metadata["upper_clothing"]);
            // The mint also saves the avatar's picture and data under the persistent data path.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Default Avatar PFP", "Default Avatar.png")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Default Avatar Data", "Default Avatar.txt")));

            // The High Roller's load ran through its skin type to its tattoos.
            var character = AvatarManager.instance.cc_m.StoredCharacterData;
            // The High Roller's skin type "Skin Type 1" became that blendshape at full weight 1.
            Assert.Equal(1f, character.Blendshapes["Skin Type 1"]);
            // With every tattoo trait at "0", the overlay property was set to None.
            Assert.Contains(character.Properties, p => p.propertyName == "_Overlay" && p.stringValue == "None");
            // A tile's click selects what it shows; the default avatar's Edit opens the editor, where the gender button swaps creators.
            const string Avatars = "Canvas/Tabs/Menus/WardrobeMenu/Avatars/";
            Play($"click {Avatars}Default Avatar Tile(Clone)");
            // A click on the tile makes its avatar the current one, read back from the inventory's
            // metadata.
            Assert.Equal("Default Avatar", (string)InventoryManager.Instance.CurrentAvatar.metadata["name"]);
            Play($"click {Avatars}Default Avatar Tile(Clone)/Edit Button");
            Assert.True(GameObject.Find(Editor + "GenderButton").activeInHierarchy);
            Play($"click {Editor}GenderButton");
            Assert.True(GameObject.Find("Avatar Creator (Female)").activeSelf);
            Assert.True(GameObject.Find("CustomizableCharacters/F_Avaturn").activeSelf);
            // GameObject.Find returns null for inactive objects too, so this shows the male
            // creator is no longer active.
            Assert.Null(GameObject.Find("Avatar Creator (Male)"));

            // Back closes the editor, then leaves for the hub at the wardrobe's portal; the next opening shows the wardrobe's tab alone.
            Play("click Canvas/BackButton", "click Canvas/BackButton");
            Assert.True(EngineLoop.RunUntil(() => HubMultiplayerManager.playerSpawned, 10), "the hub player didn't spawn");
            Play("wait 1");
            // The player comes back at the wardrobe portal's position, not at the hub's origin.
            Assert.Equal(new Vector3(0f, 0f, 20f), GameObject.Find("Player Holder (male)/Player (male)").transform.position);
            Play("enter Hub/LauncherManager/Triggers/Wardrobe/WardrobeLauncherTrigger", "key E", "wait 4");
            var screen = Screen();
            Assert.Contains("Scene: AvatarCustomiser", screen);
            Assert.Contains("Canvas/Tabs/Menus/WardrobeMenu/Avatars/Default Avatar Tile(Clone)", screen);
            // Reopening the wardrobe shows only its own tab; the editor stays closed until Edit.
            Assert.DoesNotContain("AvatarEditorMenu", screen);
            // There the default avatar's Edit shows its stored values, and its hair colour steps on from them.
            Play($"click {Avatars}Default Avatar Tile(Clone)/Edit Button");
            // The editor starts from the default avatar's stored hair colour, Brown, and one Next
            // moves it to Blonde.
            Assert.Contains(Editor + "HairColour/TextOption: Brown", Screen());
            Play($"click {Editor}HairColour/Next");
            Assert.Contains(Editor + "HairColour/TextOption: Blonde", Screen());
        }
    
        [Fact]
        public void GeneratorMintsARandomHighRollerAndItsApparel()
        {
            // Signs up under the admin user name and keeps that wallet for the apparel check
            // below.
            SignUpAndLogIn("admin");
            var wallet = BlockchainApi.instance.GetWalletAddress();
            // The first T hides the generator's buttons, and the second brings them back before
            // Generate and Mint.
            Play("load AvatarGeneration", "wait 5", "key T", "wait 1");
            Assert.DoesNotContain("Canvas/Buttons", Screen());
            Play("key T", "wait 1", "click Canvas/Buttons/GenerateButton", "click Canvas/Buttons/MintButton");
            Assert.True(RunUntilReal(() => Screen().Contains("High Roller 1 SUCCESSFULLY MINTED!"), 30), Screen());

            // The High Roller is looked up on a fixed wallet address, not on the admin's own
            // wallet.
            var avatar = Game.Backend.NftsOf("0x0123456789abcdef0123456789abcdef01234567").Single(n => n.Name == "High Roller 1 (TEST)");
            Assert.False(avatar.IsDefault);
            var metadata = JObject.Parse(avatar.Metadata);
            // Of the five traits after the first 36, exactly one is non-zero.
            Assert.Equal(1, Scenes.AvatarTraits.Skip(36).Take(5).Count(u => (int)metadata[u] != 0));
            var clothes = Game.Backend.NftsOf(wallet);
            // The avatar's upper clothing must be one of the apparel NFTs minted to the admin's
            // wallet.
            Assert.Contains(clothes, n => JObject.Parse(n.Metadata)["uid"].ToString() == metadata["upper_clothing"].ToString());
            var counts = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "ApparelMintData", "ApparelMintData.txt")));
            // The saved mint counts record each apparel NFT exactly once, under its name plus "
            // MintCount".
            Assert.All(clothes, n => Assert.Equal(1, (int)counts[n.Name + " MintCount"]));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Avatar PFPs", "High Roller 1.png")));
            Assert.Contains("Canvas/avatarsGeneratedText: TOTAL MINTED: 1", Screen());
        }
    
        [Fact]
        public void LibraryGameDownloadsInstallsAndLaunches()
        {
            const string Library = "UI/Game Library/";
            Boot();
            // The library needs no login; its tile appears after a plain boot within ten real
            // seconds.
            Assert.True(RunUntilReal(() => Screen().Contains(Library + "GamesLibrary/List/Library Tile(Clone)/GameTitleText: Tiny Quest"), 10), Screen());
            Play($"click {Library}GamesLibrary/List/Library Tile(Clone)/StartButton", "wait 1");
            Assert.Contains(Library + "GameInfo/Listing/GameTitleText: Tiny Quest", Screen());

            // The download runs through the library's own download entry named after the game.
            Play($"click {Library}GamesLibrary/Download Tiny Quest/DownloadButton");
            Assert.True(RunUntilReal(() => Screen().Contains("Download complete, Install  Tiny Quest now?"), 10), Screen());
            Play($"click {Library}Installer/InstallPanel/YesButton");
            Assert.True(RunUntilReal(() => Screen().Contains(Library + "MyGames/List/Game Tile(Clone)/GameTitleText: Tiny Quest"), 10), Screen());
            // The install folder lies under the test's user folder, with a drive-like "C:" folder
            // as its first part.
            var installed = Path.Combine(UserFolder, "C:", "Program Files (x86)", "Tiny Quest", "bin");
            Assert.True(File.Exists(Path.Combine(installed, "tinyquest.sh")));
            // Once installed, the game no longer shows in the downloads list.
            Assert.DoesNotContain(Library + "Downloads/List/", Screen());
            // The player starts the game just installed from My Games, without a restart, and it runs.
            Play($"click {Library}MyGames/List/Game Tile(Clone)/StartButton");
            // The game leaves played.txt in its folder when it runs, so its appearance shows the
            // launch worked.
            Assert.True(RunUntilReal(() => File.Exists(Path.Combine(installed, "played.txt")), 10), "the game installed this session didn't run");
            File.Delete(Path.Combine(installed, "played.txt"));  // so the check after the restart sees a fresh run

            Boot();  // the next start finds the game installed and can launch it
            Assert.True(RunUntilReal(() => Screen().Contains(Library + "MyGames/List/Game Tile(Clone)/GameTitleText: Tiny Quest"), 10), Screen());
            Play($"click {Library}MyGames/List/Game Tile(Clone)/StartButton");
            // A new played.txt after the boot shows that the installed game was found and launched
            // again.
            Assert.True(RunUntilReal(() => File.Exists(Path.Combine(installed, "played.txt")), 10), "the game didn't run");
        }
    }
}
