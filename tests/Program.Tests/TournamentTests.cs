using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TournamentTests : TestGame
    {
        const string UI = "Room/PoolUI/", Bob = "bob-uid";
        static DocumentReference Tournaments => FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments");
        static DocumentReference Cup => Tournaments.Collection("Tournaments").Document("Spring Cup");
        static string Ann => AccountProfile.instance.UserData.userid;

        static T Await<T>(System.Threading.Tasks.Task<T> task) { Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10), "the call didn't end"); return task.Result; }

        /// <summary>From the start through the hub to the Pool Hall and its Tournament portal: the list, the Spring Cup's details,
        /// and the paid join (entry fee 10 RALVOTIX).</summary>
        void JoinSpringCup(decimal ralvotix)
        {
            SignUpAndLogIn();
            Host.Game.Backend.SetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX", ralvotix);
            Play("click UI/MainCanvas/HomeMenu/MetaverseButton");
            Assert.True(EngineLoop.RunUntil(() => HubMultiplayerManager.playerSpawned, 10), "the hub player didn't spawn");
            Play("wait 1", "enter Hub/LauncherManager/Triggers/PoolRoom/PoolRoomTrigger", "key E", "wait 3",
                "enter Room/LauncherManager/Triggers/Pool/PoolTournamentTrigger", "key E", "wait 3",
                $"click {UI}TournamentStartPanel/Content/TournamentButton(Clone)/button", "wait 1", $"click {UI}TournamentInfoPanel/joinButton", "wait 5");
        }

        /// <summary>A remote player's client joining the cup, as SubscribeUserToTournament writes it: its entrant record, then
        /// its id appended to the cup's entrants.</summary>
        static void RemoteEntrant(string id, string name)
        {
            Await(Tournaments.Collection("Spring Cup").Document(id).SetAsync(new TournamentUserData { UserID = id, UserName = name, UserLevel = 4, UserCueName = "Default Cue", UserCardName = "Default Card" }).ContinueWith(t => 0));
            var cup = Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>();
            cup.ActiveUsers.Add(id);
            Await(Cup.SetAsync(new Dictionary<string, object> { { "ActiveUsers", cup.ActiveUsers }, { "ActivePlayers", cup.ActivePlayers + 1 } }, SetOptions.MergeAll).ContinueWith(t => 0));
        }

        [Fact]
        public void AnEntrantPaysTheFeeAndSeesTheLobbyWithTheOthers()
        {
            JoinSpringCup(25m);
            var info = Screen();
            Assert.Contains($"{UI}TournamentInfoPanel/playerCount: 0/8", info);
            Assert.Contains($"{UI}TournamentInfoPanel/win1Reward: <sprite=\"ZALRALIN Icon 1\", index=0> 40", info);
            Assert.Equal(15m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
            Assert.Equal(new[] { Ann }, Host.Game.Backend.Entrants(7));
            RemoteEntrant(Bob, "bob");
            Play("wait 1");
            var lobby = Screen();
            Assert.Contains($"{UI}TournamentLobbyPanel/tournamentNameText: Spring Cup", lobby);
            var rows = lobby.Split('\n').Where(l => l.Contains("LobbyUser(Clone)/usernameText")).ToList();
            Assert.Equal(2, rows.Count);
            Assert.Contains(rows, r => r.EndsWith(": ann"));
            Assert.Contains(rows, r => r.EndsWith(": bob"));
            Assert.Equal(new List<string> { Ann, Bob }, Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>().ActiveUsers);
            Assert.Equal(PlayerTournamentStatus.OnTheLobby, TournamentNetworkManager.Instance.PlayerTournamentStatus);
        }
    }
}
