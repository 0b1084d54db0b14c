/*
 * Keeps one scene-surviving copy of the tournament list in sync with Firestore and writes
 * tournament, player and pairing documents back. A snapshot listener rebuilds the shared list on
 * each change and raises TournamentsUpdated; FindTournament picks an entry by name and records its
 * position, which the per-user save methods use to name their collections. AuthManager_LoggedIn
 * must run before any listener is made, since it sets db and builds UserData from the loaded
 * profile and inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Firestore;
using Photon.Pun;
using UnityEngine;

public class TournamentManager : MonoBehaviour
{
    /// <summary>
    /// Raised only after a snapshot has fully rebuilt the list, so handlers see a complete set.
    /// </summary>
    public static Action TournamentsUpdated;
    public static TournamentManager instance;
    FirebaseFirestore db;
    /// <summary>
    /// Tournaments returns this same list, which the listener clears and refills in place.
    /// </summary>
    private List<TournamentData> tournaments = new List<TournamentData>();
    private ListenerRegistration tournamentListener;
    public List<TournamentData> Tournaments => tournaments;
    /// <summary>
    /// Position in tournaments set by FindTournament; -1 when no name matched, and a later snapshot
    /// that reorders or drops documents can make it name a different tournament.
    /// </summary>
    public int ActiveTournamentIndex;
    public TournamentUserData UserData = null;
    
    /// <summary>
    /// A second copy destroys itself before touching instance, so only the first one keeps the
    /// listener and the LoggedOut and AccountLoaded subscriptions.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        // Detached first because DontDestroyOnLoad only acts on root objects.
        transform.parent = null;
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        // Must precede CreateTournamentListeners, which uses the db this assigns.
        AuthManager_LoggedIn();
        // Listens at once; the coroutine started just above replaces this listener once the
        // profile has a user id.
        CreateTournamentListeners();
        AuthManager.LoggedOut += AuthManager_LoggedOut;
        AccountProfile.AccountLoaded += AuthManager_LoggedIn;
    }

    void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so a destroyed duplicate can run
        // this too.
        AuthManager.LoggedOut -= AuthManager_LoggedOut;
        AccountProfile.AccountLoaded -= AuthManager_LoggedIn;
    }

    /// <summary>
    /// The document id is TournamentName, matching how SaveTournament addresses documents by name.
    /// </summary>
    public void CreateTournament(TournamentData tournamentData)
    {
        db.Collection("dorvemexpool").Document("Tournaments").Collection("Tournaments").Document(tournamentData.TournamentName).SetAsync(tournamentData);
    }
    private IEnumerator CreateTournamentListenersCO()
    {
        // Checked every frame; both conditions throw if AccountProfile.instance is null.
        yield return new WaitUntil(() => AccountProfile.instance.UserData != null);
        yield return new WaitUntil(() => AccountProfile.instance.UserData.userid != null);
        CreateTournamentListeners();
    }
    private void CreateTournamentListeners()
    {
        CollectionReference tournamentsRef = db.Collection("dorvemexpool").Document("Tournaments").Collection("Tournaments");

        // Stops the previous listener so rebuilding never leaves two feeding the same list.
        tournamentListener?.Stop();
        tournamentListener =  tournamentsRef.Listen((QuerySnapshot snapshot) => {
            tournaments.Clear();
            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                TournamentData tournament = document.ConvertTo<TournamentData>();
                // Documents that fail conversion or lack a name are dropped, though the log below
                // still prints their id.
                if (tournament != null && !string.IsNullOrEmpty(tournament.TournamentName))
                {
                    tournaments.Add(tournament);
                }
                Debug.Log($"Tournament Name: {document.Id}");
            }
            TournamentsUpdated?.Invoke();
        });
    }
    public TournamentData GetActiveTournament()
    {
        // Throws ArgumentOutOfRangeException while the index is -1 or past the end of the list.
        return Tournaments[ActiveTournamentIndex];
    }
    public TournamentData FindTournament(string name)
    {
        var activeTournament = tournaments.Find(x => x.TournamentName == name);
        // Matches by reference to find the same object; with null nothing matches, since null
        // entries are never added, so the index becomes -1.
        ActiveTournamentIndex = tournaments.FindIndex(x => x == activeTournament);
        return activeTournament;
    }
    public IEnumerator SaveTournament(string name, TournamentData tournamentData)
    {
        DocumentReference _doc = db.Collection("dorvemexpool").Document("Tournaments").Collection("Tournaments").Document(name);
        // MergeAll merges this object into the stored document, keeping fields it does not set.
        yield return _doc.SetAsync(tournamentData, SetOptions.MergeAll);
    }
    public IEnumerator SaveUserData(bool isOnTheMatch)
    {
        // The player collection is named after the active tournament, so FindTournament must have
        // picked one first.
        var _col = db.Collection("dorvemexpool").Document("Tournaments").Collection(GetActiveTournament().TournamentName);
        UserData.IsOnTheMatch = isOnTheMatch;
        yield return _col.Document(UserData.UserID).SetAsync(UserData);
    }
    public IEnumerator SaveUserData(TournamentUserData userData)
    {
        var _col = db.Collection("dorvemexpool").Document("Tournaments").Collection(GetActiveTournament().TournamentName);
        // This overload removes that user's document from the active tournament's player
        // collection; only userData.UserID is used.
        yield return _col.Document(userData.UserID).DeleteAsync();
    }
    public IEnumerator SaveRosterData(TournamentRosterData rosterData)
    {
        // Pairings go in a collection named after the tournament plus " Roster", keyed by the two
        // ids joined: UserID a1 with OpponentID b2 gives a1b2, and the reverse pairing gives b2a1,
        // a separate document.
        var _doc = db.Collection("dorvemexpool").Document("Tournaments").Collection(GetActiveTournament().TournamentName + " Roster").Document(rosterData.UserID + rosterData.OpponentID);
        yield return _doc.SetAsync(rosterData);
    }
    /// <summary>
    /// Stops snapshot updates, so Tournaments stays frozen at its last state until the next
    /// account load.
    /// </summary>
    void AuthManager_LoggedOut()
    {
        tournamentListener.Dispose();
    }
    /// <summary>
    /// Reads profile and inventory directly, so AccountProfile and InventoryManager must already
    /// hold a user and the current chip and cue; it runs again on each account load after a login.
    /// </summary>
    void AuthManager_LoggedIn()
    {
        db = FirebaseManager.Instance.FirebaseDb;
        StartCoroutine(CreateTournamentListenersCO());
        // A fresh object per load keeps the previous account's values from carrying over;
        // TournamentLevel restarts at 0.
        UserData = new TournamentUserData();
        UserData.IsOnTheMatch = false;
        UserData.UserID = AccountProfile.instance.UserData.userid;
        UserData.UserName = AccountProfile.instance.UserData.userName;
        UserData.UserLevel = AccountProfile.instance.PlayerStats.PlayerLevel;
        // Throws if CurrentNFTChip or CurrentNFTCue is null.
        UserData.UserCardName =  InventoryManager.Instance.CurrentNFTChip.title;
        UserData.UserCueName = InventoryManager.Instance.CurrentNFTCue.title;
        UserData.TournamentLevel = 0;
    }
}
