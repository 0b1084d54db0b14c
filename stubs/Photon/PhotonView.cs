// Stand-in for Photon.Pun's PhotonView, MonoBehaviourPun, MonoBehaviourPunCallbacks and RPC types (Photon PUN 2): views,
// their owners and RPCs run on the local client or handed to the cloud for remote players.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }
    /// <summary>
    /// This enum has only All, Others and MasterClient, unlike PUN, whose RpcTarget also has the
    /// buffered and via-server targets.
    /// </summary>
    public enum RpcTarget { All, Others, MasterClient }
    /// <summary>
    /// This enum has only UnreliableOnChange, unlike PUN, which also has Off, Unreliable and
    /// ReliableDeltaCompressed.
    /// </summary>
    public enum ViewSynchronization { UnreliableOnChange }

    public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }

    /// <summary>
    /// This stream carries no data: it has neither SendNext nor ReceiveNext, unlike PUN's
    /// PhotonStream.
    /// </summary>
    public class PhotonStream
    {
        public bool IsWriting { get; }
        internal PhotonStream(bool write) => IsWriting = write;
    }

    public struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public readonly PhotonView photonView;
        internal PhotonMessageInfo(Player sender, PhotonView view) { Sender = sender; photonView = view; }
    }

    public class PhotonView : MonoBehaviour
    {
        internal int ownerActor;
        internal bool instantiated;
        public List<Component> ObservedComponents;
        public ViewSynchronization Synchronization;

        public int ViewID { get; set; }
        /// <summary>The player who owns the view; a view of the room or scene belongs to the master client.</summary>
        public Player Owner => ownerActor == 0 ? PhotonNetwork.MasterClient : PhotonNetwork.CurrentRoom?.GetPlayer(ownerActor);
        public bool IsMine => Owner != null && Owner == PhotonNetwork.LocalPlayer;
        /// <summary>
        /// This only sets the owner on this client, unlike PUN, which also sends the transfer to
        /// the other players in the room.
        /// </summary>
        public void TransferOwnership(int newOwnerId) => ownerActor = newOwnerId;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (target == RpcTarget.MasterClient) { RPC(methodName, PhotonNetwork.MasterClient, parameters); return; }
            foreach (var p in PhotonNetwork.CurrentRoom.players.Values.ToList())
                if (p != PhotonNetwork.LocalPlayer) PhotonCloud.Send(p, this, methodName, parameters);
            if (target == RpcTarget.All) Execute(methodName, parameters, PhotonNetwork.LocalPlayer);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (targetPlayer == null) Debug.LogError($"RPC \"{methodName}\" not sent: the target player is null.");
            else if (targetPlayer == PhotonNetwork.LocalPlayer) Execute(methodName, parameters, targetPlayer);
            else PhotonCloud.Send(targetPlayer, this, methodName, parameters);
        }

        static bool CanSend(string methodName)
        {
            if (PhotonNetwork.InRoom) return true;
            Debug.LogWarning($"RPCs can only be sent in rooms. Call of \"{methodName}\" gets executed locally only, if at all.");
            return false;
        }

        /// <summary>Runs the [PunRPC] methods of that name on the view's scripts, with the message info if they take it.</summary>
        internal void Execute(string methodName, object[] parameters, Player sender)
        {
            parameters = parameters ?? new object[0];
            bool found = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var method = FindRpc(mb.GetType(), methodName, parameters.Length, out bool withInfo);
                if (method == null) continue;
                found = true;
                var args = withInfo ? parameters.Append(new PhotonMessageInfo(sender, this)).ToArray() : parameters;
                try { if (method.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
                catch (ArgumentException e) { Debug.LogException(e, mb); }
            }
            if (!found) Debug.LogError($"PhotonView with ID {ViewID} has no RPC method \"{methodName}\" taking {parameters.Length} argument(s).");
        }

        static MethodInfo FindRpc(Type type, string name, int count, out bool withInfo)
        {
            withInfo = false;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !Attribute.IsDefined(m, typeof(PunRPC), true)) continue;
                    var ps = m.GetParameters();
                    // A method matches here by name and parameter count alone, and the first match
                    // wins, unlike PUN, which also checks the argument types against the parameter
                    // types.
                    if (ps.Length == count) return m;
                    if (ps.Length == count + 1 && ps[count].ParameterType == typeof(PhotonMessageInfo)) { withInfo = true; return m; }
                }
            return null;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView view;
        public PhotonView photonView => view ? view : (view = GetComponent<PhotonView>());
    }

    /// <summary>Receives the client's callbacks while enabled; subclasses that override OnEnable/OnDisable call the base.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) { }
    }
}
