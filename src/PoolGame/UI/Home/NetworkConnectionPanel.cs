/*
 * Shows the Photon connection state on the home menu. While the panel is enabled, a coroutine
 * checks every frame and paints ConnectionStatusIcon with ConnectedColor or DisconnectedColor. It
 * hides the loading icon when connected and shows it otherwise. A player hosting a match counts as
 * connected only once inside a room, while any other player also counts as connected in the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NetworkManagement;
using Photon.Pun;
using Photon.Realtime;

namespace PoolGame.UI.Home
{
    public class NetworkConnectionPanel : HomeMenuPanel
    {
        [Header("CONNECTION References")]
        [SerializeField]
        private Image ConnectionStatusIcon;
        [SerializeField]
        private Image LoadingStatusIcon;
        [SerializeField]
        private Color NormalColor;
        [SerializeField]
        private Color ConnectedColor;
        [SerializeField]
        private Color DisconnectedColor;

        protected override void Init()
        {
            base.Init();
        }

        void OnEnable()
        {
            // Stops any earlier loop first, so enabling the panel again never leaves two loops
            // painting the icons.
            StopAllCoroutines();
            StartCoroutine(CheckConnectionStatus());
        }

        public IEnumerator CheckConnectionStatus()
        {
            // The condition is checked on each pass, so disabling just this component ends the
            // loop at its next frame.
            while(this.enabled)
            {
                // Both the network photon view and a live connection are required; without either,
                // the icon shows disconnected.
                if(NetworkManager.network.photonView != null && PhotonNetwork.IsConnected)
                {
                    // A host counts as connected only inside its room, so being only in the lobby
                    // still shows as disconnected.
                    if (NetworkManager.network.PlayerConnectState == CurrentPlayerState.HostingMatch)
                    {
                        if (PhotonNetwork.NetworkClientState == ClientState.Joined)
                        {
                            // Comparing the colour first means the icons are written once per
                            // change rather than every frame.
                            if (ConnectionStatusIcon.color != ConnectedColor)
                            {
                                ConnectionStatusIcon.color = ConnectedColor;
                                LoadingStatusIcon.enabled = false;
                            }
                        }
                        else if (PhotonNetwork.NetworkClientState != ClientState.Joined)
                        {
                            if (ConnectionStatusIcon.color != DisconnectedColor)
                            {
                                ConnectionStatusIcon.color = DisconnectedColor;
                                LoadingStatusIcon.enabled = true;
                            }
                        }
                    }
                    else if (NetworkManager.network.PlayerConnectState != CurrentPlayerState.HostingMatch)
                    {
                        // A player who is not hosting is shown as connected both in the lobby and
                        // in a room.
                        if (PhotonNetwork.NetworkClientState == ClientState.JoinedLobby || PhotonNetwork.NetworkClientState == ClientState.Joined)
                        {
                            if (ConnectionStatusIcon.color != ConnectedColor)
                            {
                                ConnectionStatusIcon.color = ConnectedColor;
                                LoadingStatusIcon.enabled = false;
                            }
                        }
                        else if (PhotonNetwork.NetworkClientState != ClientState.JoinedLobby && PhotonNetwork.NetworkClientState != ClientState.Joined)
                        {
                            if (ConnectionStatusIcon.color != DisconnectedColor)
                            {
                                ConnectionStatusIcon.color = DisconnectedColor;
                                LoadingStatusIcon.enabled = true;
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the other branches, this one assigns the colour every frame without
                    // comparing first.
                    ConnectionStatusIcon.color = DisconnectedColor;
                    LoadingStatusIcon.enabled = true;
                }
                // Yielding null runs the check again on the next frame.
                yield return null;
            }
        }
    }
}
