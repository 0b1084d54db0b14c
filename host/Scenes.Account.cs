using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The account's Home objects: the profile bar kept across scenes, the profile panel (user ID, log out,
        /// delete account, change password) and the home menu's link buttons.</summary>
        static partial void HomeAccount(Transform ui, Transform menu, Transform canvas)
        {
            ProfileBar(ui.Find("PlayerProfileUI"), canvas);
            ProfilePanel(menu);
            var links = Make("Links", menu).transform;
            Button("MarketplaceButton", links, () => LinkManager.Instance.OpenMarketplace(), "Marketplace");
            Button("WalletButton", links, () => LinkManager.Instance.OpenWallet(), "Wallet");
            Button("WebsiteButton", links, () => LinkManager.Instance.OpenWebsite(), "Website");
            Button("DiscordButton", links, () => LinkManager.Instance.OpenDiscord(), "Discord");
            // Buying tokens copies the wallet address, then opens the inspector's URL.
            var buy = Button("BuyButton", links, null, "Buy $RALVOTIX");
            buy.gameObject.AddComponent<CopyString>();
            Set(buy.gameObject.AddComponent<UrlButton>(), "Url_Link", Game.Backend.BaseUrl + "buy");
        }

        /// <summary>The name, level, picture and balances bar. It reads the bug report two levels up and stays across
        /// scenes, so it goes under "PersistentUI/Canvas"; its first child is the bar that pool PvP hides.</summary>
        static void ProfileBar(Transform profile, Transform canvas)
        {
            profile.SetParent(canvas, false);
            if (!canvas.parent.GetComponent<SendBugReport>()) canvas.parent.gameObject.AddComponent<SendBugReport>();
            var ui = profile.GetComponent<PlayerProfileUI>();
            var bar = Make("ProfileBar", profile).transform;
            Set(ui, "userName", Label("userName", bar));
            Set(ui, "LevelText", Label("LevelText", bar));
            Set(ui, "avatarImage", Make<RawImage>("Avatar", bar));
            foreach (var token in new[] { "matic", "gone", "ralvotix", "neon" })
            {
                var balance = Label(token.ToUpperInvariant(), bar);
                Set(balance.gameObject.AddComponent<tokenBalanceAnim>(), "numberText", balance);
                Set(ui, token + "TokenBalanceText", balance);
            }
            var mainMenu = Button("MainMenuButton", bar, ui.GoToMainMenu, "Main Menu");
            Set(ui, "mainMenuButton", mainMenu);
            Set(ui, "mainMenuButtonText", mainMenu.GetComponentInChildren<TextMeshProUGUI>());
            var levelUp = Make("LevelUpPanel", profile);
            Set(ui, "levelUpPanel", levelUp);
            Set(ui, "levelUpMessage", Label("levelUpMessage", levelUp.transform));
            levelUp.SetActive(false);
        }

        /// <summary>The profile panel (PlayerProfileManager), closed until the menu's Profile button opens it; the profile
        /// area adds that button, the skill points and the attribute rows.</summary>
        static void ProfilePanel(Transform menu)
        {
            var manager = Make<PlayerProfileManager>("ProfilePanel", menu);
            var main = (manager.mainPanel = Make("MainPanel", manager.transform)).transform;
            manager.userIDText = Label("UserID", main);
            manager.ProfilePic = Make<RawImage>("ProfilePic", main);
            Button("CopyUserIDButton", main, manager.CopyUserID, "Copy ID");
            manager.copiedToClipboard = Label("Copied", main, "Copied to clipboard").gameObject;
            manager.copiedToClipboard.SetActive(false);
            Button("LogOutButton", main, manager.LogOut, "Log Out");
            Button("PrivacyPolicyButton", main, manager.OpenPrivacyPolicy, "Privacy Policy");
            Button("CloseButton", main, () => manager.gameObject.SetActive(false), "Close");
            var delete = manager.deleteAccountPanel = Make("DeleteAccountPanel", manager.transform);
            // A deletion closes both panels: the button opens both, for the next account's deletion.
            Button("DeleteAccountButton", main, () => { delete.SetActive(true); manager.confirmDeletionPanel.SetActive(true); }, "Delete Account");
            var confirm = (manager.confirmDeletionPanel = Make("ConfirmDeletionPanel", delete.transform)).transform;
            Label("Question", confirm, "Enter your password to delete your account");
            manager.passwordInputField = Input("Password", confirm);
            manager.passwordInputField.contentType = TMP_InputField.ContentType.Password;
            manager.confirmDeletionButton = Button("ConfirmDeletionButton", confirm, manager.DeleteAccount, "Delete");
            manager.message = Label("Message", confirm);
            delete.SetActive(false);
            PasswordChangePanel(manager.transform);
            manager.gameObject.SetActive(false);
        }

        /// <summary>PasswordChange: a button opens its page (current, new and repeated password); the warning shows on
        /// the page, the success beside it, since the page fades out on success.</summary>
        static void PasswordChangePanel(Transform parent)
        {
            var change = Make<PasswordChange>("PasswordChange", parent);
            var page = change.Page = Make<SCENEfade>("Page", change.transform);
            page.gameObject.AddComponent<CanvasGroup>();
            Button("OpenButton", change.transform, () => page.gameObject.SetActive(true), "Change Password");
            change.cURRENTPasswordInput = Make<InputField>("CurrentPassword", page.transform);
            change.PasswordInput = new[] { Make<InputField>("NewPassword", page.transform), Make<InputField>("ConfirmPassword", page.transform) };
            change.WARNING = Make<Text>("Warning", page.transform);
            change.warningStringEvent = change.WARNING.gameObject.AddComponent<LocalizeStringEvent>();
            Button("ConfirmButton", page.transform, change.ChangePassword, "Confirm");
            change.success = Make<Text>("Success", change.transform);
            change.successStringEvent = change.success.gameObject.AddComponent<LocalizeStringEvent>();
            page.gameObject.SetActive(false);
        }
    }
}
