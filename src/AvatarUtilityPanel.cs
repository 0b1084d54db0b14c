/*
 * Shows the current avatar's utility stats as text. Start fills the labels from InventoryManager's
 * current avatar, and UpdateUtilities can be called again with any avatar. Four values get a '%'
 * suffix; skill boost is shown without one.
 */
using TMPro;
using UnityEngine;

public class AvatarUtilityPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI yieldBonusText;
    [SerializeField] private TextMeshProUGUI rakeDiscountText;
    [SerializeField] private TextMeshProUGUI grindBonusText;
    [SerializeField] private TextMeshProUGUI skillBoostText;
    [SerializeField] private TextMeshProUGUI marketplaceDiscountText;

    private void Start()
    {
        UpdateUtilities(InventoryManager.Instance.CurrentAvatar);
    }

    public void UpdateUtilities(AvatarDataNFT avatar)
    {
        // A null avatar or null metadata leaves the labels as they are.
        if(avatar == null) return;
        if(avatar.metadata == null) return;

        yieldBonusText.text = (avatar.metadata["yield_bonus"]).ToString() + "%";
        rakeDiscountText.text = (avatar.metadata["rake_discount"]).ToString() + "%";
        grindBonusText.text = (avatar.metadata["grind_bonus"]).ToString() + "%";
        skillBoostText.text = (avatar.metadata["skill_boost"]).ToString();
        marketplaceDiscountText.text = (avatar.metadata["marketplace_discount"]).ToString() + "%";
    }
}
