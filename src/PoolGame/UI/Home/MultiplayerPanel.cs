/*
 * Runs the Photon lobby browser. Opening the panel joins the Photon lobby and marks the player
 * LookingForMatch. Back or Escape leaves the lobby and, if still looking, marks the player
 * PlayerDisconnected. Every fifth frame while in the lobby, the current ping drives the UI. At 100
 * ms or more a warning shows; at 200 ms or more the create button, every room entry under
 * RoomsList and the searching icon are also hidden, and they return once ping drops below 200. The
 * back button stays hidden until the lobby join completes, and the panel closes itself when the
 * network manager raises JoinedRoom.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class MultiplayerPanel : HomeMenuPanel
    {
        [Header("Panels")]
        [SerializeField] VersusPanel versusPanel;
        [SerializeField] GameObject searchingGamesIcon;
        [SerializeField] GameObject errorFrame;
        [SerializeField] TextMeshProUGUI errorMessageText;
        [Header("General Buttons")]
        [SerializeField] Button createButton;
        [SerializeField] Button backButton;

        [Header("Warning Zone")]
        [SerializeField] GameObject warningFrame;
        [SerializeField] TextMeshProUGUI warningMessageText;

        [field: Header("Settings")]
        [field: SerializeField]
        public MultiplayerButton JoinButtonPrefab { get; private set; }
        /// <summary>
        /// Parent of the room entries; SetRoomFromPing shows or hides every direct child of it.
        /// </summary>
        [field: SerializeField]
        public Transform RoomsList { get; private set; }

        /// <summary>
        /// Subscribes in Awake and unsubscribes in OnDestroy, so JoinedRoom closes the panel for
        /// the object's whole lifetime, even while it is hidden.
        /// </summary>
        private void Awake()
        {
            SetButtons();
            NetworkManagement.NetworkManager.network.JoinedRoom += Network_JoinedRoom;
        }
        private void OnEnable()
        {
            StartCoroutine(SetBackButtonAfterJoinedLobby());
        }
        /// <summary>
        /// Resets to the hidden state, so that on the next enable the back button waits for the
        /// lobby join and the create button waits for a ping check. Clearing the text keeps an old
        /// warning from showing.
        /// </summary>
        private void OnDisable()
        {
            backButton.gameObject.SetActive(false);
            createButton.gameObject.SetActive(false);
            warningMessageText.text = string.Empty;
        }
        private void OnDestroy()
        {
            NetworkManagement.NetworkManager.network.JoinedRoom -= Network_JoinedRoom;
        }
        private void Update()
        {
            // Escape does the same as the back button: hide the panel through LauncherManager,
            // then leave the lobby.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                LauncherManager.instance.HideMultiplayerPanel();
                PhotonLeaveLobby();
            }

            // Throttled to every fifth frame, about 12 checks per second at 60 fps, and skipped
            // entirely while not in a lobby.
            if(Time.frameCount % 5 == 0 && PhotonNetwork.InLobby)
            {
                SetWarningFromPing();
                SetCreateButtonFromPing();
                SetRoomFromPing();
            }
        }

        /// <summary>
        /// Clears the previous lobby selection and room filter and enables the UI controls before
        /// joining, so the list starts unfiltered.
        /// </summary>
        public override void OpenPanel()
        {
            base.OpenPanel();
            versusPanel.selectedLobbyData = null;
            LauncherManager.instance.FilterManager.ClearRoomfilter();
            LauncherManager.instance.ActivateUIControls(true);

            PhotonJoinLobby();
        }

        void PhotonJoinLobby()
        {
            Debug.Log("MultiplayerPanel:: Join Photon Lobby START");
            // The guard means reopening while already in the lobby neither calls JoinLobby again
            // nor changes the player state.
            if (!PhotonNetwork.InLobby)
            {
                PhotonNetwork.JoinLobby();
                NetworkManagement.NetworkManager.network.PlayerConnectState = NetworkManagement.CurrentPlayerState.LookingForMatch;
            }

            Debug.Log("MultiplayerPanel:: Join Photon Lobby END");
        }
        private void Network_JoinedRoom()
        {
            ClosePanel();
        }
        /// <summary>
        /// Traced by ping: at 80 ms the frame is hidden and the text cleared; at 150 ms the frame
        /// shows with the lag message; at 250 ms it shows the cannot-create-or-join message. The
        /// early returns stop the clearing step from wiping these messages.
        /// </summary>
        private void SetWarningFromPing()
        {
            int currentPing = PhotonNetwork.GetPing();
            warningFrame.SetActive(currentPing >= 100);

            if (currentPing >= 200)
            {
                warningMessageText.text = "You can't create or join a game because your ping is too high.\n" + "Check your internet connection and make sure you are on the nearest server.";
                return;
            }
            else if (currentPing >= 100)
            {
                warningMessageText.text = "Your current ping is high and may experience lag or lose connection.\n" + "Check your internet connection and make sure you are on the nearest server.";
                return;
            }

            // The text is reset only when it holds something, so it is not reassigned on every
            // check.
            if (!string.IsNullOrEmpty(warningMessageText.text))
            {
                warningMessageText.text = string.Empty;
            }
        }
        /// <summary>
        /// Reads the ping again rather than reusing the warning's value. The isActiveAndEnabled
        /// checks keep SetActive from being called when nothing would change.
        /// </summary>
        private void SetCreateButtonFromPing()
        {
            if (PhotonNetwork.GetPing() >= 200)
            {
                if (createButton.isActiveAndEnabled)
                {
                    createButton.gameObject.SetActive(false);
                }
                return;
            }

            if (!createButton.isActiveAndEnabled)
            {
                createButton.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// At 200 ms or more, every active room entry and the searching icon are hidden. A null
        /// child makes the method return at once, which also skips the icon step.
        /// </summary>
        private void SetRoomFromPing()
        {
            if (PhotonNetwork.GetPing() >= 200)
            {
                for(int i = 0; i < RoomsList.childCount; i++)
                {
                    if (RoomsList.GetChild(i) == null) return;

                    if (RoomsList.GetChild(i).gameObject.activeSelf)
                    {
                        RoomsList.GetChild(i).gameObject.SetActive(false);
                    }
                }

                if (searchingGamesIcon.activeSelf)
                {
                    searchingGamesIcon.SetActive(false);
                }

                return;
            }

            // Below 200 ms, every direct child of RoomsList and the searching icon are set active
            // again.
            for (int i = 0; i < RoomsList.childCount; i++)
            {
                if (RoomsList.GetChild(i) == null) return;

                if (!RoomsList.GetChild(i).gameObject.activeSelf)
                {
                    RoomsList.GetChild(i).gameObject.SetActive(true);
                }
            }

            if (!searchingGamesIcon.activeSelf)
            {
                searchingGamesIcon.SetActive(true);
            }
        }

        /// <summary>
        /// Checks once per frame until the lobby join finishes, then reveals the back button; it is
        /// started from OnEnable.
        /// </summary>
        IEnumerator SetBackButtonAfterJoinedLobby()
        {
            yield return new WaitUntil(() => PhotonNetwork.InLobby);
            backButton.gameObject.SetActive(true);
        }
        private void SetButtons()
        {
            SetBackButton();
            SetCreateButton();
        }

        private void SetBackButton()
        {
            backButton.onClick.AddListener(() => LauncherManager.instance.HideMultiplayerPanel());
            backButton.onClick.AddListener(() => PhotonLeaveLobby());
        }
        /// <summary>
        /// Create opens the wager panel, quits any lobby room through the controller and closes
        /// this panel, in that order.
        /// </summary>
        private void SetCreateButton()
        {
            createButton.onClick.AddListener(() => LauncherManager.instance.ShowWagerPanel());
            createButton.onClick.AddListener(() => homeMenuController.QuitLobbyRoom());
            createButton.onClick.AddListener(() => ClosePanel());
        }
        /// <summary>
        /// Player state is changed only from LookingForMatch, so any other state set elsewhere is
        /// left untouched.
        /// </summary>
        void PhotonLeaveLobby()
        {
            if (PhotonNetwork.InLobby)
            {
                PhotonNetwork.LeaveLobby();
            }
            if (NetworkManagement.NetworkManager.network.PlayerConnectState == NetworkManagement.CurrentPlayerState.LookingForMatch)
            {
                NetworkManagement.NetworkManager.network.PlayerConnectState = NetworkManagement.CurrentPlayerState.PlayerDisconnected;
            }
        }
        /// <summary>
        /// Shows the given message in the error frame; nothing in this class hides that frame
        /// again.
        /// </summary>
        public void OpenErrorPanel(string message)
        {
            errorMessageText.text = message;
            errorFrame.SetActive(true);
        }
    }
}
