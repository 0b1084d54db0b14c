using Photon.Pun;
using PoolGame.UI;
using UnityEngine;

namespace PoolGame.Photon.Tournament
{
    /// <summary>
    /// Enters a paid-for tournament's lobby, and joins the hidden room the paired opponent created
    /// (see CreateTournamentRoom).
    /// </summary>
    public class JoinTournament : MonoBehaviour
    {
        /// <summary>
        /// Makes the tournament the active one and adds the player to its entrants.
        /// </summary>
        public void JointTournamentLobby(string tournamentName)
        {
            TournamentNetworkManager.Instance.SubscribeUserToTournament(tournamentName);
        }

        /// <summary>
        /// The room is named after its creator's user id, so the opponent's id is enough to join it.
        /// </summary>
        public void JointTournamentRoom(string opponentID)
        {
            PhotonNetwork.JoinRoom(opponentID);
            UIController.Instance.HomeMenuController.VersusPanel.SetForOnlineGame();
            UIController.Instance.HomeMenuController.VersusPanel.OpenPanel();
        }
    }
}
