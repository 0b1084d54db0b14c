/*
 * Keeps score for the arcade pool modes, drives the pocket highlight particles and environment
 * colour meshes of colour mode, and decides the result at the end of a run. Awake and Start
 * prepare the effects and reset the counters for arcade matches. AddBallCount is called for each
 * potted ball and updates the counts, times and ReachedArcadeMax, and CheckCurrentBestCombo can
 * take back a combo best set during the current shot. CheckWin closes a run: it decides success
 * with or without wagering, writes the three leaderboards, stores best scores and then resets the
 * counters. Much of the state is shared through GameModeSettings.instance, above all
 * ArcadeRowCount.
 */
using UnityEngine;

[System.Serializable]
public class PocketHighlighters
{
    public ParticleSystem MainFX;
    /// <summary>
    /// Filled by GetPocketHighlights from MainFX's GetComponentsInChildren, which also returns
    /// MainFX's own particle system.
    /// </summary>
    public ParticleSystem[] ChildFX;
}
public class ArcadeModeManager : SingletonBase<ArcadeModeManager>
{   
    public GameObject PocketColours;
    /// <summary>
    /// One entry per pocket; HighLightPocket uses the pocket id as the index into this array.
    /// </summary>
    public PocketHighlighters[] PocketHighlights;
    public GameObject[] NeoTokyoColorMeshes;
    public GameObject[] VersusXColorMeshes; 
    /// <summary>
    /// Set only once colour-mode effects have been collected; HighLightPocket does nothing until it
    /// is true.
    /// </summary>
    bool PocketHighlightFXAdded;
    /// <summary>
    /// Defaults to 0, so a first HighLightPocket call for pocket 0 changes nothing.
    /// </summary>
    int LastPocketHighlighted;
    public bool ArcadeSuccess;
    /// <summary>
    /// Set by CheckIfReachedMax once CurrentBestBallCount reaches the BallsToPot target; cleared by
    /// Start and ResetArcadeManager.
    /// </summary>
    public bool ReachedArcadeMax = false;
    [SerializeField]
    public int CurrentBestBallCount;
    [SerializeField]
    public int LastBestBallCount;
    [SerializeField]
    public int TotalBallCount;
    public GameManager man;
    public int CurrentSelectedBestScore = 0;
    /// <summary>
    /// True after AddBallCount sets a new combo best; CheckCurrentBestCombo acts only while it is
    /// set.
    /// </summary>
    public bool BestScoreThisShot = false;
    public float TimeThatComboStarted = 0;
    public float TimerValue = 0;
    /// <summary>
    /// Reset to 1000 by Start and ResetArcadeManager; in Combo mode a tie on ball count replaces it
    /// only with a smaller time.
    /// </summary>
    public float CurrentBestTime = 1000f;

    void Awake()
    {
        // Sets the singleton instance in Awake, so other scripts can reach it from their Start.
        instance = this;
        if (ModeSelector.IsArcadeColourMode())
        {
            GetPocketHighlights();
            SetColorHighlightMeshes();
        }
    }

