/*
 * Inventory button for one accessory NFT, built on NFTselector. SetNFT looks the accessory up by
 * NFTNumber in the inventory's accessory list and shows its metadata name. Selecting and
 * deselecting also toggle the stats panel. The favourites button hands this button and its image
 * to AvatarFavouritesManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AccessoryButton : NFTselector
{
    //This script is for adding facility to the button and customaize

    public AccessoryDataNFT cards;
    public string yield;

    public TextMeshProUGUI chipName;
    public Text description;

    public Button favouritesButton;
    public bool isFavourite;

    private void Awake()
    {
        // Clearing first stops any listener already on the button from firing alongside the new
        // one.
        favouritesButton.onClick.RemoveAllListeners();
        favouritesButton.onClick.AddListener(delegate { FavouritesTrigger(); });
    }

    protected override void Start()
    {
        base.Start();

        if (Selected.activeInHierarchy)
        {
            SetStatsPanelVisibilty(true);
        }
        // If the Selected object starts active, this button starts unclickable.
        if (Selected.activeSelf)
        {
            GetComponent<Button>().interactable = false;
        }
    }

    void FavouritesTrigger()
    {
        AvatarFavouritesManager.instance.AccessoryFavouritesClicked(this, favouritesButton.GetComponent<Image>());
    }

    public override void SetNFT()
    {
        // An NFTNumber of -1 means no NFT, so the list lookup is skipped; OnSelect skips base
        // selection for the same reason.
        if(NFTNumber == -1)
        { return; }
        cards = InventoryManager.Instance.AllAccessoryNFTs[NFTNumber];
        SetChipDataNFT(cards);
    }

    protected override void OnSelect()
    {
        if(NFTNumber == -1)
        { return; }

        base.OnSelect();
        SetStatsPanelVisibilty(true);
    }

    public override void OnDeselect()
    {
        base.OnDeselect();
        SetStatsPanelVisibilty(false);
    }

    protected void SetStatsPanelVisibilty(bool isVisible)
    {
    }

    //New Function created for selecting data
    public void SetChipDataNFT(AccessoryDataNFT c)
    {

        // The metadata must hold a "name" entry; a name X shows as "# X".
        chipName.text = "# " + c.metadata["name"].ToString();
    }
}
