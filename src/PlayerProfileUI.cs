/*
 * Drives the player profile header: name, level and avatar, the token balance texts, a main-menu
 * button and a timed level-up panel. A single instance listens for active-scene changes. On each
 * change it hides or shows the main-menu button and its first child depending on the scene, and it
 * refreshes the profile once AccountProfile is initialised. SetPlayerCO fills in the name and
 * level, waits for the profile picture and then awaits the balance request. SetTokenBalancesUI
 * copies wallet balances into animated texts. The M key and GoToMainMenu return to Home from a few
 * listed scenes.
 */
using MetaHub.UI.Home;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileUI : MonoBehaviour
{
    public static PlayerProfileUI instance;
    public XpSlider XpSlider { get; private set; }
    [Header("Player Profile")]
    [SerializeField] private TextMeshProUGUI userName;
    [SerializeField] private TextMeshProUGUI LevelText;
    [SerializeField] private RawImage avatarImage;

    [Header("Token Balances")]
    [SerializeField] private TextMeshProUGUI ralvotixTokenBalanceText;
    [SerializeField] private TextMeshProUGUI neonTokenBalanceText;
    [SerializeField] private TextMeshProUGUI goneTokenBalanceText;
    [SerializeField] private TextMeshProUGUI maticTokenBalanceText;

    [Header("Main Menu Button")]
    [SerializeField] private Button mainMenuButton;
    [SerializeField] private TextMeshProUGUI mainMenuButtonText;

    [Header("Level-Up Panel")]
    [SerializeField] private GameObject levelUpPanel;
    [SerializeField] private TextMeshProUGUI levelUpMessage;

    [Header("Others")]
    [SerializeField] private DynamicTexts dynamicTexts;

    private SendBugReport bugReport;

    float ralvotixTokenBalance;
    float neonTokenBalance;
    float goneTokenBalance;
    float maticTokenBalance;

    private string currentSceneName;
    private string properSceneName;
    public static event Action OnSetPlayerStarted;

    private void Awake()
    {
        // A later copy destroys its own GameObject and returns before subscribing to scene
        // changes, so only the first instance handles them.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        // XpSlider must sit on this GameObject and SendBugReport on the grandparent transform. If
        // either is absent, GetComponent leaves that field null.
        XpSlider = GetComponent<XpSlider>();
        bugReport = transform.parent.parent.GetComponent<SendBugReport>();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            GoToMainMenu();
        }
    }

    /// <summary>
    /// Golf scenes (any proper name containing "Golf") and the Pool scene hide the main-menu
    /// button. Child 0 is hidden only in Pool when the saved ActiveMode is 5 and is shown in every
    /// other case. For example, a proper name like "Golf Range" hides the button and shows child 0.
    /// </summary>
    private void SceneManager_activeSceneChanged(UnityEngine.SceneManagement.Scene destroyedScene, UnityEngine.SceneManagement.Scene loadedScene)
    {
        currentSceneName = loadedScene.name;
        properSceneName = VersionIdentifier.GetProperSceneName(loadedScene);

        if (properSceneName.Contains("Golf") || properSceneName == "Pool")
        {
            SetButtonDisabled();
            if (properSceneName == "Pool")
            {
                if (PlayerPrefs.GetInt("ActiveMode") == 5) // 5 for player's PVP mode
                    transform.GetChild(0).gameObject.SetActive(false);
                else
                    transform.GetChild(0).gameObject.SetActive(true);
            }
            else
                transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);
            SetButtonOpen();
        }

        // The profile is filled in only once the account profile reports it is initialised.
        // Otherwise this scene change leaves the previous texts in place.
        if (AccountProfile.instance.IsInit)
            SetPlayer();
    }

    private void SetButtonOpen()
    {
        mainMenuButton.gameObject.SetActive(true);
    }

    private void SetButtonDisabled()
    {
        mainMenuButton.gameObject.SetActive(false);
    }

    public void SetPlayerAI(Texture2D ai)
    {
        if (LevelText)
            LevelText.text = "Level:  1";
        userName.text = "AI PLAYER";
        avatarImage.texture = ai;
    }

    public void SetPlayerOnline(Texture2D ai)
    {
        if (LevelText)
            LevelText.text = "Level:   1";

        userName.text = OpponentManager.Instance.CurrentOpponent.userName;
    }
    public void SetPlayer()
    {
        StartCoroutine(SetPlayerCO());
    }

    /// <summary>
    /// Name and level are set right away. The coroutine then polls every frame until the profile
    /// picture exists, and only afterwards starts the balance request and waits for it to complete.
    /// This coroutine does not write the balance texts itself.
    /// </summary>
    public IEnumerator SetPlayerCO()
    {
        OnSetPlayerStarted?.Invoke();
        if (userName)
            userName.text = AccountProfile.instance.UserData.userName;

        var playerLevel = AccountProfile.instance.PlayerStats;
        if (LevelText && playerLevel != null)
        {
            LevelText.text = "Level:   " + AccountProfile.instance.PlayerStats.PlayerLevel.ToString();
        }

        // If the profile picture never arrives, the coroutine keeps waiting and the balance
        // request is never started.
        yield return new WaitUntil(() => AccountProfile.instance.ProfilePic != null);
            avatarImage.texture = AccountProfile.instance.ProfilePic.mainTexture;

        Task task = BlockchainApi.instance.GetTokenBalances();
        yield return new WaitUntil(() => task.IsCompleted);
    }

    public void SetTokenBalancesUI()
    {
        // Entries 0, 1, 2 and 4 go to MATIC, GONE, RALVOTIX and NEON, and entry 3 is not shown, so the
        // wallet list needs at least five entries.
        maticTokenBalance = BlockchainApi.instance.MetakeepWalletTokenDatas[0].tokenBalance;
        // Each text object must carry a tokenBalanceAnim component, which receives the value to
        // show.
        maticTokenBalanceText.GetComponent<tokenBalanceAnim>().SetNumberWithAnim(maticTokenBalance);

        goneTokenBalance = BlockchainApi.instance.MetakeepWalletTokenDatas[1].tokenBalance;
        goneTokenBalanceText.GetComponent<tokenBalanceAnim>().SetNumberWithAnim(goneTokenBalance);

        ralvotixTokenBalance = BlockchainApi.instance.MetakeepWalletTokenDatas[2].tokenBalance;
        ralvotixTokenBalanceText.GetComponent<tokenBalanceAnim>().SetNumberWithAnim(ralvotixTokenBalance);

        neonTokenBalance = BlockchainApi.instance.MetakeepWalletTokenDatas[4].tokenBalance;
        neonTokenBalanceText.GetComponent<tokenBalanceAnim>().SetNumberWithAnim(neonTokenBalance);
    }
    #region BUTTON_METHODS
    /// <summary>
    /// Does nothing while the bug report panel is open or when the raw scene name is not one of the
    /// four listed. Otherwise it frees and shows the cursor and loads Home through the loading
    /// panel coroutine.
    /// </summary>
    public void GoToMainMenu()
    {
        if (bugReport.isPanelOpen)
            return;

        if (currentSceneName == "AvatarCustomiser" || currentSceneName == "MetaverseHubBuilding" || currentSceneName == "Pool Hall Interior" || currentSceneName == "NeoTokyoRoom")
        {
            ShowCursor();
            StartCoroutine(LoadingPanel.instance.OpenScene("Home"));
        }
    }
    private void ShowCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
    #endregion
    #region LEVEL UP
    /// <summary>
    /// Must be started as a coroutine. After a 3 second delay the panel shows for 3 seconds on a
    /// level-up, or for 5 seconds when the level-up is blocked.
    /// </summary>
    public IEnumerator ShowLevelUpMessage(bool didLevelUp)
    {
        yield return new WaitForSeconds(3f);
        // level up condition met and player level up..
        if (didLevelUp)
        {
            levelUpPanel.SetActive(true);
            levelUpMessage.SetText($"Congratulations! You've reached Level {AccountProfile.instance.PlayerStats.PlayerLevel}!");
            yield return new WaitForSeconds(3f);
            levelUpPanel.SetActive(false);
        }
        // player may or may not reach the next level but the player level is capped due to wager amount condition not met..
        else
        {
            // Finds the wager threshold for the next level by matching its position in Levels to
            // the same position in TotalUsdWagered. If the level is not listed, the message quotes
            // 0. For example, level 4 with Levels [5, 10] and TotalUsdWagered [50, 200] quotes
            // $50.
            int nextLevel = AccountProfile.instance.PlayerStats.PlayerLevel + 1;
            float minWagerAmount = 0;

            for (int i = 0; i < GameModeSettings.instance.BlockedLevelUp.Levels.Length; i++)
            {
                if (GameModeSettings.instance.BlockedLevelUp.Levels[i] == nextLevel)
                {
                    minWagerAmount = GameModeSettings.instance.BlockedLevelUp.TotalUsdWagered[i];
                    break;
                }
            }

            levelUpPanel.SetActive(true);
            levelUpMessage.SetText($"You have enough XP to reach Level {nextLevel} but haven't met the minimum wager requirement." +
                $"\n\nTo reach Level {nextLevel} and continue earning XP, wager a total of ${minWagerAmount} worth of $RALVOTIX.");
            yield return new WaitForSeconds(5f);
            levelUpPanel.SetActive(false);
        }
    }
    #endregion
}
