/*
 * Runs the launcher for hub venues and mini-games. It records which game, scene and mode the
 * current LauncherTrigger offers, shows the matching panel, and then downloads, updates or loads
 * that game's asset bundle. Pressing E in Update calls the trigger. LaunchGame or DownloadGame
 * then copy the trigger's indexes into this object and PlayerPrefs before configuring
 * ModeSelector. Non-practice modes go through the wager, multiplayer or tournament panels, and
 * StartGame then loads the scene directly or after a BlockchainApi wager call. Each Show method
 * calls ActivateUIControls, which freezes the character and camera and frees the cursor, and the
 * Hide methods reverse this with DeActivateUIControls; IsPanelActive, set by that pair, stops E
 * from firing while a panel is open.
 */
using System.Collections;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Opsive.UltimateCharacterController.Character;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using dorveMex.Hub.Launcher.UI;

// This class will attach onto the player's avatar, it will save all last used indexes for game - scene - mode
// First it will store the indexes from the LaunchGame gameobject
// Then it will execute the loading functionality since it lives on a persistent scene
// then it will load the scene from assetbunlde

public class LauncherManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance in Awake; any later LauncherManager destroys its own GameObject.
    /// Init also reads tpc through this field.
    /// </summary>
    public static LauncherManager instance;
    /// <summary>
    /// The values of LauncherTrigger's gameIndex and modeIndex. Golf and pool number their modes
    /// apart, so pool's Combo to Tournament share 2 to 6 with golf's modes.
    /// </summary>
    public enum GameType { AllGolf, Pool, Soccer, Racing, Bowling, SportsBar, CountryClub, NFTShop, Stage, Property }
    /// <summary>
    /// Values are matched as raw ints from triggers and PlayerPrefs, so reordering or inserting
    /// members changes which mode a stored number selects. For example, modeIndex 5 means
    /// HighHillForest_9th for golf but Multiplayer for pool.
    /// </summary>
    public enum GameMode
    {
        Practice, Arcade, ShrinkingHoles, YardWide, HighHillForest_3rd, HighHillForest_9th, HighHillForest_13th,
        Heretic_1st, Heretic_2nd, Heretic_3rd, Combo = 2, Colour, PerfectPotter, Multiplayer, Tournament
    }
    /// <summary>
    /// Awake fills downloadAssetBundle and dab from the same GetComponent call, so both refer to
    /// one component. DownloadGame uses the first; LaunchGame, StartGame, CreateSpGame,
    /// LoadSceneWithPhoton and CheckForUpdate use dab.
    /// </summary>
    private DownloadAssetBundle downloadAssetBundle;
    [HideInInspector] public DownloadAssetBundle dab;
    /// <summary>
    /// Character whose input, camera and root motion ActivateUIControls and DeActivateUIControls
    /// switch. Both methods read tpc.transform.parent, so it must not be a root object.
    /// </summary>
    public UltimateCharacterLocomotion tpc;
    [SerializeField] private UltimateCharacterLocomotion tpc_m, tpc_f;
    [SerializeField] private TMPro.TextMeshProUGUI playGameText, downloadSizeText;
    [SerializeField] private Text sportTypeText;
    /// <summary>
    /// CheckForUpdate shows this as "(N mb)". Its waits end only when some code assigns a non-zero
    /// value here.
    /// </summary>
    [HideInInspector] public float bundleDownloadSize;
    /// <summary>
    /// gameIndex, sceneIndex and modeIndex are copied from currentLaunchTrigger by SaveGameIndexes;
    /// only this class can set them. LaunchGame, StartGame and HideWagerPanel branch on them.
    /// </summary>
    [field: SerializeField]
    public int gameIndex { get; private set; }
    [field: SerializeField]
    public int sceneIndex { get; private set; }
    [field: SerializeField]
    public int modeIndex { get; private set; }
    /// <summary>
    /// Assigned from outside. Update calls OnInteract on it whenever E is pressed while
    /// canInteractWithTrigger is true and no panel is open, so it must be non-null whenever
    /// canInteractWithTrigger is true.
    /// </summary>
    public LauncherTrigger currentLaunchTrigger;
    /// <summary>
    /// Opened by LaunchGame for non-practice modes other than pool Multiplayer and Tournament.
    /// HideWagerPanel and WaitUntilPlayerIsInRoom close it.
    /// </summary>
    [SerializeField] private GameObject wagerPanel;

    // cached bundle version info
    // AssetBundleVersionControl abvc => caches values set in dorveMex Hub > Assetbundle > Versioning
    public AssetBundleVersionControl abvc { private get; set; }

    [field: Header("Multiplayer Panels")]
    [field: SerializeField]
    public PoolGame.UI.Home.MultiplayerPanel MultiplayerPanel { get; private set; }

    [field: SerializeField]
    public PoolGame.UI.Home.VersusPanel VersusPanel { get; private set; }

    [field: SerializeField]
    public FilterManager FilterManager { get; private set; }
    [field: SerializeField]
    public PoolGame.UI.HomeMenuController HomeMenuController { get; private set; }

    [Header("Localization")]
    [SerializeField] private DynamicTexts dynamicTexts;
    /// <summary>
    /// CheckForUpdate replaces its StringReference with the Download, Update or Play entry from the
    /// string table.
    /// </summary>
    [SerializeField] private LocalizeStringEvent launchGameButtonTextEvent;
    [SerializeField] private FilterManager filterManager;

    [SerializeField] private GameObject launchGameUI, comingSoonUI, downloadGameUI, goHomeUI, goWardrobeUI, goNeoTokyoUI, goPoolRoomUI, goCasinoUI, higherLowerUI, blackjackUI, nftGateUI, allGolfUI, worldMapUI;
    /// <summary>
    /// True while a launcher panel holds the player. ActivateUIControls and DeActivateUIControls
    /// set and clear it, and Update checks it so E does not re-fire the trigger behind an open
    /// panel.
    /// </summary>
    public bool IsPanelActive { get; private set; }
    /// <summary>
    /// Set from outside. Together with IsPanelActive it decides whether E reaches
    /// currentLaunchTrigger.
    /// </summary>
    [HideInInspector] public bool canInteractWithTrigger;
    [HideInInspector] public bool isHostingPvPGame;
    /// <summary>
    /// Latches the five-key casino shortcut in Update, so holding the keys opens the casino scene
    /// once. HideGoCasinoUI clears it.
    /// </summary>
    public bool keyCodeTriggered { get; set; }
    float camMoveSpeed;
    float playerSpeed;
    private AvatarManager avatarManager;

    [SerializeField]
    private LauncherUIManager launcherUIManager;

    /// <summary>
    /// Editor-time only: fills the three core panels from child objects when launchGameUI is
    /// unassigned. Each named child must exist, because Transform.Find returns null for a missing
    /// child and reading .gameObject from null throws. Because of the early return, the three are
    /// searched together and not again once launchGameUI is set.
    /// </summary>
    void OnValidate()
    {
        if (launchGameUI != null)
            return;

        launchGameUI = transform.Find("LaunchGameUI").gameObject;
        comingSoonUI = transform.Find("ComingSoonUI").gameObject;
        downloadGameUI = transform.Find("DownloadGameUI").gameObject;
    }

    private void Awake()
    {
        // set variables and check if exists before removing from scene
        if (instance != null && instance != this)
        {
            // A second copy removes its whole GameObject and returns before touching instance, the
            // active bundle or the time scale. The first instance's state stays in place.
            Destroy(gameObject);
            return;
        }
        instance = this;
        downloadAssetBundle = GetComponent<DownloadAssetBundle>();
        dab = GetComponent<DownloadAssetBundle>();
        // Unloading with true also unloads every object already loaded from that bundle. The
        // reference is then cleared, so later code does not see an unloaded bundle as active.
        if (AccountProfile.instance != null && AccountProfile.instance.activeBundle != null)
        {
            AccountProfile.instance.activeBundle.Unload(true);
            AccountProfile.instance.activeBundle = null;
        }

        // Adding this to prevent loads on Home Scene not being a zero
        Time.timeScale = 1;

        // ---------------------- Scaling environment vars ---------------------- //
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
        {
            // In the hub building scene, each Awake resets the pool environment choice to
            // Pool_Room.
            GameEnvironmentManager.instance.currentPoolEnvironment = GameEnvironmentManager.PoolEnvironments.Pool_Room;
        }
        // ---------------------- ------------------------ ---------------------- //
        HideCursor();
    }
    /// <summary>
    /// Setup is deferred to a coroutine so Init can wait for the hub's player spawn before
    /// searching for the avatar manager.
    /// </summary>
    private void Start()
    {
        StartCoroutine(Init());
    }
    /// <summary>
    /// In the hub scene Init waits each frame until HubMultiplayerManager.playerSpawned is true. In
    /// any other scene it carries on within the Start call.
    /// </summary>
    IEnumerator Init()
    {
        // If in Metaverse Hub Scene, wait while other scripts are loading
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
            yield return new WaitUntil(() => HubMultiplayerManager.playerSpawned);

        // Requires a scene object named exactly "Avatar Manager" with an AvatarManager component.
        // Otherwise GameObject.Find returns null, the chained GetComponent throws, and Init stops.
        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();
        if (avatarManager.CurrentAvatarData != null)
        {
            // Only outside the hub scene, and only when the avatar data's "gender" entry reads
            // "Male", is tpc reassigned. It gets the UltimateCharacterLocomotion found on
            // instance.tpc's own GameObject.
            if (SceneManager.GetActiveScene().name != "MetaverseHubBuilding")
            {
                if (avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
                {
                    tpc = instance.tpc.GetComponent<UltimateCharacterLocomotion>();
                }
            }
        }   
    }
    private void Update()
    {
        // Temporary Casino Access Button to help group testing
        if (!keyCodeTriggered
            && Input.GetKey(KeyCode.H)
            && Input.GetKey(KeyCode.O)
            && Input.GetKey(KeyCode.T)
            && Input.GetKey(KeyCode.E)
            && Input.GetKey(KeyCode.L))
        {
            // All five keys must be held in the same frame. The latch then blocks further casino
            // loads until HideGoCasinoUI clears it.
            LaunchCasino();
            keyCodeTriggered = true;
        }
        
        // E acts only while a trigger is in reach and no panel is up, so pressing E inside a panel
        // does not start the trigger again.
        if (canInteractWithTrigger && !IsPanelActive)
        {
            if (Input.GetKeyDown(KeyCode.E))
                currentLaunchTrigger.OnInteract();
        }

    }
    /// <summary>
    /// Public entry point for UI events; it wraps the private LaunchGame.
    /// </summary>
    public void TriggerLaunchGame()
    {
        LaunchGame();
    }
    private void LaunchGame()
    {
        // The indexes must be copied from the trigger before SetGameMode and the branches below,
        // or those would act on the previous trigger's game. Example: a pool trigger with
        // modeIndex 5 opens the multiplayer panel, while a golf trigger with modeIndex 5
        // (HighHillForest_9th) opens the wager panel, because each branch also checks gameIndex.
        SaveGameIndexes();
        SetGameMode(gameIndex, modeIndex);
        // The cursor is freed before branching, since every branch below opens UI or starts
        // loading.
        ShowCursor();
        if (modeIndex == (int)GameMode.Multiplayer && gameIndex == (int)GameType.Pool)
        {
            ShowMultiplayerPanel();
        }
        else if(modeIndex == (int)GameMode.Tournament && gameIndex == (int)GameType.Pool)
        {
            ShowTournamentPanels();
        }
        else if (modeIndex != (int)GameMode.Practice)
        {
            // Every other non-practice mode, golf included, asks for a wager first.
            ShowWagerPanel();
        }
        else
        {
            //do practice things and load into free practice
            dab.LoadSceneFromAssetBundles();
        }
    }
    // downloading of bundles
    public void TriggerDownloadGame()
    {
        DownloadGame();
    }
    /// <summary>
    /// Runs the same index save and mode setup as LaunchGame, so the download coroutine receives
    /// the current trigger's gameIndex and sceneIndex. Here modeIndex only affects ModeSelector.
    /// </summary>
    private void DownloadGame()
    {
        SaveGameIndexes();
        SetGameMode(gameIndex, modeIndex);
        StartCoroutine(downloadAssetBundle.DownloadAssetBundleFromServer(gameIndex, sceneIndex));
    }
    /// <summary>
    /// When currentLaunchTrigger is null nothing changes: the fields keep their last values and
    /// PlayerPrefs is not written. Otherwise the ActiveGame, ActiveScene and ActiveMode keys mirror
    /// the three fields.
    /// </summary>
    public void SaveGameIndexes()
    {
        if (currentLaunchTrigger != null)
        {
            gameIndex = currentLaunchTrigger.gameIndex;
            sceneIndex = currentLaunchTrigger.sceneIndex;
            modeIndex = currentLaunchTrigger.modeIndex;
            PlayerPrefs.SetInt("ActiveGame", gameIndex); ;
            PlayerPrefs.SetInt("ActiveScene", sceneIndex);
            PlayerPrefs.SetInt("ActiveMode", modeIndex);

        }
    }
    /// <summary>
    /// Maps a game and mode pair to ModeSelector settings. Only golf (0) and Pool are handled;
    /// other games and unlisted modes fall through with no change, leaving ModeSelector as an
    /// earlier call set it. Each inner switch uses only one numbering, because Combo shares its
    /// value with ShrinkingHoles and a C# switch cannot hold two case labels with the same
    /// constant.
    /// </summary>
    private static void SetGameMode(int game, int mode)
    {
        switch (game)
        {
            // target golf
            case 0:
                // 3 mode, target golf, shrinking holes, yard wide series, 
                switch (mode)
                {
                    // target golf Practice - Free Mode
                    case (int)GameMode.Practice:
                        ModeSelector.SetPraticeModeFree();
                        break;
                    // FEATURED MODES TARGET GOLF ============================================
                    // target golf test
                    case (int)GameMode.Arcade:
                        ModeSelector.SetArcadeModeTargetGolf();
                        break;
                    // shrinking holes
                    case (int)GameMode.ShrinkingHoles:
                        ModeSelector.SetArcadeModeShrinkingHoles();
                        break;
                    // yard wide
                    case (int)GameMode.YardWide:
                        ModeSelector.SetArcadeModeYardWide();
                        break;
                    // FEATURED MODES PAR 3 ==================================================
                    // high hill third
                    case (int)GameMode.HighHillForest_3rd:
                        // Par3HoleSelected counts holes within one course, from 0 to 2. High
                        // Hill's 3rd, 9th and 13th and Heretic's 1st, 2nd and 3rd reuse the same
                        // three values, and Par3GameMode tells the courses apart.
                        PlayerPrefs.SetInt("Par3HoleSelected", 0);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.HighHill3rd;
                        break;
                    // high hill ninth
                    case (int)GameMode.HighHillForest_9th:
                        PlayerPrefs.SetInt("Par3HoleSelected", 1);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.HighHill9th;
                        break;
                    // high hill thirteenth
                    case (int)GameMode.HighHillForest_13th:
                        PlayerPrefs.SetInt("Par3HoleSelected", 2);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.HighHill13th;
                        break;
                    // heretic first
                    case (int)GameMode.Heretic_1st:
                        PlayerPrefs.SetInt("Par3HoleSelected", 0);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.Heretic1st;
                        break;
                    // heretic second
                    case (int)GameMode.Heretic_2nd:
                        PlayerPrefs.SetInt("Par3HoleSelected", 1);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.Heretic2nd;
                        break;
                    // heretic third
                    case (int)GameMode.Heretic_3rd:
                        PlayerPrefs.SetInt("Par3HoleSelected", 2);
                        ModeSelector.SetArcadeModePar3();
                        ModeSelector.Par3GameMode = Par3Modes.Heretic3rd;
                        break;
                    default:
                        break;
                }
                break;
            // Pool modes 0 and 1 reuse golf's Practice and Arcade names; modes 2 to 6 use the
            // pool-specific names.
            case (int)GameType.Pool:
                switch (mode)
                {
                    // TRAINING =====================================================
                    case (int)GameMode.Practice:
                        ModeSelector.SetPoolPracticeMode();
                        break;

                    // ARCADE MODES =================================================
                    case (int)GameMode.Arcade:
                        ModeSelector.SetArcadeModeSpeed();
                        break;
                    // combo
                    case (int)GameMode.Combo:
                        ModeSelector.SetArcadeModeCombo();
                        break;
                    case (int)GameMode.Colour:
                        ModeSelector.SetArcadeModeColour();
                        break;
                    case (int)GameMode.PerfectPotter:
                        ModeSelector.SetArcadeModePerfectPotter();
                        break;
                    case (int)GameMode.Multiplayer:
                        ModeSelector.SetMultiplayerMode();
                        break;
                    case (int)GameMode.Tournament:
                        ModeSelector.SetTournamentMode();
                        break;
                    default:
                        break;
                }

                break;
            default:
                break;
        }
    }
    // loads into scene by triggering thjre properties
    public void StartGame()
    {
        if (modeIndex == (int)GameMode.Multiplayer && gameIndex == (int)GameType.Pool)
        {
            HomeMenuController.StartGame();
        }
        else if (modeIndex != (int)GameMode.Practice)
        {
            // If arcade mode in pool, adjust the timer to account for connection lag time
            if (gameIndex == (int)GameType.Pool)
                GameModeSettings.instance.SetPoolArcadeTimer();

            if (GameModeSettings.instance.WagerAmount == 0)
            {
                dab.LoadSceneFromAssetBundles();
            }
            else if (GameModeSettings.instance.WageringEnabled && GameModeSettings.instance.WagerAmount > 0)
            {
                CreateSpGame();
            }
        }
    }

    /// <summary>
    /// This is async void, so callers continue at once and cannot await it or catch its exceptions.
    /// The loading panel stays open while the wager call runs. The returned ids "0" and "failed"
    /// count as failure; any other string becomes CurrentGameId before the scene loads.
    /// </summary>
    private async void CreateSpGame()
    {
        LoadingPanel.instance.OpenPanel();
        LoadingPanel.instance.SetInfoText("Processing your wager!\n(This may take a while)");
        string gameId = await BlockchainApi.instance.CreateSPGame(GameModeSettings.instance.WagerAmount, BlockchainApi.instance.ActiveTokenData.contractAddress);
        if (gameId != "0" && gameId != "failed")
        {
            GameModeSettings.instance.CurrentGameId = gameId;
            dab.LoadSceneFromAssetBundles();
            Debug.Log("LauncherManager:: SP Game started. Game ID is: " + gameId);
        }
        else
        {
            // The failure text is GameServerIntegrate.hash parsed as JSON and read at its
            // "message" key. When hash is null or empty, a fixed message is used instead.
            // JObject.Parse throws on text that is not a JSON object.
            string errorMsg = string.IsNullOrEmpty(GameServerIntegrate.hash)
            ? "SP Game Transaction could not be processed"
            : JObject.Parse(GameServerIntegrate.hash)["message"].ToString();

            LoadingPanel.instance.SetInfoText("Wagering with " + BlockchainApi.instance.ActiveTokenData.tokenName + " failed\n" + errorMsg);
            Debug.LogError("LauncherManager:: SP Game couldn't be started. Game ID is: " + gameId);
            // Leaves the error on screen for five seconds, then closes the panel and hands control
            // back through DeActivateUIControls.
            await Task.Delay(5000);
            LoadingPanel.instance.ClosePanel();
            DeActivateUIControls();
        }
    }

    /// <summary>
    /// Writes the sport label, the game name and the bundle version for the panel about to open;
    /// the caller must point sportTypeText at that panel first. The version-list index follows the
    /// bundle, not the mode. Golf Practice through YardWide read TGolfAssetBundleVersions[0], High
    /// Hill holes read [1] and Heretic holes read [2], while every pool mode reads
    /// PoolAssetBundleVersions[0]. Example: gameIndex 0 with modeIndex 7 picks the Heretic 1st name
    /// and appends TGolfAssetBundleVersions[2].
    /// </summary>
    private void SetLaunchUItext(int gameIndex, int modeIndex)
    {
        switch (gameIndex)
        {
            case (int)GameType.AllGolf:
                sportTypeText.text = "Versus-X (Golf)";
                switch (modeIndex)
                {
                    // FREE PRACTICE
                    case (int)GameMode.Practice:
                        dynamicTexts.gameName.Value = "Versus-X | Golf Practice";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[0]})?";
                        break;
                    // SO TEST
                    case (int)GameMode.Arcade:
                        dynamicTexts.gameName.Value = "Versus-X | Target Golf";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[0]})?";
                        break;
                    // SHRINKING HOLE
                    case (int)GameMode.ShrinkingHoles:
                        dynamicTexts.gameName.Value = "Versus-X | Shrinking Holes";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[0]})?";
                        break;
                    // YARD WIDE
                    case (int)GameMode.YardWide:
                        dynamicTexts.gameName.Value = "Versus-X | Yard Wide";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[0]})?";
                        break;
                    // PAR 3 -----------------------------------
                    case (int)GameMode.HighHillForest_3rd:
                        dynamicTexts.gameName.Value = "Versus-X | High Hill Forest | 3rd";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[1]})?";
                        break;
                    case (int)GameMode.HighHillForest_9th:
                        dynamicTexts.gameName.Value = "Versus-X | High Hill Forest | 9th";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[1]})?";
                        break;
                    case (int)GameMode.HighHillForest_13th:
                        dynamicTexts.gameName.Value = "Versus-X | High Hill Forest | 13th";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[1]})?";
                        break;
                    case (int)GameMode.Heretic_1st:
                        dynamicTexts.gameName.Value = "Versus-X | Heretic | 1st";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[2]})?";
                        break;
                    case (int)GameMode.Heretic_2nd:
                        dynamicTexts.gameName.Value = "Versus-X | Heretic | 2nd";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[2]})?";
                        break;
                    case (int)GameMode.Heretic_3rd:
                        dynamicTexts.gameName.Value = "Versus-X | Heretic | 3rd";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.TGolfAssetBundleVersions[2]})?";
                        break;
                    default:
                        break;
                }
                break;
            case (int)GameType.Pool:
                sportTypeText.text = "Versus-X (Pool)";
                switch (modeIndex)
                {
                    // FREE PRACTIVE
                    case (int)GameMode.Practice:
                        dynamicTexts.gameName.Value = "Versus-X | Pool Practice";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;
                    // SPEED
                    case (int)GameMode.Arcade:
                        dynamicTexts.gameName.Value = "Versus-X | Speed Pool";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;
                    // COMBO
                    case (int)GameMode.Combo:
                        dynamicTexts.gameName.Value = "Versus-X | Combo Pool";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;
                    // COLOUR
                    case (int)GameMode.Colour:
                        dynamicTexts.gameName.Value = "Versus-X | Colour Pool";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;
                    // PERFECT POTTER
                    case (int)GameMode.PerfectPotter:
                        dynamicTexts.gameName.Value = "Versus-X | Perfect Potter";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;

                    // MULTIPLAYER
                    case (int)GameMode.Multiplayer:
                        dynamicTexts.gameName.Value = "Versus-X | Pool Multiplayer";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;

                    // TOURNAMENT
                    case (int)GameMode.Tournament:
                        dynamicTexts.gameName.Value = "Versus-X | Pool Tournament?";
                        dynamicTexts.gameName.Value += $"\n(Version: {abvc.PoolAssetBundleVersions[0]})?";
                        break;

                    default:
                        break;
                }
                break;

            // Soccer sets only the game name and leaves sportTypeText as an earlier panel left it.
            // Games other than golf, pool and soccer change neither text.
            case (int)GameType.Soccer:
                dynamicTexts.gameName.Value = "dorveMex Soccer?";
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Players with an NFT avatar enabled or a high-roller NFT go straight to the customiser scene;
    /// everyone else sees the wardrobe prompt panel.
    /// </summary>
    public void LaunchWardrobe()
    {
        if (AvatarManager.instance.IsNFTAvatarEnabled || AvatarManager.instance.PlayerHasHighRollerNFT)
        {
            StartCoroutine(LoadingPanel.instance.OpenScene("AvatarCustomiser"));
        }
        else
        {
            ShowGoWardrobeUI();
        }
    }
    public void LaunchNeoTokyoBytesBar()
    {
        StartCoroutine(LaunchNeoTokyoBytesBarCO());
    }
    /// <summary>
    /// Ends on its first step. It hides the prompt, which restores controls, selects the
    /// NeoTokyo_Room environment, starts the scene load, and stores -3 under ActiveGame, the key
    /// SaveGameIndexes uses for trigger games.
    /// </summary>
    public IEnumerator LaunchNeoTokyoBytesBarCO()
    {
        HideGoNeoTokyoUI();
        GameEnvironmentManager.instance.currentPoolEnvironment = GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room;
        StartCoroutine(LoadingPanel.instance.OpenScene("NeoTokyoRoom"));
        PlayerPrefs.SetInt("ActiveGame", -3);
        yield break;
    }
    public void LaunchPoolHall()
    {
        StartCoroutine(LaunchPoolHallCO());
    }
    /// <summary>
    /// Follows the same sequence as LaunchNeoTokyoBytesBarCO, with Pool_Room, the pool hall scene
    /// and -7 under ActiveGame.
    /// </summary>
    public IEnumerator LaunchPoolHallCO()
    {
        HideGoPoolRoomUI();
        GameEnvironmentManager.instance.currentPoolEnvironment = GameEnvironmentManager.PoolEnvironments.Pool_Room;
        StartCoroutine(LoadingPanel.instance.OpenScene("Pool Hall Interior"));
        PlayerPrefs.SetInt("ActiveGame", -7);
        yield break;
    }
    /// <summary>
    /// Local Launch Casino Function
    /// </summary>
    public void LaunchCasino()
    {
        // Leaves UI controls and the cursor as they are; it only starts the loading panel's scene
        // coroutine.
        StartCoroutine(LoadingPanel.instance.OpenScene("CasinoRoom"));
    }
    // Activate UI
    public void ShowDownloadGameUI(int gameIndex, int sceneIndex, int modeIndex)
    {
        // sportTypeText is pointed at this panel's own SportTypeText child before SetLaunchUItext
        // writes to it, so the label lands on the panel being opened. That child must exist.
        sportTypeText = downloadGameUI.transform.Find("SportTypeText").GetComponent<Text>();
        SetLaunchUItext(gameIndex, modeIndex);
        ActivateUIControls();
        downloadGameUI.SetActive(true);
    }
    public void ShowLaunchGameUI(int gameIndex, int sceneIndex, int modeIndex)
    {
        // As in ShowDownloadGameUI, the label target switches to the launch panel's child before
        // the text is written.
        sportTypeText = launchGameUI.transform.Find("SportTypeText").GetComponent<Text>();
        SetLaunchUItext(gameIndex, modeIndex);
        ActivateUIControls();
        launchGameUI.SetActive(true);
    }
    /// <summary>
    /// Each Show method enables its panel and calls ActivateUIControls, and its Hide partner
    /// disables the panel and calls DeActivateUIControls. Leaving one unpaired leaves the player
    /// frozen, or the cursor hidden over an open panel.
    /// </summary>
    public void ShowGoHomeUI()
    {
        goHomeUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideGoHomeUI()
    {
        goHomeUI.SetActive(false);
        DeActivateUIControls();

    }
    public void ShowWorldMapUI()
    {
        worldMapUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideWorldMapUI()
    {
        // Returns early when the map is already hidden, so an extra call does not restore controls
        // while another panel holds them.
        if (!worldMapUI.activeSelf)
            return;
        worldMapUI.SetActive(false);
        DeActivateUIControls();
    }
    public void ShowAllGolfUI()
    {
        allGolfUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideAllGolfUI()
    {
        allGolfUI.SetActive(false);
        DeActivateUIControls();
    }
    public void ShowGoWardrobeUI()
    {
        goWardrobeUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideGoWardrobeUI()
    {
        goWardrobeUI.SetActive(false);
        DeActivateUIControls();
    }
    public void ShowGoNeoTokyoUI()
    {
        goNeoTokyoUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideGoNeoTokyoUI()
    {
        goNeoTokyoUI.SetActive(false);
        DeActivateUIControls();
    }
    public void ShowGoPoolRoomUI()
    {
        goPoolRoomUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideGoPoolRoomUI()
    {
        goPoolRoomUI.SetActive(false);
        DeActivateUIControls();
    }
    public void ShowGoCasinoUI()
    {
        goCasinoUI.SetActive(true);
        ActivateUIControls();
    }
    public void HideGoCasinoUI()
    {
        goCasinoUI.SetActive(false);
        DeActivateUIControls();
        // Clearing the latch lets the five-key shortcut in Update load the casino again.
        keyCodeTriggered = false;
    }
    public void ShowHigherLowerUI()
    {
        higherLowerUI.SetActive(true);
        ActivateUIControls();
    }
    /// <summary>
    /// Passing false hides the panel but leaves input frozen and IsPanelActive true. A caller can
    /// then move to another panel without the player getting control back in between.
    /// </summary>
    public void HideHigherLowerUI(bool deactivateControls = true)
    {
        higherLowerUI.SetActive(false);
        if (deactivateControls)
        {
            DeActivateUIControls();
        }
    }

    public void ShowBlackjackUI()
    {
        blackjackUI.SetActive(true);
        ActivateUIControls();
    }

    public void HideBlackjackUI(bool deactivateControls = true)
    {
        blackjackUI.SetActive(false);
        if (deactivateControls)
        {
            DeActivateUIControls();
        }
    }

    public void ShowNFTGateUI()
    {
        nftGateUI.SetActive(true);
        ActivateUIControls();
    }

    public void HideNFTGateUI(bool deactivateControls = true)
    {
        nftGateUI.SetActive(false);
        if (deactivateControls)
        {
            DeActivateUIControls();
        }

    }

    /// <summary>
    /// A gameIndex outside the ten GameType values leaves gameName as it was. The panel still opens
    /// and controls are still frozen.
    /// </summary>
    public void ShowComingSoonUI(int gameIndex)
    {
        switch (gameIndex)
        {
            case (int)GameType.AllGolf:
                dynamicTexts.gameName.Value = "dorveMex Target Golf";
                break;
            case (int)GameType.Pool:
                dynamicTexts.gameName.Value = "dorveMex Pool";
                break;
            case (int)GameType.Soccer:
                dynamicTexts.gameName.Value = "dorveMex Soccer";
                break;
            case (int)GameType.Racing:
                dynamicTexts.gameName.Value = "dorveMex Kart Racing";
                break;
            case (int)GameType.Bowling:
                dynamicTexts.gameName.Value = "dorveMex Bowling";
                break;
            case (int)GameType.SportsBar:
                dynamicTexts.gameName.Value = "dorveMex Sports Bar (Hang Out & Bet On Live Sporting Events)";
                break;
            case (int)GameType.CountryClub:
                dynamicTexts.gameName.Value = "dorveMex Country Club (Exclusive Content For VIP Members)";
                break;
            case (int)GameType.NFTShop:
                dynamicTexts.gameName.Value = "dorveMex NFT Shop (Avatar Cosmetics & Items)";
                break;
            case (int)GameType.Stage:
                dynamicTexts.gameName.Value = "dorveMex Stage (Live Events & Concerts)";
                break;
            case (int)GameType.Property:
                dynamicTexts.gameName.Value = "dorveMex Properties (Purchase Properties & Land)";
                break;
        }

        ActivateUIControls();
        comingSoonUI.SetActive(true);
    }
    /// <summary>
    /// Closes the launch panel and opens the tournament panel. Controls stay frozen through the
    /// swap because ActivateUIControls runs again.
    /// </summary>
    void ShowTournamentPanels()
    {
        launchGameUI.SetActive(false);
        HomeMenuController.TournamentStartPanel.OpenPanel();
        ActivateUIControls();

    }
    public void HideTournamentPanels()
    {
        DeActivateUIControls();
        HomeMenuController.TournamentStartPanel.ClosePanel();
    }
    void ShowMultiplayerPanel()
    {
        launchGameUI.SetActive(false);
        HomeMenuController.MultiplayerPanel.OpenPanel();
        ActivateUIControls();

    }
    /// <summary>
    /// Besides closing the panel and restoring controls, this sets ModeSelector.MatchType back to
    /// Arcade.
    /// </summary>
    public void HideMultiplayerPanel()
    {
        DeActivateUIControls();
        HomeMenuController.MultiplayerPanel.ClosePanel();
        ModeSelector.MatchType = MatchTypeSelected.Arcade;
    }
    public void ShowWagerPanel()
    {
        wagerPanel.SetActive(true);
        ActivateUIControls();
    }
    /// <summary>
    /// For pool Multiplayer, closing the wager panel goes back to the multiplayer panel with
    /// controls still frozen. For every other game and mode it hands control back to the player.
    /// </summary>
    public void HideWagerPanel()
    {
        if (gameIndex == (int)GameType.Pool && modeIndex == (int)GameMode.Multiplayer)
        {
            ShowMultiplayerPanel();
            wagerPanel.SetActive(false);
        }
        else
        {
            DeActivateUIControls();
            wagerPanel.SetActive(false);
        }

    }
    /// <summary>
    /// Acts only when not yet in a Photon room. If the player is already in one, the call does
    /// nothing and the wager panel stays open.
    /// </summary>
    public void HideWagerPanelWhenHosting()
    {
        if (PhotonNetwork.InRoom == false)
        {
            StartCoroutine(WaitUntilPlayerIsInRoom());
        }
    }
    IEnumerator WaitUntilPlayerIsInRoom()
    {
        // Checks each frame until PhotonNetwork.InRoom is true. If the room is never joined, this
        // coroutine never finishes and the panel stays up.
        yield return new WaitUntil(() => PhotonNetwork.InRoom == true);
        DeActivateUIControls();
        wagerPanel.SetActive(false);
    }

    public void OpenAllGolfModesUI()
    {
    }

    /// <summary>
    /// Freezes the character for UI. It disables the Unity input component and zeroes both input
    /// vectors so the last movement does not carry on. It also disables the camera controller on a
    /// sibling named Camera when one exists, and switches to root motion with a zero multiplier so
    /// the body stays put. Passing false for setActiveBool does all this without marking
    /// IsPanelActive.
    /// </summary>
    public void ActivateUIControls(bool setActiveBool = true)
    {
        tpc.GetComponent<Opsive.Shared.Input.UnityInput>().enabled = false;
        tpc.GetComponent<UltimateCharacterLocomotion>().InputVector = new Vector2(0f, 0f);
        tpc.GetComponent<UltimateCharacterLocomotion>().RawInputVector = new Vector2(0f, 0f);
        if (tpc.transform.parent.Find("Camera") != null)
        { tpc.transform.parent.Find("Camera").GetComponent<Opsive.UltimateCharacterController.Camera.CameraController>().enabled = false; }
        tpc.GetComponent<UltimateCharacterLocomotion>().UseRootMotionPosition = true;
        tpc.GetComponent<UltimateCharacterLocomotion>().RootMotionSpeedMultiplier = 0;
        launcherUIManager.HideInteractDisplay();
        ShowCursor();
        if (setActiveBool) IsPanelActive = true;

    }
    /// <summary>
    /// Reverses ActivateUIControls: input and camera come back, then the multiplier returns to 1
    /// and root-motion positioning is turned off. It then calls Animator.Update(0), which evaluates
    /// the Animator with no time step. The input vectors are not touched here.
    /// </summary>
    public void DeActivateUIControls(bool setActiveBool = true)
    {
        tpc.GetComponent<Opsive.Shared.Input.UnityInput>().enabled = true;
        if (tpc.transform.parent.Find("Camera") != null)
        { tpc.transform.parent.Find("Camera").GetComponent<Opsive.UltimateCharacterController.Camera.CameraController>().enabled = true; }
        tpc.GetComponent<UltimateCharacterLocomotion>().RootMotionSpeedMultiplier = 1;
        tpc.GetComponent<UltimateCharacterLocomotion>().UseRootMotionPosition = false;
        tpc.GetComponent<Animator>().Update(0);
        HideCursor();
        if (setActiveBool) IsPanelActive = false;
    }
    public void HideDownloadGameUI()
    {
        DeActivateUIControls();
        downloadGameUI.SetActive(false);
    }
    public void HideLaunchGameUI()
    {
        DeActivateUIControls();
        launchGameUI.SetActive(false);
    }
    public void HideComingSoonUI()
    {

        DeActivateUIControls();
        comingSoonUI.SetActive(false);
    }

    /// <summary>
    /// Loads through dab, the same call LaunchGame uses for practice.
    /// </summary>
    public void LoadSceneWithPhoton()
    {
        // loads the bundle gameObject thru the download/load coroutine

        dab.LoadSceneFromAssetBundles();
    }
    /// <summary>
    /// Chooses the launch button label and size text for a game and scene. The saved-version key is
    /// built from both indexes: game 1, scene 0 reads "Game1Scene0Version". PlayerPrefs.GetInt
    /// returns 0 for a missing key, which is treated as never downloaded.
    /// </summary>
    public IEnumerator CheckForUpdate(int game, int scene)
    {
        // retrieve local version
        int localVersion = PlayerPrefs.GetInt("Game" + game.ToString() + "Scene" + scene.ToString() + "Version");
        // 0 default, else if the string exists, it will match lastversion
        if (localVersion == 0)
        {
            // Not yet downloaded: the button shows Download with a placeholder size,
            // bundleDownloadSize is reset to 0 and the size request starts. The coroutine then
            // waits until a non-zero size arrives before showing "(N mb)"; if the size stays 0 it
            // waits indefinitely.
            launchGameButtonTextEvent.StringReference = new UnityEngine.Localization.LocalizedString("dorveMex_String_Table", "Download Button");
            downloadSizeText.text = "...";
            bundleDownloadSize = 0;
            StartCoroutine(dab.GetBundleSize(dab.GetUrl(game, scene)));
            // lag will change display time 
            yield return new WaitUntil(() => bundleDownloadSize != 0);
            downloadSizeText.enabled = true;
            downloadSizeText.text = "(" + bundleDownloadSize.ToString() + "mb)";
            yield break;
        }
        switch (game)
        {
            case (int)GameType.AllGolf:
                // A saved version that differs from the cached one switches the button to Update.
                // For example, a saved 3 against a TGolfAssetBundleVersions[scene] of 4 shows
                // Update and the bundle size.
                if (localVersion != abvc.TGolfAssetBundleVersions[scene])
                {
                    launchGameButtonTextEvent.StringReference = new UnityEngine.Localization.LocalizedString("dorveMex_String_Table", "Update Button");
                    StartCoroutine(dab.GetBundleSize(dab.GetUrl(game, scene)));
                    // lag will change display time 
                    yield return new WaitUntil(() => bundleDownloadSize != 0);
                    downloadSizeText.enabled = true;
                    downloadSizeText.text = "(" + bundleDownloadSize.ToString() + "mb)";
                    yield break;
                }
                break;
            case (int)GameType.Pool:
                // Runs the same check against the pool version list.
                if (localVersion != abvc.PoolAssetBundleVersions[scene])
                {
                    launchGameButtonTextEvent.StringReference = new UnityEngine.Localization.LocalizedString("dorveMex_String_Table", "Update Button");
                    StartCoroutine(dab.GetBundleSize(dab.GetUrl(game, scene)));
                    // lag will change display time 
                    yield return new WaitUntil(() => bundleDownloadSize != 0);
                    downloadSizeText.enabled = true;
                    downloadSizeText.text = "(" + bundleDownloadSize.ToString() + "mb)";
                    yield break;
                }
                break;
            default:
                break;
        }
        // Reached when the versions match, or for games other than golf and pool, which have no
        // version lists here. The button reads Play and the size text is hidden.
        launchGameButtonTextEvent.StringReference = new UnityEngine.Localization.LocalizedString("dorveMex_String_Table", "Play Button");
        downloadSizeText.enabled = false;
    }
    /// <summary>
    /// While a panel is up, the cursor is visible and free to move.
    /// </summary>
    private void ShowCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// During play, the cursor is hidden and locked to the centre of the window.
    /// </summary>
    private void HideCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
