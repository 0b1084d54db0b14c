/*
 * Drives the game through its account flows end to end: first start and download consent, the
 * version check, sign-up, email confirmation, login, password reset and change, logout, deletion,
 * the link buttons, profile balances and session restore. Each test feeds scripted commands to
 * Play (wait, click, type, confirm, reset, receive, mouse) and reads the result from Screen(),
 * whose lines are an object path, ": " and its text. Backend and auth state are checked directly
 * through Game.Backend, AuthManager and the Firebase auth calls. The helpers chain in a fixed
 * order: Start reaches the login screen, SignUp must begin there, and LogIn expects the sign-in
 * screen to be showing.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AccountTests : TestGame
    {
        /// <summary>
        /// Path prefixes of the sign-up screen, sign-in screen, home menu, profile panel and
        /// profile bar, joined to object names to build Screen() lines.
        /// </summary>
        const string Up = "AuthManager/SignUpScreen/", In = "AuthManager/SignInScreen/", Menu = "UI/MainCanvas/HomeMenu/",
            Panel = "UI/MainCanvas/HomeMenu/ProfilePanel/", Bar = "PersistentUI/Canvas/PlayerProfileUI/ProfileBar/";

        [Fact]
        public void StartShowsTheDownloadConsentThenTheLoginScreen()
        {
            Boot();
            // The download consent panel appears only after this wait, and its text is checked
            // before the button is clicked.
            Play("wait 6");
            Assert.Contains("UI/LoadingPanel/DownloadAssetsPanel/Text", Screen());
            Play("click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1");
            var screen = Screen();
            Assert.Contains("Scene: Home", screen);
            Assert.Contains("AuthManager/LogInScreen/SignInButton/Text: Sign In", screen);
            Assert.DoesNotContain("UI/LoadingPanel/Holder", screen);
            Assert.DoesNotContain("obsolete", screen);
            // The first start leaves this key in PlayerPrefs.
            Assert.True(PlayerPrefs.HasKey("FirstLaunchThisDevice"));
        }

        [Fact]
        public void SignUpConfirmAndLogInLoadsTheProfile()
        {
            // The user name "ann" is what the profile bar must show once logged in.
            var email = SignUpAndLogIn("ann");
            Assert.Contains(Bar + "userName: ann", Screen());
            // The backend must hold an account under the Firebase user's id.
            Assert.NotNull(Game.Backend.FindAccount(AuthManager.Instance.User.UserId));
        }

        [Fact]
        public void AnObsoleteClientIsToldToUpdateAndCanQuit()
        {
            Boot();
            // The version is changed after Boot but before the wait, so the check that runs during
            // the wait sees "0.9" and names 1.0 as the latest release.
            Application.version = "0.9";
            Play("wait 8");
            Assert.Contains("UI/VersionNotifier/Text: This version is now obsolete, please update to the latest (1.0) release", Screen());
            Play("click UI/VersionNotifier/UpdateButton");
            // OpenedUrls keeps the opened URLs in order, so Last is the one this click opened.
            Assert.Equal(Game.Backend.BaseUrl + "download", Application.OpenedUrls.Last());
            Play("click UI/VersionNotifier/QuitButton");
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void CreatingAnAccountWelcomesAndMailsTheLinkThenARefusedOneLeavesTheLogIn()
        {
            var email = NewEmail();
            Start();
            // The password shows masked, and in plain after a click on its eye button.
            Play("click AuthManager/LogInScreen/SignUpButton", $"type {Up}Password Secret123x");
            // Ten characters give ten asterisks; the trailing newline makes sure nothing else
            // follows on that line.
            Assert.Contains(Up + "Password: **********\n", Screen());
            Play($"click {Up}ShowPassword");
            Assert.Contains(Up + "Password: Secret123x\n", Screen());
            Play($"click {Up}BackButton");
            // An address with a space passes the form's check but Firebase refuses it; the form can be sent again.
            SignUp(email.Replace("-", " "));
            Assert.Contains(Up + "WarningBox/Warning: Your Versus-X account was not created.", Screen());
            Play("wait 4", $"click {Up}BackButton");
            SignUp(email);
            // After the welcome, five more seconds lead to the sign-in screen, checked below.
            Assert.Contains(Up + "WarningBox/Warning: Welcome to Versus-X!", Screen());
            Play("wait 5");
            Assert.Contains(In + "LoginButton/Text: Log In", Screen());
            Play("click " + In + "BackButton");
            // The same address a second time is refused as already registered.
            SignUp(email);
            Assert.Contains("Email already registered.", Screen());
            // The refused form doesn't hold up the login that follows.
            Play($"confirm {email}", "click " + Up + "BackButton", "click AuthManager/LogInScreen/SignInButton");
            LogIn(email, "Secret123x");
            // RunUntil gives up after 30 and returns false, and the message then names what
            // failed.
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load");
        }

        /// <summary>
        /// Each row gives an address ("" means a fresh one), password, confirmation, whether the
        /// legal-age box is ticked and the warning expected.
        /// </summary>
        [Theory]
        [InlineData("ann.example.com", "Secret123x", "Secret123x", true, "Invalid email format.")]
        [InlineData("", "Secret123x", "Secret124x", true, "Passwords don't match.")]
        [InlineData("", "secret12", "secret12", true, "Weak password.")]
        [InlineData("", "Secret123x", "Secret123x", false, "confirm you are of legal age")]
        public void SignUpMistakesAreNamedAndCreateNothing(string email, string password, string confirm, bool legalAge, string message)
        {
            email = email == "" ? NewEmail() : email;
            Start();
            SignUp(email, password, confirm, legalAge);
            Assert.Contains(message, Screen());
            // A false ConfirmEmail is what these tests take as no account existing for the
            // address.
            Assert.False(Firebase.Auth.FirebaseAuth.ConfirmEmail(email));
        }

        [Fact]
        public void LogInRefusalsAreNamed()
        {
            var email = NewEmail();
            Start();
            SignUp(email);
            Play("wait 5");
            LogIn(email, "Secret123x");
            // The address isn't confirmed yet, so the correct password is still refused.
            Assert.Contains(In + "WarningBox/Warning: Verify your account to log in.", Screen());
            Play($"confirm {email}");
            LogIn(email, "Secret999x");
            Assert.Contains(In + "WarningBox/Warning: Wrong Password", Screen());
            // A fresh, never registered address.
            LogIn(NewEmail(), "Secret123x");
            Assert.Contains(In + "WarningBox/Warning: Account does not exist", Screen());
            // None of the three refused logins loaded the profile.
            Assert.False(AccountProfile.instance.IsInit);
        }

        [Fact]
        public void TheBackendRefusesOneDeviceTooManyAndADisabledAccount()
        {
            var email = SignUpAndLogIn();
            var userId = AuthManager.Instance.User.UserId;
            // Disabled while playing: the heartbeat's next beat (30 real seconds apart, sent here now through its own call)
            // opens the loading panel with the reason, then the game quits.
            Play("wait 1");
            Game.Backend.SetDisabled(userId);
            // The private heartbeat method is called through reflection with no arguments; if it
            // is renamed, GetMethod returns null and this line throws.
            typeof(AuthManager).GetMethod("CallHeartBeatApi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(AuthManager.Instance, null);
            // RunUntilReal waits in real time, since the reaction to the beat is timed that way;
            // the asserted text is the panel's wording for this case.
            Assert.True(RunUntilReal(() => Screen().Contains("UI/LoadingPanel/Holder/InfoText: We’ve detected that you are playing from multiple devices at the same time.")));
            Assert.True(RunUntilReal(() => EngineLoop.QuitRequested));
            // Enabled again so that the first refusal on the second machine comes from the device
            // limit.
            Game.Backend.SetDisabled(userId, false);
            // A second machine: no saved session, its own device id; the same servers.
            Game.Boot(System.IO.Path.Combine(UserFolder, "second"), System.IO.Path.Combine(UserFolder, "servers"));
            // Set before the login so the backend sees a device id different from the first
            // machine's.
            PlayerPrefs.SetString("DeviceID", "second-device");
            int limit = Game.Backend.DeviceLimit;
            // With one device allowed, the first machine's device already fills the limit; the
            // finally block puts the old limit back whatever happens.
            Game.Backend.DeviceLimit = 1;
            try
            {
                Play("wait 6", "click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1", "click AuthManager/LogInScreen/SignInButton");
                LogIn(email, "Secret123x");
                Assert.Contains(In + "WarningBox/Warning: You’re logged in on too many devices.", Screen());
                // The refused login signs out again: the start screen isn't left showing.
                Assert.Null(AuthManager.Instance.auth.CurrentUser);
                Assert.False(AuthManager.Instance.startScreen.activeSelf);
                // The limit is still 1 here, yet the disabled warning is the one shown.
                Game.Backend.SetDisabled(userId);
                LogIn(email, "Secret123x");
                Assert.Contains(In + "WarningBox/Warning: Your account has been disabled.", Screen());
                Assert.False(AccountProfile.instance.IsInit);
            }
            finally { Game.Backend.DeviceLimit = limit; }
        }

        [Fact]
        public void ForgotPasswordMailsTheResetLink()
        {
            var email = NewEmail();
            Start();
            SignUp(email);
            Play("wait 5", "click " + In + "ForgotPasswordButton", "click AuthManager/ForgotPasswordScreen/SendButton");
            // Sending with an empty field gives this warning and sends nothing.
            Assert.Contains("ForgotPasswordScreen/Warning: Please, enter your email address", Screen());
            // The half-second wait lets the failed reset request come back with UserNotFound.
            Play("type AuthManager/ForgotPasswordScreen/Email " + NewEmail(), "click AuthManager/ForgotPasswordScreen/SendButton", "wait 0.5");
            Assert.Contains("Failed to send password reset email! Error: UserNotFound", Screen());
            Play("wait 3", "type AuthManager/ForgotPasswordScreen/Email " + email, "click AuthManager/ForgotPasswordScreen/SendButton", "wait 0.5");
            Assert.Contains("ForgotPasswordScreen/Warning: Password reset email has been sent! Please, check your inbox", Screen());
            // The mail's link sets a new password: the old one is refused, the new one logs in.
            Play($"reset {email} Better456y", $"confirm {email}", "click AuthManager/ForgotPasswordScreen/BackButton");
            LogIn(email, "Secret123x");
            Assert.Contains(In + "WarningBox/Warning: Wrong Password", Screen());
            LogIn(email, "Better456y");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load");
        }

        [Fact]
        public void ChangePasswordChecksTheFieldsThenSetsTheNewOne()
        {
            var email = SignUpAndLogIn();
            const string page = Panel + "PasswordChange/Page/";
            Play("click " + Menu + "ProfileButton", "click " + Panel + "PasswordChange/OpenButton", "wait 1",
                "type " + page + "NewPassword Better456y", "type " + page + "ConfirmPassword Better456z", "click " + page + "ConfirmButton");
            // The mismatch is reported at once, with no wait, before the current password is
            // looked at.
            Assert.Contains(page + "Warning: The passwords do not match", Screen());
            // The current-password check needs half a second of game time to answer.
            Play("type " + page + "ConfirmPassword Better456y", "type " + page + "CurrentPassword Wrong123x", "click " + page + "ConfirmButton", "wait 0.5");
            Assert.Contains(page + "Warning: Check your current password", Screen());
            Play("type " + page + "CurrentPassword Secret123x", "click " + page + "ConfirmButton", "wait 1");
            Assert.Contains(Panel + "PasswordChange/Success: Password changed", Screen());
            // Reauthenticating with the new password proves it took effect.
            var reauth = AuthManager.Instance.User.ReauthenticateAsync(Firebase.Auth.EmailAuthProvider.GetCredential(email, "Better456y"));
            Assert.True(EngineLoop.RunUntil(() => reauth.IsCompleted, 5) && !reauth.IsFaulted);
        }

        [Fact]
        public void LogOutEndsTheSessionAndShowsTheLoginScreen()
        {
            SignUpAndLogIn();
            var userId = AuthManager.Instance.User.UserId;
            Play("click " + Menu + "ProfileButton", "click " + Panel + "MainPanel/LogOutButton", "wait 1");
            Assert.Contains("AuthManager/LogInScreen/SignInButton/Text: Sign In", Screen());
            // Logging out leaves no backend session for the user, clears the bearer token and
            // unloads the profile.
            Assert.Empty(Game.Backend.SessionsOf(userId));
            Assert.True(string.IsNullOrEmpty(BlockchainApi.instance.ApiBearerToken));
            Assert.False(AccountProfile.instance.IsInit);
        }

        [Fact]
        public void DeleteAccountAsksThePasswordThenRemovesTheAccount()
        {
            var email = SignUpAndLogIn();
            // Defined once because the deletion is run for two accounts.
            void Delete() => Play("click " + Menu + "ProfileButton", "click " + Panel + "MainPanel/DeleteAccountButton",
                "type " + Panel + "DeleteAccountPanel/ConfirmDeletionPanel/Password Secret123x", "click " + Panel + "DeleteAccountPanel/ConfirmDeletionPanel/ConfirmDeletionButton");
            Delete();
            // Waits until the profile manager's message text is set.
            Assert.True(EngineLoop.RunUntil(() => PlayerProfileManager.FindObjectOfType<PlayerProfileManager>().message.text != "", 5));
            var screen = Screen();
            Assert.Contains("ConfirmDeletionPanel/Message: Account deleted successfully.", screen);
            Assert.Contains("AuthManager/LogInScreen/SignInButton/Text: Sign In", screen);
            // No sign-in providers for the address means the account is gone.
            Assert.Empty(EngineLoop.Await(AuthManager.Instance.auth.FetchProvidersForEmailAsync(email)));
            Play("realwait 3.1"); // the message stays three seconds (real time), then the panel closes
            // Once closed, no line of the profile panel is left on the screen.
            Assert.DoesNotContain(Panel, Screen());

            // A second account in the same session: its profile and deletion open again.
            email = NewEmail();
            // Signing up again works from the login screen the deletion left showing.
            SignUp(email);
            Play("wait 5", $"confirm {email}");
            LogIn(email, "Secret123x");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load");
            Delete();
            Assert.True(EngineLoop.RunUntil(() => Screen().Contains("ConfirmDeletionPanel/Message: Account deleted successfully."), 5), Screen());
            Assert.Empty(EngineLoop.Await(AuthManager.Instance.auth.FetchProvidersForEmailAsync(email)));
        }

        [Fact]
        public void LinksOpenTheSettingsUrls()
        {
            SignUpAndLogIn();
            var url = Game.Backend.BaseUrl;
            // The wallet address the Wallet button copies to the clipboard, checked below.
            var wallet = Game.Backend.FindAccount(AuthManager.Instance.User.UserId).Wallet;
            // Eight clicks open URLs; the LogOutButton and the click beside the legal text's link
            // open none.
            Play("click " + Menu + "Links/MarketplaceButton", "click " + Menu + "Links/WalletButton", "click " + Menu + "Links/WebsiteButton",
                "click " + Menu + "Links/DiscordButton", "click " + Menu + "Links/BuyButton", "click " + Menu + "ProfileButton",
                "click " + Panel + "MainPanel/PrivacyPolicyButton", "click " + Panel + "MainPanel/LogOutButton", "wait 1",
                "click AuthManager/LogInScreen/RegisterSiteButton",
                // The sign-up form's privacy wording: a click beside its link opens nothing, one on it opens the link.
                "click AuthManager/LogInScreen/SignUpButton", "mouse 100 10", $"click {Up}LegalText", "mouse 400 10", $"click {Up}LegalText");
            // In click order: marketplace, wallet, website (the bare base URL), discord, buy,
            // privacy, register, then privacy again from the sign-up form's link.
            Assert.Equal(new[] { "marketplace", "wallet", "", "discord", "buy", "privacy", "register", "privacy" }.Select(p => url + p), Application.OpenedUrls.TakeLast(8));
            Assert.Equal(wallet, GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void TheProfileShowsTheBackendBalancesAndCopiesTheUserId()
        {
            var email = SignUpAndLogIn();
            var userId = AuthManager.Instance.User.UserId;
            // Balances credited on the backend, then logout and login so the profile loads them.
            Play("receive RALVOTIX 250", "receive NEON 12.5");
            Play("click " + Menu + "ProfileButton", "click " + Panel + "MainPanel/LogOutButton", "wait 1", "click AuthManager/LogInScreen/SignInButton");
            LogIn(email, "Secret123x");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load again");
            Play("wait 3", "click " + Menu + "ProfileButton", "click " + Panel + "MainPanel/CopyUserIDButton");
            var screen = Screen();
            // Balances are shown with two decimals: 250 becomes 250.00 and 12.5 becomes 12.50.
            Assert.Contains(Bar + "RALVOTIX: 250.00", screen);
            Assert.Contains(Bar + "NEON: 12.50", screen);
            Assert.Contains(Bar + "userName: ann", screen);
            Assert.Contains(Panel + "MainPanel/UserID: " + userId, screen);
            Assert.Contains(Panel + "MainPanel/Copied: Copied to clipboard", screen);
            Assert.Equal(userId, GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void TheNextStartRestoresTheSessionAndTheDataUntilALogOut()
        {
            var email = SignUpAndLogIn("ann");
            Play("receive RALVOTIX 250");
            Restart();
            // The instance is tested before IsInit because the restarted game may not have made it
            // yet.
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance && AccountProfile.instance.IsInit, 30), "the session wasn't restored");
            Play("wait 3");
            var screen = Screen();
            Assert.Contains(Bar + "userName: ann", screen);
            Assert.Contains(Bar + "RALVOTIX: 250.00", screen);
            Assert.DoesNotContain("AuthManager/LogInScreen", screen);
            Play("click " + Menu + "ProfileButton", "click " + Panel + "MainPanel/LogOutButton", "wait 1");
            Restart();
            // After a logout the restart has no session to restore, so the login screen shows.
            Play("wait 8");
            Assert.Contains("AuthManager/LogInScreen/SignInButton/Text: Sign In", Screen());
            Play("click AuthManager/LogInScreen/SignInButton");
            LogIn(email, "Secret123x");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "the profile didn't load");
        }

        /// <summary>From the start to the login screen, with the download accepted.</summary>
        void Start()
        {
            Boot();
            // The same waits and click as the first test, ending on the login screen.
            Play("wait 6", "click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1");
        }

        /// <summary>Fills the sign-up form from the login screen and sends it.</summary>
        void SignUp(string email, string password = "Secret123x", string confirm = null, bool legalAge = true)
        {
            // The user name is always "ann", and the confirmation copies the password unless one
            // is given.
            Play("click AuthManager/LogInScreen/SignUpButton", $"type {Up}Email {email}", $"type {Up}UserName ann",
                $"type {Up}Password {password}", $"type {Up}ConfirmPassword {confirm ?? password}");
            // The box is clicked only when legalAge is set; leaving it unclicked is how the
            // legal-age refusal is produced.
            if (legalAge) Play($"click {Up}LegalAgeToggle");
            Play($"click {Up}CreateAccountButton", "wait 1");
        }

        /// <summary>
        /// Expects the sign-in screen; the one-second wait lets the login's answer appear.
        /// </summary>
        void LogIn(string email, string password) =>
            Play($"type {In}Email {email}", $"type {In}Password {password}", $"click {In}LoginButton", "wait 1");
    }
}
