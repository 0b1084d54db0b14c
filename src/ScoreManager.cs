/*
 * Scores each golf shot, updates the scoreboard and reward popup, and decides whether an arcade
 * match was won. The per-mode entry points map a ring, hole size or distance band to a reward
 * name, grant that reward and pass it to AddScore, which looks up the base score, applies band and
 * streak multipliers, adds the result to currentScore, updates the scoreboard and leaderboards,
 * and returns the shot's points for quest progress. CheckWin compares currentScore with the mode's
 * or wager's target and, with wagering, reports the result, computes WinAmount and saves stats.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start, so no scoring method may run before Start.
    /// </summary>
    private GameController gameController;
    /// <summary>
    /// Running total across shots; only ResetScore sets it back to zero.
    /// </summary>
    [SerializeField] private float currentScore;
    public int ballsPottedInARow; // if greater than 1, then extra points for each ball
    /// <summary>
    /// Set to 0 by every AddScore call.
    /// </summary>
    public int ballsMissedInARow;
    /// <summary>
    /// Only the first element is used for reward popups.
    /// </summary>
    public PopupReward[] popUpRewardTexts;
    [HideInInspector]
    public bool justAddedScore; //This is for the updating of quest progresion for target score and yardwide upon win
    [HideInInspector]
    public bool ResultBeenSet; //This is for the updating of quest win arcade

    void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
    }

    //We can write repeating code in here for score for each ring, and giving out rewards
    #region  Target Golf
    public void AddScoreAndGiveRewardPractice(int ringNumber, int band) 
    {
        // Rings 1 to 5 and 0 each map to their own reward name; any other ring number grants and
        // scores nothing. Unlike the target-golf variant, the points here are not sent to quest
        // progress.
        switch(ringNumber)
        {
            case (1):
                // When no RewardManager exists the reward is skipped, but the score is still
                // added.
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing1);
                }
                AddScore(GolfGameRewardNames.TGTargetRing1, band);
                break;

            case (2):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing2);
                }
                AddScore(GolfGameRewardNames.TGTargetRing2, band);
                break;

            case (3):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing3);
                }
                AddScore(GolfGameRewardNames.TGTargetRing3, band);
                break;

            case (4):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing4);
                }
                AddScore(GolfGameRewardNames.TGTargetRing4, band);
                break;

            case (5):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing5);
                }
                AddScore(GolfGameRewardNames.TGTargetRing5, band);
                break;
            case (0):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetFar);
                }
                AddScore(GolfGameRewardNames.TGTargetFar, band);
                break;
        }
    }

    /// <summary>
    /// Same ring mapping as the practice variant, but the returned points feed target-golf quest
    /// progress.
    /// </summary>
    public void AddScoreAndGiveRewardTargetGolf(int ringNumber, int band) 
    {
        float ScoreForQuestProgression = 0; 
        switch(ringNumber) 
        {
            case (1):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing1);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetRing1, band);
                break;

            case (2):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing2);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetRing2, band);
                break;
    
            case (3):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing3);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetRing3, band);
                break;

            case (4):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing4);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetRing4, band);
                break;

            case (5):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetRing5);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetRing5, band);
                break;
            case (0):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.TGTargetFar);
                } 
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.TGTargetFar, band);
                break;
        }
        // Called even when no case matched, in which case it reports 0.
        QuestManager.instance.UpdateTargetGolfScoreQuestProgression(ScoreForQuestProgression);
    }

    #endregion

    #region Shrinking Holes

    /// <summary>
    /// decreasePercentage must be an exact multiple of 10 from 10 to 100; any other value grants
    /// and scores nothing and reports 0 to quest progress.
    /// </summary>
    public void AddScoreAndGiveRewardShrinkingHoles(int band, int decreasePercentage) 
    {
        float ScoreForQuestProgression = 0; 
        switch(decreasePercentage) 
        {
            case (100):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize100);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize100, band);
                break;

            case (90):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize90);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize90, band);
                break;
    
            case (80):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize80);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize80, band);
                break;

            case (70):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize70);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize70, band);
                break;

            case (60):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize60);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize60, band);
                break;

            case (50):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize50);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize50, band);
                break;

            case (40):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize40);
                } 
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize40, band);
                break;

            case (30):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize30);
                } 
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize30, band);
                break;

            case (20):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize20);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize20, band);
                break;

            case (10):
                if (RewardManager.instance)
                {
                    RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.DHHoleSize10);
                }
                ScoreForQuestProgression = AddScore(GolfGameRewardNames.DHHoleSize10, band);
                break;
        }

        QuestManager.instance.UpdateShrinkingHolesScoreQuestProgression(ScoreForQuestProgression);
    }

    #endregion

    #region Yard Wide

    /// <summary>
    /// Rings 1 to 4 each map to a distance reward; the checks are separate ifs, but their values
    /// differ so at most one runs, and any other ring reports 0.
    /// </summary>
    public void AddScoreAndGiveRewardYardWide(int band, int ring) 
    {
        float ScoreForQuestProgression = 0; 
        if (ring == 1)
        {
            if (RewardManager.instance)
            {
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.YW50To100);
            }
            ScoreForQuestProgression = AddScore(GolfGameRewardNames.YW50To100, band);
        }
        if (ring == 2)
        {
            if (RewardManager.instance)
            {
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.YW150To200);
            }
            ScoreForQuestProgression = AddScore(GolfGameRewardNames.YW150To200, band);
        }
        if (ring == 3)
        {
            if (RewardManager.instance)
            {
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.YW250To300);
            }
            ScoreForQuestProgression = AddScore(GolfGameRewardNames.YW250To300, band);
        }
        if (ring == 4)
        {
            if (RewardManager.instance)
            {
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.YW300Plus);
            }
            ScoreForQuestProgression = AddScore(GolfGameRewardNames.YW300Plus, band);
        }
        //Quest Manager : Progression of daily quest for Earn a certain amount of score on yard wide
        QuestManager.instance.UpdateYardWideScoreQuestProgression(ScoreForQuestProgression);
    }
    #endregion

    #region General helper functions for score and reward

    //band multiplier 1 for middle, 2 for right or left and 3 for far right or left
    public float AddScore(GolfGameRewardNames rewards, int band) 
    {

        // Starts as a fresh instance; when GameModeSettings exists but no entry matches, this
        // unmatched instance's Score is what gets used.
        GolfGameRewardsType rewardFound = new GolfGameRewardsType();

        if (GameModeSettings.instance != null)
        {
            // Matching is by string: the enum member's name must equal RewardName exactly, and the
            // first matching entry wins.
            foreach (GolfGameRewardsType reward in GameModeSettings.instance.GolfGameRewardsList)
            {
                if (reward.RewardName == rewards.ToString())
                {
                    rewardFound = reward;
                    break;
                }
            }
        }
        else
        {
            // Without GameModeSettings every reward is worth 1 point before multipliers.
            rewardFound.Score = 1;
        }

        // The streak is counted before the bonus is worked out, so a first hit makes it 1 and
        // takes the plain formula.
        ballsPottedInARow++;
        ballsMissedInARow = 0;

        // implement bonus for ballsPottedInARow greater than 1
        float scoreForShot = 0;
        if (ballsPottedInARow <= 1)
        {
            scoreForShot += rewardFound.Score * band;
        }
        else
        {
            // Example: a base Score of 10 in band 2 gives 20 on a first hit, and as the third hit
            // in a row gives 10 × 2 × 3 = 60.
            scoreForShot += rewardFound.Score * band * ballsPottedInARow;
        }

        currentScore += scoreForShot;

        if (ballsPottedInARow <= 1)
        {
            // The flag tells the scoreboard whether to color the entry as multiplied; the points
            // are truncated to int for display only.
            gameController.GetScoreboardManager().UpdateScoreBoard((int)scoreForShot, false);
        }
        else
        {
            gameController.GetScoreboardManager().UpdateScoreBoard((int)scoreForShot, true);
        }

        gameController.GetScoreboardManager().UpdateScoreboardOverallText((int)currentScore);

        // Leaderboards receive the running total after every scored shot, not only at match end.
        SetHighscore();
        justAddedScore = true;
        return scoreForShot; //This is for the updating of quest progresion for target score and yardwide upon win
    }

    public void DisplayRewardMessage(Reward reward)
    {
        StartCoroutine(DisplayRewardMessageCO(reward));
    }

    private IEnumerator DisplayRewardMessageCO(Reward reward)
    {
        // Clears any lost-color fade left on the popup from an earlier use.
        popUpRewardTexts[0].ResetColor();
        // A reward shows either XP or tokens, never both; skill points are added alongside when Sp
        // is positive.
        if (reward.IsXp)
        {
            popUpRewardTexts[0].XP.text = " +" + reward.Xp.ToString() + " XP \n";
            // Show flags are set before the popup is enabled so that its OnEnable turns on the
            // matching rows.
            popUpRewardTexts[0].ShowXP = true;
            popUpRewardTexts[0].XP.gameObject.SetActive(true);
        }
        else
        {
            popUpRewardTexts[0].Tokens.text = " +" + reward.Tokens.ToString();
            popUpRewardTexts[0].ShowTokens = true;
            popUpRewardTexts[0].Tokens.gameObject.SetActive(true);
        }

        if (reward.Sp > 0)
        {
            popUpRewardTexts[0].SkillPoint.text = " +" + reward.Sp.ToString();
            popUpRewardTexts[0].ShowSkillPoint = true;
            popUpRewardTexts[0].SkillPoint.gameObject.SetActive(true);
        }

        // With a null Message the message row stays hidden, since ShowMessage was cleared when the
        // popup was last disabled.
        if (reward.Message != null)
        {
            popUpRewardTexts[0].Message.text = reward.Message;

            #region Convert Message Units if the player setting is in YDS instead of Metric
            // Only when the first unit reads yds: the first listed phrase found replaces the whole
            // message with a fixed wording in feet, and messages containing none of them pass
            // through unchanged.
            if (gameController.GetUnitMeasurementManager().GetCurrentUnit(0) == "yds")
            {
                if (popUpRewardTexts[0].Message.text.Contains("0.5 meters"))
                {
                    popUpRewardTexts[0].Message.text = "Less than 1.6 feet to the hole, very close!";
                }
                else if (popUpRewardTexts[0].Message.text.Contains("1 meter"))
                {
                    popUpRewardTexts[0].Message.text = "Less than 3.2 feet to the hole, close one!";
                }
                else if (popUpRewardTexts[0].Message.text.Contains("3 meters"))
                {
                    popUpRewardTexts[0].Message.text = "Less than 10 feet to the hole, close one!";
                }
                else if (popUpRewardTexts[0].Message.text.Contains("6 meters"))
                {
                    popUpRewardTexts[0].Message.text = "Less than 19.7 feet to the hole, almost...";
                }
                else if (popUpRewardTexts[0].Message.text.Contains("13 meters"))
                {
                    popUpRewardTexts[0].Message.text = "Less than 42.7 feet to the hole, you can do better!";
                }
            }
            #endregion

            popUpRewardTexts[0].ShowMessage = true;
            popUpRewardTexts[0].Message.gameObject.SetActive(true);
        }

        // Enabling runs PopupReward.OnEnable, and disabling three seconds later runs its
        // OnDisable, which clears the flags for the next reward. Overlapping calls all drive this
        // same popup, and each hides it three seconds after its own start.
        popUpRewardTexts[0].gameObject.SetActive(true);
        // The sound is delayed half a second after the popup appears.
        AudioManager.instance.PlayDelay("popup", 0.5f);
        yield return new WaitForSeconds(3);
        popUpRewardTexts[0].gameObject.SetActive(false);
    }

    /// <summary>
    /// As an async void method this cannot be awaited by callers, so exceptions from CheckWin are
    /// caught and logged here instead of escaping unobserved.
    /// </summary>
    public async void TriggerCheckWin()
    {
        try
        {
            await CheckWin();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Only arcade matches are evaluated; any other match type returns false. A win grants the
    /// WinMatch reward before returning.
    /// </summary>
    public async Task<bool> CheckWin() 
    {
        bool isWon = false;
        //----- Golf -----
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            if(GameModeSettings.instance.WageringEnabled == false) 
            {
                Debug.Log("ScoreManager:: Checking win for target golf wagering disabled");
                isWon = CheckWinWageringDisabled();
            }

            if(GameModeSettings.instance.WageringEnabled == true)
            {
                Debug.Log("ScoreManager:: Checking win for target golf wagering enabled");
                isWon = await CheckWinWageringEnabled();

                // Runs after the win check and, for a staked win, after SetSPGameResult completes,
                // so WinAmount is final when stats are saved; it also runs on a loss, with
                // WinAmount 0.
                SaveResultForDataCollectionSystem();
            }
        }
        
        if (isWon)
        {
            RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.WinMatch);
        }

        Debug.Log("ScoreManager:: Did player win golf match? " + isWon);
        return isWon;
    }

    /// <summary>
    /// Resets WinAmount, then finds the settings entry whose ArcadeTypeName equals the current
    /// arcade mode's name and wins if currentScore meets its Score; with no matching entry the
    /// result is a loss.
    /// </summary>
    private bool CheckWinWageringDisabled() {
        GameModeSettings.instance.WinAmount = 0f;
        for (int i = 0; i < GameModeSettings.instance.GolfArcadeModeSettings.Length; i++) 
        {
            if (ModeSelector.GolfArcadeGameMode.ToString() == GameModeSettings.instance.GolfArcadeModeSettings[i].ArcadeTypeName)
            {
                // Inclusive, so reaching the target exactly counts as a win.
                if (currentScore >= GameModeSettings.instance.GolfArcadeModeSettings[i].ArcadeData.Score) 
                {
                    //Quest Manager : Progression of daily quest for Win a specific amount of arcade or challenge game
                    QuestManager.instance.UpdateArcadeWinsQuestProgression();
                    return true;
                }
            }
        }

        return false;
    }

    private async Task<bool> CheckWinWageringEnabled() {
        
        // Reset first so a loss, or a win without a stake, leaves WinAmount at 0.
        GameModeSettings.instance.WinAmount = 0f;
        if (currentScore >= GameModeSettings.instance.golfWagerOptionSelected.Score) 
        {
            if (GameModeSettings.instance.WagerAmount > 0f) 
            {
                float odds = GameModeSettings.instance.golfWagerOptionSelected.Odds;
                // Odds become whole hundredths above 1: odds 1.5 give (1.5 − 1) × 100 = 50.
                // Converting the float to decimal keeps about 7 significant digits, so 1.15f
                // becomes 1.15 and yields 15 rather than a truncated 14.
                int scaledOdds = (int)(((decimal)odds - 1) * 100);
                // Wager times odds, so a wager of 100 at odds 1.5 gives 150.
                GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount * odds;
                // Awaited, so a failure here throws before quest progress and the true result are
                // reached, and TriggerCheckWin logs it.
                await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, scaledOdds);
            } 
            //Quest Manager : Progression of daily quest for Win a specific amount of arcade or challenge game
            QuestManager.instance.UpdateArcadeWinsQuestProgression();
            Debug.Log("ScoreManager:: Target Golf Win Amount: " + GameModeSettings.instance.WinAmount);
            return true;
        } 

        return false;
    }

    private void SaveResultForDataCollectionSystem() 
    {   
        
        // Wager totals change only for games with a stake; the result record is saved either way.
        if (GameModeSettings.instance.WagerAmount > 0) 
        {
            AccountProfile.instance.PlayerStats.TotalWageredGames++;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered += GameModeSettings.instance.WagerAmount;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings += GameModeSettings.instance.WinAmount;
        }

        // Reads the totals after this game's update, so the increments above must come first.
        GolfGameResult result = new GolfGameResult 
        {
                GameModeName = ModeSelector.GolfArcadeGameMode.ToString(),
                Score = (int) currentScore,
                PlayerLevel = AccountProfile.instance.PlayerStats.PlayerLevel,
                WagerLevel = GameModeSettings.instance.golfWagerOptionSelected.DifficultyLevel,
                TotalWageredGames = AccountProfile.instance.PlayerStats.TotalWageredGames,
                TotalRALVOTIXWagered = AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered,
                TotalRALVOTIXWinnings = AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings,
            };

        // The coroutine runs on this component, so Unity stops it if this object is disabled or
        // destroyed.
        StartCoroutine(DatabaseManager.instance.SaveResult("Golf", null, result, null, null, null));
    }

    /// <summary>
    /// Arcade only: sends the running total to the all-time, weekly and monthly boards of the
    /// active mode, and does nothing for arcade modes other than these three.
    /// </summary>
    private void SetHighscore()
    {
        if(ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            if (ModeSelector.IsArcadeTargetGolfMode())
            {
                SingletonBase<LeaderboardManager>.Instance.GolfAllTimeLeaderboardData.SetTargetTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfWeeklyLeaderboardData.SetTargetTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfMonthlyLeaderboardData.SetTargetTopScore(currentScore);
            }
            else if (ModeSelector.IsArcadeShrinkingHolesMode())
            {
                SingletonBase<LeaderboardManager>.Instance.GolfAllTimeLeaderboardData.SetDecreasingHolesTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfWeeklyLeaderboardData.SetDecreasingHolesTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfMonthlyLeaderboardData.SetDecreasingHolesTopScore(currentScore);
            }
            else if (ModeSelector.IsArcadeYardWideMode())
            {
                SingletonBase<LeaderboardManager>.Instance.GolfAllTimeLeaderboardData.SetYardWideTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfWeeklyLeaderboardData.SetYardWideTopScore(currentScore);
                SingletonBase<LeaderboardManager>.Instance.GolfMonthlyLeaderboardData.SetYardWideTopScore(currentScore);
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads the PlayerPrefs key Highscore, which PlayerPrefs returns as 0 when the key is absent;
    /// nothing in this class writes it.
    /// </summary>
    public float GetHighScore() 
    {
        return PlayerPrefs.GetFloat("Highscore");
    }

    /// <summary>
    /// Zeroes only the total; the hit and miss streaks keep their values.
    /// </summary>
    public void ResetScore() 
    {
        currentScore = 0;
    }
}
