// Stand-in for Photon.Realtime (Photon Realtime): client states, rooms and their options, players; the rooms live in PhotonCloud.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    /// <summary>
    /// This enum has fewer states than Photon Realtime's ClientState, which also has the
    /// name-server and authentication states, among others.
    /// </summary>
    public enum ClientState { PeerCreated, ConnectingToMasterServer, ConnectedToMasterServer, JoiningLobby, JoinedLobby, Joining, Joined, Leaving, Disconnected }
    public enum DisconnectCause { None, Exception, ServerTimeout, ClientTimeout, DisconnectByServerLogic, DisconnectByServerReasonUnknown, DisconnectByClientLogic }

    /// <summary>
    /// This class is empty, unlike Photon Realtime's full client class.
    /// </summary>
    public class LoadBalancingClient { }
    public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
    /// <summary>
    /// FixedRegion is the only setting here, unlike Photon Realtime's AppSettings, which also holds
    /// the app ids, server and protocol settings.
    /// </summary>
    public class AppSettings { public string FixedRegion; }

    public class RoomOptions
    {
        public bool IsVisible = true, IsOpen = true, PublishUserId, CleanupCacheOnLeave = true;
        public byte MaxPlayers;
        public int PlayerTtl, EmptyRoomTtl;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    /// <summary>A room as the lobby lists it: only the properties the room lists for the lobby.</summary>
    public class RoomInfo
    {
        protected internal bool isOpen = true, isVisible = true;
        protected internal int playerCount;
        public string Name { get; internal set; }
        public byte MaxPlayers { get; internal set; }
        public int PlayerCount => this is Room r ? r.players.Count : playerCount;
        public bool IsOpen => isOpen;
        public bool IsVisible => isVisible;
        public bool RemovedFromList { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    }

    /// <summary>A room of the cloud, shared by everyone in it.</summary>
    public class Room : RoomInfo
    {
        internal readonly SortedDictionary<int, Player> players = new SortedDictionary<int, Player>();
        internal readonly List<(int actor, string prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)> spawns =
            new List<(int, string, UnityEngine.Vector3, UnityEngine.Quaternion)>();
        internal int masterActor, nextActor = 1;
        internal string region;
        internal string[] lobbyProperties;
        internal bool cleanupCacheOnLeave;

        internal Player Master => players.TryGetValue(masterActor, out var p) ? p : null;
        internal Player GetPlayer(int actor) => players.TryGetValue(actor, out var p) ? p : null;
        public new bool IsOpen { get => isOpen; set { isOpen = value; PhotonCloud.RoomChanged(this); } }
        public new bool IsVisible { get => isVisible; set { isVisible = value; PhotonCloud.RoomChanged(this); } }
        public int EmptyRoomTtl { get; set; }

        /// <summary>Merges the properties (a null value removes one); the lobby sees the listed ones change.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) return false;
            PhotonCloud.Merge(CustomProperties, propertiesToSet);
            PhotonCloud.RoomChanged(this);
            return true;
        }
    }

    public class Player
    {
        internal Room room;
        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; }
        public bool HasRejoined { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>Merges the properties (a null value removes one); in a room, OnPlayerPropertiesUpdate follows.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) return false;
            var changed = PhotonCloud.Merge(CustomProperties, propertiesToSet);
            if (room != null && room == PhotonNetwork.CurrentRoom)
                PhotonNetwork.Queue(() => PhotonNetwork.Call(t => t.OnPlayerPropertiesUpdate(this, changed)));
            return true;
        }
    }
}
