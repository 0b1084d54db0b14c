/*
 * Builds the inventory grid of NFT buttons for the category chosen in a dropdown and keeps one
 * button highlighted as the current pick. Enabling the object subscribes to InventoryManager's
 * selection event and rebuilds the list. SetCategory reads the stored index and item count from
 * InventoryManager. AddNFTList destroys the old buttons and instantiates one per item.
 * SelectedItem moves the highlight and refreshes the player profile on each selection. The
 * selection fields and nftCount are shared state that SetCategory must fill before AddNFTList
 * runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NFTManager : MonoBehaviour
{
    public GameObject NFTCueInventoryButton;
    public GameObject NFTCardInventoryButton;
    public GameObject NFTClubInventoryButton;
    public List<NFTselector> AllNFTButton;
    public Transform InventoryParent;
    public NFTTypes Category;
    [SerializeField] private int currentSelectedCue;
    [SerializeField] private int currentSelectedCard;
    [SerializeField] private int currentSelectedClub;
    [SerializeField] private int nftCount;
    [SerializeField] private TMP_Dropdown nftDropdown;

    public void SetCategory()
    {
        // Dropdown order maps 0 to Cue, 1 to Club and 2 to Card; any other value keeps the
        // previous Category.
        switch (nftDropdown.value)
        {
            case 0:
                Category = NFTTypes.Cue;
                break;
            case 1:
                Category = NFTTypes.Club;
                break;
            case 2:
                Category = NFTTypes.Card;
                break;
        }

        if (Category == NFTTypes.Card)
        {
            // The index is copied before the rebuild because AddNFTList highlights the button at
            // currentSelectedCard.
            currentSelectedCard = InventoryManager.Instance.CurrentCardSelected;
            nftCount = InventoryManager.Instance.AllChipNFTs.Count;
            AddNFTList();

            // After the rebuild, the highlight is cleared and set again at the InventoryManager
            // index. SelectedItem then deselects the others and refreshes the profile.
            if (AllNFTButton.Count > 0)
            {
                for (int i = 0; i < AllNFTButton.Count; i++)
                {
                    AllNFTButton[i].Selected.SetActive(false);
                }

                AllNFTButton[InventoryManager.Instance.CurrentCardSelected].Selected.SetActive(true);
            }

            SelectedItem(Category, currentSelectedCard);
        }
        else if (Category == NFTTypes.Cue)
        {
            currentSelectedCue = InventoryManager.Instance.CurrentCueSelected;
            nftCount = InventoryManager.Instance.AllCueNFTs.Count;
            AddNFTList();

            if (AllNFTButton.Count > 0)
            {
                for (int i = 0; i < AllNFTButton.Count; i++)
                {
                    AllNFTButton[i].Selected.SetActive(false);
                }

                AllNFTButton[InventoryManager.Instance.CurrentCueSelected].Selected.SetActive(true);
            }

            SelectedItem(Category, currentSelectedCue);
        }
        else if (Category == NFTTypes.Club)
        {
            currentSelectedClub = InventoryManager.Instance.CurrentClubSelected;
            nftCount = InventoryManager.Instance.AllClubNFTs.Count;
            AddNFTList();

            if (AllNFTButton.Count > 0)
            {
                for (int i = 0; i < AllNFTButton.Count; i++)
                {
                    AllNFTButton[i].Selected.SetActive(false);
                }

                AllNFTButton[InventoryManager.Instance.CurrentClubSelected].Selected.SetActive(true);
            }

            SelectedItem(Category, currentSelectedClub);
        }

        else
            AddNFTList();
    }

    private void OnEnable()
    {
        // Subscribing before SetCategory sends any later click back into SelectedItem; OnDisable
        // removes the handler so a disabled manager stops reacting.
        InventoryManager.NewNFTSelected += SelectedItem;
        SetCategory();
    }

    private void OnDisable()
    {
        InventoryManager.NewNFTSelected -= SelectedItem;
    }

    /// <summary>
    /// Highlights the button at index n and calls OnDeselect on all others. For example, n = 2 with
    /// five buttons turns on button 2's Selected marker and deselects buttons 0, 1, 3 and 4. For
    /// Cue and Card, the new index is also stored in the matching field.
    /// </summary>
    void SelectedItem(NFTTypes c, int n)
    {
        for (int i = 0; i < AllNFTButton.Count; i++)
        {
            if (i == n)
                AllNFTButton[i].Selected.SetActive(true);
            else
                AllNFTButton[i].OnDeselect();
        }

        if (c == NFTTypes.Cue)
            currentSelectedCue = n;
        else if (c == NFTTypes.Card)
            currentSelectedCard = n;

        PlayerProfileUI.instance.SetPlayer();
    }

    private void AddNFTList()
    {
        for (int i = 0; i < AllNFTButton.Count; i++)
        {
            // Each button sits under a prefab root, so the parent object is destroyed to remove
            // the whole instance. Destroy only takes effect at frame end, so the list is cleared
            // right after to drop stale references.
            Destroy(AllNFTButton[i].transform.parent.gameObject);
        }

        AllNFTButton.Clear();

        // With zero items no buttons are built, and only the scrollbar coroutine runs.
        if (nftCount > 0)
        {
            for (int i = 0; i < nftCount; i++)
            {
                GameObject button = null;

                if (Category == NFTTypes.Cue)
                    button = Instantiate(NFTCueInventoryButton, InventoryParent);
                else if (Category == NFTTypes.Card)
                    button = Instantiate(NFTCardInventoryButton, InventoryParent);
                else if (Category == NFTTypes.Club)
                    button = Instantiate(NFTClubInventoryButton, InventoryParent);

                NFTselector NFTButton = null;

                // The component is looked up on a child named "Button" inside the instantiated
                // prefab, not on its root.
                if (Category == NFTTypes.Cue)
                    NFTButton = button.transform.Find("Button").GetComponent<CueButton>();
                else if (Category == NFTTypes.Card)
                    NFTButton = button.transform.Find("Button").GetComponent<CardButton>();
                else if (Category == NFTTypes.Club)
                    NFTButton = button.transform.Find("Button").GetComponent<ClubButton>();

                // If that child lacks the expected component, the method stops here. The buttons
                // built so far remain, and the highlight and scrollbar steps are skipped.
                if (NFTButton == null)
                    return;

                // The index into InventoryManager's list for this category; it is sent to
                // InventoryManager.SelectItem when the button is clicked.
                NFTButton.NFTNumber = i;
                NFTButton.SetNFT();
                AllNFTButton.Add(NFTButton);
            }

            for (int i = 0; i < AllNFTButton.Count; i++)
            {
                AllNFTButton[i].Selected.SetActive(false);
            }

            // The stored index must be below nftCount, or the list lookup throws.
            if (Category == NFTTypes.Cue)
                AllNFTButton[currentSelectedCue].Selected.SetActive(true);
            else if (Category == NFTTypes.Card)
                AllNFTButton[currentSelectedCard].Selected.SetActive(true);
            else if (Category == NFTTypes.Club)
                AllNFTButton[currentSelectedClub].Selected.SetActive(true);
        }

        StartCoroutine(DelayedScrollBarSet());
    }

    System.Collections.IEnumerator DelayedScrollBarSet()
    {
        // Half a second after the rebuild, the vertical scrollbar of the child "NFT Scroll View"
        // is set to stay visible.
        yield return new WaitForSeconds(0.5f);
        transform.Find("NFT Scroll View").GetComponent<ScrollRect>().verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
    }

    /// <summary>
    /// Adds one button at index 0, filled from InventoryManager's default chip or cue. Unlike
    /// AddNFTList, it takes the component from the instantiated root and does nothing for Club.
    /// </summary>
    private void AddDefault()
    {
        if (Category == NFTTypes.Card)
        {
            CardButton NFTButton = Instantiate(NFTCardInventoryButton, InventoryParent).GetComponent<CardButton>();

            NFTButton.NFTNumber = 0;
            NFTButton.SetChipDataNFT(InventoryManager.Instance.DefaultChip);
            AllNFTButton.Add(NFTButton);
        }
        else if (Category == NFTTypes.Cue)
        {
            CueButton button = Instantiate(NFTCueInventoryButton, InventoryParent).GetComponent<CueButton>();

            button.NFTNumber = 0;
            button.setCueDataNFT(InventoryManager.Instance.DefaultCue);
            AllNFTButton.Add(button);
        }
    }
}
