// Stand-in for the game's backend servers ({API} and {TX} of BlockchainData, the transaction server of StakingIntegrate/NftIntegrate, the 1kin API, the Neo holder check): one plain HTTP server on 127.0.0.1 holding accounts, sessions, balances, NFTs, games and uploads, kept in a JSON file: only what src/ calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    /// <summary>A token the wallets hold; balances lists them in this order (the profile reads entries 0, 1, 2 and 4).</summary>
    public sealed class Token
    {
        public string Name;
        public string Contract;
        public decimal PriceUsd;
    }

    /// <summary>An NFT collection; getCollections lists them in this order (callers index entries 3, 4 and 5).</summary>
    public sealed class Collection
    {
        public string Name;
        public string Address;
        /// <summary>Avatars minted with is_default true go to the RALVOTIX_AVATARS collection that has this set.</summary>
        public bool DefaultAvatars;
    }

    /// <summary>An account made by CreateDorvemexAccount, keyed by the Firebase user id.</summary>
    public sealed class Account
    {
        public string UserId, UserName, BirthDay, Wallet;
        public bool Disabled;
    }

    /// <summary>A login: the bearer token handed to one device of one account.</summary>
    public sealed class Session
    {
        public string Token, UserId, DeviceId, DeviceName;
        public DateTime LastHeartbeat;
    }

    public sealed class Nft
    {
        public string Id, CollectionAddress, Owner, Name, Description, Thumbnail, TokenUri;
        /// <summary>The metadata json as the minter sent it.</summary>
        public string Metadata;
        public bool IsDefault, Sellable;
    }

    /// <summary>A wagered game: the wager is taken from each player at creation and the payout credited when it is settled.</summary>
    public sealed class Game
    {
        public string Id, TokenContract, Winner;
        public bool Multiplayer, Settled;
        public decimal Wager, Payout;
        public List<string> Players = new List<string>();
    }

    /// <summary>A 1kin collectible waiting to be claimed.</summary>
    public sealed class Collectible
    {
        public string Id, GameUserId, ClaimCode;
        public bool Claimed;
    }

    /// <summary>
    /// The server. Start() binds a free port; point BlockchainData.API at BaseUrl, TransactionAPI at BaseUrl + "tx/",
    /// the transaction server constant at BaseUrl + "stake/", the Neo check at BaseUrl + "neo/", the 1kin URLs at
    /// BaseUrl + "1kin/myCollectibles" and BaseUrl + "1kin/claimCompleted", and the connectivity check at BaseUrl.
    /// Host-side members change and read the state; they take the same lock as the requests. The state (the members marked
    /// JsonProperty) is saved to the file Open names after each request and each host-side change.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class BackendServer
    {
        readonly object gate = new object();
        readonly HttpListener listener;
        readonly FirebaseApp admin = FirebaseApp.Create(new AppOptions { ProjectId = "backend" }, "backend-admin");
        [JsonProperty] readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        [JsonProperty] readonly List<Session> sessions = new List<Session>();
        [JsonProperty] readonly HashSet<string> openDevices = new HashSet<string>();
        [JsonProperty] readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();  // "wallet|contract", lower case
        [JsonProperty] readonly List<Nft> nfts = new List<Nft>();
        [JsonProperty] readonly List<Game> games = new List<Game>();
        [JsonProperty] readonly Dictionary<int, List<string>> entrants = new Dictionary<int, List<string>>();
        [JsonProperty] readonly List<(int Tournament, string Winner)> rounds = new List<(int, string)>();
        [JsonProperty] readonly Dictionary<string, (byte[] Data, string Type)> uploads = new Dictionary<string, (byte[], string)>();
        [JsonProperty] readonly Dictionary<string, int> neoHolds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        [JsonProperty] int nextTokenId = 1, nextGameId = 1;
        string file;

        BackendServer(HttpListener listener, string baseUrl)
        {
            this.listener = listener;
            BaseUrl = baseUrl;
        }

        /// <summary>Like "http://127.0.0.1:PORT/".</summary>
        public string BaseUrl { get; }
        /// <summary>Devices an account may be logged in on at once; a login from one more device gets device_limit_exceeded.</summary>
        public int DeviceLimit { get; set; } = 2;
        /// <summary>The house fee in percent of a win (getRakeFee), before the avatar's rake_discount.</summary>
        public decimal RakePercent { get; set; } = 5;

        /// <summary>MATIC, GONE, RALVOTIX, ESG, NEON, priced at 1 USD; MATIC's and RALVOTIX's contracts are the ones src/ writes.</summary>
        public List<Token> Tokens { get; } = new List<Token>
        {
            new Token { Name = "MATIC", Contract = "0x9c3c9283d3e44854697cd22d3faa240cfb032889", PriceUsd = 1 },
            new Token { Name = "GONE", Contract = "0x6f0e5c07a1b1e5e6a9b3f0c2d9a1e7b4c3d2e101", PriceUsd = 1 },
            new Token { Name = "RALVOTIX", Contract = "0xec1E041B32898b8a33F5a7789226f9d64c7ed287", PriceUsd = 1 },
            new Token { Name = "ESG", Contract = "0x6f0e5c07a1b1e5e6a9b3f0c2d9a1e7b4c3d2e103", PriceUsd = 1 },
            new Token { Name = "NEON", Contract = "0x6f0e5c07a1b1e5e6a9b3f0c2d9a1e7b4c3d2e104", PriceUsd = 1 },
        };

        /// <summary>The collections by the names AccountProfile loads; entry 3 holds minted avatars, entry 5 default avatars (WardrobeManager's indexes).</summary>
        public List<Collection> Collections { get; } = new List<Collection>
        {
            new Collection { Name = "CUES", Address = "0x7a1c000000000000000000000000000000000001" },
            new Collection { Name = "CHIPS", Address = "0x7a1c000000000000000000000000000000000002" },
            new Collection { Name = "GOLFCLUBS", Address = "0x7a1c000000000000000000000000000000000003" },
            new Collection { Name = "RALVOTIX_AVATARS", Address = "0x7a1c000000000000000000000000000000000004" },
            new Collection { Name = "RALVOTIX_CLOTHING", Address = "0x7a1c000000000000000000000000000000000005" },
            new Collection { Name = "RALVOTIX_AVATARS", Address = "0x7a1c000000000000000000000000000000000006", DefaultAvatars = true },
            new Collection { Name = "RALVOTIX_HIGH_ROLLERS", Address = "0x7a1c000000000000000000000000000000000007" },
        };

        /// <summary>Metadata that createNFT starts from, keyed "COLLECTION/TYPE" (e.g. "CHIPS/RARE"); the request's name and type are added.</summary>
        public Dictionary<string, JObject> MintTemplates { get; } = new Dictionary<string, JObject>();

        /// <summary>Files the host publishes by path (asset bundles, downloads), answered to GET and HEAD.</summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        /// <summary>1kin collectibles; myCollectibles lists the unclaimed ones.</summary>
        [JsonProperty] public List<Collectible> Collectibles { get; } = new List<Collectible>();

        /// <summary>Binds a free port on 127.0.0.1 and starts answering.</summary>
        public static BackendServer Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                string url = $"http://127.0.0.1:{port}/";
                listener.Prefixes.Add(url);
                try { listener.Start(); }
                catch (HttpListenerException) when (attempt < 5) { continue; }
                var server = new BackendServer(listener, url);
                Task.Run(server.Accept);
                return server;
            }
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); }
            catch (ObjectDisposedException) { }
        }

        // ---------------- host side ----------------

        /// <summary>At a start: the state is kept in this file from now on, loaded from it when it exists (else empty).</summary>
        public void Open(string path)
        {
            lock (gate)
            {
                accounts.Clear(); sessions.Clear(); openDevices.Clear(); balances.Clear(); nfts.Clear(); games.Clear();
                entrants.Clear(); rounds.Clear(); uploads.Clear(); neoHolds.Clear(); Collectibles.Clear();
                nextTokenId = nextGameId = 1;
                if (File.Exists(path)) JsonConvert.PopulateObject(File.ReadAllText(path), this);
                file = path;
            }
        }

        void Save() => File.WriteAllText(file, JsonConvert.SerializeObject(this));

        public Account FindAccount(string userId) { lock (gate) return accounts.GetValueOrDefault(userId ?? ""); }

        /// <summary>A disabled account cannot log in, its token stops working, and its heartbeat answers "User account disabled".</summary>
        public void SetDisabled(string userId, bool disabled = true) { lock (gate) { accounts[userId].Disabled = disabled; Save(); } }

        public List<Session> SessionsOf(string userId) { lock (gate) return sessions.Where(s => s.UserId == userId).ToList(); }

        /// <summary>Whether app/start came from this device and app/close has not followed.</summary>
        public bool IsAppOpen(string deviceId) { lock (gate) return openDevices.Contains(deviceId ?? ""); }

        public void SetBalance(string wallet, string tokenName, decimal amount) { lock (gate) { balances[Key(wallet, TokenNamed(tokenName).Contract)] = amount; Save(); } }

        public decimal GetBalance(string wallet, string tokenName) { lock (gate) return Balance(wallet, TokenNamed(tokenName).Contract); }

        /// <summary>Tokens arriving in a wallet from outside the game (a purchase, a transfer): its balance grows by the amount.</summary>
        public void Deposit(string wallet, string tokenName, decimal amount) { lock (gate) { Credit(wallet, TokenNamed(tokenName).Contract, amount); Save(); } }

        /// <summary>Gives a wallet an NFT of the collection of that name (the default avatars' one for a default avatar); returns its token id.</summary>
        public string AddNft(string wallet, string collectionName, JObject metadata, bool isDefault = false, string thumbnail = null)
        {
            lock (gate)
            {
                // A default avatar goes to the default avatars' collection of that name, as the mint endpoint does.
                Collection collection = Collections.Where(c => c.Name == collectionName).OrderBy(c => c.DefaultAvatars != isDefault).First();
                string id = Mint(collection, wallet, metadata, isDefault, thumbnail).Id;
                Save();
                return id;
            }
        }

        public List<Nft> NftsOf(string wallet) { lock (gate) return nfts.Where(n => Same(n.Owner, wallet)).ToList(); }

        public List<Game> Games { get { lock (gate) return games.ToList(); } }

        /// <summary>The user ids that joined a tournament.</summary>
        public List<string> Entrants(int tournamentId) { lock (gate) return entrants.GetValueOrDefault(tournamentId)?.ToList() ?? new List<string>(); }

        /// <summary>The winners' wallets of the tournament's settled rounds, oldest first.</summary>
        public List<string> RoundWinners(int tournamentId) { lock (gate) return rounds.Where(r => r.Tournament == tournamentId).Select(r => r.Winner).ToList(); }

        /// <summary>The bytes uploaded under this hash, or null.</summary>
        public byte[] Upload(string hash) { lock (gate) return uploads.TryGetValue(hash, out var u) ? u.Data : null; }

        /// <summary>How many Neo Tokyo NFTs an address holds, for the holder check.</summary>
        public void SetNeoHolds(string address, int count) { lock (gate) { neoHolds[address] = count; Save(); } }

        // ---------------- HTTP ----------------

        sealed class Reply
        {
            public int Status = 200;
            public string Type = "application/json";
            public byte[] Body;
        }

        static Reply Text(string text, int status = 200) => new Reply { Status = status, Type = "text/plain", Body = Encoding.UTF8.GetBytes(text) };

        static Reply Json(object value, int status = 200) => new Reply { Status = status, Body = Encoding.UTF8.GetBytes(value is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(value)) };

        async Task Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Reply reply;
            try
            {
                byte[] raw;
                using (var memory = new MemoryStream()) { request.InputStream.CopyTo(memory); raw = memory.ToArray(); }
                lock (gate)
                {
                    reply = Route(request, raw);
                    Save();
                }
            }
            catch (Exception e)
            {
                reply = Json(new { status = false, msg = e.Message }, 500);
            }
            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Type;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        Reply Route(HttpListenerRequest request, byte[] raw)
        {
            string rawPath = request.Url.AbsolutePath.Trim('/');
            string path = rawPath.ToLowerInvariant();
            string method = request.HttpMethod;
            if (path == "") return Text("OK");
            if (Files.TryGetValue(rawPath, out var published) && (method == "GET" || method == "HEAD"))
                return new Reply { Type = "application/octet-stream", Body = published };
            if (path.StartsWith("ipfs/") && method == "GET") return GetUpload(rawPath.Substring(5));
            if (path.StartsWith("neo/")) return NeoHolds(rawPath.Substring(4));
            if (path == "api/v1/uploadtoipfs") return Authorized(request, out _) ?? UploadToIpfs(request, raw);

            JObject body = raw.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(raw));
            string S(string name) => body.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();

            switch (path)
            {
                case "app/start": openDevices.Add(request.Headers["x-device-id"] ?? ""); return Json(new { status = true, msg = "App started" });
                case "app/close": openDevices.Remove(request.Headers["x-device-id"] ?? ""); return Json(new { status = true, msg = "App closed" });
                case "app/heartbeat": return Heartbeat(request);
                case "api/auth/login": return Login(request, S("email"), S("password"));
                case "api/auth/verify-token": return VerifyToken(request);
                case "api/auth/logout": return Logout(request, S("userid"));
                case "sendtransaction/v1/createdorvemexaccount": return CreateAccount(S("UserID"), S("userName"), S("birthDay"));
                case "1kin/mycollectibles": return Json(Collectibles.Where(c => !c.Claimed).Select(c => new { collectibleId = c.Id, gameUserId = c.GameUserId, claimCode = c.ClaimCode, details = new { } }));
                case "1kin/claimcompleted": return ClaimCollectible(request, S("collectibleId"), S("claimCode"));
                case "stake/sendsport": return Transfer(S("Account"), S("ToAddress"), TokenNamed("RALVOTIX"), Units(S("Amounts"), 9));
                case "stake/sendesg": return Transfer(S("Account"), S("ToAddress"), TokenNamed("ESG"), Units(S("Amounts"), 9));
                case "stake/sendmatic": return Transfer(S("Account"), S("ToAddress"), TokenNamed("MATIC"), Units(S("Amounts"), 18));
                case "stake/updatetokenuri": return UpdateTokenUri(S("Account"), S("TokenID"), S("TokenURI"));
                case "stake/createdefaulttoken":
                    if (string.IsNullOrEmpty(S("Account"))) return Text("Account missing", 400);
                    Mint(Collections.First(), S("Account"), new JObject { ["isdefault"] = true }, true, null);
                    return Text(NewHex(32));
            }

            Reply denied = Authorized(request, out Account me);
            if (denied != null) return denied;
            switch (path)
            {
                case "sendtransaction/v1/balances":
                    return Json(Tokens.Select(t => new { tokenName = t.Name, contractAddress = t.Contract, tokenBalance = Balance(S("address"), t.Contract) }));
                case "sendtransaction/v1/getralvotixbalance":
                    return Json(new { status = "success", data = Balance(S("Account"), TokenNamed("RALVOTIX").Contract) });
                case "sendtransaction/v1/createspgame":
                    return CreateGame(me, false, S("TokenAddress"), Units(S("BetAmounts"), 18), (S("UserID"), S("CreatePlayer")));
                case "sendtransaction/v1/creatempgame":
                    return CreateGame(me, true, S("TokenAddress"), Units(S("BetAmounts"), 18), (S("UserID_Creator"), S("CreatePlayer")), (S("UserID_Joiner"), S("JoinPlayer")));
                case "sendtransaction/v1/setspgameresult":
                    return SettleGame(me, false, S("GameID"), S("winAddress"), S("TokenAddress"), S("result"), S("ReductionFee"));
                case "sendtransaction/v1/setmpgameresult":
                    return SettleGame(me, true, S("GameID"), S("WinAddress"), S("TokenAddress"), "100", S("ReductionFee"));
                case "sendtransaction/v1/createnft":
                    return CreateNft(me, S("walletAddress"), S("collection"), S("type"), S("name"));
                case "tx/earnsport":
                    return EarnSport(me, S("UserID"), S("Player"), Units(S("Amounts"), 9));
                case "tx/jointournament":
                    return JoinTournament(me, S("UserID"), S("Player"), Units(S("Amount"), 9), S("TournamentID"));
                case "api/v1/gettokenprice":
                    Token priced = TokenAt(S("address"));
                    decimal? amount = Units(S("amount"), 18);
                    if (priced == null || amount == null) return Text("{}");
                    return Text((priced.PriceUsd * amount.Value).ToString(CultureInfo.InvariantCulture));
                case "api/v1/getrakefee":
                    return Text(RakePercent.ToString(CultureInfo.InvariantCulture));
                case "api/v1/getcollections":
                    return Json(new { status = "success", data = Collections.Select(c => new { collection_name = c.Name, collection_address = c.Address }) });
                case "api/v1/fetchnftlist":
                    return NftList(me, S("nftContract"), S("NFTType"), S("address"), S("page"));
                case "api/v1/fetchnftdetails":
                    Nft found = nfts.FirstOrDefault(n => n.Id == S("tokenId") && Same(n.CollectionAddress, S("contractAddress")));
                    return found == null ? Text("{}") : Json(Describe(found, Same(found.Owner, me.Wallet)));
                case "api/v1/mintavatarnft":
                    return MintFromClient("RALVOTIX_AVATARS", S("name"), S("description"), S("metadata"), S("is_default"), S("userAddress"));
                case "api/v1/mintclothnft":
                    return MintFromClient("RALVOTIX_CLOTHING", S("name"), S("description"), S("metadata"), S("is_default"), S("userAddress"));
                case "api/v1/settokensellable":
                    Nft sold = nfts.FirstOrDefault(n => n.Id == S("tokenId"));
                    if (sold == null || !bool.TryParse(S("sellable"), out bool sellable)) return Json(new { status = false, msg = "NFT not found" });
                    sold.Sellable = sellable;
                    return Json(new { status = true });
                case "api/v1/updatenftmetadata":
                    return UpdateMetadata(S("token_id"), S("collectionAddress"), S("userAddress"), S("metadata"), S("is_default"));
            }
            return Json(new { status = false, msg = "Not found" }, 404);
        }

        // ---------------- accounts and sessions ----------------

        Session SessionOf(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            if (!header.StartsWith("Bearer ")) return null;
            string token = header.Substring(7).Trim();
            return sessions.FirstOrDefault(s => s.Token == token);
        }

        /// <summary>Null when the bearer token belongs to a live session of an enabled account; the refusal otherwise.</summary>
        Reply Authorized(HttpListenerRequest request, out Account me)
        {
            Session session = SessionOf(request);
            me = session == null ? null : accounts[session.UserId];
            if (me == null) return Json(new { status = false, msg = "Unauthorized" }, 401);
            if (me.Disabled) return Json(new { status = false, error = "auth/user-disabled", msg = "User account disabled" }, 403);
            return null;
        }

        Reply CreateAccount(string userId, string userName, string birthDay)
        {
            if (string.IsNullOrEmpty(userId)) return Text("UserID missing", 400);
            if (accounts.ContainsKey(userId)) return Text("Account exists", 409);
            // The wallet is 20 random bytes in hex with no key behind it, unlike an address on an
            // Ethereum-style chain such as Polygon, which comes from the hash of a public key.
            var account = new Account { UserId = userId, UserName = userName, BirthDay = birthDay, Wallet = "0x" + NewHex(20) };
            accounts[userId] = account;
            // The profile document the client reads after login is the backend's to write.
            FirebaseFirestore.GetInstance(admin).Collection("users").Document(userId).Collection("Profile").Document("ProfileData")
                .SetAsync(new Dictionary<string, object> { ["userid"] = userId, ["userName"] = userName, ["birthDay"] = birthDay, ["dorveMexWalletAddress"] = account.Wallet }, SetOptions.MergeAll);
            return Text(account.Wallet);
        }

        Reply Login(HttpListenerRequest request, string email, string password)
        {
            // The password is checked with Firebase Auth under the backend's own app, as a server does with its admin access.
            FirebaseAuth auth = FirebaseAuth.GetAuth(admin);
            Task<AuthResult> signIn = auth.SignInWithEmailAndPasswordAsync(email, password);
            if (signIn.IsFaulted)
            {
                var code = (AuthError)((signIn.Exception.GetBaseException() as FirebaseException)?.ErrorCode ?? 0);
                string error = code == AuthError.WrongPassword ? "auth/wrong-password" : code == AuthError.UserNotFound ? "auth/user-not-found" : "auth/invalid-credential";
                return Json(new { status = false, error, msg = "Invalid email or password" });
            }
            string userId = signIn.Result.User.UserId;
            auth.SignOut();
            if (!accounts.TryGetValue(userId, out Account account)) return Json(new { status = false, error = "auth/user-not-found", msg = "No account for this user" });
            if (account.Disabled) return Json(new { status = false, error = "auth/user-disabled", msg = "User account disabled" });

            string device = request.Headers["x-device-id"] ?? "";
            sessions.RemoveAll(s => s.UserId == userId && s.DeviceId == device);
            if (sessions.Count(s => s.UserId == userId) >= DeviceLimit)
                return Json(new { status = false, error = "device_limit_exceeded", msg = "Logged in on too many devices" });
            var session = new Session { Token = NewHex(32), UserId = userId, DeviceId = device, DeviceName = request.Headers["x-device-name"] ?? "", LastHeartbeat = DateTime.UtcNow };
            sessions.Add(session);
            return Json(new { status = true, msg = "Login successful", token = session.Token });
        }

        Reply VerifyToken(HttpListenerRequest request)
        {
            Session session = SessionOf(request);
            string device = request.Headers["x-device-id"];
            if (session == null || (device != null && device != session.DeviceId)) return Json(new { status = false, error = "invalid_token", msg = "Invalid token" });
            if (accounts[session.UserId].Disabled) return Json(new { status = false, error = "auth/user-disabled", msg = "User account disabled" });
            return Json(new { status = true, msg = "Token valid", token = session.Token });
        }

        Reply Logout(HttpListenerRequest request, string userId)
        {
            Session session = SessionOf(request);
            if (session == null || (userId != null && userId != session.UserId)) return Json(new { status = false, msg = "Invalid token" });
            sessions.Remove(session);
            return Json(new { status = true, msg = "Logged out" });
        }

        Reply Heartbeat(HttpListenerRequest request)
        {
            Session session = SessionOf(request);
            if (session == null) return Json(new { status = false, msg = "Invalid token" });
            if (accounts[session.UserId].Disabled) return Json(new { status = false, msg = "User account disabled" });
            session.LastHeartbeat = DateTime.UtcNow;
            return Json(new { status = true, msg = "Heartbeat received" });
        }

        // ---------------- tokens and games ----------------

        static string Key(string wallet, string contract) => (wallet ?? "").ToLowerInvariant() + "|" + (contract ?? "").ToLowerInvariant();

        decimal Balance(string wallet, string contract) => balances.GetValueOrDefault(Key(wallet, contract));

        void Credit(string wallet, string contract, decimal amount) => balances[Key(wallet, contract)] = Balance(wallet, contract) + amount;

        /// <summary>The token of that name.</summary>
        public Token TokenNamed(string name) => Tokens.First(t => t.Name == name);

        Token TokenAt(string contract) => Tokens.FirstOrDefault(t => Same(t.Contract, contract));

        /// <summary>An integer amount in the token's smallest unit (10^-decimals), as the callers write it; null when it is not one.</summary>
        static decimal? Units(string text, int decimals)
        {
            if (!decimal.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out decimal units) || units < 0) return null;
            for (int i = 0; i < decimals; i++) units /= 10;
            return units;
        }

        Account AccountWithWallet(string userId, string wallet) =>
            accounts.TryGetValue(userId ?? "", out Account a) && Same(a.Wallet, wallet) ? a : null;

        /// <summary>Takes the wager from each (user id, wallet); the caller must be the first of them.</summary>
        Reply CreateGame(Account me, bool multiplayer, string tokenAddress, decimal? wager, params (string UserId, string Wallet)[] players)
        {
            Token token = TokenAt(tokenAddress);
            if (token == null) return Json(new { result = false, msg = "Unknown token" });
            if (wager == null) return Json(new { result = false, msg = "Invalid amount" });
            if (players[0].UserId != me.UserId) return Json(new { result = false, msg = "Not the caller's game" });
            foreach (var (userId, wallet) in players)
            {
                if (AccountWithWallet(userId, wallet) == null) return Json(new { result = false, msg = $"Unknown player {userId}" });
                if (Balance(wallet, token.Contract) < wager.Value) return Json(new { result = false, msg = $"Insufficient balance for {userId}" });
            }
            var game = new Game { Id = (nextGameId++).ToString(), Multiplayer = multiplayer, TokenContract = token.Contract, Wager = wager.Value };
            foreach (var (_, wallet) in players)
            {
                Credit(wallet, token.Contract, -wager.Value);
                game.Players.Add(wallet);
            }
            games.Add(game);
            return Json(new { result = true, GameID = game.Id });
        }

        /// <summary>Pays the winner the pot grown by the win percentage (single player: wager × (1 + p/100); two players: both wagers), less RakePercent cut by the reduction percent.</summary>
        Reply SettleGame(Account me, bool multiplayer, string gameId, string winner, string tokenAddress, string percent, string reduction)
        {
            Game game = games.FirstOrDefault(g => g.Id == gameId && g.Multiplayer == multiplayer && g.Players.Any(p => Same(p, me.Wallet)));
            // A tournament round's game id is the tournament's id: its winner is recorded; the fees stay in the prize.
            if (game == null && multiplayer && int.TryParse(gameId, out int cup) && entrants.TryGetValue(cup, out List<string> entered) && entered.Contains(me.UserId))
            {
                if (!accounts.Values.Any(a => entered.Contains(a.UserId) && Same(a.Wallet, winner))) return Json(new { result = false, msg = "Winner is not an entrant" });
                rounds.Add((cup, winner));
                return Json(new { result = true, GameID = gameId, payout = 0 });
            }
            game ??= games.FirstOrDefault(g => g.Id == gameId && g.Multiplayer == multiplayer);
            if (game == null) return Json(new { result = false, msg = "Unknown game" });
            if (game.Settled) return Json(new { result = false, msg = "Game already settled" });
            if (!game.Players.Any(p => Same(p, me.Wallet))) return Json(new { result = false, msg = "Not a player of this game" });
            if (!game.Players.Any(p => Same(p, winner))) return Json(new { result = false, msg = "Winner is not a player" });
            if (tokenAddress != null && !Same(tokenAddress, game.TokenContract)) return Json(new { result = false, msg = "Wrong token" });
            if (!int.TryParse(percent, out int p) || p < 0) return Json(new { result = false, msg = "Invalid result" });
            int.TryParse(reduction, out int cut);
            decimal win = multiplayer ? game.Wager * game.Players.Count : game.Wager * (100 + p) / 100;
            decimal fee = win * RakePercent / 100 * (100 - Math.Clamp(cut, 0, 100)) / 100;
            game.Settled = true;
            game.Winner = winner;
            game.Payout = win - fee;
            Credit(winner, game.TokenContract, game.Payout);
            return Json(new { result = true, GameID = game.Id, payout = game.Payout });
        }

        Reply EarnSport(Account me, string userId, string player, decimal? amount)
        {
            if (userId != me.UserId || !Same(player, me.Wallet) || amount == null) return Text("failed", 400);
            Credit(player, TokenNamed("RALVOTIX").Contract, amount.Value);
            return Text("success");
        }

        Reply JoinTournament(Account me, string userId, string player, decimal? fee, string tournamentId)
        {
            string contract = TokenNamed("RALVOTIX").Contract;
            if (userId != me.UserId || !Same(player, me.Wallet) || fee == null || !int.TryParse(tournamentId, out int id))
                return Json(new { result = false, msg = "Invalid request" });
            if (!entrants.TryGetValue(id, out List<string> list)) entrants[id] = list = new List<string>();
            if (list.Contains(userId)) return Json(new { result = false, msg = "Already joined" });
            if (Balance(player, contract) < fee.Value) return Json(new { result = false, msg = "Insufficient balance" });
            Credit(player, contract, -fee.Value);
            list.Add(userId);
            return Json(new { result = true });
        }

        Reply Transfer(string from, string to, Token token, decimal? amount)
        {
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) || amount == null) return Text("Invalid request", 400);
            if (Balance(from, token.Contract) < amount.Value) return Text("Insufficient balance", 400);
            Credit(from, token.Contract, -amount.Value);
            Credit(to, token.Contract, amount.Value);
            // The returned hash is 32 random bytes and matches no transaction anywhere, whereas on
            // a chain the hash identifies the signed transaction and can be looked up.
            return Text("0x" + NewHex(32));
        }

        // ---------------- NFTs ----------------

        Nft Mint(Collection collection, string owner, JObject metadata, bool isDefault, string thumbnail, string name = null, string description = null)
        {
            var nft = new Nft
            {
                Id = (nextTokenId++).ToString(), CollectionAddress = collection.Address, Owner = owner, IsDefault = isDefault, Thumbnail = thumbnail,
                Name = name ?? metadata["name"]?.ToString(), Description = description ?? metadata["description"]?.ToString(), Metadata = metadata.ToString(Formatting.None),
            };
            nfts.Add(nft);
            return nft;
        }

        JObject Describe(Nft nft, bool owned)
        {
            var item = new JObject
            {
                ["id"] = nft.Id, ["name"] = nft.Name, ["balance"] = "1", ["address"] = nft.CollectionAddress, ["description"] = nft.Description,
                ["isOwned"] = owned, ["sellable"] = nft.Sellable, ["isdefault"] = nft.IsDefault, ["metadata"] = nft.Metadata, ["tokenUri"] = nft.TokenUri,
            };
            if (nft.Thumbnail != null) item["thumbnail"] = nft.Thumbnail;
            return item;
        }

        /// <summary>Ten NFTs a page, of one collection (by address, else by name) held by the address (the caller's wallet when empty).</summary>
        Reply NftList(Account me, string contract, string collectionName, string address, string page)
        {
            if (string.IsNullOrEmpty(address)) address = me.Wallet;
            int.TryParse(page, out int index);
            var addresses = Collections.Where(c => string.IsNullOrEmpty(contract) ? c.Name == collectionName : Same(c.Address, contract)).Select(c => c.Address).ToList();
            var held = nfts.Where(n => Same(n.Owner, address) && addresses.Any(a => Same(a, n.CollectionAddress))).ToList();
            return Json(new JObject
            {
                ["count"] = held.Count.ToString(), ["page"] = index.ToString(),
                ["data"] = new JArray(held.Skip(index * 10).Take(10).Select(n => Describe(n, true))),
            });
        }

        Reply MintFromClient(string collectionName, string name, string description, string metadata, string isDefault, string owner)
        {
            if (string.IsNullOrEmpty(owner)) return Json(new { status = false, msg = "userAddress missing" });
            JObject data;
            try { data = JObject.Parse(metadata ?? ""); }
            catch (JsonException) { return Json(new { status = false, msg = "Invalid metadata" }); }
            bool.TryParse(isDefault, out bool flag);
            var matching = Collections.Where(c => c.Name == collectionName).ToList();
            Collection collection = matching.FirstOrDefault(c => c.DefaultAvatars == flag) ?? matching.FirstOrDefault();
            if (collection == null) return Json(new { status = false, msg = "No collection " + collectionName });
            Nft nft = Mint(collection, owner, data, flag, null, name, description);
            return Json(new { status = true, token_id = nft.Id, collection_address = collection.Address });
        }

        Reply CreateNft(Account me, string wallet, string collectionName, string type, string name)
        {
            Collection collection = Collections.FirstOrDefault(c => c.Name == collectionName);
            if (collection == null) return Json(new { msg = "Unknown collection" });
            if (!Same(wallet, me.Wallet)) return Json(new { msg = "Wallet is not the caller's" });
            var metadata = MintTemplates.TryGetValue(collectionName + "/" + type, out JObject template) ? (JObject)template.DeepClone() : new JObject();
            metadata["name"] = name;
            metadata["type"] = type;
            Nft nft = Mint(collection, wallet, metadata, false, null);
            return Json(new { msg = "success", token_id = nft.Id });
        }

        Reply UpdateMetadata(string tokenId, string collectionAddress, string owner, string metadata, string isDefault)
        {
            Nft nft = nfts.FirstOrDefault(n => n.Id == tokenId && Same(n.CollectionAddress, collectionAddress) && Same(n.Owner, owner));
            if (nft == null) return Json(new { status = false, msg = "NFT not found" });
            try { nft.Metadata = JObject.Parse(metadata ?? "").ToString(Formatting.None); }
            catch (JsonException) { return Json(new { status = false, msg = "Invalid metadata" }); }
            if (bool.TryParse(isDefault, out bool flag)) nft.IsDefault = flag;
            return Json(new { status = true });
        }

        Reply UpdateTokenUri(string owner, string tokenId, string uri)
        {
            Nft nft = nfts.FirstOrDefault(n => n.Id == tokenId && Same(n.Owner, owner));
            if (nft == null) return Text("NFT not found", 400);
            nft.TokenUri = uri;
            return Text("0x" + NewHex(32));
        }

        Reply NeoHolds(string address)
        {
            int holds = neoHolds.GetValueOrDefault(address);
            return Json(new { isHold = holds > 0, holds });
        }

        Reply ClaimCollectible(HttpListenerRequest request, string id, string code)
        {
            if (string.IsNullOrEmpty(request.Headers["onekin-api-key"])) return Json(new { success = false, msg = "API key missing" }, 401);
            Collectible collectible = Collectibles.FirstOrDefault(c => c.Id == id && c.ClaimCode == code && !c.Claimed);
            if (collectible == null) return Json(new { success = false, msg = "No such claim" }, 404);
            collectible.Claimed = true;
            return Json(new { success = true });
        }

        // ---------------- IPFS ----------------

        /// <summary>Keeps the file part of a multipart upload under its SHA-256 and answers the URL it is served back at.</summary>
        Reply UploadToIpfs(HttpListenerRequest request, byte[] raw)
        {
            var file = FilePart(raw, request.ContentType ?? "");
            if (file.Data == null) return Json(new { success = false, msg = "No file" }, 400);
            // The key is the hex SHA-256 of the whole file, unlike IPFS, whose content identifiers
            // are multihash-encoded CIDs, so an IPFS gateway would not serve this hash.
            string hash = Convert.ToHexString(SHA256.HashData(file.Data)).ToLowerInvariant();
            uploads[hash] = file;
            return Json(new { success = true, hash, url = BaseUrl + "ipfs/" + hash });
        }

        Reply GetUpload(string hash) =>
            uploads.TryGetValue(hash, out var file) ? new Reply { Type = file.Type, Body = file.Data } : Text("Not found", 404);

        static (byte[] Data, string Type) FilePart(byte[] body, string contentType)
        {
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return default;
            byte[] mark = Encoding.ASCII.GetBytes("--" + contentType.Substring(at + 9).Split(';')[0].Trim().Trim('"'));
            byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
            for (int part = Find(body, mark, 0); part >= 0;)
            {
                int next = Find(body, mark, part + mark.Length);
                int headEnd = Find(body, blank, part);
                if (next < 0 || headEnd < 0 || headEnd > next) return default;
                string head = Encoding.UTF8.GetString(body, part, headEnd - part);
                if (head.Contains("filename", StringComparison.OrdinalIgnoreCase))
                {
                    string type = head.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))?.Substring(13).Trim();
                    return (body[(headEnd + 4)..(next - 2)], type ?? "application/octet-stream");
                }
                part = next;
            }
            return default;
        }

        static int Find(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        // ---------------- helpers ----------------

        static bool Same(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static string NewHex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    }
}
