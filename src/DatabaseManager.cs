/*
 * Wraps Firestore and Storage access for the game. Unity coroutines read and write documents for
 * settings, user profiles, leaderboards, quests, game results and legacy users, then hand the
 * results to callbacks or write them into other singletons such as GameModeSettings and
 * AccountProfile. The database handle is filled in when FirebaseManager raises
 * FirebaseInitialized, and many readers poll until it is set before building a document path.
 * Login starts a listener on the user's wallet balances, and logout tears it down. Reads mostly
 * follow one pattern: start GetSnapshotAsync, wait with WaitUntil for the task to complete, then
 * convert the snapshot; some readers retry on failure and raise DatabaseLoadFailed after many
 * attempts.
 */
using Firebase.Extensions;
using Firebase.Firestore;
using Firebase.Storage;

using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Kept as a single persistent instance reached through the static instance field. Nearly every
/// public member is a coroutine, so callers must run it with StartCoroutine on an active
/// MonoBehaviour for any work to happen.
/// </summary>
public class DatabaseManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the first component that survives; later duplicates are destroyed before
    /// they can overwrite it.
    /// </summary>
    public static DatabaseManager instance;

    /// <summary>
    /// Raised by the leaderboard and quest readers once their retry count reaches 20. It is a
    /// notice only and does not stop the read that raised it.
    /// </summary>
    public static event Action DatabaseLoadFailed;
    /// <summary>
    /// Raised right after db is assigned, so subscribers can start database work knowing the handle
    /// is ready.
    /// </summary>
    public static event Action OnDatabaseManagerInit;

    /// <summary>
    /// Null until FirebaseInitialized fires; the readers that wait on db != null rely on it staying
    /// null until then.
    /// </summary>
    private FirebaseFirestore db;
    /// <summary>
    /// Handle for the live wallet-balance listener; disposing it on logout stops further snapshot
    /// callbacks.
    /// </summary>
    private ListenerRegistration balanceListener;

    /// <summary>
    /// Rebuilt from scratch by each call to GetAllUserLeaderboardDataCO and then handed to
    /// LeaderboardManager.
    /// </summary>
    private List<LeaderboardManager.UserLeaderboardData> usersLeaderboardData;

    /// <summary>
    /// Set by SetDocumentNumber to the current result count plus one, and read by SaveResult as the
    /// first document number to try.
    /// </summary>
    private int documentNumber = 0;

    private void Awake()
    {
        // A second copy, such as one in a reloaded scene, removes its own GameObject. The return
        // keeps it from subscribing handlers, and its OnDestroy only removes delegates bound to
        // itself, so the surviving instance keeps its subscriptions.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        // Survives scene loads so the db handle, the balance listener and running coroutines
        // persist.
        DontDestroyOnLoad(this.gameObject);

        // db is filled only when this event fires after the subscription; until then every
        // WaitUntil on db keeps waiting.
        FirebaseManager.FirebaseInitialized += FirebaseManager_GetDB;

        AuthManager.LoggedIn += AuthManager_LoggedIn;
        AuthManager.LoggedOut += AuthManager_LoggedOut;
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static events from calling into a destroyed component.
        FirebaseManager.FirebaseInitialized -= FirebaseManager_GetDB;

        AuthManager.LoggedIn -= AuthManager_LoggedIn;
        AuthManager.LoggedOut -= AuthManager_LoggedOut;
    }

    private void FirebaseManager_GetDB()
    {
        // Takes the handle from FirebaseManager's singleton; the init event is raised afterwards
        // so subscribers already see a non-null db.
        db = FirebaseManager.Instance.FirebaseDb;

        OnDatabaseManagerInit?.Invoke();
    }

    private void AuthManager_LoggedIn()
    {
        // Run as a coroutine because the user's profile data may not be loaded yet when login is
        // reported.
        StartCoroutine(CreateBalanceListenerCO());
    }

    private void AuthManager_LoggedOut()
    {
        // Stops every coroutine on this component, including a pending CreateBalanceListenerCO and
        // any reads in progress, before the listener is disposed. The null check covers a logout
        // before any listener was created.
        StopAllCoroutines();

        balanceListener?.Dispose();
    }

    #region Balance Listener

    public IEnumerator CreateBalanceListenerCO()
    {
        // The two waits are split so the second lambda only dereferences UserData once it exists.
        // When userid is set, one listener is created for this run of the coroutine.
        yield return new WaitUntil(() => AccountProfile.instance.UserData != null);
        yield return new WaitUntil(() => AccountProfile.instance.UserData.userid != null);

        CreateBalanceListener();
    }

    private void CreateBalanceListener()
    {
        // Listens to users/{userid}/Private/WalletBalances. The callback fires for the first
        // snapshot and again for every change, and each time it overwrites the two skill values on
        // AccountProfile.
        balanceListener = db.Collection("users")
            .Document(AccountProfile.instance.UserData.userid)
            .Collection("Private")
            .Document("WalletBalances")
            .Listen((snapshot) =>
            {
                if (snapshot != null && snapshot.Exists)
                {
                    WalletBalances walletBalances = snapshot.ConvertTo<WalletBalances>();
                    AccountProfile.instance.CurrentSkill = walletBalances.CurrentSkill;
                    AccountProfile.instance.PendingSkill = walletBalances.PendingSkill;
                }
                else
                {
                    // A null or missing document, for example a user with no balances stored yet,
                    // resets both values to 0 instead of keeping older ones.
                    AccountProfile.instance.CurrentSkill = 0f;
                    AccountProfile.instance.PendingSkill = 0f;
                }
            });
    }

    #endregion Balance Listener


    #region Get Asset Bundle URLs
    /// <summary>
    /// Reads AssetBundles/BundleDataWindows after db is set and passes whatever ConvertTo returns
    /// to the callback once the task completes.
    /// </summary>
    public IEnumerator GetAssetBundleURLs(Action<AssetBundleData> callback)
    {
        // Wait until db is not null
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("AssetBundles").Document("BundleDataWindows");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        AssetBundleData ab = snapshot.Result.ConvertTo<AssetBundleData>();
        callback(ab);
    }

    #endregion

    #region Get Asset Bundle Versions
    /// <summary>
    /// Same read pattern as GetAssetBundleURLs, for the VersionControl/AssetBundles document.
    /// </summary>
    public IEnumerator GetAssetBundleVersions(Action<AssetBundleVersionControl> callback)
    {
        // Wait until db is not null
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("VersionControl").Document("AssetBundles");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        AssetBundleVersionControl vc = snapshot.Result.ConvertTo<AssetBundleVersionControl>();
        callback(vc);
    }

    #endregion

    #region Get Hub Settings
    /// <summary>
    /// Unlike its neighbours this reader does not wait for db, so it must be started only after
    /// OnDatabaseManagerInit has fired. The callback is skipped when ConvertTo yields null.
    /// </summary>
    public IEnumerator GetHubSettings(Action<HubSettingsData> callback)
    {
        DocumentReference docref = db.Collection("Settings").Document("HubSettings");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        HubSettingsData hubSettings = snapshot.Result.ConvertTo<HubSettingsData>();
        if (hubSettings != null)
        {
            callback(hubSettings);
        }
    }
    #endregion



    #region Get Version

    /// <summary>
    /// Reads VersionControl/HubVersion; because it waits for db first, it can be started before
    /// initialization completes.
    /// </summary>
    public IEnumerator GetVersion(Action<ClientVersion> callback)
    {
        // Wait until db is not null
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("VersionControl").Document("HubVersion");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        ClientVersion version = snapshot.Result.ConvertTo<ClientVersion>();
        callback(version);
    }

    #endregion

    #region Game Mode Settings

    /// <summary>
    /// Needs db already set, like GetHubSettings.
    /// </summary>
    public IEnumerator GetBlockedLevelUp()
    {
        DocumentReference docref = db.Collection("dorvemexGeneral").Document("LevelUpBlockedByWageredAmount");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);
        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);


        // Only an existing document replaces GameModeSettings.BlockedLevelUp; otherwise the
        // earlier value stays.
        if (snapshot.Result.Exists == true)
        {
            GameModeSettings.instance.BlockedLevelUp = snapshot.Result.ConvertTo<LevelUpBlockedByWageredAmount>();
        }
    }

    /// <summary>
    /// The check skips the WaitUntil entirely when db is already set.
    /// </summary>
    public IEnumerator GetWinPercentages()
    {
        if (db == null)
        {
            yield return new WaitUntil(() => db != null);
        }

        DocumentReference docref = db.Collection("dorvemexTGolf").Document("GameRewards");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);
        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        // The snapshot task has already completed, so the continuation is scheduled at once. Unity
        // treats the yielded Task as a plain object and resumes the coroutine on a later frame.
        yield return snapshot.ContinueWith(task =>
        {
            DocumentSnapshot gameRewards = task.Result;

            if (gameRewards.Exists == true)
            {
                // PercentageWinChance is replaced only when the GameRewards document exists.
                GameModeSettings.instance.PercentageWinChance = gameRewards.ConvertTo<GameRewardsPercentageChance>();
            }
        });

    }

    /// <summary>
    /// Reads the signed-in user's Profile/bestscores document using AuthManager's user id, so a
    /// user must be logged in before this runs.
    /// </summary>
    public IEnumerator GetBestScores()
    {
        if (db == null)
        {
            yield return new WaitUntil(() => db != null);
        }

        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("bestscores");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);
        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        yield return snapshot.ContinueWith(task =>
        {
            DocumentSnapshot bestScore = task.Result;

            if (bestScore.Exists == true)
            {
                GameModeSettings.instance.BestScores = bestScore.ConvertTo<GameBestScoresData>();
            }
        });
    }

    /// <summary>
    /// Reads every document in the InGame subcollection under GameRewards. Each entry's RewardName
    /// comes from its document id, so a document with id "Bonus" produces an entry whose RewardName
    /// is "Bonus".
    /// </summary>
    public IEnumerator GetGolfGameRewards()
    {
        if (db == null)
        {
            yield return new WaitUntil(() => db != null);
        }

        Query query = db.Collection("dorvemexTGolf")
            .Document("GameRewards")
            .Collection("InGame");

        Task<QuerySnapshot> querySnapshot = query.GetSnapshotAsync(Source.Default);

        // Wait until the querySnapshot is ready
        yield return new WaitUntil(() => querySnapshot.IsCompleted == true);

        // Process the querySnapshot result
        yield return querySnapshot.ContinueWith(queryTask =>
        {
            QuerySnapshot result = queryTask.Result;
            // A fresh array sized to the query count replaces the old list on each run, so an
            // empty collection leaves a zero-length array and entries removed on the server
            // disappear locally.
            GameModeSettings.instance.GolfGameRewardsList = new GolfGameRewardsType[result.Count];

            for (int i = 0; i < result.Count; i++)
            {
                GolfGameRewardsType rewardType = result[i].ConvertTo<GolfGameRewardsType>();
                rewardType.RewardName = result[i].Id;
                GameModeSettings.instance.GolfGameRewardsList[i] = rewardType;
            }
        });
    }

    /// <summary>
    /// Same as GetGolfGameRewards, for the pool collection, filling PoolGameRewardsList with
    /// PoolGameRewardsType entries.
    /// </summary>
    public IEnumerator GetPoolGameRewards()
    {
        if (db == null)
        {
            yield return new WaitUntil(() => db != null);
        }

        Query query = db.Collection("dorvemexpool")
            .Document("GameRewards")
            .Collection("InGame");

        Task<QuerySnapshot> querySnapshot = query.GetSnapshotAsync(Source.Default);

        // Wait until the querySnapshot is ready
        yield return new WaitUntil(() => querySnapshot.IsCompleted == true);

        // Process the querySnapshot result
        yield return querySnapshot.ContinueWith(queryTask =>
        {
            QuerySnapshot result = queryTask.Result;
            GameModeSettings.instance.PoolGameRewardsList = new PoolGameRewardsType[result.Count];
            for (int i = 0; i < result.Count; i++)
            {
                PoolGameRewardsType rewardType = result[i].ConvertTo<PoolGameRewardsType>();
                rewardType.RewardName = result[i].Id;
                GameModeSettings.instance.PoolGameRewardsList[i] = rewardType;
            }
        });
    }

    /// <summary>
    /// Reads the arcade machine settings document whose id is the enum member's name, and uses the
    /// enum's integer value as the index into ArcadeMachineModeSettings. The request starts before
    /// the wait below, so the fetch overlaps it.
    /// </summary>
    public IEnumerator GetArcadeMachineSettings(ArcadeGameData.ArcadeGameModes arcadeMode)
    {
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("dorvemexGeneral")
            .Document("GameSettings")
            .Collection("ArcadeMachine")
            .Document(arcadeMode.ToString());

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // The result is written into an existing slot object, so another component must create it
        // first; this wait holds until it has.
        yield return new WaitUntil(() => GameModeSettings.instance.ArcadeMachineModeSettings[(int)arcadeMode] != null);
        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        yield return snapshot.ContinueWith(task =>
        {
            DocumentSnapshot settings = task.Result;

            if (settings.Exists == true)
            {
                GameModeSettings.instance.ArcadeMachineModeSettings[(int)arcadeMode].ArcadeData = settings.ConvertTo<ArcadeMachineData>();
            }
        });
    }

    /// <summary>
    /// Golf counterpart of GetArcadeMachineSettings: it reads ArcadeMode/{mode name} and fills
    /// ArcadeData on the matching GolfArcadeModeSettings slot once that slot exists.
    /// </summary>
    public IEnumerator GetGolfArcadeModeSettings(GolfArcadeModes arcadeMode)
    {
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("dorvemexTGolf")
            .Document("GameSettings")
            .Collection("ArcadeMode")
            .Document(arcadeMode.ToString());

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        yield return new WaitUntil(() => GameModeSettings.instance.GolfArcadeModeSettings[(int)arcadeMode] != null);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        yield return snapshot.ContinueWith(task =>
        {
            DocumentSnapshot settings = task.Result;

            if (settings.Exists == true)
            {
                GameModeSettings.instance.GolfArcadeModeSettings[(int)arcadeMode].ArcadeData = settings.ConvertTo<GolfArcadeData>();
            }
        });
    }


    /// <summary>
    /// Must run after GetGolfArcadeModeSettings has filled ArcadeData, because WagerOptionsAmount
    /// both sizes the array and sets how many documents are read. Option documents are named by
    /// index, so an amount of 3 reads WagerOptions/0, /1 and /2 one after another.
    /// </summary>
    public IEnumerator GetGolfWagerOptions(GolfArcadeModes arcadeMode)
    {
        int wagerOptionsAmount = GameModeSettings.instance.GolfArcadeModeSettings[(int)arcadeMode].ArcadeData.WagerOptionsAmount;
        // The array is replaced before any read. Slots stay null until their document arrives, and
        // stay null for good if that document is missing; an amount of 0 gives an empty array and
        // no reads.
        GameModeSettings.instance.GolfArcadeModeSettings[(int)arcadeMode].WagerOptions = new GolfWagerOption[wagerOptionsAmount];


        for (int i = 0; i < wagerOptionsAmount; i++)
        {
            // Wait until db is not null
            yield return new WaitUntil(() => db != null);

            DocumentReference docref = db.Collection("dorvemexTGolf")
            .Document("GameSettings")
            .Collection("ArcadeMode")
            .Document(arcadeMode.ToString())
            .Collection("WagerOptions")
            .Document(i.ToString());

            Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

            // Wait until the snapshot is ready
            yield return new WaitUntil(() => snapshot.IsCompleted == true);

            yield return snapshot.ContinueWith(task =>
            {
                DocumentSnapshot result = task.Result;

                if (result.Exists == true)
                {
                    GameModeSettings.instance.GolfArcadeModeSettings[(int)arcadeMode].WagerOptions[i] = result.ConvertTo<GolfWagerOption>();
                }
            });
        }
    }

    /// <summary>
    /// Pool counterpart of GetGolfArcadeModeSettings, filling
    /// PoolArcadeModeSettings[mode].ArcadeData once the slot exists.
    /// </summary>
    public IEnumerator GetPoolArcadeModeSettings(PoolArcadeModes arcadeMode)
    {
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("dorvemexpool")
            .Document("GameSettings")
            .Collection("ArcadeMode")
            .Document(arcadeMode.ToString());

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        yield return new WaitUntil(() => GameModeSettings.instance.PoolArcadeModeSettings[(int)arcadeMode] != null);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        yield return snapshot.ContinueWith(task =>
        {
            DocumentSnapshot settings = task.Result;

            if (settings.Exists == true)
            {
                GameModeSettings.instance.PoolArcadeModeSettings[(int)arcadeMode].ArcadeData = settings.ConvertTo<PoolArcadeData>();
            }
        });
    }

    /// <summary>
    /// Pool counterpart of GetGolfWagerOptions: it depends on GetPoolArcadeModeSettings having
    /// filled ArcadeData first and reads WagerOptions documents named 0 up to WagerOptionsAmount
    /// minus one.
    /// </summary>
    public IEnumerator GetPoolWagerOptions(PoolArcadeModes arcadeMode)
    {
        int wagerOptionsAmount = GameModeSettings.instance.PoolArcadeModeSettings[(int)arcadeMode].ArcadeData.WagerOptionsAmount;
        GameModeSettings.instance.PoolArcadeModeSettings[(int)arcadeMode].WagerOptions = new PoolWagerOption[wagerOptionsAmount];


        for (int i = 0; i < wagerOptionsAmount; i++)
        {
            // Wait until db is not null
            yield return new WaitUntil(() => db != null);

            DocumentReference docref = db.Collection("dorvemexpool")
            .Document("GameSettings")
            .Collection("ArcadeMode")
            .Document(arcadeMode.ToString())
            .Collection("WagerOptions")
            .Document(i.ToString());

            Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

            // Wait until the snapshot is ready
            yield return new WaitUntil(() => snapshot.IsCompleted == true);

            yield return snapshot.ContinueWith(task =>
            {
                DocumentSnapshot result = task.Result;

                if (result.Exists == true)
                {
                    GameModeSettings.instance.PoolArcadeModeSettings[(int)arcadeMode].WagerOptions[i] = result.ConvertTo<PoolWagerOption>();
                }
            });
        }
    }

    #endregion

    #region Blockchain

    /// <summary>
    /// Gets information about the Blockchain that this web3 is connected to, such as Blockchain name, chain ID, coin Symbol etc.
    /// </summary>
    public IEnumerator GetBlockchainData(Action<BlockchainData> blockchainData)
    {
        // Does not wait for db, so it must run after initialization; the callback receives the
        // converted document whenever the task completes.
        DocumentReference docref = db.Collection("blockchain").Document("BlockchainData");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        BlockchainData data = snapshot.Result.ConvertTo<BlockchainData>();
        blockchainData(data);
    }
    /// <summary>
    /// Retrieves the URL data of the market document and stores it in the link manager.
    /// </summary>
    public IEnumerator GetUrlData()
    {
        // Writes the converted Market document straight into LinkManager.Instance.UrlData instead
        // of using a callback; db must already be set.
        DocumentReference docref = db.Collection("blockchain").Document("Market");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        LinkManager.Instance.UrlData = snapshot.Result.ConvertTo<UrlData>();
    }
    /// <summary>
    /// Gets Active tokens from firebase.
    /// </summary>
    public IEnumerator GetActiveTokens(Action<ActiveTokensOnFirebase> callback)
    {
        // Waits for db, so it can start early; the callback receives the converted ActiveTokens
        // document.
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("blockchain").Document("ActiveTokens");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        ActiveTokensOnFirebase data = snapshot.Result.ConvertTo<ActiveTokensOnFirebase>();
        callback(data);
    }
    /// <summary>
    /// Gets the min/max USD wager amounts for the game.
    /// </summary>
    public IEnumerator GetUsdWagerLimits(Action<MinMaxUsdWagers> callback)
    {
        // Same pattern as GetActiveTokens, for the MinMaxUsdWagers document.
        yield return new WaitUntil(() => db != null);

        DocumentReference docref = db.Collection("blockchain").Document("MinMaxUsdWagers");
        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        MinMaxUsdWagers data = snapshot.Result.ConvertTo<MinMaxUsdWagers>();
        callback(data);
    }
    #endregion

    #region Account Profile

    public IEnumerator GetAccountProfileData(Action<Accountdata> accountdata)
    {
        // Reads users/{uid}/Profile/ProfileData for the signed-in user; both db and a logged-in
        // AuthManager user must exist when this starts.
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("ProfileData");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        Accountdata ad = snapshot.Result.ConvertTo<Accountdata>();
        accountdata(ad);
    }
    #endregion

    #region Player Attributes, Stats and Data
    /// <summary>
    /// Reads users/{uid}/Profile/PlayerStats for the signed-in user.
    /// </summary>
    public IEnumerator GetPlayerStats(Action<PlayerStats> playerStats)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("PlayerStats");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        DocumentSnapshot settings = snapshot.Result;
        // A missing document means a new player: a default PlayerStats is passed to the callback
        // first and then saved, so the next load finds it. The caller therefore sees the data
        // before the save is issued.
        if (settings.Exists == true)
        {
            PlayerStats stats = settings.ConvertTo<PlayerStats>();
            playerStats(stats);
        }
        else
        {
            PlayerStats stats = new PlayerStats();
            playerStats(stats);

            //Save Player Stats
            yield return SavePlayerStatsCO(stats);
        }

    }

    /// <summary>
    /// Same pattern as GetPlayerStats for the attributes document: an existing document is
    /// converted, while a missing one produces a default PlayerAttributes that is returned and then
    /// saved.
    /// </summary>
    public IEnumerator GetPlayerAttributes(Action<PlayerAttributes> playerAttrib)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("attributes");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        DocumentSnapshot settings = snapshot.Result;
        if (settings.Exists == true)
        {
            PlayerAttributes attributes = settings.ConvertTo<PlayerAttributes>();
            playerAttrib(attributes);
        }
        else
        {
            PlayerAttributes attributes = new PlayerAttributes();
            playerAttrib(attributes);

            //Save Player Attributes
            yield return SavePlayerAttributesCO(attributes);
        }
    }

    /// <summary>
    /// Same pattern as GetPlayerStats for the PlayerData document.
    /// </summary>
    public IEnumerator GetPlayerData(Action<PlayerData> playerData)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("PlayerData");

        Task<DocumentSnapshot> snapshot = docref.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        DocumentSnapshot doc = snapshot.Result;
        // When the document is missing, the new PlayerData has both wallet flags set to true, and
        // saving it means later loads read those flags back rather than recreating them.
        if (doc.Exists == true)
        {
            PlayerData playerdata = doc.ConvertTo<PlayerData>();
            playerData(playerdata);
        }
        else
        {
            //New accounts can use different wallet functionality than actual live accounts during release phase.
            PlayerData playerdata = new PlayerData
            {
                UsingSolriLiaWallet = true,
                UsingSolriLiaPFP = true,
            };

            playerData(playerdata);

            //Save Player Data
            yield return SavePlayerDataCO(playerdata);
        }
    }

    /// <summary>
    /// SetOptions.MergeAll writes only the fields present in the object and keeps any other fields
    /// already stored; the document is created if it does not exist.
    /// </summary>
    public IEnumerator SavePlayerStatsCO(PlayerStats playerStats)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("PlayerStats");

        yield return docref.SetAsync(playerStats, SetOptions.MergeAll);
    }

    /// <summary>
    /// Merges attributes into the same document that GetPlayerAttributes reads, so the two must
    /// keep the same path.
    /// </summary>
    public IEnumerator SavePlayerAttributesCO(PlayerAttributes playerAttributes)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("attributes");

        yield return docref.SetAsync(playerAttributes, SetOptions.MergeAll);
    }

    /// <summary>
    /// Merges into the PlayerData document that GetPlayerData reads and that FindOppenentData reads
    /// for other users.
    /// </summary>
    public IEnumerator SavePlayerDataCO(PlayerData playerData)
    {
        DocumentReference docref = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Profile")
            .Document("PlayerData");

        yield return docref.SetAsync(playerData, SetOptions.MergeAll);
    }

    #endregion

    #region Find Opponent

    /// <summary>
    /// Reads another user's ProfileData by the id given. The callback runs only when the task was
    /// neither faulted nor canceled; on failure the caller gets no call at all.
    /// </summary>
    public IEnumerator FindOppenent(string userid, Action<Accountdata> callback)
    {
        DocumentReference docRef = db.Collection("users")
            .Document(userid)
            .Collection("Profile")
            .Document("ProfileData");

        Task<DocumentSnapshot> content = docRef.GetSnapshotAsync();

        yield return new WaitUntil(() => content.IsCompleted == true);
        // Both state flags are checked because IsCompleted is also true for faulted and canceled
        // tasks.
        if (content.IsCanceled == false && content.IsFaulted == false)
        {
            Accountdata ad = content.Result.ConvertTo<Accountdata>();
            callback(ad);
        }
    }

    /// <summary>
    /// Same success-only callback rule as FindOppenent, for the other user's PlayerStats document.
    /// </summary>
    public IEnumerator FindOpponentStats(string userID, Action<PlayerStats> callback)
    {
        Task<DocumentSnapshot> firebaseTask = db.Collection("users")
            .Document(userID)
            .Collection("Profile")
            .Document("PlayerStats")
            .GetSnapshotAsync();

        yield return new WaitUntil(() => firebaseTask.IsCompleted == true);
        if (firebaseTask.IsCanceled == false && firebaseTask.IsFaulted == false)
        {
            PlayerStats stats = firebaseTask.Result.ConvertTo<PlayerStats>();

            callback(stats);
        }
    }

    /// <summary>
    /// Same success-only callback rule as FindOppenent, for the other user's PlayerData document.
    /// </summary>
    public IEnumerator FindOppenentData(string userid, Action<PlayerData> callback)
    {
        DocumentReference docRef = db.Collection("users")
            .Document(userid)
            .Collection("Profile")
            .Document("PlayerData");

        Task<DocumentSnapshot> content = docRef.GetSnapshotAsync();

        yield return new WaitUntil(() => content.IsCompleted == true);
        if (content.IsCanceled == false && content.IsFaulted == false)
        {
            PlayerData pd = content.Result.ConvertTo<PlayerData>();
            callback(pd);
        }
    }

    #endregion


    #region Retrieve NFTs

    /// <summary>
    /// Retrieves the NFTs for the account logged into the game and outputs them in a list of NFT data.
    /// </summary>
    public IEnumerator GetNFTs(Action<List<NFTdata>> callback)
    {
        // Wait until db is not null
        yield return new WaitUntil(() => db != null);

        // Lists the signed-in user's nftlist subcollection; each document becomes one NFTdata
        // entry.
        CollectionReference collectionRef = db.Collection("users")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("nftlist");

        Task<QuerySnapshot> querySnapshot = collectionRef.GetSnapshotAsync(Source.Default);

        yield return new WaitUntil(() => querySnapshot.IsCompleted == true);

        // A failed or canceled query yields an empty list, so once db is set the callback runs in
        // every outcome.
        if (querySnapshot.IsFaulted || querySnapshot.IsCanceled)
        {
            callback(new List<NFTdata>());
            yield break;
        }

        List<NFTdata> newDataList = new List<NFTdata>();

        foreach (DocumentSnapshot documentSnapshot in querySnapshot.Result)
        {
            newDataList.Add(documentSnapshot.ConvertTo<NFTdata>());
        }

        callback(newDataList);
    }

    #endregion

    #region Set NFTs

    /// <summary>
    /// For each cue this builds an NFTdata with type "cue" and isNew and unavailable set to false,
    /// and writes it to the user's nftlist. The callback gets the built list after the loop; an
    /// empty cue list writes nothing and returns an empty list.
    /// </summary>
    public IEnumerator SetNFTs(List<CueDataNFT> cues, Action<List<NFTdata>> callback)
    {
        List<NFTdata> datas = new List<NFTdata>();

        for (int i = 0; i < cues.Count; i++)
        {
            NFTdata data = new NFTdata();
            data.ID = cues[i].id;
            data.isNew = false;
            data.type = "cue";
            data.unavailable = false;

            datas.Add(data);

            // The document id is ID followed by type, so cue id "42" becomes document "42cue".
            // SetAsync without options replaces any existing document of that name.
            DocumentReference docref = db.Collection("users")
                .Document(AuthManager.Instance.User.UserId)
                .Collection("nftlist")
                .Document(data.ID + data.type);

            yield return docref.SetAsync(data);
        }

        callback(datas);
    }

    /// <summary>
    /// Writes one NFT with the same id-plus-type naming as SetNFTs, replacing any document already
    /// stored under that name.
    /// </summary>
    public IEnumerator SetNFT(NFTdata newNFT)
    {
        DocumentReference docref = db.Collection("users")
                .Document(AuthManager.Instance.User.UserId)
                .Collection("nftlist")
                .Document(newNFT.ID + newNFT.type);

        yield return docref.SetAsync(newNFT);
    }


    #endregion

    #region Retrieve User Photos

    public IEnumerator GetPhotos(string PhotoName, string ImageExtension, Action<Texture> callback)
    {
        // The photo folder comes from the UserPhotosPath field of BlockchainApi's loaded
        // BlockchainData, so that data must be fetched first. The file name is PhotoName followed
        // by ImageExtension, so "avatar" and ".png" give "avatar.png".
        StorageReference storage = FirebaseManager.Instance.FirebaseStorage.GetReferenceFromUrl(BlockchainApi.instance.BlockchainData.UserPhotosPath);

        // Get specified photo from Firebase.
        Task<byte[]> content = storage.Child(PhotoName + ImageExtension).GetBytesAsync(1048576L);

        // GetBytesAsync was given a maximum of 1048576 bytes, so a larger file ends in a failed
        // task and takes the else branch.
        yield return new WaitUntil(() => content.IsCompleted);
        // Handle any errors
        if (!content.IsFaulted && !content.IsCanceled)
        {
            byte[] image_bytes = content.Result;

            // Create a Texture in Unity.
            Texture2D texture = new Texture2D(1, 1);
            // LoadImage resizes the 1x1 placeholder texture to the decoded image's dimensions and
            // replaces its pixels.
            texture.LoadImage(image_bytes);
            Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            callback?.Invoke(texture);
        }
        else
        {
            // On failure only a log line is written; the callback is not invoked.
            Debug.Log("Image download failed. Photo Name:  " + PhotoName);
        }
    }


    #endregion

    #region LEADERBOARD

    #region Get User Leaderboard Data

    /// <summary>
    /// Starts a collection-group query over every subcollection named Leaderboards, whatever parent
    /// it sits under, and regroups the documents by user. The coroutine ends right after starting
    /// the query; ContinueWithOnMainThread runs the handler later on the main thread, and that is
    /// when the callback and the LeaderboardManager update happen.
    /// </summary>
    public IEnumerator GetAllUserLeaderboardDataCO(Action<bool> callback)
    {
        yield return new WaitForUpdate();

        Query leaderBoardColQuery = db.CollectionGroup("Leaderboards");
        // The list is reset before the query, so a new call discards entries gathered by an
        // earlier one.
        usersLeaderboardData = new List<LeaderboardManager.UserLeaderboardData>();

        leaderBoardColQuery.GetSnapshotAsync(Source.Default).ContinueWithOnMainThread(t =>
        {
            if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
            {
                var querySnapshot = t.Result;
                if (querySnapshot.Count > 0)
                {
                    // Each document sits at {root}/{userId}/Leaderboards/{name}. Reference.Parent
                    // is the Leaderboards collection and its Parent is the user document, whose id
                    // is the user id, so a weekly board under the pool root for user u1 lands in
                    // u1's WeeklyPoolLeaderboard.
                    foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents)
                    {
                        // Extract the user ID from the document path
                        string userId = documentSnapshot.Reference.Parent.Parent.Id;

                        // Find or create the user data in the list
                        var userLeaderboardData = usersLeaderboardData.FirstOrDefault(u => u.UserId == userId);
                        // A user seen for the first time gets a new entry, and later documents
                        // with the same id update that entry, so a user with several boards
                        // becomes one element.
                        if (userLeaderboardData == null)
                        {
                            userLeaderboardData = new LeaderboardManager.UserLeaderboardData(userId);
                            usersLeaderboardData.Add(userLeaderboardData);
                        }

                        // Convert document data to dictionary
                        Dictionary<string, object> leaderboardDataDict = documentSnapshot.ToDictionary();
                        // path stays empty for a document under any other root, so no branch below
                        // matches and that user's entry is left without this board.
                        string path = "";
                        string collectionName = "";

                        // Determine the path and set the corresponding field
                        if (documentSnapshot.Reference.Path.Contains("DorvemexPoolLeaderBoards"))
                        {
                            path = "Pool";
                        }
                        else if (documentSnapshot.Reference.Path.Contains("DorvemexTGolfLeaderBoards"))
                        {
                            path = "Golf";
                        }
                        else if (documentSnapshot.Reference.Path.Contains("DorvemexGlobalLeaderBoards"))
                        {
                            path = "Global";
                        }

                        // The document id selects the period; an id other than the three names
                        // checked here leaves the entry unchanged.
                        collectionName = documentSnapshot.Reference.Id;
                        // Determine the specific leaderboard type based on the document ID
                        if (collectionName == "AllTimeLeaderboard")
                        {
                            if (path == "Pool")
                                userLeaderboardData.AllTimePoolLeaderboard = leaderboardDataDict;
                            else if (path == "Golf")
                                userLeaderboardData.AllTimeGolfLeaderboard = leaderboardDataDict;
                            else if (path == "Global")
                                userLeaderboardData.AllTimeXPLeaderboard = leaderboardDataDict;
                        }
                        else if (collectionName == "WeeklyLeaderboard")
                        {
                            if (path == "Pool")
                                userLeaderboardData.WeeklyPoolLeaderboard = leaderboardDataDict;
                            else if (path == "Golf")
                                userLeaderboardData.WeeklyGolfLeaderboard = leaderboardDataDict;
                            else if (path == "Global")
                                userLeaderboardData.WeeklyXPLeaderboard = leaderboardDataDict;
                        }
                        else if (collectionName == "MonthlyLeaderboard")
                        {
                            if (path == "Pool")
                                userLeaderboardData.MonthlyPoolLeaderboard = leaderboardDataDict;
                            else if (path == "Golf")
                                userLeaderboardData.MonthlyGolfLeaderboard = leaderboardDataDict;
                            else if (path == "Global")
                                userLeaderboardData.MonthlyXPLeaderboard = leaderboardDataDict;
                        }
                    }
                    // The callback runs once, after every document has been sorted into its user
                    // entry.
                    callback(true); // Indicate success
                }
                else
                {
                    Debug.LogError("DatabaseManager:: GetAllUserLeaderboardDataCO() No leaderboard data found");
                    // The empty result still reaches the manager below, which then receives an
                    // empty list.
                    callback(false); // Indicate failure (no data found)
                }
                // Pass the entire list to the LeaderboardManager
                SingletonBase<LeaderboardManager>.Instance.SetUserLeaderboardDatas(usersLeaderboardData);
            }
            else
            {
                // On a failed query the manager is not updated and keeps whatever list it had
                // before.
                Debug.LogError($"DatabaseManager:: GetAllUserLeaderboardDataCO() Error retrieving leaderboard data: {t.Exception}");
                callback(false); // Indicate failure
            }
        });
    }


    #endregion

    #region READ Leaderboard

    /// <summary>
    /// Reads this user's golf board document named path. A failed or canceled task restarts this
    /// coroutine with tryTime + 1, an existing document is converted and passed on, and a missing
    /// one yields a new empty LeaderboardData. A retry is a new coroutine, so anything waiting on
    /// this one sees it finish before the retry calls back.
    /// </summary>
    public IEnumerator GetGolfLeaderboardDataCO(string path, Action<LeaderboardData> callback, int tryTime)
    {

        //When you start the game in the device it tries to retrieve the data for the first time and it gets Null exception one (1) time. The correct data is retrieved on the second attempt
        if (tryTime >= 20)
        {
            // From the 20th retry onward every attempt raises the event again, then still goes on
            // to read.
            DatabaseLoadFailed?.Invoke();
        }

        // The path uses AccountProfile's userid, not AuthManager's, and the wait covers that id
        // and db both being set.
        yield return new WaitUntil(() => AccountProfile.instance.UserData != null && AccountProfile.instance.UserData.userid != null && db != null);

        DocumentReference docRef = db.Collection("DorvemexTGolfLeaderBoards")
            .Document(AccountProfile.instance.UserData.userid)
            .Collection("Leaderboards")
            .Document(path);

        Task<DocumentSnapshot> snapshot = docRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        // The failure checks come first so Result is read only for a task that succeeded; a
        // successful read of a missing document falls through to the else branch.
        if (snapshot.IsCanceled || snapshot.IsFaulted || snapshot.Result.Exists)
        {
            if (snapshot.IsCanceled == false && snapshot.IsFaulted == false)
            {
                LeaderboardData data = snapshot.Result.ConvertTo<LeaderboardData>();
                callback(data);
            }
            else
            {
                // The retry starts immediately; apart from the waits inside the coroutine there is
                // no delay between attempts.
                StartCoroutine(GetGolfLeaderboardDataCO(path, callback, tryTime + 1));
            }
        }
        else
        {
            // A brand-new user with no stored board gets an empty default instead of an error.
            callback(new LeaderboardData());
        }
    }

    /// <summary>
    /// Pool counterpart of GetGolfLeaderboardDataCO, with the same retry, event and empty-default
    /// rules, reading under the pool leaderboard root.
    /// </summary>
    public IEnumerator GetPoolLeaderboardDataCO(string path, Action<PoolLeaderboardData> callback, int tryTime)
    {
        //When you start the game in the device it tries to retrieve the data for the first time and it gets Null exception one (1) time. The correct data is retrieved on the second attempt
        if (tryTime >= 20)
        {
            DatabaseLoadFailed?.Invoke();
        }

        yield return new WaitUntil(() => AccountProfile.instance.UserData != null && AccountProfile.instance.UserData.userid != null && db != null);

        DocumentReference docRef = db.Collection("DorvemexPoolLeaderBoards")
            .Document(AccountProfile.instance.UserData.userid)
            .Collection("Leaderboards")
            .Document(path);

        Task<DocumentSnapshot> snapshot = docRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.IsCanceled || snapshot.IsFaulted || snapshot.Result.Exists)
        {
            if (snapshot.IsCanceled == false && snapshot.IsFaulted == false)
            {
                PoolLeaderboardData data = snapshot.Result.ConvertTo<PoolLeaderboardData>();
                callback(data);
            }
            else
            {
                StartCoroutine(GetPoolLeaderboardDataCO(path, callback, tryTime + 1));
            }
        }
        else
        {
            callback(new PoolLeaderboardData());
        }
    }

    /// <summary>
    /// Global counterpart of GetGolfLeaderboardDataCO, with the same retry, event and empty-default
    /// rules, reading under the global leaderboard root.
    /// </summary>
    public IEnumerator GetGlobalLeaderboardDataCO(string path, Action<GlobalLeaderboardData> callback, int tryTime)
    {
        //When you start the game in the device it tries to retrieve the data for the first time and it gets Null exception one (1) time. The correct data is retrieved on the second attempt
        if (tryTime >= 20)
        {
            DatabaseLoadFailed?.Invoke();
        }

        yield return new WaitUntil(() => AccountProfile.instance.UserData != null && AccountProfile.instance.UserData.userid != null && db != null);

        DocumentReference docRef = db.Collection("DorvemexGlobalLeaderBoards")
            .Document(AccountProfile.instance.UserData.userid)
            .Collection("Leaderboards")
            .Document(path);

        Task<DocumentSnapshot> snapshot = docRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.IsCanceled || snapshot.IsFaulted || snapshot.Result.Exists)
        {
            if (snapshot.IsCanceled == false && snapshot.IsFaulted == false)
            {
                GlobalLeaderboardData data = snapshot.Result.ConvertTo<GlobalLeaderboardData>();
                callback(data);
            }
            else
            {
                StartCoroutine(GetGlobalLeaderboardDataCO(path, callback, tryTime + 1));
            }
        }
        else
        {
            callback(new GlobalLeaderboardData());
        }
    }

    #endregion READ Leaderboard

    #region SAVE Leaderboard

    /// <summary>
    /// Merges leaderboardData into the user's golf board named path. The id comes from AuthManager,
    /// while the reader uses AccountProfile's userid, so both must refer to the same user for a
    /// save to be read back.
    /// </summary>
    public IEnumerator SaveGolfLeaderboardDataCO(string path, LeaderboardData leaderboardData)
    {
        DocumentReference docRef = db.Collection("DorvemexTGolfLeaderBoards")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Leaderboards")
            .Document(path);

        yield return docRef.SetAsync(leaderboardData, SetOptions.MergeAll);
        Debug.Log($"DatabaseManager:: Saved Golf Leaderboard Data for {path} : " + AuthManager.Instance.User.UserId);
    }

    public IEnumerator SavePoolLeaderboardDataCO(string path, PoolLeaderboardData leaderboardData)
    {
        DocumentReference docRef = db.Collection("DorvemexPoolLeaderBoards")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Leaderboards")
            .Document(path);

        yield return docRef.SetAsync(leaderboardData, SetOptions.MergeAll);
        Debug.Log($"DatabaseManager:: Saved Pool Leaderboard Data for {path} : " + AuthManager.Instance.User.UserId);
    }

    public IEnumerator SaveGlobalLeaderboardDataCO(string path, GlobalLeaderboardData leaderboardData)
    {
        DocumentReference docRef = db.Collection("DorvemexGlobalLeaderBoards")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("Leaderboards")
            .Document(path);

        yield return docRef.SetAsync(leaderboardData, SetOptions.MergeAll);
        Debug.Log($"DatabaseManager:: Saved Global Leaderboard Data for {path} : " + AuthManager.Instance.User.UserId);
    }

    #endregion

    #endregion

    /// <summary>
    /// Returns Firestore's server-timestamp sentinel; a written object holding it gets the server's
    /// time when the write is applied, not the device clock.
    /// </summary>
    public static object GetCurrentTimeStampForFirebaseServer()
    {
        return FieldValue.ServerTimestamp;
    }



    /// <summary>
    /// A plain method rather than a coroutine: it returns at once, and onUserNameRetrieved runs
    /// later on the main thread. The callback receives the userName field of that user's
    /// ProfileData, or null when the read failed, the document is missing or the field is absent.
    /// </summary>
    public void RetrieveUserNameByID(string userId, Action<string> onUserNameRetrieved)
    {
        DocumentReference docRef = db.Collection("users")
            .Document(userId)
            .Collection("Profile")
            .Document("ProfileData");

        docRef.GetSnapshotAsync(Source.Default).ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError($"DatabaseManager:: Error retrieving data: {task.Exception}");
                onUserNameRetrieved(null); // Invoke callback with null or default value
                return;
            }

            if (task.IsCompleted)
            {
                DocumentSnapshot snapshot = task.Result;

                if (snapshot.Exists)
                {
                    string userName;
                    // TryGetValue returns false when the document has no userName field, which
                    // leads to the null callback below.
                    if (snapshot.TryGetValue("userName", out userName))
                    {
                        Debug.Log($"Username: {userName}");
                        onUserNameRetrieved(userName); // Invoke callback with retrieved username
                    }
                    else
                    {
                        Debug.LogError("DatabaseManager:: Username field does not exist in ProfileData document.");
                        onUserNameRetrieved(null); // Invoke callback with null or default value
                    }
                }
                else
                {
                    Debug.LogError("DatabaseManager:: No ProfileData document found for the specified user ID.");
                    onUserNameRetrieved(null); // Invoke callback with null or default value
                }
            }
        });
    }

    #region Quest Manager

    /// <summary>
    /// Reads the shared Quests/{path} document, with the same retry, event and empty-default rules
    /// as the leaderboard readers. It waits for the user profile and db before building the path.
    /// </summary>
    public IEnumerator GetQuestDataCO(string path, Action<QuestData> callback, int tryTime)
    {
        //When you start the game in the device it tries to retrieve the data for the first time and it gets Null exception one (1) time. The correct data is retrieved on the second attempt
        if (tryTime >= 20)
        {
            DatabaseLoadFailed?.Invoke();
        }

        yield return new WaitUntil(() => AccountProfile.instance.UserData != null && AccountProfile.instance.UserData.userid != null && db != null);

        DocumentReference docRef = db.Collection("Quests").Document(path);

        Task<DocumentSnapshot> snapshot = docRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.IsCanceled || snapshot.IsFaulted || snapshot.Result.Exists)
        {
            if (snapshot.IsCanceled == false && snapshot.IsFaulted == false)
            {
                QuestData data = snapshot.Result.ConvertTo<QuestData>();
                callback(data);
            }
            else
            {
                StartCoroutine(GetQuestDataCO(path, callback, tryTime + 1));
            }
        }
        else
        {
            callback(new QuestData());
        }
    }

    /// <summary>
    /// Reads the user's own saved progress at QuestSaves/{uid}/QuestSaveData/{questName}, the
    /// document SaveQuestDataCO writes; a missing save yields a new QuestData.
    /// </summary>
    public IEnumerator LoadQuestDataCO(string questName, Action<QuestData> callback, int tryTime)
    {
        //When you start the game in the device it tries to retrieve the data for the first time and it gets Null exception one (1) time. The correct data is retrieved on the second attempt
        if (tryTime >= 20)
        {
            DatabaseLoadFailed?.Invoke();
        }

        yield return new WaitUntil(() => AccountProfile.instance.UserData != null && AccountProfile.instance.UserData.userid != null && db != null);

        DocumentReference docRef = db.Collection("QuestSaves").Document(AuthManager.Instance.User.UserId).Collection("QuestSaveData").Document(questName);

        Task<DocumentSnapshot> snapshot = docRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.IsCanceled || snapshot.IsFaulted || snapshot.Result.Exists)
        {
            if (snapshot.IsCanceled == false && snapshot.IsFaulted == false)
            {
                QuestData data = snapshot.Result.ConvertTo<QuestData>();
                callback(data);
            }
            else
            {
                StartCoroutine(LoadQuestDataCO(questName, callback, tryTime + 1));
            }
        }
        else
        {
            callback(new QuestData());
        }
    }


    /// <summary>
    /// The document id is questData.QuestName, so a save and LoadQuestDataCO meet only when the
    /// same quest name is used.
    /// </summary>
    public IEnumerator SaveQuestDataCO(QuestData questData)
    {
        DocumentReference docRef = db.Collection("QuestSaves")
            .Document(AuthManager.Instance.User.UserId)
            .Collection("QuestSaveData")
            .Document(questData.QuestName);

        yield return docRef.SetAsync(questData, SetOptions.MergeAll);
        Debug.Log($"Saving Quests for {questData.QuestName} : " + AuthManager.Instance.User.UserId);
    }
    #endregion Quest Manager

    #region Save Results and Get Results

    /// <summary>
    /// Saves game results to database.
    /// </summary>
    public IEnumerator SaveResult(string gameName, PoolGameResult poolResult = null, GolfGameResult golfResult = null,
        Par3GameResult par3Result = null, ArcadeMachineResult arcadeMachineResult = null, CheatingResult cheatingResult = null)
    {
        // The collection is "DataCollection" plus gameName, so "Pool" gives DataCollectionPool,
        // the collection GetPoolGameResults reads.
        string collectionName = "DataCollection" + gameName;
        // Yielding the started coroutine waits for it to finish, so documentNumber is set before
        // it is read. With 7 documents stored, the first name tried is "Result 8".
        yield return StartCoroutine(GetAmountOfDocuments(collectionName, SetDocumentNumber));

        string newDocument = "Result " + documentNumber.ToString();

        DocumentReference docRef = db.Collection(collectionName).Document(newDocument);

        object result = null;
        // The switch picks the argument that matches gameName; an unknown name or a null argument
        // leaves result null, so the loop below never runs and nothing is written.
        switch (gameName)
        {
            case "Pool":
                result = poolResult;
                break;
            case "Golf":
                result = golfResult;
                break;
            case "Par3":
                result = par3Result;
                break;
            case "ArcadeMachine":
                result = arcadeMachineResult;
                break;
            case "Cheating":
                result = cheatingResult;
                break;
        }

        // number starts at documentNumber and goes up by one each time a name turns out to be
        // taken.
        int number = documentNumber;
        while (result != null)
        {
            // Inside the transaction the target is read first; if it already exists the function
            // returns false without writing, otherwise it sets result. The read and the write
            // commit together, so a name taken by another save is never overwritten.
            Task<bool> write = db.RunTransactionAsync(transaction => transaction.GetSnapshotAsync(docRef).ContinueWith(read =>
            {
                if (read.Result.Exists)
                {
                    return false;
                }
                transaction.Set(docRef, result);
                return true;
            }));
            yield return new WaitUntil(() => write.IsCompleted);

            // The loop stops on success or on a failed or canceled transaction; only a false
            // result, meaning the name was taken, leads to another try. If "Result 8" exists,
            // number becomes 9 and "Result 9" is tried next.
            if (write.IsFaulted || write.IsCanceled || write.Result)
            {
                break;
            }

            // The name is already taken, so the next number is tried.
            number++;
            docRef = db.Collection(collectionName).Document("Result " + number.ToString());
        }
    }

    /// <summary>
    /// Gets the amount of Documents in a collection.
    /// </summary>
    public IEnumerator GetAmountOfDocuments(string collectionName, Action<int> amount)
    {
        // Reads the whole collection only to report its document count; an empty collection
        // reports 0.
        CollectionReference collectionRef = db.Collection(collectionName);

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        QuerySnapshot query = snapshot.Result;

        int count = query.Documents.Count();

        amount(count);
    }

    private void SetDocumentNumber(int documents)
    {
        // The +1 turns a count into the next one-based number, so an empty collection makes the
        // first save "Result 1".
        documentNumber = documents + 1;
    }

    /// <summary>
    /// Grabs all POOL game results.
    /// </summary>
    public IEnumerator GetPoolGameResults(Action<List<PoolGameResult>> gameResult)
    {
        // Converts every document in DataCollectionPool. The callback runs only when at least one
        // document exists, so an empty collection produces no call.
        CollectionReference collectionRef = db.Collection("DataCollectionPool");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.Result.Count > 0)
        {
            List<PoolGameResult> results = new List<PoolGameResult>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<PoolGameResult>());
            }

            gameResult(results);
        }
    }

    /// <summary>
    /// Grabs all GOLF game results.
    /// </summary>
    public IEnumerator GetGolfGameResults(Action<List<GolfGameResult>> gameResult)
    {
        // Same as GetPoolGameResults, for DataCollectionGolf, including no callback when the
        // collection is empty.
        CollectionReference collectionRef = db.Collection("DataCollectionGolf");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.Result.Count > 0)
        {
            List<GolfGameResult> results = new List<GolfGameResult>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<GolfGameResult>());
            }

            gameResult(results);
        }
    }

    /// <summary>
    /// Grabs all Par3 game results.
    /// </summary>
    public IEnumerator GetPar3GameResults(Action<List<Par3GameResult>> gameResult)
    {
        // Same as GetPoolGameResults, for DataCollectionPar3, including no callback when the
        // collection is empty.
        CollectionReference collectionRef = db.Collection("DataCollectionPar3");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.Result.Count > 0)
        {
            List<Par3GameResult> results = new List<Par3GameResult>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<Par3GameResult>());
            }

            gameResult(results);
        }
    }

    /// <summary>
    /// Grabs all Arcade Machine game results.
    /// </summary>
    public IEnumerator GetArcadeMachineResults(Action<List<ArcadeMachineResult>> gameResult)
    {
        // Same as GetPoolGameResults, for DataCollectionArcadeMachine, including no callback when
        // the collection is empty.
        CollectionReference collectionRef = db.Collection("DataCollectionArcadeMachine");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.Result.Count > 0)
        {
            List<ArcadeMachineResult> results = new List<ArcadeMachineResult>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<ArcadeMachineResult>());
            }

            gameResult(results);
        }
    }

    /// <summary>
    /// Grabs all Cheating game results.
    /// </summary>
    public IEnumerator GetCheatingResults(Action<List<CheatingResult>> cheatingResult)
    {
        // Same as GetPoolGameResults, for DataCollectionCheating, including no callback when the
        // collection is empty.
        CollectionReference collectionRef = db.Collection("DataCollectionCheating");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        if (snapshot.Result.Count > 0)
        {
            List<CheatingResult> results = new List<CheatingResult>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<CheatingResult>());
            }

            cheatingResult(results);
        }
    }

    #endregion

    #region Get and Save Legacy Users

    /// <summary>
    /// Get legacy users.
    /// </summary>
    public IEnumerator GetLegacyUsers(Action<List<LegacyUserData>> legacyUsers)
    {
        Debug.Log("DatabaseManager:: Retrieving legacy users...");

        // Reads the entire legacy_users collection in one query; db must already be set.
        CollectionReference collectionRef = db.Collection("legacy_users");

        Task<QuerySnapshot> snapshot = collectionRef.GetSnapshotAsync(Source.Default);

        // Wait until the snapshot is ready
        yield return new WaitUntil(() => snapshot.IsCompleted == true);

        // The callback runs only when at least one legacy user exists, so callers waiting on an
        // empty collection get no call.
        if (snapshot.Result.Count > 0)
        {
            List<LegacyUserData> results = new List<LegacyUserData>();
            foreach (DocumentSnapshot snapshots in snapshot.Result.Documents)
            {
                results.Add(snapshots.ConvertTo<LegacyUserData>());
            }

            legacyUsers(results);
        }
    }

    /// <summary>
    /// Update and save updates legacy user data here.
    /// </summary>
    public IEnumerator SaveChangesForLegacyUser(LegacyUserData legacyUser)
    {
        // The document id is legacyUser.uid, and MergeAll keeps stored fields that the object does
        // not carry.
        DocumentReference docRef = db.Collection("legacy_users").Document(legacyUser.uid);
        yield return docRef.SetAsync(legacyUser, SetOptions.MergeAll);
        Debug.Log($"DatabaseManager:: Saved changes for legacy user: {legacyUser.uid}");
    }

    #endregion
}
