using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Host
{
    /// <summary>Stands for what reaches the game from outside: tokens arriving in the signed-in player's wallet, and other
    /// players' clients on Photon. A remote player has what its own client's sign-up makes (a Firebase account, a backend
    /// account with its wallet and a session, its profile in Firestore) and, in a room with the local client, answers what
    /// that client sends it as the project's network code (Pun2network, GameManager) does on the other side.</summary>
    public sealed class RemotePlayers : MonoBehaviour
    {
        /// <summary>Pun2network's view: AddNewPhotonview gives it id 1 on every client.</summary>
        const int NetworkView = 1;
        static readonly HttpClient http = new HttpClient();
        static RemotePlayers current;

        sealed class Remote
        {
            public string Name, UserId, Wallet, Token, GameId, Tournament;
            public int Level = 1;
            public Player Player, Opponent;
            /// <summary>The room it is in, and whether it made that room (its master client).</summary>
            public Room Room;
            public bool Hosting;
            public FirebaseFirestore Store;
            public bool Playing;
        }

        readonly Dictionary<string, Remote> remotes = new Dictionary<string, Remote>();
        int handled;

        /// <summary>`receive TOKEN AMOUNT`: the amount of the token arrives in the signed-in player's wallet; `receive COLLECTION
        /// [THUMBNAIL] METADATA`: an NFT of that collection with that metadata (JSON) and thumbnail URL does.</summary>
        public static void Receive(string arg, TextWriter output)
        {
            int json = arg.IndexOf('{');
            var words = (json < 0 ? arg : arg.Substring(0, json)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (json < 0 ? words.Length != 2 : words.Length is 0 or > 2) throw new ArgumentException("expected: receive TOKEN AMOUNT, or receive COLLECTION [THUMBNAIL] METADATA");
            var user = FirebaseManager.Instance ? FirebaseManager.Instance.FirebaseAuth?.CurrentUser : null;
            var account = Game.Backend.FindAccount(user?.UserId) ?? throw new ArgumentException("no player is signed in");
            if (json >= 0)
            {
                var id = Game.Backend.AddNft(account.Wallet, words[0], JObject.Parse(arg.Substring(json)), thumbnail: words.ElementAtOrDefault(1));
                output.WriteLine($"{words[0]} #{id} arrived in {account.Wallet}");
                return;
            }
            Game.Backend.Deposit(account.Wallet, words[0], decimal.Parse(words[1], CultureInfo.InvariantCulture));
            output.WriteLine($"{words[1]} {words[0]} arrived in {account.Wallet}");
        }

        /// <summary>`remote VERB NAME ...`: receive TOKEN AMOUNT, host LEVEL WAGER TOKEN (an 8-ball room the lobby lists),
        /// join (the local player's room), enter TOURNAMENT (its paid entry), stroke AIM POWER (its shot: Stroke), emoji KIND (its
        /// emoji, such as happy), leave (its room, quitting a match it plays, and a tournament it entered).</summary>
        public static void Execute(string arg, TextWriter output)
        {
            var words = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2) throw new ArgumentException("expected: remote VERB NAME ...");
            if (!new[] { "receive", "host", "join", "enter", "stroke", "emoji", "leave" }.Contains(words[0])) throw new ArgumentException($"unknown remote command: {words[0]}");
            if (!current) current = new GameObject("RemotePlayers").AddComponent<RemotePlayers>();
            DontDestroyOnLoad(current.gameObject);
            var remote = current.Get(words[1]);
            var rest = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            switch (words[0])
            {
                case "receive": Game.Backend.Deposit(remote.Wallet, rest[0], decimal.Parse(rest[1], CultureInfo.InvariantCulture)); break;
                case "host": Host(remote, int.Parse(rest[0]), float.Parse(rest[1], CultureInfo.InvariantCulture), rest[2]); break;
                case "join":
                    var room = PhotonNetwork.CurrentRoom ?? throw new ArgumentException("the player is in no room");
                    // In the hub its HubMultiplayerManager names it and its avatar before joining, and spawns its player once in.
                    bool hub = room.Name.StartsWith("HubRoom_");
                    if (hub) remote.Player.SetCustomProperties(new Hashtable { { "Username", remote.Name }, { "AvatarMetadata", "{\"image_url\":\"0\"}" } });
                    PhotonCloud.Join(remote.Player, room);
                    remote.Room = room;
                    if (hub) PhotonCloud.Instantiate(remote.Player, "Player Holder (male)", GameObject.Find("DefaultSpawnPoint").transform.position, Quaternion.identity);
                    break;
                case "enter": Enter(remote, words[2]); break;
                case "stroke": Stroke(remote, float.Parse(rest[0], CultureInfo.InvariantCulture), float.Parse(rest[1], CultureInfo.InvariantCulture)); break;
                case "emoji": Send(remote, "RPCOtherEmoji", rest[0]); break;
                case "leave": Leave(remote); break;
            }
            output.WriteLine($"{remote.Name} ({remote.UserId}): {arg}");
        }

        /// <summary>`start TOURNAMENT`: its organiser starts the tournament, as its start time comes.</summary>
        public static void StartTournament(string tournament, TextWriter output)
        {
            var store = FirebaseFirestore.GetInstance(FirebaseApp.Create(new AppOptions { ProjectId = "organiser" }, "organiser-" + Guid.NewGuid().ToString("N")));
            var cup = Tournaments(store).Collection("Tournaments").Document(tournament);
            if (!EngineLoop.Await(cup.GetSnapshotAsync()).Exists) throw new ArgumentException($"no tournament {tournament}");
            EngineLoop.Await(cup.SetAsync(new Dictionary<string, object> { { "IsTournamentStarted", true } }, SetOptions.MergeAll));
            output.WriteLine($"{tournament} started");
        }

        /// <summary>The remote player's user id (its Photon nickname), for a name used with `remote`.</summary>
        public static string UserIdOf(string name) => current && current.remotes.TryGetValue(name, out var r) ? r.UserId : null;

        /// <summary>Signs the player up as its client does: the Firebase account, the backend account and a session, the
        /// profile documents, and the Photon player its client connects as (nicknamed by its user id).</summary>
        Remote Get(string name)
        {
            if (remotes.TryGetValue(name, out var known)) return known;
            var app = FirebaseApp.Create(new AppOptions { ProjectId = "remote" }, "remote-" + Guid.NewGuid().ToString("N"));
            string email = $"{name}-{Guid.NewGuid().ToString("N").Substring(0, 6)}@remote.example.com", password = "Secret123x";
            var user = EngineLoop.Await(FirebaseAuth.GetAuth(app).CreateUserWithEmailAndPasswordAsync(email, password)).User;
            var remote = new Remote { Name = name, UserId = user.UserId, Store = FirebaseFirestore.GetInstance(app) };
            remote.Wallet = Post("sendtransaction/v1/createdorvemexaccount", new JObject { ["UserID"] = user.UserId, ["userName"] = name }, null);
            remote.Token = (string)JObject.Parse(Post("api/auth/login", new JObject { ["email"] = email, ["password"] = password }, null, "remote-" + name))["token"];
            var profile = remote.Store.Collection("users").Document(user.UserId).Collection("Profile");
            EngineLoop.Await(profile.Document("PlayerData").SetAsync(new Dictionary<string, object> { { "UsingSolriLiaPFP", true } }));
            EngineLoop.Await(profile.Document("PlayerStats").SetAsync(new Dictionary<string, object> { { "PlayerLevel", remote.Level } }));
            remote.Player = PhotonCloud.NewPlayer(user.UserId, new Hashtable { { "IsPlayerReady", false }, { "IsSpectator", false }, { "Opponent", "" } });
            return remotes[name] = remote;
        }

        static string Post(string path, JObject body, string token, string device = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Game.Backend.BaseUrl + path) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };
            if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
            if (device != null) request.Headers.Add("x-device-id", device);
            return http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Its create button (OnCreateRoomButtonClicked): an open, visible 8-ball room in the PvP portal's room
        /// (NeoTokyoRoom), with the properties the lobby lists.</summary>
        static void Host(Remote remote, int level, float wager, string token)
        {
            string[] listed = { "map", "gm", "lvl", "frames", "bet", "shottime", "aim", "cue", "matchstarted", "userid", "matchfinished", "tokenname", "avatarpfpname", "scenename" };
            remote.Hosting = true;
            remote.Room = PhotonCloud.CreateRoom(remote.Player, remote.UserId + UnityEngine.Random.Range(0, 500), new RoomOptions
            {
                IsOpen = true, IsVisible = true, MaxPlayers = 10, CleanupCacheOnLeave = false, EmptyRoomTtl = 10, CustomRoomPropertiesForLobby = listed,
                CustomRoomProperties = new Hashtable {
                    { "map", (int)MatchTypeSelected.online }, { "gm", (int)GameModeSelected.Eight }, { "lvl", level }, { "frames", 1 }, { "bet", wager }, { "shottime", 30 },
                    { "aim", 1 }, { "cue", "Default Cue" }, { "matchstarted", 0 }, { "userid", remote.UserId }, { "matchfinished", 0 }, { "tokenname", token },
                    { "avatarpfpname", "" }, { "scenename", "NeoTokyoRoom" } },
            });
        }

        static DocumentReference Tournaments(FirebaseFirestore store) => store.Collection("dorvemexpool").Document("Tournaments");

        /// <summary>Its paid join (TournamentInfoPanel): the fee to the server, then SubscribeUserToTournament's writes: its id
        /// appended to the tournament's entrants and counted, then its entrant record (its client holds the new count before
        /// that record's snapshot comes, and so do the other clients' lobbies, which count on that snapshot).</summary>
        static void Enter(Remote remote, string tournament)
        {
            var cup = Tournaments(remote.Store).Collection("Tournaments").Document(tournament);
            var data = EngineLoop.Await(cup.GetSnapshotAsync()).ConvertTo<TournamentData>() ?? throw new ArgumentException($"no tournament {tournament}");
            var joined = JObject.Parse(Post("tx/JoinTournament", new JObject
            {
                ["UserID"] = remote.UserId, ["Player"] = remote.Wallet, ["TournamentID"] = data.TournamentID.ToString(),
                ["Amount"] = decimal.Round((decimal)data.EntryFee * 1000000000m).ToString(CultureInfo.InvariantCulture),
            }, remote.Token));
            if (!(bool)joined["result"]) throw new ArgumentException($"{remote.Name} couldn't join {tournament}: {joined["msg"]}");
            remote.Tournament = tournament;
            data.ActiveUsers.Add(remote.UserId);
            EngineLoop.Await(cup.SetAsync(new Dictionary<string, object> { { "ActiveUsers", data.ActiveUsers }, { "ActivePlayers", data.ActivePlayers + 1 } }, SetOptions.MergeAll));
            Entrant(remote, false);
        }

        /// <summary>TournamentManager.SaveUserData: its entrant record, on a match or not.</summary>
        static void Entrant(Remote remote, bool onTheMatch) =>
            EngineLoop.Await(Tournaments(remote.Store).Collection(remote.Tournament).Document(remote.UserId).SetAsync(new TournamentUserData
            {
                UserID = remote.UserId, UserName = remote.Name, UserLevel = remote.Level, UserCueName = "Default Cue", UserCardName = "Default Card", IsOnTheMatch = onTheMatch,
            }));

        /// <summary>Its back button in a match sends the quit (SendQuitEvent) before it leaves the room. An entrant that leaves is
        /// out of the tournament: off the entrants, its record deleted.</summary>
        static void Leave(Remote remote)
        {
            if (remote.Room != null)
            {
                if (remote.Playing) Send(remote, "OnOpponentForceGoHome");
                PhotonCloud.Leave(remote.Player);
            }
            remote.Room = null;
            remote.Hosting = false;
            remote.Opponent = null;
            remote.Playing = false;
            if (remote.Tournament == null) return;
            var cup = Tournaments(remote.Store).Collection("Tournaments").Document(remote.Tournament);
            var data = EngineLoop.Await(cup.GetSnapshotAsync()).ConvertTo<TournamentData>();
            data.ActiveUsers.Remove(remote.UserId);
            EngineLoop.Await(cup.SetAsync(new Dictionary<string, object> { { "ActiveUsers", data.ActiveUsers }, { "ActivePlayers", data.ActivePlayers - 1 } }, SetOptions.MergeAll));
            EngineLoop.Await(Tournaments(remote.Store).Collection(remote.Tournament).Document(remote.UserId).DeleteAsync());
            remote.Tournament = null;
        }

        /// <summary>Its stroke as its ShotController sends it: the cue control (the cue turned AIM degrees on the table, 0 up the top
        /// camera's screen and 90 to its right, level, struck at its centre and pulled back POWER of its full pull, POWER its
        /// force from 0 to 1), then StartSimulate with the shot that its cue ball takes (its table is the player's).</summary>
        static void Stroke(Remote remote, float aim, float power)
        {
            var shot = GameUIController.Instance.gameManager.shotController;
            var physics = shot.physicsManager;
            Send(remote, "OnForceSendCueControl", aim, 0f, Vector2.zero, -power * Scenes.Get<float>(shot, "cueSlidingMaxDisplacement"), power);
            var impulse = new BallPool.Mechanics.Impulse(shot.cueBall.position, power * physics.ballMaxVelocity * physics.ballMass * (Quaternion.Euler(0f, aim, 0f) * Vector3.forward));
            Send(remote, "StartSimulate", NetworkManagement.DataManager.ImpulseToString(impulse));
        }

        static void Send(Remote remote, string method, params object[] args) => PhotonCloud.Rpc(remote.Player, NetworkView, method, args);

        /// <summary>Its player data, as NetworkManager.PlayerToString writes it.</summary>
        static string Data(Remote remote) => new JObject
        {
            ["id"] = remote.UserId, ["userName"] = remote.Name, ["imageURL"] = "", ["imageName"] = "", ["coins"] = 0, ["prize"] = 0,
            ["level"] = remote.Level, ["xp"] = 0, ["cueLevel"] = 1, ["skillPoints"] = 0,
        }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>Each frame: a remote host takes the local player who joined its room as its opponent
        /// and marks its room started (CheckAndAddOpponent, SetMatchFull), and every remote answers the RPCs the local
        /// client sent it since the last frame.</summary>
        void Update()
        {
            foreach (var remote in remotes.Values)
                if (remote.Opponent == null && remote.Hosting && PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom == remote.Room)
                {
                    remote.Opponent = PhotonNetwork.LocalPlayer;
                    Send(remote, "SendCueName", "Default Cue");
                    Send(remote, "SetNewOpponet", PhotonNetwork.LocalPlayer);
                    remote.Room.SetCustomProperties(new Hashtable { { "matchstarted", 1 } }); // SetMatchFull
                }
            if (handled > PhotonCloud.SentRpcs.Count) handled = 0;
            while (handled < PhotonCloud.SentRpcs.Count)
            {
                var rpc = PhotonCloud.SentRpcs[handled++];
                var remote = remotes.Values.FirstOrDefault(r => r.Player == rpc.Target);
                if (remote != null) Answer(remote, rpc.Method, rpc.Args);
            }
        }

        /// <summary>What its Pun2network does with each RPC that asks something of it.</summary>
        static void Answer(Remote remote, string method, object[] args)
        {
            bool master = remote.Hosting;
            switch (method)
            {
                case "SetNewOpponet": // JoinMatch
                    remote.Opponent = PhotonNetwork.LocalPlayer;
                    Send(remote, "SendCueName", "Default Cue");
                    Send(remote, "OnOpponenReadToPlay", Data(remote), false);
                    break;
                case "SetTournamentOpponent": // JoinTournamentMatch
                    remote.Opponent = PhotonNetwork.LocalPlayer;
                    Send(remote, "SendCueName", "Default Cue");
                    Send(remote, "OnTournamentOpponentReadyToPlay", Data(remote));
                    break;
                case "OnOpponenReadToPlay" when master: // CreateMPGame (a wager) or straight on, then its versus panel's OnGoToPLayWithPlayer
                    float wager = (float)remote.Room.CustomProperties["bet"];
                    if (wager > 0f)
                    {
                        var local = Game.Backend.FindAccount(PhotonNetwork.LocalPlayer.NickName);
                        var token = Game.Backend.TokenNamed((string)remote.Room.CustomProperties["tokenname"]);
                        var created = JObject.Parse(Post("sendtransaction/v1/CreateMPGame", new JObject
                        {
                            ["CreatePlayer"] = remote.Wallet, ["JoinPlayer"] = local?.Wallet, ["UserID_Creator"] = remote.UserId, ["UserID_Joiner"] = local?.UserId,
                            ["BetAmounts"] = decimal.Round((decimal)wager * 1000000000000000000m).ToString(CultureInfo.InvariantCulture), ["TokenAddress"] = token.Contract,
                        }, remote.Token));
                        if (!(bool)created["result"]) { Send(remote, "SendTransactionFailed"); break; }
                        remote.GameId = (string)created["GameID"];
                        Send(remote, "SetGameId", remote.GameId);
                    }
                    Send(remote, "OnOpponenReadToPlay", Data(remote), false);
                    break;
                case "OnOpponenReadToPlay": // JoinMPGame: the host breaks
                case "OnTournamentOpponentReadyToPlay" when !master: // JoinTournamentGame
                    Send(remote, "SendWalletAddress", remote.Wallet);
                    Send(remote, "OnOpponenStartToPlay", 0);
                    if (method == "OnTournamentOpponentReadyToPlay") Entrant(remote, true);
                    break;
                case "OnOpponenStartToPlay" when master: // the host loads the table for both, its own too
                    Send(remote, "LoadSceneWithAssetBundle");
                    remote.Playing = true;
                    break;
                case "SetGameId": remote.GameId = (string)args[0]; break;
                case "LoadSceneWithAssetBundle": // its table starts (GameManager.Start)
                    remote.Playing = true;
                    Send(remote, "OnOpponenWaitingForYourTurn");
                    Send(remote, "OnOpponenInGameScene");
                    break;
                case "StartSimulate": // it replays the player's shot; its cue, reset after it, waits for its turn
                    Send(remote, "OnOpponenWaitingForYourTurn");
                    break;
                case "CheckSTtus": Send(remote, "CheckSTtus", 1); break;
                case "RPCReadyUp": Send(remote, "RPCReadyUp", 1); break; // its player readies up too
                case "OnOpponentForceGoHome" when remote.Playing: // the player's back button (SendQuitEvent): it stays, so it wins
                case "GameOverEvent": // its table's match ends the same: the winner's side posts the result (CheckWin)
                    remote.Playing = false;
                    if (remote.GameId != null && (method == "OnOpponentForceGoHome" || BallPool.AightBallPoolPlayer.otherPlayer.isWinner)) Post("sendtransaction/v1/SetMPGameResult", new JObject
                    {
                        ["GameID"] = remote.GameId, ["Type"] = 1, ["UserID"] = remote.UserId, ["WinAddress"] = remote.Wallet, ["ReductionFee"] = "0",
                        ["TokenAddress"] = Game.Backend.TokenNamed((string)remote.Room.CustomProperties["tokenname"]).Contract,
                    }, remote.Token);
                    if (!master) break;
                    remote.Room.SetCustomProperties(new Hashtable { { "matchfinished", 1 } }); // its LeaveRoom: finished, closed, hidden, left
                    remote.Room.IsOpen = false;
                    remote.Room.IsVisible = false;
                    Leave(remote);
                    break;
                case "BootPlayer": PhotonCloud.Leave(remote.Player); remote.Room = null; break;
            }
        }
    }
}
