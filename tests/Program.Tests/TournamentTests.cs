using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static Program.Tests.PoolTests;

namespace Program.Tests
{
    public class TournamentTests : TestGame
    {
        const string UI = "Room/PoolUI/", Bob = "bob-uid";
        static DocumentReference Tournaments => FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments");
        static DocumentReference Cup => Tournaments.Collection("Tournaments").Document("Spring Cup");
        static string Ann => AccountProfile.instance.UserData.userid;

        /// <summary>The store is the process's, as the cloud's is: the cup's entrants and pairings of this run go, as the
        /// seed holds none.</summary>
        public override void Dispose()
        {
            if (FirebaseManager.Instance)
                foreach (var name in new[] { "Spring Cup", "Spring Cup Roster" })
                    foreach (var entry in Await(Tournaments.Collection(name).GetSnapshotAsync()).Documents) Await(entry.Reference.DeleteAsync());
            base.Dispose();
        }

        /// <summary>From the start through the hub to the Pool Hall and its Tournament portal: the list, the Spring Cup's details,
        /// and the paid join (entry fee 10 RALVOTIX).</summary>
        void JoinSpringCup(decimal ralvotix)
        {
            SignUpAndLogIn();
            Host.Game.Backend.SetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX", ralvotix);
            EnterHub();
            Play("enter Hub/LauncherManager/Triggers/PoolRoom/PoolRoomTrigger", "key E", "wait 3",
                "enter Room/LauncherManager/Triggers/Pool/PoolTournamentTrigger", "key E", "wait 3",
                $"click {UI}TournamentStartPanel/Content/TournamentButton(Clone)/button", "wait 1", $"click {UI}TournamentInfoPanel/joinButton", "wait 5");
        }

        /// <summary>A remote player's client joining the cup, as SubscribeUserToTournament writes it: its entrant record, then
        /// its id appended to the cup's entrants.</summary>
        static void RemoteEntrant(string id, string name)
        {
            Await(Tournaments.Collection("Spring Cup").Document(id).SetAsync(new TournamentUserData { UserID = id, UserName = name, UserLevel = 4, UserCueName = "Default Cue", UserCardName = "Default Card" }));
            var cup = Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>();
            cup.ActiveUsers.Add(id);
            Await(Cup.SetAsync(new Dictionary<string, object> { { "ActiveUsers", cup.ActiveUsers }, { "ActivePlayers", cup.ActivePlayers + 1 } }, SetOptions.MergeAll));
        }

