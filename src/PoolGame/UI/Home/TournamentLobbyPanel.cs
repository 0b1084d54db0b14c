/*
 * Shows the lobby of the active tournament and keeps its player list live from Firestore.
 * OpenPanel fills the name, a countdown updated every second and the player count. After a
 * three-second wait it starts a listener on the tournament's collection. Each snapshot rebuilds
 * _userDatas and raises OnTournamentLobbyChanged, whose handlers recreate the player rows and
 * refresh the count. ClosePanel and OnDestroy dispose the listener, detach both handlers and stop
 * the timer. Each OpenPanel adds the handlers once and each ClosePanel removes them once, so open
 * and close calls need to pair up.
 */
using Firebase.Firestore;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace PoolGame.UI.Home
{
    public class TournamentLobbyPanel : HomeMenuPanel
    {
        [SerializeField] TournamentLobbyUser lobbyUserPrefab;
        /// <summary>
        /// Firestore listener registration; it is non-null only while a listener is active and is
        /// disposed on close or destroy.
        /// </summary>
        private ListenerRegistration userListener;
        [SerializeField] GameObject context;

        [Header("UI")]
        [SerializeField] TextMeshProUGUI tournamentNameText;
        [SerializeField] TextMeshProUGUI tournamentTimerText;
        [SerializeField] TextMeshProUGUI playerCountText;

        private List<TournamentUserData> _userDatas = new List<TournamentUserData>();
        private List<TournamentLobbyUser> lobbyUserPrefabs = new List<TournamentLobbyUser>();

        /// <summary>
        /// Only the most recently started countdown is kept here, which is the one ClosePanel and
        /// OnDestroy stop.
        /// </summary>
        private Coroutine timerCoroutine;
        private event Action OnTournamentLobbyChanged;

        private void OnDestroy()
        {
            DisposeUserListener();

            OnTournamentLobbyChanged -= RefreshLobyList;
            OnTournamentLobbyChanged -= UpdatePlayerCounter;

            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);

            }
        }
        private void SetTournamentPanel()
        {
            var activeTournament = TournamentManager.instance.GetActiveTournament();
            tournamentNameText.text = activeTournament.TournamentName;
            timerCoroutine = StartCoroutine(SetTimerCO(activeTournament.TournamentTime));
            playerCountText.text = activeTournament.ActivePlayers + "/" + activeTournament.MaxPlayers;
        }
        /// <summary>
        /// Runs until stopped. Each second it subtracts the current Firestore timestamp from the
        /// start time and writes TimeSpan's default format, days.hh:mm:ss with a fraction of a
        /// second when present and a leading minus once the start has passed.
        /// </summary>
        IEnumerator SetTimerCO(Timestamp tournamentStartTime)
        {
            var delay = new WaitForSeconds(1f);
            while (true)
            {
                System.TimeSpan timeSpan;
                var converted = tournamentStartTime.ToDateTime();
                timeSpan = converted.Subtract(Timestamp.GetCurrentTimestamp().ToDateTime());
                tournamentTimerText.text = timeSpan.ToString(); ;
                yield return delay;
            }
        }

        /// <summary>
        /// The listener starts three seconds after the panel opens.
        /// </summary>
        IEnumerator CreateUserListenersCO()
        {
            yield return new WaitForSeconds(3f);
            CreateUserListeners();
        }
        private void CreateUserListeners()
        {
            _userDatas.Clear();


            // The collection is named after the active tournament's name and sits under the
            // "Tournaments" document.
            var collectionReference = FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments").Collection(TournamentManager.instance.GetActiveTournament().TournamentName);
            userListener = collectionReference.Listen(snapshot =>
             {
                 // Each callback carries the whole collection, so the list is rebuilt rather than
                 // patched; documents that convert to null are skipped.
                 _userDatas.Clear();
                 
                 foreach (DocumentSnapshot document in snapshot.Documents)
                 {
                     TournamentUserData user = document.ConvertTo<TournamentUserData>();
                     if (user != null)
                     {
                         _userDatas.Add(user);
                     }
                     Debug.Log("User ID: " + document.Id);
                 }

                 // Raised after every snapshot; with no handlers attached the null check makes
                 // this a no-op.
                 OnTournamentLobbyChanged?.Invoke();
             });
        }
        private void DisposeUserListener()
        {
            userListener?.Dispose();
            userListener = null;
        }

        /// <summary>
        /// Destroys every existing row and then creates one per user under context, passing the
        /// user's 0-based position in the snapshot.
        /// </summary>
        void RefreshLobyList()
        {
            foreach(var tournamentLobbyUser in lobbyUserPrefabs)
            {
                Destroy(tournamentLobbyUser.gameObject);
            }

            lobbyUserPrefabs.Clear();

            for(int i = 0; i < _userDatas.Count;i++)
            {
                var tournamentLobbyUser = Instantiate(lobbyUserPrefab, context.transform);
                tournamentLobbyUser.SetUser(_userDatas[i], i);
                lobbyUserPrefabs.Add(tournamentLobbyUser);
            }
        }
        /// <summary>
        /// The count comes from TournamentManager's active tournament, not from the number of
        /// listener documents.
        /// </summary>
        void UpdatePlayerCounter()
        {
            var activeTournament = TournamentManager.instance.GetActiveTournament();
            playerCountText.text = activeTournament.ActivePlayers + "/" + activeTournament.MaxPlayers;
        }

        public override void OpenPanel()
        {
            base.OpenPanel();
            SetTournamentPanel();
            StartCoroutine(CreateUserListenersCO());

            OnTournamentLobbyChanged += RefreshLobyList;
            OnTournamentLobbyChanged += UpdatePlayerCounter;
        }

        /// <summary>
        /// Undoes what OpenPanel set up: the listener, both event handlers and the countdown.
        /// </summary>
        public override void ClosePanel()
        {
            base.ClosePanel();
            DisposeUserListener();

            OnTournamentLobbyChanged -= RefreshLobyList;
            OnTournamentLobbyChanged -= UpdatePlayerCounter;

            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);

            }
        }
    }
}
