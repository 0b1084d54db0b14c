/*
 * Mirrors two Firestore collections for the active tournament into in-memory lists. One collection
 * is named after the tournament and holds users; the other adds " Roster" to that name. Enabling
 * sets the static Instance and registers both snapshot listeners, and disabling disposes them.
 * Each snapshot clears its list and refills it with every document that converts, so readers see
 * the full current set rather than changes.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using UnityEngine;

public class TournamentRosterManager : MonoBehaviour
{
    private static TournamentRosterManager _instance;
    public static TournamentRosterManager Instance => _instance;

    //LISTENERS
    private ListenerRegistration userListener;
    private ListenerRegistration rosterListener;

    //PROPERTIES
    public List<TournamentUserData> UserDatas => _userDatas;
    public List<TournamentRosterData> RosterDatas => _rosterDatas;

    //DATA
    private List<TournamentUserData> _userDatas = new List<TournamentUserData>();
    private List<TournamentRosterData> _rosterDatas = new List<TournamentRosterData>();

    private void OnEnable()
    {
        _instance = this;
        CreateUserListeners();
        CreateRosterListener();
    }

    private void OnDisable()
    {
        DisposeListeners();
    }

    // Users
    private void CreateUserListeners()
    {
        // Cleared before listening; the roster list keeps its old contents until its own first
        // snapshot arrives.
        _userDatas.Clear();

        // The path is dorvemexpool, then Tournaments, then the tournament name, so an active
        // tournament must exist when this object is enabled.
        CollectionReference userCollectionRef = FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments").Collection(TournamentManager.instance.GetActiveTournament().TournamentName);
        userListener = userCollectionRef.Listen(snapshot =>
        {
            _userDatas.Clear();

            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                // Documents that convert to null are skipped, but their IDs are still logged.
                TournamentUserData data = document.ConvertTo<TournamentUserData>();

                if (data != null)
                {
                    _userDatas.Add(data);
                }

                Debug.Log("User ID: " + document.Id);
            }
        });
    }

    // Roster members
    private void CreateRosterListener()
    {
        CollectionReference rosterCollectionRef = FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments").Collection($"{TournamentManager.instance.GetActiveTournament().TournamentName} Roster");
        rosterListener = rosterCollectionRef.Listen(snapshot =>
        {
            _rosterDatas.Clear();

            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                TournamentRosterData data = document.ConvertTo<TournamentRosterData>();
                if (data != null)
                {
                    _rosterDatas.Add(data);
                }

                Debug.Log("Roster id: " + document.Id);
            }
        });
    }

    private void DisposeListeners()
    {
        userListener.Dispose();
        rosterListener.Dispose();
    }
}
