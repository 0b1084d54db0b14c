/*
 * Tracks one player quest: its progress counter, completion flags and a stored QuestData record.
 * Load pulls the stored record through DatabaseManager, copies it into the fields and calls
 * InitQuest, which starts the one polling coroutine that matches questType. Progress arrives
 * through the public Gain methods. Each one gates on the completion flags and ShouldQuestRun,
 * updates its counter and calls Save, and most also recompute the percentage and show a
 * QuestManager notification. The polling coroutine compares the counter with valNeededToComplete
 * once a second and hands completion to QuestManager. Per-run scores are cleared on every scene
 * load and whenever ShouldQuestRun refuses.
 */
using Firebase.Firestore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Quest : MonoBehaviour
{
    /// <summary>
    /// Record that Save copies the live fields into before handing it to DatabaseManager; it must
    /// be assigned before any Gain method runs, since each one ends in Save.
    /// </summary>
    public QuestData questData;

    /// <summary>
    /// Set by the LoadQuestDataCO callback and read right after that coroutine finishes.
    /// </summary>
    private QuestData loadedQuestData;

    public string questId;

    /// <summary>
    /// Chooses which checker coroutine InitQuest starts and which counter
    /// ResetNonPersistentQuestProgression clears.
    /// </summary>
    public QuestType questType;
    public enum QuestType
    {
        GainXP,
        WinArcadeGames,
        WinPvPGames,
        HoleInOne,
        TargetGolfScore,
        YardWideScore,
        ShrinkingHolesScore,
        PerfectPotterAmount,
        SpeedPoolTime,
        ComboPoolScore
    }

    /// <summary>
    /// Percentage shown on quest cards; the Gain methods clamp it at 100.
    /// </summary>
    public float questProgress;

    public string questDescription;

    public bool isCompleted;

    public bool isClaimCompleted;

    public List<QuestReward> rewards = new List<QuestReward>();

    /// <summary>
    /// Target for the active counter and the denominator of every percentage; with zero, a positive
    /// gain divides to infinity in float and is then clamped to 100.
    /// </summary>
    public float valNeededToComplete;

    public bool questActive;

    public Sprite questImage;
    public string questName;
    public string questGame;

    public float questRewardXP;
    /// <summary>
    /// Save does not store this; Load rebuilds it from questProgress for XP quests.
    /// </summary>
    private float xpGained;

    /// <summary>
    /// Per-run counters: Save never writes them and Load never reads them, and
    /// ResetNonPersistentQuestProgression zeroes the one matching questType.
    /// </summary>
    private float targetGolfScore;
    private float yardWideScore;
    private float shrinkingHolesScore;
    private float perfectPotterScore;
    private float speedPoolTime;
    private float comboPoolTime;

    /// <summary>
    /// Used as a flag rather than a count, because GainHoleInOne only ever sets it to 1.
    /// </summary>
    private int gotHoleInOne;

    private int arcadeWins;

    private int pvpWins;

    /// <summary>
    /// Starts exactly one checker coroutine for questType. Load calls this only after copying the
    /// stored fields, so the checker compares against the loaded counts.
    /// </summary>
    void InitQuest()
    {
        switch (questType)
        {
            case QuestType.GainXP:
                StartCoroutine(GainXPCompletionChecker());
                break;
            case QuestType.WinArcadeGames:
                StartCoroutine(ArcadeWinsCompletionChecker());
                break;
            case QuestType.WinPvPGames:
                StartCoroutine(PvPWinsCompletionChecker());
                break;
            case QuestType.HoleInOne:
                StartCoroutine(HoleInOneCompletionChecker());
                break;
            case QuestType.TargetGolfScore:
                StartCoroutine(TargetGolfScoreCompletionChecker());
                break;
            case QuestType.YardWideScore:
                StartCoroutine(YardWideScoreCompletionChecker());
                break;
            case QuestType.ShrinkingHolesScore:
                StartCoroutine(ShrinkingHolesScoreCompletionChecker());
                break;
            case QuestType.PerfectPotterAmount:
                StartCoroutine(PerfectPotterScoreCompletionChecker());
                break;
            case QuestType.SpeedPoolTime:
                StartCoroutine(SpeedPoolTimeCompletionChecker());
                break;
            case QuestType.ComboPoolScore:
                StartCoroutine(ComboPoolScoreCompletionChecker());
                break;
        }

        // The checkers already stop on the claim flag alone; this keeps isCompleted true for any
        // code that reads only that flag.
        if (isClaimCompleted)
        {
            isCompleted = true;
        }
    }

    private void Awake()
    {
        // Every scene load then clears per-run scores through OnSceneLoaded.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Adds amount to the XP tally and converts it to a percentage. Example: with
    /// valNeededToComplete 500 and xpGained 450, an amount of 100 gives 550 / 500 * 100 = 110,
    /// which is clamped to 100. Completion itself is left to GainXPCompletionChecker.
    /// </summary>
    public void GainXP(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        // When ShouldQuestRun returns false, it has already cleared per-run progress as a side
        // effect.
        if (!ShouldQuestRun())
        {
            return;
        }

        xpGained += amount;

        questProgress = (float)xpGained / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        // The notification coroutine runs on this object, so Unity stops it if the quest
        // GameObject is disabled or destroyed.
        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    /// <summary>
    /// Polls once a second until the XP tally reaches the target, then reports to QuestManager by
    /// name and exits; either completion flag ends it at the next pass.
    /// </summary>
    IEnumerator GainXPCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            // On each pass, also waits until the profile reports nonzero PlayerXP before
            // comparing.
            yield return new WaitUntil(() => AccountProfile.instance.PlayerStats.PlayerXP != 0);

            if (ShouldQuestRun() && xpGained >= valNeededToComplete)
            {
                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Counts one arcade win per call. arcadeWins is one of the fields Save stores, so it survives
    /// reloads. Example: with a target of 3, the second win gives 66.67%.
    /// </summary>
    public void GainArcadeWin()
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        arcadeWins += 1;

        questProgress = (float)arcadeWins / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    /// <summary>
    /// Same one-second poll as the XP checker, but without the PlayerXP wait; it also pins
    /// questProgress to 100 before reporting.
    /// </summary>
    IEnumerator ArcadeWinsCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && arcadeWins >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void GainPvPWin()
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        pvpWins += 1;

        questProgress = (float)pvpWins / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    /// <summary>
    /// Mirrors the arcade checker, using pvpWins.
    /// </summary>
    IEnumerator PvPWinsCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && pvpWins >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// A single hole-in-one gives full progress at once.
    /// </summary>
    public void GainHoleInOne()
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        gotHoleInOne = 1;

        questProgress = 100.0f;

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator HoleInOneCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            // gotHoleInOne is only 0 or 1, so with a target of 1 this passes once GainHoleInOne
            // has run.
            if (ShouldQuestRun() && gotHoleInOne >= valNeededToComplete)
            {

                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Sums score over the current run. ResetNonPersistentQuestProgression zeroes targetGolfScore
    /// on scene loads and refusals, so the target has to be reached within one scene.
    /// </summary>
    public void GainTargetGolfScore(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        targetGolfScore += amount;

        questProgress = (float)targetGolfScore / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator TargetGolfScoreCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && targetGolfScore >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Summed like the target-golf score and cleared in the same way.
    /// </summary>
    public void GainYardWideScore(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        yardWideScore += amount;

        questProgress = (float)yardWideScore / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator YardWideScoreCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && yardWideScore >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Summed like the target-golf score and cleared in the same way.
    /// </summary>
    public void GainShrinkingHolesScore(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        shrinkingHolesScore += amount;

        questProgress = (float)shrinkingHolesScore / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator ShrinkingHolesScoreCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && shrinkingHolesScore >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Adds exactly one per call, with no score value passed in; it is cleared with the other
    /// per-run counters.
    /// </summary>
    public void GainPerfectPotterScore()
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        perfectPotterScore += 1;

        questProgress = (float)perfectPotterScore / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator PerfectPotterScoreCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && perfectPotterScore >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Stores the latest time, replacing rather than summing, and leaves questProgress alone; the
    /// checker sets 100 once the time reaches the target.
    /// </summary>
    public void GainSpeedPoolTime(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        speedPoolTime = amount;

        Save();
    }

    IEnumerator SpeedPoolTimeCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && speedPoolTime >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                // This checker shows the notification itself, because GainSpeedPoolTime shows
                // none.
                StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Keeps only the most recent combo value. Example: with a target of 50, calls with 30 and then
    /// 20 leave comboPoolTime at 20 and progress at 40%.
    /// </summary>
    public void GainComboPoolScore(float amount)
    {
        if (isCompleted || isClaimCompleted)
        {
            return;
        }

        if (!ShouldQuestRun())
        {
            return;
        }

        comboPoolTime = amount;

        questProgress = (float)comboPoolTime / (float)valNeededToComplete * 100.0f;

        if (questProgress > 100.0f)
        {

            questProgress = 100.0f;

        }

        StartCoroutine(QuestManager.instance.DisplayQuestNotification(questName, questProgress, questImage, questId));

        Save();
    }

    IEnumerator ComboPoolScoreCompletionChecker()
    {
        while (true)
        {
            if (isCompleted || isClaimCompleted)
            {
                yield break;
            }

            yield return new WaitUntil(() => AccountProfile.instance != null);

            if (ShouldQuestRun() && comboPoolTime >= valNeededToComplete)
            {
                questProgress = 100.0f;

                QuestManager.instance.CompleteQuest(questName);

                yield break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Clears the counter and percentage only for the five per-run types, returning once a type
    /// matches. GainXP, the win counts, HoleInOne and ComboPoolScore keep their values.
    /// </summary>
    private void ResetNonPersistentQuestProgression()
    {
        if (questType == QuestType.TargetGolfScore)
        {
            questProgress = 0.0f;
            targetGolfScore = 0.0f;
            return;
        }

        if (questType == QuestType.YardWideScore)
        {
            questProgress = 0.0f;
            yardWideScore = 0.0f;
            return;
        }

        if (questType == QuestType.ShrinkingHolesScore)
        {
            questProgress = 0.0f;
            shrinkingHolesScore = 0.0f;
            return;
        }

        if (questType == QuestType.PerfectPotterAmount)
        {
            questProgress = 0.0f;
            perfectPotterScore = 0.0f;
            return;
        }

        if (questType == QuestType.SpeedPoolTime)
        {
            questProgress = 0.0f;
            speedPoolTime = 0.0f;
        }
    }

    /// <summary>
    /// Decides whether progress counts right now. Pool quests need PlayerPrefs ActiveGame 1 and
    /// Golf quests need 0, while other questGame values skip that check. After that, the Home and
    /// MetaverseHubBuilding scenes block every quest. Any refusal first clears per-run progress.
    /// </summary>
    private bool ShouldQuestRun()
    {
        bool shouldCompleteQuest = true;

        if (questGame == "Pool" && PlayerPrefs.GetInt("ActiveGame") != 1)
        {
            ResetNonPersistentQuestProgression();
            shouldCompleteQuest = false;
            return shouldCompleteQuest;
        }
        else if (questGame == "Golf" && PlayerPrefs.GetInt("ActiveGame") != 0)
        {
            ResetNonPersistentQuestProgression();
            shouldCompleteQuest = false;
            return shouldCompleteQuest;
        }
        else if (SceneManager.GetActiveScene().name == "Home" || SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
        {
            ResetNonPersistentQuestProgression();
            shouldCompleteQuest = false;
            return shouldCompleteQuest;
        }

        return shouldCompleteQuest;
    }

    #region Save/Load
    /// <summary>
    /// Copies only the progress, both flags and the two win counters into questData, then saves
    /// through a coroutine on this object; score counters and xpGained are not stored.
    /// </summary>
    public void Save()
    {
        questData.QuestProgress = questProgress;
        questData.IsCompleted = isCompleted;
        questData.IsClaimCompleted = isClaimCompleted;
        questData.QuestArcadeWins = arcadeWins;
        questData.QuestPvPWins = pvpWins;

        StartCoroutine(DatabaseManager.instance.SaveQuestDataCO(questData));
    }

    /// <summary>
    /// Must finish before the quest tracks anything, because the InitQuest call at the end is what
    /// starts the checker.
    /// </summary>
    public IEnumerator Load()
    {
        yield return DatabaseManager.instance.LoadQuestDataCO(questName, (QuestData data) =>
        {
            loadedQuestData = data;
        }, 1);

        // Runs after the database coroutine has completed and the callback has assigned
        // loadedQuestData.
        questProgress = loadedQuestData.QuestProgress;
        isCompleted = loadedQuestData.IsCompleted;
        isClaimCompleted = loadedQuestData.IsClaimCompleted;
        arcadeWins = loadedQuestData.QuestArcadeWins;
        pvpWins = loadedQuestData.QuestPvPWins;

        // XP quests rebuild their counter from the stored percentage.
        if (questType == QuestType.GainXP)
        {
            // Example: 40% of a 500 target gives an xpGained of 200.
            xpGained = questProgress / 100.0f * valNeededToComplete;
        }

        InitQuest();
    }
    #endregion

    /// <summary>
    /// Subscribed in Awake, so it runs on every scene load.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        ResetNonPersistentQuestProgression();
    }
}
