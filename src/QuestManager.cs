/*
 * Loads quest definitions from the database when the game starts, then builds one quest object per
 * active definition once a user logs in, and destroys them again on logout. Gameplay code reports
 * progress through the Update…Progression methods, which pass each event to every loaded quest of
 * the matching type. The shared `questImages` list is indexed by position both here and in
 * QuestReward, so its order matters to both files. Timed notification popups are tracked in
 * `activeNotifications`, so a newer popup for a quest can replace an older one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Global access point; set in Awake by the first instance to wake.
    /// </summary>
    public static QuestManager instance { get; private set; }

    /// <summary>
    /// Quests built for the logged-in user; filled by PopulateQuests and emptied by ClearAllQuests.
    /// </summary>
    [HideInInspector] public List<Quest> quests = new List<Quest>();

    public List<string> questPaths = new List<string>();
    /// <summary>
    /// Filled in load order by GetQuestDatas; PopulateQuests reads entry i as the data for
    /// `questPaths[i]`.
    /// </summary>
    public List<QuestData> questDatas = new List<QuestData>();
    /// <summary>
    /// Position matters: InitializeQuest and QuestReward.GetRewardImage both pick sprites by index
    /// 0–5, so reordering this list changes which image each reward shows.
    /// </summary>
    public List<Sprite> questImages = new List<Sprite>();
 
    /// <summary>
    /// Gate that PopulateQuests waits on, so a login that comes before loading finishes still gets
    /// quests.
    /// </summary>
    private bool allQuestsLoaded;

    public GameObject questPrefab;

    [Header("Notifications")]
    public GameObject questNotifierPrefab;
    public GameObject questRewardNotification;
    public Transform questNotifierRoot;
    /// <summary>
    /// Popups still on screen, both quest and reward ones; each coroutine removes its own entry
    /// when it fades.
    /// </summary>
    private List<GameObject> activeNotifications;

    private void Awake()
    {
        // A second manager removes its own component and returns before subscribing to events or
        // starting loads, so events are only handled once.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);

        StartCoroutine(LoadInitialQuestDatas());

        // Quests are built only after login and cleared on logout; loading the definitions starts
        // earlier, in parallel.
        AuthManager.LoggedIn += AuthManager_LoggedIn;
        AuthManager.LoggedOut += ClearAllQuests;
        activeNotifications = new List<GameObject>();
    }

    private void AuthManager_LoggedIn()
    {
        StartCoroutine(PopulateQuests());
    }

    /// <summary>
    /// Shows a five-second progress popup. Any popup already showing for the same quest ID is
    /// removed first, so only the newest one stays on screen.
    /// </summary>
    public IEnumerator DisplayQuestNotification(string questName, float questProgress, Sprite questImage, string questID)
    {
        RemoveOverridingNotification(questID);

        GameObject newNotification = Instantiate(questNotifierPrefab, questNotifierRoot);
        newNotification.transform.Find("Quest Name").GetComponent<TextMeshProUGUI>().text = questName;
        // F2 rounds to two decimals, e.g. 45.678 gives "Progress: 45.68%".
        newNotification.transform.Find("Quest Progress").GetComponent<TextMeshProUGUI>().text = "Progress: " + questProgress.ToString("F2") + "%";
        newNotification.transform.Find("QuestImageBackground/QuestImage").GetComponent<Image>().sprite = questImage;

        if (questProgress >= 100)
        {
            newNotification.transform.Find("Quest Progress").GetComponent<TextMeshProUGUI>().color = Color.green;
        }

        newNotification.GetComponent<QuestNotification>().linkedQuestId = questID;
        activeNotifications.Add(newNotification);

        yield return new WaitForSeconds(5);

        // The popup may already have been destroyed during the wait by
        // RemoveOverridingNotification; Unity's null check on a destroyed object catches this.
        if (newNotification == null) yield break;
        newNotification.GetComponent<Fader>().Hide();
        activeNotifications.Remove(newNotification);
        // The one-second delay lets the Fader hide animation play before the object goes away.
        Destroy(newNotification, 1);
    }

    /// <summary>
    /// Same five-second lifecycle as DisplayQuestNotification, but with no replacement by quest ID.
    /// </summary>
    public IEnumerator DisplayQuestRewardNotification(string rewardName, Sprite rewardImage, string rewardTextOverride)
    {
        GameObject newNotification = Instantiate(questRewardNotification, questNotifierRoot);
        newNotification.transform.Find("Reward Name").GetComponent<TextMeshProUGUI>().text = rewardName;
        newNotification.transform.Find("Reward Received").GetComponent<TextMeshProUGUI>().text = rewardTextOverride;
        newNotification.transform.Find("QuestImageBackground/QuestImage").GetComponent<Image>().sprite = rewardImage;
        activeNotifications.Add(newNotification);

        yield return new WaitForSeconds(5);

        if (newNotification == null) yield break;
        newNotification.GetComponent<Fader>().Hide();
        activeNotifications.Remove(newNotification);
        Destroy(newNotification, 1);
    }

    /// <summary>
    /// Stays up ten seconds, twice as long as the other popups, while the mint request is pending;
    /// the result popup is a separate one.
    /// </summary>
    public IEnumerator DisplayClaimingQuestRewardNotification(string rewardName, Sprite rewardImage)
    {
        GameObject newNotification = Instantiate(questRewardNotification, questNotifierRoot);
        newNotification.transform.Find("Reward Name").GetComponent<TextMeshProUGUI>().text = rewardName;
        newNotification.transform.Find("Reward Received").GetComponent<TextMeshProUGUI>().text = "Minting NFT...";
        newNotification.transform.Find("Reward Received").GetComponent<TextMeshProUGUI>().color = Color.yellow;
        newNotification.transform.Find("QuestImageBackground/QuestImage").GetComponent<Image>().sprite = rewardImage;
        activeNotifications.Add(newNotification);

        yield return new WaitForSeconds(10);

        if (newNotification == null) yield break;
        newNotification.GetComponent<Fader>().Hide();
        activeNotifications.Remove(newNotification);
        Destroy(newNotification, 1);
    }

    /// <summary>
    /// Matches are collected first and removed afterwards, because removing from a List while a
    /// foreach walks it throws.
    /// </summary>
    private void RemoveOverridingNotification(string questID)
    {
        List<GameObject> toRemove = new List<GameObject>();

        foreach (GameObject obj in activeNotifications)
        {
            if(obj.GetComponent<QuestNotification>().linkedQuestId == questID)
            {
                toRemove.Add(obj);
            }
        }

        foreach (GameObject obj in toRemove)
        {
            activeNotifications.Remove(obj);
            Destroy(obj);
        }
    }

    /// <summary>
    /// Requests are made one after another because each is yielded, and each result is appended
    /// through the GetQuestDatas callback.
    /// </summary>
    public IEnumerator LoadInitialQuestDatas()
    {
        // DatabaseManager may not exist yet when this manager wakes.
        yield return new WaitUntil(() => DatabaseManager.instance != null);

        foreach (string questPath in questPaths)
        {
            yield return DatabaseManager.instance.GetQuestDataCO(questPath, GetQuestDatas, 1);
        }

        allQuestsLoaded = true;
    }

    private void GetQuestDatas(QuestData questData)
    {
        questDatas.Add(questData);
    }

    /// <summary>
    /// The counter moves on for skipped and built quests alike, so it stays in step with
    /// `questPaths` and indexes the matching `questDatas` entry.
    /// </summary>
    private IEnumerator PopulateQuests()
    {
        yield return new WaitUntil(() => allQuestsLoaded == true);

        int counter = 0;

        foreach (string questPath in questPaths)
        {
            // Inactive definitions get no quest object, so they never get progress or rewards.
            if (!questDatas[counter].QuestActive)
            {
                counter++;
                continue;
            }

            // Quests are parented to the manager, so ClearAllQuests can find them through the
            // `quests` list and destroy their GameObjects.
            GameObject newQuest = Instantiate(questPrefab, transform);
            newQuest.name = questPath;
            newQuest.GetComponent<Quest>().questData = questDatas[counter];
            // Fields must be copied in before Load runs, because Load is started on the next line
            // and may rely on them.
            InitializeQuest(newQuest.GetComponent<Quest>());
            StartCoroutine(newQuest.GetComponent<Quest>().Load());
            quests.Add(newQuest.GetComponent<Quest>());

            counter++;
        }
    }

    /// <summary>
    /// Copies the database record onto the Quest and its QuestReward, then turns the image and type
    /// strings into a sprite and an enum value.
    /// </summary>
    private void InitializeQuest(Quest quest)
    {
        quest.questId = quest.questData.QuestID;
        quest.questName = quest.questData.QuestName;
        quest.questGame = quest.questData.QuestGame;
        quest.questDescription = quest.questData.QuestDescription;
        quest.valNeededToComplete = quest.questData.ValNeededToComplete;
        quest.questProgress = quest.questData.QuestProgress;
        quest.questRewardXP = quest.questData.QuestRewardXP;
        quest.GetComponent<QuestReward>().rewardType = quest.questData.QuestRewardType;
        quest.GetComponent<QuestReward>().nftCollection = quest.questData.NFTCollection;
        quest.GetComponent<QuestReward>().nftType = quest.questData.NFTType;
        quest.GetComponent<QuestReward>().nftName = quest.questData.NFTName;
        quest.GetComponent<QuestReward>().description = quest.questData.QuestReward;
        quest.GetComponent<QuestReward>().xpValue = quest.questData.QuestRewardXP;

        // The match is exact and case-sensitive. An unknown string leaves `questImage` as it was.
        switch (quest.questData.QuestImage)
        {
            case "2.5% XP Chip":
                quest.questImage = questImages[0];
                break;
            case "5.0% XP Chip":
                quest.questImage = questImages[1];
                break;
            case "7.5% XP Chip":
                quest.questImage = questImages[2];
                break;
            case "2500 XP":
                quest.questImage = questImages[3];
                break;
            case "5000 XP":
                quest.questImage = questImages[4];
                break;
            case "7500 XP":
                quest.questImage = questImages[5];
                break;
        }

        // An unknown type string leaves `questType` as it was, so no Update…Progression method
        // will reach that quest unless the default value happens to match.
        switch (quest.questData.QuestType)
        {
            case "Gain XP":
                quest.questType = Quest.QuestType.GainXP;
                break;
            case "Target Golf Score":
                quest.questType = Quest.QuestType.TargetGolfScore;
                break;
            case "Yard Wide Score":
                quest.questType = Quest.QuestType.YardWideScore;
                break;
            case "Shrinking Holes Score":
                quest.questType = Quest.QuestType.ShrinkingHolesScore;
                break;
            case "Hole In One":
                quest.questType = Quest.QuestType.HoleInOne;
                break;
            case "Win PvP Games":
                quest.questType = Quest.QuestType.WinPvPGames;
                break;
            case "Win Arcade Games":
                quest.questType = Quest.QuestType.WinArcadeGames;
                break;
            case "Perfect Potter Amount":
                quest.questType = Quest.QuestType.PerfectPotterAmount;
                break;
            case "Speed Pool Time":
                quest.questType = Quest.QuestType.SpeedPoolTime;
                break;
            case "Combo Pool Score":
                quest.questType = Quest.QuestType.ComboPoolScore;
                break;
        }
    }

    /// <summary>
    /// This and the other Update methods below walk all quests and forward the event only to those
    /// of one type. With no quest of that type, the call does nothing.
    /// </summary>
    public void UpdateGainXPQuestProgression(float amount)
    {
        foreach(Quest quest in quests)
        {
            if(quest.questType == Quest.QuestType.GainXP)
            {
                quest.GainXP(amount);
            }
        }
    }

    public void UpdateTargetGolfScoreQuestProgression(float amount)
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.TargetGolfScore)
            {
                quest.GainTargetGolfScore(amount);
            }
        }
    }

    public void UpdateYardWideScoreQuestProgression(float amount)
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.YardWideScore)
            {
                quest.GainYardWideScore(amount);
            }
        }
    }

    public void UpdateShrinkingHolesScoreQuestProgression(float amount)
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.ShrinkingHolesScore)
            {
                quest.GainShrinkingHolesScore(amount);
            }
        }
    }

    /// <summary>
    /// Count-based quests take no amount; each call stands for one event.
    /// </summary>
    public void UpdateHoleInOneQuestProgression()
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.HoleInOne)
            {
                quest.GainHoleInOne();
            }
        }
    }

    public void UpdateArcadeWinsQuestProgression()
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.WinArcadeGames)
            {
                quest.GainArcadeWin();
            }
        }
    }

    public void UpdatePvPWinsQuestProgression()
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.WinPvPGames)
            {
                quest.GainPvPWin();
            }
        }
    }

    public void UpdatePerfectPotterQuestProgression()
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.PerfectPotterAmount)
            {
                quest.GainPerfectPotterScore();
            }
        }
    }

    public void UpdateSpeedPoolQuestProgression(float amount)
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.SpeedPoolTime)
            {
                quest.GainSpeedPoolTime(amount);
            }
        }
    }

    public void UpdateComboPoolQuestProgression(float amount)
    {
        foreach (Quest quest in quests)
        {
            if (quest.questType == Quest.QuestType.ComboPoolScore)
            {
                quest.GainComboPoolScore(amount);
            }
        }
    }

    public void SaveAllQuests()
    {
        foreach(Quest quest in quests)
        {
            quest.Save();
        }
    }

    public void CompleteQuest(string questName)
    {
        // Find returns the first quest with that name, or null; an unknown name is ignored.
        Quest quest = quests.Find(q => q.questName == questName);

        if (quest != null)
        {
            quest.isCompleted = true;
            quest.Save();
        }
    }

    public void HandleRewards(List<QuestReward> rewards)
    {
        foreach(QuestReward reward in rewards)
        {
            reward.GiveReward();
        }
    }

    /// <summary>
    /// Runs on logout. It destroys each quest's GameObject and then empties the list, so the next
    /// login's PopulateQuests starts from nothing.
    /// </summary>
    private void ClearAllQuests()
    {
        if (quests.Count == 0) return;

        Debug.Log("QuestManager:: Starting to clear quests list");

        foreach(Quest quest in quests)
        {
            Destroy(quest.gameObject);
        }

        quests.Clear();
    }
}
