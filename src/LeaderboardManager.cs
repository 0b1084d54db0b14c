/*
 * Caches leaderboard data that DatabaseManager coroutines fetch, and writes it back on request.
 * While this component is enabled, each AuthManager.LoggedIn event starts nine fetches: weekly,
 * monthly and all-time data for each of three groups (global, golf, pool). The same event also
 * starts one fetch of all users' data. The fetches run as separate coroutines that nothing waits
 * on, so the properties fill in any order and keep their earlier value until their own callback
 * runs. The Save methods send whatever the properties hold at the moment they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Firestore;

public class LeaderboardManager : SingletonBase<LeaderboardManager>
{
 
    /// <summary>
    /// Each path string is used for both the fetch and the save of that period in all three groups,
    /// so changing one moves the weekly, monthly or all-time data for global, golf and pool
    /// together.
    /// </summary>
    private const string WEEKLY_DATA_PATH = "WeeklyLeaderboard";
    private const string MONTHLY_DATA_PATH = "MonthlyLeaderboard";
    private const string ALLTIME_DATA_PATH = "AllTimeLeaderboard";

    /// <summary>
    /// These properties are assigned only by the fetch callbacks below and read by the matching
    /// Save method.
    /// </summary>
    public GlobalLeaderboardData GlobalWeeklyLeaderboardData { get; private set; }
    public GlobalLeaderboardData GlobalMonthlyLeaderboardData { get; private set; }
    public GlobalLeaderboardData GlobalAllTimeLeaderboardData { get; private set; }

    public LeaderboardData GolfWeeklyLeaderboardData { get; private set; }
    public LeaderboardData GolfMonthlyLeaderboardData { get; private set; }
    public LeaderboardData GolfAllTimeLeaderboardData { get; private set; }

    public PoolLeaderboardData PoolWeeklyLeaderboardData { get; private set; }
    public PoolLeaderboardData PoolMonthlyLeaderboardData { get; private set; }
    public PoolLeaderboardData PoolAllTimeLeaderboardData { get; private set; }

    /// <summary>
    /// Assigned only through SetUserLeaderboardDatas; the login fetch of all users' data does not
    /// write to it here.
    /// </summary>
    private List<UserLeaderboardData> usersLeaderboardData;


    #region Subscriptions
    //Subscribe to the login event so the leaderboard data is fetched once the user is logged in
    private void OnEnable()
    {
        // Because the handlers are added here and removed in OnDisable, a login while this
        // component is disabled starts no fetch. Each later login runs all four fetches again and
        // overwrites the cached values.
        AuthManager.LoggedIn += GetGlobalLeaderboardDatas;
        AuthManager.LoggedIn += GetGolfLeaderboardDatas;
        AuthManager.LoggedIn += GetPoolLeaderboardDatas;
        AuthManager.LoggedIn += GetAllUserLeaderboardData;
    }

    private void OnDisable()
    {
        AuthManager.LoggedIn -= GetGlobalLeaderboardDatas;
        AuthManager.LoggedIn -= GetGolfLeaderboardDatas;
        AuthManager.LoggedIn -= GetPoolLeaderboardDatas;
        AuthManager.LoggedIn -= GetAllUserLeaderboardData;
    }
    #endregion



    /// <summary>
    /// Stores the caller's list reference, so later changes the caller makes to that list are
    /// visible through GetUserLeaderboardDatas.
    /// </summary>
    public void SetUserLeaderboardDatas(List<UserLeaderboardData> usersLeaderboardData)
    {
        this.usersLeaderboardData = usersLeaderboardData;
    }

    public List<UserLeaderboardData> GetUserLeaderboardDatas()
    {
        return usersLeaderboardData;
    }

    /// <summary>
    /// A parameterless wrapper, so the login event can start the coroutine through a plain method.
    /// </summary>
    private void GetAllUserLeaderboardData()
    {
        StartCoroutine(GetAllUserLeaderboardDataCO());
    }

    /// <summary>
    /// Public and returned as an IEnumerator, so another coroutine can yield on it and resume only
    /// after DatabaseManager's fetch ends. The callback receives only a success flag and logs it;
    /// no data is kept here.
    /// </summary>
    public IEnumerator GetAllUserLeaderboardDataCO()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetAllUserLeaderboardDataCO(result =>
        {
            if (result)
            {
                Debug.Log("LeaderboardManager:: Leaderboard data retrieved successfully");
                return;
            }
            Debug.LogError("LeaderboardManager:: Failed to retrieve leaderboard data");
            return;
        }));
    }
   
    #region Golf Leaderboard 
    /// <summary>
    /// Starts three fetches at once and returns without waiting. Each lambda writes only its own
    /// period's property, so the order in which they finish does not matter.
    /// </summary>
    private void GetGolfLeaderboardDatas()
    {
        DatabaseManager databaseManager = DatabaseManager.instance;
        // The trailing argument 1 is passed the same way in all nine fetch calls; DatabaseManager
        // decides what it means.
        StartCoroutine(databaseManager.GetGolfLeaderboardDataCO(WEEKLY_DATA_PATH, (leaderboardData) =>
        {
            GolfWeeklyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetGolfLeaderboardDataCO(MONTHLY_DATA_PATH, (leaderboardData) =>
        {
            GolfMonthlyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetGolfLeaderboardDataCO(ALLTIME_DATA_PATH, (leaderboardData) =>
        {
            GolfAllTimeLeaderboardData = leaderboardData;
        }, 1));
    }

    /// <summary>
    /// Does nothing when no DatabaseManager instance exists. Otherwise it starts three saves in
    /// parallel, each given the value its property holds right now. If called before the login
    /// fetches finish, a save can receive a property that has not been filled yet.
    /// </summary>
    public void SaveGolfLeaderboardDatas()
    {
        if (DatabaseManager.instance == null)
            return;

        DatabaseManager databaseManager = DatabaseManager.instance;
        // Save weekly leaderboard data
        StartCoroutine(databaseManager.SaveGolfLeaderboardDataCO(WEEKLY_DATA_PATH, GolfWeeklyLeaderboardData));
        // Save monthly leaderboard data
        StartCoroutine(databaseManager.SaveGolfLeaderboardDataCO(MONTHLY_DATA_PATH, GolfMonthlyLeaderboardData));
        // Save all-time leaderboard data
        StartCoroutine(databaseManager.SaveGolfLeaderboardDataCO(ALLTIME_DATA_PATH, GolfAllTimeLeaderboardData));
    }
    #endregion

    #region Pool Leaderboard
    /// <summary>
    /// Same pattern as the golf fetch, but filling the three Pool properties.
    /// </summary>
    private void GetPoolLeaderboardDatas()
    {
        DatabaseManager databaseManager = DatabaseManager.instance;
        StartCoroutine(databaseManager.GetPoolLeaderboardDataCO(WEEKLY_DATA_PATH, (leaderboardData) =>
        {
            PoolWeeklyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetPoolLeaderboardDataCO(MONTHLY_DATA_PATH, (leaderboardData) =>
        {
            PoolMonthlyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetPoolLeaderboardDataCO(ALLTIME_DATA_PATH, (leaderboardData) =>
        {
            PoolAllTimeLeaderboardData = leaderboardData;
        }, 1));
    }

    /// <summary>
    /// Same guard and parallel saves as SaveGolfLeaderboardDatas, applied to the Pool properties.
    /// </summary>
    public void SavePoolLeaderboardDatas()
    {
        if (DatabaseManager.instance == null)
            return;

        DatabaseManager databaseManager = DatabaseManager.instance;
        // Save weekly leaderboard data
        StartCoroutine(databaseManager.SavePoolLeaderboardDataCO(WEEKLY_DATA_PATH, PoolWeeklyLeaderboardData));
        // Save monthly leaderboard data
        StartCoroutine(databaseManager.SavePoolLeaderboardDataCO(MONTHLY_DATA_PATH, PoolMonthlyLeaderboardData));
        // Save all-time leaderboard data
        StartCoroutine(databaseManager.SavePoolLeaderboardDataCO(ALLTIME_DATA_PATH, PoolAllTimeLeaderboardData));
    }
    #endregion

    #region Global Leaderboard
    /// <summary>
    /// Same pattern as the golf fetch, but filling the three Global properties.
    /// </summary>
    private void GetGlobalLeaderboardDatas()
    {
        DatabaseManager databaseManager = DatabaseManager.instance;
        StartCoroutine(databaseManager.GetGlobalLeaderboardDataCO(WEEKLY_DATA_PATH, (leaderboardData) =>
        {
            GlobalWeeklyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetGlobalLeaderboardDataCO(MONTHLY_DATA_PATH, (leaderboardData) =>
        {
            GlobalMonthlyLeaderboardData = leaderboardData;
        }, 1));

        StartCoroutine(databaseManager.GetGlobalLeaderboardDataCO(ALLTIME_DATA_PATH, (leaderboardData) =>
        {
            GlobalAllTimeLeaderboardData = leaderboardData;
        }, 1));
    }

    /// <summary>
    /// Same guard and parallel saves as the golf version, using the Global properties.
    /// </summary>
    public void SaveGlobalLeaderboardDatas()
    {
        if (DatabaseManager.instance == null)
            return;

        DatabaseManager databaseManager = DatabaseManager.instance;
        // Save weekly leaderboard data
        StartCoroutine(databaseManager.SaveGlobalLeaderboardDataCO(WEEKLY_DATA_PATH, GlobalWeeklyLeaderboardData));
        // Save monthly leaderboard data
        StartCoroutine(databaseManager.SaveGlobalLeaderboardDataCO(MONTHLY_DATA_PATH, GlobalMonthlyLeaderboardData));
        // Save all-time leaderboard data
        StartCoroutine(databaseManager.SaveGlobalLeaderboardDataCO(ALLTIME_DATA_PATH, GlobalAllTimeLeaderboardData));
    }
    #endregion

    /// <summary>
    /// One user's entries across three categories (pool, golf, XP) and three periods (weekly,
    /// monthly, all-time), each held as a string-keyed dictionary.
    /// </summary>
    public class UserLeaderboardData
    {
        public string UserId { get; set; }

        //Pool leaderboard data
        public Dictionary<string, object> WeeklyPoolLeaderboard { get; set; }

        //Golf leaderboard data
        public Dictionary<string, object> WeeklyGolfLeaderboard { get; set; }

        //XP leaderboard data
        public Dictionary<string, object> WeeklyXPLeaderboard { get; set; }

        public Dictionary<string, object> MonthlyPoolLeaderboard { get; set; }
        public Dictionary<string, object> MonthlyGolfLeaderboard { get; set; }
        public Dictionary<string, object> MonthlyXPLeaderboard { get; set; }
        public Dictionary<string, object> AllTimePoolLeaderboard { get; set; }
        public Dictionary<string, object> AllTimeGolfLeaderboard { get; set; }
        public Dictionary<string, object> AllTimeXPLeaderboard { get; set; }

        /// <summary>
        /// All nine dictionaries start empty rather than null, so callers can add entries or read
        /// Count straight after construction.
        /// </summary>
        public UserLeaderboardData(string userId)
        {
            UserId = userId;
            WeeklyPoolLeaderboard = new Dictionary<string, object>();
            WeeklyGolfLeaderboard = new Dictionary<string, object>();
            WeeklyXPLeaderboard = new Dictionary<string, object>();
            MonthlyPoolLeaderboard = new Dictionary<string, object>();
            MonthlyGolfLeaderboard = new Dictionary<string, object>();
            MonthlyXPLeaderboard = new Dictionary<string, object>();
            AllTimeGolfLeaderboard = new Dictionary<string, object>();
            AllTimePoolLeaderboard = new Dictionary<string, object>();
            AllTimeXPLeaderboard = new Dictionary<string, object>();
        }

        /// <summary>
        /// Returns the dictionary whose property name matches leaderboardType exactly. The same
        /// instance is returned, not a copy, so edits go straight into this object. The match is
        /// case-sensitive: "AllTimeXPLeaderboard" returns AllTimeXPLeaderboard, while
        /// "alltimeXPLeaderboard" or any other unknown string returns null, so callers must check
        /// for null.
        /// </summary>
        public Dictionary<string, object> GetLeaderboardDictionary(string leaderboardType)
        {
            switch (leaderboardType)
            {
                case "WeeklyPoolLeaderboard": return WeeklyPoolLeaderboard;
                case "WeeklyGolfLeaderboard": return WeeklyGolfLeaderboard;
                case "WeeklyXPLeaderboard": return WeeklyXPLeaderboard;
                case "MonthlyPoolLeaderboard": return MonthlyPoolLeaderboard;
                case "MonthlyGolfLeaderboard": return MonthlyGolfLeaderboard;
                case "MonthlyXPLeaderboard": return MonthlyXPLeaderboard;
                case "AllTimePoolLeaderboard": return AllTimePoolLeaderboard;
                case "AllTimeGolfLeaderboard": return AllTimeGolfLeaderboard;
                case "AllTimeXPLeaderboard": return AllTimeXPLeaderboard;
                default: return null;
            }
        }
    }
}
