/*
 * Holds match, arcade, wager and reward settings as one singleton that persists across scenes,
 * plus the Firestore data shapes those settings are read into. Each change of active scene resets
 * per-match counters. LoadDBValues fills the per-mode arrays by enum index through DatabaseManager
 * coroutines, then loads hub, level-up, win-percentage, best-score and reward data, and last reads
 * the SP admin document. Several setters turn an int into both a stored value and a derived flag,
 * and SaveGameData merges best scores into the signed-in user's profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Extensions;
using Firebase.Firestore;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// A wager choice for one pool arcade mode, mapped from Firestore by property name; when wagering
/// is on, SetPoolArcadeTimer copies its Time into ArcadeTimer.
/// </summary>
[System.Serializable]
[FirestoreData]
public class PoolWagerOption
{
    [FirestoreProperty]
    public int DifficultyLevel { get; set; }
    [FirestoreProperty]
    public int Time { get; set; }
    [FirestoreProperty]
    public int BallsToPot { get; set; }
    [FirestoreProperty]
    public float Odds { get; set; }

}

/// <summary>
/// The golf counterpart of the pool wager option, also mapped field by field from Firestore.
/// </summary>
[System.Serializable]
[FirestoreData]
public class GolfWagerOption
{
    [FirestoreProperty]
    public int DifficultyLevel { get; set; }
    [FirestoreProperty]
    public int Shots { get; set; }
    [FirestoreProperty]
    public float Distance { get; set; }
    [FirestoreProperty]
    public int Score { get; set; }
    [FirestoreProperty]
    public float Odds { get; set; }
}

[FirestoreData]
public class CueSettingsdata
{
    [FirestoreProperty]
    public int AccuracyMin { get; set; }
    [FirestoreProperty]
    public int StrengthMin { get; set; }
    [FirestoreProperty]
    public int StrengthMax { get; set; }
}

/// <summary>
/// Filled from the SPStats document at the end of LoadDBValues, but only if that document exists.
/// </summary>
[FirestoreData]
public class SPAdminSettings
{
    [FirestoreProperty]
    public int Player { get; set; }
    [FirestoreProperty]
    public int Cue { get; set; }
    
    [FirestoreProperty]
    public int Karma { get; set; }
    
    [FirestoreProperty]
    public bool UseRemoteSettings { get; set; }
}
[System.Serializable]
[FirestoreData]
public class GameRewardsPercentageChance
{
    [FirestoreProperty]
    public int SpWinPercentage { get; set; }

    [FirestoreProperty]
    public int TokenWinPercentage { get; set; }

    [FirestoreProperty]
    public int XpWinPercentage { get; set; }
}
[System.Serializable]
[FirestoreData]
public class GolfGameRewardsType
{
    [FirestoreProperty]
    public string RewardName { get; set; }
    
    [FirestoreProperty]
    public string Description { get; set; }

    [FirestoreProperty]
    public int Tokens { get; set; }

    [FirestoreProperty]
    public int SP { get; set; }

    [FirestoreProperty]
    public int XP { get; set; }
    [FirestoreProperty]
    public string Message { get; set; }
    [FirestoreProperty]
    public int Score { get; set; }
    
}
[System.Serializable]
[FirestoreData]
public class PoolGameRewardsType
{
    [FirestoreProperty]
    public string RewardName { get; set; }
    
    [FirestoreProperty]
    public string Description { get; set; }

    [FirestoreProperty]
    public int Tokens { get; set; }

    [FirestoreProperty]
    public int SP { get; set; }

    [FirestoreProperty]
    public int XP { get; set; }
    [FirestoreProperty]
    public string Message { get; set; }

}

/// <summary>
/// SaveGameData writes this with a merge, so fields that are stored in Firestore but absent from
/// this class are kept.
/// </summary>
[System.Serializable]
[FirestoreData]
public class GameBestScoresData
{
    [FirestoreProperty]
    public int ComboBest { get; set; }

    [FirestoreProperty]
    public int ComboCurrent { get; set; }
    [FirestoreProperty]
    public int SpeedBestTime { get; set; }
    [FirestoreProperty]
    public int SpeedBestPotScore { get; set; }
    [FirestoreProperty]
    public int ColourBestPotScore { get; set; }

}

[System.Serializable]
[FirestoreData]
public class LevelUpBlockedByWageredAmount
{
    [FirestoreProperty]
    public int[] Levels { get; set; }
    [FirestoreProperty]
    public float[] TotalUsdWagered { get; set; }
}
[Serializable]
public class BallChecker
{
    /// <summary>
    /// Range only limits the Inspector slider; code can still assign any int.
    /// </summary>
    [Range(0f, 17f)] public int ScoreCount;

    public int
        WinPercentage;
}

[Serializable]
public class ModeChecker
{
    public GolfArcadeModes type;
    public BallChecker[] CheckBalls;
    public float ArcadeTime;
}

/// <summary>
/// Reached through the static instance; a second copy destroys itself in Awake, so only the first
/// one survives scene loads.
/// </summary>
public class GameModeSettings : MonoBehaviour
{
    public FirebaseFirestore db;
    public static GameModeSettings instance;
    public int CushionHitCount;

    [Header("Global Settings")] public float MaxDisconnectionTime;
    public float MaxLoadingTime;
    public int NumberOfMatchBalls = 16;
    public int Frames = 1;
    public float ArcadeTimer;
    public float ArcadeCurrentTime;

    public int CurrentPotRowCount;
    public float CurrentDropChance;
    public int ArcadeRowCount;
    public int lastPlayerToBreak;
    public int CurrentPlayerID;
    public int FrameCount;
    public int FramesToWin;
    public int FrameWon;
    public int FrameOppenentWon;
    public int WhoWonLastFrame;
    public bool WonMatch;
        
    
    public int AimLine;
    public int PocketSize;

    //CueSettings
    public float MinimumAimLineLength;
    
    public float MinimumAimTargetLineLength;

    /// <summary>
    /// A value of 0 passed to SetShotTimer turns the timer off and stores a large placeholder here
    /// instead.
    /// </summary>
    public int ShotClock;
    public float TouchSensitivity;

    public int StartXp;
    public int GainedXp;
    public int GainedTokens;
    public int GainedSkillPoints;
    public int StartLevel;
    public string CurrentGameId;
    public int TotalAttributePoints;
    public bool IsUsingTimer;

    public float MaxCuePower;
    public float MinCuePower;
    public bool IsTopDownView;

    [Header("ARCADE WIN")] 
    public ModeChecker[] ArcadeModeChecks;
    public GameRewardsPercentageChance PercentageWinChance;


    /// <summary>
    /// Set to true in Awake, and the private setter means only this class changes it;
    /// SetPoolArcadeTimer branches on it.
    /// </summary>
    [field:SerializeField]public bool WageringEnabled { get; private set; }

   
    [field: SerializeField]
    public float WagerAmount { get; set; }

    [field: SerializeField]
    public float WinAmount { get; set; }

    [field: SerializeField]
    public int MinimumBet { get; set; }

    [field: SerializeField]
    public string BetActiveTokenName { get; set; }

    public GameBestScoresData BestScores;
    public LevelUpBlockedByWageredAmount BlockedLevelUp;
    /// <summary>
    /// SetUsingBets sets both the raw int here and the IsBettingEnabled flag below it.
    /// </summary>
    public int bettingEnabled;
    public bool IsBettingEnabled;
    public ArcadeMachineModechecker[] ArcadeMachineModeSettings;
    public GolfArcadedModechecker[] GolfArcadeModeSettings;
    public PoolArcadedModechecker[] PoolArcadeModeSettings;
    public GolfGameRewardsType[] GolfGameRewardsList;
    public PoolGameRewardsType[] PoolGameRewardsList;
    public GolfWagerOption golfWagerOptionSelected;
    public PoolWagerOption poolWagerOptionSelected;
    public HubSettingsData HubSettings;
    public SPAdminSettings SPStatsSettings;
    private DocumentReference BestScoresRef;
    private DocumentReference SPAdmin;

    private void Awake()
    {
        // The duplicate returns before touching instance, so the first copy keeps its loaded
        // settings.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);
        // Created here so SaveGameData has an object to write even before any database load
        // replaces it.
        BestScores = new GameBestScoresData();
       WageringEnabled = true;
        
    }

    /// <summary>
    /// Subscribed in Start, so every switch of active scene clears frame tallies and per-match
    /// gains.
    /// </summary>
    private void SceneManager_activeSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
    {
        ResetGameSettings();
    }

    /// <summary>
    /// Rolls only when the player owns chip NFTs and has one selected. Random.Range(0,
    /// CurrentDropChance) can exceed 1 only if CurrentDropChance is above 1; with 4, for example,
    /// the roll passes about (4 - 1) / 4 = 75% of the time.
    /// </summary>
    public void CheckDropChance()
    {
        if (InventoryManager.Instance.AllChipNFTs.Count > 0 &&
            InventoryManager.Instance.CurrentNFTChip != null)
        {
            if (Random.Range(0.0f, CurrentDropChance) > 1.0f)
            {
                DropChanceRewarded();
            }
        }
    }

    public void DropChanceRewarded()
    {
    }

    /// <summary>
    /// Clears only the row counters between frames and leaves the won-frame tallies alone.
    /// </summary>
    public void ResetFrame()
    {
        CurrentPotRowCount = 0;
        ArcadeRowCount = 0;
    }

    /// <summary>
    /// Clears progress and gains only; frame length, aim, timer and betting settings are kept.
    /// </summary>
    public void ResetGameSettings()
    {
        FrameCount = 0;
        ArcadeRowCount = 0;
        CurrentPotRowCount = 0;
        GainedSkillPoints = 0;
        GainedTokens = 0;
        GainedXp = 0;
        StartXp = 0;
        StartLevel = 0;
        FrameWon = 0;
        FrameOppenentWon = 0;
        ModeSelector.IsSpectating = false;
    }

    public bool IsAimLineEnabled = true;

    public void ResetAimLine()
    {
        IsAimLineEnabled = true;
        AimLine = 1;
    }

    public void ChangeSensitivity()
    {
    }

    private void Start()
    {
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        // Reads the stored sensitivity, or 0.5 if it was never saved; SetGameSensitivity writes
        // the same key.
        TouchSensitivity = PlayerPrefs.GetFloat("Sensitivity", 0.5f);
    }

    void setDefaults()
    {
        BestScores.ComboBest = 0;
        BestScores.ComboCurrent = 0 ;
    }

    /// <summary>
    /// The loop casts each golf index to a pool mode as well, so pool settings load for as many
    /// modes as golf has. PoolArcadeModeSettings and GolfArcadeModeSettings each need a slot per
    /// index, or the name setters throw IndexOutOfRangeException.
    /// </summary>
    public IEnumerator LoadDBValues()
    {
        var length = Enum.GetValues(typeof(GolfArcadeModes)).Length;
        for (int i = 0; i < length; i++)
        {
            GolfArcadeModes arcadeMode = (GolfArcadeModes)i;
            SetGolfArcadeName(arcadeMode);
            
            PoolArcadeModes poolArcadeMode = (PoolArcadeModes)i;
            SetPoolArcadeName(poolArcadeMode);
            yield return DatabaseManager.instance.GetGolfArcadeModeSettings(arcadeMode);

            yield return DatabaseManager.instance.GetGolfWagerOptions(arcadeMode);
            yield return DatabaseManager.instance.GetPoolArcadeModeSettings(poolArcadeMode);
            yield return DatabaseManager.instance.GetPoolWagerOptions(poolArcadeMode);
        }

        length = Enum.GetValues(typeof(ArcadeGameData.ArcadeGameModes)).Length;
        for (int i = 0; i < length; i++)
        {
            ArcadeGameData.ArcadeGameModes arcadeMode = (ArcadeGameData.ArcadeGameModes)i;
            SetArcadeMachineName(arcadeMode);

            yield return DatabaseManager.instance.GetArcadeMachineSettings(arcadeMode);
        }

        yield return StartCoroutine(DatabaseManager.instance.GetHubSettings(GetHubSettings));
        yield return StartCoroutine(DatabaseManager.instance.GetBlockedLevelUp());
        yield return StartCoroutine(DatabaseManager.instance.GetWinPercentages());
        yield return StartCoroutine(DatabaseManager.instance.GetBestScores());
        yield return StartCoroutine(DatabaseManager.instance.GetGolfGameRewards());
        yield return StartCoroutine(DatabaseManager.instance.GetPoolGameRewards());
        // db is taken only here, so SaveGameData works only after LoadDBValues has reached this
        // line.
        db = FirebaseManager.Instance.FirebaseDb;
        
        SPAdmin = db.Collection("dorvemexTGolf").Document("SPStats");
        
        // The read is asynchronous and its continuation runs on the main thread; the coroutine
        // ends without waiting for it, and SPStatsSettings stays as it was if the document is
        // missing.
        SPAdmin.GetSnapshotAsync()
            .ContinueWithOnMainThread(task =>
            {
                if (task.Result.Exists)
                {
                    SPStatsSettings = task.Result.ConvertTo<SPAdminSettings>();
                }
            });
    }

    private void GetHubSettings(HubSettingsData hubSettingsData)
    {
        HubSettings = hubSettingsData;
    }
    /// <summary>
    /// Needs a signed-in AuthManager user and db set by LoadDBValues; the path is
    /// users/{uid}/Profile/bestscores.
    /// </summary>
    public void SaveGameData()
    {
        BestScoresRef = db.Collection("users").Document(AuthManager.Instance.User.UserId)
            .Collection("Profile").Document("bestscores");

        if (BestScores != null)
            BestScoresRef.SetAsync(BestScores as object, SetOptions.MergeAll).ContinueWithOnMainThread(task =>
            {
            });
    }

    /// <summary>
    /// Names come from the enum's ToString, so SetPoolArcadeTimer can later match a mode to its
    /// settings entry by string.
    /// </summary>
    private void SetArcadeMachineName(ArcadeGameData.ArcadeGameModes arcadeMode)
    {
        ArcadeMachineModeSettings[(int)arcadeMode].ArcadeTypeName = arcadeMode.ToString();
    }

    private void SetGolfArcadeName(GolfArcadeModes arcadeMode)
    {
        GolfArcadeModeSettings[(int)arcadeMode].ArcadeTypeName = arcadeMode.ToString();
    }

    private void SetPoolArcadeName(PoolArcadeModes arcadeMode)
    {
        PoolArcadeModeSettings[(int)arcadeMode].ArcadeTypeName = arcadeMode.ToString();
    }

    public void SetNumberOfBalls(int b)
    {
        NumberOfMatchBalls = b;
    }

    public void SetFrames(int b)
    {
        Frames = b;
        FrameCount = 0;
        // Majority of frames: 3 frames need 2 wins, 5 need 3, and an even 4 needs 3.
        FramesToWin = (b / 2) + 1;
    }

    public void SetPrizeMoney(int p)
    {
    }

    public void SetPocketSize(int s)
    {
    
            PocketSize = s;
            
        
    }

    public void SetUsingAim(int b)
    {
       
        AimLine = b;
        
            // 0 turns the aim line off and any other value turns it on; the raw value stays in
            // AimLine.
            if (b == 0)
            {
                IsAimLineEnabled = false;
            }
            else
            {
                IsAimLineEnabled = true;
            }
      
    }

    public void SetUsingBets(int b)
    {
        bettingEnabled = b;
        
            if (b == 0)
            {
                IsBettingEnabled = false;
            }
            else
            {
                IsBettingEnabled = true;
            }
        
    }

    public void SetShotTimer(int b)
    {
       
        
            ShotClock = b;
            // With 0 there is no shot timer, and the clock is set to 1000000 in place of zero.
            if (b == 0)
            {
                 IsUsingTimer = false;
                ShotClock = 1000000;
            }
            else
            {
                IsUsingTimer = true;
            }
        
     
    }

    /// <summary>
    /// Without wagering, the timer comes from the mode settings whose name matches the current pool
    /// mode. With wagering, it comes from the selected wager option, which must be set.
    /// </summary>
    public void SetPoolArcadeTimer()
    {
        
            if (!WageringEnabled)
            {
                for (int i = 0; i < PoolArcadeModeSettings.Length; i++)
                {
                    // If more than one entry matches, the last one wins; if none matches,
                    // ArcadeTimer keeps its previous value.
                    if (ModeSelector.PoolArcadeGameMode.ToString() == PoolArcadeModeSettings[i].ArcadeTypeName)
                    {
                        ArcadeTimer = PoolArcadeModeSettings[i].ArcadeData.Timer;
                    }
                }
                   
              
            }
            else if (WageringEnabled)
            {
                ArcadeTimer = poolWagerOptionSelected.Time;
            }
            
     
     
    }

    /// <summary>
    /// Saves to disk first, then applies the value to the live setting.
    /// </summary>
    public void SetGameSensitivity(float v)
    {
        PlayerPrefs.SetFloat("Sensitivity", v);
        PlayerPrefs.Save();
        TouchSensitivity = v;
    }
}
