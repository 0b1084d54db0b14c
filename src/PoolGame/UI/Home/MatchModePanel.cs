/*
 * Lets the player choose the match settings before starting a game: frame count (1, 3 or 5), shot
 * clock (30 s, 60 s or none) and aim line on or off. Each choice button gets two click listeners.
 * The first passes the value to homeMenuController, and the second moves the "Tick" child marker
 * onto that button, so the stored setting and the visible tick stay in step. Init wires these
 * listeners and then applies the defaults of one frame, 30 seconds and aim line on. Start hands
 * off to the wager panel, while Back and Escape return to the multiplayer panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class MatchModePanel : HomeMenuPanel
    {
        [Header("General Buttons")]
        [SerializeField] private Button startButton;
        [SerializeField] private Button backButton;

        [Header("Frame Panel")]
        [SerializeField] private Button oneFrameButton;
        [SerializeField] private Button threeFramesButton;
        [SerializeField] private Button fiveFramesButton;

        [Header("Shot Clock Panel")]
        [SerializeField] private Button thirtySecLimitButton;
        [SerializeField] private Button sixtySecLimitButton;
        [SerializeField] private Button noSecLimitButton;

        [Header("Aim Line Panel")]
        [SerializeField] private Button aimLineOnButton;
        [SerializeField] private Button aimLineOffButton;

        /// <summary>
        /// Clears the listeners added to the start and option buttons, so the lambdas that capture
        /// this panel are released with it.
        /// </summary>
        private void OnDestroy()
        {
            startButton.onClick.RemoveAllListeners();
            oneFrameButton.onClick.RemoveAllListeners();
            threeFramesButton.onClick.RemoveAllListeners();
            fiveFramesButton.onClick.RemoveAllListeners();
            noSecLimitButton.onClick.RemoveAllListeners();
            thirtySecLimitButton.onClick.RemoveAllListeners();
            sixtySecLimitButton.onClick.RemoveAllListeners();
            aimLineOnButton.onClick.RemoveAllListeners();
            aimLineOffButton.onClick.RemoveAllListeners();
        }
        /// <summary>
        /// Polled every frame while the panel is active; Escape does what the back button does:
        /// reopen the multiplayer panel, then close this one.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                homeMenuController.MultiplayerPanel.OpenPanel();
                ClosePanel();
            }
        }
        /// <summary>
        /// Listeners are attached once here. The defaults come after and call the controller
        /// directly rather than simulating clicks, so no listener has to run for them to apply.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            SetButtons();
            SetDefaultSettings();
        }

        /// <summary>
        /// Keeps the stored values and the ticks matching on first show; changing a default here
        /// means changing both the value and the button passed to the highlight call.
        /// </summary>
        private void SetDefaultSettings()
        {
            homeMenuController.SetFrames(1);
            HighlightFramesButton(oneFrameButton);
            homeMenuController.SetShotTimeLimit(30);
            HighlightTimerButton(thirtySecLimitButton);
            // The aim setting is an int, with 1 for on and 0 for off, matching the two aim-line
            // buttons.
            homeMenuController.SetAim(1);
            HighlightAimLineButton(aimLineOnButton);
        }
        /// <summary>
        /// Calls homeMenuController.QuitLobbyRoom every time this panel opens, after the base open.
        /// </summary>
        public override void OpenPanel()
        {
            base.OpenPanel();
            homeMenuController.QuitLobbyRoom();
        }
        private void SetButtons()
        {
            SetFrameButtons();
            SetTimeLimitButtons();
            SetAimLineButtons();
            SetStartButton();
            SetBackButton();
        }
        private void SetFrameButtons()
        {
            // The frame-count buttons pass 1, 3 and 5.
            oneFrameButton.onClick.AddListener(() => homeMenuController.SetFrames(1));
            threeFramesButton.onClick.AddListener(() => homeMenuController.SetFrames(3));
            fiveFramesButton.onClick.AddListener(() => homeMenuController.SetFrames(5));

            // Highlight listeners are added after the value listeners, so a click stores the
            // setting first and then moves the tick.
            oneFrameButton.onClick.AddListener(() => HighlightFramesButton(oneFrameButton));
            threeFramesButton.onClick.AddListener(() => HighlightFramesButton(threeFramesButton));
            fiveFramesButton.onClick.AddListener(() => HighlightFramesButton(fiveFramesButton));
        }
        private void SetTimeLimitButtons()
        {
            thirtySecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(30));
            sixtySecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(60));
            // The "no limit" choice is passed to the controller as 0 seconds.
            noSecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(0));

            thirtySecLimitButton.onClick.AddListener(() => HighlightTimerButton(thirtySecLimitButton));
            sixtySecLimitButton.onClick.AddListener(() => HighlightTimerButton(sixtySecLimitButton));
            noSecLimitButton.onClick.AddListener(() => HighlightTimerButton(noSecLimitButton));
        }
        private void SetAimLineButtons()
        {

            aimLineOnButton.onClick.AddListener(() => homeMenuController.SetAim(1));
            aimLineOffButton.onClick.AddListener(() => homeMenuController.SetAim(0));

            aimLineOnButton.onClick.AddListener(() => HighlightAimLineButton(aimLineOnButton));
            aimLineOffButton.onClick.AddListener(() => HighlightAimLineButton(aimLineOffButton));
        }
        private void SetStartButton()
        {
            // The match settings are already held by the controller from earlier clicks, so Start
            // only opens the wager panel and closes this one.
            startButton.onClick.AddListener(() => LauncherManager.instance.ShowWagerPanel());
            startButton.onClick.AddListener(ClosePanel);
        }
        private void SetBackButton()
        {
            // The MultiplayerPanel property is read once, when the method-group delegate is
            // created here, so the target panel is fixed at Init.
            backButton.onClick.AddListener(homeMenuController.MultiplayerPanel.OpenPanel);
            backButton.onClick.AddListener(ClosePanel);
        }
        /// <summary>
        /// Clears all three frame ticks and then shows the chosen one. Each button needs a direct
        /// child named "Tick"; otherwise Find returns null and the call throws.
        /// </summary>
        private void HighlightFramesButton(Button button)
        {
            ResetFramesButtonHighlights();
            button.transform.Find("Tick").gameObject.SetActive(true);
        }
        private void HighlightTimerButton(Button button)
        {
            ResetTimerButtonHighlights();
            button.transform.Find("Tick").gameObject.SetActive(true);
        }

        private void HighlightAimLineButton(Button button)
        {
            ResetAimLineButtonHighlights();
            button.transform.Find("Tick").gameObject.SetActive(true);
        }
        /// <summary>
        /// Hides the tick on every frame-count button, so at most one is visible after a highlight.
        /// </summary>
        private void ResetFramesButtonHighlights()
        {
            oneFrameButton.transform.Find("Tick").gameObject.SetActive(false);
            threeFramesButton.transform.Find("Tick").gameObject.SetActive(false);
            fiveFramesButton.transform.Find("Tick").gameObject.SetActive(false);
        }
        private void ResetTimerButtonHighlights()
        {
            thirtySecLimitButton.transform.Find("Tick").gameObject.SetActive(false);
            sixtySecLimitButton.transform.Find("Tick").gameObject.SetActive(false);
            noSecLimitButton.transform.Find("Tick").gameObject.SetActive(false);
        }
        private void ResetAimLineButtonHighlights()
        {
            aimLineOnButton.transform.Find("Tick").gameObject.SetActive(false);
            aimLineOffButton.transform.Find("Tick").gameObject.SetActive(false);
        }
    }
}
