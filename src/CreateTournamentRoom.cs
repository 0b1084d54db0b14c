/*
 * Creates a hidden Photon room for a tournament match, named after the local user's id so the
 * paired opponent can join it by that id, then opens the versus panel set for online play. The
 * created and failed callbacks only log while the player is in a tournament, because Photon calls
 * them for every room this client creates.
 */
using Photon.Pun;
using Photon.Realtime;
using PoolGame.UI;
using UnityEngine;

public class CreateTournamentRoom : MonoBehaviourPunCallbacks
{
    public override void OnCreatedRoom()
    {
        if (TournamentNetworkManager.Instance.PlayerTournamentStatus == PlayerTournamentStatus.NotInTournament)
            return;

        string roomName = PhotonNetwork.CurrentRoom.Name;
        Debug.LogError("Created tournament room: " + roomName);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        if (TournamentNetworkManager.Instance.PlayerTournamentStatus == PlayerTournamentStatus.NotInTournament)
            return;

        Debug.LogError("Failed to join room: " + message + returnCode.ToString());
    }

    public void CreateRoom()
    {
        RoomOptions roomOptions = GetRoomOptions();
        PhotonNetwork.CreateRoom(AccountProfile.instance.UserData.userid, roomOptions, null, null);
        UIController.Instance.HomeMenuController.VersusPanel.SetForOnlineGame();
        UIController.Instance.HomeMenuController.VersusPanel.OpenPanel();
    }

    private RoomOptions GetRoomOptions()
    {
        // Hidden rooms stay out of the lobby list and can be joined only by exact name.
        return new RoomOptions { IsVisible = false, MaxPlayers = 4 };
    }
}
