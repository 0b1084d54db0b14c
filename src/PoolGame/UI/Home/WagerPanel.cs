/*
 * Runs the pre-game wager screen for the golf and pool arcade modes and the pool multiplayer mode.
 * It writes the chosen level, match options, wager amount and token into GameModeSettings before
 * LauncherManager starts the game. Each time the panel is enabled, SetUpWagering picks the PvP or
 * PvE frame and loads RALVOTIX price data through SetMinMaxWagerAmounts. It unlocks the token
 * dropdown and bet field only when wagering is on and the balance and gas checks pass. Token
 * price, limits and balance live in shared fields that later steps read, and typed bets are
 * debounced and clamped in LimitWagerAmount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class WagerPanel : HomeMenuPanel
    {
        /// <summary>
        /// Single live instance. Awake destroys any later copy, so code reaching
        /// WagerPanel.instance gets the first panel that woke.
        /// </summary>
        public static WagerPanel instance;

        public GameObject wagerButtonPrefab;

        [Header("Main Title")]
        [SerializeField]
        private TextMeshProUGUI gameTitle;

        [Header("PvP Frame")]
        [SerializeField]
        private GameObject pvpFrame;
        [SerializeField]
        private Button oneFrameButton;
        [SerializeField]
        private Button threeFramesButton;
        [SerializeField]
        private Button fiveFramesButton;
        [SerializeField]
        private Button thirtySecLimitButton;
        [SerializeField]
        private Button sixtySecLimitButton;
        [SerializeField]
        private Button noSecLimitButton;
        [SerializeField]
        private Button aimLineOnButton;
        [SerializeField]
        private Button aimLineOffButton;

        [Header("Level Frame")]
        [SerializeField]
        private GameObject levelFrame;
        [SerializeField]
        private TextMeshProUGUI levelText;
        [SerializeField]
        private TextMeshProUGUI timeShotsText;
        [SerializeField]
        private TextMeshProUGUI ballsScoreDistanceText;
        [SerializeField]
        private TextMeshProUGUI timeNumber;
        [SerializeField]
        private TextMeshProUGUI shotsNumber;
        [SerializeField]
        private TextMeshProUGUI ballsToPotNumber;
        [SerializeField]
        private TextMeshProUGUI scoreNumber;
        [SerializeField]
        private TextMeshProUGUI distanceNumber;
        [SerializeField]
        private TextMeshProUGUI oddsNumber;
        [SerializeField]
        private Button nextLevelButton;
        [SerializeField]
        private Button previousLevelButton;

        [Header("Wager Zone")]
        [SerializeField]
        private TMP_InputField betAmountInputField;
        [SerializeField]
        private TMP_Dropdown multitokenDropdown;
        [SerializeField]
        private TextMeshProUGUI betCurrencyText;
        [SerializeField]
        private TextMeshProUGUI betCurrencyPriceText;

        [Header("Warning Zone")]
        [SerializeField]
        private GameObject warningFrame;
        [SerializeField]
        private TextMeshProUGUI warningMessageText;

        [Header("Buttons")]
        [SerializeField]
        private Button startGameButton;
        [SerializeField]
        private Button freePlayGameButton;
        [SerializeField]
        private Button rulesButton;
        [SerializeField]
        private Button leaderboardsButton;
        [SerializeField]
        private Button howToPlayButton;
        [SerializeField]
        private Button backButton;

        [Header("Panels")]
        [SerializeField]
        private GameObject rulesPanel;
        [SerializeField]
        private GameObject howToPlayPanel;

        [Header("Sprites and Images")]
        [SerializeField]
        private Image tokenLogoImage;
        [SerializeField]
        private Image howToPlayImage;
        [SerializeField]
        private Sprite ralvotixLogo;
        [SerializeField]
        private Sprite maticLogo;
        [SerializeField]
        private Sprite neonLogo;
        [SerializeField]
        private Sprite goneLogo;
        [SerializeField]
        private Sprite howToPlayGolfSprite;
        [SerializeField]
        private Sprite howToPlayPoolSprite;

        /// <summary>
        /// Token names shown in the dropdown, in wallet order. SetMultitokenDropdownOptions appends
        /// to this list and OnDisable clears it, so each opening starts from an empty list.
        /// </summary>
        private List<string> tokenOptionsList;
        private int selectedOptionIndex;
        /// <summary>
        /// Stays null from OnDisable until the user makes a dropdown choice.
        /// </summary>
        private string selectedOptionText;
        /// <summary>
        /// Data for the token most recently loaded by SetMinMaxWagerAmounts. Every bet check and
        /// the USD display read these fields, so they describe whichever token load finished last.
        /// </summary>
        private string activeTokenName;
        private float activeTokenBalance;
        private decimal activeTokenPrice;
        private decimal activeTokenMinWagerAmount;
        private decimal activeTokenMaxWagerAmount;
        /// <summary>
        /// Prices cached per token for the life of this object. OnDisable does not clear them, so
        /// reopening the panel reuses any price above zero without fetching again.
        /// </summary>
        private decimal ralvotixPrice;
        private decimal neonPrice;
        /// <summary>
        /// USD bounds read once in Awake and divided by a token price to get the per-token limits.
        /// </summary>
        private decimal minUsdWagerAmount;
        private decimal maxUsdWagerAmount;

        /// <summary>
        /// Handles to the running debounce and dropdown coroutines, kept so a new input or choice
        /// can stop the previous one.
        /// </summary>
        private Coroutine inputFieldCoroutine;
        private Coroutine dropdownCoroutine;

        /// <summary>
        /// Arcade settings entry matching the current mode. SetDefaultLevelForPvE sets it, and
        /// ShowLevel and the level step methods read it.
        /// </summary>
        GolfArcadedModechecker currentGolfSettings;
        PoolArcadedModechecker currentPoolSettings;

        private void Awake()
        {
            // A second copy destroys itself and returns before touching any state or adding button
            // listeners.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;

            // BlockchainApi must already hold its USD wager limits when this panel wakes, since
            // they are read only here.
            minUsdWagerAmount = (decimal)BlockchainApi.instance.UsdWagerLimits.MinWager;
            maxUsdWagerAmount = (decimal)BlockchainApi.instance.UsdWagerLimits.MaxWager;

            tokenOptionsList = new List<string>();

            // Listeners are added once here rather than in OnEnable, so repeated opening and
            // closing does not stack duplicate handlers on the buttons.
            SetButtonsListeners();
        }

        private void Update()
        {
            // Escape hides the whole panel at once, even with the how-to-play panel open, unlike
            // the back button.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                LauncherManager.instance.HideWagerPanel();
            }
        }

        private void OnEnable()
        {
            // Fresh empty options are stored so no level from a previous visit stays selected. PvE
            // later replaces one of them through ShowLevel, while PvP keeps these.
            GameModeSettings.instance.golfWagerOptionSelected = new GolfWagerOption();
            GameModeSettings.instance.poolWagerOptionSelected = new PoolWagerOption();

            // Setup runs as a coroutine because the token price load waits on an async task.
            StartCoroutine(SetUpWagering());
        }

        private void OnDisable()
        {
            // The dropdown options and the list behind them are emptied because
            // SetMultitokenDropdownOptions appends to both on the next opening.
            multitokenDropdown.ClearOptions();
            tokenOptionsList.Clear();
            selectedOptionText = null;
            // SetTextWithoutNotify resets the field without raising its change event, so no wager
            // check runs on a closing panel.
            betAmountInputField.SetTextWithoutNotify("0.00");
            betAmountInputField.placeholder.GetComponent<TextMeshProUGUI>().text = "0.00";
            // All action buttons start locked, and SetUpWagering re-enables them only on the paths
            // that allow it.
            startGameButton.interactable = false;
            freePlayGameButton.interactable = false;
            previousLevelButton.interactable = false;
            nextLevelButton.interactable = false;
        }

        private IEnumerator SetUpWagering()
        {
            // Title and headers are set first so they show even when the early exits below skip
            // the rest.
            SetGameTitleAndHeaders(LauncherManager.instance.gameIndex, LauncherManager.instance.modeIndex);
            warningMessageText.SetText(string.Empty);

            // With wagering switched off the panel stops here: the bet controls stay locked and no
            // token data is loaded. The two messages differ only by whether the pool environment
            // is Pool_Room.
            if (!GameModeSettings.instance.WageringEnabled)
            {
                if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.Pool_Room)
                {
                    warningMessageText.SetText("Wagering is currently unavailable. You'll be able to wager here soon. Try Freeplay for now!");
                }
                else
                {
                    warningMessageText.SetText("Wagering is currently unavailable. You'll be able to wager your $BYTES here soon. Try Freeplay for now!");
                }

                warningFrame.SetActive(true);
                multitokenDropdown.interactable = false;
                betAmountInputField.interactable = false;
                startGameButton.interactable = false;
                yield break;
            }

            // PvP shows the match option buttons and resets them to their defaults. PvE shows the
            // level frame at its default level.
            if (CheckIsPvP())
            {
                levelFrame.SetActive(false);
                pvpFrame.SetActive(true);

                SetDefaultPvPSettings();
            }
            else
            {
                pvpFrame.SetActive(false);
                levelFrame.SetActive(true);

                SetDefaultLevelForPvE(LauncherManager.instance.gameIndex, LauncherManager.instance.modeIndex);

                previousLevelButton.interactable = true;
                nextLevelButton.interactable = true;
            }

            // Waits for the RALVOTIX price and limits. This load also sets MinimumBet and
            // activeTokenBalance, which the checks below use.
            yield return StartCoroutine(SetMinMaxWagerAmounts("RALVOTIX"));

            // Free play unlocks only after the token load finishes, whatever the checks below
            // decide.
            freePlayGameButton.interactable = true;

            // The balance check uses the RALVOTIX data loaded just above, since RALVOTIX is always the token
            // selected when the panel opens.
            if (activeTokenBalance < GameModeSettings.instance.MinimumBet)
            {
                warningMessageText.SetText("Looks like you don't have enough tokens. Try Freeplay for now!");
                warningFrame.SetActive(true);
                multitokenDropdown.interactable = false;
                betAmountInputField.interactable = false;
                startGameButton.interactable = false;
                yield break;
            }
            else if(BlockchainApi.instance.MetakeepWalletTokenDatas[0].tokenBalance < BlockchainApi.instance.MaticGasFee)
            {
                // Reached when the balance in the first wallet token entry is below the gas fee,
                // even if the wager token balance is enough.
                warningMessageText.SetText("You don't have enough POLY to pay for gas. Deposit some to start wagering!");
                warningFrame.SetActive(true);
                multitokenDropdown.interactable = false;
                betAmountInputField.interactable = false;
                startGameButton.interactable = false;
                yield break;
            }
            else
            {
                // Both checks passed. The controls are shown, the dropdown is filled, and the bet
                // field starts at the token's minimum wager.
                warningFrame.SetActive(false);
                multitokenDropdown.interactable = true;
                betAmountInputField.interactable = true;
                multitokenDropdown.gameObject.SetActive(true);
                betAmountInputField.gameObject.SetActive(true);
                SetMultitokenDropdownOptions();
                SetTokenLogo(activeTokenName);
                SetInputField();
                startGameButton.interactable = true;
                yield break;
            }
        }

        /// <summary>
        /// A modeIndex with no case leaves the previous title in place, and any other game index
        /// changes nothing.
        /// </summary>
        private void SetGameTitleAndHeaders(int gameIndex, int modeIndex)
        {
            switch (gameIndex)
            {
                // GOLF
                case 0:
                    {
                        timeShotsText.text = "Shots";
                        // Golf modes below 4 compare by score, and modes 4 and up compare by
                        // distance; for example, modeIndex 5 gives "Distance".
                        ballsScoreDistanceText.text = modeIndex < 4 ? "Score" : "Distance";

                        switch (modeIndex)
                        {
                            case 1:
                                gameTitle.text = "Target Golf";
                                break;
                            case 2:
                                gameTitle.text = "Shrinking Holes";
                                break;
                            case 3:
                                gameTitle.text = "Yard Wide";
                                break;
                            case 4:
                                gameTitle.text = "3rd at High Hill Forest";
                                break;
                            case 5:
                                gameTitle.text = "9th at High Hill Forest";
                                break;
                            case 6:
                                gameTitle.text = "13th at High Hill Forest";
                                break;
                            case 7:
                                gameTitle.text = "1st at Heretic";
                                break;
                            case 8:
                                gameTitle.text = "2nd at Heretic";
                                break;
                            case 9:
                                gameTitle.text = "3rd at Heretic";
                                break;
                        }

                        break;
                    }
                // POOL
                case 1:
                    {
                        timeShotsText.text = "Time";
                        ballsScoreDistanceText.text = "Balls to pot";

                        switch (modeIndex)
                        {
                            case 1:
                                gameTitle.text = "Speed Pool";
                                break;
                            case 2:
                                gameTitle.text = "Combo Pool";
                                break;
                            case 3:
                                gameTitle.text = "Colour Pool";
                                break;
                            case 4:
                                gameTitle.text = "Perfect Potter";
                                break;
                            case 5:
                                gameTitle.text = "Multiplayer";
                                break;
                        }
                        break;
                    }
            }
        }

        private void SetButtonsListeners()
        {
            // Listeners run in the order they were added, so the panel closes before the game
            // starts.
            startGameButton.onClick.AddListener(ClosePanel);
            startGameButton.onClick.AddListener(LauncherManager.instance.StartGame);

            freePlayGameButton.onClick.AddListener(ClosePanel);
            // SetFreeToPlay sits between ClosePanel and StartGame so the zero wager and default
            // token are written before StartGame runs.
            freePlayGameButton.onClick.AddListener(SetFreeToPlay);
            freePlayGameButton.onClick.AddListener(LauncherManager.instance.StartGame);

            rulesButton.onClick.AddListener(ShowRulesPanel);

            leaderboardsButton.onClick.AddListener(homeMenuController.OpenLeaderboards);

            howToPlayButton.onClick.AddListener(ShowHowToPlayPanel);

            // Back first closes the how-to-play panel if it is open, and only otherwise hides the
            // wager panel. The rules panel is not checked.
            backButton.onClick.AddListener(() =>
            {
                if (howToPlayPanel.activeSelf)
                {
                    howToPlayPanel.SetActive(false);
                }
                else
                {
                    LauncherManager.instance.HideWagerPanel();
                }
            });

            SetFrameButtons();
            SetTimeLimitButtons();
            SetAimLineButtons();

            nextLevelButton.onClick.AddListener(GoToNextLevel);
            previousLevelButton.onClick.AddListener(GoToPreviousLevel);
        }

        /// <summary>
        /// Public entry for other code. Start unlocks only when the loaded token balance reaches
        /// MinimumBet; for example, a balance of 8 against a minimum of 10 leaves it locked.
        /// </summary>
        public void ActivateButtons()
        {
            startGameButton.interactable = activeTokenBalance >= GameModeSettings.instance.MinimumBet;
            freePlayGameButton.interactable = true;
        }

        /// <summary>
        /// Loads the named token as the active token and turns the USD wager limits into token
        /// amounts. The price comes from the cache or a fetch. A zero price is retried after 2
        /// seconds with retries counting down from 3, so there are up to four attempts. When
        /// retries run out, it shows a warning for 3 seconds and moves the dropdown back to index
        /// 0, keeping the limits and MinimumBet from the previous load.
        /// </summary>
        private IEnumerator SetMinMaxWagerAmounts(string tokenName, int retries = 3)
        {
            // SetActiveTokenData must come first, since the name, balance and contract address
            // below are read from ActiveTokenData.
            BlockchainApi.instance.SetActiveTokenData(tokenName);
            activeTokenName = BlockchainApi.instance.ActiveTokenData.tokenName;
            activeTokenBalance = BlockchainApi.instance.ActiveTokenData.tokenBalance;

            // Reuse a token price that was already fetched.
            if (tokenName == "RALVOTIX" && ralvotixPrice > 0)
            {
                activeTokenPrice = ralvotixPrice;
            }
            else if (tokenName == "NEON" && neonPrice > 0)
            {
                activeTokenPrice = neonPrice;
            }
            else
            {
                var TokenPriceTask = BlockchainApi.instance.GetTokenPrice(BlockchainApi.instance.ActiveTokenData.contractAddress, "USD");
                
                // The frame loop waits on the task without blocking. The price is then read from
                // ActiveTokenDataPrice, not from the task result.
                yield return new WaitUntil(() => TokenPriceTask.IsCompleted);

                activeTokenPrice = BlockchainApi.instance.ActiveTokenDataPrice;

                // A zero price is cached too, but the cache check needs a price above zero, so a
                // retry fetches again.
                if (tokenName == "RALVOTIX")
                {
                    ralvotixPrice = activeTokenPrice;
                }
                else if (tokenName == "NEON")
                {
                    neonPrice = activeTokenPrice;
                }
            }

            if (activeTokenPrice == 0)
            {
                if (retries > 0)
                {
                    Debug.LogWarning($"{activeTokenName} price is {activeTokenPrice}, retrying... ({retries} left)");
                    yield return new WaitForSeconds(2);
                    // Yielding the nested enumerator runs the retry inside this coroutine. The
                    // yield break after it stops this call from going on with the zero price.
                    yield return SetMinMaxWagerAmounts(tokenName, retries - 1);
                    yield break;
                }

                // Otherwise, let the user know they can't wager this token at the moment
                // and set it back to RALVOTIX.

                warningFrame.SetActive(true);
                warningMessageText.SetText($"{activeTokenName} price is still {activeTokenPrice} after retries. Setting back to RALVOTIX!");

                yield return new WaitForSeconds(3);

                warningFrame.SetActive(false);
                warningMessageText.SetText(string.Empty);

                // Setting the dropdown value can start a new selection through
                // SetSelectedTokenForWagering if that handler is wired to the dropdown's change
                // event. Index 0 is taken to be RALVOTIX.
                multitokenDropdown.value = 0;
                yield break;
            }

            // For example, a 1 USD minimum at a price of 0.25 gives 1 / 0.25 = 4 tokens.
            // Math.Round on decimal rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            activeTokenMinWagerAmount = Math.Round(minUsdWagerAmount / activeTokenPrice);
            activeTokenMaxWagerAmount = Math.Round(maxUsdWagerAmount / activeTokenPrice);

            // MinimumBet holds the whole-token minimum that SetUpWagering and ActivateButtons
            // compare the balance against.
            GameModeSettings.instance.MinimumBet = (int)activeTokenMinWagerAmount;

            Debug.Log($"Active token: {activeTokenName}, token price: {activeTokenPrice}, minimum token wager: {activeTokenMinWagerAmount}, maximum token wager: {activeTokenMaxWagerAmount}");
        }

        #region Wagering PVP

        /// <summary>
        /// Defaults are written both to the controller and to the ticks: one frame, a 30-second
        /// shot timer and the aim line on.
        /// </summary>
        private void SetDefaultPvPSettings()
        {
            homeMenuController.SetFrames(1);
            HighlightFramesButton(oneFrameButton);

            homeMenuController.SetShotTimeLimit(30);
            HighlightTimerButton(thirtySecLimitButton);

            homeMenuController.SetAim(1);
            HighlightAimLineButton(aimLineOnButton);
        }

        /// <summary>
        /// Each button needs a child named Tick. Every tick in the group is cleared and only the
        /// given button's tick is shown.
        /// </summary>
        private void HighlightFramesButton(Button button)
        {
            oneFrameButton.transform.Find("Tick").gameObject.SetActive(false);
            threeFramesButton.transform.Find("Tick").gameObject.SetActive(false);
            fiveFramesButton.transform.Find("Tick").gameObject.SetActive(false);

            button.transform.Find("Tick").gameObject.SetActive(true);
        }

        private void HighlightTimerButton(Button button)
        {
            thirtySecLimitButton.transform.Find("Tick").gameObject.SetActive(false);
            sixtySecLimitButton.transform.Find("Tick").gameObject.SetActive(false);
            noSecLimitButton.transform.Find("Tick").gameObject.SetActive(false);

            button.transform.Find("Tick").gameObject.SetActive(true);
        }

        private void HighlightAimLineButton(Button button)
        {
            aimLineOnButton.transform.Find("Tick").gameObject.SetActive(false);
            aimLineOffButton.transform.Find("Tick").gameObject.SetActive(false);

            button.transform.Find("Tick").gameObject.SetActive(true);
        }

        /// <summary>
        /// Each button gets two listeners, one storing the value on the controller and one moving
        /// the tick, so a click updates both.
        /// </summary>
        private void SetFrameButtons()
        {
            oneFrameButton.onClick.AddListener(() => homeMenuController.SetFrames(1));
            threeFramesButton.onClick.AddListener(() => homeMenuController.SetFrames(3));
            fiveFramesButton.onClick.AddListener(() => homeMenuController.SetFrames(5));

            oneFrameButton.onClick.AddListener(() => HighlightFramesButton(oneFrameButton));
            threeFramesButton.onClick.AddListener(() => HighlightFramesButton(threeFramesButton));
            fiveFramesButton.onClick.AddListener(() => HighlightFramesButton(fiveFramesButton));
        }

        private void SetTimeLimitButtons()
        {
            thirtySecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(30));
            sixtySecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(60));
            // The no-limit button stores a time limit of 0.
            noSecLimitButton.onClick.AddListener(() => homeMenuController.SetShotTimeLimit(0));

            thirtySecLimitButton.onClick.AddListener(() => HighlightTimerButton(thirtySecLimitButton));
            sixtySecLimitButton.onClick.AddListener(() => HighlightTimerButton(sixtySecLimitButton));
            noSecLimitButton.onClick.AddListener(() => HighlightTimerButton(noSecLimitButton));
        }

        private void SetAimLineButtons()
        {
            aimLineOnButton.onClick.AddListener(() => homeMenuController.SetAim(1));
            // The aim line is stored as 1 for on and 0 for off.
            aimLineOffButton.onClick.AddListener(() => homeMenuController.SetAim(0));

            aimLineOnButton.onClick.AddListener(() => HighlightAimLineButton(aimLineOnButton));
            aimLineOffButton.onClick.AddListener(() => HighlightAimLineButton(aimLineOffButton));
        }

        #endregion

        #region Wagering PVE

        /// <summary>
        /// Finds the arcade settings entry whose ArcadeTypeName equals the current mode enum's name
        /// and shows its second wager option (index 1) as the default level, so each entry needs at
        /// least two options. Pool mode 5 is PvP and is skipped.
        /// </summary>
        private void SetDefaultLevelForPvE(int gameIndex, int modeIndex)
        {
            switch (gameIndex)
            {
                case 0:
                    {
                        for (int i = 0; i < GameModeSettings.instance.GolfArcadeModeSettings.Length; i++)
                        {
                            if (ModeSelector.GolfArcadeGameMode.ToString() == GameModeSettings.instance.GolfArcadeModeSettings[i].ArcadeTypeName)
                            {
                                currentGolfSettings = GameModeSettings.instance.GolfArcadeModeSettings[i];
                                // Par-3 golf modes show distance and the others show score. Time
                                // and balls to pot belong to pool and are hidden.
                                distanceNumber.gameObject.SetActive(ModeSelector.IsArcadePar3Mode());
                                scoreNumber.gameObject.SetActive(!ModeSelector.IsArcadePar3Mode());
                                timeNumber.gameObject.SetActive(false);
                                ballsToPotNumber.gameObject.SetActive(false);
                                ShowLevel(currentGolfSettings.WagerOptions[1]);
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        if (modeIndex != 5)
                        {
                            for (int i = 0; i < GameModeSettings.instance.PoolArcadeModeSettings.Length; i++)
                            {
                                if (ModeSelector.PoolArcadeGameMode.ToString() == GameModeSettings.instance.PoolArcadeModeSettings[i].ArcadeTypeName)
                                {
                                    currentPoolSettings = GameModeSettings.instance.PoolArcadeModeSettings[i];
                                    // Pool shows time and balls to pot, so the golf-only numbers
                                    // are hidden.
                                    shotsNumber.gameObject.SetActive(false);
                                    distanceNumber.gameObject.SetActive(false);
                                    scoreNumber.gameObject.SetActive(false);
                                    ShowLevel(currentPoolSettings.WagerOptions[1]);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Fills the level frame and makes this option the selected golf wager. Next is hidden on
        /// the last entry's level and previous on level 1, and their labels show the neighbouring
        /// level numbers even while hidden.
        /// </summary>
        private void ShowLevel(GolfWagerOption wagerOption)
        {
            levelText.text = "Level " + wagerOption.DifficultyLevel;
            shotsNumber.text = wagerOption.Shots.ToString();
            // A distance of 0 is shown as "Hole-in-one" rather than a number.
            distanceNumber.text = wagerOption.Distance == 0 ? "Hole-in-one" : wagerOption.Distance.ToString();
            scoreNumber.text = wagerOption.Score.ToString();
            oddsNumber.text = wagerOption.Odds.ToString();
            nextLevelButton.gameObject.SetActive(wagerOption.DifficultyLevel != currentGolfSettings.WagerOptions[currentGolfSettings.WagerOptions.Length - 1].DifficultyLevel);
            nextLevelButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = (wagerOption.DifficultyLevel + 1).ToString();
            previousLevelButton.gameObject.SetActive(wagerOption.DifficultyLevel != 1);
            previousLevelButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = (wagerOption.DifficultyLevel - 1).ToString();

            // Selecting golf clears the pool selection, so only one game's option is set at a
            // time.
            GameModeSettings.instance.golfWagerOptionSelected = wagerOption;
            GameModeSettings.instance.poolWagerOptionSelected = null;
        }

        /// <summary>
        /// Pool counterpart of the golf ShowLevel. It shows time and balls to pot and clears the
        /// golf selection instead.
        /// </summary>
        private void ShowLevel(PoolWagerOption wagerOption)
        {
            levelText.text = "Level " + wagerOption.DifficultyLevel;
            timeNumber.text = wagerOption.Time.ToString();
            ballsToPotNumber.text = wagerOption.BallsToPot.ToString();
            oddsNumber.text = wagerOption.Odds.ToString();
            nextLevelButton.gameObject.SetActive(wagerOption.DifficultyLevel != currentPoolSettings.WagerOptions[currentPoolSettings.WagerOptions.Length - 1].DifficultyLevel);
            nextLevelButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = (wagerOption.DifficultyLevel + 1).ToString();
            previousLevelButton.gameObject.SetActive(wagerOption.DifficultyLevel != 1);
            previousLevelButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = (wagerOption.DifficultyLevel - 1).ToString();

            GameModeSettings.instance.poolWagerOptionSelected = wagerOption;
            GameModeSettings.instance.golfWagerOptionSelected = null;
        }

        /// <summary>
        /// Steps one level up. The code treats WagerOptions[i] as level i + 1, so the current
        /// DifficultyLevel is the index of the next entry: level 2 sits at index 1, and index 2
        /// gives level 3. The next button is hidden on the last level, which keeps the index in
        /// range.
        /// </summary>
        private void GoToNextLevel()
        {
            if (LauncherManager.instance.gameIndex == 0)
            {
                int nextLevel = GameModeSettings.instance.golfWagerOptionSelected.DifficultyLevel;
                GameModeSettings.instance.golfWagerOptionSelected = currentGolfSettings.WagerOptions[nextLevel];
                ShowLevel(GameModeSettings.instance.golfWagerOptionSelected);
            }
            if (LauncherManager.instance.gameIndex == 1)
            {
                int nextLevel = GameModeSettings.instance.poolWagerOptionSelected.DifficultyLevel;
                GameModeSettings.instance.poolWagerOptionSelected = currentPoolSettings.WagerOptions[nextLevel];
                ShowLevel(GameModeSettings.instance.poolWagerOptionSelected);
            }
        }

        /// <summary>
        /// Steps one level down using the same mapping: level 3 sits at index 2, and subtracting 2
        /// gives index 1, which is level 2. The previous button is hidden on level 1, where the
        /// index would be -1.
        /// </summary>
        private void GoToPreviousLevel()
        {
            if (LauncherManager.instance.gameIndex == 0)
            {
                int previousLevel = GameModeSettings.instance.golfWagerOptionSelected.DifficultyLevel - 2;
                GameModeSettings.instance.golfWagerOptionSelected = currentGolfSettings.WagerOptions[previousLevel];
                ShowLevel(GameModeSettings.instance.golfWagerOptionSelected);
            }
            if (LauncherManager.instance.gameIndex == 1)
            {
                int previousLevel = GameModeSettings.instance.poolWagerOptionSelected.DifficultyLevel - 2;
                GameModeSettings.instance.poolWagerOptionSelected = currentPoolSettings.WagerOptions[previousLevel];
                ShowLevel(GameModeSettings.instance.poolWagerOptionSelected);
            }
        }

        #endregion

        /// <summary>
        /// Keeps every non-empty, active token from the wallet token list in list order, so
        /// dropdown index 0 is the first token kept.
        /// </summary>
        private void SetMultitokenDropdownOptions()
        {
            string tokenName;

            for (int i = 0; i < BlockchainApi.instance.MetakeepWalletTokenDatas.Count; i++)
            {
                tokenName = BlockchainApi.instance.MetakeepWalletTokenDatas[i].tokenName;

                if (string.IsNullOrEmpty(tokenName) == false && BlockchainApi.instance.IsTokenActive(tokenName))
                {
                    // Only PvP allows tokens other than RALVOTIX. In PvE the list holds at most RALVOTIX, if
                    // it is active.
                    if (CheckIsPvP() || tokenName == "RALVOTIX")
                    {
                        tokenOptionsList.Add(tokenName);
                    }
                }
            }

            multitokenDropdown.AddOptions(tokenOptionsList);
        }

        /// <summary>
        /// Takes a dropdown index and stores its label. It then restarts the token load, so only
        /// the coroutine for the latest choice keeps running.
        /// </summary>
        public void SetSelectedTokenForWagering(int value)
        {
            selectedOptionIndex = value;
            selectedOptionText = multitokenDropdown.options[selectedOptionIndex].text;

            if (dropdownCoroutine != null)
            {
                StopCoroutine(dropdownCoroutine);
            }

            dropdownCoroutine = StartCoroutine(SetSelectedTokenForWageringCO());
        }

        /// <summary>
        /// The logo changes at once, while the field waits until the new token's price and limits
        /// are loaded and is then refilled with its minimum. Setting text, unlike
        /// SetTextWithoutNotify, raises the field's change event.
        /// </summary>
        IEnumerator SetSelectedTokenForWageringCO()
        {
            SetTokenLogo(selectedOptionText);
            yield return SetMinMaxWagerAmounts(selectedOptionText);
            betAmountInputField.text = activeTokenMinWagerAmount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Token names with no case leave the current logo.
        /// </summary>
        private void SetTokenLogo(string tokenName)
        {
            switch (tokenName)
            {
                case "RALVOTIX":
                    tokenLogoImage.sprite = ralvotixLogo;
                    break;
                case "MATIC":
                    tokenLogoImage.sprite = maticLogo;
                    break;
                case "NEON":
                    tokenLogoImage.sprite = neonLogo;
                    break;
                case "GONE":
                    tokenLogoImage.sprite = goneLogo;
                    break;
            }
        }

        private void SetInputField()
        {
            // DecimalNumber limits typing to a number. The invariant format writes "." as the
            // separator to match the invariant parse in SetInputValueForWagering; for example, a
            // minimum of 4 shows as 4.00.
            betAmountInputField.contentType = TMP_InputField.ContentType.DecimalNumber;
            betAmountInputField.text = activeTokenMinWagerAmount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Handles the bet field's text. An empty field applies the minimum at once, and unparsable
        /// text is logged and leaves the last wager. A number is checked only after a 1.5-second
        /// pause, and each new value stops the pending check, so typing 1, 12, 125 quickly checks
        /// only 125.
        /// </summary>
        public void SetInputValueForWagering(string value)
        {
            if (value == "")
            {
                betAmountInputField.placeholder.GetComponent<TextMeshProUGUI>().text = activeTokenMinWagerAmount.ToString("0.00");
                DisplayWagerUsdEquivalent(activeTokenMinWagerAmount);
                SetWagerAmount(activeTokenMinWagerAmount);
                return;
            }

            if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal inputValue))
            {
                Debug.LogError("WagerPanel:: Error converting input field into a decimal number!");
                return;
            }

            if (inputFieldCoroutine != null)
            {
                StopCoroutine(inputFieldCoroutine);
            }

            inputFieldCoroutine = StartCoroutine(LimitWagerAmount(inputValue));
        }

        /// <summary>
        /// Clamps a typed bet after the pause. In PvE with a balance of 50, a minimum of 10 and a
        /// maximum of 100, an input of 200 first drops to 50 with the balance message, waiting its
        /// 3 seconds. It then passes the range check, and Start stays on since 50 &lt;= 50. An
        /// input of 5 rises to 10, and its range message shows without waiting.
        /// </summary>
        private IEnumerator LimitWagerAmount(decimal value)
        {
            yield return new WaitForSeconds(1.5f);

            string message;

            if (value > (decimal)activeTokenBalance)
            {
                value = (decimal)activeTokenBalance;
                message = $"Wager amount can't be greater than your balance";
                yield return StartCoroutine(DisplayLimitMessage(value, message));
            }

            bool isValueLessThanMinimum = value < activeTokenMinWagerAmount;
            // PvP has no maximum, so there only values under the minimum are raised.
            bool isValueGreaterThanMaximum = value > activeTokenMaxWagerAmount && !CheckIsPvP();
            if (isValueLessThanMinimum || isValueGreaterThanMaximum)
            {
                if (CheckIsPvP())
                {
                    value = value < activeTokenMinWagerAmount ? activeTokenMinWagerAmount : value;
                    message = $"Minimum wager is: {activeTokenMinWagerAmount} {activeTokenName}";
                }
                else
                {
                    value = Math.Clamp(value, activeTokenMinWagerAmount, activeTokenMaxWagerAmount);
                    message = $"Minimum wager is: {activeTokenMinWagerAmount} {activeTokenName}. Maximum wager is: {activeTokenMaxWagerAmount} {activeTokenName}";
                }

                StartCoroutine(DisplayLimitMessage(value, message));
            }

            // Start unlocks only if the final value is within the balance, so a minimum above the
            // balance leaves it locked.
            startGameButton.interactable = value <= (decimal)activeTokenBalance;
            DisplayWagerUsdEquivalent(value);
            SetWagerAmount(value);
        }

        private IEnumerator DisplayLimitMessage(decimal wagerAmount, string message)
        {
            // The text is set without notify, so showing the clamped value does not restart
            // SetInputValueForWagering.
            betAmountInputField.SetTextWithoutNotify(wagerAmount.ToString("0.00"));
            warningFrame.SetActive(true);
            warningMessageText.SetText(message);

            yield return new WaitForSeconds(3f);
            warningFrame.SetActive(false);
            warningMessageText.SetText(string.Empty);
        }

        /// <summary>
        /// Multiplies tokens by the loaded price, so 40 tokens at 0.25 shows 10.00, labelled with
        /// the player's currency name from BlockchainApi.
        /// </summary>
        private void DisplayWagerUsdEquivalent(decimal tokenWagerAmount)
        {
            decimal usdEquivalent = tokenWagerAmount * activeTokenPrice;
            betCurrencyText.text = BlockchainApi.instance.PlayerNativeCurrency;
            betCurrencyPriceText.text = usdEquivalent.ToString("0.00");
        }

        /// <summary>
        /// Stores the bet and its token in GameModeSettings, where the started game reads them.
        /// </summary>
        private void SetWagerAmount(decimal value)
        {
            GameModeSettings.instance.WagerAmount = (float)value;
            // With no dropdown choice made yet, the wager falls back to RALVOTIX, the token loaded when
            // the panel opens.
            GameModeSettings.instance.BetActiveTokenName = string.IsNullOrEmpty(selectedOptionText) ? "RALVOTIX" : selectedOptionText;
        }

        /// <summary>
        /// Only pool (game 1) mode 5 counts as PvP, and every other mode uses the PvE level frame.
        /// </summary>
        public bool CheckIsPvP()
        {
            return LauncherManager.instance.gameIndex == 1 && LauncherManager.instance.modeIndex == 5;
        }

        /// <summary>
        /// Free play stores a zero wager under RALVOTIX, whatever token the dropdown shows.
        /// </summary>
        private void SetFreeToPlay()
        {
            GameModeSettings.instance.WagerAmount = 0;
            GameModeSettings.instance.BetActiveTokenName = "RALVOTIX";
        }

        private void ShowRulesPanel()
        {
            rulesPanel.SetActive(true);
        }

        /// <summary>
        /// Picks the golf or pool image by game index, and any other index keeps the current image.
        /// </summary>
        private void ShowHowToPlayPanel()
        {
            if (LauncherManager.instance.gameIndex == 0)
            {
                howToPlayImage.sprite = howToPlayGolfSprite;
            }
            else if(LauncherManager.instance.gameIndex == 1)
            {
                howToPlayImage.sprite = howToPlayPoolSprite;
            }
            howToPlayPanel.SetActive(true);
        }
    }

}
