/*
 * Keeps per-category lists of favourited NFT uids for avatars, uppers, lowers, footwear and
 * accessories, and mirrors them in PlayerPrefs, where a key made of the uid followed by Favourited
 * marks a favourite whatever its value. Awake registers a single instance and rebuilds every list
 * by scanning InventoryManager's NFT collections for such keys. The inventory therefore has to be
 * filled by then, or LoadAllFavourites must be called again later. Each click handler toggles the
 * uid in its list, updates the star sprite and the button's flag, writes or deletes the key, then
 * asks the WardrobeManager on the same GameObject to rebuild its list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarFavouritesManager : MonoBehaviour
{
    public static AvatarFavouritesManager instance;

    /// <summary>
    /// Inspector-assigned star sprites: filled marks a favourite, unfilled a non-favourite.
    /// </summary>
    [SerializeField]
    Sprite favouriteTexUnfilled, favouriteTexFilled;

    /// <summary>
    /// These lists hold uid strings only. LoadAllFavourites clears and refills them from
    /// PlayerPrefs, so entries set in the Inspector do not survive Awake.
    /// </summary>
    [SerializeField]
    private List<string> favouriteAvatars;

    [SerializeField]
    private List<string> favouriteUppers;

    [SerializeField]
    private List<string> favouriteLowers;

    [SerializeField]
    private List<string> favouriteFootwears;

    [SerializeField]
    private List<string> favouriteAccessories;

    private void Awake()
    {
        // A second copy destroys its own GameObject and returns before loading, so only the first
        // instance's lists are ever used.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        LoadAllFavourites();
    }

    /// <summary>
    /// Returns a list of favourited avatar nft uids
    /// </summary>
    /// <returns></returns>
    public List<string> GetFavouriteAvatars()
    {
        // Returns the live list rather than a copy, so a caller that edits it changes this
        // manager's state without touching PlayerPrefs.
        return favouriteAvatars;
    }

    /// <summary>
    /// When the avatar favourites button is clicked for a particular nft, add/remove the uid from the favourites list accordingly
    /// </summary xml:space="preserve">
    public void AvatarFavouritesClicked(AvatarButton button, Image favouritesImage)
    {
        // The same uid string is both the list entry and the PlayerPrefs key stem; for example,
        // uid 42 uses the key 42Favourited.
        string buttonUID = button.avatarData.metadata["uid"].ToString();

        // List, sprite, button flag and PlayerPrefs are changed together so they agree after every
        // click; clicking twice restores the original state.
        if (favouriteAvatars.Contains(buttonUID))
        {
            favouriteAvatars.Remove(buttonUID);
            RemoveAvatarFavourite(button, favouritesImage);
            UnSaveFavourite(buttonUID);
        }
        else
        {
            favouriteAvatars.Add(buttonUID);
            SetAvatarFavourite(button, favouritesImage);
            SaveFavourite(buttonUID);
        }

        // Runs after the list has changed so the rebuilt wardrobe sees the new favourite set;
        // GetComponent returns null if no WardrobeManager is on this GameObject.
        this.GetComponent<WardrobeManager>().AddNFTList();
    }

    /// <summary>
    /// Displays favourite/filled star when page load
    /// </summary>
    public void SetAvatarFavourite(AvatarButton button, Image favouritesImage)
    {
        // Changes only the visuals and the button flag, leaving the list and PlayerPrefs alone,
        // which is why the click handler updates those separately.
        favouritesImage.sprite = favouriteTexFilled;
        button.isFavourite = true;
    }

    /// <summary>
    /// Displays unfavourite/empty star when page load
    /// </summary>
    public void RemoveAvatarFavourite(AvatarButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexUnfilled;
        button.isFavourite = false;
    }

    /// <summary>
    /// Only uids of NFTs currently in the inventory are loaded, and keys for NFTs no longer held
    /// stay in PlayerPrefs unused. Add does not check for duplicates, so this relies on
    /// LoadAllFavourites clearing the list first.
    /// </summary>
    private void LoadAvatarFavourites()
    {
        foreach (AvatarDataNFT avatarNFT in InventoryManager.Instance.AllAvatarNFTs)
        {
            string nftUID = avatarNFT.metadata["uid"].ToString();

            if (PlayerPrefs.HasKey(nftUID + "Favourited"))
            {
                favouriteAvatars.Add(nftUID);
            }
        }
    }

    /// <summary>
    /// Returns a list of favourited upper nft uids
    /// </summary>
    /// <returns></returns>
    public List<string> GetFavouriteUppers()
    {
        return favouriteUppers;
    }

    /// <summary>
    /// When the appupper favourites button is clicked for a particular nft, add/remove the uid from the favourites list accordingly
    /// </summary xml:space="preserve">
    public void UpperFavouritesClicked(AppUpperButton button, Image favouritesImage)
    {
        // Uppers, lowers, footwear and accessories read the uid from cards.metadata instead of
        // avatarData but otherwise follow the same toggle as avatars.
        string buttonUID = button.cards.metadata["uid"].ToString();

        if (favouriteUppers.Contains(buttonUID))
        {
            Debug.LogError("Upper favourite removed");
            favouriteUppers.Remove(buttonUID);
            RemoveUpperFavourite(button, favouritesImage);
            UnSaveFavourite(buttonUID);
        }
        else
        {
            Debug.LogError("Upper favourite added");
            favouriteUppers.Add(buttonUID);
            SetUpperFavourite(button, favouritesImage);
            SaveFavourite(buttonUID);
        }

        this.GetComponent<WardrobeManager>().AddNFTList();
    }

    /// <summary>
    /// Displays favourite/filled star when page load
    /// </summary>
    public void SetUpperFavourite(AppUpperButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexFilled;
        button.isFavourite = true;
    }

    /// <summary>
    /// Displays unfavourite/empty star when page load
    /// </summary>
    public void RemoveUpperFavourite(AppUpperButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexUnfilled;
        button.isFavourite = false;
    }

    private void LoadUpperFavourites()
    {
        // Same scan as LoadAvatarFavourites, over the upper collection.
        foreach (AppUpperDataNFT upperNFT in InventoryManager.Instance.AllAppUpperNFTs)
        {
            string nftUID = upperNFT.metadata["uid"].ToString();

            if (PlayerPrefs.HasKey(nftUID + "Favourited"))
            {
                favouriteUppers.Add(nftUID);
            }
        }
    }

    /// <summary>
    /// Returns a list of favourited lower nft uids
    /// </summary>
    /// <returns></returns>
    public List<string> GetFavouriteLowers()
    {
        return favouriteLowers;
    }

    /// <summary>
    /// When the applower favourites button is clicked for a particular nft, add/remove the uid from the favourites list accordingly
    /// </summary xml:space="preserve">
    public void LowerFavouritesClicked(AppLowerButton button, Image favouritesImage)
    {
        string buttonUID = button.cards.metadata["uid"].ToString();

        if (favouriteLowers.Contains(buttonUID))
        {
            favouriteLowers.Remove(buttonUID);
            RemoveLowerFavourite(button, favouritesImage);
            UnSaveFavourite(buttonUID);
        }
        else
        {
            favouriteLowers.Add(buttonUID);
            SetLowerFavourite(button, favouritesImage);
            SaveFavourite(buttonUID);
        }

        this.GetComponent<WardrobeManager>().AddNFTList();
    }

    /// <summary>
    /// Displays favourite/filled star when page load
    /// </summary>
    public void SetLowerFavourite(AppLowerButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexFilled;
        button.isFavourite = true;
    }

    /// <summary>
    /// Displays unfavourite/empty star when page load
    /// </summary>
    public void RemoveLowerFavourite(AppLowerButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexUnfilled;
        button.isFavourite = false;
    }

    private void LoadLowerFavourites()
    {
        // Same scan as LoadAvatarFavourites, over the lower collection.
        foreach (AppLowerDataNFT lowerNFT in InventoryManager.Instance.AllAppLowerNFTs)
        {
            string nftUID = lowerNFT.metadata["uid"].ToString();

            if (PlayerPrefs.HasKey(nftUID + "Favourited"))
            {
                favouriteLowers.Add(nftUID);
            }
        }
    }

    /// <summary>
    /// Returns a list of favourited footwear nft uids
    /// </summary>
    /// <returns></returns>
    public List<string> GetFavouriteFootwears()
    {
        return favouriteFootwears;
    }

    /// <summary>
    /// When the footwear favourites button is clicked for a particular nft, add/remove the uid from the favourites list accordingly
    /// </summary xml:space="preserve">
    public void FootwearFavouritesClicked(FootwearButton button, Image favouritesImage)
    {
        string buttonUID = button.cards.metadata["uid"].ToString();

        if (favouriteFootwears.Contains(buttonUID))
        {
            favouriteFootwears.Remove(buttonUID);
            RemoveFootwearFavourite(button, favouritesImage);
            UnSaveFavourite(buttonUID);
        }
        else
        {
            favouriteFootwears.Add(buttonUID);
            SetFootwearFavourite(button, favouritesImage);
            SaveFavourite(buttonUID);
        }

        this.GetComponent<WardrobeManager>().AddNFTList();
    }

    /// <summary>
    /// Displays favourite/filled star when page load
    /// </summary>
    public void SetFootwearFavourite(FootwearButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexFilled;
        button.isFavourite = true;
    }

    /// <summary>
    /// Displays unfavourite/empty star when page load
    /// </summary>
    public void RemoveFootwearFavourite(FootwearButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexUnfilled;
        button.isFavourite = false;
    }

    private void LoadFootwearFavourites()
    {
        // Same scan as LoadAvatarFavourites, over the footwear collection.
        foreach (FootwearDataNFT footwearNFT in InventoryManager.Instance.AllFootwearNFTs)
        {
            string nftUID = footwearNFT.metadata["uid"].ToString();

            if (PlayerPrefs.HasKey(nftUID + "Favourited"))
            {
                favouriteFootwears.Add(nftUID);
            }
        }
    }

    /// <summary>
    /// Returns a list of favourited accessory nft uids
    /// </summary>
    /// <returns></returns>
    public List<string> GetFavouriteAccessories()
    {
        return favouriteAccessories;
    }

    /// <summary>
    /// When the accessory favourites button is clicked for a particular nft, add/remove the uid from the favourites list accordingly
    /// </summary xml:space="preserve">
    public void AccessoryFavouritesClicked(AccessoryButton button, Image favouritesImage)
    {
        string buttonUID = button.cards.metadata["uid"].ToString();

        if (favouriteAccessories.Contains(buttonUID))
        {
            favouriteAccessories.Remove(buttonUID);
            RemoveAccessoryFavourite(button, favouritesImage);
            UnSaveFavourite(buttonUID);
        }
        else
        {
            favouriteAccessories.Add(buttonUID);
            SetAccessoryFavourite(button, favouritesImage);
            SaveFavourite(buttonUID);
        }

        this.GetComponent<WardrobeManager>().AddNFTList();
    }

    /// <summary>
    /// Displays favourite/filled star when page load
    /// </summary>
    public void SetAccessoryFavourite(AccessoryButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexFilled;
        button.isFavourite = true;
    }

    /// <summary>
    /// Displays unfavourite/empty star when page load
    /// </summary>
    public void RemoveAccessoryFavourite(AccessoryButton button, Image favouritesImage)
    {
        favouritesImage.sprite = favouriteTexUnfilled;
        button.isFavourite = false;
    }

    private void LoadAccessoryFavourites()
    {
        // Same scan as LoadAvatarFavourites, over the accessory collection.
        foreach (AccessoryDataNFT accessoryNFT in InventoryManager.Instance.AllAccessoryNFTs)
        {
            string nftUID = accessoryNFT.metadata["uid"].ToString();

            if (PlayerPrefs.HasKey(nftUID + "Favourited"))
            {
                favouriteAccessories.Add(nftUID);
            }
        }
    }

    public void LoadAllFavourites()
    {
        // Clearing first makes a reload repeatable: running this twice yields the same lists
        // instead of doubled entries.
        ClearAllFavourites();
        LoadAvatarFavourites();
        LoadUpperFavourites();
        LoadLowerFavourites();
        LoadFootwearFavourites();
        LoadAccessoryFavourites();
    }

    /// <summary>
    /// When user favourites a particular nft, store this record in player prefs so that this data can be retrieved in the future
    /// </summary>
    public void SaveFavourite(string uid)
    {
        // The stored value is empty because only the key's presence is checked on load. Every
        // category uses the same key suffix, so a uid appearing in two categories would share one
        // key. The HasKey guard makes a repeat save do nothing.
        if (!PlayerPrefs.HasKey(uid + "Favourited"))
            PlayerPrefs.SetString(uid + "Favourited", "");
    }

    /// <summary>
    /// When user unfavourites a particular nft, remove its record from player prefs
    /// </summary>
    public void UnSaveFavourite(string uid)
    {
        // Deleting the key is what removes a favourite across sessions; a missing key is ignored.
        if (PlayerPrefs.HasKey(uid + "Favourited"))
            PlayerPrefs.DeleteKey(uid + "Favourited");
    }

    /// <summary>
    /// Empties only the in-memory lists; PlayerPrefs keys are kept, so the next load restores them.
    /// </summary>
    public void ClearAllFavourites()
    {
        favouriteAvatars.Clear();
        favouriteUppers.Clear();
        favouriteLowers.Clear();
        favouriteFootwears.Clear();
        favouriteAccessories.Clear();
    }
}
