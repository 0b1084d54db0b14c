/*
 * Builds the Home scene. It makes the camera and event system, the long-lived service singletons,
 * the "UI" canvas with MainCanvas/HomeMenu, the login canvas, the loading panel, the version and
 * exit prompts and the profile UI. It then makes a "PersistentUI" canvas kept across scenes and
 * hands "UI", the home menu and that canvas to each area's partial builder. Order matters: the
 * services must exist before the notifier is hooked to VersionController, and Background must
 * precede HomeMenu to keep its child index. The small helpers here (Label, Screen, Button, Show,
 * Input) are also used by the avatar builders.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Home: the persistent services, the login screens, the loading panel and the home menu
        /// ("UI/MainCanvas/HomeMenu", the second child of the first child of "UI").</summary>
        static void Home()
        {
            // The main camera is created first.
            Camera();
            EventSystem();
            // The services come first because the notifier wiring below looks up the
            // VersionController made there.
            HomeServices();
            var ui = Canvas("UI").transform;
            var main = Make("MainCanvas", ui);
            // Background is created before HomeMenu so that HomeMenu stays the second child of
            // MainCanvas.
            Make("Background", main.transform);
            var menu = Make("HomeMenu", main.transform).transform;
            HomeAuthUI();
            HomeLoadingPanel(ui);
            // The notifier's text and its two buttons are set by field name, and it starts hidden.
            var notifier = Make<VersionNotifier>("VersionNotifier", ui);
            Set(notifier, "notifyText", Make<Text>("Text", notifier.transform));
            Set(notifier, "updateButton", Make<Button>("UpdateButton", notifier.transform));
            Set(notifier, "quitButton", Make<Button>("QuitButton", notifier.transform));
            notifier.gameObject.SetActive(false);
            // The true argument includes inactive objects in the VersionController search.
            Set(Object.FindObjectOfType<VersionController>(true), "versionNotifier", notifier);
            // Escape asks whether to exit the game (a Fader panel, closed until then).
            var exit = Make<ExitGameListener>("ExitGameListener", ui);
            // The exit panel is a Fader under the listener, and its Yes and No buttons get no
            // click action here.
            var exitPanel = Make<Fader>("ExitPanel", exit.transform);
            Label("Text", exitPanel.transform, "Do you want to exit the game?");
            Set(exit, "YesButton", Button("YesButton", exitPanel.transform, null, "Yes"));
            Set(exit, "NoButton", Button("NoButton", exitPanel.transform, null, "No"));
            Set(exit, "ExitPanel", exitPanel);
            exitPanel.gameObject.SetActive(false);
            // PlayerProfileUI takes the XP bar from its own object as it wakes.
            Make<XpSlider>("PlayerProfileUI", ui).gameObject.AddComponent<PlayerProfileUI>();
            // A root object kept across scene loads, so its canvas and everything the areas put
            // under it survive.
            var persistent = Make("PersistentUI");
            Object.DontDestroyOnLoad(persistent);
            var canvas = Canvas("Canvas", persistent.transform).transform;
            // Areas are built in this order. Under the C# rules for partial void methods, an area
            // with no implementing body is simply skipped.
            HomeAccount(ui, menu, canvas);
            HomeProfile(ui, menu, canvas);
            HomeHub(ui, menu, canvas);
            HomeGolf(ui, menu, canvas);
            HomePool(ui, menu, canvas);
            HomeCasino(ui, menu, canvas);
            HomeProgress(ui, menu, canvas);
            HomeAvatar(ui, menu, canvas);
        }

        // Each area's Home objects, in the area's own file: ui is "UI", menu the home menu ("UI/MainCanvas/HomeMenu"),
        // canvas "PersistentUI/Canvas" (kept across scenes).
        static partial void HomeAccount(Transform ui, Transform menu, Transform canvas);
        static partial void HomeProfile(Transform ui, Transform menu, Transform canvas);
        static partial void HomeHub(Transform ui, Transform menu, Transform canvas);
        static partial void HomeGolf(Transform ui, Transform menu, Transform canvas);
        static partial void HomePool(Transform ui, Transform menu, Transform canvas);
        static partial void HomeCasino(Transform ui, Transform menu, Transform canvas);
        static partial void HomeProgress(Transform ui, Transform menu, Transform canvas);
        static partial void HomeAvatar(Transform ui, Transform menu, Transform canvas);

        /// <summary>
        /// Reads DataFolder/Firebase/&lt;name&gt;.json; for example, "test" reads
        /// Firebase/test.json. File.ReadAllText throws if the file is absent, which stops the scene
        /// build.
        /// </summary>
        static TextAsset FirebaseConfig(string name) => new TextAsset(File.ReadAllText(Path.Combine(Game.DataFolder, "Firebase", name + ".json")));

        /// <summary>The singletons that start the game and stay across scenes (DontDestroyOnLoad).</summary>
        static void HomeServices()
        {
            // The connection manager's URL field is set to the backend base URL.
            Set(Make<InternetConnectionManager>("InternetConnectionManager"), "URL", Game.Backend.BaseUrl);
            var firebase = Make<FirebaseManager>("FirebaseManager");
            // All three configurations are read at build time, so all three files must exist.
            firebase.productionJson = FirebaseConfig("production");
            firebase.testJson = FirebaseConfig("test");
            firebase.developmentJson = FirebaseConfig("development");
            Make<DatabaseManager>("DatabaseManager");
            Make<BlockchainApi>("BlockchainApi");
            Make<VersionController>("VersionController");
            Make<SettingsManager>("SettingsManager");
            Make<AccountProfile>("AccountProfile");
            Make<CoroutineHandler>("CoroutineHandler");
            Make<LinkManager>("LinkManager");
            Make<AddressableAvatarApparelLoader>("AddressableAvatarApparelLoader");
            Make<SettingsSetter>("SettingsSetter");
            var modes = Make<GameModeSettings>("GameModeSettings");
            // Four golf and four pool mode checkers, and two arcade machine checkers, each holding
            // default values.
            modes.GolfArcadeModeSettings = new[] { new GolfArcadedModechecker(), new GolfArcadedModechecker(), new GolfArcadedModechecker(), new GolfArcadedModechecker() };
            modes.PoolArcadeModeSettings = new[] { new PoolArcadedModechecker(), new PoolArcadedModechecker(), new PoolArcadedModechecker(), new PoolArcadedModechecker() };
            modes.ArcadeMachineModeSettings = new[] { new ArcadeMachineModechecker(), new ArcadeMachineModechecker() };
            Make<InventoryManager>("InventoryManager");
            // The avatar manager is filled with the same names and tables the avatar scenes use.
            HomeAvatarManager(Make<AvatarManager>("Avatar Manager"));
            Make<LeaderboardManager>("LeaderboardManager");
            Make<QuestManager>("QuestManager");
            Make<GameServerIntegrate>("GameServerIntegrate");
            Make<NftIntegrate>("NftIntegrate");
            Make<StakingIntegrate>("StakingIntegrate");
            Make<RewardManager>("RewardManager");
            Make<OpponentManager>("OpponentManager");
            Make<UtilityManager>("UtilityManager");
            Make<AudioManager>("AudioManager");
            Make<NotificationManager>("NotificationManager");
            Make<AnalyticsManager>("AnalyticsManager");
            // The version identifier gets its own child canvas with two empty labels.
            var version = Make<VersionIdentifier>("VersionIdentifier").transform;
            var versionBox = Make("Version Identifier", Canvas("Canvas", version).transform).transform;
            Label("VersionText", versionBox);
            Label("HubVersionText", versionBox);
            Make<PUNServerSelector>("ServerSelector");
        }

        /// <summary>The avatar metadata's names (AvatarTraits: isdefault at 56, which CreateNonNFTAvatar sets), the skins (the
        /// customiser's skin types, each with its body and head texture, for either gender) and tattoos (the customiser's and the
        /// generator's pickers), and the customiser's apparel and hair tables: item 0 is "no clothing", item 1 the default piece.</summary>
        static void HomeAvatarManager(AvatarManager avatars)
        {
            // The manager gets its own List copy of the 60 names, so isdefault sits at index 56 as
            // in the other scripts.
            Set(avatars, "metadataNames", new System.Collections.Generic.List<string>(AvatarTraits));
            Set(avatars, "ethnicities", new System.Collections.Generic.List<string>(Skins));
            // The same three texture names fill all four body and head lists, each as a separate
            // copy, so both genders use the same names.
            var skinTextures = new System.Collections.Generic.List<string> { "Skin_1", "Skin_2", "Skin_3" };
            foreach (var field in new[] { "ethnicityBodyObjects_M", "ethnicityBodyObjects_F", "ethnicityHeadObjects_M", "ethnicityHeadObjects_F" })
                Set(avatars, field, new System.Collections.Generic.List<string>(skinTextures));
            // These match the tattoo pickers: "None" and "Tribal" for the head, and "None" and
            // "Sleeve" for the body.
            Set(avatars, "tattooObjects", new System.Collections.Generic.List<string> { "None", "Tribal" });
            Set(avatars, "tattooBodyObjects", new System.Collections.Generic.List<string> { "None", "Sleeve" });
            // Only the male apparel tables are set here.
            avatars.apparelTables_M = new System.Collections.Generic.List<CC.scrObj_Apparel>();
            foreach (var slot in new[] { "Upper", "Lower", "Footwear", "Accessory" })
            {
                // Each table is named for its slot and holds "None" at 0 and a basic piece at 1,
                // for example "Basic Footwear". None of these items has a mesh.
                var table = ScriptableObject.CreateInstance<CC.scrObj_Apparel>();
                table.name = slot;
                table.Items.Add(new CC.scrObj_Apparel.Apparel { Name = "None" });
                table.Items.Add(new CC.scrObj_Apparel.Apparel { Name = "Basic " + slot });
                avatars.apparelTables_M.Add(table);
            }
        }

        static TMP_InputField Input(string name, Transform parent) => Make<TMP_InputField>(name, parent);
        /// <summary>
        /// The text defaults to empty.
        /// </summary>
        static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Make<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }
        /// <summary>
        /// Every screen has a Fader, and the caller chooses whether it starts active.
        /// </summary>
        static GameObject Screen(string name, Transform parent, bool active)
        {
            var screen = Make(name, parent);
            screen.AddComponent<Fader>();
            screen.SetActive(active);
            return screen;
        }
        /// <summary>A button with a label, whose click calls action.</summary>
        static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction action, string label)
        {
            // This calls the three-argument Button overload, then adds a child "Text" label.
            var button = Button(name, parent, action);
            Label("Text", button.transform, label);
            return button;
        }
        /// <summary>
        /// Hides from first, then shows to.
        /// </summary>
        static void Show(GameObject from, GameObject to) { from.SetActive(false); to.SetActive(true); }

        /// <summary>The account screens: start, login choice, sign in, sign up and forgot password, on AuthManager: a canvas kept
        /// across scenes ("AuthManager"), so the signed-in one stays; the copy each later Home load makes destroys itself (its
        /// duplicate guard).</summary>
        static void HomeAuthUI()
        {
            // The login UI lives on its own canvas named "AuthManager", separate from "UI".
            var auth = Canvas("AuthManager").AddComponent<AuthManager>();
            Object.DontDestroyOnLoad(auth.gameObject);
            var root = auth.transform;
            // Every screen starts inactive; none is shown at build time.
            auth.startScreen = Screen("StartScreen", root, false);
            var login = auth.logInScreen = Screen("LogInScreen", root, false);
            var signIn = auth.signInScreen = Screen("SignInScreen", root, false);
            var signUp = auth.signUpScreen = Screen("SignUpScreen", root, false);
            var forgot = auth.forgotPasswordScreen = Screen("ForgotPasswordScreen", root, false);
            auth.verifyCodeScreen = Screen("VerifyCodeScreen", root, false);
            // These buttons switch screens directly through Show, with no AuthManager call.
            Button("SignInButton", login.transform, () => Show(login, signIn), "Sign In");
            Button("SignUpButton", login.transform, () => Show(login, signUp), "Sign Up");
            Button("RegisterSiteButton", login.transform, auth.OpenRegisterSite, "Register on the web");

            auth.emailLoginField = Input("Email", signIn.transform);
            auth.passwordLoginField = Input("Password", signIn.transform);
            // Only the login password is masked here.
            auth.passwordLoginField.contentType = TMP_InputField.ContentType.Password;
            auth.warningLoginText = Label("Warning", Make("WarningBox", signIn.transform).transform);
            Button("LoginButton", signIn.transform, auth.LoginButton, "Log In");
            Button("ForgotPasswordButton", signIn.transform, () => Show(signIn, forgot), "Forgot password?");
            Button("BackButton", signIn.transform, () => Show(signIn, login));

            auth.emailSignUpField = Input("Email", signUp.transform);
            auth.userNameSignUpField = Input("UserName", signUp.transform);
            auth.passwordSignUpField = Input("Password", signUp.transform);
            auth.confirmPasswordSignUpField = Input("ConfirmPassword", signUp.transform);
            auth.confirmPasswordSignUpField.contentType = TMP_InputField.ContentType.Password;
            var validator = Make<PasswordValidator>("PasswordValidator", signUp.transform);
            // The validator runs on every edit of the sign-up password field.
            auth.passwordSignUpField.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<string>)validator.ValidatePassword);
            // The eye button beside the password: its click shows or hides the password.
            var eye = Make<showPassword>("ShowPassword", signUp.transform);
            eye.passwordInputField = auth.passwordSignUpField;
            // The eye's own Button is wired to TogglePasswordVisibility.
            eye.gameObject.AddComponent<Button>().onClick.AddPersistentListener(eye.TogglePasswordVisibility);
            auth.dobToggle = Make<Toggle>("LegalAgeToggle", signUp.transform);
            // The legal age toggle starts off.
            auth.dobToggle.isOn = false;
            auth.monthDropdown = Make<TMP_Dropdown>("Month", signUp.transform);
            auth.dayDropdown = Make<TMP_Dropdown>("Day", signUp.transform);
            auth.yearDropdown = Make<TMP_Dropdown>("Year", signUp.transform);
            // Each dropdown passes its selected index to GetMonth, GetDay or GetYear.
            auth.monthDropdown.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)auth.GetMonth);
            auth.dayDropdown.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)auth.GetDay);
            auth.yearDropdown.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)auth.GetYear);
            auth.warningSignUpText = Label("Warning", Make("WarningBox", signUp.transform).transform);
            // The privacy wording: one line from the screen's corner, 10 units a character, whose "Privacy Policy" is a link.
            var legal = Label("LegalText", signUp.transform, $"By creating an account you accept our <link=\"{Game.Backend.BaseUrl}privacy\">Privacy Policy</link>.");
            // A zero pivot anchors the text at its bottom-left corner.
            legal.rectTransform.pivot = Vector2.zero;
            legal.rectTransform.sizeDelta = new Vector2(530f, 20f);
            // LinkHandler on the label handles the link tag.
            legal.gameObject.AddComponent<LinkHandler>();
            auth.createAccountButton = Button("CreateAccountButton", signUp.transform, auth.CreateAccountButton, "Create Account").gameObject;
            Button("BackButton", signUp.transform, () => Show(signUp, login));

            auth.resetPasswordEmailField = Input("Email", forgot.transform);
            auth.resetPasswordWarningText = Label("Warning", forgot.transform);
            Button("SendButton", forgot.transform, auth.SendButton, "Send");
            // Back from the forgot screen returns to sign in, the screen that opened it.
            Button("BackButton", forgot.transform, () => Show(forgot, signIn));
            // The sign-out button is a bare object under the start screen.
            auth.signOutButton = Make("SignOutButton", auth.startScreen.transform);
            // Tab moves to the next field.
            signIn.AddComponent<TabNavigation>().selectableFields = new() { auth.emailLoginField, auth.passwordLoginField };
            // List order is the Tab order: email, user name, password, confirm.
            signUp.AddComponent<TabNavigation>().selectableFields = new() { auth.emailSignUpField, auth.userNameSignUpField, auth.passwordSignUpField, auth.confirmPasswordSignUpField };
        }

        /// <summary>The loading overlay with the first-launch download consent. Its holder starts closed (OpenPanel opens it),
        /// and the holder's fade-out ends in ResetValues, so the panel can open again.</summary>
        static void HomeLoadingPanel(Transform ui)
        {
            var panel = Make<LoadingPanel>("LoadingPanel", ui);
            // The holder starts inactive, and all loading texts live under it.
            var holder = Make("Holder", panel.transform);
            holder.SetActive(false);
            var fader = holder.AddComponent<Fader>();
            // ResetValues is registered as a persistent listener on a new event, which becomes the
            // holder Fader's onFinish.
            var finish = new UnityEngine.Events.UnityEvent();
            finish.AddPersistentListener(panel.ResetValues);
            Set(fader, "onFinish", finish);
            Set(panel, "holderFader", fader);
            Set(panel, "infoText", Label("InfoText", holder.transform));
            Set(panel, "loadingText", Label("LoadingText", holder.transform, "Loading"));
            // The download consent panel starts hidden, beside the holder rather than inside it.
            var download = Make("DownloadAssetsPanel", panel.transform);
            download.SetActive(false);
            Set(panel, "downloadAssetsPanel", download);
            Set(panel, "downloadAssetsText", Label("Text", download.transform, "The game needs to download assets."));
            // The download button gets no click action here.
            Set(panel, "downloadAssetsButton", Make<Button>("DownloadButton", download.transform));
        }
    }
}
