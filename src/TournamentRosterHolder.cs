/*
 * Each call to AddRosterBlock grows its RectTransform's height by one roster block's height plus
 * the layout spacing. For example, height 300 with a block of 120 and spacing of 10 becomes 430.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentRosterHolder : MonoBehaviour
{
    [SerializeField] VerticalLayoutGroup verticalLayoutGroup;
    [SerializeField] RectTransform rosterBlock;
    public Transform Content;

    [SerializeField] RectTransform rectTransform;

    public void AddRosterBlock()
	{
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + rosterBlock.sizeDelta.y + verticalLayoutGroup.spacing);
    }
}
