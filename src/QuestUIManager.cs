/*
 * Drives the quest panel. Each time it is enabled, it clears the panel, builds one QuestCard per
 * quest in QuestManager.instance.quests and then selects the first card. UpdateQuestInfoPanel
 * shows the selected card's quest and chooses between the claim button and a status line from
 * isCompleted and isClaimCompleted. Claiming saves the quest and hands its rewards to
 * QuestManager, and PlayNow stores the quest's game, scene and mode indices in PlayerPrefs before
 * loading a scene.
 */
using Firebase.Firestore;
using JimmysUnityUtilities;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// scoped using to be backwards compatible with the current build
using FirebaseTask = System.Threading.Tasks.Task;

public class QuestUIManager : MonoBehaviour
{
    public static QuestUIManager instance { get; private set; }

    public List<QuestCard> allQuestCards;
    public GameObject questCard;
    public Transform questView;

    /// <summary>
    /// The card whose quest the info panel, claim button and PlayNow act on; it is set to the first
    /// card after population, and those methods expect it to be non-null.
    /// </summary>
    public QuestCard activeQuestCard;
    public Button claimRewardButton;

    public Text questNameText;
    public Text questGameText;
    public Text questStatusText;
    public Text questProgressText;
    public Text questDescriptionText;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;

        // Enables clicking on claim reward button
        claimRewardButton.onClick.AddListener(delegate () {
            TriggerClaimCompleted();
        });
    }

    /// <summary>
    /// Clearing before repopulating keeps cards from piling up when the panel is opened again; the
    /// panel shows "Loading..." until the first card is selected.
    /// </summary>
    private void OnEnable()
    {
        ClearQuestData();
        ClearQuestCards();
        StartCoroutine(PopulateQuestCards());
    }

    private void OnDisable()
    {
        ClearQuestCards();
    }

    /// <summary>
    /// Three states: completed and claimed shows a green "Completed"; completed but unclaimed shows
    /// only the claim button; anything else shows a yellow hint. Progress text turns green once
    /// either flag is set.
    /// </summary>
    public void UpdateQuestInfoPanel()
    {
        questNameText.text = activeQuestCard.quest.questName;
        questGameText.text = activeQuestCard.quest.questGame;
        questDescriptionText.text = activeQuestCard.quest.questDescription;
        questProgressText.text = activeQuestCard.quest.questProgress.ToString("F2") + "%";

        if(activeQuestCard.quest.isCompleted == false && activeQuestCard.quest.isClaimCompleted == false)
        {
            questProgressText.color = Color.white;
        }
        else
        {
            questProgressText.color = Color.green;
        }

        if (activeQuestCard.quest.isCompleted && activeQuestCard.quest.isClaimCompleted)
        {
            claimRewardButton.gameObject.SetActive(false);

            questStatusText.enabled = true;
            questStatusText.text = "Completed";
            questStatusText.color = Color.green;
        }
        else if (activeQuestCard.quest.isCompleted && !activeQuestCard.quest.isClaimCompleted)
        {
            claimRewardButton.gameObject.SetActive(true);

            questStatusText.enabled = false;
        }
        else
        {
            claimRewardButton.gameObject.SetActive(false);

            questStatusText.enabled = true;
            questStatusText.text = "Complete the quest to claim your reward.";
            questStatusText.color = Color.yellow;
        }
    }

    public void UpdateAllCards()
    {
        foreach(QuestCard card in allQuestCards)
        {
            card.UpdateQuestCard();
        }
    }

    /// <summary>
    /// The claim is marked and saved before rewards are granted, and the button is hidden at once,
    /// so the same quest can't be claimed twice from this panel.
    /// </summary>
    public void TriggerClaimCompleted()
    {
        activeQuestCard.quest.isClaimCompleted = true;
        activeQuestCard.quest.Save();

        QuestManager.instance.HandleRewards(activeQuestCard.quest.rewards);

        claimRewardButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 0.05 seconds before each card, so cards appear one after another; counter indexes
    /// quests in step with the loop.
    /// </summary>
    public IEnumerator PopulateQuestCards()
    {
        int counter = 0;

        foreach (Quest quest in QuestManager.instance.quests)
        {
            yield return new WaitForSeconds(0.05f);

            GameObject newCard = Instantiate(questCard, questView);
            newCard.GetComponent<QuestCard>().quest = QuestManager.instance.quests[counter];
            newCard.GetComponent<QuestCard>().UpdateQuestCard();
            allQuestCards.Add(newCard.GetComponent<QuestCard>());

            counter++;
        }

        // When all cards are completed, set first one as active and load it's info into panel
        if(counter > 0 && counter > QuestManager.instance.quests.Count - 1)
        {
            activeQuestCard = allQuestCards[0];
            HighlightActiveCard();
            UpdateQuestInfoPanel();
        }
    }

    /// <summary>
    /// Resets every card to white, then colours the selected one green.
    /// </summary>
    public void HighlightActiveCard()
    {
        ResetCardHighlights();
        activeQuestCard.button.GetComponent<Image>().color = Color.green;
    }

    private void ResetCardHighlights()
    {
        foreach (QuestCard card in allQuestCards)
        {
            card.button.GetComponent<Image>().color = Color.white;
        }
    }

    /// <summary>
    /// Runs on both enable and disable, so cards exist only while the panel is shown.
    /// </summary>
    private void ClearQuestCards()
    {
        foreach (QuestCard card in allQuestCards)
        {
            Destroy(card.gameObject);
        }

        allQuestCards.Clear();
    }

    private void ClearQuestData()
    {
        questNameText.text = "Loading...";
        claimRewardButton.gameObject.SetActive(false);
        questGameText.text = "";
        questStatusText.text = "";
        questDescriptionText.text = "";
    }

    /// <summary>
    /// The indices are stored before any check, so they are set even when the player is sent to the
    /// avatar customiser first. GameIndex 1 loads the pool hall scene; every other value loads the
    /// hub building.
    /// </summary>
    public void PlayNow()
    {
        PlayerPrefs.SetInt("ActiveGame", activeQuestCard.quest.questData.GameIndex);
        PlayerPrefs.SetInt("ActiveScene", activeQuestCard.quest.questData.SceneIndex);
        PlayerPrefs.SetInt("ActiveMode", activeQuestCard.quest.questData.ModeIndex);

        if (!AvatarManager.instance.DefaultAvatarExists())
        {
            StartCoroutine(LoadSceneCO("AvatarCustomiser"));
            return;
        }

        if(activeQuestCard.quest.questData.GameIndex == 1)
        {
            // pool hall
            StartCoroutine(LoadSceneCO("Pool Hall Interior"));
        } 
        else
        {
            // puzzle rush
            StartCoroutine(LoadSceneCO("MetaverseHubBuilding"));
        }
    }

    /// <summary>
    /// Does nothing while the hub's download is running or while the avatar customiser is editing;
    /// otherwise opens the scene through LoadingPanel and hides this panel once that finishes.
    /// </summary>
    private IEnumerator LoadSceneCO(string sceneName)
    {
        // Avatar Customisation Block For Default Avatar
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding" && LauncherManager.instance.dab.isDownloading)
        {
            yield break;
        }

        // Normal Avatar Customisation Block
        if (SceneManager.GetActiveScene().name == "AvatarCustomiser")
        {
            if (AvatarCustomiser.instance.currentlyEditing || AvatarCustomiser.instance.isEditingDefault)
            {
                yield break;
            }
        }

        yield return LoadingPanel.instance.OpenScene(sceneName);

        gameObject.GetComponent<Fader>().Hide();
    }
}
