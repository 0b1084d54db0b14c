using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Inventory button for one lower-body NFT, built on NFTselector. SetNFT reads the item at
/// NFTNumber from the inventory's lower list and shows its metadata name. Selecting and deselecting
/// toggle the stats panel. The favourites button reports this button and its image to
/// AvatarFavouritesManager's lower handler.
/// </summary>
public class AppLowerButton : NFTselector
{
    //This script is for adding facility to the button and customaize

    public AppLowerDataNFT cards;
    public string yield;

    public TextMeshProUGUI chipName;
    public Text description;

    public Button favouritesButton;
    public bool isFavourite;

    private void Awake()
    {
        favouritesButton.onClick.RemoveAllListeners();
        // Clearing first stops any listener already on the button from firing alongside the new
        // one.
        favouritesButton.onClick.AddListener(delegate { FavouritesTrigger(); });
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
    }

    void FavouritesTrigger()
    {
        AvatarFavouritesManager.instance.LowerFavouritesClicked(this, favouritesButton.GetComponent<Image>());
    }


    public override void SetNFT()
    {
        // NFTNumber is used directly as an index, so it must be valid for AllAppLowerNFTs.
        cards = InventoryManager.Instance.AllAppLowerNFTs[NFTNumber];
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
    public void SetChipDataNFT(AppLowerDataNFT c)
    {

        // A metadata name X shows as "# X".
        chipName.text = "# " + c.metadata["name"].ToString();
    }
}
