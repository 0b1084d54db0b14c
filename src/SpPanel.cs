/*
 * Shows the player's skill points. Awake records the first instance and subscribes to
 * AccountLoaded; Start and each load event write PlayerStats.SkillPoints into the text when both
 * the text and the stats exist.
 */
using TMPro;
using UnityEngine;

public class SpPanel : MonoBehaviour
{
    public static SpPanel instance;

    [SerializeField] private TextMeshProUGUI SkillPointText;

    private void Awake()
    {
        if (instance)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        AccountProfile.AccountLoaded += SetSpPanel;
    }
	private void Start()
	{
        SetSpPanel();
    }

	public void SetSpPanel()
	{
        if (SkillPointText && AccountProfile.instance.PlayerStats != null)
        {
            SkillPointText.text = AccountProfile.instance.PlayerStats.SkillPoints.ToString();
        }
    }
}
