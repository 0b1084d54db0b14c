/*
 * Inventory button for one upper-body NFT, built on NFTselector. SetNFT reads the item at
 * NFTNumber from the inventory's upper list and shows its metadata name. Selecting and deselecting
 * toggle the stats panel. The favourites button reports to AvatarFavouritesManager's upper
 * handler, and it is wired in Start rather than in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AppUpperButton : NFTselector
{
    //This script is for adding facility to the button and customaize

    public AppUpperDataNFT cards;
    public string yield;

    public TextMeshProUGUI chipName;
    public Text description;

    public Button favouritesButton;
    public bool isFavourite;

    private void Awake()
    {
       
    }

    protected override void Start()
    {
        base.Start();

        if (Selected.activeInHierarchy)
        {
            SetStatsPanelVisibilty(true);
        }
        if (Selected.activeSelf)
        {
            GetComponent<Button>().interactable = false;
        }

        // Because this runs in Start, the favourites button responds only after the object's first
        // Start.
        favouritesButton.onClick.RemoveAllListeners();
        favouritesButton.onClick.AddListener(delegate { FavouritesTrigger(); });
    }

    void FavouritesTrigger()
    {
        Debug.LogError("Upper favourite triggered");
        AvatarFavouritesManager.instance.UpperFavouritesClicked(this, favouritesButton.GetComponent<Image>());
    }

    public override void SetNFT()
    {
        // NFTNumber must be a valid index into AllAppUpperNFTs.
        cards = InventoryManager.Instance.AllAppUpperNFTs[NFTNumber];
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
    }

    protected void SetStatsPanelVisibilty(bool isVisible)
    {
    }

    //New Function created for selecting data
    public void SetChipDataNFT(AppUpperDataNFT c)
    {

        // A metadata name X shows as "# X".
        chipName.text = "# " + c.metadata["name"].ToString();
    }
}
