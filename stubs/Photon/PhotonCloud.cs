// Stand-in for Photon's cloud (Photon): the rooms of an in-process server, and the host's hand on the remote players in
// them, so that the game's two-player paths run in one process. Host and tests call it; src/ does not.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>An RPC the local client sent to a remote player.</summary>
    public sealed class RpcRecord
    {
        public Player Target; public int ViewID; public string Method; public object[] Args;
    }

    public static class PhotonCloud
    {
        /// <summary>The region a client without a fixed region connects to.</summary>
        public static string BestRegion = "eu";
        /// <summary>The round trip time GetPing reports, in ms.</summary>
        public static int Ping = 30;
        /// <summary>The RPCs the local client sent to remote players, oldest first.</summary>
        public static readonly List<RpcRecord> SentRpcs = new List<RpcRecord>();
        static readonly List<Room> rooms = new List<Room>();

        /// <summary>Empties the cloud and makes a fresh, disconnected local client.</summary>
        public static void Reset()
        {
            rooms.Clear(); SentRpcs.Clear();
            BestRegion = "eu"; Ping = 30;
            PhotonNetwork.ResetClient();
        }

        /// <summary>A remote player, in no room yet.</summary>
        public static Player NewPlayer(string nickName, Hashtable properties = null)
        {
            var player = new Player { NickName = nickName };
            if (properties != null) Merge(player.CustomProperties, properties);
            return player;
        }

        /// <summary>A remote player opens a room (and is its master client); the lobby lists it if it is visible.</summary>
        public static Room CreateRoom(Player master, string name, RoomOptions options, string region = null)
        {
            if (Find(name, region ?? BestRegion) != null) throw new ArgumentException($"A room named {name} already exists.");
            var room = Open(name, options ?? new RoomOptions(), region ?? BestRegion);
            Enter(room, master);
            return room;
        }

        /// <summary>A remote player joins the room; the local client in it gets OnPlayerEnteredRoom.</summary>
        public static void Join(Player player, Room room)
        {
            if (player.room != null) throw new InvalidOperationException($"{player.NickName} is in a room already.");
            Enter(room, player);
            if (Watched(room)) PhotonNetwork.Queue(() => { if (Watched(room)) PhotonNetwork.Call(t => t.OnPlayerEnteredRoom(player)); });
        }

        /// <summary>A remote player leaves its room; the local client in it gets OnPlayerLeftRoom (and OnMasterClientSwitched).</summary>
        public static void Leave(Player player)
        {
            var room = player.room;
            if (room == null) return;
            var master = room.Master;
            Exit(player);
            if (!Watched(room)) return;
            PhotonNetwork.Queue(() =>
            {
                if (!Watched(room)) return;
                if (room.cleanupCacheOnLeave) PhotonNetwork.DestroyPlayerObjects(player);
                PhotonNetwork.Call(t => t.OnPlayerLeftRoom(player));
                if (room.Master != master) PhotonNetwork.Call(t => t.OnMasterClientSwitched(room.Master));
            });
        }

        /// <summary>A remote player calls an RPC on the view with this id; it runs on the local client's next dispatch.</summary>
        public static void Rpc(Player sender, int viewId, string method, params object[] args)
        {
            var room = sender.room;
            PhotonNetwork.Queue(() =>
            {
                if (room == null || !Watched(room)) { Debug.LogWarning($"RPC {method} from {sender.NickName} dropped: the local client is not in its room."); return; }
                var view = UnityEngine.Object.FindObjectsOfType<PhotonView>(true).FirstOrDefault(v => v.ViewID == viewId);
                if (view == null) Debug.LogWarning($"Received RPC \"{method}\" for viewID {viewId} but this PhotonView does not exist!");
                else view.Execute(method, args, sender);
            });
        }

        /// <summary>A remote player instantiates a prefab registered in Resources; the local client in the room (now or when it
        /// joins) gets a copy owned by that player.</summary>
        public static void Instantiate(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            var room = owner.room ?? throw new InvalidOperationException($"{owner.NickName} is in no room.");
            room.spawns.Add((owner.ActorNumber, prefabName, position, rotation));
            if (Watched(room)) PhotonNetwork.Queue(() => { if (Watched(room)) PhotonNetwork.Spawn(prefabName, position, rotation, owner.ActorNumber); });
        }

        static bool Watched(Room room) => PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom == room;

        internal static Room Find(string name, string region) => rooms.FirstOrDefault(r => r.Name == name && r.region == region);

        internal static Room Open(string name, RoomOptions options, string region)
        {
            var room = new Room
            {
                Name = name, MaxPlayers = options.MaxPlayers, region = region, cleanupCacheOnLeave = options.CleanupCacheOnLeave,
                lobbyProperties = options.CustomRoomPropertiesForLobby ?? new string[0], EmptyRoomTtl = options.EmptyRoomTtl,
                isOpen = options.IsOpen, isVisible = options.IsVisible,
            };
            if (options.CustomRoomProperties != null) Merge(room.CustomProperties, options.CustomRoomProperties);
            rooms.Add(room);
            return room;
        }

        internal static void Enter(Room room, Player player)
        {
            player.ActorNumber = room.nextActor++;
            player.room = room;
            room.players[player.ActorNumber] = player;
            if (room.Master == null) room.masterActor = player.ActorNumber;
            RoomChanged(room);
        }

        /// <summary>The player leaves; the lowest actor left becomes master, and an empty room closes.</summary>
        internal static void Exit(Player player)
        {
            var room = player.room;
            if (room == null) return;
            room.players.Remove(player.ActorNumber);
            player.room = null;
            if (room.cleanupCacheOnLeave) room.spawns.RemoveAll(s => s.actor == player.ActorNumber);
            if (room.Master == null) room.masterActor = room.players.Keys.FirstOrDefault();
            if (room.players.Count == 0) rooms.Remove(room);
            RoomChanged(room);
        }

        /// <summary>Tells a local client in the lobby of the room's region about the change.</summary>
        internal static void RoomChanged(Room room)
        {
            if (!PhotonNetwork.InLobby || PhotonNetwork.CloudRegion != room.region) return;
            var list = new List<RoomInfo> { Listing(room) };
            PhotonNetwork.Queue(() => { if (PhotonNetwork.InLobby) PhotonNetwork.Call(t => t.OnRoomListUpdate(list)); });
        }

        internal static List<RoomInfo> LobbyList(string region) => rooms.Where(r => r.region == region && r.IsVisible).Select(Listing).ToList();

        static RoomInfo Listing(Room room)
        {
            var info = new RoomInfo
            {
                Name = room.Name, MaxPlayers = room.MaxPlayers, isOpen = room.IsOpen, isVisible = room.IsVisible,
                playerCount = room.PlayerCount, RemovedFromList = !rooms.Contains(room) || !room.IsVisible,
            };
            foreach (var key in room.lobbyProperties) if (room.CustomProperties.ContainsKey(key)) info.CustomProperties[key] = room.CustomProperties[key];
            return info;
        }

        internal static void Send(Player target, PhotonView view, string method, object[] args) =>
            SentRpcs.Add(new RpcRecord { Target = target, ViewID = view.ViewID, Method = method, Args = args ?? new object[0] });

        /// <summary>Merges properties into a table (a null value removes the key) and returns the changes.</summary>
        internal static Hashtable Merge(Hashtable into, Hashtable changes)
        {
            var changed = new Hashtable();
            foreach (var pair in changes)
            {
                if (pair.Value == null) into.Remove(pair.Key); else into[pair.Key] = pair.Value;
                changed[pair.Key] = pair.Value;
            }
            return changed;
        }
    }
}
