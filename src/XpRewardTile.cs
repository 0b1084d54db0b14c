/*
 * Shows one XP reward row. SetUpText writes the name and the XP with a suffix, so 50 becomes "50
 * XP"; SetUpTextColor tints both labels.
 */
using UnityEngine;
using TMPro;

public class XpRewardTile : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI rewardName;
    [SerializeField]
    private TextMeshProUGUI rewardXP;

    public void SetUpText(string name, int xp)
    {
        rewardName.text = name;
        rewardXP.text = xp.ToString() + " XP";
    }

    public void SetUpTextColor(Color color)
    {
        rewardName.color = color;
        rewardXP.color = color;
    }
}
