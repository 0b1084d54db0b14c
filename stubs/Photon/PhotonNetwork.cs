// Stand-in for Photon.Pun.PhotonNetwork (Photon PUN 2): the one local client of the in-process cloud (PhotonCloud); server
// answers and remote events reach the callbacks on the player loop, one round trip a frame, while IsMessageQueueRunning.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
        public string DevRegion;
    }

    public static class PhotonNetwork
    {
        public static ServerSettings PhotonServerSettings = new ServerSettings();
        public static bool AutomaticallySyncScene { get; set; }
        public static bool IsMessageQueueRunning { get; set; } = true;
        /// <summary>
        /// SendRate and KeepAliveInBackground are only stored here and change nothing, unlike PUN.
        /// In PUN, SendRate sets how many times a second outgoing commands are sent, and
        /// KeepAliveInBackground sets how many seconds the connection is kept alive while the app
        /// is in the background.
        /// </summary>
        public static int SendRate { get; set; } = 30;
        public static int SerializationRate { get; set; } = 10;
        public static float KeepAliveInBackground { get; set; } = 60f;

        public static ClientState NetworkClientState { get; private set; }
        public static string CloudRegion { get; private set; }
        public static Player LocalPlayer { get; private set; } = new Player();
        public static Room CurrentRoom { get; private set; }
        public static bool IsConnected => NetworkClientState != ClientState.PeerCreated && NetworkClientState != ClientState.Disconnected;
        public static bool IsConnectedAndReady => NetworkClientState == ClientState.ConnectedToMasterServer || InLobby || InRoom;
        public static bool InLobby => NetworkClientState == ClientState.JoinedLobby;
        public static bool InRoom => NetworkClientState == ClientState.Joined && CurrentRoom != null;
        public static Player MasterClient => CurrentRoom?.Master;
        public static bool IsMasterClient => InRoom && MasterClient == LocalPlayer;
        public static int GetPing() => PhotonCloud.Ping;

        static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static readonly List<(int epoch, Action action)> queue = new List<(int, Action)>();
        static int epoch;
        static float nextObserve;
        static string lastRoom;
        static bool wasConnected;
        static Runner runner;

        // ---- connection ----
        public static bool ConnectUsingSettings()
        {
            if (IsConnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + NetworkClientState); return false; }
            Connect(null);
            return true;
        }
        public static bool Reconnect()
        {
            if (NetworkClientState != ClientState.Disconnected || !wasConnected) return false;
            Connect(null);
            return true;
        }
        public static bool ReconnectAndRejoin()
        {
            if (NetworkClientState != ClientState.Disconnected || lastRoom == null) return false;
            Connect(lastRoom);
            return true;
        }
        static void Connect(string rejoin)
        {
            wasConnected = true;
            NetworkClientState = ClientState.ConnectingToMasterServer;
            var fixedRegion = PhotonServerSettings.AppSettings.FixedRegion;
            var region = string.IsNullOrEmpty(fixedRegion) ? PhotonCloud.BestRegion : fixedRegion;
            Queue(() =>
            {
                Call(t => t.OnConnected());
                Queue(() =>
                {
                    CloudRegion = region;
                    NetworkClientState = ClientState.ConnectedToMasterServer;
                    if (rejoin == null) { Call(t => t.OnConnectedToMaster()); return; }
                    NetworkClientState = ClientState.Joining;
                    var room = PhotonCloud.Find(rejoin, region);
                    if (room == null) { NetworkClientState = ClientState.ConnectedToMasterServer; Call(t => t.OnJoinRoomFailed(32758, "Game does not exist")); }
                    else Enter(room, false, true);
                });
            });
        }

        public static void Disconnect()
        {
            if (!IsConnected) return;
            lastRoom = CurrentRoom?.Name;
            if (CurrentRoom != null) LeaveCurrentRoom();
            NetworkClientState = ClientState.Disconnected;
            CloudRegion = null;
            epoch++;
            Queue(() => Call(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic)));
        }

        /// <summary>Nothing waits to be sent: RPCs to remote players are handed to the cloud at once.</summary>
        public static void SendAllOutgoingCommands() { }

        // ---- lobby ----
        public static bool JoinLobby()
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer && !InLobby) { Debug.LogWarning("JoinLobby() failed. Client is in state " + NetworkClientState); return false; }
            NetworkClientState = ClientState.JoiningLobby;
            Queue(() =>
            {
                NetworkClientState = ClientState.JoinedLobby;
                Call(t => t.OnJoinedLobby());
                var list = PhotonCloud.LobbyList(CloudRegion);
                if (InLobby) Call(t => t.OnRoomListUpdate(list));
            });
            return true;
        }
        public static bool LeaveLobby()
        {
            if (!InLobby) return false;
            Queue(() => { if (!InLobby) return; NetworkClientState = ClientState.ConnectedToMasterServer; Call(t => t.OnLeftLobby()); });
            return true;
        }

        // ---- rooms ----
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            // typedLobby and expectedUsers are ignored in this stub. In PUN, the room is listed in
            // the given lobby, and slots are reserved for the expected users.
            if (!OnMaster("CreateRoom")) return false;
            var previous = NetworkClientState;
            NetworkClientState = ClientState.Joining;
            roomName = roomName ?? Guid.NewGuid().ToString();
            Queue(() =>
            {
                if (PhotonCloud.Find(roomName, CloudRegion) != null)
                {
                    NetworkClientState = previous;
                    Call(t => t.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                    return;
                }
                Enter(PhotonCloud.Open(roomName, roomOptions ?? new RoomOptions(), CloudRegion), true, false);
            });
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!OnMaster("JoinRoom")) return false;
            var previous = NetworkClientState;
            NetworkClientState = ClientState.Joining;
            Queue(() =>
            {
                var room = PhotonCloud.Find(roomName, CloudRegion);
                var (code, message) = room == null ? (32758, "Game does not exist") : !room.IsOpen ? (32764, "Game closed")
                    : room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? (32765, "Game full") : (0, null);
                if (message == null) { Enter(room, false, false); return; }
                NetworkClientState = previous;
                Call(t => t.OnJoinRoomFailed((short)code, message));
            });
            return true;
        }

        static bool OnMaster(string operation)
        {
            if (NetworkClientState == ClientState.ConnectedToMasterServer || InLobby) return true;
            Debug.LogError($"{operation} failed. Client is on GameServer (must be Master Server for matchmaking) or not ready. Client state: {NetworkClientState}");
            return false;
        }

        static void Enter(Room room, bool created, bool rejoined)
        {
            PhotonCloud.Enter(room, LocalPlayer);
            LocalPlayer.HasRejoined = rejoined;
            CurrentRoom = room;
            NetworkClientState = ClientState.Joined;
            if (created) Call(t => t.OnCreatedRoom());
            Call(t => t.OnJoinedRoom());
            foreach (var s in room.spawns.ToList()) Queue(() => { if (CurrentRoom == room) Spawn(s.prefab, s.position, s.rotation, s.actor); });
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. Client is not in a room. State: " + NetworkClientState); return false; }
            NetworkClientState = ClientState.Leaving;
            Queue(() =>
            {
                LeaveCurrentRoom();
                NetworkClientState = ClientState.ConnectedToMasterServer;
                Call(t => t.OnLeftRoom());
                Queue(() => Call(t => t.OnConnectedToMaster()));
            });
            return true;
        }

        static void LeaveCurrentRoom()
        {
            foreach (var view in Object.FindObjectsOfType<PhotonView>(true)) if (view.instantiated) Object.Destroy(view.gameObject);
            PhotonCloud.Exit(LocalPlayer);
            LocalPlayer.ActorNumber = -1;
            CurrentRoom = null;
        }

        // ---- objects ----
        /// <summary>Instantiates the prefab registered in Resources under this name, with its PhotonViews owned by the local player.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            // The group and data arguments are ignored here. In PUN, data becomes the
            // InstantiationData of the new object's PhotonView, and group sets the interest group
            // it is sent in.
            if (InRoom) return Spawn(prefabName, position, rotation, LocalPlayer.ActorNumber);
            Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Client should be in a room. Current connectionStateDetailed: {NetworkClientState}");
            return null;
        }
        /// <summary>As Instantiate, for an object of the room (controlled by the master client); only the master client may.</summary>
        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (IsMasterClient) return Spawn(prefabName, position, rotation, 0);
            Debug.LogError($"Failed to InstantiateRoomObject prefab: {prefabName}. Client is not the MasterClient in this room.");
            return null;
        }

        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int actor)
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null) { Debug.LogError($"DefaultPool failed to load \"{prefabName}\". Make sure it's in a \"Resources\" folder."); return null; }
            // Awake waits until the views carry their ids and owner, as Photon activates the copy after setting them.
            bool outer = EngineLoop.loadingDepth == 0;
            EngineLoop.loadingDepth++;
            GameObject go;
            try
            {
                go = Object.Instantiate(prefab, position, rotation);
                var views = go.GetComponentsInChildren<PhotonView>(true);
                if (views.Length == 0) views = new[] { go.AddComponent<PhotonView>() };
                var used = new HashSet<int>(Object.FindObjectsOfType<PhotonView>(true).Select(v => v.ViewID));
                int id = actor * 1000 + 1;
                foreach (var view in views)
                {
                    while (used.Contains(id)) id++;
                    view.ViewID = id++; view.ownerActor = actor; view.instantiated = true;
                }
            }
            finally { EngineLoop.loadingDepth--; }
            if (outer) EngineLoop.FlushDeferred();
            return go;
        }

        /// <summary>Destroys the networked objects the player owns.</summary>
        public static void DestroyPlayerObjects(Player targetPlayer)
        {
            foreach (var view in Object.FindObjectsOfType<PhotonView>(true))
                if (view.instantiated && view.ownerActor == targetPlayer.ActorNumber) Object.Destroy(view.gameObject);
        }
        /// <summary>No RPC is buffered in the cloud, so there is none to remove.</summary>
        public static void RemoveRPCs(Player targetPlayer) { }

        /// <summary>
        /// Both LoadLevel overloads call SceneManager.LoadScene synchronously and ignore
        /// AutomaticallySyncScene and the message queue. In PUN, LoadLevel loads the scene
        /// asynchronously, pauses the message queue while loading, and, when AutomaticallySyncScene
        /// is on, lets the master client make the other clients load the same scene.
        /// </summary>
        public static void LoadLevel(int levelNumber) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber);
        public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

        // ---- callbacks on the player loop ----
        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target) { if (!targets.Contains(target)) targets.Add(target); }
        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => targets.Remove(target);

        internal static void Call(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in targets.ToList())
            {
                if (!targets.Contains(target) || !target) continue;
                try { callback(target); }
                catch (Exception e) { Debug.LogException(e, target); }
            }
        }

        /// <summary>Queues a server answer or a remote event for the next dispatch.</summary>
        internal static void Queue(Action action)
        {
            if (runner == null) { var go = new GameObject("PhotonMono"); Object.DontDestroyOnLoad(go); runner = go.AddComponent<Runner>(); }
            queue.Add((epoch, action));
        }

        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                for (int n = queue.Count; n > 0 && queue.Count > 0 && IsMessageQueueRunning; n--)
                {
                    var (e, action) = queue[0];
                    queue.RemoveAt(0);
                    if (e != epoch) continue;
                    try { action(); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                if (!InRoom || SerializationRate <= 0 || Time.unscaledTime < nextObserve) return;
                nextObserve = Time.unscaledTime + 1f / SerializationRate;
                foreach (var view in Object.FindObjectsOfType<PhotonView>())
                    if (view.IsMine && view.ObservedComponents != null)
                        foreach (var c in view.ObservedComponents.OfType<IPunObservable>().ToList())
                            try { c.OnPhotonSerializeView(new PhotonStream(true), new PhotonMessageInfo(LocalPlayer, view)); }
                            catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        /// <summary>A fresh client: disconnected, default settings, nothing queued.</summary>
        internal static void ResetClient()
        {
            queue.Clear(); epoch++;
            NetworkClientState = ClientState.PeerCreated;
            CloudRegion = null; CurrentRoom = null; lastRoom = null; wasConnected = false; nextObserve = 0f;
            LocalPlayer = new Player();
            PhotonServerSettings = new ServerSettings();
            AutomaticallySyncScene = false; IsMessageQueueRunning = true;
            SendRate = 30; SerializationRate = 10; KeepAliveInBackground = 60f;
        }
    }
}
