using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Wardrobe button for one footwear item, wired to the favourites manager like its apparel and
/// accessory siblings.
/// </summary>
public class FootwearButton : NFTselector
{
    public FootwearDataNFT cards;

    public TextMeshProUGUI chipName;

    public Button favouritesButton;
    public bool isFavourite;

    private void Awake()
    {
        favouritesButton.onClick.RemoveAllListeners();
        favouritesButton.onClick.AddListener(delegate { FavouritesTrigger(); });
    }

    protected override void Start()
    {
        base.Start();

        // A preselected item's button is disabled.
        if (Selected.activeSelf)
        {
            GetComponent<Button>().interactable = false;
        }
    }

    void FavouritesTrigger()
    {
        AvatarFavouritesManager.instance.FootwearFavouritesClicked(this, favouritesButton.GetComponent<Image>());
    }

    public override void SetNFT()
    {
        cards = InventoryManager.Instance.AllFootwearNFTs[NFTNumber];
        // Shows the metadata name as "# " plus the name.
        chipName.text = "# " + cards.metadata["name"].ToString();
    }
}
