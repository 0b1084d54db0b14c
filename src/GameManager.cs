/*
 * Runs one pool match scene from setup to result. Awake picks which scene balls take part and
 * where they start for the current mode, builds an AightBallPoolGameManager over them and hooks
 * its first events. Start then attaches the remaining handlers and starts that manager, which
 * Start needs Awake to have created. Update advances the manager each frame and also drives the
 * arcade countdown, the opponent-disconnect countdown and replay of network control. Game-logic
 * events come back here to update player panels, info text, cues and AI turns, and frame
 * completion goes through CheckWin, which settles stats, payout and the end panel.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using BallPool;
using BallPool.AI;
using BallPool.Mechanics;
using NetworkManagement;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
#endregion

public class GameManager : MonoBehaviour
{
    [SerializeField]
    public float GameSpeed;

    [SerializeField]
    private PlayerUI mainPlayerUI;

    [SerializeField]
    private PlayerUI otherPlayerUI;

    [SerializeField]
    private Text prize;

    [SerializeField]
    private Text gameInfo;

    [SerializeField]
    private UnityEngine.Localization.Components.LocalizeStringEvent gameInfoEvent;

    [SerializeField]
    private GameObject gameInfoHolder;

    [SerializeField]
    private Text aiCountText;

    public EndGamePanel endGamePanel;

    public GameObject FrameMenu;

    [SerializeField]
    private GameUIController gameUIController;

    public ShotController shotController;

    [SerializeField]
    private PhysicsManager physicsManager;

    [SerializeField]
    private BallPoolAIManager aiManager;

    [SerializeField]
    private TimeController timeController;

    [SerializeField]
    private GameObject playersUI;

    /// <summary>
    /// The ball set handed to the game logic in Awake; in colour, speed and nine-ball modes it is a
    /// fresh array built from the first entries of Currentballs, otherwise it becomes Currentballs
    /// itself.
    /// </summary>
    public Ball[] balls;

    /// <summary>
    /// Pool of scene balls that balls is taken from; in colour, speed and nine-ball modes every
    /// entry past Currentballsnumber is destroyed in Awake.
    /// </summary>
    public Ball[] Currentballs;

    /// <summary>
    /// Number of balls in play; starts as GameModeSettings.NumberOfMatchBalls and is replaced with
    /// 10 for nine ball or with the inspector length of balls for row mode and other tables.
    /// </summary>
    public int Currentballsnumber;

    /// <summary>
    /// Nine-ball rack positions, read by index in step with balls, so it needs at least ten
    /// entries.
    /// </summary>
    public Transform[] balls9;

    /// <summary>
    /// Start transform for each ball in play, filled in Awake in the same index order as balls.
    /// </summary>
    public Transform[] AllBallsStartPositions;

    public Slider arcadeTimer;

    public Image arcadeTimerImage;

    public Text arcadeTimerText;

    /// <summary>
    /// Seconds left on the arcade clock, loaded from GameModeSettings.ArcadeTimer and reduced by
    /// unscaled frame time in UpdateArcadeModeTimer.
    /// </summary>
    public float ArcadeTime;

    public GameObject arcadeCounterHolder;

    public Text arcadeCounterText;

    public Text arcadeBestText;

    public TextMeshProUGUI OppopenentDisconenctedTimerText;

    /// <summary>
    /// Opponent-disconnect countdown in seconds; reset to GameModeSettings.MaxDisconnectionTime
    /// when the disconnect screen opens or closes.
    /// </summary>
    [SerializeField]
    private float OppopenentDisconenctedTimer;

    /// <summary>
    /// Arcade seconds elapsed, used only as the blend factor that shifts the timer colour toward
    /// red.
    /// </summary>
    private float counter;

    public int currentBallsOnTable = 0;

    /// <summary>
    /// Must be true for the arcade clock to run; UpdateArcadeModeTimer clears it when time runs out
    /// so the time-up path fires once.
    /// </summary>
    public bool GameHasStarted;

    public bool ballMode9;

    private bool playAgainMenuIsActive;

    public AightBallPoolGameManager aightBallPoolGameManager;

    public AightBallPoolBallsSortingManager BallSortingManager;

    /// <summary>
    /// Pause status from the most recent OnApplicationPause call.
    /// </summary>
    [SerializeField]
    private bool applicationIsPaused;

    [SerializeField]
    private bool IsPaused;

    /// <summary>
    /// Time of day in seconds, taken from GetTimeInSeconds when the application pauses.
    /// </summary>
    [SerializeField]
    private int applicationPauseSeconds;

    public int AddedTokens;

    [SerializeField]
    private GameObject quitegameScreen;

    [SerializeField]
    private GameObject TimeUp;

    [SerializeField]
    private GameObject TimeUp2;

    [SerializeField]
    private GameObject TimeUpArcade;

    [SerializeField]
    private GameObject TimeAlmostArcade;

    [SerializeField]
    private GameObject ReRackButton;

	[SerializeField]
	private GameObject TimeUpNine;

	[SerializeField]
	private GameObject TimeUp2Nine;

	[SerializeField]
    private GameObject PlayerDisconectedScreen;

	public GameObject LoadingResultScreen;

	private Image[] NineballsImages;

    public Text PlayerXp;

    /// <summary>
    /// Starting timer colour captured in Awake; the arcade colour blend always starts from it.
    /// </summary>
    [SerializeField]
    private Color c;
    /// <summary>
    /// Set once the arcade time-up sound has played, so it plays a single time per match.
    /// </summary>
    private bool playedsound = false;
    /// <summary>
    /// Set once the arcade low-time warning has been shown, so the panel and pulse fire once.
    /// </summary>
    private bool TIMEuPwARNING = false;
    [SerializeField]
    private PlayerState CurrentPlayerState;

    [SerializeField]
    private NetworkState CurrentNetworkState;
    /// <summary>
    /// True once a match result has been decided; CheckWin shows a result only while this is false,
    /// and a forced exit from arcade or AI matches sets it so no result is shown.
    /// </summary>
    public bool ResultBeenSet = false;
    /// <summary>
    /// Makes sure a frame's outcome is counted once, even if the completion event fires more than
    /// once.
    /// </summary>
    private bool alreadyTriggered = false;

    /// <summary>
    /// Nine-ball push-out flag, set locally or from the opponent's message.
    /// </summary>
    public bool PushOutDeclared;

    /// <summary>
    /// Set when a nine-ball push-out is refused, locally or by the opponent.
    /// </summary>
    public bool ReturnPushshot;

    /// <summary>
    /// True only while the cue is in position; false for 0.5 s at start and from the moment a shot
    /// starts. The arcade clock runs and the perfect-potter re-rack proceeds only while it is true.
    /// </summary>
    private bool hasCueControl;

    public CueSelector CueLoader;

    public AvatarLoad AvatarLoader;
    [Space(5), Header("Spectator Components"), Space(5)]
    [SerializeField] private GameObject[] SpectatorItemsToHide;
    [SerializeField] private GameObject[] SpectatorItemsToShow;
    public SpectatorCameras SpectatorCams;
    public GameObject[] SpectatorPositions;
    [SerializeField]
    private SCENEfade ControlsHolder;

    /// <summary>
    /// Ball positions at match start, in the same order as balls.
    /// </summary>
    public List<Vector3> LastBallPositions;
    public Vector3 LastCuePositions;

    /// <summary>
    /// Starting arcade time; Update runs the arcade clock only when this is non-zero, so a zero
    /// setting leaves the clock still.
    /// </summary>
    private float startTimer;
    [SerializeField]
    private Text perfectPotterCounter;
    [SerializeField]
    private GameObject firstBreakCueBallPosition;
    /// <summary>
    /// True while a game-info message is on screen; later messages wait for it to clear.
    /// </summary>
    private bool gameInfoInProgress;

    /// <summary>
    /// Sets up the ball set for the current mode before Start runs. It also creates and wires the
    /// game-logic manager, unless the match is a replay, which returns early.
    /// </summary>
    private void Awake()
    {
        ArcadeTime = GameModeSettings.instance.ArcadeTimer;
        startTimer = ArcadeTime;
        counter = 0;
        // Keeps the Android back button from quitting the app mid-match.
        Input.backButtonLeavesApp = false;
        alreadyTriggered = false;
        arcadeTimerText.text = GameModeSettings.instance.ArcadeTimer.ToString();
        c = arcadeTimerImage.color;
        Currentballsnumber = GameModeSettings.instance.NumberOfMatchBalls;
        // Stores the XP and level the player had when the match began in GameModeSettings.
        GameModeSettings.instance.StartXp = AccountProfile.instance.PlayerStats.PlayerXP;
        GameModeSettings.instance.StartLevel = AccountProfile.instance.PlayerStats.PlayerLevel;
        GameModeSettings.instance.ResetFrame();
        arcadeBestText.gameObject.SetActive(false);
        // Sized from the configured ball count before any mode below changes Currentballsnumber.
        AllBallsStartPositions = new Transform[Currentballsnumber];

        // Spectators can never take shots.
        if (ModeSelector.IsSpectating)
        {
            shotController.enabled = false;
        }

        // The arcade timer and counter stay visible only in a timed arcade match; other modes,
        // practice and perfect potter hide them.
        if (ModeSelector.GameMode != GameModeSelected.Arcade || ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.IsArcadePerfectPotter())
        {
            arcadeTimer.transform.parent.gameObject.SetActive(false);
            arcadeCounterHolder.SetActive(false);
        }
        if (ModeSelector.GameMode == GameModeSelected.Arcade)
        {
            if (ModeSelector.IsArcadePerfectPotter())
            {
                BallSortingManager.SetPerfectPotterMaterial();
            }

            arcadeBestText.gameObject.SetActive(true);
            arcadeCounterHolder.SetActive(true);
            arcadeCounterText.text = "0";
            // Colour and speed modes keep only the first Currentballsnumber scene balls. With 6
            // balls configured and 16 in Currentballs, indices 0–5 stay in play and 6–15 are
            // destroyed.
            if (ModeSelector.IsArcadeColourMode() || ModeSelector.IsArcadeSpeedMode())
            {
                balls = new Ball[Currentballsnumber];

                //? DEACTIVATE ALL THE BALLS FIRST
                for (int i = Currentballsnumber; i < Currentballs.Length; i++)
                {
                    Currentballs[i].gameObject.SetActive(false);
                }

                // ? ASSIGN THE NEEDED BALLS TO THE BALL SYSTEM IN GAME
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    Currentballs[i].gameObject.SetActive(true);
                    balls[i] = Currentballs[i];
                }

                // ? DESTROY THE REST OF THE BALLS
                for (int i = Currentballsnumber; i < Currentballs.Length; i++)
                {
                    Currentballs[i].gameObject.SetActive(true);
                    Destroy(Currentballs[i].gameObject);
                }

                // ? SET THEIR POSITIONS
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    // Layout arrays from BallSortingManager are read by ball index, so each needs
                    // at least Currentballsnumber entries.
                    if (ModeSelector.IsArcadeColourMode())
                    {
                        balls[i].transform.position = BallSortingManager.BallArcadeColour[i].position;
                        AllBallsStartPositions[i] = BallSortingManager.BallArcadeColour[i];
                    }
                    else if (ModeSelector.IsArcadeSpeedMode())
                    {
                        balls[i].transform.position = BallSortingManager.BallArcadespeed[i].position;
                        AllBallsStartPositions[i] = BallSortingManager.BallArcadespeed[i];
                    }
                }
            }
            if (ModeSelector.IsArcadeRowMode())
            {
                // Reads the inspector length of balls before balls is replaced by Currentballs, so
                // that length sets how many balls get start entries.
                Currentballsnumber = balls.Length;
                balls = Currentballs;
                //? SET THEIR POSITIONS
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    AllBallsStartPositions[i] = balls[i].transform;
                }
            }
        }
        else if (ModeSelector.GameMode == GameModeSelected.PracticeDrill)
        {
            // Practice drills lay out their own table, so no ball selection happens here.
            PracticeDrills.instance.SetDrill();
        }
        else
        {
            //? BALLS POSITIONS FOR 9 BALL
            if (ModeSelector.GameMode == GameModeSelected.nine)
            {
                // Nine ball keeps the first ten scene balls and shows its own next-ball and player
                // UI in place of the versus panel.
                Currentballsnumber = 10;  //? ASSIGNING BALL COUNT
                gameUIController.NextNineBall.SetActive(true);  //? TURNING ON THE NEXT BALL LOGO IN UI
                gameUIController.nineballPlayers.SetActive(true);
                gameUIController.VSPlayersUi.SetActive(false);

                //? ASSIGNING 9 BALLS TO THE GAME
                balls = new Ball[Currentballsnumber];

                //? DEACTIVATE ALL THE BALLS FIRST
                for (int i = Currentballsnumber; i < Currentballs.Length; i++)
                {
                    Currentballs[i].gameObject.SetActive(false);
                }

                // ? ASSIGN THE NEEDED 9 BALLS TO THE BALL SYSTEM IN GAME
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    Currentballs[i].gameObject.SetActive(true);
                    balls[i] = Currentballs[i];
                }

                // ? DESTROY THE REST OF THE BALLS
                for (int i = Currentballsnumber; i < Currentballs.Length; i++)
                {
                    Currentballs[i].gameObject.SetActive(true);
                    Destroy(Currentballs[i].gameObject);
                }

                // ? SET THEIR POSITIONS
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    balls[i].transform.position = balls9[i].position;
                    AllBallsStartPositions[i] = balls9[i];
                }
            }
            //? BALLS POSITIONS FOR ANY OTHER TABLE
            else
            {
                Currentballsnumber = balls.Length;
                balls = Currentballs;
                //? SET THEIR POSITIONS
                for (int i = 0; i < Currentballsnumber; i++)
                {
                    AllBallsStartPositions[i] = balls[i].transform;
                }
            }
        }
        // Snapshot of the starting layout, taken after every branch above has positioned the
        // balls.
        LastBallPositions = new List<Vector3>();
        //? SETTING THE DEFAULT BALL POSITIONS WHEN A GAME STARTS
        for (int i = 0; i < Currentballsnumber; i++)
        {
            LastBallPositions.Add(balls[i].transform.position);
        }

        UpdateAICount();

        // A replay disables this component and the shot controller and returns before the game
        // manager is created. Disabling it also stops Unity from calling Start and Update, both of
        // which use that manager.
        if (ModeSelector.MatchType == MatchTypeSelected.Replay)
        {
            enabled = false;
            shotController.enabled = false;

            // Called with false, this hides the end panel and the practice-over UI.
            TriggerPlayAgainMenu(false);
            // During a replay, each physics move event updates the moved ball's visual state;
            // ballId indexes balls, and a ball already in a pocket gets MoveInPocket.
            physicsManager.OnBallMove += (ballId) =>
            {
                if (balls[ballId].inPocket)
                {
                    balls[ballId].OnState(BallState.MoveInPocket);
                }
                else
                {
                    balls[ballId].OnState(BallState.Move);
                }
            };

            return;
        }

        // Spectators get their own UI set, only the first virtual camera enabled, and an avatar at
        // the seat indexed by their spectator number.
        if (ModeSelector.IsSpectating)
        {
            shotController.ToggleAimLines(false, 0);
            foreach (GameObject ItemsToHide in SpectatorItemsToHide)
            {
                ItemsToHide.SetActive(false);
            }

            if (SpectatorCams)
            {
                SpectatorCams.transform.gameObject.SetActive(true);
            }

            if (SpectatorCams.V_Cameras.Length > 0)
            {
                for (var c = 0; c < SpectatorCams.V_Cameras.Length; c++)
                {
                    SpectatorCams.V_Cameras[c].enabled = false;
                }
                SpectatorCams.V_Cameras[0].enabled = true;
            }

            AvatarLoader.LoadAvatar(SpectatorPositions[NetworkManager.network.SpectatorNumber].transform.position);
        }

        // While Photon's IsMessageQueueRunning is false, incoming RPCs and events are held back,
        // so it is turned back on here to let queued opponent messages through.
        if (ModeSelector.MatchType == MatchTypeSelected.online)
        { 
            if (!PhotonNetwork.IsMessageQueueRunning)
            {
                Debug.Log("RESUME INCOMING RPC CALLS");
                PhotonNetwork.IsMessageQueueRunning = true;
                Debug.Log("CURRENT PAUSE STATUS : " + PhotonNetwork.IsMessageQueueRunning.ToString());
            }
        }

        NetworkManager.network.OnNetwork += NetworkManager_network_OnNetwork;

        // Game logic is built over the chosen balls. The shot clock becomes its maxPlayTime, and
        // the time-out and info-text events are hooked before Start adds the rest.
        aightBallPoolGameManager = new AightBallPoolGameManager();
        aightBallPoolGameManager.Initialize(physicsManager, aiManager, balls);
        aightBallPoolGameManager.maxPlayTime = GameModeSettings.instance.ShotClock; // <--- Time games
        aightBallPoolGameManager.OnEndTime += AightBallPoolGameManager_OnEndTime;
        aightBallPoolGameManager.OnSetGameInfo += AightBallPoolGameManager_OnSetGameInfo;

        gameUIController.OnForceGoHome += GameUIController_OnForceGoHome;

        aightBallPoolGameManager.GameLogic = new AightBallPoolGameLogic();

        // The same handler is hooked to both profile events and unhooked from both in OnDisable.
        AccountProfile.AccountUpdated += accountUpdated;
        
        AccountProfile.NFTSLoaded += accountUpdated;

        DataManager.SaveGameData();

        // Single-player practice and arcade hide both player panels.
        if (ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            playersUI.SetActive(false);
        }
        else
        {
            playersUI.SetActive(true);
        }

        // Only practice offers a re-rack button.
        if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            ReRackButton.SetActive(true);
        }
        else
        {
            ReRackButton.SetActive(false);
        }

        // Uses the EndGamePanel singleton in place of any panel set in the inspector.
        endGamePanel = EndGamePanel.instance;
    }
    /// <summary>
    /// The opening break is always aimed in the 2D camera; 3D view is switched off first.
    /// </summary>
    private void Force2DBeforeBreak()
    {
        if(gameUIController.is3D)
        {
            gameUIController.Force2DCameraMode();
        }
    }
    /// <summary>
    /// Waits until the player's cue exists and is active, then toggles ball-in-hand so the cue ball
    /// can be placed for the break.
    /// </summary>
    private IEnumerator GrabBallBeforeFirstBreak()
    {
        yield return new WaitUntil(() => CueLoader.CurrentPlayerCue != null);
        yield return new WaitUntil(() => CueLoader.CurrentPlayerCue.activeSelf);
        shotController.ToggleBallInHand();
    }
    /// <summary>
    /// Blocks cue control for the first half second, which also holds the arcade clock still during
    /// that time.
    /// </summary>
    private IEnumerator WaitCueAnimmation()
    {
        hasCueControl = false;
        yield return new WaitForSeconds(0.5f);
        hasCueControl = true;
    }

    /// <summary>
    /// Attaches the rest of the game-logic, shot and physics handlers and starts the logic.
    /// Spectators branch off to SetSpectators, which does its own start after a delay.
    /// </summary>
    private void Start()
    {
        StartCoroutine(WaitCueAnimmation());
        if (ModeSelector.IsSpectating)
        {
            shotController.enabled = false;
            gameInfo.text = "";

            StartCoroutine(SetSpectators());
            return;
        }
        else
        {
            if (ModeSelector.MatchType != MatchTypeSelected.online)
            {
                GameModeSettings.instance.ResetAimLine();
            }
            TriggerPlayAgainMenu(false);
            aightBallPoolGameManager.OnCalculateAI += AightBallPoolGameManager_OnCalculateAI;
            aightBallPoolGameManager.OnSetPlayer += AightBallPoolGameManager_OnSetPlayer;
            aightBallPoolGameManager.OnSetAvatar += AightBallPoolGameManager_OnSetAvatar;
            aightBallPoolGameManager.OnSetActivePlayer += AightBallPoolGameManager_OnSetActivePlayer;
            aightBallPoolGameManager.OnGameComplete += AightBallPoolGameManager_OnGameComplite;
            aightBallPoolGameManager.OnSetActiveBallsIds += AightBallPoolGameManager_OnSetActiveBallsIds;
            // Whether the local player may aim is decided by the game logic and passed straight to
            // the shot controller.
            aightBallPoolGameManager.OnEnableControl += (value) =>
            {
                shotController.OnEnableControl(value);
            };
            shotController.OnEndCalculateAI += ShotController_OnEndCalculateAI;
            shotController.OnSelectBall += ShotController_OnSelectBall;
            shotController.OnUnselectBall += ShotController_OnUnselectBall;
            physicsManager.OnSaveEndStartReplay += PhysicsManager_OnSaveEndStartReplay;
            // The cue arriving in position re-enables control and a shot starting removes it; both
            // are unhooked in OnDestroy.
            CueLoader.DefaultCueLoaded.GetComponent<Cue3DSet>().OnCueInPosition += EnableCueControl;
            physicsManager.OnStartShot += DisableCueControl;
            // Started only after every handler is attached, so events raised at start reach them.
            aightBallPoolGameManager.Start();

            if (RewardManager.instance)
                RewardManager.instance.Subscribe();

            // Online, the opponent is told this side is in the scene, and a loop starts that keeps
            // the play time in sync.
            if (BallPoolGameLogic.isOnLine)
            {
                NetworkManager.network.SendRemoteMessage("OnOpponenWaitingForYourTurn");
                NetworkManager.network.SendRemoteMessage("OnOpponenInGameScene");
                StartCoroutine(UpdateNetworkTime());
            }
            SetStartText();
            if (ModeSelector.MatchType != MatchTypeSelected.Practice
                && ModeSelector.MatchType != MatchTypeSelected.Arcade)
            {
                // Frame number is shown 1-based: with FrameCount 0 and Frames 3 the UI reads frame
                // 1 of 3.
                gameUIController.dynamicTexts.frameCount.Value = GameModeSettings.instance.FrameCount + 1;
                gameUIController.dynamicTexts.totalFrames.Value = GameModeSettings.instance.Frames;
                StartCoroutine(PopUpDelayCO(1.5f, "Pop up Message 16"));
            }
            // Perfect potter swaps the arcade counter for its own pot counter and listens for pot
            // count changes to re-rack.
            if (ModeSelector.IsArcadePerfectPotter())
            {
                arcadeCounterHolder.SetActive(false);
                perfectPotterCounter.transform.parent.gameObject.SetActive(true);
                BallPoolGameManager.Instance.LogicManager.ActiveGameMode.TotalPotChanged += PerfectPotter_TotalPotChanged;
            }
        }

        NetworkManager.network.OnlineGameStarted = true;

        // Turning the object off and on again runs OnDisable and OnEnable on its components, which
        // restarts them.
        gameInfo.gameObject.SetActive(false);
        gameInfo.gameObject.SetActive(true);

        // Stops every coroutine running on the AccountProfile object.
        AccountProfile.instance.StopAllCoroutines();

        // Offline matches open with the cue ball at the break spot in hand and a forced 2D view;
        // online matches hide the placement controls.
        if( ModeSelector.MatchType != MatchTypeSelected.online)
        {
            Force2DBeforeBreak();
            shotController.cueBall.listener.transform.position = firstBreakCueBallPosition.transform.position;
            StartCoroutine(GrabBallBeforeFirstBreak());
        }
        else
        {
            shotController.placeBallButton.SetActive(false);
            shotController.placeBallArea.SetActive(false);
        }
    }

    /// <summary>
    /// Advances the game logic with scaled frame time. The rest of the work runs only for players,
    /// not spectators.
    /// </summary>
    private void Update()
    {
        aightBallPoolGameManager.Update(Time.deltaTime);
        if (ModeSelector.IsSpectating)
        {
            timeController.UpdateTime(aightBallPoolGameManager.playTime);
        }
        if (!ModeSelector.IsSpectating)
        {
            // While the opponent is marked disconnected, the countdown runs; "N0" rounds for
            // display, so 12.6 s shows as "13".
            if (NetworkManager.network.OnlineMatchStarted && NetworkManager.network.PlayerConnectState == NetworkManagement.CurrentPlayerState.Disconnected && ModeSelector.MatchType == MatchTypeSelected.online)
            {
                OppopenentDisconenctedTimer -= Time.deltaTime;
                OppopenentDisconenctedTimerText.text = OppopenentDisconenctedTimer.ToString("N0");
            }
            // The disconnect screen opens only if this device still has internet, and opening it
            // resets the countdown and the last-receive timestamp.
            if (NetworkManager.network.OnlineMatchStarted && NetworkManager.network.PlayerConnectState == NetworkManagement.CurrentPlayerState.Disconnected && ModeSelector.MatchType == MatchTypeSelected.online && !PlayerDisconectedScreen.activeSelf)
            {
                if (InternetConnectionManager.instance.IsConnectedToInternet && !PlayerDisconectedScreen.activeSelf)
                {
                    PlayerDisconectedScreen.SetActive(true);
                    OppopenentDisconenctedTimer = GameModeSettings.instance.MaxDisconnectionTime;
                    NetworkManager.network.LastRecievingFromPlayer = 0;
                }
            }
            else if (NetworkManager.network.OnlineMatchStarted && NetworkManager.network.PlayerConnectState == NetworkManagement.CurrentPlayerState.RecievingFromPlayer && ModeSelector.MatchType == MatchTypeSelected.online && LoadingPanel.instance.IsOpen)
            {
                if (PlayerDisconectedScreen.activeSelf)
                {
                    OppopenentDisconenctedTimerText.text = OppopenentDisconenctedTimer.ToString("N0");
                    OppopenentDisconenctedTimer = GameModeSettings.instance.MaxDisconnectionTime;
                    PlayerDisconectedScreen.SetActive(false);
                    ResetLastReceiveFromPlayerAndPlayerCounter();
                }
            }
            else if (!NetworkManager.network.OnlineMatchStarted && PlayerDisconectedScreen.activeSelf)
            {
                PlayerDisconectedScreen.SetActive(false);
            }

            // The arcade clock needs a started game, a non-zero start time and cue control, so it
            // pauses while balls are rolling.
            if (ModeSelector.MatchType == MatchTypeSelected.Arcade && GameHasStarted && startTimer != 0 && hasCueControl)
            {
                UpdateArcadeModeTimer();
            }

            timeController.UpdateTime(aightBallPoolGameManager.playTime);
            if (CurrentNetworkState != NetworkManager.network.NetworkState)
            {
                CurrentNetworkState = NetworkManager.network.NetworkState;
            }
            if (CurrentPlayerState != NetworkManager.mainPlayer.state)
            {
                CurrentPlayerState = NetworkManager.mainPlayer.state;
            }
            // Opponent aiming received over the network is replayed only while neither the shot
            // nor the physics is moving.
            if (BallPoolGameLogic.controlFromNetwork && !shotController.inMove && !physicsManager.inMove)
            {
                shotController.UpdateFromNetwork();
            }
        }
    }

    private void DisableCueControl()
    {
        hasCueControl = false;
    }

    /// <summary>
    /// Online, the shot clock is allowed to count only once the cue is back in position.
    /// </summary>
    private void EnableCueControl()
    {
        hasCueControl = true;
        if(ModeSelector.MatchType == MatchTypeSelected.online)
        {
            aightBallPoolGameManager.EnableCalculateTime();
        }
    }

    /// <summary>
    /// Shows the new pot count and checks whether the table needs a re-rack.
    /// </summary>
    private void PerfectPotter_TotalPotChanged(int potCount)
    {
        perfectPotterCounter.text = potCount.ToString();
        StartCoroutine(ResetPerfectPotterHallOnDelay(potCount));
    }
    /// <summary>
    /// Every fifteenth pot re-racks. A count of 30 gives 30 % 15 == 0 and triggers it, while 16
    /// does not. The re-rack waits for cue control so it never runs while balls are moving, then
    /// resets break state and gives ball-in-hand as at match start.
    /// </summary>
    IEnumerator ResetPerfectPotterHallOnDelay(int potCount)
    {
        if (potCount % 15 == 0)
        {
            yield return new WaitUntil(() => hasCueControl);
            ResetBalls();
            BallPoolGameManager.Instance.LogicManager.ResetTableBreak();
            physicsManager.firstShot = false;
            shotController.isPlacedTable = false;
            Force2DBeforeBreak();
            shotController.cueBall.listener.transform.position = firstBreakCueBallPosition.transform.position;
            StartCoroutine(GrabBallBeforeFirstBreak());
        }
    }

    /// <summary>
    /// Clears the opponent receive timestamp and counter, writing only values above zero.
    /// </summary>
    private static void ResetLastReceiveFromPlayerAndPlayerCounter()
    {
        if (NetworkManager.network.LastRecievingFromPlayer > 0)
        {
            NetworkManager.network.LastRecievingFromPlayer = 0;
        }
        if (NetworkManager.network.LastRecievingFromPlayerCounter > 0)
        {
            NetworkManager.network.LastRecievingFromPlayerCounter = 0;
        }

    }

    /// <summary>
    /// Puts the balls back in rack order, then runs the shot-ended handler so the shot state
    /// matches the new table.
    /// </summary>
    public void ResetBalls()
    {
        BallSortingManager.SortBalls();
        shotController.BallPoolGameManager_instance_OnShotEnded();
    }

    /// <summary>
    /// Only arcade modes and practice get an opening message. Arcade checks come first, so an
    /// arcade match never falls through to the practice text.
    /// </summary>
    private void SetStartText()
    {
        gameInfoHolder.SetActive(true);
        if (ModeSelector.IsArcadeSpeedMode())
        {
            gameInfoEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Speed Mode Message");
        }
        else if (ModeSelector.IsArcadeRowMode())
        {
            gameInfoEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Row Mode Message");
        }
        else if (ModeSelector.IsArcadeColourMode())
        {
            gameInfoEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Colour Mode Message");
        }
        else if (ModeSelector.IsArcadePerfectPotter())
        {
            gameInfoEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Perfect Potter Mode Message");
        }
        else if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            gameInfoEvent.StringReference =
               new LocalizedString("dorveMex_String_Table", "Practice Mode Message");
        }
    }
    public void LoadPlayerAvatar()
    {

    }

    private void accountUpdated()
    {
    }

    #region "Spectator Methods"
    /// <summary>
    /// Spectator start-up: waits 4.5 s, then fills in the players, starts the logic with only the
    /// turn and ball-group handlers, loads both players' cues and copies pocketed balls into the
    /// logic. Player photos are fetched last.
    /// </summary>
    public IEnumerator SetSpectators()
    {
        yield return new WaitForSeconds(4.5f);
        if (ModeSelector.IsSpectating)
        {
            shotController.enabled = false;
            //-------------------------------------
            yield return StartCoroutine(AssignMatchPlayers());
            TriggerPlayAgainMenu(false);
            //-------------------------------------
            aightBallPoolGameManager.OnSetActivePlayer += AightBallPoolGameManager_OnSetActivePlayer;
            aightBallPoolGameManager.OnSetActiveBallsIds += AightBallPoolGameManager_OnSetActiveBallsIds;
            aightBallPoolGameManager.Start();

            NetworkManager.network.OnlineGameStarted = true;

            gameInfo.gameObject.SetActive(false);
            gameInfo.gameObject.SetActive(true);
            CueLoader.LoadCues(CueLoader.CurrentPlayerCue, false, SpectatorPlayers.Instance.MatchPlayerCueName1);
            CueLoader.LoadCues(CueLoader.CurrentOppenentCue, true, SpectatorPlayers.Instance.MatchPlayerCueName2);

            NetworkManager.network.RequestTurnChanged();

            if (GameUIController.Instance)
            {
                GameUIController.Instance.gameManager.SetPlayerTurn(BallPoolPlayer.players);
            }
            yield return new WaitForSeconds(1f);
            aightBallPoolGameManager.SetBALLS(balls);

            // Any ball already potted is marked as pocketed both on the GameUIController's ball
            // list and in the logic's Balls, so neither treats it as on the table.
            for (int i = 0; i < balls.Length; i++)
            {
                if (balls[i].BeenPotted)
                {
                    GameUIController.Instance.gameManager.balls[i].inPocket = true;
                    GameUIController.Instance.gameManager.balls[i].listener.alreadyPotted = true;
                    aightBallPoolGameManager.Balls[i].inPocket = true;
                }
            }
            yield return new WaitForSeconds(0.5f);
            aightBallPoolGameManager.GetandSetActiveBalls(balls);
            yield return StartCoroutine(AssignMatchPlayersPhotos());
        }
    }

    /// <summary>
    /// Slot 0 fills the main panel and slot 1 the opponent panel; an empty slot leaves its panel
    /// unchanged.
    /// </summary>
    public IEnumerator AssignMatchPlayers()
    {
        if (SpectatorPlayers.Instance.CurrentMatchPlayers[0] != null)
        {
            mainPlayerUI.SetPlayerSpectating(SpectatorPlayers.Instance.CurrentMatchPlayers[0], SpectatorPlayers.Instance.CurrentMatchPlayersStats[0]);
            mainPlayerUI.SetActiveBallsIds(BallPoolPlayer.mainPlayer);
        }
        if (SpectatorPlayers.Instance.CurrentMatchPlayers[1] != null)
        {
            otherPlayerUI.SetActiveBallsIds(BallPoolPlayer.players[1]);
            otherPlayerUI.SetPlayerSpectating(SpectatorPlayers.Instance.CurrentMatchPlayers[1], SpectatorPlayers.Instance.CurrentMatchPlayersStats[1]);
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Fetches the two player photos one after the other, main player first, each delivered through
    /// a callback.
    /// </summary>
    public IEnumerator AssignMatchPlayersPhotos()
    {
        yield return StartCoroutine(AccountProfile.instance.GetPhotos(SpectatorPlayers.Instance.CurrentMatchPlayers[0].userid, 
            BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", GetMainPlayerImage));
        yield return StartCoroutine(AccountProfile.instance.GetPhotos(SpectatorPlayers.Instance.CurrentMatchPlayers[1].userid, 
            BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", GetOpponentImage));
    }
    /// <summary>
    /// A null texture leaves the current avatar in place.
    /// </summary>
    private void GetMainPlayerImage(Texture texture)
    {
        if (texture == null) { return; }
        mainPlayerUI.AvatarImage.texture = texture;
    }
    private void GetOpponentImage(Texture texture)
    {
        if (texture == null) { return; }
        otherPlayerUI.AvatarImage.texture = texture;
    }
    #endregion
    
    private IEnumerator PopUpDelayCO(float delay, string message)
    {
        yield return new WaitForSeconds(delay);
        gameUIController.DisplayPopUp(message);
    }

    /// <summary>
    /// Applies the same mechanical state to every ball in play.
    /// </summary>
    public void SetBallsState(int number)
    {
        for (int i = 0; i < balls.Length; i++)
        {
            balls[i].SetMechanicalState(number);
        }
    }

    /// <summary>
    /// Counts down using unscaled time, so changes to Time.timeScale do not slow the clock. The
    /// warning shows once at 4 s or less, and the sound plays once below 3 s. The colour blends
    /// toward red by elapsed/total, so 30 s into a 60 s clock it is halfway. Color.Lerp clamps that
    /// factor at 1.
    /// </summary>
    private void UpdateArcadeModeTimer()
    {
        if (ArcadeTime > 0 && GameHasStarted == true)
        {
            if (ArcadeTime <= 4 && TIMEuPwARNING == false)
            {
                TIMEuPwARNING = true;

                TimeAlmostArcade.SetActive(true);

                arcadeTimerImage.GetComponent<Animator>().SetTrigger("pulse");
            }

            if (ArcadeTime < 3 && playedsound == false)
            {
                playedsound = true;

                AudioManager.instance.playOnce("timeup");
            }

            ArcadeTime -= Time.unscaledDeltaTime;

            arcadeTimer.value = ArcadeTime;
            //Add time text
            arcadeTimerText.text = ArcadeTime.ToString("F0");

            counter += Time.unscaledDeltaTime;

            arcadeTimerImage.color = Color.Lerp(c, Color.red, counter / GameModeSettings.instance.ArcadeTimer);
            arcadeTimerImage.color = new Color(arcadeTimerImage.color.r, arcadeTimerImage.color.g, arcadeTimerImage.color.b, arcadeTimerImage.color.a);

            arcadeTimerText.color = Color.Lerp(c, Color.red, counter / GameModeSettings.instance.ArcadeTimer);
            arcadeTimerText.color = new Color(arcadeTimerText.color.r, arcadeTimerText.color.g, arcadeTimerText.color.b, arcadeTimerText.color.a);
        }
        else if (ArcadeTime <= 0 && aightBallPoolGameManager.IsGameComplete == false && GameHasStarted == true)
        {
            GameHasStarted = false;

            TimeUpArcade.SetActive(true);

            aightBallPoolGameManager.OpenPlayAgainMenu();
        }
    }
    /// <summary>
    /// While this client has control and the cue is not moving, it sends the play time every 0.2 s;
    /// otherwise it checks again each frame. The loop ends when the network manager is gone or when
    /// OnDisable stops all coroutines.
    /// </summary>
    private IEnumerator UpdateNetworkTime()
    {
        while (NetworkManager.network != null)
        {
            if (BallPoolGameLogic.controlInNetwork && !shotController.inMove)
            {
                yield return new WaitForSeconds(0.2f);
                SendToNetwork();
            }
            else
            {
                yield return null;
            }
        }
        Debug.Log("stop update network time");
    }
    /// <summary>
    /// Every finished shot counts as a turn with the network manager, and the shot impulse is
    /// forwarded only when this side holds control, so the opponent can simulate it.
    /// </summary>
    private void PhysicsManager_OnSaveEndStartReplay(string impulse)
    {
        NetworkManager.network.OnMadeTurn();
        if (BallPoolGameLogic.controlInNetwork)
        {
            NetworkManager.network.SendRemoteMessage("StartSimulate", impulse);
        }
    }
    /// <summary>
    /// Nothing is sent while the connection or the opponent is lost. Otherwise the play time goes
    /// out, and the cue-ball position goes only when the shot controller reports it changed.
    /// </summary>
    private void SendToNetwork()
    {
        if(NetworkManager.network.NetworkState == NetworkState.LostConnection || NetworkManager.network.NetworkState == NetworkState.PlayerDisconnected)
        {
            return;
        }
        if (NetworkManager.network == null || aightBallPoolGameManager == null)
        {
            return;
        }

        NetworkManager.network.SendGlobalMessage("OnSendTime", aightBallPoolGameManager.playTime);

        if (shotController.ballChanged)
        {
            NetworkManager.network.SendRemoteMessage("OnMoveBall", shotController.cueBall.position);
        }
    }

    private void SendToNetworkOnEnd()
    {
        Debug.LogWarning("SendToNetworkOnEnd");
        NetworkManager.network.SendRemoteMessage("OnSendTime", aightBallPoolGameManager.playTime);
    }

    /// <summary>
    /// Picking up the cue ball is sent only by the side in control, while putting it down is sent
    /// in any online match.
    /// </summary>
    private void ShotController_OnSelectBall()
    {
        if (BallPoolGameLogic.controlInNetwork)
        {
            NetworkManager.network.SendRemoteMessage("SelectBallPosition", shotController.cueBall.position);
        }
    }

    private void ShotController_OnUnselectBall()
    {
        if (BallPoolGameLogic.isOnLine)
        {
            Debug.LogWarning("ShotController_OnUnselectBall" + BallPoolGameLogic.controlInNetwork);
            NetworkManager.network.SendRemoteMessage("SetBallPosition", shotController.cueBall.position);
        }
    }

    
    /// <summary>
    /// Stops coroutines and tears down the game-logic manager. Nulling it makes a second call skip
    /// the teardown.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        if (aightBallPoolGameManager != null)
        {
            aightBallPoolGameManager.OnDisable();
            aightBallPoolGameManager.OnDestroy();

            aightBallPoolGameManager = null;
        }
        AccountProfile.NFTSLoaded -= accountUpdated;
        NetworkManager.Disable();
        AccountProfile.AccountUpdated -= accountUpdated;
    }

    /// <summary>
    /// Drops the reward subscription and the cue-control handlers added in Start.
    /// </summary>
    private void OnDestroy()
    {
        
        if(RewardManager.instance)
            RewardManager.instance.Unsubscribe();

        CueLoader.DefaultCueLoaded.GetComponent<Cue3DSet>().OnCueInPosition -= EnableCueControl;
        physicsManager.OnStartShot -= DisableCueControl;
    }

    public void SendCueUpdated()
    {
        NetworkManager.network.SendCueChanged();
    }

    private void NetworkManager_network_OnNetwork(NetworkState state)
    {
        Debug.Log("NetworkManager_network_OnNetwork " + state.ToString());
        if (ModeSelector.MatchType != MatchTypeSelected.online || state == NetworkState.JoinedToRoom)
        {
            return;
        }
    }

    /// <summary>
    /// Waits two frames, half a second, then 15 s of scaled time, then turns off this component and
    /// the shot controller.
    /// </summary>
    private IEnumerator WaitAndGoToHome(NetworkState state)
    {
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        float time = 0;

        yield return new WaitForSeconds(0.5f);

        while (time < 15f)
        {
            time += Time.deltaTime;
            yield return null;
        }

        enabled = false;

        shotController.enabled = false;
    }
    /// <summary>
    /// A manual pause toggles IsPaused and goes through the same bookkeeping as an application
    /// pause.
    /// </summary>
    public void PauseGame()
    {
        IsPaused = !IsPaused;
        OnApplicationPause(IsPaused);
    }

    /// <summary>
    /// With true, the controls holder is turned off and on again so it restarts; with false, it is
    /// hidden only if it is currently active.
    /// </summary>
    public void ToggleControls(bool v)
    {
        if(ControlsHolder == null)
            return;
        if(v)
        {
            ControlsHolder.gameObject.SetActive(false);
            ControlsHolder.gameObject.SetActive(true);
            return;
        }
        if (ControlsHolder.gameObject.activeSelf)
        {
            ControlsHolder.Hide();
        }
    }
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            applicationPauseSeconds = GetTimeInSeconds();
        }
        else
        {
            if (applicationIsPaused)
            {
                int now = GetTimeInSeconds();
                int delta = Mathf.Abs(applicationPauseSeconds - now);
            }
        }

        applicationIsPaused = pauseStatus;

    }

    /// <summary>
    /// Seconds since midnight from the local clock, so 13:05:20 gives 3600·13 + 60·5 + 20 = 47120;
    /// the range is 0 to 86399.
    /// </summary>
    private int GetTimeInSeconds()
    {
        return
            3600 * DateTime.Now.Hour +
            60 * DateTime.Now.Minute +
            DateTime.Now.Second;
    }

    public void UpdateAICount()
    {
    }

    /// <summary>
    /// Declares the local player the winner with a payout of twice the wager, so 50 becomes 100.
    /// The result is submitted and awaited before the end panel opens.
    /// </summary>
    public async void SetMainPlayerWinner()
    {
        // Unity reports a destroyed component as equal to null, so this returns if the manager is
        // already gone.
        if (this == null) return;
        LoadingResultPanel.instance.OpenPanel();
        GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount * 2;
        await BlockchainApi.instance.SetMPGameResult(GameModeSettings.instance.CurrentGameId);
        var mainPlayer = BallPoolPlayer.mainPlayer;
        mainPlayer.isWinner = true;
        ResultBeenSet = true;
        endGamePanel.Show(mainPlayer, "");
    }
    /// <summary>
    /// After a 3 s delay, settles the result once. Practice always wins with no payout. Arcade asks
    /// ArcadeModeManager. Online compares frames won, so a 2–2 tie counts as a loss. Leaderboard,
    /// quest and reward counters update to match. Called with false, it hides the end UI.
    /// </summary>
    private async void CheckWin(bool isOn)
    {
        if (!ModeSelector.IsSpectating)
        {
            if (isOn && !ResultBeenSet)
            {
                await Task.Delay(3000);
                LoadingResultPanel.instance.OpenPanel();

                if (ModeSelector.MatchType == MatchTypeSelected.Practice)
                {
                    BallPoolPlayer.mainPlayer.isWinner = true;
                    GameModeSettings.instance.WinAmount = 0;
                    ResultBeenSet = true;
                    mainPlayerUI.SetPlayer(BallPoolPlayer.mainPlayer);
                    endGamePanel.Show(BallPoolPlayer.mainPlayer, "");
                }
                else if (!endGamePanel.WasOpened)
                {
                    // Set before the awaits below, so later calls see a result already in progress
                    // and skip it.
                    ResultBeenSet = true;
                    if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
                    {
                        bool winner = await ArcadeModeManager.Instance.CheckWin();
                        if (winner)
                        {
                            BallPoolPlayer.mainPlayer.isWinner = true;
                            LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SPGamesWon++;
                            LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SPGamesWon++;
                            LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SPGamesWon++;

                            RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.WinMatch);

                            QuestManager.instance.UpdateArcadeWinsQuestProgression();
                            if (ModeSelector.IsArcadeSpeedMode())
                            {
                                QuestManager.instance.UpdateSpeedPoolQuestProgression(arcadeTimer.value);
                            }
                        }
                        else if (!winner)
                        {
                            LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SPGamesLost++;
                            LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SPGamesLost++;
                            LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SPGamesLost++;
                        }
                    }
                    if (ModeSelector.MatchType == MatchTypeSelected.online)
                    {
                        if (GameModeSettings.instance.FrameWon > GameModeSettings.instance.FrameOppenentWon)
                        {
                            BallPoolPlayer.mainPlayer.isWinner = true;
                            AccountProfile.instance.PlayerStats.Wins++;
                            GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount * 2;
                            LeaderboardManager.Instance.PoolAllTimeLeaderboardData.PvPGamesWon++;
                            LeaderboardManager.Instance.PoolWeeklyLeaderboardData.PvPGamesWon++;
                            LeaderboardManager.Instance.PoolMonthlyLeaderboardData.PvPGamesWon++;

                            RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.WinMatch);

                            QuestManager.instance.UpdatePvPWinsQuestProgression();
                        }
                        else
                        {
                            BallPoolPlayer.mainPlayer.isWinner = false;
                            GameModeSettings.instance.WinAmount = 0;
                            AccountProfile.instance.PlayerStats.lost++;
                            LeaderboardManager.Instance.PoolAllTimeLeaderboardData.PvPGamesLost++;
                            LeaderboardManager.Instance.PoolWeeklyLeaderboardData.PvPGamesLost++;
                            LeaderboardManager.Instance.PoolMonthlyLeaderboardData.PvPGamesLost++;
                        }


                        // Only a winner submits the result to BlockchainApi, and it waits for that
                        // before showing the panel.
                        if (BallPoolPlayer.mainPlayer.isWinner == true)
                        {
                            await BlockchainApi.instance.SetMPGameResult(GameModeSettings.instance.CurrentGameId);
                        }
                    }
                    else
                    {
                        mainPlayerUI.SetPlayer(AightBallPoolPlayer.mainPlayer);
                    }
                    endGamePanel.Show(AightBallPoolPlayer.mainPlayer, "");
                }

            }
            else
            {
                endGamePanel.Hide();
                gameUIController.PracticeOver.SetActive(false);
            }
        }


    }

    /// <summary>
    /// Runs CheckWin without waiting for it, so callers carry on before the result is settled.
    /// </summary>
    private void TriggerPlayAgainMenu(bool isOn)
    {
        CheckWin(isOn);
    }

    public void GameLostConnection()
    {
        // Restores normal time scale before leaving, in case the match had slowed it.
        Time.timeScale = 1;
        gameUIController.ForceGoToHome();
    }

    /// <summary>
    /// An online player sends a quit event before leaving. Arcade and AI exits mark the result as
    /// set, so no end panel follows.
    /// </summary>
    private void GameUIController_OnForceGoHome()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.online && !ModeSelector.IsSpectating)
        {
            NetworkManager.network.SendQuitEvent();
        }

        NetworkManager.network.LastRecievingFromPlayer = 0;
        NetworkManager.network.OnlineGameStarted = false;
        if (ModeSelector.MatchType != MatchTypeSelected.online && ModeSelector.MatchType != MatchTypeSelected.Practice)
        {
            ResultBeenSet = true;
        }
    }

    /// <summary>
    /// When the shot clock runs out, the side in control syncs the final time. A panel chosen by
    /// game mode and by whose turn it was is shown, then the shot is ended and undone.
    /// </summary>
    private void AightBallPoolGameManager_OnEndTime()
    {
        if (BallPoolGameLogic.controlInNetwork)
        {
            SendToNetworkOnEnd();
        }
		if (ModeSelector.GameMode == GameModeSelected.nine)
		{
			if (AightBallPoolPlayer.mainPlayer.myTurn == true)
			{
				TimeUpNine.SetActive(true);
			}
			else
			{
				TimeUp2Nine.SetActive(true);
			}
		}
		else
		{
			if (AightBallPoolPlayer.mainPlayer.myTurn == true)
			{
				TimeUp.SetActive(true);
			}
			else
			{
				TimeUp2.SetActive(true);
			}
		}
		shotController.OnEndTime();
        shotController.UndoShot();
    }
    /// <summary>
    /// Restarts the info text object and refreshes the main player panel, then queues the message.
    /// </summary>
    private void AightBallPoolGameManager_OnSetGameInfo(string localizationEntryReference)
    {
        gameInfo.gameObject.SetActive(false);
        gameInfo.gameObject.SetActive(true);
        mainPlayerUI.SetPlayer(AightBallPoolPlayer.mainPlayer);
        StartCoroutine(HideGameInfoText(localizationEntryReference));
    }

    /// <summary>
    /// Each message waits until the one before it clears. It then shows its localized entry for 4.5
    /// s and blanks the text.
    /// </summary>
    IEnumerator HideGameInfoText(string localizationEntryReference)
    {
        while (gameInfoInProgress)
        {
            yield return null;
        }
        gameInfoInProgress = true;
        gameInfoEvent.StringReference = new LocalizedString("dorveMex_String_Table", localizationEntryReference);
        yield return new WaitForSeconds(4.5f);
        gameInfoEvent.StringReference = null;
        gameInfo.text = "";
        gameInfoInProgress = false;
    }

    public void SetPlayerUIs()
    {
        mainPlayerUI.SetPlayer();
        otherPlayerUI.SetOpponent();
    }
    /// <summary>
    /// Player 0 goes to the main panel and player 1 to the opponent panel. The opponent is labelled
    /// "AI PLAYER" against the AI, or with their user name if it is not empty.
    /// </summary>
    private void AightBallPoolGameManager_OnSetPlayer(BallPoolPlayer player)
    {
        if (player == null)
        {
            return;
        }

        if (player.playerId == 0)
        {
            mainPlayerUI.SetPlayer(player);
        }
        if (player.playerId == 1)
        {
            otherPlayerUI.SetPlayer(player);
            if (ModeSelector.MatchType == MatchTypeSelected.AI)
            {
                otherPlayerUI.name = "AI PLAYER";
            }
            else if (OpponentManager.Instance.CurrentOpponent.userName != "")
            {
                otherPlayerUI.name = OpponentManager.Instance.CurrentOpponent.userName;
            }
        }
    }

    /// <summary>
    /// The main player's avatar comes from the profile picture. For a human opponent it waits one
    /// frame and then refreshes both panels and the opponent name.
    /// </summary>
    private IEnumerator DownloadAndSetAvatar(BallPoolPlayer player)
    {
        if (player == null)
        {
            yield break;
        }

        if (player.playerId == 0)
        {
            mainPlayerUI.AvatarImage.texture = AccountProfile.instance.ProfilePic.mainTexture;
        }

        else if (player.playerId == 1)
        {
            if (ModeSelector.MatchType != MatchTypeSelected.AI)
            {
                yield return null;

                Debug.Log("Here", this);
                SetPlayerUIs();
                otherPlayerUI.name = OpponentManager.Instance.CurrentOpponent.userName;
            }
        }
        yield return null;
    }
    /// <summary>
    /// Part of the AI chain: after calculation ends it waits 0.8 s, then shoots unless a shot is
    /// already moving or the shot controller will fire after calculation itself.
    /// </summary>
    private IEnumerator WaitAndShotAI()
    {
        yield return new WaitForSeconds(0.8f);
        if (!shotController.inMove && !shotController.activateAfterCalculateAI)
        {
            gameUIController.Shot(false);
        }
    }

    /// <summary>
    /// The push-out is sent to the opponent only in online matches.
    /// </summary>
    public void DelcareNineBallPushOut()
    {
        // NineBallPushOut sets this same flag when called with true and also shows a pop-up.
        PushOutDeclared = true;
        if (ModeSelector.MatchType == MatchTypeSelected.online)
        {
            NetworkManager.network.SendRemoteMessage("DeclarePush", PushOutDeclared);
        }

    }

    public void NineBallPushOut(bool wasDeclared)
    {
        if (wasDeclared)
        {
            PushOutDeclared = true;
            gameUIController.DisplayPopUp("Pop up Message 17");
        }
    }

    /// <summary>
    /// The refusal is sent over the network in every match type.
    /// </summary>
    public void RefuseNineBallPushOut()
    {
        ReturnPushshot = true;
        NetworkManager.network.SendRemoteMessage("RefusePush", ReturnPushshot);
    }

    /// <summary>
    /// Offline there is no network reply to wait for, so the shot is ended here.
    /// </summary>
    public void NineBallRefusedPushOut(bool wasDeclared)
    {
        if (wasDeclared)
        {
            ReturnPushshot = true;
            gameUIController.DisplayPopUp("Pop up Message 18");
        }
        if (ModeSelector.MatchType != MatchTypeSelected.online)
        {
            aightBallPoolGameManager.OnEndShot();
        }
    }

    public void UpdateBallsSpecating(string[] player1, string[] player2)
    {
    }

    /// <summary>
    /// Refreshes the ball group shown on the panel matching the player id (0 or 1).
    /// </summary>
    private void AightBallPoolGameManager_OnSetActiveBallsIds(BallPoolPlayer player)
    {
        if (player.playerId == 0)
        {
            mainPlayerUI.SetActiveBallsIds(player);
        }

        if (player.playerId == 1)
        {
            otherPlayerUI.SetActiveBallsIds(player);
        }
    }

    /// <summary>
    /// Practice goes straight to the result. Otherwise each frame is counted once: frames won,
    /// leaderboard frames, and who breaks next. Then either the next frame follows or the match
    /// ends. With Frames 3 and FramesToWin 2, a 1–0 lead continues, and a 2–0 lead ends the match.
    /// </summary>
    private void AightBallPoolGameManager_OnGameComplite()
    {
        Debug.Log("frame over");
        if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            alreadyTriggered = true;
            TriggerPlayAgainMenu(true);
            return;
        }
        if (!alreadyTriggered)
        {
            alreadyTriggered = true;
            shotController.enabled = false;
            if (AightBallPoolPlayer.mainPlayer.isWinner)
            {
                GameModeSettings.instance.FrameWon++;
                GameModeSettings.instance.WhoWonLastFrame = 0; // he gets a ball in hand on the next frame
                if (ModeSelector.MatchType == MatchTypeSelected.AI)
                {
                    LeaderboardManager.Instance.PoolAllTimeLeaderboardData.AIFramesWon++;
                    LeaderboardManager.Instance.PoolWeeklyLeaderboardData.AIFramesWon++;
                    LeaderboardManager.Instance.PoolMonthlyLeaderboardData.AIFramesWon++;
                }
                else if (ModeSelector.MatchType == MatchTypeSelected.online)
                {
                    LeaderboardManager.Instance.PoolAllTimeLeaderboardData.PvPFramesWon++;
                    LeaderboardManager.Instance.PoolWeeklyLeaderboardData.PvPFramesWon++;
                    LeaderboardManager.Instance.PoolMonthlyLeaderboardData.PvPFramesWon++;
                }
            }
            else
            {

                GameModeSettings.instance.FrameOppenentWon++;
                GameModeSettings.instance.WhoWonLastFrame = 1; // oppenent gets the ball in hand instead now
                if (ModeSelector.MatchType == MatchTypeSelected.AI)
                {
                    LeaderboardManager.Instance.PoolAllTimeLeaderboardData.AIFramesLost++;
                    LeaderboardManager.Instance.PoolWeeklyLeaderboardData.AIFramesLost++;
                    LeaderboardManager.Instance.PoolMonthlyLeaderboardData.AIFramesLost++;
                }
                else if (ModeSelector.MatchType == MatchTypeSelected.online)
                {
                    LeaderboardManager.Instance.PoolAllTimeLeaderboardData.PvPFramesLost++;
                    LeaderboardManager.Instance.PoolWeeklyLeaderboardData.PvPFramesLost++;
                    LeaderboardManager.Instance.PoolMonthlyLeaderboardData.PvPFramesLost++;
                }
            }
            GameModeSettings.instance.FrameCount++;
            if (GameModeSettings.instance.FrameCount < GameModeSettings.instance.Frames
                && GameModeSettings.instance.FrameWon < GameModeSettings.instance.FramesToWin
                && GameModeSettings.instance.FrameOppenentWon < GameModeSettings.instance.FramesToWin)
            {
                FrameMenu.SetActive(true); //turning on frame won
                StartCoroutine(NextFrame());
            }
            else if (GameModeSettings.instance.FrameCount >= GameModeSettings.instance.Frames
                || GameModeSettings.instance.FrameWon >= GameModeSettings.instance.FramesToWin
                || GameModeSettings.instance.FrameOppenentWon >= GameModeSettings.instance.FramesToWin)
            {
                // Marking the game finished here keeps the disconnect logic in Update from
                // reacting after the match is over.
                NetworkManager.network.PlayerConnectState = NetworkManagement.CurrentPlayerState.GameFinished;
                NetworkManager.network.OnlineMatchStarted = false;
                TriggerPlayAgainMenu(true);
                GameModeSettings.instance.ArcadeCurrentTime = arcadeTimer.value;
                NetworkManager.network.SendGameOverEvent();
            }
        }
    }

    /// <summary>
    /// Waits 8 s of real time, unaffected by time scale, while the frame-won menu shows. Then it
    /// resets frame state and starts the next frame.
    /// </summary>
    private IEnumerator NextFrame()
    {
        yield return new WaitForSecondsRealtime(8f);
        NetworkManager.network.CheckConnection = false;

        NetworkManager.network.OnlineGameStarted = true;

        GameModeSettings.instance.ResetFrame();

        gameUIController.Play();
    }

    /// <summary>
    /// Right after a shot the cues are switched off at once; otherwise they first animate out
    /// through CheckCuesActive.
    /// </summary>
    public void HideCues()
    {
        if (shotController.ShotWasTaken)
        {
            if (CueLoader.CurrentPlayerCue != null) { CueLoader.CurrentPlayerCue.SetActive(false);  }
            if (CueLoader.CurrentOppenentCue != null) { CueLoader.CurrentOppenentCue.SetActive(false); }
            shotController.ShotWasTaken = false;
        }
        else
        {
            StartCoroutine(CheckCuesActive());
        }
    }
    /// <summary>
    /// Sends any active cue out with its hide animation, then deactivates both cues after 0.4 s for
    /// the move to finish.
    /// </summary>
    public IEnumerator CheckCuesActive()
    {
        if (CueLoader.CurrentPlayerCue != null && CueLoader.CurrentPlayerCue.activeSelf)
        {
            CueLoader.CurrentPlayerCue.GetComponent<Cue3DSet>().Hide(); //? MOVING CUE OUT
        }
        if (CueLoader.CurrentOppenentCue != null && CueLoader.CurrentOppenentCue.activeSelf)
        {
            CueLoader.CurrentOppenentCue.GetComponent<Cue3DSet>().Hide(); //? MOVING CUE OUT
        }
        yield return new WaitForSeconds(0.4f); //? WAITING FOR THE CUE TO MOVE OUT TO DEACTIVATE IT
        if (CueLoader.CurrentOppenentCue)
        {
            CueLoader.CurrentOppenentCue.SetActive(false);
        }
        if (CueLoader.CurrentPlayerCue)
        {
            CueLoader.CurrentPlayerCue.SetActive(false);
        }
    }

    public void CheckCue()
    {
        StartCoroutine(CheckCues());
    }

    /// <summary>
    /// Swaps cues between turns: hide, reset cameras, then show the right cue. On the local turn,
    /// or offline, the player's own cue shows, or the default one if none is loaded. On the
    /// opponent's online turn their cue is reloaded if its name changed, then shown, falling back
    /// to the player's cue and then the default.
    /// </summary>
    public IEnumerator CheckCues()
    {
        HideCues();

        yield return new WaitForSeconds(0.5f);

        shotController.ResetCameras();

        yield return new WaitForSeconds(0.3f);

        if (BallPoolPlayer.turnId == 0 || ModeSelector.MatchType != MatchTypeSelected.online)
        {

            if (CueLoader.CurrentOppenentCue)
            {
                CueLoader.CurrentOppenentCue.SetActive(false);
            }

            if (CueLoader.DefaultCueLoaded.activeSelf && CueLoader.CurrentOppenentCue != CueLoader.DefaultCueLoaded)
            {
                CueLoader.DefaultCueLoaded.SetActive(false);
            }

            if (ModeSelector.IsSpectating)
            {
                if (CueLoader.CurrentPlayerCueName != SpectatorPlayers.Instance.MatchPlayerCueName1)
                {
                    CueLoader.CurrentPlayerCueName = SpectatorPlayers.Instance.MatchPlayerCueName1;
                    CueLoader.LoadCues(CueLoader.CurrentPlayerCue, false, SpectatorPlayers.Instance.MatchPlayerCueName1);
                }
            }
            yield return new WaitForSeconds(0.3f);
            if (CueLoader.CurrentPlayerCue != null)
            {
                CueLoader.CurrentPlayerCue.SetActive(true);
            }
            else
            {
                CueLoader.DefaultCueLoaded.SetActive(true);
            }

        }
        else if (ModeSelector.MatchType == MatchTypeSelected.online && BallPoolPlayer.turnId == 1)
        {
            Debug.Log("Check Opponent Cue : \n" + CueLoader.CurrentOppenentCue + "\n" + OpponentManager.Instance.CurrentOpponentCue);
            // A player reloads when the loaded opponent cue name differs from the opponent's
            // chosen cue and is not "Default Cue"; a spectator reloads when it differs from the
            // match record's second cue name.
            if ((!ModeSelector.IsSpectating && CueLoader.CurrentOppenentCueName != OpponentManager.Instance.CurrentOpponentCue && CueLoader.CurrentOppenentCueName != "Default Cue") ||
                (ModeSelector.IsSpectating && CueLoader.CurrentOppenentCueName != SpectatorPlayers.Instance.MatchPlayerCueName2))
            {
                Debug.Log("check oppplayer" +
                    CueLoader.CurrentOppenentCueName + "  " +
                    OpponentManager.Instance.CurrentOpponentCue + "  " +
                    SpectatorPlayers.Instance.MatchPlayerCueName2);

                if (ModeSelector.IsSpectating)
                {
                    CueLoader.CurrentOppenentCueName = SpectatorPlayers.Instance.MatchPlayerCueName2;
                    CueLoader.LoadCues(CueLoader.CurrentOppenentCue, true, CueLoader.CurrentOppenentCueName);
                }
                else
                {
                    CueLoader.LoadCues(CueLoader.CurrentOppenentCue, true, OpponentManager.Instance.CurrentOpponentCue);
                }
            }
            if (CueLoader.CurrentPlayerCue)
            {
                CueLoader.CurrentPlayerCue.SetActive(false);
            }

            if (CueLoader.DefaultCueLoaded.activeSelf && CueLoader.CurrentOppenentCue != CueLoader.DefaultCueLoaded)
            {
                CueLoader.DefaultCueLoaded.SetActive(false);
            }

            if (CueLoader.CurrentOppenentCue != null)
            {
                if (CueLoader.CurrentPlayerCue != null)
                {
                    CueLoader.CurrentPlayerCue.SetActive(false);
                }

                CueLoader.CurrentOppenentCue.SetActive(true);
            }
            else if (CueLoader.CurrentPlayerCue != null && CueLoader.CurrentOppenentCue == null)
            {
                CueLoader.CurrentPlayerCue.SetActive(true);
            }
            else
            {
                CueLoader.DefaultCueLoaded.SetActive(true);
            }
        }
        else
        {
            CueLoader.DefaultCueLoaded.SetActive(true);
        }

        yield return new WaitForSeconds(0.6f);

        // The after-shot camera is turned off only after the cue swap has settled.
        if (shotController.AFTER_SHOT_CAM.enabled)
        {
            shotController.AFTER_SHOT_CAM.enabled = false;
        }
    }

    /// <summary>
    /// Player 0 must exist; the second panel updates only when a second player is present.
    /// </summary>
    public void SetPlayerTurn(BallPoolPlayer[] player)
    {

        mainPlayerUI.SetPlayersTurn(player[0].myTurn);
        if (player[1] != null)
        {


            otherPlayerUI.SetPlayersTurn(player[1].myTurn);
        }
    }

    private void AightBallPoolGameManager_OnSetActivePlayer(BallPoolPlayer player, bool value)
    {
    }
    /// <summary>
    /// Starting by name after stopping by name means a new AI request restarts any pending
    /// calculation rather than running two.
    /// </summary>
    private void AightBallPoolGameManager_OnCalculateAI()
    {
        shotController.enabled = false;

        StopCoroutine("WaitAndCalculateAI");

        StartCoroutine("WaitAndCalculateAI");
    }

    /// <summary>
    /// Hides the aim lines, turns on the cue check and waits half a second before calculating. The
    /// end of the calculation leads to WaitAndShotAI, which takes the shot.
    /// </summary>
    private IEnumerator WaitAndCalculateAI()
    {
        shotController.cueBallSimpleLine.enabled = false;
        shotController.CueReflectLine.enabled = false;
        shotController.targetBallSimpleLine.enabled = false;
        shotController.CurrentPlayerController.CueCheck.enabled = true;

        yield return new WaitForSeconds(0.5f);

        aiManager.CalculateAI();
    }

    /// <summary>
    /// Avatar setup may wait a frame, so it runs as a coroutine.
    /// </summary>
    private void AightBallPoolGameManager_OnSetAvatar(BallPoolPlayer player)
    {
        StartCoroutine(DownloadAndSetAvatar(player));
    }

    private void ShotController_OnEndCalculateAI()
    {
        StartCoroutine(WaitAndShotAI());
    }
}
