/*
 * Avatar entry in the NFT selector. SetNFT loads the avatar from InventoryManager's AllAvatarNFTs
 * by NFTNumber and shows its name on the chip label. Start attaches the favourites handler, and
 * for default avatars only it also attaches an edit handler that opens the customiser and selects
 * this item.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AvatarButton : NFTselector
{
    public AvatarDataNFT avatarData;
    public string yield;
    public TextMeshProUGUI chipName;
    public Text description;
    private Button editButton;
    public Button favouritesButton;
    public bool isFavourite;

    private void Awake()
    {
    }

    protected override void Start()
    {
        base.Start();
        if (Selected.activeInHierarchy)
            SetStatsPanelVisibilty(true);
        // The edit button is looked up by the child name "Edit Button", and only when the avatar's
        // "isdefault" metadata is true.
        if ((bool)avatarData.metadata["isdefault"])
        {
            editButton = transform.Find("Edit Button").GetComponent<Button>();
            editButton.onClick.AddListener(SetEditButton);
        }
        // Clearing the runtime listeners first means only one FavouritesTrigger handler is
        // attached.
        favouritesButton.onClick.RemoveAllListeners();
        favouritesButton.onClick.AddListener(() => FavouritesTrigger());
    }

    private void SetEditButton()
    {
        AvatarCustomiser.instance.SetEditButton();
        InventoryManager.Instance.SelectItem(Category, NFTNumber);
    }

    private void FavouritesTrigger()
    {
        AvatarFavouritesManager.instance.AvatarFavouritesClicked(this, favouritesButton.GetComponent<Image>());
    }

    public override void SetNFT()
    {
        avatarData = InventoryManager.Instance.AllAvatarNFTs[NFTNumber];

        SetChipDataNFT(avatarData);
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

    public void SetChipDataNFT(AvatarDataNFT c)
    {
        // The name metadata is prefixed with "# ", so a name of "12" shows as "# 12".
        chipName.text = "# " + c.metadata["name"];
    }
}
