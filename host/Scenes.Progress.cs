/*
 * Builds Home's progress objects during scene setup: the data collector, the quest and
 * notification managers' prefabs and lists, three panels on the persistent canvas with their
 * home-menu buttons, one bug report and a fallback skill-points panel. HomeProgress drives the
 * whole build. Panel, Quests and Notifications each check for earlier work first, so running
 * HomeProgress again on a later Home load adds menu buttons but does not refill filled managers or
 * rebuild found panels. The content builders fill serialized fields with Set, which takes the
 * field name as a string, and hook UI events with AddPersistentListener.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The inspector flag of Home's DataCollectionManager: an admin build exports the collected game data to
        /// Data_*.csv when Firebase is up (off in the player's build).</summary>
        public static bool CreateExcelFiles;

        /// <summary>Home's progress objects: the quests (definitions, prefab, notices), the quest, leaderboards and settings
        /// panels on the persistent canvas (opened from the home menu; the leaderboards by HomeMenuController, which fetches every
        /// player's boards first, its Awake resetting Home's online engine), the notification popups, the bug report and the
        /// data collection.</summary>
        static partial void HomeProgress(Transform ui, Transform menu, Transform canvas)
        {
            // The object is made inactive before the component is added. Unity then holds the
            // component's Awake and OnEnable until the object is reactivated, which happens only
            // after createExcelFiles has been copied in.
            var collector = Make("DataCollectionManager");
            collector.SetActive(false);
            collector.AddComponent<DataCollectionManager>().createExcelFiles = CreateExcelFiles;
            collector.SetActive(true);
            // Without includeInactive, only managers on active objects are found. Quests returns
            // early for any manager whose quest list is already filled.
            foreach (var quests in Object.FindObjectsOfType<QuestManager>()) Quests(quests, canvas);
            foreach (var notifications in Object.FindObjectsOfType<NotificationManager>()) Notifications(notifications, canvas);
            Panel<QuestUIManager>("QuestPanel", canvas, menu, "QuestsButton", "Quests", QuestPanel);
            // The leaderboards button runs OpenLeaderboards on a HomeMenuController made under ui,
            // rather than just showing the panel the way the other two buttons do.
            Panel<LeaderboardUIManager>("LeaderboardsPanel", canvas, menu, "LeaderboardsButton", "Leaderboards", LeaderboardsPanel, Make<PoolGame.UI.HomeMenuController>("HomeMenuController", ui).OpenLeaderboards);
            Panel<SettingsPage>("SettingsPanel", canvas, menu, "SettingsButton", "Settings", SettingsPanel);
            // One bug report, on "PersistentUI" where the profile bar reads it; built once (kept when Home loads again).
            var report = canvas.parent.GetComponent<SendBugReport>();
            // The report already on canvas.parent is ignored here. Any other SendBugReport, active
            // or inactive, stops the build. Otherwise the parent's existing report is reused, or a
            // new one is added to the parent.
            if (!System.Array.Exists(Object.FindObjectsOfType<SendBugReport>(true), r => r != report)) BugReport(report ? report : canvas.parent.gameObject.AddComponent<SendBugReport>(), canvas);
            // The skill-boost claim refreshes the skill points panel, so one must be awake on Home (a bare one when the only
            // one sleeps in the closed profile panel; the profile's then steps aside, its label kept by PlayerProfileManager).
            if (!Object.FindObjectOfType<SpPanel>()) Make<SpPanel>("SpPanel", menu);
        }

        /// <summary>An inactive panel holding T on the persistent canvas, filled by content before it first wakes (kept when
        /// Home loads again), and the home menu's button that opens it (or calls open).</summary>
        static void Panel<T>(string name, Transform canvas, Transform menu, string button, string label, System.Action<T> content, UnityAction open = null) where T : Component
        {
            // includeInactive is true, so a closed panel left from an earlier load is found and
            // reused instead of being built twice.
            var panel = Object.FindObjectOfType<T>(true)?.gameObject;
            if (panel == null)
            {
                panel = Make(name, canvas);
                // The panel is deactivated before T is added. That keeps T's Awake waiting until
                // the player first opens the panel, by which point content has filled its fields.
                panel.SetActive(false);
                content(panel.AddComponent<T>());
                // The close button is added only when the panel is created, so a reused panel does
                // not gain a second one.
                Button("CloseButton", panel.transform, () => panel.SetActive(false), "Close");
            }
            // The menu button is added on every call. Its click runs open when one is given, and
            // otherwise activates the panel found or made above.
            Button(button, menu, open ?? (() => panel.SetActive(true)), label);
        }

        static void Quests(QuestManager quests, Transform canvas)
        {
            // A manager that already has quest paths is left as it is. This makes repeat calls do
            // nothing.
            if (quests.questPaths.Count > 0) return;
            quests.questPaths = new List<string> { "GainXP", "WinArcadeGames" };
            // The image list holds six null entries, so indexes 0 to 5 resolve without throwing
            // even though no sprite is assigned.
            quests.questImages = new List<Sprite>(new Sprite[6]);
            // Each quest prefab carries one reward. The reward points back at its quest, and the
            // quest lists that reward, giving a two-way link.
            quests.questPrefab = SceneManager.MakePrefab("Quest", go =>
            {
                var quest = go.AddComponent<Quest>();
                var reward = go.AddComponent<QuestReward>();
                reward.linkedQuest = quest;
                quest.rewards = new List<QuestReward> { reward };
            });
            // The notifier has a Fader, two labels and an image nested in a background. The reward
            // notifier below has the same layout but no QuestNotification component.
            quests.questNotifierPrefab = SceneManager.MakePrefab("QuestNotifier", go =>
            {
                go.AddComponent<Fader>();
                go.AddComponent<QuestNotification>();
                Label("Quest Name", go.transform);
                Label("Quest Progress", go.transform);
                Make<Image>("QuestImage", Make("QuestImageBackground", go.transform).transform);
            });
            quests.questRewardNotification = SceneManager.MakePrefab("QuestRewardNotifier", go =>
            {
                go.AddComponent<Fader>();
                Label("Reward Name", go.transform);
                Label("Reward Received", go.transform);
                Make<Image>("QuestImage", Make("QuestImageBackground", go.transform).transform);
            });
            // Quest notifications are parented under this object on the persistent canvas.
            quests.questNotifierRoot = Make("QuestNotifications", canvas).transform;
        }

        static void QuestPanel(QuestUIManager panel)
        {
            var root = panel.transform;
            root.gameObject.AddComponent<Fader>();
            // The card list starts empty.
            panel.allQuestCards = new List<QuestCard>();
            panel.questCard = SceneManager.MakePrefab("QuestCard", go =>
            {
                go.AddComponent<QuestCard>();
                foreach (var text in new[] { "QuestTitle", "QuestGameTitle", "RewardDescription", "StatusText", "ProgressText" }) Make<Text>(text, go.transform);
                Make<Button>("SELECT", go.transform).gameObject.AddComponent<Image>();
                Make<Image>("QuestImage", go.transform);
            });
            panel.questView = Make("QuestView", root).transform;
            panel.questNameText = Make<Text>("QuestName", root);
            panel.questGameText = Make<Text>("QuestGame", root);
            panel.questStatusText = Make<Text>("QuestStatus", root);
            panel.questProgressText = Make<Text>("QuestProgress", root);
            panel.questDescriptionText = Make<Text>("QuestDescription", root);
            // The claim button gets no click action here. It is only stored in the panel's field.
            panel.claimRewardButton = Button("ClaimButton", root, null, "Claim");
            Button("PlayNowButton", root, panel.PlayNow, "Play Now");
        }

        static TMP_Dropdown Dropdown(string name, Transform parent, UnityAction<int> changed, params string[] options)
        {
            var dropdown = Make<TMP_Dropdown>(name, parent);
            dropdown.AddOptions(new List<string>(options));
            // With a null callback, no listener is added and the dropdown only shows its options.
            if (changed != null) dropdown.onValueChanged.AddPersistentListener(changed);
            return dropdown;
        }

        static void LeaderboardsPanel(LeaderboardUIManager board)
        {
            var root = board.transform;
            board.allLeaderboardTiles = new List<GameObject>();
            board.leaderboardTile = SceneManager.MakePrefab("LeaderboardTile", go =>
            {
                foreach (var text in new[] { "ranking", "name", "score" }) Label(text, go.transform);
            });
            // Tiles go under the Content object inside the scroll view.
            board.leaderboardParent = Make("Content", Make<ScrollRect>("NFT Scroll View", root).transform).transform;
            // Each handler discards the selected index and calls the board's method, passing false
            // to SetGame and SetGameMode. The mode dropdown starts with no options.
            Set(board, "gameDropdown", Dropdown("GameDropdown", root, _ => board.SetGame(false), "GLOBAL", "GOLF", "POOL"));
            Set(board, "gameModeDropdown", Dropdown("ModeDropdown", root, _ => board.SetGameMode(false)));
            Set(board, "timeframeDropdown", Dropdown("TimeframeDropdown", root, _ => board.SetTimeframe(), "ALL TIME", "MONTHLY", "WEEKLY"));
        }

        /// <summary>A button with a label whose text a LocalizeStringEvent sets.</summary>
        static LocalizeStringEvent Option(string name, Transform parent, UnityAction click)
        {
            var button = Button(name, parent, click, "");
            // This depends on Button having made a child named Text. If there is none, Find
            // returns null and reading gameObject throws.
            return button.transform.Find("Text").gameObject.AddComponent<LocalizeStringEvent>();
        }

        static void SettingsPanel(SettingsPage page)
        {
            var root = page.transform;
            Set(page, "measuringOptionText", Option("UnitsButton", root, page.ToggleMeasuringSystem));
            Set(page, "inputOptionText", Option("InputButton", root, page.ToggleInputMethod));
            Set(page, "aimBarOptionText", Option("AimBarButton", root, page.ToggleAimBar));
            Set(page, "cameraOptionText", Option("CameraButton", root, page.ToggleCamera));
            Set(page, "displayModeOptionText", Option("DisplayModeButton", root, page.ToggleDisplayMode));
            Set(page, "resolutionOptionText", Label("Resolution", root));
            // The two arrow buttons call SetResolution with -1 to step back and 1 to step forward.
            Button("PreviousResolution", root, () => page.SetResolution(-1), "<");
            Button("NextResolution", root, () => page.SetResolution(1), ">");
            // The button's label is fetched from its children as a TextMeshProUGUI and stored in
            // the page's field.
            Set(page, "PFPOptionText", Button("PFPButton", root, page.ToggleProfilePicture, "").GetComponentInChildren<TextMeshProUGUI>());
            Set(page, "walletSelectText", Button("WalletButton", root, page.ToggleExternalWallet, "").GetComponentInChildren<TextMeshProUGUI>());
            Set(page, "activeDisplayText", Label("ActiveDisplay", root));
            Button("PreviousDisplay", root, page.OnPreviousDisplay, "<");
            Button("NextDisplay", root, page.OnNextDisplay, ">");
            // quality is declared before it is assigned so the lambda captures the variable. The
            // lambda then passes the dropdown itself, not the selected index, to
            // SetQualitySettings. The variable is assigned before any change can fire.
            TMP_Dropdown quality = null;
            quality = Dropdown("QualityDropdown", root, _ => page.SetQualitySettings(quality), "Low", "Medium", "High", "Ultra");
            Set(page, "qualitySettingsDropdown", quality);
            // The server dropdown has no listener. The page reads it through its serialized field.
            Set(page, "serverSelectDropdown", Dropdown("ServerDropdown", root, null,
                "Asia", "Australia", "Canada East", "Europe", "India", "Japan", "South Africa", "South America", "South Korea", "Turkey", "USA East", "USA West", "USA South Central"));
            var locale = Make<LocaleDropdown>("LanguageDropdown", root);
            // The locale dropdown is nested inside the LocaleDropdown object. LocaleSelected
            // receives the chosen index, and English is the only option at the start.
            locale.dropdown = Dropdown("Dropdown", locale.transform, locale.LocaleSelected, "English");

            // The audio rows: the mute switch beside the music and sound volume sliders (SoundToggle finds them by name).
            var audio = Make("Audio", root).transform;
            // Each call makes a row under Audio holding a named slider. A SoundVolume on the
            // slider is told whether it drives music and which slider it controls. Any value
            // change, with its float ignored, runs VolumeControl.
            SoundVolume Volume(string row, string slider, bool music)
            {
                var s = Make<Slider>(slider, Make(row, audio).transform);
                var volume = s.gameObject.AddComponent<SoundVolume>();
                Set(volume, "IsMusic", music);
                Set(volume, "VolumeController", s);
                s.onValueChanged.AddPersistentListener((UnityAction<float>)(_ => volume.VolumeControl()));
                return volume;
            }
            var musicVolume = Volume("Music Volume", "Slider Music", true);
            var soundVolume = Volume("Sound FX Volume", "Slider sound", false);
            var switchObject = Make("SoundSwitch", audio);
            // The switch stays inactive while its Animator, SoundToggle and fields are added.
            // SoundToggle therefore wakes with its toggle and both sliders already assigned.
            switchObject.SetActive(false);
            switchObject.AddComponent<Animator>();
            var sound = switchObject.AddComponent<SoundToggle>();
            Set(sound, "soundToggle", Make<Toggle>("Toggle", switchObject.transform));
            Set(sound, "musicSlider", musicVolume.VolumeController);
            Set(sound, "sfxSlider", soundVolume.VolumeController);
            // A click on the switch runs AnimateSwitch.
            switchObject.AddComponent<Button>().onClick.AddPersistentListener((UnityAction)sound.AnimateSwitch);
            switchObject.SetActive(true);
        }

        /// <summary>The popups: a notice (title, text, OK, never-show-again) and a control map (picture, OK, never-show-again),
        /// titled welcome, hub, golf, pool and skill boost; seven control maps (hub, -, target golf, two par 3 courses, two pool rooms).
        /// The manager sits on the persistent canvas, so that popups follow the player into the next scene.</summary>
        static void Notifications(NotificationManager notifications, Transform canvas)
        {
            // The null-conditional makes a null list fall through to the filling below, the same
            // as an empty one. Only a list with entries returns early.
            if (notifications.notificationTitles?.Count > 0) return;
            // worldPositionStays is false, so the manager keeps its local position, rotation and
            // scale under the canvas.
            notifications.transform.SetParent(canvas, false);
            // This is shared by both prefabs: the Notification component, an OK button with no
            // action and a never-show-again toggle that starts off.
            void Controls(GameObject go)
            {
                go.AddComponent<Notification>();
                Button("OkButton", go.transform, null, "OK");
                Make<Toggle>("NeverShowAgainToggle", go.transform).isOn = false;
            }
            notifications.notificationPrefab = SceneManager.MakePrefab("Notification", go =>
            {
                var panel = Make("Panel", go.transform).transform;
                Make<Text>("PopupTitleText", panel);
                Label("PopupText", Make("Viewport", Make("Scroll View", panel).transform).transform);
                Controls(go);
            });
            notifications.controlMapPrefab = SceneManager.MakePrefab("ControlMap", go =>
            {
                Make<Image>("Background", go.transform);
                Controls(go);
            });
            notifications.notificationTitles = new List<string> { "Welcome", "The Hub", "Golf", "Pool", "Skill Boost" };
            // Texts match the titles by index, so both lists need the same count, five here.
            notifications.notificationTexts = new List<string> { "Welcome to the game.", "Walk up to a launcher to play.", "Drag to swing.", "Drag the cue to shoot.", "" };
            // Seven null sprite slots are made, so indexes 0 to 6 resolve.
            notifications.controlMapImages = new List<Sprite>(new Sprite[7]);
        }

        /// <summary>The bug report (the B key or its button): the panel with the description, send button, warning, progress
        /// and the sent notice, under "PersistentUI/Canvas/BugReport".</summary>
        static void BugReport(SendBugReport report, Transform canvas)
        {
            var root = Make("BugReport", canvas);
            var panel = Make("BugReportPanel", root.transform);
            // The panel starts hidden. CanvasGroup is added before SCENEfade, whose fadeSpeed is
            // set to 0.2.
            panel.SetActive(false);
            panel.AddComponent<CanvasGroup>();
            panel.AddComponent<SCENEfade>().fadeSpeed = 0.2f;
            var description = Make<InputField>("Description", panel.transform);
            description.placeholder = Make<Text>("Placeholder", description.transform);
            var warning = Make<Text>("Warning", panel.transform);
            var sent = Make("SentSuccessful", panel.transform);
            Make<Text>("Text", sent.transform).text = "Thank you! Your report was sent.";
            Set(report, "bugReportPanel", panel);
            Set(report, "sentSuccessful", sent);
            // The open and send buttons get no click actions here. They are only stored in the
            // report's fields.
            Set(report, "openPanelButton", Button("BugReportButton", root.transform, null, "Report a bug"));
            Set(report, "sendButton", Button("SendButton", panel.transform, null, "Send"));
            Set(report, "bugDescription", description);
            Set(report, "warningText", warning);
            Set(report, "warningTextEvent", warning.gameObject.AddComponent<LocalizeStringEvent>());
            Set(report, "sendProgressText", Make<Text>("SendProgress", panel.transform));
            // Closing calls HideBugReportPanel with true.
            Button("CloseButton", panel.transform, () => report.HideBugReportPanel(true), "Close");
        }
    }
}
