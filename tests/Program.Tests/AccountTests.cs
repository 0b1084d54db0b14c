using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AccountTests : TestGame
    {
        [Fact]
        public void StartShowsTheDownloadConsentThenTheLoginScreen()
        {
            Boot();
            Play("wait 6");
            Assert.Contains("UI/LoadingPanel/DownloadAssetsPanel/Text", Screen());
            Play("click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1");
            var screen = Screen();
            Assert.Contains("Scene: Home", screen);
            Assert.Contains("UI/AuthManager/LogInScreen/SignInButton/Text: Sign In", screen);
            Assert.True(PlayerPrefs.HasKey("FirstLaunchThisDevice"));
        }

        [Fact]
        public void SignUpConfirmAndLogInLoadsTheProfile()
        {
            var email = SignUpAndLogIn("ann");
            Assert.Contains("UI/PlayerProfileUI/userName: ann", Screen());
            Assert.NotNull(Host.Game.Backend.FindAccount(AuthManagerUserId()));
        }

        static string AuthManagerUserId() => AuthManager.Instance.User.UserId;
    }
}
