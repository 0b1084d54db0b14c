/*
 * Tags a notification object with the quest id it displays.
 */
using TMPro;
using UnityEngine;

public class QuestNotification : MonoBehaviour
{
    // A notification can be overwritten if the quest it's linked to makes a progression
    public string linkedQuestId;
}
