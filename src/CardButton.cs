/*
 * Fills a selectable card with one chip NFT from the inventory: SetNFT looks up the chip at the
 * inherited NFTNumber index, SetChipDataNFT copies its title, description and thumbnail into the
 * card, and the select and deselect overrides add the stats panel to the base handling.
 */
using UnityEngine;
using TMPro;

public class CardButton : NFTselector
{
    public XPChipNFT cards;
    public string @yield;
    public TextMeshProUGUI chipName, description;

    protected override void Start()
    {
        base.Start();

        // A card that already shows its selection marker at start also gets its stats panel.
        if (Selected.activeInHierarchy)
        {
            SetStatsPanelVisibilty(true);
        }
    }

    public override void SetNFT()
    {
        cards = InventoryManager.Instance.AllChipNFTs[NFTNumber];

        SetChipDataNFT(cards);
    }

    protected override void OnSelect()
    {
        base.OnSelect();
        SetStatsPanelVisibilty(true);
    }

    public override void OnDeselect()
    {
        base.OnDeselect();
        SetStatsPanelVisibilty(false);
        Selected.SetActive(false);
    }

    #region Show Card Stats
    protected void SetStatsPanelVisibilty(bool isVisible)
    {
    }

    #endregion
    #region NFT Stuff
    public void SetChipDataNFT(XPChipNFT c)
    {
        @yield = c.description;

        chipName.text = c.title;
        description.text = c.description;

        NFTImage.texture = c.thumbnail;
    }
    #endregion
}
