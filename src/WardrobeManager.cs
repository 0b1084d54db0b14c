/*
 * Runs a wardrobe editor that shows one category of owned items at a time (upper, lower, footwear,
 * accessory or avatar) as a list of tiles built from InventoryManager's lists. Choosing a tile
 * writes that item's uid into the current avatar's metadata JObject. The per-category indices are
 * then found again by matching uids, and the metadata is handed to AvatarCustomiser and
 * AvatarManager to redraw the character. Category, activeTiles and the currentSelected indices are
 * shared state: SetCategory must set Category and nftCount before the tiles are built, and the
 * tile-building step marks worn items, applies favourites and reorders tiles. Uploading the edited
 * avatar is a separate step: it captures a new portrait, then sends the metadata to the game
 * server.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Must sit on the same GameObject as an AvatarCustomiser, because several methods reach it with
/// GetComponent as well as through AvatarCustomiser.instance.
/// </summary>
public class WardrobeManager : MonoBehaviour
{

    /// <summary>
    /// One tile prefab per category. Each must carry the matching NFTselector subclass
    /// (AppUpperButton, AppLowerButton and so on), or AddNFTList gets a null selector and stops
    /// building.
    /// </summary>
    [SerializeField] private GameObject upperTilePrefab;
    [SerializeField] private GameObject lowerTilePrefab;
    [SerializeField] private GameObject footwearTilePrefab;
    [SerializeField] private GameObject accessoryTilePrefab;
    [SerializeField] private GameObject avatarTilePrefab;
    /// <summary>
    /// Used instead of avatarTilePrefab for avatars whose metadata has isdefault set to true.
    /// </summary>
    [SerializeField] private GameObject defaultAvatarTilePrefab;

    /// <summary>
    /// Parent containers that the new tiles of each category are instantiated under.
    /// </summary>
    [SerializeField] private Transform upperMenu;
    [SerializeField] private Transform lowerMenu;
    [SerializeField] private Transform footwearMenu;
    [SerializeField] private Transform accessoryMenu;
    [SerializeField] private Transform avatarMenu;

    /// <summary>
    /// Indices into the matching InventoryManager list (AllAppUpperNFTs, AllAvatarNFTs, ...), not
    /// positions among the reordered tiles. They are serialized, but SetCategory and the
    /// Update*Apparel methods overwrite them at runtime.
    /// </summary>
    [SerializeField] private int currentSelectedUpper;
    [SerializeField] private int currentSelectedLower;
    [SerializeField] private int currentSelectedFootwear;
    [SerializeField] private int currentSelectedAccessory;
    [SerializeField] private int currentSelectedAvatar;

    /// <summary>
    /// SetEditorButtonsActive shows and hides these together, or one at a time when a single button
    /// is passed.
    /// </summary>
    public GameObject mintButton;
    public GameObject saveButton;
    public GameObject backButton;
    /// <summary>
    /// Progress text for the metadata upload; its parent object is shown only while UpdateNFTData
    /// runs.
    /// </summary>
    [SerializeField] private TextMeshProUGUI mintingText;

    /// <summary>
    /// The category on screen. AddNFTList, LoadFavourites, ReOrderList and HighlightSelected all
    /// branch on it, so SetCategory sets it before it rebuilds anything.
    /// </summary>
    private NFTTypes Category;
    /// <summary>
    /// Tiles built by the last AddNFTList call. Each rebuild destroys and clears them first, so
    /// this list never mixes two categories.
    /// </summary>
    private List<NFTselector> activeTiles;

    /// <summary>
    /// How many tiles AddNFTList builds. SetCategory copies it from the chosen category's list
    /// length, so tile i always matches entry i of that list.
    /// </summary>
    [SerializeField] private int nftCount;

    [SerializeField]
    private AvatarUtilityPanel avatarUtilityPanel;

    /// <summary>
    /// Filled by Change*Apparel with the data for the newly worn uid and for the uid it replaced.
    /// Either is null when no item in the list has that uid.
    /// </summary>
    private AppUpperDataNFT equippedUpper;
    private AppUpperDataNFT unequippedUpper;

    private AppLowerDataNFT equippedLower;
    private AppLowerDataNFT unequippedLower;

    private FootwearDataNFT equippedFootwear;
    private FootwearDataNFT unequippedFootwear;

    private AccessoryDataNFT equippedAccessory;
    private AccessoryDataNFT unequippedAccessory;

    void Start()
    {
        // Value 4 maps to the avatar category, so the editor opens on the avatar list.
        SetCategory(4);
    }

    private void OnEnable()
    {
        // Binds to the inventory's selection event. The event's delegate type decides which
        // SelectedItem overload is bound.
        InventoryManager.NewNFTSelected += this.SelectedItem;
    }

    private void OnDisable()
    {
        // Unsubscribing keeps a disabled or destroyed manager from receiving selection events.
        InventoryManager.NewNFTSelected -= this.SelectedItem;
    }

    public void OnOpenEditor()
    {
        // Default avatar data is requested first, then the character values load as a coroutine
        // for the "Customiser" view.
        AvatarManager.instance.GetDefaultAvatarData();
        StartCoroutine(AvatarManager.instance.LoadCharacterValues("Customiser"));
    }

    /// <summary>
    /// Builds one tile per entry of the current category's list. Afterwards it marks worn items,
    /// applies favourites and reorders the tiles, in that order.
    /// </summary>
    public void AddNFTList()
    {
        if (activeTiles == null)
        {
            activeTiles = new List<NFTselector>();
        }

        // The count is read once, before the loop destroys the tiles.
        int initialTiles = activeTiles.Count;
        for (int i = 0; i < initialTiles; i++)
        {
            // Tiles already destroyed elsewhere compare equal to null through Unity's overloaded
            // ==, so they are skipped.
            if (activeTiles[i] != null)
                Destroy(activeTiles[i].gameObject);
        }
        activeTiles.Clear();

        // With zero items the list stays empty, and highlighting, favourites and reordering are
        // all skipped.
        if (nftCount > 0)
        {
            for (int i = 0; i < nftCount; i++)
            {

                GameObject nft = null;
                NFTselector s = null;
                switch (Category)
                {
                    case NFTTypes.App_Upper:
                        nft = Instantiate(upperTilePrefab, upperMenu);
                        s = nft.GetComponent<AppUpperButton>();
                        break;
                    case NFTTypes.App_Lower:
                        nft = Instantiate(lowerTilePrefab, lowerMenu);
                        s = nft.GetComponent<AppLowerButton>();
                        break;
                    case NFTTypes.Footwear:
                        nft = Instantiate(footwearTilePrefab, footwearMenu);
                        s = nft.GetComponent<FootwearButton>();
                        break;
                    case NFTTypes.Accessory:
                        nft = Instantiate(accessoryTilePrefab, accessoryMenu);
                        s = nft.GetComponent<AccessoryButton>();
                        break;
                    case NFTTypes.Avatar:
                        // Indexes AllAvatarNFTs with the loop counter. This only lines up because
                        // SetCategory set nftCount from that same list's length.
                        if (!((bool)InventoryManager.Instance.AllAvatarNFTs[i].metadata["isdefault"]))
                        {
                            nft = Instantiate(avatarTilePrefab, avatarMenu);
                        }
                        else
                        {
                            nft = Instantiate(defaultAvatarTilePrefab, avatarMenu);
                        }
                        s = nft.GetComponent<AvatarButton>();
                        break;
                }
                // A prefab without the expected component ends the whole build here. Tiles already
                // added stay in activeTiles, but highlighting, favourites and reordering do not
                // run.
                if (s == null)
                {
                    return;
                }

                // NFTNumber is set before SetNFT so the tile knows which list entry it stands for.
                s.NFTNumber = i;
                s.SetNFT();

                activeTiles.Add(s);
            }

            // ReOrderList reads each tile's isFavourite, so it runs after LoadFavourites has
            // applied the stored favourites.
            HighlightSelected();
            LoadFavourites();
            ReOrderList();
        }
    }

    /// <summary>
    /// For each tile, looks for its metadata uid in the category's favourites list from
    /// AvatarFavouritesManager, and lets that manager mark matching tiles with their favourites
    /// button image.
    /// </summary>
    void LoadFavourites()
    {
        foreach (var card in activeTiles)
        {
            if (Category == NFTTypes.Avatar)
            {
                AvatarButton a = (AvatarButton)card.GetComponent(typeof(AvatarButton));

                if (AvatarFavouritesManager.instance.GetFavouriteAvatars().Contains(a.avatarData.metadata["uid"].ToString()))
                {
                    AvatarFavouritesManager.instance.SetAvatarFavourite(a, a.favouritesButton.GetComponent<Image>());
                }
            }
            else if (Category == NFTTypes.App_Upper)
            {
                AppUpperButton au = (AppUpperButton)card.GetComponent(typeof(AppUpperButton));

                if (AvatarFavouritesManager.instance.GetFavouriteUppers().Contains(au.cards.metadata["uid"].ToString()))
                {
                    AvatarFavouritesManager.instance.SetUpperFavourite(au, au.favouritesButton.GetComponent<Image>());
                }
            }
            else if (Category == NFTTypes.App_Lower)
            {
                AppLowerButton al = (AppLowerButton)card.GetComponent(typeof(AppLowerButton));

                if (AvatarFavouritesManager.instance.GetFavouriteLowers().Contains(al.cards.metadata["uid"].ToString()))
                {
                    AvatarFavouritesManager.instance.SetLowerFavourite(al, al.favouritesButton.GetComponent<Image>());
                }
            }
            else if (Category == NFTTypes.Footwear)
            {
                FootwearButton fw = (FootwearButton)card.GetComponent(typeof(FootwearButton));

                if (AvatarFavouritesManager.instance.GetFavouriteFootwears().Contains(fw.cards.metadata["uid"].ToString()))
                {
                    AvatarFavouritesManager.instance.SetFootwearFavourite(fw, fw.favouritesButton.GetComponent<Image>());
                }
            }
            else if (Category == NFTTypes.Accessory)
            {
                AccessoryButton acc = (AccessoryButton)card.GetComponent(typeof(AccessoryButton));

                if (AvatarFavouritesManager.instance.GetFavouriteAccessories().Contains(acc.cards.metadata["uid"].ToString()))
                {
                    AvatarFavouritesManager.instance.SetAccessoryFavourite(acc, acc.favouritesButton.GetComponent<Image>());
                }
            }
        }
    }

    /// <summary>
    /// Moves default avatars to the front and favourites to a sibling index taken from favOrder.
    /// favOrder rises for every tile, favourite or not, so it equals the tile's list position plus
    /// one.
    /// </summary>
    void ReOrderList()
    {
        // Example: with tiles A, B, C where only C is a favourite, favOrder is 3 when C is
        // reached, so C is moved to sibling index 3.
        int favOrder = 1;

        foreach (var card in activeTiles)
        {
            if (Category == NFTTypes.Avatar)
            {
                AvatarButton a = (AvatarButton)card.GetComponent(typeof(AvatarButton));

                // A default avatar goes first. If it is also a favourite, the next check moves it
                // again, to its favOrder index.
                if ((bool)a.avatarData.metadata["isdefault"])
                {
                    a.transform.SetAsFirstSibling();
                }

                if (a.isFavourite)
                {
                    a.transform.SetSiblingIndex(favOrder);
                }
            }
            else if (Category == NFTTypes.App_Upper)
            {
                AppUpperButton au = (AppUpperButton)card.GetComponent(typeof(AppUpperButton));

                if (au.isFavourite)
                {
                    au.transform.SetSiblingIndex(favOrder);
                }
            }
            else if (Category == NFTTypes.App_Lower)
            {
                AppLowerButton al = (AppLowerButton)card.GetComponent(typeof(AppLowerButton));

                if (al.isFavourite)
                {
                    al.transform.SetSiblingIndex(favOrder);
                }
            }
            else if (Category == NFTTypes.Footwear)
            {
                FootwearButton fw = (FootwearButton)card.GetComponent(typeof(FootwearButton));

                if (fw.isFavourite)
                {
                    fw.transform.SetSiblingIndex(favOrder);
                }
            }
            else if (Category == NFTTypes.Accessory)
            {
                AccessoryButton acc = (AccessoryButton)card.GetComponent(typeof(AccessoryButton));

                if (acc.isFavourite)
                {
                    acc.transform.SetSiblingIndex(favOrder);
                }
            }

            favOrder++;
        }
    }

    /// <summary>
    /// Marks worn items on the current tiles with the Selected object and a non-interactable
    /// button. In the apparel categories, a wearer other than the current avatar is shown with
    /// yellow text.
    /// </summary>
    public void HighlightSelected()
    {
        if (Category == NFTTypes.Avatar)
        {
            if (InventoryManager.Instance.CurrentAvatarSelected >= activeTiles.Count)
            {
                InventoryManager.Instance.SelectItem(NFTTypes.Avatar, 0);
                SelectedItem(NFTTypes.Avatar, 0, false);
            }
            // Only the current avatar's tile is marked. Its button is disabled so the avatar
            // already worn cannot be picked again.
            activeTiles[InventoryManager.Instance.CurrentAvatarSelected].Selected.SetActive(true);
            activeTiles[InventoryManager.Instance.CurrentAvatarSelected].Selected.transform.parent.GetComponent<Button>().interactable = false;
        }
        else if (Category == NFTTypes.App_Upper)
        {
            // A non-default upper is marked if any avatar in AllAvatarNFTs wears it. A default
            // upper is checked only against CurrentAvatar, and is explicitly reset when not worn.
            foreach (var card in activeTiles)
            {
                AppUpperButton au = (AppUpperButton)card.GetComponent(typeof(AppUpperButton));

                foreach (var avatar in InventoryManager.Instance.AllAvatarNFTs)
                {
                    if (avatar.metadata["upper_clothing"].ToString() == au.cards.metadata["uid"].ToString() && !(bool)au.cards.metadata["isdefault"])
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;

                        if (avatar != InventoryManager.Instance.CurrentAvatar)
                        {
                            // Yellow text tells an item worn by another avatar apart from one worn
                            // by the current avatar.
                            card.Selected.GetComponent<TextMeshProUGUI>().color = Color.yellow;
                        }
                    }
                }

                // Default items can be shared, so only the current avatar's choice counts. This
                // branch also clears the mark when that avatar no longer wears the item.
                if ((bool)au.cards.metadata["isdefault"])
                {
                    if (InventoryManager.Instance.CurrentAvatar.metadata["upper_clothing"].ToString() == au.cards.metadata["uid"].ToString())
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;
                    }
                    else
                    {
                        card.Selected.SetActive(false);
                        card.GetComponent<Button>().interactable = true;
                    }

                }
            }
        }
        else if (Category == NFTTypes.App_Lower)
        {
            // Same rules as the upper branch, using the lower_clothing key.
            foreach (var card in activeTiles)
            {
                AppLowerButton al = (AppLowerButton)card.GetComponent(typeof(AppLowerButton));

                foreach (var avatar in InventoryManager.Instance.AllAvatarNFTs)
                {
                    if (avatar.metadata["lower_clothing"].ToString() == al.cards.metadata["uid"].ToString() && !(bool)al.cards.metadata["isdefault"])
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;

                        if (avatar != InventoryManager.Instance.CurrentAvatar)
                        {
                            card.Selected.GetComponent<TextMeshProUGUI>().color = Color.yellow;
                        }
                    }
                }

                if ((bool)al.cards.metadata["isdefault"])
                {
                    if (InventoryManager.Instance.CurrentAvatar.metadata["lower_clothing"].ToString() == al.cards.metadata["uid"].ToString())
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;
                    }
                    else
                    {
                        card.Selected.SetActive(false);
                        card.GetComponent<Button>().interactable = true;
                    }

                }
            }
        }
        else if (Category == NFTTypes.Footwear)
        {
            // Same rules as the upper branch, using the footwear key.
            foreach (var card in activeTiles)
            {
                FootwearButton fw = (FootwearButton)card.GetComponent(typeof(FootwearButton));

                foreach (var avatar in InventoryManager.Instance.AllAvatarNFTs)
                {
                    if (avatar.metadata["footwear"].ToString() == fw.cards.metadata["uid"].ToString() && !(bool)fw.cards.metadata["isdefault"])
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;

                        if (avatar != InventoryManager.Instance.CurrentAvatar)
                        {
                            card.Selected.GetComponent<TextMeshProUGUI>().color = Color.yellow;
                        }
                    }
                }

                if ((bool)fw.cards.metadata["isdefault"])
                {
                    if (InventoryManager.Instance.CurrentAvatar.metadata["footwear"].ToString() == fw.cards.metadata["uid"].ToString())
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;
                    }
                    else
                    {
                        card.Selected.SetActive(false);
                        card.GetComponent<Button>().interactable = true;
                    }
                }
            }
        }
        else if (Category == NFTTypes.Accessory)
        {
            // Accessories have no separate default branch. The two flags record whether any avatar
            // matched, and a tile with no wearer is reset to unmarked and clickable.
            foreach (var card in activeTiles)
            {
                bool cardHighlightedByCurrentAvatar = false;
                bool cardHighlightedByDifferentAvatar = false;
                AccessoryButton acc = (AccessoryButton)card.GetComponent(typeof(AccessoryButton));
                foreach (var avatar in InventoryManager.Instance.AllAvatarNFTs)
                {
                    // The null check on the accessory key skips avatars whose metadata has no
                    // accessory field.
                    if (avatar.metadata["accessory"] != null && avatar.metadata["accessory"].ToString() == acc.cards.metadata["uid"].ToString() && !(bool)acc.cards.metadata["isdefault"])
                    {
                        card.Selected.SetActive(true);
                        card.GetComponent<Button>().interactable = false;

                        if (avatar != InventoryManager.Instance.CurrentAvatar)
                        {
                            card.Selected.GetComponent<TextMeshProUGUI>().color = Color.yellow;
                            cardHighlightedByDifferentAvatar = true;
                        }
                        else
                        {
                            cardHighlightedByCurrentAvatar = true;
                        }
                    }
                }
                if (!cardHighlightedByCurrentAvatar && !cardHighlightedByDifferentAvatar)
                {
                    card.Selected.SetActive(false);
                    card.GetComponent<Button>().interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Maps a tab value to a category and rebuilds the list. Values outside 0 to 4 leave Category
    /// unchanged but still rebuild it.
    /// </summary>
    public void SetCategory(int value)
    {
        switch (value)
        {
            case 0:
                Category = NFTTypes.App_Upper;
                break;
            case 1:
                Category = NFTTypes.App_Lower;
                break;
            case 2:
                Category = NFTTypes.Footwear;
                break;
            case 3:
                Category = NFTTypes.Accessory;
                break;
            case 4:
                Category = NFTTypes.Avatar;
                break;
        }

        // Clears every tab highlight first, so only the tab set below stays lit.
        foreach (Transform tab in AvatarCustomiser.instance.categoryTabs)
        {
            tab.Find("Button Highlight").gameObject.SetActive(false);
        }

        if (Category == NFTTypes.App_Upper)
        {
            // Each branch follows the same order: take the inventory's current index, set
            // nftCount, build the tiles, then sync with save false so merely opening a tab writes
            // nothing.
            currentSelectedUpper = InventoryManager.Instance.CurrentUpperSelected;
            nftCount = InventoryManager.Instance.AllAppUpperNFTs.Count;
            AddNFTList();
            SelectedItem(Category, currentSelectedUpper, false);
            // Tab order differs from value order: value 0 lights tab 2, value 1 tab 3, value 2 tab
            // 4, value 3 tab 1 and value 4 tab 0.
            AvatarCustomiser.instance.categoryTabs[2].Find("Button Highlight").gameObject.SetActive(true);
        }
        else if (Category == NFTTypes.App_Lower)
        {
            currentSelectedLower = InventoryManager.Instance.CurrentLowerSelected;
            nftCount = InventoryManager.Instance.AllAppLowerNFTs.Count;
            AddNFTList();
            SelectedItem(Category, currentSelectedLower, false);
            AvatarCustomiser.instance.categoryTabs[3].Find("Button Highlight").gameObject.SetActive(true);
        }
        else if (Category == NFTTypes.Footwear)
        {
            currentSelectedFootwear = InventoryManager.Instance.CurrentFootwearSelected;
            nftCount = InventoryManager.Instance.AllFootwearNFTs.Count;
            AddNFTList();
            SelectedItem(Category, currentSelectedFootwear, false);
            AvatarCustomiser.instance.categoryTabs[4].Find("Button Highlight").gameObject.SetActive(true);
        }
        else if (Category == NFTTypes.Accessory)
        {
            currentSelectedAccessory = InventoryManager.Instance.CurrentAccessorySelected;
            nftCount = InventoryManager.Instance.AllAccessoryNFTs.Count;
            AddNFTList();
            SelectedItem(Category, currentSelectedAccessory, false);
            AvatarCustomiser.instance.categoryTabs[1].Find("Button Highlight").gameObject.SetActive(true);
        }
        else if (Category == NFTTypes.Avatar)
        {

            currentSelectedAvatar = InventoryManager.Instance.CurrentAvatarSelected;
            nftCount = InventoryManager.Instance.AllAvatarNFTs.Count;
            AddNFTList();
            SelectedItem(Category, currentSelectedAvatar, false);
            AvatarCustomiser.instance.categoryTabs[0].Find("Button Highlight").gameObject.SetActive(true);
        }
        else
        {
            AddNFTList();
        }

    }

    /// <summary>
    /// Handles a user's pick. For apparel it writes the new uid into CurrentAvatar's metadata,
    /// shows the changed notice and finds the indices again. It always rebuilds the tiles and saves
    /// the avatar data locally.
    /// </summary>
    public void SelectedItem(NFTTypes c, int n)
    {
        if (c == NFTTypes.App_Upper)
        {
            currentSelectedUpper = n;

            // ChangeUpperApparel reads the old uid before overwriting it. UpdateUpperApparel then
            // finds the index again from AllAvatarNFTs[currentSelectedAvatar].
            ChangeUpperApparel(InventoryManager.Instance.AllAppUpperNFTs[currentSelectedUpper].metadata["uid"].ToString());
            UpdateUpperApparel();
        }
        else if (c == NFTTypes.App_Lower)
        {
            currentSelectedLower = n;

            ChangeLowerApparel(InventoryManager.Instance.AllAppLowerNFTs[currentSelectedLower].metadata["uid"].ToString());
            UpdateLowerApparel();

        }
        else if (c == NFTTypes.Footwear)
        {
            currentSelectedFootwear = n;

            ChangeFootwearApparel(InventoryManager.Instance.AllFootwearNFTs[currentSelectedFootwear].metadata["uid"].ToString());
            UpdateFootwearApparel();

        }
        else if (c == NFTTypes.Accessory)
        {
            currentSelectedAccessory = n;
            // This checks the list entry for null; an index past the end of the list throws before
            // the check.
            if (InventoryManager.Instance.AllAccessoryNFTs[currentSelectedAccessory] != null)
            {
                ChangeAccessoryApparel(InventoryManager.Instance.AllAccessoryNFTs[currentSelectedAccessory].metadata["uid"].ToString());
                UpdateAccessoryApparel();

            }
        }
        else if (c == NFTTypes.Avatar)
        {
            // Switching avatars refreshes all four slot indices and the attributes, then loads
            // that avatar's photo and background.
            currentSelectedAvatar = n;

            UpdateUpperApparel();
            UpdateLowerApparel();
            UpdateFootwearApparel();
            UpdateAccessoryApparel();
            AvatarCustomiser.instance.InitializeAttributes();

            // Any exception in the photo or background step is swallowed. A missing image_url or
            // background key therefore still lets the rebuild and save below run.
            try
            {
                if (!SettingsSetter.isVersusXPFP)
                {
                    StartCoroutine(AccountProfile.instance.GetAvatarPhoto(InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString(), ".jpeg", AccountProfile.instance.GetProfileTexture));
                }
                AvatarCustomiser.instance.SetBackground(InventoryManager.Instance.CurrentAvatar.metadata["background"].ToString());
            }
            catch (System.Exception) { }
        }

        AddNFTList();
        AvatarManager.instance.LoadCharacterValues("Customiser");
        SaveCurrentAvatarData();
        // The utility panel is refreshed from CurrentAvatar after the save.
        avatarUtilityPanel.UpdateUtilities(InventoryManager.Instance.CurrentAvatar);
    }

    /// <summary>
    /// Syncs indices without changing metadata or showing the changed notice. It saves only when
    /// save is true.
    /// </summary>
    public void SelectedItem(NFTTypes c, int n, bool save)
    {
        if (c == NFTTypes.App_Upper)
        {
            currentSelectedUpper = n;

            UpdateUpperApparel();
        }
        else if (c == NFTTypes.App_Lower)
        {
            currentSelectedLower = n;

            UpdateLowerApparel();
        }
        else if (c == NFTTypes.Footwear)
        {
            currentSelectedFootwear = n;

            UpdateFootwearApparel();
        }
        else if (c == NFTTypes.Accessory)
        {
            currentSelectedAccessory = n;
            // With no accessories it returns before the tile rebuild and the optional save.
            if (InventoryManager.Instance.AllAccessoryNFTs.Count == 0) { return; }
            if (InventoryManager.Instance.AllAccessoryNFTs[currentSelectedAccessory] != null)
            {
                UpdateAccessoryApparel();
            }
        }
        else if (c == NFTTypes.Avatar)
        {
            currentSelectedAvatar = n;

            UpdateUpperApparel();
            UpdateLowerApparel();
            UpdateFootwearApparel();
            UpdateAccessoryApparel();
        }

        AddNFTList();
        AvatarManager.instance.LoadCharacterValues("Customiser");

        if (save)
        {
            SaveCurrentAvatarData();
        }
    }

    /// <summary>
    /// With a button given, only that button changes. Otherwise all three editor buttons change,
    /// and uiHider is set to the opposite state.
    /// </summary>
    public void SetEditorButtonsActive(bool active, GameObject button = null)
    {
        if (button)
        {
            button.SetActive(active);
            return;
        }

        mintButton.SetActive(active);
        saveButton.SetActive(active);
        backButton.SetActive(active);
        this.GetComponent<AvatarCustomiser>().uiHider.SetActive(!active);

    }

    /// <summary>
    /// Shows only the save button with its changed text, hides back, and disables tab 0, which
    /// SetCategory pairs with the avatar category.
    /// </summary>
    public void ShowApparelChangedNoti()
    {
        SetEditorButtonsActive(true, saveButton);
        SetEditorButtonsActive(false, backButton);
        saveButton.transform.Find("ApparelChangedText").gameObject.SetActive(true);
        GetComponent<AvatarCustomiser>().DisableSpecificTab(0);
        AvatarCustomiser.instance.currentlyEditing = true;
    }

    public void HideApparelChangedNoti()
    {
        SetEditorButtonsActive(false, saveButton);
        saveButton.transform.Find("ApparelChangedText").gameObject.SetActive(false);
    }

    /// <summary>
    /// Public entry point to the private async upload.
    /// </summary>
    public void UpdateNFTDataOnClick()
    {
        UpdateNFTData();
    }

    /// <summary>
    /// Locks the editor UI, captures a new portrait and sends the edited metadata to the server,
    /// then unlocks. Because this is async void, a throw from any await leaves the UI locked, since
    /// the restoring steps at the end never run.
    /// </summary>
    async void UpdateNFTData()
    {
        GetComponent<AvatarCustomiser>().DisableTabs();
        HideApparelChangedNoti();
        backButton.SetActive(false);
        this.GetComponent<AvatarCustomiser>().uiHider.SetActive(true);

        var name = InventoryManager.Instance.CurrentAvatar.metadata["name"].ToString();
        var description = InventoryManager.Instance.CurrentAvatar.metadata["description"].ToString();

        // JObject is a reference type, so edits through avatarData change CurrentAvatar's metadata
        // in place.
        JObject avatarData = InventoryManager.Instance.CurrentAvatar.metadata;
        avatarData["background"] = AvatarCustomiser.instance.backgrounds[AvatarCustomiser.instance.backgroundIndex].name;
        AvatarCustomiser.instance.InitializeAttributes();
        // Attributes are rebuilt just before serializing, so the uploaded array matches the
        // current outfit.
        avatarData["attributes"] = AvatarCustomiser.instance.ConvertListToJsonArray(AvatarCustomiser.instance.attributes);

        string nft_type = "ERC721";
        mintingText.transform.parent.gameObject.SetActive(true);

        mintingText.text = "UPDATING PFP (This may take a while)";
        var currentCam = GetComponent<AvatarCustomiser>().currentCamPos;

        // Switches to camera 0 and waits briefly so the camera change can render before CapturePFP
        // grabs the portrait.
        GetComponent<AvatarCustomiser>().SetCamera(0);
        await System.Threading.Tasks.Task.Delay(100);

        var image_url = await GetComponent<AvatarCustomiser>().CapturePFP();

        // The captured image URL replaces the old one before upload, and is reused below to
        // refresh the profile photo.
        avatarData["image_url"] = image_url;

        string isDefault = InventoryManager.Instance.CurrentAvatar.metadata["isdefault"].ToString();
        string wallet_address = "";
        wallet_address = BlockchainApi.instance.GetWalletAddress();

        string collectionAddress = "";
        // The metadata's isdefault flag picks the collection entry; entry 3 is used for
        // non-default avatars.
        if ((bool)InventoryManager.Instance.CurrentAvatar.metadata["isdefault"])
        {
            collectionAddress = BlockchainApi.instance.GetNftCollectionData.data[5]["collection_address"].ToString(); // 5 is default 
        }
        else
        {
            collectionAddress = BlockchainApi.instance.GetNftCollectionData.data[3]["collection_address"].ToString();
        }

        string token_id = InventoryManager.Instance.CurrentAvatar.id;

        mintingText.text = "UPDATING " + avatarData["name"].ToString() + " (This may take a while)";

        // The first update uses the wallet address from BlockchainApi. After a one-second pause, a
        // second update goes to the profile's wallet address if one is set.
        await GameServerIntegrate.UpdateNFTMetadata(avatarData, nft_type, isDefault, wallet_address, collectionAddress, token_id);
        await System.Threading.Tasks.Task.Delay(1000);

        if (AccountProfile.instance.UserData.walletAddress != null && AccountProfile.instance.UserData.walletAddress != "")
        {
            await GameServerIntegrate.UpdateNFTMetadata(avatarData, nft_type, isDefault, AccountProfile.instance.UserData.walletAddress, collectionAddress, token_id);
        }

        mintingText.text = avatarData["name"].ToString() + " UPDATED!";

        // The success message stays for two seconds before tabs, uiHider and the back button are
        // restored.
        await System.Threading.Tasks.Task.Delay(2000);

        GetComponent<AvatarCustomiser>().EnableTabs();
        this.GetComponent<AvatarCustomiser>().uiHider.SetActive(false);
        backButton.SetActive(true);
        mintingText.transform.parent.gameObject.SetActive(false);
        if (!SettingsSetter.isVersusXPFP)
        {
            StartCoroutine(AccountProfile.instance.GetAvatarPhoto(InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString(), ".jpeg", AccountProfile.instance.GetProfileTexture));
        }
        // Clears the editing flag that ShowApparelChangedNoti set.
        AvatarCustomiser.instance.currentlyEditing = false;
    }

    /// <summary>
    /// Both data lookups happen before the metadata is overwritten, because the replaced item's uid
    /// is read from that same key.
    /// </summary>
    private void ChangeUpperApparel(string newUid)
    {
        equippedUpper = GetUpperNFTData(newUid);
        unequippedUpper = GetUpperNFTData(InventoryManager.Instance.CurrentAvatar.metadata["upper_clothing"].ToString());

        InventoryManager.Instance.CurrentAvatar.metadata["upper_clothing"] = newUid;

        ShowApparelChangedNoti();
    }

    private void ChangeLowerApparel(string newUid)
    {
        equippedLower = GetLowerNFTData(newUid);
        unequippedLower = GetLowerNFTData(InventoryManager.Instance.CurrentAvatar.metadata["lower_clothing"].ToString());

        InventoryManager.Instance.CurrentAvatar.metadata["lower_clothing"] = newUid;

        ShowApparelChangedNoti();
    }

    private void ChangeFootwearApparel(string newUid)
    {
        equippedFootwear = GetFootwearNFTData(newUid);
        unequippedFootwear = GetFootwearNFTData(InventoryManager.Instance.CurrentAvatar.metadata["footwear"].ToString());

        InventoryManager.Instance.CurrentAvatar.metadata["footwear"] = newUid;

        ShowApparelChangedNoti();
    }

    private void ChangeAccessoryApparel(string newUid)
    {
        equippedAccessory = GetAccessoryNFTData(newUid);
        // The null-conditional handles avatars without an accessory key. A null uid then matches
        // no item, and unequippedAccessory becomes null.
        unequippedAccessory = GetAccessoryNFTData(InventoryManager.Instance.CurrentAvatar.metadata["accessory"]?.ToString());

        InventoryManager.Instance.CurrentAvatar.metadata["accessory"] = newUid;

        ShowApparelChangedNoti();
    }

    /// <summary>
    /// Linear search returning the first item whose uid matches, or null if none does. The lower,
    /// footwear and accessory lookups below work the same way.
    /// </summary>
    private AppUpperDataNFT GetUpperNFTData(string uid)
    {
        AppUpperDataNFT upperData = null;

        foreach (var upper in InventoryManager.Instance.AllAppUpperNFTs)
        {
            if (upper.metadata["uid"].ToString() == uid)
            {
                upperData = upper;
                break;
            }
        }
        return upperData;
    }

    private AppLowerDataNFT GetLowerNFTData(string uid)
    {
        AppLowerDataNFT lowerData = null;

        foreach (var lower in InventoryManager.Instance.AllAppLowerNFTs)
        {
            if (lower.metadata["uid"].ToString() == uid)
            {
                lowerData = lower;
                break;
            }
        }
        return lowerData;
    }

    private FootwearDataNFT GetFootwearNFTData(string uid)
    {
        FootwearDataNFT footwearData = null;

        foreach (var footwear in InventoryManager.Instance.AllFootwearNFTs)
        {
            if (footwear.metadata["uid"].ToString() == uid)
            {
                footwearData = footwear;
                break;
            }
        }
        return footwearData;
    }

    private AccessoryDataNFT GetAccessoryNFTData(string uid)
    {
        AccessoryDataNFT AccessoryData = null;

        foreach (var accessory in InventoryManager.Instance.AllAccessoryNFTs)
        {
            if (accessory.metadata["uid"].ToString() == uid)
            {
                AccessoryData = accessory;
                break;
            }

        }
        return AccessoryData;
    }

    /// <summary>
    /// Reads the slot uid from the selected avatar, or uses "0" when there are no avatars. It then
    /// stores the matching list position in this editor and in InventoryManager and updates the
    /// "top" attribute. With no match, nothing changes.
    /// </summary>
    private void UpdateUpperApparel()
    {
        string uid = "";
        if (InventoryManager.Instance.AllAvatarNFTs.Count == 0)
        {
            uid = "0";
        }
        else
        {
            uid = InventoryManager.Instance.AllAvatarNFTs[currentSelectedAvatar].metadata["upper_clothing"].ToString();
        }

        int nativeCounter = 0;
        // Example: if the upper uids are u1, u2, u3 and the avatar wears u3, the counter reaches 2
        // at the match, so currentSelectedUpper becomes 2.
        foreach (var local in InventoryManager.Instance.AllAppUpperNFTs)
        {
            if (local.metadata["uid"].ToString() == uid)
            {
                currentSelectedUpper = nativeCounter;
                InventoryManager.Instance.SetCurrentUpper(currentSelectedUpper);

                AvatarCustomiser.instance.UpdateAttribute("top", AvatarCustomiser.instance.FindCorrespondingApparel(0, AvatarManager.instance.FindCorrespondingUpperApparel(uid, AvatarCustomiser.instance.cc, false)).ToString());

                return;
            }
            nativeCounter++;
        }
    }

    /// <summary>
    /// Same steps as UpdateUpperApparel, for lower_clothing and the "bottoms" attribute.
    /// </summary>
    private void UpdateLowerApparel()
    {
        string uid = "";
        if (InventoryManager.Instance.AllAvatarNFTs.Count == 0)
        {
            uid = "0";
        }
        else
        {
            uid = InventoryManager.Instance.AllAvatarNFTs[currentSelectedAvatar].metadata["lower_clothing"].ToString();
        }

        int nativeCounter = 0;
        foreach (var local in InventoryManager.Instance.AllAppLowerNFTs)
        {
            if (local.metadata["uid"].ToString() == uid)
            {
                currentSelectedLower = nativeCounter;
                InventoryManager.Instance.SetCurrentLower(currentSelectedLower);

                AvatarCustomiser.instance.UpdateAttribute("bottoms", AvatarCustomiser.instance.FindCorrespondingApparel(1, AvatarManager.instance.FindCorrespondingLowerApparel(uid, AvatarCustomiser.instance.cc, false)).ToString());

                return;
            }
            nativeCounter++;
        }
    }

    /// <summary>
    /// Same steps as UpdateUpperApparel, for footwear and the "footwear" attribute.
    /// </summary>
    private void UpdateFootwearApparel()
    {
        string uid = "";
        if (InventoryManager.Instance.AllAvatarNFTs.Count == 0)
        {
            uid = "0";
        }
        else
        {
            uid = InventoryManager.Instance.AllAvatarNFTs[currentSelectedAvatar].metadata["footwear"].ToString();
        }

        int nativeCounter = 0;
        foreach (var local in InventoryManager.Instance.AllFootwearNFTs)
        {
            if (local.metadata["uid"].ToString() == uid)
            {
                currentSelectedFootwear = nativeCounter;
                InventoryManager.Instance.SetCurrentFootwear(currentSelectedFootwear);

                AvatarCustomiser.instance.UpdateAttribute("footwear", AvatarCustomiser.instance.FindCorrespondingApparel(2, AvatarManager.instance.FindCorrespondingFootwearApparel(uid, AvatarCustomiser.instance.cc, false)).ToString());

                return;
            }
            nativeCounter++;
        }
    }

    /// <summary>
    /// Like the other slot updates, but it handles a missing or empty accessory. A missing key
    /// resets the index to 0 without touching attributes. The "" or "0" case resets to 0 and still
    /// updates the accessory attribute.
    /// </summary>
    private void UpdateAccessoryApparel()
    {
        string uid = "";
        if (InventoryManager.Instance.AllAvatarNFTs.Count == 0)
        {
            uid = "0";
        }
        else
        {
            AvatarDataNFT currentSelectedAvatarData = InventoryManager.Instance.AllAvatarNFTs[currentSelectedAvatar];
            if (currentSelectedAvatarData.metadata["accessory"] == null) //old avatars havent got accessory attribute
            {
                currentSelectedAccessory = 0;
                InventoryManager.Instance.SetCurrentAccessory(0);
                return;
            }
            else if (currentSelectedAvatarData.metadata["accessory"].ToString() == "" ||
             currentSelectedAvatarData.metadata["accessory"].ToString() == "0")
            {
                currentSelectedAccessory = 0;
                InventoryManager.Instance.SetCurrentAccessory(0);

                AvatarCustomiser.instance.UpdateAttribute("accessory", AvatarCustomiser.instance.FindCorrespondingApparel(3, AvatarManager.instance.FindCorrespondingAccessoryApparel(uid, AvatarCustomiser.instance.cc, false)).ToString());

                return;
            }
            uid = currentSelectedAvatarData.metadata["accessory"].ToString();
        }

        int nativeCounter = 0;
        foreach (var local in InventoryManager.Instance.AllAccessoryNFTs)
        {
            if (local.metadata["uid"].ToString() == uid)
            {
                currentSelectedAccessory = nativeCounter;
                InventoryManager.Instance.SetCurrentAccessory(currentSelectedAccessory);

                AvatarCustomiser.instance.UpdateAttribute("accessory", AvatarCustomiser.instance.FindCorrespondingApparel(3, AvatarManager.instance.FindCorrespondingAccessoryApparel(uid, AvatarCustomiser.instance.cc, false)).ToString());

                return;
            }
            nativeCounter++;
        }
    }

    /// <summary>
    /// Wraps the coroutine so it can be called from a UI event.
    /// </summary>
    public void UnequipAccessory()
    {
        StartCoroutine(UnequipAccessoryCO());
    }

    public IEnumerator UnequipAccessoryCO()
    {
        // The unequip steps run only after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();

        currentSelectedAccessory = -1;

        // Writes an empty uid into CurrentAvatar's metadata and shows the changed notice.
        // UpdateAccessoryApparel then takes its empty-value branch when CurrentAvatar is the
        // selected avatar.
        ChangeAccessoryApparel("");
        UpdateAccessoryApparel();
        // Marks are recomputed so the removed accessory's tile becomes clickable again.
        HighlightSelected();

        SaveCurrentAvatarData();
    }

    /// <summary>
    /// Hands the same metadata object to AvatarCustomiser and AvatarManager and reloads the
    /// character from it. Nothing is sent to the server here; only UpdateNFTData does that.
    /// </summary>
    private void SaveCurrentAvatarData()
    {
        GetComponent<AvatarCustomiser>().avatarData = InventoryManager.Instance.CurrentAvatar.metadata;

        AvatarManager.instance.CurrentAvatarData = InventoryManager.Instance.CurrentAvatar.metadata;

        StartCoroutine(AvatarManager.instance.LoadCharacterValues("Customiser"));
    }
}
