/*
 * Handles the home menu's buttons. It stores match options in ModeSelector and GameModeSettings,
 * opens scenes and shared UI panels, and starts AI, online and tournament games through an
 * INetworkGameAdapter. Awake builds the adapter in Init and starts ConfigureNetworkAdapter. That
 * routine waits a second, gives the adapter to NetworkManager, waits for the profile picture,
 * subscribes to network events and loads the main player. StartGame splits by match type. AI
 * matches create a single-player game through BlockchainApi before the adapter is told to play,
 * and online matches create a room.
 */
using Newtonsoft.Json;
using NetworkManagement;
using Photon.Pun;
using PoolGame.UI.Home;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PoolGame.UI
{
    public class HomeMenuController : MonoBehaviour
    {
        /// <summary>
        /// Created in Init; ConfigureNetworkAdapter reads it after its first one-second wait.
        /// </summary>
        INetworkGameAdapter networkGameAdapter;

        [field: Header("Menu Parts")]
        [field: SerializeField]
        public VersusPanel VersusPanel { get; private set; }

        [field: SerializeField]
        public MultiplayerPanel MultiplayerPanel { get; private set; }

        [field: SerializeField]
        public MatchModePanel MatchModePanel { get; private set; }

        [field: SerializeField]
        public WagerPanel WagerPanel { get; private set; }

        [field: SerializeField]
        public MetaHub.UI.Home.MainMenuPanel mainMenuPanel { get; private set; }

        [field: Header("Settings")]
        [field: SerializeField]
        public FilterManager FilterManager { get; private set; }

        [field: Header("Tournament")]
        [field: SerializeField]
        public TournamentStartPanel TournamentStartPanel { get; private set; }

        [field: SerializeField]
        public TournamentInfoPanel TournamentInfoPanel { get; private set; }

        [field: SerializeField]
        public TournamentWaitPanel TournamentWaitPanel { get; private set; }

        [field: SerializeField]
        public TournamentLobbyPanel TournamentLobbyPanel { get; private set; }

        [field: SerializeField]
        public TournamentRosterPanel TournamentRosterPanel { get; private set; }


        /// <summary>
        /// One cached WaitForSeconds, yielded several times, so no new wait object is allocated for
        /// each one-second pause.
        /// </summary>
        private readonly WaitForSeconds second = new(1);

        private void Awake()
        {
            // StartCoroutine runs only up to the first yield, so Init below runs before SetAdapter
            // receives networkGameAdapter.
            StartCoroutine(ConfigureNetworkAdapter());
            Init();
        }

        public IEnumerator ConfigureNetworkAdapter()
        {
            yield return second;
            NetworkManager.network.SetAdapter(networkGameAdapter);
            // Each WaitUntil is polled every frame. The texture is checked only after ProfilePic
            // is non-null. Until both arrive, nothing is subscribed and the main player is not
            // loaded.
            yield return new WaitUntil(() => AccountProfile.instance.ProfilePic != null);
            yield return new WaitUntil(() => AccountProfile.instance.ProfilePic.mainTexture != null);
            // These handlers are added each time this runs and are removed in OnDestroy.
            NetworkManager.OnMainPlayerLoaded += NetworkManager_OnMainPlayerLoaded;
            NetworkManager.network.OnNetwork += NetworkManager_network_OnNetwork;
            // The as cast gives null if mainTexture is not a Texture2D.
            StartCoroutine(NetworkManager.LoadMainPlayer(AccountProfile.instance.ProfilePic.mainTexture as Texture2D));
            yield return second;
            yield return second;
            // After two more seconds, any joined Photon room is left unless the active scene is
            // MetaverseHubBuilding.
            if (SceneManager.GetActiveScene().name != "MetaverseHubBuilding" && PhotonNetwork.CurrentRoom is not null)
                NetworkManager.network.LeftRoom();
        }

        private void NetworkManager_network_OnNetwork(NetworkState state)
        {
            if (state is NetworkState.Connected)
                Debug.Log("Main Player is Connected");
        }

        private void NetworkManager_OnMainPlayerLoaded(PlayerProfile player)
        {
            // Passes 0 as the first argument, where GoToPlayWithAI passes 1. The remaining values
            // come from the loaded profile and AccountProfile.
            networkGameAdapter.OnMainPlayerLoaded(0, AccountProfile.instance.UserData.userName, player.coins, AccountProfile.instance.ProfilePic, player.imageURL, player.prize, player.XP, player.Level, player.CueLevel);
        }

        private void OnDestroy()
        {
            NetworkManager.OnMainPlayerLoaded -= NetworkManager_OnMainPlayerLoaded;
            // The static event is removed directly. The instance event is removed only when
            // NetworkManager.network is set.
            if (NetworkManager.network != null)
                NetworkManager.network.OnNetwork -= NetworkManager_network_OnNetwork;
        }

        public void Init()
        {
            // Network state is reset before a new adapter is built around this controller.
            NetworkManager.network.Resset();
            networkGameAdapter = new PoolGameNetworkAdapter(this);

             // Loading the Home scene clears the saved ActiveGame PlayerPrefs key.
             if (SceneManager.GetActiveScene().name == "Home")
                PlayerPrefs.DeleteKey("ActiveGame");
        }
        // ***************** Home ******************

        public void OpenMetaverse()
        {
            // if the player is not using an nft avatar, simply open up the regular metaverse
            // if they are, check they have a valid avatar, if not open up the wardrobe
            string sceneName;
            if (!AvatarManager.instance.IsNFTAvatarEnabled)
            {
                sceneName = "MetaverseHubBuilding";
            }
            else
            {
                if (AvatarManager.instance.DefaultAvatarExists())
                    sceneName = "MetaverseHubBuilding";
                else
                    sceneName = "AvatarCustomiser";
            }

            StartCoroutine(LoadingPanel.instance.OpenScene(sceneName));
        }
        
        public void OpenWardrobe() 
        { 
            // Either flag opens the customiser scene. Otherwise two children found by path are
            // swapped, and transform.Find returns null if that hierarchy differs, which would
            // throw here.
            if (AvatarManager.instance.IsNFTAvatarEnabled || AvatarManager.instance.PlayerHasHighRollerNFT)
            {
                StartCoroutine(LoadingPanel.instance.OpenScene("AvatarCustomiser"));
            }
            else
            {
                gameObject.transform.Find("MAIN MENU UI/New Main Menu/Wardrobe Panel").gameObject.SetActive(false);
                gameObject.transform.Find("MAIN MENU UI/New Main Menu/Go To Wardrobe").gameObject.SetActive(true);
            }
        }


        public void OpenWallet()
        {
            LinkManager.Instance.OpenWallet();
        }
        
        public void OpenMarketplace()
        {
            LinkManager.Instance.OpenMarketplace();
        }

        // main menu buttons
        public void OpenLeaderboards()
        {
            StartCoroutine(OpenLeaderboardsCO());
        }

        private IEnumerator OpenLeaderboardsCO()
        {
            bool isComplete = false;

            // Get leaderboard data
            yield return StartCoroutine(DatabaseManager.instance.GetAllUserLeaderboardDataCO(result =>
            {
                // Only a true result sets isComplete.
                if (result)
                {
                    isComplete = true;
                }
                else
                {
                    Debug.LogError("Failed to retrieve leaderboard data.");
                }
            }));

            // On a false result isComplete stays false, so this wait never ends and the
            // leaderboard panel is not opened.
            yield return new WaitUntil(() => isComplete);

            // GameObject.Find needs PersistentUI/Canvas to be active, while transform.Find also
            // finds an inactive LeaderboardsPanel beneath it.
            GameObject.Find("PersistentUI/Canvas").transform.Find("LeaderboardsPanel").gameObject.SetActive(true);
        }

        public void OpenQuests()
        {
            GameObject.Find("PersistentUI/Canvas").transform.Find("QuestPanel").gameObject.SetActive(true);
        }

        public void OpenWebsite()
        {
            LinkManager.Instance.OpenWebsite();
        }

        public void OpenDiscord()
        {
            LinkManager.Instance.OpenDiscord();
        }


        public void OpenSettings()
        {
            GameObject.Find("PersistentUI/Canvas").transform.Find("SettingsPage").gameObject.SetActive(true);
        }

        public void GoToPLayWithOpponent()
        {
            networkGameAdapter.OnGoToPLayWithOpponent(NetworkManager.opponentPlayer);
        }

        public void GoToPlayWithOpponentTournament()
        {
            networkGameAdapter.OnGoToPLayWithOpponentTournament(NetworkManager.opponentPlayer);
        }

        public void GoToPlay()
        {
            StartCoroutine(StartGame_Coroutine(1.5f));
            
        }

        private IEnumerator StartGame_Coroutine(float delay)
        {
            // After the delay, the main player is marked Playing for every match type. Only online
            // matches also set up the versus panel and load the scene through Photon.
            yield return new WaitForSeconds(delay);

            if (ModeSelector.MatchType == MatchTypeSelected.online)
                VersusPanel.SetForOnlineGame();

            NetworkManager.mainPlayer.state = PlayerState.Playing;
            if (ModeSelector.MatchType == MatchTypeSelected.online)
                LauncherManager.instance.LoadSceneWithPhoton();
        }

        public void SetGameMode(int number)
        {
            // The int is cast straight to GameModeSelected. A value of 1 applies nine-ball
            // settings, and any other value applies eight-ball settings.
            ModeSelector.GameMode = (GameModeSelected)number;
            if (number == 1)
                ModeSelector.SetNineballMode();
            else
                ModeSelector.SetEightballMode();
        }



        public void SetMatchMode(int match)
        {
            // There is no range check, so an int outside MatchTypeSelected is stored as it is.
            ModeSelector.MatchType = (MatchTypeSelected)match;
        }

        public void SetFrames(int f)
        {
            GameModeSettings.instance.SetFrames(f);
        }

        public void SetShotTimeLimit(int T)
        {
            GameModeSettings.instance.SetShotTimer(T);
        }

        public void SetAim(int a)
        {
            GameModeSettings.instance.SetUsingAim(a);
        }
        // ****************************************

        public void StartGame()
        {
            // Only AI and online match types start anything here; other types leave the menu
            // unchanged.
            if (ModeSelector.MatchType == MatchTypeSelected.AI)
            {
                VersusPanel.OpenPanel();
                VersusPanel.SetVersusPanelForAI();
                GoToPlayWithAI();
            }
            else if (ModeSelector.MatchType == MatchTypeSelected.online)
            {
                VersusPanel.OpenPanel();
                VersusPanel.SetForOnlineGame();
                CreateRoom();
                LauncherManager.instance.HideWagerPanelWhenHosting();
                // Loads the main player again when hosting, using the same profile texture as
                // ConfigureNetworkAdapter.
                StartCoroutine(NetworkManager.LoadMainPlayer(AccountProfile.instance.ProfilePic.mainTexture as Texture2D));
                LauncherManager.instance.canInteractWithTrigger = false;
            }
        }

        public void CreateRoom()
        {
            NetworkManager.network.CreateRoom();
        }

        public async void GoToPlayWithAI()
        {
            string AIPlayerName = "AI Player";
            int cuelevel = 1;
            int xp = 1;
            int level = 1;

            Texture2D AIPlayerPic = null;

            // The AI's coin value copies the main player's prize.
            int AIPlayerCoins = NetworkManager.mainPlayer.prize;
            OpponentManager.Instance.CurrentOpponent.userName = "AI PLAYER";
            OpponentManager.Instance.CurrentOpponentPic.texture = null;
            OpponentManager.Instance.CurrentOpponentImage = null;

            // The blockchain call gets the wager and the active token's contract. "0" and "failed"
            // are the failure values checked below; any other string is kept as the game id.
            string gameId = await BlockchainApi.instance.CreateSPGame(GameModeSettings.instance.WagerAmount, BlockchainApi.instance.ActiveTokenData.contractAddress);

            if (gameId != "0" && gameId != "failed")
            {
                GameModeSettings.instance.CurrentGameId = gameId;
                networkGameAdapter.OnGoToPlayWithAI(1, AIPlayerName, AIPlayerCoins, AIPlayerPic, "", xp, level, cuelevel);
            }
            else
            {
                Debug.Log("Notfound");
                LoadingPanel.instance.OpenPanel();
                LoadingPanel.instance.SetInfoText("Couldn't start match, please restart the game.");
                // On failure the loading panel shows the error, and then lobby state is torn down
                // with QuitLobbyRoom.
                QuitLobbyRoom();
            }
        }

        public void SetHostToTournament()
        {
            VersusPanel.OpenPanel();
            StartCoroutine(NetworkManager.LoadMainPlayer(AccountProfile.instance.ProfilePic.mainTexture as Texture2D));
            ConnecttoLobby();
        }

        public void ConnecttoLobby()
        {
            NetworkManager.network.Connect();
        }

        public void QuitLobbyRoom()
        {
            // Clears spectating and the waiting and started flags around CancelGame, then leaves
            // the room.
            ModeSelector.IsSpectating = false;
            NetworkManager.network.CancelGame();
            NetworkManager.network.WaitingForGame = false;
            NetworkManager.network.OnlineMatchStarted = false;
            NetworkManager.network.LeftRoom();
        }
    }
}