    /// <summary>
    /// Only arcade matches reset the counters and UI; other match types leave the fields at their
    /// serialized values.
    /// </summary>
    protected override void Start()
    {
        BestScoreThisShot = false;
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            CurrentBestBallCount = 0;
            CurrentBestTime = 1000;
            if (ModeSelector.IsArcadeColourMode())
            {
                PocketColours.SetActive(true);
            }
            else
            {
                PocketColours.SetActive(false);
            }
            ReachedArcadeMax = false;
            UpdateScoreUI();
            GetArcadeHighScores();
        }
    }

    public void UpdateScoreUI()
    {
        // Combo shows the row count alone; other modes show potted balls against
        // Currentballsnumber minus one, e.g. 3 pots with 16 balls reads "3 /15".
        if (ModeSelector.PoolArcadeGameMode == PoolArcadeModes.Combo)
        {
            GameUIController.Instance.gameManager.arcadeCounterText.text = GameModeSettings.instance.ArcadeRowCount.ToString();
        }
        else
        {
            GameUIController.Instance.gameManager.arcadeCounterText.text = TotalBallCount.ToString() + " /" + (GameUIController.Instance.gameManager.Currentballsnumber-1).ToString();
        }
    }

    /// <summary>
    /// Returns the run counters to their start values; ArcadeSuccess, ArcadeRowCount and the pocket
    /// highlight state are left as they are.
    /// </summary>
    void ResetArcadeManager()
    {
        CurrentBestBallCount = 0;
        CurrentBestTime = 1000;
        BestScoreThisShot = false;
        ReachedArcadeMax = false;
        TotalBallCount = 0;
        LastBestBallCount = 0;
        TimerValue = 0f;
        TimeThatComboStarted = 0f;
    }

    void GetPocketHighlights()
    {
        if (ModeSelector.IsArcadeColourMode())
        {
            for (int i = 0; i < PocketHighlights.Length; i++)
            {
                PocketHighlights[i].ChildFX = new ParticleSystem[PocketHighlights[i].MainFX.transform.childCount];
                // GetComponentsInChildren also returns the main system itself, so ChildFX holds
                // the main effect plus every nested one.
                PocketHighlights[i].ChildFX = PocketHighlights[i].MainFX.GetComponentsInChildren<ParticleSystem>();
            }
            PocketHighlightFXAdded = true;
        }
        else
        {
            // Outside colour mode each pocket's main effect object is hidden instead.
            for (int i = 0; i < PocketHighlights.Length; i++)
            {
                PocketHighlights[i].MainFX.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the mesh set of the current environment and hides the other; any other environment
    /// leaves both sets as they are.
    /// </summary>
    void SetColorHighlightMeshes()
    {
        if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.Pool_Room)
        {
            SetActiveColorMeshes(VersusXColorMeshes);
            DisableColorMeshes(NeoTokyoColorMeshes);
        }
        else if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room)
        {
            SetActiveColorMeshes(NeoTokyoColorMeshes);
            DisableColorMeshes(VersusXColorMeshes);
        }
    }

    void SetActiveColorMeshes(GameObject[] colorHighlightMeshes)
    {
        for (int i = 0; i < colorHighlightMeshes.Length; i++)
        {
            colorHighlightMeshes[i].SetActive(true);
        }
    }

    void DisableColorMeshes(GameObject[] colorHighlightMeshes)
    {
        for (int i = 0; i < colorHighlightMeshes.Length; i++)
        {
            colorHighlightMeshes[i].SetActive(false);
        }
    }

    /// <summary>
    /// Called once per potted ball with timerValue, a time reading subtracted from TimerValue or
    /// TimeThatComboStarted to get elapsed time.
    /// </summary>
    public void AddBallCount(float timerValue)
    {
        // Perfect-potter mode only raises the best count and checks the target, returning before
        // TotalBallCount, ArcadeRowCount, quests and the UI are touched.
        if (ModeSelector.IsArcadePerfectPotter())
        {
            CurrentBestBallCount++;
            CheckIfReachedMax();
            return;
        }
        if (ModeSelector.PoolArcadeGameMode == PoolArcadeModes.SpeedMode || ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
        {
            CurrentBestBallCount++;
            // Elapsed time is TimerValue minus the reading, e.g. 60 and 45 give 15.
            CurrentBestTime = TimerValue - timerValue;
        }
        TotalBallCount++;
        GameModeSettings.instance.ArcadeRowCount++;
        // Quest progress receives the row count after it has been raised, in every mode but
        // perfect potter.
        QuestManager.instance.UpdateComboPoolQuestProgression(GameModeSettings.instance.ArcadeRowCount);
        if (ModeSelector.PoolArcadeGameMode == PoolArcadeModes.Combo)
        {
            float currentComboTime = TimeThatComboStarted - timerValue;
            // A new combo best keeps the old one in LastBestBallCount so CheckCurrentBestCombo can
            // fall back to it: best 4 and row count 5 give LastBestBallCount 4 and
            // CurrentBestBallCount 5.
            if (GameModeSettings.instance.ArcadeRowCount > CurrentBestBallCount)
            {
                LastBestBallCount = CurrentBestBallCount;
                CurrentBestBallCount = GameModeSettings.instance.ArcadeRowCount;
                CurrentBestTime = currentComboTime;
                BestScoreThisShot = true;
            }

            else if (GameModeSettings.instance.ArcadeRowCount == CurrentBestBallCount)
            {
                // On an equal count only a faster time replaces the stored one.
                if (currentComboTime < CurrentBestTime)
                {
                    CurrentBestTime = currentComboTime;
                }
            }
        }
        UpdateScoreUI();
        CheckIfReachedMax();

    }

    /// <summary>
    /// Without wagering the target comes from the settings entry whose ArcadeTypeName equals the
    /// mode's enum name, and if none matches ReachedArcadeMax keeps its value. With wagering it
    /// comes from the selected wager option, e.g. BallsToPot 10 is reached at a best count of 10.
    /// </summary>
    void CheckIfReachedMax()
    {
        if (!GameModeSettings.instance.WageringEnabled)
        {
            for (int i = 0; i < GameModeSettings.instance.PoolArcadeModeSettings.Length; i++)
            {
                if (ModeSelector.PoolArcadeGameMode.ToString() == GameModeSettings.instance.PoolArcadeModeSettings[i].ArcadeTypeName)
                {
                    Debug.Log("ArcadeModeManager:: Checking max for wagering disabled");
                    ReachedArcadeMax = (CurrentBestBallCount >= GameModeSettings.instance.PoolArcadeModeSettings[i].ArcadeData.BallsToPot);
                }
            }
        }
        else if (GameModeSettings.instance.WageringEnabled)
        {
            Debug.Log("ArcadeModeManager:: Checking max for wagering enabled");
            ReachedArcadeMax = (CurrentBestBallCount >= GameModeSettings.instance.poolWagerOptionSelected.BallsToPot);
        }
    }

    /// <summary>
    /// Sets the best count and the shared row count together; TotalBallCount and LastBestBallCount
    /// keep their values.
    /// </summary>
    public void SetBallCount(int n)
    {
        CurrentBestBallCount = n;
        GameModeSettings.instance.ArcadeRowCount = CurrentBestBallCount;
    }

    /// <summary>
    /// Lights one pocket: every pocket's main and child systems stop looping, then the one at index
    /// PocketId loops again and plays. A repeat of the last id returns at once, and an id outside
    /// the array leaves every pocket non-looping.
    /// </summary>
    public void HighLightPocket(int PocketId)
    {
        if (this.PocketHighlightFXAdded)
        {
            if (PocketId != this.LastPocketHighlighted)
            {
                this.LastPocketHighlighted = PocketId;
                // The check on element 0 skips all the work when the first pocket has no main
                // effect.
                if ((this.PocketHighlights != null) && (this.PocketHighlights.Length > 0) && (this.PocketHighlights[0].MainFX != null))
                {
                    for (int pocketCount = 0; pocketCount < this.PocketHighlights.Length; pocketCount++)
                    {
                        if (this.PocketHighlights[pocketCount].MainFX == null)
                        {
                            // A later pocket without a main effect ends the method, leaving the
                            // pockets after it unchanged.
                            return;
                        }
                        var main = this.PocketHighlights[pocketCount].MainFX.main;
                        main.loop = false;
                        if (PocketHighlights[pocketCount].ChildFX.Length > 0)
                        {
                            for (int childCount = 0; childCount < PocketHighlights[pocketCount].ChildFX.Length; childCount++)
                            {
                                var childFXMain = this.PocketHighlights[pocketCount].ChildFX[childCount].main;
                                childFXMain.loop = false;
                            }
                        }
                        if (pocketCount == PocketId)
                        {
                            main.loop = true;
                            for (int childCount = 0; childCount < this.PocketHighlights[pocketCount].ChildFX.Length; childCount++)
                            {
                                var childFXMain = this.PocketHighlights[pocketCount].ChildFX[childCount].main;
                                childFXMain.loop = true;
                                // Play sits inside the child loop, so it is called once for each
                                // ChildFX entry, which includes the main system itself.
                                PocketHighlights[pocketCount].MainFX.Play();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes back bCount balls from a combo best set this shot, never below LastBestBallCount, then
    /// re-adopts the row count if it is still higher. Example: LastBestBallCount 4, best 6 and
    /// bCount 3 give 3, raised to 4; a row count of 5 then makes LastBestBallCount 4 and the best
    /// 5. BestScoreThisShot stays set and CurrentBestTime is not touched.
    /// </summary>
    public void CheckCurrentBestCombo(int bCount)
    {
        if (BestScoreThisShot)
        {
            CurrentBestBallCount -= bCount;
            if (CurrentBestBallCount < LastBestBallCount)
            {
                CurrentBestBallCount = LastBestBallCount;
            }
            if (GameModeSettings.instance.ArcadeRowCount > CurrentBestBallCount)
            {
                LastBestBallCount = CurrentBestBallCount;
                CurrentBestBallCount = GameModeSettings.instance.ArcadeRowCount;
                BestScoreThisShot = true;
            }
        }
    }

    /// <summary>
    /// The result is decided first, leaderboards and best scores then read the counters, and only
    /// after that are they reset. ArcadeSuccess is not cleared by the reset and is also returned.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> CheckWin()
    {
        ArcadeSuccess = false;

        if (!GameModeSettings.instance.WageringEnabled)
        {
            Debug.Log("ArcadeModeManager:: Checking win for pool wagering disabled");
            ArcadeSuccess = CheckWinWageringDisabled();
        }
        else if (GameModeSettings.instance.WageringEnabled)
        {
            Debug.Log("ArcadeModeManager:: Checking win for pool wagering enabled");
            // Wagered runs await the result call before recording stats; an exception there ends
            // CheckWin before leaderboards, best scores and the reset.
            ArcadeSuccess = await CheckWinWageringEnabled();

            SaveResultForDataCollectionSystem();
        }

        // Modes other than these three write no leaderboard entries.
        switch (ModeSelector.PoolArcadeGameMode)
        {
            case PoolArcadeModes.SpeedMode:
                LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SetSpeedModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SetSpeedModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SetSpeedModeHighScores(CurrentBestBallCount, CurrentBestTime);
                break;
            case PoolArcadeModes.Combo:
                LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SetComboModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SetComboModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SetComboModeHighScores(CurrentBestBallCount, CurrentBestTime);
                break;
            case PoolArcadeModes.ColourPool:
                LeaderboardManager.Instance.PoolAllTimeLeaderboardData.SetColorModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolWeeklyLeaderboardData.SetColorModeHighScores(CurrentBestBallCount, CurrentBestTime);
                LeaderboardManager.Instance.PoolMonthlyLeaderboardData.SetColorModeHighScores(CurrentBestBallCount, CurrentBestTime);
                break;
        }

        // Colour and speed best scores are compared against ArcadeRowCount, which
        // ResetArcadeManager does not clear; the combo best uses CurrentBestBallCount, so it is
        // checked before the reset.
        CheckSaveHighScores();
        ResetArcadeManager();

        Debug.Log("ArcadeModeManager:: Did player win pool match? " + ArcadeSuccess.ToString());
        return ArcadeSuccess;
    }

    /// <summary>
    /// WinAmount is zeroed first; success needs a settings entry named after the current mode whose
    /// BallsToPot the best count reaches, and no matching entry means a loss.
    /// </summary>
    bool CheckWinWageringDisabled()
    {
        GameModeSettings.instance.WinAmount = 0;
        for (int i = 0; i < GameModeSettings.instance.PoolArcadeModeSettings.Length; i++)
        {
            if (ModeSelector.PoolArcadeGameMode.ToString() == GameModeSettings.instance.PoolArcadeModeSettings[i].ArcadeTypeName)
            {
                if (CurrentBestBallCount >= GameModeSettings.instance.PoolArcadeModeSettings[i].ArcadeData.BallsToPot)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Reaching the wager option's BallsToPot wins; the payout is the wager times the odds and the
    /// value sent is the profit in percent, truncated. Example: odds 1.75 and wager 10 give
    /// WinAmount 17.5 and percent 75. A win with a wager of 0 sends nothing and keeps WinAmount at
    /// 0.
    /// </summary>
    async System.Threading.Tasks.Task<bool> CheckWinWageringEnabled()
    {
        GameModeSettings.instance.WinAmount = 0;
        if (CurrentBestBallCount >= GameModeSettings.instance.poolWagerOptionSelected.BallsToPot)
        {
            if (GameModeSettings.instance.WagerAmount > 0)
            {
                float odd = GameModeSettings.instance.poolWagerOptionSelected.Odds;
                int percent = (int)(((decimal)odd - 1) * 100);
                GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount * odd;
                await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, percent);
            }

            Debug.Log("ArcadeModeManager:: Pool Win Amount: " + GameModeSettings.instance.WinAmount.ToString());
            return true;

        }
        return false;
    }

    /// <summary>
    /// Player totals grow only for games with a wager above 0, and are updated before the result
    /// object copies them. The save runs as a coroutine on this component, so it stops if this
    /// object is disabled or destroyed first.
    /// </summary>
    void SaveResultForDataCollectionSystem()
    {
        if (GameModeSettings.instance.WagerAmount > 0)
        {
            AccountProfile.instance.PlayerStats.TotalWageredGames++;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered += GameModeSettings.instance.WagerAmount;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings += GameModeSettings.instance.WinAmount;
        }

        PoolGameResult poolGameResult = new PoolGameResult()
        {
            GameModeName = ModeSelector.PoolArcadeGameMode.ToString(),
            BallsPotted = CurrentBestBallCount,
            Time = GameModeSettings.instance.poolWagerOptionSelected.Time,
            PlayerLevel = AccountProfile.instance.PlayerStats.PlayerLevel,
            WagerLevel = GameModeSettings.instance.poolWagerOptionSelected.DifficultyLevel,
            TotalWageredGames = AccountProfile.instance.PlayerStats.TotalWageredGames,
            TotalRALVOTIXWagered = AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered,
            TotalRALVOTIXWinnings = AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings
        };
        StartCoroutine(DatabaseManager.instance.SaveResult("Pool", poolGameResult));
    }

    /// <summary>
    /// Reads the stored best for the current mode into CurrentSelectedBestScore and shows it as
    /// "BEST - n"; for any other mode the previous value is shown again.
    /// </summary>
    public void GetArcadeHighScores()
    {
        switch (ModeSelector.PoolArcadeGameMode)
        {
            case PoolArcadeModes.ColourPool:
                CurrentSelectedBestScore = GameModeSettings.instance.BestScores.ColourBestPotScore;
                break;
            case PoolArcadeModes.SpeedMode:
                if(GameModeSettings.instance == null)
                {
                    print("GameModeSettings.instance == null");
                }
                if(GameModeSettings.instance.BestScores == null)
                {
                    print("GameModeSettings.instance.BestScores == null");
                }
                CurrentSelectedBestScore = GameModeSettings.instance.BestScores.SpeedBestPotScore;
                break;
            case PoolArcadeModes.Combo:
                CurrentSelectedBestScore = GameModeSettings.instance.BestScores.ComboBest;
                break;
        }
        GameUIController.Instance.gameManager.arcadeBestText.text = ("BEST - " + CurrentSelectedBestScore.ToString());
    }

    /// <summary>
    /// Colour and speed bests compare ArcadeRowCount, speed also keeps the larger ArcadeCurrentTime
    /// truncated to an int, and Combo compares CurrentBestBallCount and always stores the current
    /// row count. The data is saved in every case, even when nothing improved.
    /// </summary>
    public void CheckSaveHighScores()
    {
        switch (ModeSelector.PoolArcadeGameMode)
        {
            case PoolArcadeModes.ColourPool:
                if (GameModeSettings.instance.ArcadeRowCount > GameModeSettings.instance.BestScores.ColourBestPotScore)
                {
                    GameModeSettings.instance.BestScores.ColourBestPotScore = GameModeSettings.instance.ArcadeRowCount;
                }
                break;
            case PoolArcadeModes.SpeedMode:
                if (GameModeSettings.instance.ArcadeRowCount > GameModeSettings.instance.BestScores.SpeedBestPotScore)
                {
                    GameModeSettings.instance.BestScores.SpeedBestPotScore = GameModeSettings.instance.ArcadeRowCount;
                }
                if (GameModeSettings.instance.ArcadeCurrentTime > GameModeSettings.instance.BestScores.SpeedBestTime)
                {
                    GameModeSettings.instance.BestScores.SpeedBestTime = (int)GameModeSettings.instance.ArcadeCurrentTime;
                }
                break;
            case PoolArcadeModes.Combo:
                if (CurrentBestBallCount > GameModeSettings.instance.BestScores.ComboBest)
                {
                    GameModeSettings.instance.BestScores.ComboBest = CurrentBestBallCount;
                }
                GameModeSettings.instance.BestScores.ComboCurrent = GameModeSettings.instance.ArcadeRowCount;
                break;
        }
        GameModeSettings.instance.SaveGameData();
    }
    /// <summary>
    /// Makes the same comparisons and writes the same new bests as CheckSaveHighScores but does not
    /// save, returning whether any value improved. Run right after CheckSaveHighScores on the same
    /// counters it returns false, since the bests were already raised.
    /// </summary>
    public bool CheckArcadeHighScores()
    {
        PoolArcadeModes arcadeGameModeId = ModeSelector.PoolArcadeGameMode;
        bool hasHighScore = false;
        switch (arcadeGameModeId)
        {
            case PoolArcadeModes.ColourPool:
                if (GameModeSettings.instance.ArcadeRowCount > GameModeSettings.instance.BestScores.ColourBestPotScore)
                {
                    hasHighScore = true;
                    GameModeSettings.instance.BestScores.ColourBestPotScore = GameModeSettings.instance.ArcadeRowCount;
                }
                break;
            case PoolArcadeModes.SpeedMode:
                if (GameModeSettings.instance.ArcadeRowCount > GameModeSettings.instance.BestScores.SpeedBestPotScore)
                {
                    hasHighScore = true;
                    GameModeSettings.instance.BestScores.SpeedBestPotScore = GameModeSettings.instance.ArcadeRowCount;
                }
                if (GameModeSettings.instance.ArcadeCurrentTime > GameModeSettings.instance.BestScores.SpeedBestTime)
                {
                    hasHighScore = true;
                    GameModeSettings.instance.BestScores.SpeedBestTime = (int)GameModeSettings.instance.ArcadeCurrentTime;
                }
                break;
            case PoolArcadeModes.Combo:
                if (CurrentBestBallCount > GameModeSettings.instance.BestScores.ComboBest)
                {
                    GameModeSettings.instance.BestScores.ComboBest = CurrentBestBallCount;
                    hasHighScore = true;

                }
                GameModeSettings.instance.BestScores.ComboCurrent = GameModeSettings.instance.ArcadeRowCount;
                break;
        }
        return hasHighScore;
    }

}
