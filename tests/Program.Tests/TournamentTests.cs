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
        const string UI = "Room/PoolUI/";
        static DocumentReference Tournaments => FirebaseManager.Instance.FirebaseDb.Collection("dorvemexpool").Document("Tournaments");
        static DocumentReference Cup => Tournaments.Collection("Tournaments").Document("Spring Cup");
        static string Ann => AccountProfile.instance.UserData.userid;

        /// <summary>From the start: the fee's tokens arrive in the wallet, then through the hub to the Pool Hall and its
        /// Tournament portal: the list, the Spring Cup's details, and the paid join (entry fee 10 RALVOTIX).</summary>
        void JoinSpringCup(decimal ralvotix)
        {
            SignUpAndLogIn();
            Play($"receive RALVOTIX {ralvotix}");
            EnterHub();
            Play("enter Hub/LauncherManager/Triggers/PoolRoom/PoolRoomTrigger", "key E", "wait 3",
                "enter Room/LauncherManager/Triggers/Pool/PoolTournamentTrigger", "key E", "wait 3",
                $"click {UI}TournamentStartPanel/Content/TournamentButton(Clone)/button", "wait 1", $"click {UI}TournamentInfoPanel/joinButton", "wait 5");
        }

        /// <summary>Remote players join the cup from their clients, each paying the fee that arrived in its wallet.</summary>
        void RemoteEntrants(params string[] names)
        {
            foreach (var name in names) Play($"remote receive {name} RALVOTIX 10", $"remote enter {name} Spring Cup");
            Play("wait 1");
        }

        static string Id(string name) => Host.RemotePlayers.UserIdOf(name);


        [Fact]
        public void AnEntrantPaysTheFeeAndSeesTheLobbyWithTheOthers()
        {
            JoinSpringCup(25m);
            var info = Screen();
            Assert.Contains($"{UI}TournamentInfoPanel/playerCount: 0/8", info);
            Assert.Contains($"{UI}TournamentInfoPanel/win1Reward: <sprite=\"ZALRALIN Icon 1\", index=0> 40", info);
            Assert.Equal(15m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
            Assert.Contains(Ann, Host.Game.Backend.Entrants(7));
            RemoteEntrants("bob");
            var lobby = Screen();
            Assert.Contains($"{UI}TournamentLobbyPanel/tournamentNameText: Spring Cup", lobby);
            var rows = lobby.Split('\n').Where(l => l.Contains("LobbyUser(Clone)/usernameText")).Select(l => l.Substring(l.LastIndexOf(' ') + 1));
            Assert.Equal(new[] { "ann", "bob" }, rows.OrderBy(n => n));
            Assert.Equal(new List<string> { Ann, Id("bob") }, Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>().ActiveUsers);
            Assert.Equal(PlayerTournamentStatus.OnTheLobby, TournamentNetworkManager.Instance.PlayerTournamentStatus);
            // ann goes home and logs out: the tournament list stays as it was through bob's leave. On the same machine dan signs
            // up: the tournaments' record of the player is his, and the list follows again.
            var (email, ann) = (NewEmail(), Ann);
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3", "click UI/MainCanvas/HomeMenu/ProfileButton",
                "click UI/MainCanvas/HomeMenu/ProfilePanel/MainPanel/LogOutButton", "wait 1", "remote leave bob", "wait 1");
            Assert.Equal(new List<string> { ann, Id("bob") }, TournamentManager.instance.Tournaments.Find(t => t.TournamentName == "Spring Cup").ActiveUsers);
            Play("click AuthManager/LogInScreen/SignUpButton", $"type AuthManager/SignUpScreen/Email {email}", "type AuthManager/SignUpScreen/UserName dan",
                "type AuthManager/SignUpScreen/Password Secret123x", "type AuthManager/SignUpScreen/ConfirmPassword Secret123x", "click AuthManager/SignUpScreen/LegalAgeToggle",
                "click AuthManager/SignUpScreen/CreateAccountButton", "wait 5", $"confirm {email}", $"type AuthManager/SignInScreen/Email {email}",
                "type AuthManager/SignInScreen/Password Secret123x", "click AuthManager/SignInScreen/LoginButton");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance.IsInit, 30), "dan's profile didn't load");
            Play("wait 1");
            Assert.Equal((AccountProfile.instance.UserData.userid, "dan"), (TournamentManager.instance.UserData.UserID, TournamentManager.instance.UserData.UserName));
            Assert.Equal(new List<string> { ann }, TournamentManager.instance.Tournaments.Find(t => t.TournamentName == "Spring Cup").ActiveUsers);
        }

        /// <summary>When the cup starts, entrants pair by their place in the list: the first (ann) records the pairing and hosts a
        /// hidden room named after herself; bob's client joins it and, told its opponent, sends its player data: the match is
        /// set up under the cup's id and the table loads. A slow network delays her hosting until she is connected again.</summary>
        [Fact]
        public void AtTheStartTheFirstOfAPairHostsTheRoomTheSecondJoins()
        {
            JoinSpringCup(25m);
            RemoteEntrants("bob");
            Play("start Spring Cup");
            PhotonNetwork.IsMessageQueueRunning = false; // a slow network: the server's answers come 10 s late
            Play("wait 1");
            Assert.Contains($"{UI}TournamentWaitPanel/Text: Waiting for your opponent", Screen());
            Play("wait 10");
            PhotonNetwork.IsMessageQueueRunning = true;
            Play("wait 1");
            Assert.True(PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom.Name == Ann && !PhotonNetwork.CurrentRoom.IsVisible, "ann hosts no hidden room of her own");
            var pairing = Await(Tournaments.Collection("Spring Cup Roster").Document(Ann + Id("bob")).GetSnapshotAsync()).ConvertTo<TournamentRosterData>();
            Assert.Equal((Id("bob"), "", false), (pairing.OpponentID, pairing.WinnerID, pairing.IsMatchStarted));

            Play("remote join bob", "wait 3");
            Assert.Equal("bob", OpponentManager.Instance.CurrentOpponent.userName);
            Assert.Equal("7", GameModeSettings.instance.CurrentGameId);
            Assert.True(Await(Tournaments.Collection("Spring Cup").Document(Ann).GetSnapshotAsync()).ConvertTo<TournamentUserData>().IsOnTheMatch);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<GameManager>(), 15), "the table didn't load");
        }

        /// <summary>Without the fee in the wallet the server refuses the entry: nothing is paid, the player is in no tournament
        /// and the lobby doesn't open. Once in, alone at the start, she has no opponent and hosts her room all the same.</summary>
        [Fact]
        public void TheEntryIsRefusedWithoutTheFee()
        {
            JoinSpringCup(5m);
            Assert.Equal(5m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
            Assert.DoesNotContain(Ann, Host.Game.Backend.Entrants(7));
            Assert.Equal(PlayerTournamentStatus.NotInTournament, TournamentNetworkManager.Instance.PlayerTournamentStatus);
            Assert.DoesNotContain("TournamentLobbyPanel", Screen());
            Assert.Empty(Await(Cup.GetSnapshotAsync()).ConvertTo<TournamentData>().ActiveUsers);
            // Once the fee has arrived, the same panel's join button takes the entry.
            Play("receive RALVOTIX 10", $"click {UI}TournamentInfoPanel/joinButton", "wait 5");
            Assert.Contains(Ann, Host.Game.Backend.Entrants(7));
            // Started with her alone, she has no opponent and hosts her room all the same.
            Play("start Spring Cup", "wait 10");
            Assert.True(PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.Name == Ann, "the unpaired entrant hosts no room");
        }

        /// <summary>Four entrants, counted in the lobby: ann plays bob, carl plays dave. Both play the frame with real strokes
        /// (PoolTests'): ann wins the round on the black, the server records it under the cup's id, and her tournament end panel
        /// shows; its Continue takes her back to the room, the results' overlay closed, and the roster, rounds of 8, 4, 2 and 1
        /// matches, each pair of matches feeding the two sides of one in the next round. Once bob, dismissed, is out, ann is
        /// paired with carl and hosts the next round; dave's leave (carl's win) then leaves her room as it is; carl joins it, and
        /// its pool table loads.</summary>
        [Fact]
        public void ARoundPlayedToItsEndPanelSendsTheWinnerToTheRosterAndTheNextRound()
        {
            JoinSpringCup(25m);
            RemoteEntrants("bob", "carl", "dave");
            Assert.Contains($"{UI}TournamentLobbyPanel/playerCountText: 4/8", Screen());
            Play("start Spring Cup");
            Play("wait 11", "remote join bob");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<GameManager>() && Object.FindObjectOfType<GameManager>().shotController.enabled, 20), "the table didn't load");
            Play("wait 3");
            var pool = new PoolTests();
            pool.Stroke(aim: 2);
            pool.PlayTheFrame("bob");
            Assert.True(RunUntilReal(() => Host.Game.Backend.RoundWinners(7).Count > 0), "no result was sent");
            Play("wait 1");
            var end = Screen();
            Assert.Contains("UI/MainCanvas/TournamentEndGamePanel/titleText: You won the round", end);
            Assert.Contains("UI/MainCanvas/TournamentEndGamePanel/entryFeeText: 10", end);
            Assert.Equal(new[] { Host.Game.Backend.FindAccount(Ann).Wallet }, Host.Game.Backend.RoundWinners(7));

            Play("click UI/MainCanvas/TournamentEndGamePanel/continueButton", "wait 3");
            Assert.Equal("Pool Hall Interior", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("Loading results", Screen());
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
            // Closed and opened again, the roster keeps its one bracket.
            var roster = PoolGame.UI.UIController.Instance.HomeMenuController.TournamentRosterPanel;
            roster.ClosePanel();
            roster.OpenPanel();
            Assert.Equal(4, content.childCount);

            Play("remote leave bob", "wait 11");
            Assert.Contains(TournamentRosterManager.Instance.RosterDatas, r => r.UserID == Ann && r.OpponentID == Id("carl"));
            Assert.Equal(Ann, PhotonNetwork.CurrentRoom?.Name);
            Play("remote leave dave", "wait 1");
            Assert.True(PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.Name == Ann, "ann left her room to pair again");
            Play("remote join carl", "wait 3");
            Assert.Equal("carl", OpponentManager.Instance.CurrentOpponent.userName);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<GameManager>(), 15), "the next round's table didn't load");
        }
    }
}
