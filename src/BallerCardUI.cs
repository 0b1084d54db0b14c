/*
 * Holds five bonus labels and a set of objects on a card. Other code writes each label's string as
 * given, with no formatting, and shows or hides all the listed objects together.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallerCardUI : MonoBehaviour
{
    [SerializeField]
    private Text yieldBonusText;
    [SerializeField]
    private Text strengthBonusText;
    [SerializeField]
    private Text accuracyBonusText;
    [SerializeField]
    private Text controlBonusText;
    [SerializeField]
    private Text itemDropChanceBonusText;
    /// <summary>
    /// Objects switched on or off as one group by SetVisibilty, in array order.
    /// </summary>
    [SerializeField]
    private GameObject[] visibleObjects;

    public void SetVisibilty(bool isVisible)
    {
        for (int i = 0; i < visibleObjects.Length; i++)
        {
            visibleObjects[i].SetActive(isVisible);
        }
    }

    public void SetYieldBonusText(string value)
    {
        yieldBonusText.text = value;
    }

    public void SetStrengthBonusText(string value)
    {
        strengthBonusText.text = value;
    }

    public void SetAccuracyBonusText(string value)
    {
        accuracyBonusText.text = value;
    }

    public void SetControlBonusText(string value)
    {
        controlBonusText.text = value;
    }

    public void SetItemDropChanceBonusText(string value)
    {
        itemDropChanceBonusText.text = value;
    }
}
