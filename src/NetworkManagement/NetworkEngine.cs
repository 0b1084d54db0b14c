/*
 * A concrete engine derives from this class and must supply every abstract call, while the flags,
 * timers and events here stay shared with the game. Awake registers the instance as
 * NetworkManager.network and only then runs Init, so a subclass that overrides Awake must call the
 * base or the engine is never registered or initialised. Subclasses raise the events only through
 * the protected Call helpers. The turn handshake also lives here: a message from the opponent sets
 * opponenWaitingForYourTurn, and either OnMadeTurn or Disable clears it.
 */
using System;
using System.Collections;
using Photon.Pun;

namespace NetworkManagement
{
    /// <summary>
    /// Base of the online engine (Pun2network): the connection and match state the game reads, the
    /// events it raises, and the calls the game makes to host, join, play and leave a match. The
    /// room callbacks come from Photon's MonoBehaviourPunCallbacks.
    /// </summary>
    public abstract class NetworkEngine : MonoBehaviourPunCallbacks
    {
        public CurrentPlayerState PlayerConnectState;
        public CurrentOpponetState currentOpponetState;
        public bool OnlineGameStarted;
        public bool OnlineMatchStarted;
        public bool ClientJoinedGame;
        public bool CheckConnection;
        public bool WaitingForGame;
        public bool IsPlayerCanceled;
        public bool IsHost;
        /// <summary>
        /// Seconds since the opponent was last heard from, and since they went quiet.
        /// </summary>
        public float LastRecievingFromPlayer;
        public float LastRecievingFromPlayerCounter;
        public float DisconnectedTime;
        public int SpectatorNumber;
        public int sendRate;
        /// <summary>
        /// Protected, so a subclass engine can set and read it.
        /// </summary>
        protected bool isRecievingFromPlayer;
        /// <summary>
        /// Set only through SetAdapter and null until then.
        /// </summary>
        protected INetworkGameAdapter adapter;

        public NetworkState NetworkState { get; private set; }
        /// <summary>
        /// The opponent is ready for this player's shot (set by their message, cleared by each shot).
        /// </summary>
        public bool opponenWaitingForYourTurn { get; private set; }

        public event Action<NetworkState> OnNetwork;
        public event Action JoinedRoom;
        public event Action JoinedAsSpectator;
        public event Action<int> CachedRoom;

        /// <summary>
        /// Becomes NetworkManager.network, then Init runs.
        /// </summary>
        protected virtual void Awake()
        {
            // Assigned before Init, so code run from Init already finds this engine through
            // NetworkManager.network.
            NetworkManager.network = this;
            Init();
        }

        /// <summary>
        /// Empty and virtual, so subclasses may override it; calling the base does nothing.
        /// </summary>
        protected virtual void Update()
        {
        }

        /// <summary>
        /// Drops the game scene's listeners when the game ends.
        /// </summary>
        public virtual void Disable()
        {
            // Only OnNetwork loses its subscribers; JoinedRoom, JoinedAsSpectator and CachedRoom
            // keep theirs.
            OnNetwork = null;
            opponenWaitingForYourTurn = false;
        }

        public void SetAdapter(INetworkGameAdapter adapter)
        {
            // Replaces any adapter set before; a null argument is stored as given.
            this.adapter = adapter;
        }

        public void OnMadeTurn()
        {
            opponenWaitingForYourTurn = false;
        }

        /// <summary>
        /// Virtual so an engine can add to it; an override that skips the base leaves the flag
        /// unset.
        /// </summary>
        public virtual void OnOpponenWaitingForYourTurn()
        {
            opponenWaitingForYourTurn = true;
        }

        protected void CallNetworkState(NetworkState state)
        {
            // The property is set before the event fires, so a handler that reads NetworkState
            // sees the new value.
            NetworkState = state;
            OnNetwork?.Invoke(state);
        }

        /// <summary>
        /// These helpers exist because C# lets only the declaring class invoke an event; with no
        /// subscribers each one does nothing.
        /// </summary>
        protected void CallJoinRoomEvent()
        {
            JoinedRoom?.Invoke();
        }

        protected void CallJoinAsSpectatorEvent()
        {
            JoinedAsSpectator?.Invoke();
        }

        protected void CallCachedRoomEvent(int roomsCount)
        {
            CachedRoom?.Invoke(roomsCount);
        }

        /// <summary>
        /// Runs from Awake, after this engine is registered.
        /// </summary>
        public abstract void Init();
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void Resset();
        public abstract void CreateRoom();
        public abstract void LeftRoom();
        public abstract void CancelGame();
        public abstract bool ChackIsFriend(string id);
        public abstract void SendRemoteMessage(string message, params object[] args);
        public abstract void SendGlobalMessage(string message, params object[] args);
        public abstract void OnGoToPLayWithPlayer(PlayerProfile player);
        public abstract void OnGoToPlayWithPlayerTournament(PlayerProfile player);
        public abstract void OnOpponenReadToPlay(string playerData, bool is3DGraphicMode);
        public abstract void OnTournamentOpponentReadyToPlay(string playerData);
        public abstract void CheckOnOpponenReadToPlay();
        public abstract void OnOpponenStartToPlay(int turnId);
        public abstract void OnOpponenInGameScene();
        public abstract void SetOppenentPlay(string playerData);
        public abstract void JoinTournamentGame();
        public abstract void CreateTournamentGame();
        public abstract void SendGameId(string playerData);
        public abstract void SetGameId(string playerData);
        public abstract void SendCueChanged();
        public abstract void SendDisableLeave();
        public abstract void SendGameStartEvent();
        public abstract void SendGameOverEvent();
        public abstract void SendQuitEvent();
        public abstract void SendOnOpponentForceGoHome();
        public abstract void OnOpponentForceGoHome();
        public abstract void PlayAgainRequest(int v);
        public abstract void PlayAgainReady(int v);
        public abstract void NextFrame();
        public abstract void CheckSTtus(int v);
        /// <summary>
        /// Returns an IEnumerator, so its work runs only when it is driven as a coroutine, for
        /// example by StartCoroutine.
        /// </summary>
        public abstract IEnumerator send(float delay);
        public abstract void UpdateSpectators();
        public abstract void RequestTurnChanged();
        public abstract void SendTurnChanged();
        public abstract void OnSendTime(float time01);
        public abstract void StartSimulate(string impulse);
        public abstract void EndSimulate(string ballsState);
        public abstract void SendEmojiString(string sentEmoji);
        public abstract void SendReadyUp(int add);
    }
}
