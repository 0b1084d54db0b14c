/*
 * A persistent singleton that moves the local player through a tournament: entry, waiting, pairing
 * with an opponent and reaching a shared Photon room. Matching starts when TournamentManager
 * reports the tournament started. After a scene load while WaitingForNewOpponent, it also starts
 * when a Firestore listener sees no entrant still in a match. MatchWithPlayerCO then reconnects to
 * Photon and pairs by position in ActiveUsers. It sets IsReadyToStartTournament once the room step
 * is done.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Firestore;
using Photon.Pun;
using Photon.Realtime;
using PoolGame.Photon.Tournament;
using PoolGame.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TournamentNetworkManager : MonoBehaviourPunCallbacks
{
    private static TournamentNetworkManager instance;
    public static TournamentNetworkManager Instance => instance;

    /// <summary>
    /// Read by CreateTournamentRoom; NotInTournament silences its callbacks and
    /// OnTournamentsUpdated here.
    /// </summary>
    public PlayerTournamentStatus PlayerTournamentStatus;

    [field: SerializeField] public CreateTournamentRoom CreateTournamentRoom { get; private set; }
    [field: SerializeField] public JoinTournament JoinTournamentRoom { get; private set; }
    public string OpponentID;

    private ListenerRegistration userListener;
    private List<TournamentUserData> userDatas = new();
    public bool IsReadyToStartTournament;

    private void Awake()
    {
        SetInstance();
        // The object survives scene loads, so this handler runs on every later load.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        TournamentManager.TournamentsUpdated += OnTournamentsUpdated;
    }

    /// <summary>
    /// After a load while waiting for a new opponent, this reopens the roster, saves user data and
    /// starts watching the tournament's entrants.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (PlayerTournamentStatus == PlayerTournamentStatus.WaitingForNewOpponent)
        {
            UIController.Instance.HomeMenuController.TournamentRosterPanel.OpenPanel();
            StartCoroutine(TournamentManager.instance.SaveUserData(false));
            CreateUserListeners();
        }
    }

    private void OnTournamentsUpdated()
    {
        if (instance.PlayerTournamentStatus == PlayerTournamentStatus.NotInTournament)
            return;

        // Matching runs once, and the handler unsubscribes itself so later updates cannot start
        // another match.
        if (TournamentManager.instance.GetActiveTournament().IsTournamentStarted)
        {
            MatchWithPlayer();
            Debug.Log("Tournament Started");
            TournamentManager.TournamentsUpdated -= OnTournamentsUpdated;
        }
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {

        Debug.LogError("Scene0 " + arg0.ToString() + "Scene1 " + arg1.ToString());
        if (PlayerTournamentStatus == PlayerTournamentStatus.WaitingForNewOpponent)
        {
            UIController.Instance.HomeMenuController.TournamentRosterPanel.OpenPanel();
            StartCoroutine(TournamentManager.instance.SaveUserData(false));
            CreateUserListeners();
        }
    }

    private void SetInstance()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // The object is detached from its parent because DontDestroyOnLoad only works on root
        // objects.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Each snapshot rebuilds userDatas from scratch. The first snapshot in which no user has
    /// IsOnTheMatch set stops the listener and starts matching.
    /// </summary>
    private void CreateUserListeners()
    {
        userDatas.Clear();
        var tournamentRef = FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments");
        var activeTournament = TournamentManager.instance.GetActiveTournament().TournamentName;
        var tournamentUserCollection = tournamentRef.Collection(activeTournament);

        // Stopping the earlier listener keeps repeated calls from stacking listeners on the same
        // collection.
        userListener?.Stop();
        userListener = tournamentUserCollection.Listen(snapshot =>
        {
            userDatas.Clear();
            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                var activePlayer = document.ConvertTo<TournamentUserData>();

                if (activePlayer != null)
                    userDatas.Add(activePlayer);

                Debug.Log($"User ID: {document.Id}");
            }
            if (IsAllUsersReady())
            {
                userListener?.Stop();
                userListener = null;
                MatchWithPlayer();
            }
        });
    }

    /// <summary>
    /// An empty collection counts as ready, because the loop finds nothing to reject.
    /// </summary>
    private bool IsAllUsersReady()
    {
        for (int i = 0; i < userDatas.Count; i++)
        {
            if (userDatas[i].IsOnTheMatch == true)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Appends the local id and raises the count before saving; a repeated call adds the id a
    /// second time.
    /// </summary>
    public void SubscribeUserToTournament(string tournamentName)
    {
        var tournamentData = TournamentManager.instance.FindTournament(tournamentName);
        StartCoroutine(TournamentManager.instance.SaveUserData(false));
        tournamentData.ActiveUsers.Add(AccountProfile.instance.UserData.userid);
        tournamentData.ActivePlayers++;
        StartCoroutine(TournamentManager.instance.SaveTournament(tournamentName, tournamentData));
    }

    public void UnsubscribeUserToTournament(string roomName)
    {
        var tournamentData = TournamentManager.instance.FindTournament(roomName);

        // Remove drops only the first matching id, and ActivePlayers is decremented even when the
        // id was absent.
        tournamentData.ActiveUsers.Remove(AccountProfile.instance.UserData.userid);
        tournamentData.ActivePlayers--;
        StartCoroutine(TournamentManager.instance.SaveTournament(roomName, tournamentData));
    }

    private int FindPlayerIndex(TournamentData tournamentData)
    {
        // Returns -1 when the local user is not in ActiveUsers.
        var index = tournamentData.ActiveUsers.FindIndex(0, tournamentData.ActiveUsers.Count, x => x == AccountProfile.instance.UserData.userid);
        Debug.Log("Player Index: " + index);
        return index;
    }

    public void MatchWithPlayer()
    {
        // The status changes before the coroutine starts, so CreateTournamentRoom's callbacks stay
        // active for the coming room.
        PlayerTournamentStatus = PlayerTournamentStatus.WaitingForMatch;
        StartCoroutine(MatchWithPlayerCO());
    }

    private IEnumerator MatchWithPlayerCO()
    {
        UIController.Instance.HomeMenuController.TournamentWaitPanel.OpenPanel();

        // Leaves the room, then disconnects and reconnects, waiting until the client is
        // disconnected and then until it is connected and ready for matchmaking.
        PhotonNetwork.LeaveRoom(true);
        NetworkManagement.NetworkManager.network.LeftRoom();
        // Set before reconnecting, so clients in the same room follow the master client's scene
        // loads.
        PhotonNetwork.AutomaticallySyncScene = true;
        PhotonNetwork.Disconnect();
        yield return new WaitUntil(() => !PhotonNetwork.IsConnected);
        PhotonNetwork.ConnectUsingSettings();
        yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);
        var activeTournament = TournamentManager.instance.GetActiveTournament();
        var playerIndex = FindPlayerIndex(activeTournament);

        // Pairs by adjacent index: 0 plays 1, 2 plays 3. The even player creates the room and the
        // odd one joins it. With an odd number of entrants, the last one has no opponent ("") and
        // creates its room all the same.
        if (playerIndex % 2 == 0)
        {
            // For example, with four users index 2 plays ActiveUsers[3]. With three users, index 3
            // is past the end, so the opponent is empty.
            var opponentID = playerIndex + 1 < activeTournament.ActiveUsers.Count ? activeTournament.ActiveUsers[playerIndex + 1] : "";
            OpponentID = opponentID;
            // Only the room-creating player writes roster data.
            SetRosterData(opponentID);
            CreateTournamentRoom.CreateRoom();

        }
        else
        {
            // For example, index 3 plays ActiveUsers[2]. It joins the room named after that user's
            // id, which CreateRoom uses as the room name.
            var opponentID = activeTournament.ActiveUsers[playerIndex - 1];
            OpponentID = opponentID;
            // The join fails while the even player's room does not exist yet, so it is tried again
            // every 2 s until the player is in the room.
            while (!PhotonNetwork.InRoom)
            {
                yield return new WaitForSeconds(2f);
                JoinTournamentRoom.JointTournamentRoom(opponentID);
                // Waits for the join attempt to finish before checking InRoom again.
                yield return new WaitWhile(() => PhotonNetwork.NetworkClientState == ClientState.Joining);
            }

        }

        // The ready flag is set one second after the create call or the successful join. No step
        // here waits for the creator's room to fill.
        yield return new WaitForSeconds(1f);
        IsReadyToStartTournament = true;
    }

    private void SetRosterData(string opponentID)
    {
        // Builds a roster entry from TournamentManager's user data, with no winner and the match
        // not started, and saves it in a coroutine.
        var rosterData = new TournamentRosterData();

        rosterData.TournamentLevel = TournamentManager.instance.UserData.TournamentLevel;
        rosterData.UserID = TournamentManager.instance.UserData.UserID;
        rosterData.OpponentID = opponentID;
        rosterData.IsMatchStarted = false;
        rosterData.WinnerID = "";
        StartCoroutine(TournamentManager.instance.SaveRosterData(rosterData));
    }
}
