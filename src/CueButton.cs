/*
 * Shows one cue NFT from the inventory: SetNFT picks the entry at NFTNumber from the cue list, and
 * setCueDataNFT fills the stat widgets, the name label and the image from its metadata.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PoolGame.Utilities;

public class CueButton : NFTselector
{
    public AttributeUi strength;
    public AttributeUi Accuracy;
    public AttributeUi Control;
    public TextMeshProUGUI CueName;
    public GameObject ForSaleOverlay;

    public override void SetNFT()
    {
      setCueDataNFT(InventoryManager.Instance.AllCueNFTs[NFTNumber]);
    }
    
    /// <summary>
    /// Deselection runs the base behaviour first, then hides the Selected object.
    /// </summary>
    public override void OnDeselect()
    {
        base.OnDeselect();
        Selected.SetActive(false);
    }
    
    public void setCueDataNFT(CueDataNFT c)
    {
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
