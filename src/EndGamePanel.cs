/*
 * Shows the end-of-match results panel, keeping only one instance. Both Show overloads open a
 * loading panel and settle the result: the pool overload takes the player's isWinner flag, and the
 * other runs a golf or par-3 CheckWin unless the player cheated. They then pay out any gained
 * grind tokens plus a bonus and wait three seconds. After that they reveal the panel, hide the
 * Environment object and fill in the message, XP and token rows. GrindTotalBonusTokens must run
 * before SetMessageAndTokenSection, because the totals read totalBonusTokens. Hide resets all of
 * this and runs on every active scene change.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Localization.Components;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using TMPro;
using System;
using Newtonsoft.Json.Linq;

public class EndGamePanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; any later instance destroys its own GameObject, so only the first one remains.
    /// </summary>
    public static EndGamePanel instance;

    /// <summary>
    /// True from the moment a Show reveals the panel until Hide runs.
    /// </summary>
    public bool WasOpened { get; private set; }
    /// <summary>
    /// When set, the golf Show skips CheckWin, so the result stays false and the loss branch is
    /// used; Hide clears it.
    /// </summary>
    public bool PlayerCheated { get; set; }

    [Header("Token Section")]
    [SerializeField] private TextMeshProUGUI wagerText;
    [SerializeField] private TextMeshProUGUI wagerAmountText;
    [SerializeField] private TextMeshProUGUI winLossText;
    [SerializeField] private TextMeshProUGUI winLossAmountText;
    [SerializeField] private TextMeshProUGUI bonusText;
    [SerializeField] private TextMeshProUGUI bonusAmountText;
    [SerializeField] private TextMeshProUGUI houseFeeText;
    [SerializeField] private TextMeshProUGUI houseFeeAmountText;
    [SerializeField] private TextMeshProUGUI totalRALVOTIXText;
    [SerializeField] private TextMeshProUGUI totalRALVOTIXAmountText;

    [Header("XP Section")]
    [SerializeField] private TextMeshProUGUI gainedXPAmountText;
    [SerializeField] private TextMeshProUGUI XPBonusAmountText;

    [Header("Messages")]
    [SerializeField] private Image frameImage;
    [SerializeField] private Sprite winBox;
    [SerializeField] private Sprite loseBox;
    [SerializeField] private Sprite forfeitBox;
    [SerializeField] private LocalizeStringEvent endMessageEvent;
    [SerializeField] private TextMeshProUGUI dateAndTimeText;

    [Header("Buttons and Objects")]
    [SerializeField] private Button buyButton;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button playAgainButton;

    [SerializeField] private TournamentEndGamePanel tournamentEndGamePanel;


    private GameController gameController;
    private GameObject environment;
    /// <summary>
    /// Gained tokens plus their reward bonus, set by GrindTotalBonusTokens and shown in the bonus
    /// and total rows.
    /// </summary>
    private float totalBonusTokens;
    /// <summary>
    /// Net amount shown in the total row; its formula depends on whether the panel shows a win, a
    /// loss or practice.
    /// </summary>
    private float totalRALVOTIXAmount;
    /// <summary>
    /// Computed only for a win, as WinAmount times the house fee rate.
    /// </summary>
    private float houseFee;


    [SerializeField] private GameObject ralvotixDisabledPanel;
    [SerializeField] private GameObject mainPanel;

    [SerializeField] private Sprite ralvotixIcon;
    [SerializeField] private Sprite maticIcon;
    [SerializeField] private Sprite neonIcon;
    [SerializeField] private Sprite goneIcon;
    [SerializeField] private Image tokenImage;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Only the surviving instance subscribes, so Hide runs on each active scene change.
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    private void SceneManager_activeSceneChanged(Scene destroyedScene, Scene loadedScene)
    {
        Hide();
    }

    /// <summary>
    /// Because this is async void, callers cannot await it; the panel appears only after the win
    /// check, the payout and the three-second delay finish.
    /// </summary>
    public async void Show(string endMessageOverride = "")
    {
        if (gameController == null)
        {
            gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        }

        LoadingResultPanel.instance.OpenPanel();

        bool result = false;

        if (!PlayerCheated)
        {
            // Par-3 arcade mode uses the par-3 manager's win check, and every other mode uses the
            // score manager.
            if (ModeSelector.IsArcadePar3Mode())
            {
                result = await gameController.GetPar3Manager().CheckWin();
            }
            else
            {
                result = await gameController.GetScoreManager().CheckWin();
            }
        }
        // Must finish before SetMessageAndTokenSection, which reads totalBonusTokens.
        await GrindTotalBonusTokens();

        //add a 3 seconds delay
        await Task.Delay(3000);

        LoadingResultPanel.instance.ClosePanel();

        gameObject.SetActive(true);
        WasOpened = true;
        Debug.Log("EndGamePanel:: OPEN");

        DisableEnvironment();

        // A non-empty endMessageOverride replaces the result message and frame chosen here.
        SetMessageAndTokenSection(result, endMessageOverride);

        AccountProfile.instance.SavePlayerStats();
        LeaderboardManager.Instance.SaveGlobalLeaderboardDatas();

        //save golf leaderboard
        //Its not Arcade Practice
        if (!ModeSelector.IsArcadePar3Mode())
            LeaderboardManager.Instance.SaveGolfLeaderboardDatas();

        // Runs after the payout and the stats saving; the profile UI is re-enabled only once this
        // completes.
        await BlockchainApi.instance.GetTokenBalances();

        // Refresh Player Profile UI
        PlayerProfileUI.instance.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// A player in a tournament is sent to the tournament end panel instead, and none of the payout
    /// or saving below runs.
    /// </summary>
    public async void Show(BallPool.BallPoolPlayer player, string endMessageOverride = "")
    {
        if(TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
        {
            tournamentEndGamePanel = GameObject.Find("UI/MainCanvas/TournamentEndGamePanel").GetComponent<TournamentEndGamePanel>();
            tournamentEndGamePanel.Show(player);
            LoadingResultPanel.instance.ClosePanel();
            return;
        }
        
        LoadingResultPanel.instance.OpenPanel();

        // The result comes straight from the pool player's isWinner flag rather than from a
        // CheckWin call.
        bool result = player.isWinner;

        await GrindTotalBonusTokens();

        //add a 3 seconds delay
        await Task.Delay(3000);

        LoadingResultPanel.instance.ClosePanel();

        gameObject.SetActive(true);
        WasOpened = true;
        Debug.Log("EndGamePanel:: OPEN");

        DisableEnvironment();


        SetMessageAndTokenSection(result, endMessageOverride);

        // Online matches hide Play Again and move Continue to local x 0, keeping its y and z, so
        // it sits alone in the centre.
        if (ModeSelector.MatchType == MatchTypeSelected.online)
        {
            playAgainButton.gameObject.SetActive(false);
            Vector3 continueButtonLocalPosition = continueButton.transform.localPosition;
            continueButton.transform.localPosition = new Vector3(0, continueButtonLocalPosition.y, continueButtonLocalPosition.z);
        }

        AccountProfile.instance.SavePlayerStats();
        LeaderboardManager.Instance.SaveGlobalLeaderboardDatas();
        // Pool matches save the pool leaderboard where the golf variant saves the golf one.
        LeaderboardManager.Instance.SavePoolLeaderboardDatas();

        await BlockchainApi.instance.GetTokenBalances();

        // Refresh Player Profile UI
        PlayerProfileUI.instance.transform.GetChild(0).gameObject.SetActive(true);


    }

    /// <summary>
    /// Reads GainedTokens and, when it is positive, adds the reward bonus and sends the sum to the
    /// grind payout. For example, 10 gained with a bonus of 2 pays 12. At zero or below, nothing is
    /// sent and totalBonusTokens keeps that value.
    /// </summary>
    private async Task GrindTotalBonusTokens()
    {
        totalBonusTokens = GameModeSettings.instance.GainedTokens;

        if (totalBonusTokens > 0f)
        {
            totalBonusTokens += RewardManager.GetTokenBonus(totalBonusTokens);
            await BlockchainApi.instance.PlayerGrindTokenWin(totalBonusTokens);
        }
    }

    private void DisableEnvironment()
    {
        // Looked up by name on each call, and a missing Environment object is ignored.
        environment = GameObject.Find("Environment");
        if (environment != null)
        {
            environment.SetActive(false);
        }
    }

    /// <summary>
    /// The wager and bonus rows are made visible first because PracticeEndGamePanel hides them. The
    /// XP and token icon are then set, and the branch follows WageringEnabled. The override check
    /// comes last, so it wins over both wagering branches.
    /// </summary>
    private void SetMessageAndTokenSection(bool result, string endMessageOverride = "")
    {
        dateAndTimeText.text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        wagerText.gameObject.SetActive(true);
        bonusText.gameObject.SetActive(true);

        SetXPSection();

        SetTokenImage();

        // Without wagering, only the thank-you panel shows. The practice case returns here, before
        // the override check, so endMessageOverride does not apply to it and the frame sprite is
        // left unchanged.
        if (!GameModeSettings.instance.WageringEnabled)
        {
            RALVOTIXDisabledPanel();

            if (ModeSelector.MatchType == MatchTypeSelected.Practice)
            {
                endMessageEvent.StringReference =
                    new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 3");

                AudioManager.instance.PlayDelay("win", 2f);
                return;
            }
            else
            {
                if (result)
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 4");

                    AudioManager.instance.PlayDelay("win", 2f);
                    frameImage.sprite = winBox;
                }
                else
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 5");

                    AudioManager.instance.PlayDelay("lose", 2f);
                    frameImage.sprite = loseBox;
                }
            }
        }

        // With wagering, the sound and frame follow the result. Practice always shows message 3
        // and the practice totals, whether the result is a win or a loss.
        if (GameModeSettings.instance.WageringEnabled)
        {
            RALVOTIXEnabledPanel();
            if (result)
            {
                AudioManager.instance.PlayDelay("win", 2f);
                frameImage.sprite = winBox;

                if (ModeSelector.MatchType == MatchTypeSelected.Practice)
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 3");
                    PracticeEndGamePanel();
                }
                else
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 4");
                    WinEndGamePanel();
                }
            }
            else
            {
                AudioManager.instance.PlayDelay("lose", 2f);
                frameImage.sprite = loseBox;

                if (ModeSelector.MatchType == MatchTypeSelected.Practice)
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 3");
                    PracticeEndGamePanel();
                }
                else
                {
                    endMessageEvent.StringReference =
                        new LocalizedString("dorveMex_String_Table", "EndGamePanel Message 5");
                    LoseEndGamePanel();
                }
            }
        }

        // The override also switches the frame to the forfeit sprite.
        if (endMessageOverride != "")
        {
            endMessageEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", endMessageOverride);
            frameImage.sprite = forfeitBox;
        }
    }

    private void RALVOTIXEnabledPanel()
    {
        mainPanel.SetActive(true);
        ralvotixDisabledPanel.SetActive(false);
    }

    private void RALVOTIXDisabledPanel()
    {
        mainPanel.SetActive(false);
        ralvotixDisabledPanel.SetActive(true);

        ralvotixDisabledPanel.GetComponent<TextMeshProUGUI>().text =
            $"Thanks for playing, {AccountProfile.instance.UserData.userName}!";
    }

    /// <summary>
    /// The total is WinAmount plus the bonus minus the house fee. For example, a WinAmount of 100,
    /// a bonus of 5 and a fee rate of 0.05 give a fee of 5 and a total of 100.
    /// </summary>
    private void WinEndGamePanel()
    {
        wagerAmountText.text = GameModeSettings.instance.WagerAmount.ToString("F2");

        winLossText.text = "Win";
        winLossAmountText.text = "+" + GameModeSettings.instance.WinAmount.ToString("F2");

        bonusAmountText.text = "+" + totalBonusTokens.ToString("F2");

        houseFee = GameModeSettings.instance.WinAmount * RewardManager.GetHouseFee();
        houseFeeText.gameObject.SetActive(true);
        houseFeeAmountText.text = "-" + houseFee.ToString("F2");

        totalRALVOTIXText.text = "Total " + BlockchainApi.instance.ActiveTokenData.tokenName + " Gained";
        totalRALVOTIXAmount = GameModeSettings.instance.WinAmount + totalBonusTokens - houseFee;
        Debug.Log(string.Format("Total RALVOTIX Gained = Win + Bonus - House Fee / {0} + {1} - {2} = {3}",
            GameModeSettings.instance.WinAmount, totalBonusTokens, houseFee, totalRALVOTIXAmount));
        totalRALVOTIXAmountText.text = "+" + totalRALVOTIXAmount.ToString("F2");
    }

    /// <summary>
    /// The total is the bonus minus the wager; there is no house fee on a loss. For example, a
    /// bonus of 2 and a wager of 10 give -8, labelled Lost. A positive total is labelled Gained,
    /// and exactly zero gets the plain label.
    /// </summary>
    private void LoseEndGamePanel()
    {
        wagerAmountText.text = GameModeSettings.instance.WagerAmount.ToString("F2");

        winLossText.text = "Loss";
        winLossAmountText.text = "-" + GameModeSettings.instance.WagerAmount.ToString("F2");

        bonusAmountText.text = "+" + totalBonusTokens.ToString("F2");

        houseFeeText.gameObject.SetActive(false);

        totalRALVOTIXAmount = totalBonusTokens - GameModeSettings.instance.WagerAmount;
        Debug.Log(string.Format("Total RALVOTIX Lost = Bonus - Wager / {0} - {1} = {2}", totalBonusTokens, GameModeSettings.instance.WagerAmount, totalRALVOTIXAmount));
        if (totalRALVOTIXAmount > 0)
        {
            totalRALVOTIXText.text = "Total " + BlockchainApi.instance.ActiveTokenData.tokenName + " Gained";
            totalRALVOTIXAmountText.text = "+" + totalRALVOTIXAmount.ToString("F2");
        }
        else if (totalRALVOTIXAmount < 0)
        {
            totalRALVOTIXText.text = "Total " + BlockchainApi.instance.ActiveTokenData.tokenName + " Lost";
            // No sign is prepended because a negative value already formats with its minus.
            totalRALVOTIXAmountText.text = totalRALVOTIXAmount.ToString("F2");
        }
        else
        {
            totalRALVOTIXText.text = "Total RALVOTIX";
            totalRALVOTIXAmountText.text = "+" + totalRALVOTIXAmount.ToString("F2");
        }
    }

    /// <summary>
    /// Hides the wager, bonus and house fee rows, and the win/loss row and the total both show only
    /// the bonus tokens.
    /// </summary>
    private void PracticeEndGamePanel()
    {
        wagerText.gameObject.SetActive(false);

        winLossText.text = "RALVOTIX Gain";
        winLossAmountText.text = "+" + totalBonusTokens.ToString("F2");

        bonusText.gameObject.SetActive(false);
        houseFeeText.gameObject.SetActive(false);

        totalRALVOTIXText.text = "Total Gained";
        totalRALVOTIXAmount = totalBonusTokens;
        totalRALVOTIXAmountText.text = "+" + totalRALVOTIXAmount.ToString("F2");
    }

    /// <summary>
    /// When RewardManager.instance is null, the XP texts keep whatever they held before.
    /// </summary>
    private void SetXPSection()
    {
        if (RewardManager.instance == null)
        {
            return;
        }

        gainedXPAmountText.text = "+" + GameModeSettings.instance.GainedXp;
        int xpBonus = RewardManager.GetXPBonus(GameModeSettings.instance.GainedXp);
        XPBonusAmountText.text = "+" + xpBonus.ToString();
    }

    /// <summary>
    /// A null ActiveTokenData falls back to the default icon. An unrecognised token name leaves
    /// newTokenIcon null, so the image is given no sprite.
    /// </summary>
    private void SetTokenImage()
    {
        Sprite newTokenIcon = null;
        if (BlockchainApi.instance.ActiveTokenData == null)
        {
            tokenImage.sprite = ralvotixIcon; //default
            return;
        }
        switch (BlockchainApi.instance.ActiveTokenData.tokenName)
        {
            case "RALVOTIX":
                newTokenIcon = ralvotixIcon;
                break;
            case "MATIC":
                newTokenIcon = maticIcon;
                break;
            case "NEON":
                newTokenIcon = neonIcon;
                break;
            case "GONE":
                newTokenIcon = goneIcon;
                break;
            default:
                break;
        }
        tokenImage.sprite = newTokenIcon;
    }
    
    /// <summary>
    /// Reloads the current scene. An arcade match with a zero wager reloads directly. A paid arcade
    /// match needs a balance of at least MinimumBet and wagering enabled, then creates a new
    /// single-player game before reloading. A failure shows a message, waits three seconds and
    /// leaves through ContinueButton. Practice reloads, and other match types do nothing.
    /// </summary>
    public async void PlayAgainButton()
    {
        var playScene = SceneManager.GetActiveScene().name;

        if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            if(GameModeSettings.instance.WagerAmount == 0) //It is a free match
            {
                StartCoroutine(LoadingPanel.instance.OpenScene(playScene));
                return;
            }
            
            LoadingPanel.instance.OpenPanel();

            if (BlockchainApi.instance.ActiveTokenData.tokenBalance >= GameModeSettings.instance.MinimumBet && GameModeSettings.instance.WageringEnabled)
            {
                LoadingPanel.instance.SetInfoText("Wager set!\nProcessing your wager...");

                var newGameId = await BlockchainApi.instance.CreateSPGame(GameModeSettings.instance.WagerAmount, BlockchainApi.instance.ActiveTokenData.contractAddress);

                // CreateSPGame's "0" and "failed" results are both treated as failure.
                if (newGameId != "0" && newGameId != "failed")
                {
                    GameModeSettings.instance.CurrentGameId = newGameId;
                    StartCoroutine(LoadingPanel.instance.OpenScene(playScene));
                    Debug.Log("Sp Game started the game id is:" + newGameId);
                }
                else
                {
                    // The error text is the "message" field of GameServerIntegrate.hash, parsed as
                    // JSON.
                    JObject googleSearch = JObject.Parse(GameServerIntegrate.hash);

                    LoadingPanel.instance.SetInfoText("Wagering with " + //error results
                        BlockchainApi.instance.ActiveTokenData.tokenName + " failed.\n" +
                        googleSearch["message"] + "\n" +
                        "Returning to the hub.");

                    Debug.LogError("SP Game couldn't be started. Game ID is: " + newGameId);

                    await Task.Delay(3000);

                    ContinueButton();
                }
            }
            else
            {
                LoadingPanel.instance.SetInfoText("You don't have enough tokens to place a wager.\n" +
                    "Returning to the hub.");

                Debug.LogError("Player does not have enough tokens to place a wager and is returning to the hub");

                await Task.Delay(3000);

                ContinueButton();
            }
        }
        else if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            Debug.Log("Reloading practice scene");
            StartCoroutine(LoadingPanel.instance.OpenScene(playScene));
        }
    }

    /// <summary>
    /// The pool scene returns home through GameUIController, and any other scene loads the hub
    /// scene.
    /// </summary>
    public void ContinueButton()
    {
        if (SceneManager.GetActiveScene().name == "AightBallPool")
        {
            GameUIController.Instance.GoHome();
        }
        else
            StartCoroutine(LoadingPanel.instance.OpenScene("MetaverseHubBuilding"));
    }

    public void BuyButton()
    {
        LinkManager.Instance.OpenMarketplace();
    }

    /// <summary>
    /// Clears the flags and totals so the next Show starts fresh, and resets the game settings and
    /// aim line.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        WasOpened = false;
        PlayerCheated = false;
        houseFee = 0;
        totalBonusTokens = 0;
        totalRALVOTIXAmount = 0;
        GameModeSettings.instance.ResetGameSettings();
        GameModeSettings.instance.ResetAimLine();
    }
}
