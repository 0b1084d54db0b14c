/*
 * Shows one Quest on a UI card and lets the player select it. UpdateQuestCard finds its child
 * widgets by name the first time it is used, then fills in the text, the image and a status chosen
 * from the quest's two completion flags. Clicking SELECT goes through SelectQuestCard to
 * QuestUIManager, which refreshes the cards and the info panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestCard : MonoBehaviour
{
    [HideInInspector]
    public Quest quest;
    Text questNameText;
    Text questGameText;
    Text rewardDescriptionText;

    [HideInInspector]
    public Button button;
    Text statusText;
    Text progressText;

    Image questImage;

    /// <summary>
    /// Child names must match exactly: Find returns null for a missing child, and GetComponent on
    /// that null throws. The click listener is added here, so it is attached only once.
    /// </summary>
    void GetRefs()
    {
        questNameText = transform.Find("QuestTitle").GetComponent<Text>();
        questGameText = transform.Find("QuestGameTitle").GetComponent<Text>();
        rewardDescriptionText = transform.Find("RewardDescription").GetComponent<Text>();
        statusText = transform.Find("StatusText").GetComponent<Text>();
        progressText = transform.Find("ProgressText").GetComponent<Text>();
        button = transform.Find("SELECT").GetComponent<Button>();
        questImage = transform.Find("QuestImage").GetComponent<Image>();

        button.onClick.AddListener(() =>
        {
            SelectQuestCard();
        });
    }

    public void UpdateQuestCard()
    {

        // questNameText serves as the marker that the references have been fetched.
        if (questNameText == null)
        {
            GetRefs();
        }

        questNameText.text = quest.questName;

        questGameText.text = quest.questGame;

        // Needs a QuestReward component on the quest's own GameObject.
        rewardDescriptionText.text = quest.GetComponent<QuestReward>().description;

        questImage.sprite = quest.questImage;

        if (!quest.isCompleted && !quest.isClaimCompleted)
        {
            // Zero or negative progress counts as not started.
            if (quest.questProgress <= 0)
            {
                statusText.text = "Not Started:";
                statusText.color = Color.red;
            }
            else
            {
                statusText.text = "In Progress:";
                statusText.color = Color.magenta;
            }

            progressText.color = Color.white;
            // Two decimals, so 33.333 shows as 33.33%.
            progressText.text = quest.questProgress.ToString("F2") + "%";

        }
        else if (quest.isCompleted && !quest.isClaimCompleted)
        {
            statusText.color = Color.yellow;
            statusText.text = "Reward Waiting!";

            progressText.color = Color.green;
            progressText.text = "100%";
            // Writes back into the quest, so a completed quest reads 100 wherever it is shown
            // next.
            quest.questProgress = 100;
        }
        else if (quest.isClaimCompleted)
        {
            statusText.gameObject.SetActive(true);

            statusText.color = Color.green;
            statusText.text = "Completed";

            progressText.color = Color.green;
            progressText.text = "100%";
            quest.questProgress = 100;
        }
    }

    /// <summary>
    /// Does nothing while no card is active. Otherwise it makes this card active, then refreshes
    /// the cards, the highlight and the info panel in that order.
    /// </summary>
    public void SelectQuestCard()
    {
        if (QuestUIManager.instance.activeQuestCard == null)
        {
            return;
        }

        QuestUIManager.instance.activeQuestCard = this;

        QuestUIManager.instance.UpdateAllCards();

        QuestUIManager.instance.HighlightActiveCard();

        QuestUIManager.instance.UpdateQuestInfoPanel();
    }
}
