/*
 * Shows one golf club NFT from the inventory's club list: SetNFT picks the entry at NFTNumber, and
 * setClubDataNFT fills the strength, accuracy and control widgets, the name label and the image
 * from that entry.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PoolGame.Utilities;

public class ClubButton : NFTselector
{
    public AttributeUi strength;
    public AttributeUi Accuracy;
    public AttributeUi Control;

    public TextMeshProUGUI CueName;
    public GameObject ForSaleOverlay;

    public override void SetNFT()
    {
      setClubDataNFT(InventoryManager.Instance.AllClubNFTs[NFTNumber]);
    }

    public override void OnDeselect()
    {
        base.OnDeselect();
        Selected.SetActive(false);
    }

    public void setClubDataNFT(GolfClubDataNFT c)
    {
        // Each metadata value is turned into text and then parsed, so a non-integer value makes
        // int.Parse throw and leaves the later widgets unchanged.
        strength.CurrentValue = int.Parse(c.metadata["strength"].ToString());
        strength.UpdateStat();
        Accuracy.CurrentValue = int.Parse(c.metadata["accuracy"].ToString());
        Accuracy.UpdateStat();
        Control.CurrentValue = int.Parse(c.metadata["control"].ToString());
        Control.UpdateStat();
        CueName.text = c.title; 
        NFTImage.texture = c.thumbnail;
    }
}
