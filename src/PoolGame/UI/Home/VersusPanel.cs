/*
 * Runs the versus screen that shows the local player's profile beside an opponent's. Init
 * subscribes to the static OpponentManager events, and OnDestroy removes those handlers. Each time
 * the panel is enabled, a coroutine waits for the Photon room and, for the master client, shows
 * the hosting text. When an opponent loads or changes cue, the opponent card is filled and
 * SetLoadingIndicator waits first for the main panel and then for NetworkManager to report the
 * match as started. The back and cancel paths leave the room or lobby and reopen the wager panel.
 */
using NetworkManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Firebase.Auth;
using Firebase.Extensions;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    /// <summary>
    /// Represents the Panel for setting up the Versus page
    /// </summary>
    public class VersusPanel : HomeMenuPanel
    {
        /// <summary>
        /// SetPlayer fills the local profile, and SetOpponent or SetVersusPanelForAI fills the
        /// opposing one.
        /// </summary>
        [SerializeField] MiniProfile playerProfile;
        [SerializeField] MiniProfile opponentProfile;

        [SerializeField] DisplayPopUp playerDisplay;
        [SerializeField] DisplayPopUp opponentDisplay;
        /// <summary>
        /// Serves as the AI opponent's picture and also as a fallback when the opponent's own
        /// picture has no texture.
        /// </summary>
        [SerializeField] Texture aiTexture;
        [SerializeField] Texture defaultCueTexture;
        
        [Header("Parts")]
        [SerializeField] TextMeshProUGUI waitingText;
        [SerializeField] TextMeshProUGUI loadingText;
        [SerializeField] TextMeshProUGUI errorText;
        /// <summary>
        /// Shown only to the host while it waits, and hidden once an opponent arrives or the panel
        /// is disabled.
        /// </summary>
        [SerializeField] TextMeshProUGUI WaitingForOpponentToJoinText;

        [Header("Buttons")]
        [SerializeField] Button cancelHostButton;
        [SerializeField] Button backButton;
        [SerializeField] GameObject mainVersusPanel;

        /// <summary>
        /// When null, SetOpponent reads the opponent from OpponentManager. Otherwise it reads the
        /// lobby entry's profile, stats and images.
        /// </summary>
        public MultiplayerButton selectedLobbyData { private get; set; }
        /// <summary>
        /// These handlers are static events, so they must be removed in OnDestroy or they would
        /// keep calling into a destroyed panel.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // subcribe to opponent stuff
            OpponentManager.OpponentOnLoaded += OpponentManager_OpponentOnLoaded;
            OpponentManager.OpponentCueUpdated += OpponentManager_OpponentCueUpdated;

            backButton.onClick.AddListener(GoBack);
        }

        private void OnDestroy()
        {
            OpponentManager.OpponentOnLoaded -= OpponentManager_OpponentOnLoaded;
            OpponentManager.OpponentCueUpdated -= OpponentManager_OpponentCueUpdated;
        }

        private void OnEnable()
        {
            // Every enable starts a fresh wait, so reopening the panel checks hosting again.
            StartCoroutine(WaitUntilHostJoinedRoom());
        }

        private void OnDisable()
        {
            // Resets the hosting UI and the launcher's hosting flag, so the next opening starts
            // from the waiting state.
            loadingText.gameObject.SetActive(false);
            errorText.text = "";
            WaitingForOpponentToJoinText.gameObject.SetActive(false);
            cancelHostButton.interactable = false;
            LauncherManager.instance.isHostingPvPGame = false;
        }

        IEnumerator WaitUntilHostJoinedRoom()
        {
            // Polls every frame until the client is inside a room, then sets up the hosting text
            // only on the master client.
            yield return new WaitUntil(() => PhotonNetwork.InRoom);
            if (PhotonNetwork.IsMasterClient)
            {
                WaitingForOpponentToJoinText.gameObject.SetActive(true);
                WaitingForOpponentToJoinText.SetText("Hosting game... Press 'ESC' to cancel", true);
                cancelHostButton.interactable = false;
                LauncherManager.instance.isHostingPvPGame = true;
            }
        }

        /// <summary>
        /// Cancels the hosting for PVP games. Closes the panel and opens the Wager panel
        /// </summary>
        public void CancelHostGame(){
            // The room is left before the panel closes, so NetworkManager's game flags are cleared
            // before the wager panel opens.
            LeavePVPRoom();
            ClosePanel();
			LauncherManager.instance.ShowWagerPanel();
        }

        /// <summary>
        /// Leaves the Photon room for PVP games
        /// </summary>
        void LeavePVPRoom(){
            // Clears spectating and the waiting and started flags before leaving, so a later match
            // does not see stale state.
            ModeSelector.IsSpectating = false;
			NetworkManager.network.CancelGame();
			NetworkManager.network.WaitingForGame = false;
			NetworkManager.network.OnlineMatchStarted = false;
			NetworkManager.network.LeftRoom();
        }

        public void SetErrorText(string text)
        {
            // Expects a JSON object with a "message" field. For example, {"message":"Room full"}
            // shows "Room full". JObject.Parse throws if the text is not a JSON object.
            JObject jsonObject = JObject.Parse(text);
            errorText.text = jsonObject["message"].ToString();
        }

        void DisableMovementControl()
        {
            // Despite the method's name, this switches the launcher to UI controls by passing
            // true.
            LauncherManager.instance.ActivateUIControls(true);
        }

        void OpponentManager_OpponentCueUpdated()
        {
            // Reveals the main panel first, because SetLoadingIndicator waits for it to become
            // active.
            mainVersusPanel.SetActive(true);
            WaitingForOpponentToJoinText.gameObject.SetActive(false);
            cancelHostButton.interactable = false;
            DisableMovementControl();

            SetOpponent();
            waitingText.gameObject.SetActive(false);
            opponentDisplay.gameObject.SetActive(true);
            // Each time this event is raised, another indicator coroutine starts.
            StartCoroutine(SetLoadingIndicator());
        }
        void OpponentManager_OpponentCardUpdated()
        {
            SetOpponent();
            waitingText.gameObject.SetActive(false);
            opponentDisplay.gameObject.SetActive(true);
            StartCoroutine(SetLoadingIndicator());
        }

        void OpponentManager_OpponentOnLoaded()
        {
            // Follows the same steps as the cue-update handler, so the screen looks the same
            // whichever event arrives first.
            mainVersusPanel.SetActive(true);
            WaitingForOpponentToJoinText.gameObject.SetActive(false);
            cancelHostButton.interactable = false;
            DisableMovementControl();

            SetOpponent();
            waitingText.gameObject.SetActive(false);
            opponentDisplay.gameObject.SetActive(true);
            StartCoroutine(SetLoadingIndicator());
        }

        IEnumerator SetLoadingIndicator()
        {
            // The first phase waits for the panel to be visible, then shows the sync message. The
            // second phase waits until the online match has started.
            yield return new WaitUntil(()=> mainVersusPanel.activeSelf);
            loadingText.gameObject.SetActive(true);
            loadingText.text = "Setting & Synching Data.\n(This may take a while)";

            yield return new WaitUntil(() => NetworkManager.network.OnlineMatchStarted);
            loadingText.text = "Finished, Loading Game!";
        }

        /// <summary>
        /// Changes the Template given a player profile when the versus page is opened
        /// </summary>
        private void SetPlayer()
        {
            // Takes name, stats and picture from AccountProfile and the cue thumbnail from the
            // inventory's current cue.
            playerDisplay.IncreaseSize();
            playerProfile.SetPlayer(AccountProfile.instance.UserData,
                            AccountProfile.instance.PlayerStats,
                            AccountProfile.instance.ProfilePic.texture,
                            InventoryManager.Instance.CurrentNFTCue.thumbnail);
        }

        /// <summary>
        /// Configures the Versus Panel for AI matches
        /// </summary>
        public void SetVersusPanelForAI()
        {
            // Fills the opponent side straight away with the AI texture, with no wait for opponent
            // events.
            backButton.gameObject.SetActive(true);
            SetPlayer();
            opponentDisplay.IncreaseSize();
            opponentProfile.SetAIPlayer(aiTexture);
        }

        /// <summary>
        /// Configures the Versus Panel for online matches
        /// </summary>
        public void SetForOnlineGame()
        {
            // Fills only the player side. The opponent is set later, when the OpponentManager
            // events fire.
            SetPlayer();
            opponentDisplay.IncreaseSize();
        }

        public void DisableBackButton()
        {
            backButton.gameObject.SetActive(false);
        }

        void GoBack()
        {
            ClosePanel();

            // The wager panel opens only if the multiplayer panel is not already showing, and the
            // lobby room is quit in either case.
            if (!LauncherManager.instance.MultiplayerPanel.isActiveAndEnabled)
            {
                homeMenuController.WagerPanel.OpenPanel();
            }
            homeMenuController.QuitLobbyRoom();

            // Shows the back button again, so a later opening still has it after DisableBackButton
            // hid it.
            backButton.gameObject.SetActive(true);
        }

        void SetOpponent()
        {
            // Uses the AI texture when the opponent's picture carries no texture.
            Texture playerTexture = OpponentManager.Instance.CurrentOpponentPic.texture == null ? aiTexture : OpponentManager.Instance.CurrentOpponentPic.texture;

            // check if we're setting the game up for online play.
            // if selectedLobbyData is null, it means that this is not about a lobby
            if (selectedLobbyData == null)
            {

                // if not, then treat it like the old way
                Texture2D opponentCue = string.IsNullOrEmpty(OpponentManager.Instance.CurrentOpponentCue) ? NFTImageChecker.Instance.GetCueImage("").texture : NFTImageChecker.Instance.GetCueImage(OpponentManager.Instance.CurrentOpponentCue).texture;
                Texture2D opponentCard = string.IsNullOrEmpty(OpponentManager.Instance.CurrentOpponentCard) ? NFTImageChecker.Instance.GetCardImage("").texture : NFTImageChecker.Instance.GetCardImage(OpponentManager.Instance.CurrentOpponentCard).texture;

                // The cue image comes from NFTImageChecker, looked up by the opponent's cue id.
                opponentProfile.SetPlayer(OpponentManager.Instance.CurrentOpponent,
                                OpponentManager.Instance.CurrentOpponentStats,
                                playerTexture,
                                opponentCue);
            }
            else
            {
                // if this is the online scene, use data from the local lobby
                if (selectedLobbyData.PlayerProfile == null) return;
                // If the lobby entry has no profile, the method returns before this line and the
                // opponent card stays as it was. Otherwise the host picture and cue image come
                // from the lobby entry's textures.
                Texture lobbyCueTexture = selectedLobbyData.cueImage.mainTexture; 
                opponentProfile.SetPlayer(selectedLobbyData.PlayerProfile,
                                          selectedLobbyData.PlayerStats,
                                          selectedLobbyData.hostPfp.mainTexture,
                                          lobbyCueTexture);
            }
        }
    }
}