        [Fact]
        public void AnEntrantPaysTheFeeAndSeesTheLobbyWithTheOthers()
        {
            JoinSpringCup(25m);
            var info = Screen();
            Assert.Contains($"{UI}TournamentInfoPanel/playerCount: 0/8", info);
            Assert.Contains($"{UI}TournamentInfoPanel/win1Reward: <sprite=\"ZALRALIN Icon 1\", index=0> 40", info);
            Assert.Equal(15m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
            Assert.Contains(Ann, Host.Game.Backend.Entrants(7));
            RemoteEntrant(Bob, "bob");
            Play("wait 1");
            var lobby = Screen();
            Assert.Contains($"{UI}TournamentLobbyPanel/tournamentNameText: Spring Cup", lobby);
            var rows = lobby.Split('\n').Where(l => l.Contains("LobbyUser(Clone)/usernameText")).Select(l => l.Substring(l.LastIndexOf(' ') + 1));
            Assert.Equal(new[] { "ann", "bob" }, rows.OrderBy(n => n));
            Assert.Equal(new List<string> { Ann, Bob }, Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>().ActiveUsers);
            Assert.Equal(PlayerTournamentStatus.OnTheLobby, TournamentNetworkManager.Instance.PlayerTournamentStatus);
        }

        /// <summary>When the cup starts, entrants pair by their place in the list: the first (ann) records the pairing and hosts a
        /// hidden room named after herself; bob's client joins it and, told its opponent, sends its player data: the match is
        /// set up under the cup's id. (Bob's side of the table's start is the PvP path past the versus panel.)</summary>
        [Fact]
        public void AtTheStartTheFirstOfAPairHostsTheRoomTheSecondJoins()
        {
            JoinSpringCup(25m);
            PoolTests.Bob();
            RemoteEntrant(Bob, "bob");
            Await(Cup.SetAsync(new Dictionary<string, object> { { "IsTournamentStarted", true } }, SetOptions.MergeAll));
            Play("wait 1");
            Assert.Contains($"{UI}TournamentWaitPanel/Text: Waiting for your opponent", Screen());
            Play("wait 10");
            Assert.True(PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom.Name == Ann && !PhotonNetwork.CurrentRoom.IsVisible, "ann hosts no hidden room of her own");
            var pairing = Await(Tournaments.Collection("Spring Cup Roster").Document(Ann + Bob).GetSnapshotAsync()).ConvertTo<TournamentRosterData>();
            Assert.Equal((Bob, "", false), (pairing.OpponentID, pairing.WinnerID, pairing.IsMatchStarted));

            var bob = PhotonCloud.NewPlayer(Bob);
            PhotonCloud.Join(bob, PhotonNetwork.CurrentRoom);
            Play("wait 3");
            Assert.Contains(PhotonCloud.SentRpcs, r => r.Target == bob && r.Method == "SetTournamentOpponent");
            PhotonCloud.Rpc(bob, View, "OnTournamentOpponentReadyToPlay", BobData);
            Play("wait 3");
            Assert.Equal("bob", OpponentManager.Instance.CurrentOpponent.userName);
            Assert.Equal("7", GameModeSettings.instance.CurrentGameId);
            Assert.True(Await(Tournaments.Collection("Spring Cup").Document(Ann).GetSnapshotAsync()).ConvertTo<TournamentUserData>().IsOnTheMatch);
        }

        /// <summary>Without the fee in the wallet the server refuses the entry: nothing is paid, the player is in no tournament
        /// and the lobby doesn't open.</summary>
        [Fact]
        public void TheEntryIsRefusedWithoutTheFee()
        {
            JoinSpringCup(5m);
            Assert.Equal(5m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
            Assert.DoesNotContain(Ann, Host.Game.Backend.Entrants(7));
            Assert.Equal(PlayerTournamentStatus.NotInTournament, TournamentNetworkManager.Instance.PlayerTournamentStatus);
            Assert.DoesNotContain("TournamentLobbyPanel", Screen());
            Assert.Empty(Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>().ActiveUsers);
        }

        /// <summary>A round's winner (the tournament end panel sets WaitingForNewOpponent, then goes back to the room) sees the
        /// roster: rounds of 8, 4, 2 and 1 matches, each pair of matches feeding the two sides of one in the next round; and is
        /// paired again.</summary>
        [Fact]
        public void ARoundsWinnerBackInTheRoomSeesTheBracketAndIsPairedAgain()
        {
            JoinSpringCup(25m);
            RemoteEntrant(Bob, "bob");
            TournamentNetworkManager.Instance.PlayerTournamentStatus = PlayerTournamentStatus.WaitingForNewOpponent;
            LoadingPanel.instance.StartCoroutine(LoadingPanel.instance.OpenScene("Pool Hall Interior"));
            Play("wait 3");
            var content = GameObject.Find(UI + "TournamentRosterPanel/Content").transform;
            var rounds = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<TournamentRosterHolder>().Content).ToList();
            Assert.Equal(new[] { 8, 4, 2, 1 }, rounds.Select(r => r.childCount));
            var blocks = rounds.SelectMany(r => Enumerable.Range(0, r.childCount).Select(i => r.GetChild(i).GetComponent<TournamentRosterBlock>())).ToList();
            for (int k = 0; k < 7; k++)
            {
                Assert.Same(blocks[8 + k].UserPart, blocks[2 * k].targetBlock);
                Assert.Same(blocks[8 + k].OpponentPart, blocks[2 * k + 1].targetBlock);
            }
            Assert.Null(blocks[14].targetBlock);
            Play("wait 10");
            Assert.Contains(TournamentRosterManager.Instance.RosterDatas, r => r.UserID == Ann && r.OpponentID == Bob);
            Assert.Equal(Ann, PhotonNetwork.CurrentRoom?.Name);
        }
    }
}
