/*
 * Runs the Photon PUN side of online pool matches. It connects in Awake, turns lobby room updates
 * into filtered join buttons, creates rooms as host, pairs the host with the first non-spectator
 * entrant, swaps profile, cue, avatar and wallet data by RPC, decides who breaks, and moves both
 * clients into the game scene. During play a heartbeat loop keeps resetting
 * LastRecievingFromPlayer: SendToPlayer starts send, which calls CheckSTtus on the peer. Meanwhile
 * Update feeds CheckGameStarted, which grows that timer every frame and ends the match when the
 * opponent stays silent too long. Spectators get a slot in the host's SpectatorList and are sent
 * the players, the turn and the potted balls. Flags such as OnlineGameStarted, OnlineMatchStarted,
 * PlayerConnectState, ClientJoinedGame, IsPlayerCanceled and opponentPlayer are shared by nearly
 * every callback and RPC, so the order in which handlers set them decides which branch later code
 * takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using NetworkManagement;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Plugs Photon into the NetworkEngine contract and receives every match RPC on a single
/// PhotonView. RPCs are sent by method-name string, so renaming any [PunRPC] method here breaks
/// every caller that names it without a compile error. IPunObservable is implemented only so the
/// view can observe this component; OnPhotonSerializeView writes nothing.
/// </summary>
public class Pun2network : NetworkEngine, AightBallPoolMessenger, IPunObservable
{
    //General
    private LoadBalancingClient loadBalancingClient;
    /// <summary>
    /// Added at runtime by AddNewPhotonview rather than placed in a scene; every photonView.RPC
    /// call in this class goes through it.
    /// </summary>
    private PhotonView photonView;
    /// <summary>
    /// Lobby rooms keyed by room name, merged from OnRoomListUpdate deltas. It is cleared on lobby
    /// join, lobby leave, room join and LeftRoom, so rooms from an earlier listing do not reach the
    /// view.
    /// </summary>
    public Dictionary<string, RoomInfo> cachedRoomList;
    /// <summary>
    /// Instantiated join buttons keyed by room name. Dictionary.Add throws on a repeated key, so
    /// ClearRoomListView must empty this before each rebuild.
    /// </summary>
    private Dictionary<string, GameObject> roomListEntries;
    /// <summary>
    /// Created lazily wherever it is needed, so code reading it has to allow for null before the
    /// first room join.
    /// </summary>
    private Dictionary<int, GameObject> playerListEntries;
    private GameObject joinButtonPrefab;
    private Transform roomsList;
    public List<PlayerProfile> playersListtemp;
    /// <summary>
    /// The Photon player that targeted RPCs go to. On the host it is set when an entrant is paired;
    /// on the joiner, JoinMatch and JoinTournamentMatch set it to the master client. LeftRoom
    /// clears it.
    /// </summary>
    public Player opponentPlayer;

    //Messenger
    AightBallPoolNetworkMessenger messenger;

    /// <summary>
    /// Once true, the host boots every later non-spectator entrant in CheckAndAddOpponent. It is
    /// set there and in SetMatchFull.
    /// </summary>
    private bool isMatchFull = false;
    /// <summary>
    /// Makes OnDisconnected call Recover only once per drop; cleared by OnConnected and at the end
    /// of Recover.
    /// </summary>
    private bool hasDisconnect = false;
    /// <summary>
    /// Host-side spectator slots: ten entries, with the string "empty" marking a free slot. A
    /// spectator's slot index becomes its SpectatorNumber.
    /// </summary>
    public List<string> SpectatorList;
    /// <summary>
    /// Potted ball ids most recently received by a spectator in RpcWithObjectArray.
    /// </summary>
    private List<int> BallIds;

    private Coroutine RefreshRoutine = null;
    /// <summary>
    /// Mirror of PhotonNetwork.NetworkClientState, refreshed every frame in Update; as a public
    /// field it can be watched in the Unity inspector.
    /// </summary>
    public ClientState CState;

    /// <summary>
    /// Adds the messenger only once. The gameplay RPCs near the end of the class forward to
    /// messenger without a null check, so Init has to run before any of them arrive.
    /// </summary>
    public override void Init()
    {
        if (!messenger)
        {
            messenger = gameObject.AddComponent<AightBallPoolNetworkMessenger>();
        }
    }

    /// <summary>
    /// The dictionaries must exist before ConnectUsingSettings, because lobby callbacks such as
    /// OnJoinedLobby and OnRoomListUpdate clear and fill them. Serialization and send rates are
    /// both 10 per second, and KeepAliveInBackground keeps the connection for 600 seconds while the
    /// app is in the background.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        cachedRoomList = new Dictionary<string, RoomInfo>();
        roomListEntries = new Dictionary<string, GameObject>();
        sendRate = 10;
        PhotonNetwork.SerializationRate = 10;
        PhotonNetwork.SendRate = sendRate;
        PhotonNetwork.KeepAliveInBackground = 600;
        // The view is created before connecting, so RPCs sent from connection callbacks have a
        // target.
        AddNewPhotonview();
        PhotonNetwork.ConnectUsingSettings();
        // Starts false, so the watchdog in CheckGameStarted stays idle until a game begins.
        OnlineGameStarted = false;
    }

    private void Start()
    {
        // LauncherManager may not exist on the first frame, and the room list view needs these
        // references before it can instantiate buttons.
        StartCoroutine(SetLauncherManagerSettings());
        ResetPlayerProperties();
    }

    private IEnumerator SetLauncherManagerSettings()
    {
        // Checked once per frame until the singleton appears.
        yield return new WaitUntil(() => LauncherManager.instance != null);

        joinButtonPrefab = LauncherManager.instance.MultiplayerPanel.JoinButtonPrefab.gameObject;
        roomsList = LauncherManager.instance.MultiplayerPanel.RoomsList;
    }
    
    /// <summary>
    /// Publishes the three player properties the pairing logic reads. The host checks its own
    /// IsPlayerReady and the entrant's IsSpectator in CheckAndAddOpponent, and Opponent holds the
    /// paired nickname. LeftRoom also calls this at its end, so the next room starts with this
    /// player unpaired.
    /// </summary>
    private void ResetPlayerProperties()
    {
        ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable
        {
            { "IsPlayerReady", false },
            { "IsSpectator", false },
            { "Opponent", ""}
        };
        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperties);
    }
    
    /// <summary>
    /// Builds the single view that observes this component. ViewID is fixed at 1 on every client,
    /// so the views created this way on each peer share one ID. An RPC sent from one client's
    /// Pun2network is therefore received by the other's.
    /// </summary>
    public void AddNewPhotonview()
    {
        photonView = gameObject.AddComponent<PhotonView>();
        photonView.ObservedComponents = new List<Component>(0);
        photonView.ObservedComponents.Add(this);
        photonView.Synchronization = ViewSynchronization.UnreliableOnChange;
        photonView.ViewID = 1;
    }

    /// <summary>
    /// If a connection comes up while a match is still marked as started, the client tries to
    /// rejoin the room it was in.
    /// </summary>
    public override void OnConnected()
    {
        Debug.Log(PhotonNetwork.NetworkClientState);
        if (OnlineMatchStarted)
        {
            Recover();
        }
        
        hasDisconnect = false;
    }

    /// <summary>
    /// Only the first drop during a match triggers Recover; hasDisconnect blocks repeats until
    /// OnConnected or Recover clears it. Drops outside a match do nothing here.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        if (OnlineMatchStarted && !hasDisconnect)
        {
            PlayerConnectState = CurrentPlayerState.PlayerDisconnected;
            hasDisconnect = true;
            Recover();
        }
    }
    
    /// <summary>
    /// Stepped reconnect coroutine. It waits a frame, tries ReconnectAndRejoin and pauses one
    /// real-time second if that call does not start. If the client is not already Joining, it tries
    /// once more with the same pause. Finally, for a recoverable cause and a still-unconnected
    /// client, it falls back to Recover. Real-time waits keep the pauses independent of
    /// Time.timeScale.
    /// </summary>
    public IEnumerator TryandReconnect(DisconnectCause cause)
    {
        Debug.Log("TryandReconnect() ; Start");
        Debug.Log(PhotonNetwork.NetworkClientState);

        yield return null;

        if (!PhotonNetwork.ReconnectAndRejoin())
        {
            yield return new WaitForSecondsRealtime(1);
        }

        if (PhotonNetwork.NetworkClientState == ClientState.Joining)
        {
            yield return null;
        }
        else if (!PhotonNetwork.ReconnectAndRejoin())
        {
            yield return new WaitForSecondsRealtime(1);
        }

        if (CanRecoverFromDisconnect(cause) && !PhotonNetwork.IsConnected)
        {
            Recover();
        }
        Debug.Log("TryandReconnect() ; End");
    }

    /// <summary>
    /// Exceptions, timeouts and server-side disconnects count as recoverable. Any other cause,
    /// including a disconnect the client asked for, returns false.
    /// </summary>
    bool CanRecoverFromDisconnect(DisconnectCause cause)
    {
        switch (cause)
        {
            case DisconnectCause.Exception:
            case DisconnectCause.ServerTimeout:
            case DisconnectCause.ClientTimeout:
            case DisconnectCause.DisconnectByServerLogic:
            case DisconnectCause.DisconnectByServerReasonUnknown:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// ReconnectAndRejoin returns false when it cannot start the attempt. The ladder tries it up to
    /// three times, then plain Reconnect (back to the master server without rejoining), and as a
    /// last step a full ConnectUsingSettings. hasDisconnect is cleared whatever the outcome, so a
    /// later drop can trigger this again.
    /// </summary>
    void Recover()
    {
        if (!PhotonNetwork.ReconnectAndRejoin())
        {
            if (!PhotonNetwork.ReconnectAndRejoin())
            {
                Debug.LogError("ReconnectAndRejoin failed, trying Reconnect");
            }

            if (!PhotonNetwork.ReconnectAndRejoin())
                if (!PhotonNetwork.Reconnect())
                {
                    PhotonNetwork.ConnectUsingSettings();
                }
        }

        hasDisconnect = false;
    }

    /// <summary>
    /// Asks OpponentManager whether the opponent is still online and waits for the answer. isOnline
    /// starts true, so if the callback never sets it the method does nothing. Only a false result
    /// during an unfinished game sends the main player home.
    /// </summary>
    private IEnumerator CheckPlayerHasQuit()
    {
        // wait till player still online check done
        bool isOnline = true;
        yield return
            StartCoroutine(OpponentManager.Instance.CheckOpponentStillOnline((result) => { isOnline = result; }));

        if (isOnline == false && !BallPool.AightBallPoolGameLogic.gameState.gameIsComplete)
        {
            BallPool.BallPoolGameManager.Instance.OnForceGoHome(BallPool.AightBallPoolPlayer.mainPlayer.playerId);
            StartCoroutine(BallPool.BallPoolGameManager.Instance.OnForceGoHomeCO());
        }
    }

    /// <summary>
    /// The client-state mirror always runs. The watchdog runs only for a non-spectating online
    /// match once the multiplayer prefab is loaded.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (CState != PhotonNetwork.NetworkClientState)
        {
            CState = PhotonNetwork.NetworkClientState;
        }

        if (ModeSelector.MatchType == MatchTypeSelected.online && !ModeSelector.IsSpectating && 
            CoroutineHandler.IsMultiplayerPrefabLoaded)
        {
            CheckGameStarted();
        }
    }
    
    /// <summary>
    /// Connection watchdog, driven every frame. LastRecievingFromPlayer counts unscaled seconds
    /// since the last heartbeat, and CheckSTtus resets it to 0. Example with MaxDisconnectionTime
    /// 10: after 3 s of silence the timeScale reset stops, and after 4 s
    /// LastRecievingFromPlayerCounter starts to grow. After 10 s the block testing
    /// MaxDisconnectionTime is reached, while the counter would only pass 10 at about 14 s. All
    /// detection requires isRecievingFromPlayer, which a heartbeat or the recovery branch sets.
    /// </summary>
    private void CheckGameStarted()
    {
        // Starts the heartbeat loop once per game; CheckConnection keeps it from being started
        // again on every frame.
        if (OnlineGameStarted)
        {
            if (!CheckConnection)
            {
                CheckConnection = true;
                SendToPlayer();
            }
        }

        if (OnlineGameStarted)
        {
            LastRecievingFromPlayer += Time.unscaledDeltaTime;
            // Whenever the opponent has not been silent for more than 3 s, Time.timeScale is put
            // back to 1.
            if (!(LastRecievingFromPlayer > 3 && isRecievingFromPlayer && OnlineGameStarted == true))
            {
                if (Time.timeScale != 1)
                {
                    Time.timeScale = 1;
                }
            }

            if (LastRecievingFromPlayer > 4 && isRecievingFromPlayer && OnlineGameStarted == true)
            {
                // This uses scaled deltaTime, while LastRecievingFromPlayer uses unscaled time. A
                // timeScale of 0 therefore freezes this counter and DisconnectedTime while the
                // silence timer keeps running.
                LastRecievingFromPlayerCounter += Time.deltaTime;
                DisconnectedTime += Time.deltaTime;

                // The counter is reset, so the quit check runs once per MaxDisconnectionTime of
                // accumulated silence rather than every frame.
                if (LastRecievingFromPlayerCounter > GameModeSettings.instance.MaxDisconnectionTime)
                {
                    LastRecievingFromPlayerCounter = 0;
                    PlayerConnectState = CurrentPlayerState.PlayerDisconnected;
                    //Check if player left home completely or left just the current game  
                    StartCoroutine(CheckPlayerHasQuit());
                }
            }

            if (LastRecievingFromPlayer > GameModeSettings.instance.MaxDisconnectionTime &&
                isRecievingFromPlayer && OnlineGameStarted == true)
            {
                // PlayerConnectState is LeftRoom when this client has itself left the room
                // (OnLeftRoom sets it). The match is then dropped as a lost connection, with a
                // pop-up.
                if (PlayerConnectState == CurrentPlayerState.LeftRoom)
                {
                    OnlineGameStarted = false;
                    currentOpponetState = CurrentOpponetState.Disconnected;
                    NetworkManager.network.LeftRoom();
                    // Stops the heartbeat chain and any pending checks before the UI reacts.
                    StopAllCoroutines();
                    GameUIController.Instance.DisplayPopUp("Pop up Message 19");
                    if (GameUIController.Instance)
                        GameUIController.Instance.gameManager.GameLostConnection();
                
                    isRecievingFromPlayer = false;

                    Debug.Log("Pun2network:: player disconnected");
                    return;
                }
                else if (BallPool.AightBallPoolGameLogic.gameState.gameIsComplete == false)
                {
                    // Otherwise, an opponent silent past the limit in an unfinished game is
                    // treated as quitting. The room is left and the game manager is told the
                    // player quit home, passing the main player's id.
                    OnlineGameStarted = false;
                    PlayerConnectState = CurrentPlayerState.LeftGame;
                    NetworkManager.network.LeftRoom();
                    StopAllCoroutines();
                    BallPool.BallPoolGameManager.Instance.OnPlayerQuitHome(BallPool.AightBallPoolPlayer.mainPlayer.playerId);
                    return;
                }
            }
            else if (LastRecievingFromPlayer <= GameModeSettings.instance.MaxDisconnectionTime && !isRecievingFromPlayer)
            {
                // Silence within the limit while not yet marked as receiving: the opponent counts
                // as connected again and both timers restart from 0. The first frame of a game
                // passes through here, which is what arms the detection branches above.
                isRecievingFromPlayer = true;
                currentOpponetState = CurrentOpponetState.Connected;
                PlayerConnectState = CurrentPlayerState.RecievingFromPlayer;

                // Cancel timers that was initiated when opponent was disconnected
                if (LastRecievingFromPlayer > 0)
                {
                    LastRecievingFromPlayer = 0;
                }
                if (LastRecievingFromPlayerCounter > 0)
                {
                    LastRecievingFromPlayerCounter = 0;
                }
            }
        }
    }

    /// <summary>
    /// Entering the lobby starts from an empty room list. AutomaticallySyncScene lets the master's
    /// LoadLevel move joined clients. The nickname becomes the auth user id, which
    /// UpdateRoomListView compares with each room's userid and OpponentManager uses to look the
    /// opponent up.
    /// </summary>
    public override void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby() ; Start");
        cachedRoomList.Clear();
        ClearRoomListView();
        NetworkManager.UpdatePlayers();
        Debug.Log("OnJoinedLobby() ; End");
        
        PhotonNetwork.AutomaticallySyncScene = true;
        if (AuthManager.Instance.auth.CurrentUser.UserId != null)
        {
            PhotonNetwork.LocalPlayer.NickName = AuthManager.Instance.auth.CurrentUser.UserId;
        }
        Debug.Log(PhotonNetwork.CloudRegion);
    }

    public override void OnLeftLobby()
    {
        Debug.Log("OnLeftLobby() ; Start");
        cachedRoomList.Clear();
        ClearRoomListView();
        Debug.Log("OnLeftLobby() ; End");
    }
    
    public override void OnCreateRoomFailed(short returnCode, string message)
    {

    }

    /// <summary>
    /// Only logs; random matchmaking has no follow-up here.
    /// </summary>
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("no rooms available");
    }
    #region BeforeQuit
    /// <summary>
    /// A quitting player warns the room; a spectator sends nothing.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (ModeSelector.IsSpectating == false)
        {
            SendQuitEvent();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
    }
    #endregion
    #region RPCs
    /// <summary>
    /// Called by CreateMPGame, which also calls DisableLeave locally, so both versus panels lose
    /// the back button while the wager game is being created.
    /// </summary>
    public override void SendDisableLeave()
    {
        photonView.RPC("DisableLeave", opponentPlayer);
    }
    [PunRPC]
    public void DisableLeave()
    {
        LauncherManager.instance.HomeMenuController.VersusPanel.DisableBackButton();
    }
    /// <summary>
    /// Uses RpcTarget.All, which also runs OnOpponentForceGoHome on this client.
    /// SendAllOutgoingCommands pushes the RPC out at once instead of waiting for the next send
    /// tick, which may not come while the app is quitting.
    /// </summary>
    public override void SendQuitEvent()//Send To Spectators
    {
        Debug.Log("SendQuitEvent() ; Start");

        if (OnlineMatchStarted)
        {
            if (opponentPlayer != null)
            {
                photonView.RPC("OnOpponentForceGoHome", RpcTarget.All);
            }
        }

        PhotonNetwork.SendAllOutgoingCommands();

        Debug.Log("SendQuitEvent() ; End");
    }

    /// <summary>
    /// Sent to all clients including this one; GameOverEvent only acts on spectators.
    /// </summary>
    public override void SendGameOverEvent()
    {
        if (PhotonNetwork.IsConnected)
        {
            Debug.Log("SendGameOverEvent() ; Start");

            photonView.RPC("GameOverEvent", RpcTarget.All);

            Debug.Log("SendGameOverEvent() ; End");
        }
    }

    /// <summary>
    /// Unlike SendQuitEvent, this reaches only the opponent.
    /// </summary>
    public override void SendOnOpponentForceGoHome()
    {
        Debug.Log("SendOnOpponentForceGoHome() ; Start");

        photonView.RPC("OnOpponentForceGoHome", opponentPlayer);

        Debug.Log("SendOnOpponentForceGoHome() ; End");
    }
    #endregion

    #region End
    /// <summary>
    /// Spectators are switched to the game-over screen and back to spectating; players ignore this
    /// RPC.
    /// </summary>
    [PunRPC]
    public void GameOverEvent()//Recieved By Spectators
    {
        Debug.Log("GameOverEvent() ; Start");

        if (ModeSelector.IsSpectating)
        {
            GameUIController.Instance.GameOverScreen.SetActive(true);
            GameUIController.Instance.ForceGoSpectate();
        }

        Debug.Log("GameOverEvent() ; End");
    }

    /// <summary>
    /// Ends the match from this side. Both match flags are cleared so the watchdog and rejoin paths
    /// stop, and the main player is marked winner. Scene sync is turned off so a later LoadLevel by
    /// the master does not pull this client along. Spectators see the quit screen; players hand off
    /// to the messenger.
    /// </summary>
    [PunRPC]
    public override void OnOpponentForceGoHome()
    {
        Debug.Log("OnOpponentForceGoHome(() ; Start");

        //called by OnQuitGame (backbutton)
        OnlineGameStarted = false;
        OnlineMatchStarted = false;
        BallPool.AightBallPoolPlayer.mainPlayer.isWinner = true;

        PhotonNetwork.AutomaticallySyncScene = false;
        if (ModeSelector.IsSpectating)
        {
            GameUIController.Instance.PlayerQuitScreen.SetActive(true);
            GameUIController.Instance.ForceGoSpectate();
        }
        else
        {
            messenger.OnOpponentForceGoHome();
        }

        Debug.Log("OnOpponentForceGoHome(() ; End");
    }
    #endregion

    #region StartGame
    /// <summary>
    /// Broadcast to all; only spectators react, by loading the scene at build index 2.
    /// </summary>
    public override void SendGameStartEvent()
    {
        Debug.Log("SendGameStartEvent() ; Start");
        photonView.RPC("GameStartEvent", RpcTarget.All);
        Debug.Log("SendGameStartEvent() ; End");
    }

    [PunRPC]
    public void GameStartEvent()
    {
        if (ModeSelector.IsSpectating)
        {
            PhotonNetwork.LoadLevel(2);
        }
    }
    #endregion

    #region ConnectionStatus
    // RPC after other player joind
    [PunRPC]
    public void SetTournamentOpponent(Player newPlayer)
    {
        // Sent by the master from JoinPlayersWhenTournamentStartedCO, with newPlayer being this
        // receiving client. JoinTournamentMatch then replaces opponentPlayer with the master
        // client.
        PhotonNetwork.AutomaticallySyncScene = true;
        opponentPlayer = newPlayer;
        JoinTournamentMatch();
    }

    /// <summary>
    /// Sent by the host from CheckAndAddOpponent, with newPlayer being this receiving client. For
    /// players, JoinMatch then overwrites opponentPlayer with the master client.
    /// </summary>
    [PunRPC]
    public void SetNewOpponet(Player newPlayer)
    {
        PhotonNetwork.AutomaticallySyncScene = true;
        opponentPlayer = newPlayer;
        JoinMatch();
    }

    /// <summary>
    /// The newPlayer argument is not read; the call only turns on scene sync and enters spectator
    /// mode.
    /// </summary>
    [PunRPC]
    public void AddSpectator(Player newPlayer)
    {
        PhotonNetwork.AutomaticallySyncScene = true;
        JoinAsSpectator();
    }

    /// <summary>
    /// Sent by the host to an extra entrant about two seconds after it enters. Scene sync is turned
    /// off first so the host's later LoadLevel does not move this client, then the room is left.
    /// </summary>
    [PunRPC]
    public void BootPlayer()
    {
        PhotonNetwork.AutomaticallySyncScene = false;
        PlayerConnectState = CurrentPlayerState.Booted;

        LeftRoom();
        Debug.Log("This room already joined by another opponent, leaving room");
    }

    /// <summary>
    /// Async void, so code after the await runs on a later frame. Rooms in the hub scene are
    /// ignored. A rejoin during a running match restarts the heartbeat and reports the opponent
    /// ready. A normal join by a non-master waits three seconds, giving the host time to boot it if
    /// the room already has its two players.
    /// </summary>
    public async override void OnJoinedRoom()
    {
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
            return;
        
        base.OnJoinedRoom();

        Debug.Log("OnJoinedRoom(() ; Start");

        CallJoinRoomEvent();

        if (ModeSelector.IsSpectating == false)
        {
            PhotonNetwork.LocalPlayer.NickName = AuthManager.Instance.auth.CurrentUser.UserId;
        }

        // Fresh heartbeat state for this room.
        CheckConnection = false;
        LastRecievingFromPlayer = 0;

        if (PhotonNetwork.LocalPlayer.HasRejoined && OnlineMatchStarted && ModeSelector.IsSpectating == false)
        {
            SendToPlayer();
            Debug.Log("rejoinded room" + opponentPlayer.NickName);
            CallNetworkState(NetworkManagement.NetworkState.OpponentReadToPlay);
            return;
        }
        else
        {
            if (PhotonNetwork.LocalPlayer != PhotonNetwork.MasterClient)
            {
                // The host boots an extra entrant after a two-second delay, so this three-second
                // wait lets that BootPlayer arrive first. More than two players after the wait
                // means another opponent is already paired, and this client stops here.
                await Task.Delay(3000);
                if (ModeSelector.IsSpectating == false && PhotonNetwork.CurrentRoom != null &&
                    PhotonNetwork.CurrentRoom.PlayerCount > 2)
                {
                    Debug.Log("This room already joined by another opponent");
                    return;
                }
                
                Debug.Log("joinded room not mast");
            }

            // playerListEntries is created here for the room.
            cachedRoomList.Clear();

            if (playerListEntries == null)
            {
                playerListEntries = new Dictionary<int, GameObject>();
            }
        }

        Debug.Log("OnJoinedRoom(() ; End");
    }
    /// <summary>
    /// Joiner side of a tournament pairing. The master becomes the opponent and the client is
    /// marked joined. The cue (if any) and the avatar (unless isVersusXPFP) are sent, then
    /// OnTournamentOpponentReadyToPlay with the serialized main player, which makes the master
    /// continue.
    /// </summary>
    void JoinTournamentMatch()
    {
        Debug.Log("JoinTournamentMatch(() ; Started");


        opponentPlayer = PhotonNetwork.MasterClient;
        PlayerConnectState = CurrentPlayerState.JoinedMatch;
        CallNetworkState(NetworkManagement.NetworkState.JoinedToRoom);
        ClientJoinedGame = true;

        if (InventoryManager.Instance.CurrentNFTCue != null)
        {
            Debug.Log(InventoryManager.Instance.CurrentNFTCue.title);
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
        }

        if (SettingsSetter.isVersusXPFP == false)
            photonView.RPC("SendAvatarPFPName", opponentPlayer,
            InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());

        photonView.RPC("OnTournamentOpponentReadyToPlay", opponentPlayer,
            NetworkManager.PlayerToString(NetworkManager.mainPlayer));

        cachedRoomList.Clear();
    }
    /// <summary>
    /// Joiner side of a normal pairing, run after SetNewOpponet. Players take the master client as
    /// opponent and send cue, avatar and OnOpponenReadToPlay; spectators only update state.
    /// JoinedToRoom is announced both before and after the sends.
    /// </summary>
    void JoinMatch()
    {
        Debug.Log("JoinMatch(() ; End");

        PhotonNetwork.AutomaticallySyncScene = true;

        if (ModeSelector.IsSpectating == false)
        {
            opponentPlayer = PhotonNetwork.MasterClient;
        }

        PlayerConnectState = CurrentPlayerState.JoinedMatch;
        CallNetworkState(NetworkManagement.NetworkState.JoinedToRoom);
        ClientJoinedGame = true;

        if (ModeSelector.IsSpectating == false)
        {
            if (InventoryManager.Instance.CurrentNFTCue != null)
            {
                Debug.Log(InventoryManager.Instance.CurrentNFTCue.title);
                photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
            }

            if (SettingsSetter.isVersusXPFP == false)
                photonView.RPC("SendAvatarPFPName", opponentPlayer, InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
            // Carries this player's serialized profile and graphics flag. On the host it leads to
            // SetMatchFull and then to the versus screen or wager game creation.
            photonView.RPC("OnOpponenReadToPlay", opponentPlayer, NetworkManager.PlayerToString(NetworkManager.mainPlayer), PoolGameNetworkAdapter.is3DGraphics);
        }

        CallNetworkState(NetworkManagement.NetworkState.JoinedToRoom);
        cachedRoomList.Clear();

        if (playerListEntries == null)
        {
            playerListEntries = new Dictionary<int, GameObject>();
        }
    }
    /// <summary>
    /// Forwarded to TournamentNetworkManager only while this player is in a tournament.
    /// </summary>
    [PunRPC]
    public void MatchWithPlayer()
    {
        if (TournamentNetworkManager.Instance != null && TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
            TournamentNetworkManager.Instance.MatchWithPlayer();
    }
    /// <summary>
    /// Holds the pairing until the tournament manager reports it can start, then tells the opponent
    /// to join and sends this client's wallet address.
    /// </summary>
    private IEnumerator JoinPlayersWhenTournamentStartedCO(Player newPlayer)
    {
        yield return new WaitUntil(() => TournamentNetworkManager.Instance.IsReadyToStartTournament);
        photonView.RPC("SetTournamentOpponent", opponentPlayer, newPlayer);
        photonView.RPC("SendWalletAddress", opponentPlayer, BlockchainApi.instance.GetWalletAddress());
    }
    /// <summary>
    /// Hub-scene entries are ignored. In a tournament, whoever enters becomes the opponent at once.
    /// IsPlayerReady is written only into the local properties cache, without SetCustomProperties,
    /// so other clients do not see it. Outside a tournament, a rejoining player is only logged, and
    /// the master runs the pairing check for anyone else.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
            return;
        
        if (TournamentNetworkManager.Instance != null && TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
        {
            Debug.Log("OnPlayerEnteredRoom(() ; Start");
            Debug.Log(" Tournament Opponent Entered Room(() ; Start");

            PhotonNetwork.LocalPlayer.CustomProperties["IsPlayerReady"] = true;
            opponentPlayer = newPlayer;
            StartCoroutine(JoinPlayersWhenTournamentStartedCO(newPlayer));
            return;
        }
        
        Debug.Log("OnPlayerEnteredRoom(() ; Start");

        if (newPlayer.HasRejoined)
        {
            Debug.Log("playerjoined AGAIN");
        }
        else if (PhotonNetwork.LocalPlayer == PhotonNetwork.MasterClient)
        {
            CheckAndAddOpponent(newPlayer);
        }
        Debug.Log("OnPlayerEnteredRoom(() ; End");
    }

    //Initial players come from join button.
    async void CheckAndAddOpponent(Player newPlayer)
    {
        // Host-side pairing rule: the entrant is paired only if its IsSpectator property exists
        // and is false, and the host's own IsPlayerReady exists and is false. If either property
        // is missing, TryGetValue fails and the entrant is neither paired nor booted. Example: A
        // enters a fresh room and is paired; B, not a spectator, enters next and is booted after
        // two seconds; spectator C is left alone.
        if (isMatchFull == false)
        {
            if (newPlayer.CustomProperties.TryGetValue("IsSpectator", out object v) && 
                PhotonNetwork.LocalPlayer.CustomProperties.TryGetValue("IsPlayerReady", out object ducky) &&
                (bool)v == false && (bool)ducky == false)
            {
                isMatchFull = true;
                Debug.Log(v);
                PhotonNetwork.LocalPlayer.CustomProperties["IsPlayerReady"] = true;
                opponentPlayer = newPlayer;
                Debug.Log(newPlayer.NickName);
                PhotonNetwork.LocalPlayer.CustomProperties["Opponent"] = newPlayer.NickName;
                if (SettingsSetter.isVersusXPFP == false)
                {
                    photonView.RPC("SendAvatarPFPName", opponentPlayer,
                        InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
                }

                photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
                // SetNewOpponet makes the entrant run JoinMatch; SetMatchFull then publishes this
                // host as ready and the room as started.
                photonView.RPC("SetNewOpponet", opponentPlayer, newPlayer);
                SetMatchFull();
            }
        }
        else
        {
            if (newPlayer.CustomProperties.TryGetValue("IsSpectator", out object isSpec) && (bool)isSpec)
            {
                return;
            }
            // Two seconds before BootPlayer, which falls inside the three-second wait the entrant
            // runs in OnJoinedRoom.
            await Task.Delay(2000);
            photonView.RPC("BootPlayer", newPlayer);
        }
    }

    #endregion


    #region LeaveJoinRoom
    /// <summary>
    /// Sets LeftRoom first, so even the tournament early return leaves that state. Outside a
    /// tournament, a player who was waiting for or in a game cancels it unless booted.
    /// </summary>
    public override void OnLeftRoom()
    {
        PlayerConnectState = CurrentPlayerState.LeftRoom;

        //only cancel the game from landing page not from tournament page
        if (TournamentNetworkManager.Instance != null && TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
            return;

        Debug.Log("OnLeftRoom(() ; Start");
        if (ModeSelector.IsSpectating == false)
        {
            if (PlayerConnectState != CurrentPlayerState.Booted && (WaitingForGame || ClientJoinedGame))
            {
                CancelGame();
            }
        }

        PlayerConnectState = CurrentPlayerState.LeftRoom;
        Debug.Log("OnLeftRoom(() ; End");
    }

    /// <summary>
    /// The state change is announced before the tournament check. The master frees the spectator
    /// slot held by the leaver's nickname. Spectators stop here, and a player ignores anyone other
    /// than its opponent, matched by nickname. A game that has not yet started is cancelled when
    /// this player was joined, looking, or hosting with a joined client.
    /// </summary>
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        CallNetworkState(NetworkState.PlayerDisconnected);
        //if we have Tournament status, we don't handle the leaving room.
        //we only handle the back button which leaves the game from the landing page
        if (TournamentNetworkManager.Instance != null && TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
            return;
        
        Debug.Log("OnPlayerLeftRoom(() ; Start");

        if (PhotonNetwork.IsMasterClient && SpectatorList != null)
        {
            for (var i = 0; i < SpectatorList.Count; i++)
            {
                if (SpectatorList[i] == otherPlayer.NickName)
                {
                    SpectatorList[i] = "empty";
                    break;
                }
            }
        }

        if (ModeSelector.IsSpectating)
        {
            return;
        }

        if (ModeSelector.IsSpectating == false && opponentPlayer != null)
        {
            Debug.Log(otherPlayer.NickName + "  " + opponentPlayer.NickName);
            if (otherPlayer.NickName != opponentPlayer.NickName)
            {
                return;
            }
        }

        if (GameUIController.Instance)
            GameUIController.Instance.DisplayPopUp("Pop up Message 20");

        
        Debug.Log("LEAVE ROOM ");
        if (PlayerConnectState != CurrentPlayerState.Booted)
        {
            if (PlayerConnectState == CurrentPlayerState.JoinedMatch || PlayerConnectState == CurrentPlayerState.LookingForMatch || (PlayerConnectState == CurrentPlayerState.HostingMatch && ClientJoinedGame))
            {
                if (OnlineGameStarted == false)
                {
                    CancelGame();
                }
            }
        }

        Debug.Log("OnPlayerLeftRoom(() ; End");
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        int ld = PhotonNetwork.LocalPlayer.ActorNumber;
        int nmc = newMasterClient.ActorNumber;
    }

    #endregion

    #region PROPERTIES
    public override void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
    {
        Debug.Log("OnPlayerPropertiesUpdate(()" + targetPlayer.NickName);
        // Created here too, so TryGetValue never runs on null if this callback comes before the
        // room-join path creates it.
        if (playerListEntries == null)
        {
            playerListEntries = new Dictionary<int, GameObject>();
        }

        if (playerListEntries.TryGetValue(targetPlayer.ActorNumber, out GameObject entry))
        {
            object loc;
            changedProps.TryGetValue("IsPlayerReady", out loc);
        }
    }
    #endregion


    #region UI Callbacks
    /// <summary>
    /// Leaves the lobby only when in one; otherwise does nothing.
    /// </summary>
    public void OnBackButtonClicked()//Main Landing Menu
    {
        if (PhotonNetwork.InLobby)
        {
            PhotonNetwork.LeaveLobby();
        }
    }

    /// <summary>
    /// Host path, reached from CreateRoom. roomPropsInLobby lists the keys Photon exposes to lobby
    /// listings, which are the ones UpdateRoomListView reads. The full properties carry the host's
    /// settings, cue, user id and token. The avatar URL falls back to an empty string when reading
    /// it throws, and scenename lets lobbies in other scenes hide the room.
    /// </summary>
    void OnCreateRoomButtonClicked()//Create Button
    {
        Debug.Log("OnCreateRoomButtonClicked() ; Start");
        
        PhotonNetwork.AutomaticallySyncScene = true;
        CheckConnection = false;
        LastRecievingFromPlayer = 0;
        string[] roomPropsInLobby = { "map", "gm", "lvl", "frames", "bet", "shottime", "aim", "cue", "matchstarted", "userid", "matchfinished", "tokenname" , "avatarpfpname", "scenename"};
        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "gm", (int)ModeSelector.GameMode }, { "map", (int)ModeSelector.MatchType }, { "lvl", LevelManager.instance.currentLeveNumber }, { "frames", GameModeSettings.instance.Frames }, { "bet", GameModeSettings.instance.WagerAmount }, { "shottime", GameModeSettings.instance.ShotClock }, { "aim", GameModeSettings.instance.AimLine }, { "cue", InventoryManager.Instance.CurrentNFTCue.title }, { "userid", AccountProfile.instance.UserData.userid }, { "tokenname", BlockchainApi.instance.ActiveTokenData.tokenName } }; //custom room properties

        try
        {
            if (InventoryManager.Instance.CurrentAvatar != null)
                roomProps.Add("avatarpfpname", InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
            else
                roomProps.Add("avatarpfpname", "");
        }
        catch (Exception e)
        {
            roomProps.Add("avatarpfpname", "");
        }

        roomProps.Add("scenename", SceneManager.GetActiveScene().name);
        // matchstarted and matchfinished start at 0. SetMatchFull and LeftRoom later republish
        // them as 1, so lobby views show the room as played or drop it.
        roomProps.Add("matchstarted", 0);
        roomProps.Add("matchfinished", 0);
        
        ExitGames.Client.Photon.Hashtable roomPropsForLobby = new ExitGames.Client.Photon.Hashtable(13)
        {
            {"map", (int)ModeSelector.MatchType }, { "gm", (int)ModeSelector.GameMode }, {"lvl", 0 }, {"frames", GameModeSettings.instance.Frames}, {"bet", GameModeSettings.instance.WagerAmount }, {"aim", GameModeSettings.instance.AimLine}, {"shottime", GameModeSettings.instance.ShotClock }, {"cue", "" }, { "matchstarted", 0 }, { "userid", AccountProfile.instance.UserData.userid }, { "matchfinished", 0 },  { "tokenname", GameModeSettings.instance.BetActiveTokenName }, {"avatarpfpname", "" },
        };

        // MaxPlayers 10 leaves room for spectators beside the two players. CleanupCacheOnLeave
        // false keeps a leaving player's buffered RPCs in the room.
        RoomOptions PoolroomOptions = new RoomOptions
        {
            IsOpen = true, IsVisible = true, PublishUserId = true, MaxPlayers = 10, PlayerTtl = 10, CleanupCacheOnLeave = false, EmptyRoomTtl = 10, CustomRoomPropertiesForLobby = roomPropsInLobby, CustomRoomProperties = roomProps
        };

        Debug.Log(AuthManager.Instance.auth.CurrentUser.UserId);
        if (SpectatorList != null)
        {
            SpectatorList.Clear();
        }

        // Ten "empty" slots, one per possible room member; UpdateSpectatorList fills them and
        // OnPlayerLeftRoom frees them.
        SpectatorList = new List<string>(10);
        for (int i = 0; i < 10; i++)
        {
            SpectatorList.Add("empty");
        }

        try
        {
            // Room creation waits in a coroutine until the client is connected and ready. The
            // catch only sees exceptions thrown while starting the coroutine.
            StartCoroutine(WaitUntilConnectedAndReady(PoolroomOptions));
            Debug.Log("room created" + AuthManager.Instance.auth.CurrentUser.UserId + " " +
                      Random.Range(0, 500));
        }
        catch
        {
            OnCreateRoomButtonClicked();
        }

        // IsHost and HostingMatch are set at once, before the server confirms the room; Photon
        // calls OnCreatedRoom again when the room exists.
        IsHost = true;
        OnCreatedRoom();

        Debug.Log("Room was created in scene: " + PoolroomOptions.CustomRoomProperties["scenename"]);

        Debug.Log("OnCreateRoomButtonClicked() ; End");
    }
    /// <summary>
    /// Waits until Photon can take operations, then creates the room in the default lobby. The room
    /// is named after the auth user id plus a number from 0 to 499, since the int Range excludes
    /// 500.
    /// </summary>
    private IEnumerator WaitUntilConnectedAndReady(RoomOptions PoolroomOptions)
    {
        yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);

        PhotonNetwork.CreateRoom(
            AuthManager.Instance.auth.CurrentUser.UserId + Random.Range(0, 500).ToString(),
            PoolroomOptions, TypedLobby.Default, null);
    }
    /// <summary>
    /// Rooms that are closed, hidden or have "HubRoom" in their name are dropped before caching.
    /// The view is then rebuilt from the whole cache, since Photon sends only the rooms that
    /// changed.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)//Join Button(Create List)
    {
        List <RoomInfo> roomList1 = roomList.Where(room => room.IsOpen == true && room.IsVisible == true && (!room.Name.Contains("HubRoom"))).ToList();

        Debug.Log("OnRoomListUpdate() ; Start");
        ClearRoomListView();
        UpdateCachedRoomList(roomList1);
        UpdateRoomListView();
    }

    /// <summary>
    /// Destroys every listed button, then empties the map so the next rebuild can Add the same
    /// names again.
    /// </summary>
    private void ClearRoomListView()//REMOVES CURRENT ROOMS WITHIN UI.
    {
        Debug.Log("ClearRoomListView() ; Start");

        if (roomListEntries.Count > 0)
        {
            foreach (GameObject button in roomListEntries.Values)
            {
                if (button.gameObject != null)
                    Destroy(button.gameObject);
            }
        }

        roomListEntries.Clear();
    }

    /// <summary>
    /// Waits 1.2 scaled seconds, then empties the map without destroying buttons.
    /// </summary>
    IEnumerator ClearRoomListdELAY()
    {
        yield return new WaitForSeconds(1.2f);
        roomListEntries.Clear();
    }

    /// <summary>
    /// Raises the room event with the number of incoming updates, not the cache size. Each update
    /// replaces or adds its entry by name, and a closed, hidden or removed room is taken out of the
    /// cache.
    /// </summary>
    private void UpdateCachedRoomList(List<RoomInfo> roomList)//UPDATES ROOMS LIST
    {
        Debug.Log("UpdateCachedRoomList(() ; Start");
        CallCachedRoomEvent(roomList.Count);
        foreach (RoomInfo info in roomList)
        {
            Debug.Log(info.Name);

            // Remove room from cached room list if it got closed, became invisible or was marked as removed.
            if (!info.IsOpen || !info.IsVisible || info.RemovedFromList)
            {
                if (cachedRoomList.ContainsKey(info.Name))
                {
                    cachedRoomList.Remove(info.Name);
                }
                continue;
            }

            // Update cached room info
            if (cachedRoomList.ContainsKey(info.Name))
            {
                cachedRoomList[info.Name] = info;
            }
            // Add new room info to cache
            else
            {
                Debug.Log("ADDED room list");
                cachedRoomList.Add(info.Name, info);
            }
        }

        NetworkManager.UpdatePlayers();
        Debug.Log("UpdateCachedRoomList(() ; End");
    }

    /// <summary>
    /// Rebuilds join buttons from the cache. Rooms tagged with another scene are skipped, and each
    /// lobby property is read with a default when absent. The bet range and the four MpFilters are
    /// then checked against the local settings, and finished rooms and this player's own room are
    /// left out.
    /// </summary>
    private void UpdateRoomListView()//ADDS THE NEW ROOMS
    {
        Debug.Log("Network::UpdateRoomListView() ; start");

        Debug.Log("Updated room list");

        foreach (RoomInfo info in cachedRoomList.Values)
        {
            Debug.Log(info.Name);
            // A room with no scenename passes this check.
            if (info.CustomProperties["scenename"] != null)
            {
                if ((string)info.CustomProperties["scenename"] != SceneManager.GetActiveScene().name)
                {
                    Debug.Log("Pun2Netork:: There are rooms created but they belong to another scene");
                    continue;
                }
            }
            
            int gameMode = 0;
            if (info.CustomProperties["gm"] != null)
            {
                gameMode = (int)info.CustomProperties["gm"];
            }

            int FramesCounters = 0;
            if (info.CustomProperties["frames"] != null)
            {
                FramesCounters = (int)info.CustomProperties["frames"];
            }

            float wagerAmount = 0;
            if (info.CustomProperties["bet"] != null)
            {
                wagerAmount = (float)info.CustomProperties["bet"];
            }

            int aimLine = 0;
            if (info.CustomProperties["aim"] != null)
            {
                aimLine = (int)info.CustomProperties["aim"];
            }

            int shotTimer = 0;
            if (info.CustomProperties["shottime"] != null)
            {
                shotTimer = (int)info.CustomProperties["shottime"];
            }

            var NFTUserId = "";
            if (info.CustomProperties["userid"] != null)
            {
                NFTUserId = (string)info.CustomProperties["userid"];
            }

            var usedCue = "";
            if (info.CustomProperties["cue"] != null)
            {
                usedCue = (string)info.CustomProperties["cue"];
            }

            // The local settings each room is compared with when the matching filter is on.
            int initGameMode = (int)ModeSelector.GameMode;
            int initRateLevel = LevelManager.instance.currentLeveNumber;
            int initFrames = GameModeSettings.instance.Frames;
            int initAimLine = GameModeSettings.instance.AimLine;
            int initShotTimer = GameModeSettings.instance.ShotClock;

            //playedCheck
            int matchStarted = 0;
            int matchFinished = 0;

            if (info.CustomProperties["matchstarted"] != null)
            {
                matchStarted = (int)info.CustomProperties["matchstarted"];
                Debug.Log(matchStarted);
            }

            if (info.CustomProperties["matchfinished"] != null)
            {
                matchFinished = (int)info.CustomProperties["matchfinished"];
                Debug.Log(matchFinished);
            }

            bool hasPlayed;

            // Only matchstarted 1 marks the room as played on its button.
            if (matchStarted == 1)
            {
                hasPlayed = true;
            }
            else
            {
                hasPlayed = false;
            }

            var tokenName = "";
            if (info.CustomProperties["tokenname"] != null)
            {
                tokenName = (string)info.CustomProperties["tokenname"];
            }

            var avatarpfpname = "";
            if (info.CustomProperties["avatarpfpname"] != null)
            {
                avatarpfpname = (string)info.CustomProperties["avatarpfpname"];
            }

            FilterManager FM = LauncherManager.instance.FilterManager;

            // Nested filters; each one passes every room when switched off. Example:
            // UsingMinMaxBet with limits 5 and 20 keeps a wager of 10 and drops 25. MpFilters
            // indexes 0 to 3 compare game mode, frames, aim line and shot timer with the local
            // values.
            if((FM.UsingMinMaxBet && wagerAmount >= FM.MinBetFilter && wagerAmount <= FM.MaxBetFilter) || FM.UsingMinMaxBet == false)//bet
            {
                if ((FM.MpFilters[0].IsUsing && gameMode == initGameMode) || (FM.MpFilters[0].IsUsing == false))//gameMode
                {
                    if ((FM.MpFilters[1].IsUsing && FramesCounters == initFrames) || (FM.MpFilters[1].IsUsing == false))//frames
                    {
                        if((FM.MpFilters[2].IsUsing && aimLine == initAimLine) || (FM.MpFilters[2].IsUsing == false))//aimline
                        {
                            if ((FM.MpFilters[3].IsUsing && shotTimer == initShotTimer) || (FM.MpFilters[3].IsUsing == false))//shottimer
                            {
                                // A finished room is hidden, and so is this player's own room,
                                // found by comparing the nickname with the room's userid property.
                                if (matchFinished == 0 && PhotonNetwork.LocalPlayer.NickName != NFTUserId) 
                                {
                                    GameObject entry = Instantiate(joinButtonPrefab, roomsList);

                                    entry.GetComponent<MultiplayerButton>().Initialize(info.Name, NFTUserId, (byte)info.PlayerCount, info.MaxPlayers, wagerAmount, gameMode, FramesCounters, aimLine, shotTimer, usedCue, hasPlayed, tokenName, avatarpfpname);
                                    // ClearRoomListView emptied the map and the cache holds each
                                    // room name once, so Add meets no repeated key here.
                                    roomListEntries.Add(info.Name, entry);
                                }
                            }
                        }
                    }
                }
            }
        }
        Debug.Log("Network::UpdateRoomListView() ; End");
    }
    #endregion

    public override void Disable()
    {
        base.Disable();
    }

    /// <summary>
    /// Calls the named RPC on the opponent only; the name must match a [PunRPC] method in this
    /// class.
    /// </summary>
    public override void SendRemoteMessage(string message, params object[] args)
    {
        photonView.RPC(message, opponentPlayer, args);
    }

    /// <summary>
    /// RpcTarget.All also runs the named RPC on this client.
    /// </summary>
    public override void SendGlobalMessage(string message, params object[] args)
    {
        photonView.RPC(message, RpcTarget.All, args);
    }

    /// <summary>
    /// Only the master announces itself to the tournament opponent.
    /// </summary>
    public override void OnGoToPlayWithPlayerTournament(PlayerProfile player)
    {
        if (PhotonNetwork.LocalPlayer == PhotonNetwork.MasterClient)
        {
            photonView.RPC("OnTournamentOpponentReadyToPlay", opponentPlayer,
            NetworkManager.PlayerToString(NetworkManager.mainPlayer));
        }
    }
    
    /// <summary>
    /// Master side. If a client has joined, its profile and graphics flag go to the opponent
    /// through OnOpponenReadToPlay; otherwise the opponent is told the transaction failed.
    /// </summary>
    public override void OnGoToPLayWithPlayer(PlayerProfile player)
    {
        Debug.Log("OnGoToPLayWithPlayer(() ; Start");

        if (PhotonNetwork.LocalPlayer == PhotonNetwork.MasterClient)
        {
            if (ClientJoinedGame)
                photonView.RPC("OnOpponenReadToPlay", opponentPlayer,
                    NetworkManager.PlayerToString(NetworkManager.mainPlayer),
                    PoolGameNetworkAdapter.is3DGraphics);
            else
                photonView.RPC("SendTransactionFailed", opponentPlayer);
        }

        Debug.Log("OnGoToPLayWithPlayer(() ; End");
    }
    /// <summary>
    /// These three handlers map connect, failed connect and disconnect to NetworkState values and
    /// log them.
    /// </summary>
    private void OnConnectedToPhoton()
    {
        CallNetworkState(NetworkState.Connected);
        Debug.Log("state " + NetworkState);
    }

    private void OnFailedToConnectToPhoton(object parameters)
    {
        CallNetworkState(NetworkState.FiledToConnect);
        Debug.LogWarning(NetworkState);
    }

    private void OnDisconnectedFromPhoton()
    {
        CallNetworkState(NetworkState.LostConnection);
        Debug.LogWarning(NetworkState);
    }

    /// <summary>
    /// Marks this player as hosting before the room is built.
    /// </summary>
    public override void CreateRoom()
    {
        PlayerConnectState = CurrentPlayerState.HostingMatch;
        OnCreateRoomButtonClicked();
    }

    /// <summary>
    /// Leaves the room, then destroys the GameObject, which also removes the PhotonView added to
    /// it.
    /// </summary>
    public override void Resset()
    {
        LeftRoom();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Tears down room state in a fixed order. Flags and coroutines go first, which stops the
    /// heartbeat chain and any pending room creation, and then the LeftRoom state is announced.
    /// Outside a tournament, a host in a joined room or running game marks the room finished,
    /// closes and hides it so lobby views drop it, and leaves. The player then leaves any remaining
    /// room or lobby, properties are reset, buffered RPCs and the opponent are cleared, and the
    /// room list is emptied.
    /// </summary>
    public override void LeftRoom()
    {
        PhotonNetwork.AutomaticallySyncScene = false;
        WaitingForGame = false;
        CheckConnection = false;
        LastRecievingFromPlayer = 0;
        OnlineMatchStarted = false;
        IsPlayerCanceled = false;
        StopAllCoroutines();

        isRecievingFromPlayer = false;
        CallNetworkState(NetworkManagement.NetworkState.LeftRoom);

        //if we have Tournament status, we don't handle the leaving room.
        //we only handle the back button which leaves the game from the landing page
        if (TournamentNetworkManager.Instance != null && TournamentNetworkManager.Instance.PlayerTournamentStatus != PlayerTournamentStatus.NotInTournament)
            return;

        // Runs when joined to a room or while a game is still marked running.
        if (PhotonNetwork.NetworkClientState == ClientState.Joined || OnlineGameStarted == true)
        {
            OnlineGameStarted = false;

            Debug.Log("LEAVE ROOM " + PlayerConnectState.ToString());
            if (PlayerConnectState == CurrentPlayerState.HostingMatch ||
                (IsHost == true && PhotonNetwork.InRoom == true))
            {
                if (PhotonNetwork.CurrentRoom != null)
                {
                    // The local cache gets the string "1". SetCustomProperties then sends the full
                    // lobby set to the server, with matchstarted and matchfinished as 1.
                    PhotonNetwork.CurrentRoom.CustomProperties["matchfinished"] = "1";
                    PhotonNetwork.CurrentRoom.SetCustomProperties
                        (new ExitGames.Client.Photon.Hashtable(13)
                        {
                            {"map", (int)ModeSelector.MatchType }, { "gm", (int)ModeSelector.GameMode }, {"lvl", 0 }, {"frames", GameModeSettings.instance.Frames}, {"bet", GameModeSettings.instance.WagerAmount }, {"aim", GameModeSettings.instance.AimLine}, {"shottime", GameModeSettings.instance.ShotClock }
                        , {"cue", "" }, { "matchstarted", 1 }, { "userid", AccountProfile.instance.UserData.userid }, { "matchfinished", 1 },  { "tokenname", GameModeSettings.instance.BetActiveTokenName }, {"avatarpfpname", "" },
                        });

                    if (PhotonNetwork.CurrentRoom != null)
                    {
                        Debug.Log("hide room" + PhotonNetwork.CurrentRoom.Name);
                        // Closed and invisible rooms are dropped by every lobby's OnRoomListUpdate
                        // filter.
                        PhotonNetwork.CurrentRoom.IsOpen = false;
                        PhotonNetwork.CurrentRoom.IsVisible = false;
                        PhotonNetwork.CurrentRoom.EmptyRoomTtl = 10;
                    }
                    IsHost = false;
                }
            }

            if (PhotonNetwork.CurrentRoom != null)
            {
                // Destroys this player's networked objects before leaving.
                PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.LocalPlayer);
                PhotonNetwork.LeaveRoom();
            }
        }

        PlayerConnectState = CurrentPlayerState.LeftGame;
        OnlineGameStarted = false;

        // Leaves any room still joined at this point.
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        if (PhotonNetwork.NetworkClientState == ClientState.JoinedLobby)
        {
            PhotonNetwork.LeaveLobby();
        }

        ResetPlayerProperties();

        if (PhotonNetwork.IsConnectedAndReady == true)
        {
            Debug.Log("DISCONNECTED");
            // RemoveRPCs clears buffered RPCs this player sent, only when it had an opponent. The
            // nickname is then cleared until Connect or OnJoinedLobby sets it again.
            if (opponentPlayer != null)
                PhotonNetwork.RemoveRPCs(PhotonNetwork.LocalPlayer);
            opponentPlayer = null;
            PhotonNetwork.LocalPlayer.NickName = null;
            CallNetworkState(NetworkManagement.NetworkState.LeftRoom);
        }

        cachedRoomList.Clear();
        ClearRoomListView();
    }
    /// <summary>
    /// Starts a connect unless the client is already on the master server, and sets the nickname to
    /// the auth user id when someone is signed in. ConnectUsingSettings works asynchronously, so
    /// the state logged afterwards is not yet its result.
    /// </summary>
    public override void Connect()
    {
        Debug.Log("Connect(() ; Start");
        Debug.Log(PhotonNetwork.NetworkClientState);
        bool isconnected = PhotonNetwork.IsConnected;
        if (PhotonNetwork.NetworkClientState != ClientState.ConnectedToMasterServer)
        {
            Debug.Log("Connect To MASTER SERVER");
            PhotonNetwork.ConnectUsingSettings();
        }
        
        Debug.Log(PhotonNetwork.NetworkClientState);

        if (AuthManager.Instance.auth.CurrentUser != null)
        {
            PhotonNetwork.LocalPlayer.NickName = AuthManager.Instance.auth.CurrentUser.UserId;
        }

        Debug.Log("Connect(() ; End");

    }

    public override void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Runs both from OnCreateRoomButtonClicked and as Photon's callback; each time it marks
    /// hosting and announces CreatedRoom.
    /// </summary>
    public override void OnCreatedRoom()
    {
        PlayerConnectState = CurrentPlayerState.HostingMatch;
        CallNetworkState(NetworkManagement.NetworkState.CreatedRoom);
    }

    /// <summary>
    /// Linear search through the social friend ids; a null list gives false. Passed as the friend
    /// check to PlayerFromString.
    /// </summary>
    public override bool ChackIsFriend(string id)
    {
        string[] friendsId = NetworkManager.social.GetFriendsId();
        if (friendsId != null)
        {
            foreach (string i in friendsId)
            {
                if (id == i)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region PLAYER_EXCHANGE
    /// <summary>
    /// Parses a serialized profile into NetworkManager.opponentPlayer, using ChackIsFriend as the
    /// friend check.
    /// </summary>
    public void SetOppenentPlayer(string playerData)
    {
        NetworkManager.opponentPlayer =  NetworkManager.PlayerFromString(playerData, ChackIsFriend);
    }
    #endregion

    /// <summary>
    /// Tournament counterpart of OnOpponenReadToPlay. It parses the sender's profile, returns cue
    /// and avatar, awaits the opponent lookup by nickname and copies the opponent's wallet address.
    /// The non-master then joins the game, and the master creates it.
    /// </summary>
    [PunRPC]
    public override async void OnTournamentOpponentReadyToPlay(string playerData)
    {
        Debug.Log("OnTournamentOpponentReadyToPlay() ; Start");

        if (playerData != null)
        {
            Debug.Log("Player data as string: " + playerData);
        }

        if (playerData != null)
        {
            NetworkManager.opponentPlayer = NetworkManager.PlayerFromString(playerData, ChackIsFriend);
        }

        if (opponentPlayer != null)
        {
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
        }

        if (SettingsSetter.isVersusXPFP == false)
            photonView.RPC("SendAvatarPFPName", opponentPlayer,
                InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());

        // Awaits the OpponentManager coroutine, so the wallet copy below sees the loaded opponent.
        await IEnumeratorAwaitExtensions.GetAwaiter(OpponentManager.Instance.AddOppenent(opponentPlayer.NickName));

        Debug.Log(opponentPlayer.NickName);
        OpponentManager.Instance.CurrentOpponentWalletAddress = OpponentManager.Instance.CurrentOpponent.dorveMexWalletAddress;
        Debug.Log("OnOpponenReadToPlay " + playerData);
        CallNetworkState(NetworkManagement.NetworkState.OpponentReadToPlay);

        if (PhotonNetwork.LocalPlayer != PhotonNetwork.MasterClient)
        {
            JoinTournamentGame();
        }
        else
        {
            // Written only into the local room cache; it is not sent to the server.
            PhotonNetwork.CurrentRoom.CustomProperties["matchstarted"] = "1";
            CreateTournamentGame();
        }
    }

    /// <summary>
    /// Exchanged in both directions: the host receives it from JoinMatch, the joiner from
    /// OnGoToPLayWithPlayer. Both sides parse the profile, return cue and avatar, and load the
    /// opponent record. The joiner then runs JoinMPGame. The host marks the match full and either
    /// goes straight to the versus screen (wager 0) or creates the wager game.
    /// </summary>
    [PunRPC]
    public override async void OnOpponenReadToPlay(string playerData, bool is3DGraphicMode)
    {
        Debug.Log("OnOpponenReadToPlay(() ; Start");

        Debug.Log("Player data as string: " + playerData);

        // An opponent without a nickname cancels the game. Unless spectating, CancelGame sets
        // IsPlayerCanceled, so the check below then returns.
        if (opponentPlayer.NickName == null)
        {
            CancelGame();
        }

        if (IsPlayerCanceled)
        {
            return;
        }

        ClientJoinedGame = true;

        if (playerData != null)
        {
            NetworkManager.opponentPlayer = NetworkManager.PlayerFromString(playerData, ChackIsFriend);
        }

        if (opponentPlayer != null)
        {
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
            if (SettingsSetter.isVersusXPFP == false)
                photonView.RPC("SendAvatarPFPName", opponentPlayer,
                    InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
        }
        
        await IEnumeratorAwaitExtensions.GetAwaiter(OpponentManager.Instance.AddOppenent(opponentPlayer.NickName));

        Debug.Log(opponentPlayer.NickName);
        OpponentManager.Instance.CurrentOpponentWalletAddress = OpponentManager.Instance.CurrentOpponent.dorveMexWalletAddress;
        Debug.Log("OnOpponenReadToPlay " + playerData);
        CallNetworkState(NetworkManagement.NetworkState.OpponentReadToPlay);
        if (PhotonNetwork.LocalPlayer != PhotonNetwork.MasterClient)
        {
            JoinMPGame();
        }
        else
        {
            SetMatchFull();

            // Wager 0 skips the wager game. A positive wager runs CreateMPGame only when wagering
            // is enabled; otherwise neither branch runs.
            if (GameModeSettings.instance.WagerAmount == 0)
            {
                LauncherManager.instance.HomeMenuController.GoToPLayWithOpponent();
            }
            else if (GameModeSettings.instance.WageringEnabled && GameModeSettings.instance.WagerAmount > 0 )
            {
                CreateMPGame();
            }
        }

        Debug.Log("OnOpponenReadToPlay(() ; End");
    }

    /// <summary>
    /// Marks this host ready and paired, and the room as started. The two direct writes only update
    /// the local cache; SetCustomProperties is what sends the player properties. The room is
    /// republished with matchstarted 1 and matchfinished 0, so lobby views still list it but show
    /// it as played.
    /// </summary>
    private void SetMatchFull()
    {
        PhotonNetwork.CurrentRoom.CustomProperties["matchstarted"] = "1";
        isMatchFull = true;
        if (PhotonNetwork.LocalPlayer.CustomProperties.TryGetValue("IsPlayerReady", out object ducky))
        {
            Debug.Log(ducky);
        }

        ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable {
            { "IsPlayerReady", true },
            { "IsSpectator", false },
            {"Opponent", opponentPlayer.NickName}
        };
        PhotonNetwork.LocalPlayer.CustomProperties["Opponent"] = opponentPlayer.NickName;
        PhotonNetwork.LocalPlayer.CustomProperties["IsPlayerReady"] = true;
        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperties);

        PhotonNetwork.CurrentRoom.SetCustomProperties
            (new ExitGames.Client.Photon.Hashtable(13)
            {
                {"map", (int)ModeSelector.MatchType }, { "gm", (int)ModeSelector.GameMode }, {"lvl", 0 }, {"frames", GameModeSettings.instance.Frames}, {"bet", GameModeSettings.instance.WagerAmount }, {"aim", GameModeSettings.instance.AimLine}, {"shottime", GameModeSettings.instance.ShotClock }
                , {"cue", "" }, { "matchstarted", 1 }, { "userid", AccountProfile.instance.UserData.userid }, { "matchfinished", 0 }, { "tokenname", GameModeSettings.instance.BetActiveTokenName }, {"avatarpfpname", "" },
            });
        if (PhotonNetwork.LocalPlayer.CustomProperties.TryGetValue("IsPlayerReady", out object ducky1))
        {
            Debug.Log(ducky1);
        }
    }

    /// <summary>
    /// Republishes the room with matchfinished 1, which makes UpdateRoomListView hide it.
    /// </summary>
    private void SetMatchFinished()
    {
        PhotonNetwork.CurrentRoom.CustomProperties["matchfinished"] = "1";
        PhotonNetwork.CurrentRoom.SetCustomProperties
            (new ExitGames.Client.Photon.Hashtable(13)
            {
                {"map", (int)ModeSelector.MatchType }, { "gm", (int)ModeSelector.GameMode }, {"lvl", 0 }, {"frames", GameModeSettings.instance.Frames}, {"bet", GameModeSettings.instance.WagerAmount }, {"aim", GameModeSettings.instance.AimLine}, {"shottime", GameModeSettings.instance.ShotClock }
                , {"cue", "" },{ "matchstarted", 0 }, { "userid", AccountProfile.instance.UserData.userid }, { "matchfinished", 1 }, { "tokenname", GameModeSettings.instance.BetActiveTokenName }, {"avatarpfpname", "" },
            });
    }

    /// <summary>
    ///  This RPC can be run immediately after connection without worry about the online state
    /// </summary>
    /// <param name="address"></param>
    [PunRPC]
    public void SendWalletAddress(string address)
    {
        // OnOpponenReadToPlay and OnTournamentOpponentReadyToPlay later overwrite this from the
        // loaded opponent record, so whichever write runs last stands.
        OpponentManager.Instance.CurrentOpponentWalletAddress = address;
    }

    /// <summary>
    /// Joiner side of a tournament start. toBreak is 0 or 1 (the int Random.Range excludes 2), and
    /// the opponent gets the other value. Each side thus calls OnOpponenStartToPlay with its own
    /// view of who breaks: toBreak 1 here means 0 there. Cue and avatar are resent, and tournament
    /// data is saved.
    /// </summary>
    public override void JoinTournamentGame()
    {
        Debug.Log("JOIN Tournament GAME");
        photonView.RPC("SendWalletAddress", opponentPlayer, BlockchainApi.instance.GetWalletAddress());
        
        LauncherManager.instance.HomeMenuController.GoToPlayWithOpponentTournament();
        int toBreak = UnityEngine.Random.Range(0, 2);
        int masterToBreak = toBreak == 1 ? 0 : 1;
        OnOpponenStartToPlay(toBreak);//HostStart
        photonView.RPC("OnOpponenStartToPlay", opponentPlayer, masterToBreak);//ClientStart

        if (SettingsSetter.isVersusXPFP == false)
            photonView.RPC("SendAvatarPFPName", opponentPlayer,
                InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
        
        if (InventoryManager.Instance.CurrentNFTCue != null)
        {
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
        }
        
        StartCoroutine(TournamentManager.instance.SaveUserData(true));
    }

    //Matching Type Checkpoints

    public void JoinMPGame()
    {
        // Normal-match counterpart of JoinTournamentGame, stopped early if this player has
        // cancelled. The same 0/1 complement split decides who breaks.
        if (IsPlayerCanceled)
        {
            return;
        }

        photonView.RPC("SendWalletAddress", opponentPlayer, BlockchainApi.instance.GetWalletAddress());

        Debug.Log("JOIN MP GAME");
        LauncherManager.instance.HomeMenuController.GoToPLayWithOpponent();
        int toBreak = UnityEngine.Random.Range(0, 2);
        int masterToBreak = toBreak == 1 ? 0 : 1;
        OnOpponenStartToPlay(toBreak);//HostStart
        photonView.RPC("OnOpponenStartToPlay", opponentPlayer, masterToBreak);//ClientStart

        if (SettingsSetter.isVersusXPFP == false)
            photonView.RPC("SendAvatarPFPName", opponentPlayer,
                InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());

        if (InventoryManager.Instance.CurrentNFTCue != null)
        {
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
        }
    }

    /// <summary>
    /// Master side of a tournament start: the game id is the active tournament id, sent to the
    /// opponent with SetGameId.
    /// </summary>
    public override void CreateTournamentGame()
    {
        Debug.Log("CreateTournamentgame(() ; Start");

        GameModeSettings.instance.CurrentGameId = TournamentManager.instance.GetActiveTournament().TournamentID.ToString();
        IsHost = true;
        WaitingForGame = true;
        photonView.RPC("SetGameId", opponentPlayer, GameModeSettings.instance.CurrentGameId);

        LauncherManager.instance.HomeMenuController.GoToPlayWithOpponentTournament();
        StartCoroutine(TournamentManager.instance.SaveUserData(true));
    }
    /// <summary>
    /// Host side of a wager match. Both back buttons are disabled, and IsPlayerCanceled is checked
    /// after a one-second wait. The game is then created through BlockchainApi with the wager, the
    /// opponent's wallet and user id, and the active token contract. An id other than "0", null or
    /// "failed", with the client still joined, is sent to the opponent and opens the versus screen;
    /// otherwise both sides show the error text.
    /// </summary>
    public async void CreateMPGame()
    {
        SendDisableLeave();
        DisableLeave();
        await Task.Delay(1000);
        if (IsPlayerCanceled)
        {
            return;
        }

        GameModeSettings settings = GameModeSettings.instance;
        var gameID = await BlockchainApi.instance.CreateMPGame(GameModeSettings.instance.WagerAmount, OpponentManager.Instance.CurrentOpponentWalletAddress, OpponentManager.Instance.CurrentOpponent.userid, BlockchainApi.instance.ActiveTokenData.contractAddress);
        settings.CurrentGameId = gameID;
        WaitingForGame = true;

        if (GameModeSettings.instance.CurrentGameId != "0" && GameModeSettings.instance.CurrentGameId != null && GameModeSettings.instance.CurrentGameId != "failed" && ClientJoinedGame == true)
        {
            Debug.Log("Pun2Network:: CreateMPGame() successful with GameId: " + GameModeSettings.instance.CurrentGameId);

            photonView.RPC("SetGameId", opponentPlayer, GameModeSettings.instance.CurrentGameId);
            LauncherManager.instance.HomeMenuController.GoToPLayWithOpponent();

        }
        else
        {
            Debug.LogError("Pun2Network:: CreateMPGame() failed with GameID: " + GameModeSettings.instance.CurrentGameId);
            photonView.RPC("SendTransactionFailed", opponentPlayer);
            LauncherManager.instance.VersusPanel.SetErrorText(GameServerIntegrate.hash);
        }
    }

    public override void SendGameId(string playerData)
    {
        photonView.RPC("SetGameId", opponentPlayer, GameModeSettings.instance.CurrentGameId);
    }
    /// <summary>
    /// Replaces the opponent's cue name and reloads the opponent cue when the game UI exists.
    /// </summary>
    [PunRPC]
    public void SetCueChanged(string name)
    {
        Debug.Log("recieved cue name" + name);
        OpponentManager.Instance.CurrentOpponentCue = name;
        if (GameUIController.Instance)
            GameUIController.Instance.gameManager.CueLoader.LoadCueOppent();
    }
    /// <summary>
    /// Sends nothing when no cue is selected.
    /// </summary>
    public override void SendCueChanged()
    {
        if (InventoryManager.Instance.CurrentNFTCue != null)
        {
            photonView.RPC("SetCueChanged", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);
        }
    }
    /// <summary>
    /// Stores the opponent's cue name; unlike SetCueChanged, it does not reload the cue.
    /// </summary>
    [PunRPC]
    public void SendCueName(string name)
    {
        Debug.Log(name);
        OpponentManager.Instance.CurrentOpponentCue = name;
    }

    /// <summary>
    /// Stores the opponent's avatar image URL.
    /// </summary>
    [PunRPC]
    public void SendAvatarPFPName(string name)
    {
        Debug.Log(name);
        OpponentManager.Instance.CurrentAvatarOpponent = name;
    }

    /// <summary>
    /// Shows the error text on the versus panel.
    /// </summary>
    [PunRPC]
    public void SendTransactionFailed()
    {
        Debug.Log("Pun2Network::CreateMPGame() failed");
        LauncherManager.instance.VersusPanel.SetErrorText(GameServerIntegrate.hash);
    }

    /// <summary>
    /// Stores the received value as CurrentGameId.
    /// </summary>
    [PunRPC]
    public override void SetGameId(string playerData)
    {
        GameModeSettings.instance.CurrentGameId = playerData;
    }


    #region InGameEvents
    /// <summary>
    /// Parses the opponent's profile, returns avatar and cue, and loads the opponent record if
    /// missing. The non-master then decides who breaks. On the first frame the choice is random.
    /// From the second frame on (FrameCount &gt; 0), the breaker alternates from lastPlayerToBreak:
    /// last 0 gives toBreak 1 and master 0, and last 1 gives toBreak 0 and master 1.
    /// </summary>
    [PunRPC]
    public override async void SetOppenentPlay(string playerData)
    {
        Debug.Log("OnOpponenReadToPlay(() ; Start");

        NetworkManager.opponentPlayer = NetworkManager.PlayerFromString(playerData, ChackIsFriend);

        CallNetworkState(NetworkManagement.NetworkState.OpponentReadToPlay);

        if (SettingsSetter.isVersusXPFP == false && InventoryManager.Instance.CurrentAvatar != null)
            photonView.RPC("SendAvatarPFPName", opponentPlayer,
                InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString());
        if (InventoryManager.Instance.CurrentNFTCue != null)
            photonView.RPC("SendCueName", opponentPlayer, InventoryManager.Instance.CurrentNFTCue.title);

        if (OpponentManager.Instance.CurrentOpponent == null)
        {
            // Loaded only when missing, so a repeat call keeps the existing record.
            await IEnumeratorAwaitExtensions.GetAwaiter(OpponentManager.Instance.AddOppenent(opponentPlayer.NickName));
        }
        
        if (PhotonNetwork.LocalPlayer != PhotonNetwork.MasterClient)
        {
            if (OpponentManager.Instance.CurrentOpponent == null)
            {
                await IEnumeratorAwaitExtensions.GetAwaiter(OpponentManager.Instance.AddOppenent(opponentPlayer.NickName));
            }

            NetworkManager.opponentPlayer = NetworkManager.PlayerFromString(playerData, ChackIsFriend);

            int toBreak = UnityEngine.Random.Range(0, 2);
            int masterToBreak = toBreak == 1 ? 0 : 1;
            if (GameModeSettings.instance.FrameCount > 0)
            {
                if (GameModeSettings.instance.lastPlayerToBreak == 0)
                {
                    toBreak = 1;
                }
                else
                {
                    toBreak = 0;
                    masterToBreak = 0;
                }

                masterToBreak = toBreak == 1 ? 0 : 1;
            }

            // Recorded from this client's side; the opponent's OnOpponenStartToPlay records its
            // own, complementary value.
            GameModeSettings.instance.lastPlayerToBreak = toBreak;

            OnOpponenStartToPlay(toBreak);//HostStart
            photonView.RPC("OnOpponenStartToPlay", opponentPlayer, masterToBreak);//ClientStart
        }

        Debug.Log("OnOpponenReadToPlay(() ; End");
    }

    /// <summary>
    /// Each send coroutine ends by calling this again, so the heartbeat repeats until
    /// OnlineGameStarted goes false or coroutines are stopped.
    /// </summary>
    public void SendToPlayer()
    {
        if (OnlineGameStarted == true)
        {
            StartCoroutine(send(0.5f));
        }
    }

    [PunRPC]
    public override void PlayAgainRequest(int v)
    {
    }


    /// <summary>
    /// Only the non-master picks the next breaker, using the same alternation as SetOppenentPlay.
    /// It applies the choice here and sends the complement to the opponent.
    /// </summary>
    [PunRPC]
    public override void NextFrame()
    {
        Debug.Log("NextFrame(() ; Start");

        if (PhotonNetwork.MasterClient != PhotonNetwork.LocalPlayer)
        {
            int toBreak = UnityEngine.Random.Range(0, 2);
            int masterToBreak = toBreak == 1 ? 0 : 1;

          
           if (GameModeSettings.instance.FrameCount > 0)
            {
                if (GameModeSettings.instance.lastPlayerToBreak == 0)
                {
                    toBreak = 1;
                }
                else
                {
                    toBreak = 0;
                    masterToBreak = 0;
                }
                masterToBreak = toBreak == 1 ? 0 : 1;
            }

            GameModeSettings.instance.lastPlayerToBreak = toBreak;


            SendNextFrame(toBreak);
            photonView.RPC("SendNextFrame", opponentPlayer, masterToBreak);
        }
        Debug.Log("NextFrame(() ; End");
    }

    /// <summary>
    /// Resets match and heartbeat state for the new frame and applies the turn. The master turns
    /// scene sync on, tells the other clients to load build index 1 and itself loads build index 2.
    /// </summary>
    [PunRPC]
    public void SendNextFrame(int turnId)
    {
        Debug.Log("SendNextFrame(() ; Start");

        OnlineMatchStarted = true;
        OnlineGameStarted = true;
        CheckConnection = false;
        LastRecievingFromPlayer = 0;
        PlayerConnectState = CurrentPlayerState.RecievingFromPlayer;
        NetworkManager.mainPlayer.state = PlayerState.Playing;

        Debug.Log(" OnOpponenStartToPlay " + turnId);
        GameModeSettings.instance.lastPlayerToBreak = turnId;
        adapter.SetTurn(turnId);
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.AutomaticallySyncScene = true;
            photonView.RPC("SendNextFrameClients", RpcTarget.Others);
            Debug.Log("MASTER LOAD LEVEL");
            PhotonNetwork.LoadLevel(2);
        }
        Debug.Log("SendNextFrame(() ; End");
    }

    [PunRPC]
    public void SendNextFrameClients()
    {
        Debug.Log("SEND OTHER CLIENT TO LOAD LEVEL");
        PhotonNetwork.LoadLevel(1);
    }


    [PunRPC]
    public override void PlayAgainReady(int v)
    {
    }

    /// <summary>
    /// Guarded by IsPlayerCanceled so the cancel does not bounce forever. A cancels and sends
    /// CancelGame to B; B marks itself cancelled and sends it back; A is already cancelled and
    /// returns.
    /// </summary>
    [PunRPC]
    public override void CancelGame()
    {
        if (ModeSelector.IsSpectating || IsPlayerCanceled)
        {
            return;
        }
        
        Debug.Log("CancelGame(() ; Start");
        Debug.Log(ClientJoinedGame);
        IsPlayerCanceled = true;
        SendCancelGame();
        Debug.Log("CancelGame(() ; End");
    }

    /// <summary>
    /// Clears ClientJoinedGame and forwards the cancel to the opponent when one exists.
    /// </summary>
    [PunRPC]
    public void SendCancelGame()
    {
        ClientJoinedGame = false;
        if (opponentPlayer != null)
        {
             photonView.RPC("CancelGame", opponentPlayer);
             Debug.Log("Cancel Game with " + opponentPlayer.NickName);
        }
        else
        {
            Debug.Log("Cancel Game with No Opponent");
        }
    }

    /// <summary>
    /// Heartbeat receipt: the silence timer restarts and detection in CheckGameStarted is armed.
    /// </summary>
    [PunRPC]
    public override void CheckSTtus(int v)
    {
        LastRecievingFromPlayer = 0;

        if (isRecievingFromPlayer == false)
        {
            isRecievingFromPlayer = true;
        }

        PlayerConnectState = CurrentPlayerState.RecievingFromPlayer;
    }

    /// <summary>
    /// One heartbeat: wait the delay in real-time seconds, call CheckSTtus on the opponent, wait
    /// 0.5 s, then start the next via SendToPlayer. With delay 0.5 that is about one ping per
    /// second. When the game is not started, it clears CheckConnection, waits one frame and
    /// continues; the chain then ends because SendToPlayer starts no new send.
    /// </summary>
    [PunRPC]
    public override IEnumerator send(float delay)
    {
        int v = 1;
        if (OnlineGameStarted == false)
        {
            CheckConnection = false;
            yield return null;
        }

        yield return new WaitForSecondsRealtime(delay);

        photonView.RPC("CheckSTtus", opponentPlayer, v);

        yield return new WaitForSecondsRealtime(.5f);
        if (CheckConnection == false)
        {
            CheckConnection = true;
        }

        SendToPlayer();
    }

    /// <summary>
    /// Answers with StillOnline only while this client is in the OpponentReadToPlay state;
    /// StillOnline itself only logs.
    /// </summary>
    [PunRPC]
    public override void CheckOnOpponenReadToPlay()
    {
        if (NetworkState == NetworkManagement.NetworkState.OpponentReadToPlay)
        {
            photonView.RPC("StillOnline", opponentPlayer, true);
        }
    }

    [PunRPC]
    public void StillOnline(bool t)
    {
        Debug.Log("refactor needed! Unused method");
    }

    /// <summary>
    /// Runs on both players, each with its own turn id. It marks the match started and applies the
    /// turn. The master then sends players, cues and turn to spectators and tells every client to
    /// open the game through GoToPlay.
    /// </summary>
    [PunRPC]
    public override void OnOpponenStartToPlay(int turnId)
    {
        Debug.Log("OnOpponenStartToPlay() ; Start");
        OnlineMatchStarted = true;

        Debug.Log(" OnOpponenStartToPlay " + turnId);
        GameModeSettings.instance.lastPlayerToBreak = turnId;

        WaitingForGame = false;
        adapter.SetTurn(turnId);

        // This player's cue and the opponent's, as last received through SendCueName or
        // SetCueChanged.
        string playerone = InventoryManager.Instance.CurrentNFTCue.title;
        string playertwo = OpponentManager.Instance.CurrentOpponentCue;

        Debug.Log("MASTER CLIENT? " + PhotonNetwork.IsMasterClient);


        if (PhotonNetwork.IsMasterClient) 
        {
            photonView.RPC("SendPlayersToSpectators", RpcTarget.All, AccountProfile.instance.UserData.userid, opponentPlayer.NickName, playerone, playertwo, turnId);
            photonView.RPC("LoadSceneWithAssetBundle", RpcTarget.All);
        }

        Debug.Log("OnOpponenStartToPlay() ; End");
    }

    [PunRPC]
    public void LoadSceneWithAssetBundle()
    {
        LauncherManager.instance.HomeMenuController.GoToPlay();
    }

    [PunRPC]
    public override void UpdateSpectators()
    {
    }

    /// <summary>
    /// Spectator entry: mark the client as spectating, then ask the master for a slot and for any
    /// game already running.
    /// </summary>
    private void JoinAsSpectator()
    {
        CallNetworkState(NetworkManagement.NetworkState.JoinedToRoom);
        
        ModeSelector.IsSpectating = true;
        photonView.RPC("UpdateSpectatorList", PhotonNetwork.MasterClient, PhotonNetwork.LocalPlayer.NickName, PhotonNetwork.LocalPlayer);
        CallJoinAsSpectatorEvent();

        photonView.RPC("CheckGameinProgress", PhotonNetwork.MasterClient);
    }

    /// <summary>
    /// Runs on the master. The first "empty" slot takes the name, and its index goes back to the
    /// spectator; for example, slots "a", "empty" give index 1. With every slot taken nothing is
    /// sent, and SpectatorNumber stays as it was.
    /// </summary>
    [PunRPC]
    public void UpdateSpectatorList(string Username, Player SpectatorPlayer)
    {
        for (var i = 0; i < SpectatorList.Count; i++)
        {
            if (SpectatorList[i] == "empty")
            {
                SpectatorList[i] = Username;
                photonView.RPC("AssignSpectatorNumber", SpectatorPlayer, i);
                return;
            }
        }
    }

    /// <summary>
    /// Stores the slot index given by the master.
    /// </summary>
    [PunRPC]
    public void AssignSpectatorNumber(int no)
    {
        SpectatorNumber = no;
    }

    [PunRPC]
    public void CheckIsSpectator()
    {
    }

    /// <summary>
    /// Runs on the master to catch a spectator up. Potted ball ids are joined with a trailing
    /// comma, e.g. "3,9,". Group codes are 0 for not yet assigned, 1 for stripes and 2 for solids.
    /// The RPC goes to all clients, but only spectators act on it.
    /// </summary>
    [PunRPC]
    public void SendCurrentBallIDs()
    {
        List<string> oldIds = new List<string>();
        for (int i = 0; i < GameUIController.Instance.gameManager.balls.Length; i++)
        {
            if (GameUIController.Instance.gameManager.balls[i].BeenPotted == true)
            {
                oldIds.Add(GameUIController.Instance.gameManager.balls[i].id.ToString());
            }
        }
        string s = "";
        foreach (var it in oldIds)
        {
            s += it.ToString() + ",";
        }

        int p1Type = 0;
        if (BallPool.AightBallPoolPlayer.mainPlayer.isSolids || BallPool.AightBallPoolPlayer.mainPlayer.isStripes)
        {
            p1Type = BallPool.AightBallPoolPlayer.mainPlayer.isStripes ? 1 : 2;
        }

        int p2Type = 0;
        if (BallPool.AightBallPoolPlayer.otherPlayer.isSolids || BallPool.AightBallPoolPlayer.otherPlayer.isStripes)
        {
            p2Type = BallPool.AightBallPoolPlayer.otherPlayer.isStripes ? 1 : 2;
        }
        photonView.RPC("RpcWithObjectArray", RpcTarget.All, s, p1Type, p2Type);
    }

    /// <summary>
    /// Spectators only. Ids outside the balls array are logged and skipped, and the rest mark those
    /// balls as potted; then the group codes are stored for both players.
    /// </summary>
    [PunRPC]
    private void RpcWithObjectArray(string objectArray, int player1Type, int player2Type)
    {
        if (!ModeSelector.IsSpectating)
            return;
        BallIds = GetIntsFromString(objectArray);
        var balls = GameUIController.Instance.gameManager.balls;
        foreach (var ids in BallIds)
        {
            if (ids < 0 || ids >= balls.Length)
            {
                Debug.LogError("Ball id out of range: " + ids);
                continue;
            }
            balls[ids].BeenPotted = true;
        }

        SpectatorPlayers.Instance.BallType1 = player1Type;
        SpectatorPlayers.Instance.BallType2 = player2Type;
    }


    /// <summary>
    /// RemoveEmptyEntries drops the empty tail of "3,9,", giving [3,9]. An empty string gives an
    /// empty list, and a non-numeric entry is logged and skipped.
    /// </summary>
    List<int> GetIntsFromString(string str)
    {
        var ints = new List<int>();
        var split = str.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var entry in split)
        {
            try
            {
                ints.Add(System.Convert.ToInt32(entry));
            }
            catch (System.Exception exception)
            {
                Debug.LogError("Value in string was not an int.");
                Debug.LogException(exception);
            }
        }
        return ints;
    }

    /// <summary>
    /// On spectators, loads both players and their cues and creates the two-entry player array on
    /// the first call. It then fills the array with placeholder players and applies the turn.
    /// Players ignore this RPC.
    /// </summary>
    [PunRPC]
    public void SendPlayersToSpectators(string id1, string id2, string cueid, string cueid2, int turnIdForSend)
    {
        if (ModeSelector.IsSpectating == true)
        {
            StartCoroutine(SpectatorPlayers.Instance.SetMatchPlayers(id1, id2, cueid, cueid2));
            if (ModeSelector.IsSpectating == true)
            {
                if (BallPool.BallPoolPlayer.initialized == false)//REFERING IF THE SPECTATOR HAS JOINED THE GAME FOR THE FIRST TIME
                {
                    BallPool.BallPoolPlayer.players = new BallPool.BallPoolPlayer[2];
                    BallPool.BallPoolPlayer.playersCount = 2;
                }
                // Both slots are rebuilt on every call, even when the array already existed.
                BallPool.BallPoolPlayer.players[0] = new BallPool.AightBallPoolPlayer(0, "PLAYER 1", 0, null, null, 0, 0, 0);
                BallPool.BallPoolPlayer.players[1] = new BallPool.AightBallPoolPlayer(1, "PLAYER2", 0, null, null, 0, 0, 0);
            }
            adapter.SetTurn(turnIdForSend);
        }
    }

    /// <summary>
    /// Master's answer to a new spectator. When a game is running, it sends players, cues, current
    /// turn and potted balls; otherwise nothing is sent, and the spectator waits for
    /// OnOpponenStartToPlay's broadcast.
    /// </summary>
    [PunRPC]
    public void CheckGameinProgress()
    {
        int turnIdForSend = BallPool.BallPoolPlayer.turnId;
        if (OnlineGameStarted == true)
        {
            //send names of the cue too
            string playerone = InventoryManager.Instance.CurrentNFTCue.title;
            string playertwo = OpponentManager.Instance.CurrentOpponentCue;
            if (PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("SendPlayersToSpectators", RpcTarget.All, AccountProfile.instance.UserData.userid, opponentPlayer.NickName, playerone, playertwo, turnIdForSend);
                SendCurrentBallIDs();
            }
        }
    }

    /// <summary>
    /// Asks the master, which broadcasts its current turnId; only spectators apply it, through
    /// getTurnChanged.
    /// </summary>
    [PunRPC]
    public override void RequestTurnChanged()
    {
        photonView.RPC("SendTurnChanged", RpcTarget.MasterClient);
    }

    [PunRPC]
    public override void SendTurnChanged()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            photonView.RPC("getTurnChanged", RpcTarget.All, BallPool.BallPoolPlayer.turnId);
        }
    }

    [PunRPC]
    public void getTurnChanged(int id)
    {
        if (ModeSelector.IsSpectating)
        {
            adapter.SetTurn(id);
        }
    }

    //Messenger
    [PunRPC]
    public override void OnSendTime(float time01)
    {
        // The gameplay RPCs from here on forward to the messenger added in Init.
        messenger.SetTime(time01);
    }
    
    [PunRPC]
    public override void StartSimulate(string impulse)
    {
        messenger.StartSimulate(impulse);
    }

    [PunRPC]
    public override void EndSimulate(string ballsState)
    {
        messenger.EndSimulate(ballsState);
    }
    
    [PunRPC]
    public override void OnOpponenWaitingForYourTurn()
    {
        base.OnOpponenWaitingForYourTurn();
        
    }
    
    [PunRPC]
    public override void OnOpponenInGameScene()
    {
        // The messenger's step runs as a coroutine on this component, so StopAllCoroutines here
        // also stops it.
        StartCoroutine(messenger.OnOpponenInGameScene());
    }

    public override void SendEmojiString(string sentEmoji)
    {
        // RpcTarget.Others, so the sender's own receivedEmoji is not set.
        photonView.RPC("RPCOtherEmoji", RpcTarget.Others, sentEmoji);
    }

    [PunRPC]
    void RPCOtherEmoji(string sendEmoji)
    {
        EmojiUIController.instance.receivedEmoji = sendEmoji;
    }

    public override void SendReadyUp(int add)
    {
        // RpcTarget.All includes the sender, so every client adds the same amount: two players
        // each sending 1 leave readyUpCount at 2 everywhere.
        photonView.RPC("RPCReadyUp", RpcTarget.All, add);
    }

    [PunRPC]
    void RPCReadyUp(int add)
    {
        ReadyUpPVPController.instance.readyUpCount += add;
    }

    [PunRPC]
    public void OnSendCueControl(float cuePivotLocalRotationY, float cueVerticalLocalRotationX, Vector2 cueDisplacementLocalPositionXY, float cueSliderLocalPositionZ, float force)
    {
        messenger.OnSendCueControl(cuePivotLocalRotationY, cueVerticalLocalRotationX, cueDisplacementLocalPositionXY, cueSliderLocalPositionZ, force);
    }

    /// <summary>
    /// Forced and regular cue updates reach the same messenger method.
    /// </summary>
    [PunRPC]
    public void OnForceSendCueControl(float cuePivotLocalRotationY, float cueVerticalLocalRotationX, Vector2 cueDisplacementLocalPositionXY, float cueSliderLocalPositionZ, float force)
    {
        messenger.OnSendCueControl(cuePivotLocalRotationY, cueVerticalLocalRotationX, cueDisplacementLocalPositionXY, cueSliderLocalPositionZ, force);
    }

    [PunRPC]
    public void OnMoveBall(Vector3 ballPosition)
    {
        messenger.OnMoveBall(ballPosition);
    }

    [PunRPC]
    public void SelectBallPosition(Vector3 ballPosition)
    {
        messenger.SelectBallPosition(ballPosition);
    }

    [PunRPC]
    public void SetBallPosition(Vector3 ballPosition)
    {
        messenger.SetBallPosition(ballPosition);
    }

    [PunRPC]
    public void SetMechanicalStatesFromNetwork(int ballId, string mechanicalStateData)
    {
        messenger.SetMechanicalStatesFromNetwork(ballId, mechanicalStateData);
    }

    [PunRPC]
    public void WaitAndStopMoveFromNetwork(float time)
    {
        messenger.WaitAndStopMoveFromNetwork(time);
    }

    [PunRPC]
    public void SendOpponentCueURL(string url)
    {
        messenger.SetOpponentCueURL(url);
    }

    [PunRPC]
    public void SendOpponentTableURLs(string boardURL, string clothURL, string clothColor)
    {
        messenger.SetOpponentTableURLs(boardURL, clothURL, clothColor);
    }

    /// <summary>
    /// Writes and reads nothing, so the observed view carries no stream data; all sync goes through
    /// RPCs.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }
    #endregion
}
