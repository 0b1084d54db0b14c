/*
 * Keeps the signed-in player's owned items in one persistent singleton. It holds a list for each
 * item type (cues, clubs, chips, upper and lower apparel, footwear, accessories and avatars) and
 * tracks which item of each type is equipped. The Get...NFT methods add items one at a time, and
 * all but the avatar one skip ids already held. When AccountProfile raises NFTSLoaded,
 * GetSelectedInventory reads the saved picks from PlayerPrefs, matches them by id against the
 * lists, writes the resolved picks back and asks the account to update. SelectItem changes one
 * pick later and raises NewNFTSelected. A separate NFTdata list mirrors database records and flags
 * newly owned cues so that NewItemAvailable can fire; logging out empties the lists and resets the
 * cue, chip and avatar.
 */
using Cinemachine;
using Firebase;
using Firebase.Firestore;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

///<summary>
/// Manges the client NFT data from Firestore
/// </summary>

public class InventoryManager : MonoBehaviour
{   
    /// <summary>
    /// Assigned in Awake to the first instance that wakes. Other scripts reach the manager through
    /// this field.
    /// </summary>
    public static InventoryManager Instance;
    
    /// <summary>
    /// This is a property rather than a serialized field, so it is created empty here. GetAvatarNFT
    /// appends to it and ClearLists empties it.
    /// </summary>
    public List<AvatarDataNFT> AllAvatarNFTs { get; set; } = new List<AvatarDataNFT>();
    /// <summary>
    /// Each owned-item list is filled by its Get...NFT method and emptied by ClearLists on logout.
    /// GetSelectedInventory and SelectItem index into these lists, so a list's order decides which
    /// item a stored index means.
    /// </summary>
    public List<CueDataNFT> AllCueNFTs;
    public List<XPChipNFT> AllChipNFTs;
    public List<GolfClubDataNFT> AllClubNFTs;
    public List<AppUpperDataNFT> AllAppUpperNFTs;
    public List<AppLowerDataNFT> AllAppLowerNFTs;
    public List<FootwearDataNFT> AllFootwearNFTs;
    public List<AccessoryDataNFT> AllAccessoryNFTs;
    public Texture2D DefaultCueTex;
    /// <summary>
    /// Stands in when no cues are owned. Its thumbnail is also the fallback image for every item
    /// type that arrives without one.
    /// </summary>
    public CueDataNFT DefaultCue;
    public GolfClubDataNFT DefaultClub;
    public XPChipNFT DefaultChip;
    /// <summary>
    /// Stopped in OnDestroy when it has been set.
    /// </summary>
    private ListenerRegistration _listenerRegistration;

    //CHECK ALL NFT DATA REELs TAT WAS DOWNLOADED
    [HideInInspector] public CueDataNFT CurrentNFTCue;
    [HideInInspector] public GolfClubDataNFT CurrentNFTClub;
    [HideInInspector] public XPChipNFT CurrentNFTChip;
    [HideInInspector] public AppUpperDataNFT CurrentAppUpper;
    [HideInInspector] public AppLowerDataNFT CurrentAppLower;
    [HideInInspector] public FootwearDataNFT CurrentFootwear;
    [HideInInspector] public AccessoryDataNFT CurrentAccessory;
    /// <summary>
    /// Starts as an empty AvatarDataNFT rather than null, and RemoveNftList resets it the same way.
    /// </summary>
    [HideInInspector] public AvatarDataNFT CurrentAvatar { get; set; } = new AvatarDataNFT();

    /// <summary>
    /// Each index refers to a position in the matching list; the card index refers to AllChipNFTs.
    /// </summary>
    int _currentCueSelected;
    int _currentCardSelected;//same as card
    int _currentClubSelected;
    int _currentUpperSelected;
    int _currentLowerSelected; 
    int _currentFootwearSelected; 
    int _currentAccessorySelected;
    int _currentAvatarSelected; 

    /// <summary>
    /// This is the only index with a setter. Writing it changes neither CurrentNFTCue nor
    /// PlayerPrefs.
    /// </summary>
    public int CurrentCueSelected { get { return _currentCueSelected; } set { _currentCueSelected = value; } }    
    public int CurrentCardSelected { get { return _currentCardSelected; } }    
    public int CurrentClubSelected { get { return _currentClubSelected; } }  
    public int CurrentUpperSelected { get { return _currentUpperSelected; } }  
    public int CurrentLowerSelected { get { return _currentLowerSelected; } }  
    public int CurrentFootwearSelected { get { return _currentFootwearSelected; } }  
    public int CurrentAccessorySelected { get { return _currentAccessorySelected; } }
    public int CurrentAvatarSelected { get { return _currentAvatarSelected; } }  

    public delegate void NFTSelected();
    /// <summary>
    /// Carries the item type and the final index chosen. It is raised at the end of SelectItem.
    /// </summary>
    public delegate void NFTSelection(NFTTypes nftNumber, int index);
    /// <summary>
    /// Static, so listeners subscribe without holding a reference to the instance.
    /// </summary>
    public static event NFTSelection NewNFTSelected;

    //new nft
    [HideInInspector] public List<NFTdata> AllNFTs = new List<NFTdata>();
    /// <summary>
    /// Raised by CheckNewItems, at most once per check.
    /// </summary>
    public static event System.Action NewItemAvailable;
    /// <summary>
    /// Activated when the player owns no cues. It is null-checked before use, so it may be left
    /// unassigned.
    /// </summary>
    public GameObject CueListEmpty;

    /// <summary>
    /// Singleton guard. A later copy removes only its own component and returns before claiming
    /// Instance, so the first instance stays in charge.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
        }
        // Keeps the surviving manager alive across scene loads, so the lists and picks persist
        // between scenes.
        DontDestroyOnLoad(this);
    }

    void OnEnable()
    {
        // These events are static. Pairing each subscription with the unsubscribe in OnDisable
        // stops a disabled manager from still reacting to profile loads and logouts.
        AccountProfile.NFTSLoaded += GetSelectedInventory;
        AuthManager.LoggedOut += RemoveNftList;
    }

    void OnDisable()
    {
        AccountProfile.NFTSLoaded -= GetSelectedInventory;
        AuthManager.LoggedOut -= RemoveNftList;
    }

    /// <summary>
    /// Stops the Firestore listener, if one was registered, when the manager is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (_listenerRegistration != null)
        {
            _listenerRegistration.Stop();
        }
    }

    //initialization of game objects
    public void Init()
    {
        // The database load runs as a coroutine, so CurrentNFTCue is the default cue right away
        // and stays so until a later selection replaces it.
        StartCoroutine(GetNFTDatasFromFirebase());
        CurrentNFTCue = DefaultCue;
    }

    //Remove the firestore references to cues nft on signning out
    void RemoveNftList()
    {
        // On logout, empties every owned-item list and puts the cue and chip back to index 0 with
        // their defaults. It also gives the avatar a fresh empty object.
        ClearLists();
        _currentCueSelected = 0;
        CurrentNFTCue = DefaultCue;
        _currentCardSelected = 0;
        CurrentNFTChip = DefaultChip;
        CurrentAvatar = new AvatarDataNFT();
    }

    //Remove the firestore references to cues nft on signning out
    void ClearLists()
    {
        // Empties the eight typed lists in place, so any other code that holds one of these list
        // objects sees it empty too.
        AllChipNFTs.Clear();
        AllCueNFTs.Clear();
        AllClubNFTs.Clear();
        AllAppUpperNFTs.Clear();
        AllAppLowerNFTs.Clear();
        AllFootwearNFTs.Clear();
        AllAccessoryNFTs.Clear();
        AllAvatarNFTs.Clear();
    }

    #region selecting outfit
    /// <summary>
    /// The outfit setters only store the index. Unlike SelectItem, they leave the Current... item,
    /// PlayerPrefs and listeners untouched.
    /// </summary>
    public void SetCurrentUpper(int val)
    {
        _currentUpperSelected = val;
    }

    public void SetCurrentLower(int val)
    {
        _currentLowerSelected = val;
    }

    public void SetCurrentFootwear(int val)
    {
        _currentFootwearSelected = val;
    }

    public void SetCurrentAccessory(int val)
    {
        _currentAccessorySelected = val;
    }
    #endregion

    /// <summary>
    /// Callback given to DatabaseManager. It keeps the given list object itself as AllNFTs, so the
    /// Add calls in CheckNewItemFromInventory grow that same list.
    /// </summary>
    public void UploadNFTs(List<NFTdata> NFTDatas)
    {
        AllNFTs = NFTDatas;
    }


    IEnumerator GetNFTDatasFromFirebase()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key. The first run on a device therefore
        // takes the SetNFTs branch with the current cue list, and every later run fetches with
        // GetNFTs. Both branches hand their result to UploadNFTs.
        var firstTimeSaved = PlayerPrefs.GetInt("nftsaved");
        if (firstTimeSaved == 0)
        {
            firstTimeSaved = 1;
            PlayerPrefs.SetInt("nftsaved", firstTimeSaved);
            // The flag is written to disk before the database call is awaited, so later runs take
            // the GetNFTs branch even if this call never completes.
            PlayerPrefs.Save();
            yield return DatabaseManager.instance.SetNFTs(AllCueNFTs, UploadNFTs);
        }
        else
        {
            yield return DatabaseManager.instance.GetNFTs(UploadNFTs);
        }
    }

    /// <summary>
    /// Runs only when cues are owned, in three steps. First, every cue without a matching NFTdata
    /// record gets a new record flagged new, which is written and appended. Second, listeners are
    /// told if any record is new. Third, every new flag is cleared and the record rewritten.
    /// Example: cues A and B, with records only for A, means B's record is created and saved,
    /// NewItemAvailable fires, and B is saved again with isNew false.
    /// </summary>
    public IEnumerator CheckNewItemFromInventory()
    {
        var db = FirebaseManager.Instance.FirebaseDb;
        if (AllCueNFTs.Count > 0)
        {
            for (int i = 0; i < AllCueNFTs.Count; i++)
            {
                // Matches on the record ID against the cue id. This scans the whole record list
                // for each cue.
                bool hasAlreadySavedThisNFTData = (AllNFTs.Any(c => c.ID == AllCueNFTs[i].id));
                if (!hasAlreadySavedThisNFTData)
                {
                    var nftData = new NFTdata();
                    nftData.ID = AllCueNFTs[i].id;
                    nftData.isNew = true;
                    nftData.type = "cue";
                    nftData.unavailable = false;
                    // Yielding on each write makes the writes happen one after another across
                    // frames, with the record added only after its write returns.
                    yield return DatabaseManager.instance.SetNFT(nftData);
                    AllNFTs.Add(nftData);
                }
            }
            // Must sit between the two loops. It runs after the new records are added, so it can
            // see them, and before the flags are cleared; otherwise the event would never fire.
            CheckNewItems();

            //loop through and check for new items, then update data if necessary
            for (int i = 0; i < AllNFTs.Count; i++)
            {
                if (AllNFTs[i].isNew != true)
                {
                    continue;
                }
                // The flag is cleared locally before the write, so the stored copy also ends up
                // not new.
                AllNFTs[i].isNew = false;
                yield return DatabaseManager.instance.SetNFT(AllNFTs[i]);
            }
        }
    }

    void CheckNewItems()
    {
        // Stops at the first new record, so a single check raises NewItemAvailable once however
        // many items are new.
        for (int i = 0; i < AllNFTs.Count; i++)
        {
            if (AllNFTs[i].isNew == true)
            {
                NewItemAvailable?.Invoke();

                break;
            }
        }
    }

    /// <summary>
    ///  assigns the templates
    /// </summary>
    public void GetSelectedInventory()
    {
        // Runs when the profile's items have loaded. PlayerPrefs returns 0 for a missing int and
        // an empty string for a missing string, so a fresh device starts at index 0 with blank
        // ids. For each type with owned items, a saved id that is still owned wins over the saved
        // index.
        _currentCueSelected = PlayerPrefs.GetInt("cueselected");
        _currentClubSelected = PlayerPrefs.GetInt("clubselected");
        _currentCardSelected= PlayerPrefs.GetInt("Cardselected");
        var currentCueSelectedID = PlayerPrefs.GetString("cueselectedID");
        var currentClubSelectedID = PlayerPrefs.GetString("clubselectedID");
        var currentCardSelectedID = PlayerPrefs.GetString("cardSelectedID");
        _currentUpperSelected = PlayerPrefs.GetInt("upperSelected");
        _currentLowerSelected = PlayerPrefs.GetInt("lowerSelected");
        _currentFootwearSelected = PlayerPrefs.GetInt("footwearSelected");
        _currentAccessorySelected = PlayerPrefs.GetInt("accessorySelected");
        _currentAvatarSelected = PlayerPrefs.GetInt("avatarSelected");
        var currentUpperSelectedID = PlayerPrefs.GetString("upperSelectedID");
        var currentLowerSelectedID = PlayerPrefs.GetString("lowerSelectedID");
        var currentFootwearSelectedID = PlayerPrefs.GetString("footwearSelectedID");
        var currentAccessorySelectedID = PlayerPrefs.GetString("accessorySelectedID");
        var currentAvatarSelectedID = PlayerPrefs.GetString("avatarSelectedID");
     
        // Pulls an out-of-range saved cue index back to 0 before it can be used against a shorter
        // list.
        if (_currentCueSelected >= AllCueNFTs.Count)
        {
            _currentCueSelected = 0;
        }
        //checking cues from firestore and set it to the first one in list
        if (AllCueNFTs.Count > 0)
        {
            // A blank or "Default" id means no real cue was chosen, so the first owned cue is
            // taken.
            if (string.IsNullOrEmpty(currentCueSelectedID) || currentCueSelectedID == "Default")
            {
                currentCueSelectedID = AllCueNFTs[0].id;
                _currentCueSelected = 0;
            }

            // Find returns null when no item has the id, and Contains(null) is then false.
            // Example: a saved id the player no longer owns drops the pick to index 0.
            if (AllCueNFTs.Contains(AllCueNFTs.Find(x => x.id == currentCueSelectedID)))
            {
                // Looking up by id keeps the same cue even when list order changes. Example: a
                // saved index of 0 with the saved id now at position 2 resolves to 2.
                _currentCueSelected = AllCueNFTs.IndexOf(AllCueNFTs.Find(x => x.id == currentCueSelectedID));
            }
            else
            {
                _currentCueSelected = 0;
            }
            CurrentNFTCue = AllCueNFTs[_currentCueSelected];
        }
        else
        {
            // With no cues owned, the default cue is equipped and the empty-list object is shown.
            CurrentNFTCue = DefaultCue;//star cue for default
            if (CueListEmpty)
                CueListEmpty.SetActive(true);
        }

        if (AllClubNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentClubSelectedID) ||(currentClubSelectedID == "Default"))
            {
                // For clubs and every type below, a blank id falls back to the saved index when it
                // is in range and to 0 otherwise. Example: a saved index of 3 with two clubs gives
                // club 0's id.
                currentClubSelectedID = AllClubNFTs[_currentClubSelected < AllClubNFTs.Count ? _currentClubSelected : 0].id;
            }

            if (AllClubNFTs.Contains(AllClubNFTs.Find(x => x.id == currentClubSelectedID)))
            {
                _currentClubSelected = AllClubNFTs.IndexOf(AllClubNFTs.Find(x => x.id == currentClubSelectedID));
            }
            else
            {
                _currentClubSelected = 0;
            }

             var index = AllClubNFTs.IndexOf(AllClubNFTs.Find(x => x.id == currentClubSelectedID));

            CurrentNFTClub = AllClubNFTs[_currentClubSelected];
        }
        else
        {
            // No clubs owned, so the default club is equipped.
            CurrentNFTClub = DefaultClub;
        }

        if (AllChipNFTs.Count > 0)
        {
            // The card picks stored under the "Cardselected" and "cardSelectedID" keys are
            // resolved against AllChipNFTs.
            if (string.IsNullOrEmpty(currentCardSelectedID) || (currentCardSelectedID == "Default"))
            {
                currentCardSelectedID = AllChipNFTs[_currentCardSelected < AllChipNFTs.Count ? _currentCardSelected : 0].id;
            }

            if (AllChipNFTs.Contains(AllChipNFTs.Find(x => x.id == currentCardSelectedID)))
            {
                _currentCardSelected = AllChipNFTs.IndexOf(AllChipNFTs.Find(x => x.id == currentCardSelectedID));
            }
            else
            {
                _currentCardSelected = 0;
            }

            var index = AllChipNFTs.IndexOf(AllChipNFTs.Find(x => x.id == currentCardSelectedID));

            CurrentNFTChip = AllChipNFTs[_currentCardSelected];
        }
        else
        {
            // No chips owned, so the default chip is equipped.
            CurrentNFTChip = DefaultChip;
        }

        // The apparel, footwear, accessory and avatar blocks have no default branch. When a list
        // is empty, its Current... field keeps whatever it held before.
        if (AllAppUpperNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentUpperSelectedID) || (currentUpperSelectedID == "Default"))
            {
                currentUpperSelectedID = AllAppUpperNFTs[CurrentUpperSelected < AllAppUpperNFTs.Count ? CurrentUpperSelected : 0].id;
            }

            if (AllAppUpperNFTs.Contains(AllAppUpperNFTs.Find(x => x.id == currentUpperSelectedID)))
            {
                _currentUpperSelected = AllAppUpperNFTs.IndexOf(AllAppUpperNFTs.Find(x => x.id == currentUpperSelectedID));
            }
            else
            {
                _currentUpperSelected = 0;
            }
            var index = AllAppUpperNFTs.IndexOf(AllAppUpperNFTs.Find(x => x.id == currentUpperSelectedID));

            CurrentAppUpper = AllAppUpperNFTs[_currentUpperSelected];
        }

        if (AllAppLowerNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentLowerSelectedID) || (currentLowerSelectedID == "Default"))
            {
                currentLowerSelectedID = AllAppLowerNFTs[CurrentLowerSelected < AllAppLowerNFTs.Count ? CurrentLowerSelected : 0].id;
            }

            if (AllAppLowerNFTs.Contains(AllAppLowerNFTs.Find(x => x.id == currentLowerSelectedID)))
            {
                _currentLowerSelected = AllAppLowerNFTs.IndexOf(AllAppLowerNFTs.Find(x => x.id == currentLowerSelectedID));
            }
            else
            {
                _currentLowerSelected = 0;
            }
            var index = AllAppLowerNFTs.IndexOf(AllAppLowerNFTs.Find(x => x.id == currentLowerSelectedID));

            CurrentAppLower = AllAppLowerNFTs[_currentLowerSelected];
        }

        if (AllFootwearNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentFootwearSelectedID) || (currentFootwearSelectedID == "Default"))
            {
                currentFootwearSelectedID = AllFootwearNFTs[CurrentFootwearSelected < AllFootwearNFTs.Count ? CurrentFootwearSelected : 0].id;
            }

            if (AllFootwearNFTs.Contains(AllFootwearNFTs.Find(x => x.id == currentFootwearSelectedID)))
            {
                _currentFootwearSelected = AllFootwearNFTs.IndexOf(AllFootwearNFTs.Find(x => x.id == currentFootwearSelectedID));
            }
            else
            {
                _currentFootwearSelected = 0;
            }
            var index = AllFootwearNFTs.IndexOf(AllFootwearNFTs.Find(x => x.id == currentFootwearSelectedID));

            CurrentFootwear = AllFootwearNFTs[_currentFootwearSelected];
        }

        if (AllAccessoryNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentAccessorySelectedID) || (currentAccessorySelectedID == "Default"))
            {
                currentAccessorySelectedID = AllAccessoryNFTs[CurrentAccessorySelected < AllAccessoryNFTs.Count ? CurrentAccessorySelected : 0].id;
            }

            if (AllAccessoryNFTs.Contains(AllAccessoryNFTs.Find(x => x.id == currentAccessorySelectedID)))
            {
                _currentAccessorySelected = AllAccessoryNFTs.IndexOf(AllAccessoryNFTs.Find(x => x.id == currentAccessorySelectedID));
            }
            else
            {
                _currentAccessorySelected = 0;
            }
            var index = AllAccessoryNFTs.IndexOf(AllAccessoryNFTs.Find(x => x.id == currentAccessorySelectedID));
            CurrentAccessory = AllAccessoryNFTs[_currentAccessorySelected];
        }

        ////Player already has avatar
        if (AllAvatarNFTs.Count > 0)
        {
            if (string.IsNullOrEmpty(currentAvatarSelectedID) || (currentAvatarSelectedID == "Default"))
            {
                currentAvatarSelectedID = AllAvatarNFTs[CurrentAvatarSelected < AllAvatarNFTs.Count ? CurrentAvatarSelected : 0].id;
            }

            if (AllAvatarNFTs.Contains(AllAvatarNFTs.Find(x => x.id == currentAvatarSelectedID)))
            {
                _currentAvatarSelected = AllAvatarNFTs.IndexOf(AllAvatarNFTs.Find(x => x.id == currentAvatarSelectedID));
            }
            else
            {
                _currentAvatarSelected = 0;
            }
            var index = AllAvatarNFTs.IndexOf(AllAvatarNFTs.Find(x => x.id == currentAvatarSelectedID));
            if (_currentAvatarSelected < AllAvatarNFTs.Count)
            {
                CurrentAvatar = AllAvatarNFTs[_currentAvatarSelected];
            }
            else {
                _currentAvatarSelected = 0;
                CurrentAvatar = AllAvatarNFTs[_currentAvatarSelected];
            }
        }

        //Save prefs
        PlayerPrefs.SetInt("cueselected", _currentCueSelected);
        // Writes the resolved indices and ids back so the next load resolves to the same items.
        // The club index and club id are not written in this block.
        PlayerPrefs.SetInt("Cardselected", _currentCardSelected);
        PlayerPrefs.SetInt("upperSelected", _currentUpperSelected);
        PlayerPrefs.SetInt("lowerSelected", _currentLowerSelected);
        PlayerPrefs.SetInt("footwearSelected", _currentFootwearSelected);
        PlayerPrefs.SetInt("accessorySelected", _currentAccessorySelected);
        PlayerPrefs.SetInt("avatarSelected", _currentAvatarSelected);

        // For a type with no owned items, the id read at the start is written back unchanged.
        PlayerPrefs.SetString("cardSelectedID", currentCardSelectedID);
        PlayerPrefs.SetString("cueselectedID", currentCueSelectedID);
        PlayerPrefs.SetString("upperSelectedID", currentUpperSelectedID);
        PlayerPrefs.SetString("lowerSelectedID", currentLowerSelectedID);
        PlayerPrefs.SetString("footwearSelectedID", currentFootwearSelectedID);
        PlayerPrefs.SetString("accessorySelectedID", currentAccessorySelectedID);
        PlayerPrefs.SetString("avatarSelectedID", currentAvatarSelectedID);
        
        PlayerPrefs.Save();

        // The account update and the new-item check start only after the picks are saved, so both
        // work from the resolved selection.
        AccountProfile.instance.CallUpdateAccount();
        StartCoroutine(CheckNewItemFromInventory());
    }

    //saves data to account
    public void SelectItem(NFTTypes type , int number)
    {
        // Sets one type's index and current item from the index given, then stores the index and
        // the item's id. The index must be within the type's list, because List indexing throws
        // ArgumentOutOfRangeException otherwise. An empty list forces index 0 and the id
        // "Default"; for cues, clubs and chips it also equips the default item.
        Debug.Log("inventoryManager::SelectItem() " + type.ToString() + " number " + number.ToString());
        switch (type)
        {
            case NFTTypes.Cue:
                _currentCueSelected = number;

                if (AllCueNFTs.Count > 0)
                {
                    var index = number % AllCueNFTs.Count;
                    CurrentNFTCue = AllCueNFTs[_currentCueSelected];
                }
                else
                {
                    _currentCueSelected = 0;
                    number = 0;
                    CurrentNFTCue = DefaultCue;
                }
                // Re-stores number, which the empty-list branch has reset to 0.
                _currentCueSelected = number;
                // "Default" is stored when no cues are owned; GetSelectedInventory treats it the
                // same as a missing id.
                PlayerPrefs.SetString("cueselectedID", AllCueNFTs.Count > 0 ? AllCueNFTs[_currentCueSelected].id : "Default");
                PlayerPrefs.SetInt("cueselected", number);
                PlayerPrefs.Save();
                break;
            case NFTTypes.Club:
                _currentClubSelected = number;
                if (AllClubNFTs.Count > 0)
                {
                    var index = number % AllClubNFTs.Count;

                    CurrentNFTClub = AllClubNFTs[_currentClubSelected];
                }
                else
                {
                    _currentClubSelected = 0;
                    number = 0;
                    CurrentNFTClub = DefaultClub;
                }
                _currentClubSelected = number;

                // Club picks are stored under "clubselected" and "clubselectedID", which
                // GetSelectedInventory reads.
                PlayerPrefs.SetString("clubselectedID", AllClubNFTs.Count > 0 ? AllClubNFTs[_currentClubSelected].id : "Default");
                PlayerPrefs.SetInt("clubselected", number);
                PlayerPrefs.Save();
                break;
            case NFTTypes.Card:
                _currentCardSelected = number;
                if (AllChipNFTs.Count > 0)
                {
                    var index = number % AllChipNFTs.Count;

                    CurrentNFTChip = AllChipNFTs[_currentCardSelected];
                }
                else
                {
                    _currentCardSelected = 0;
                    number = 0;
                    CurrentNFTChip = DefaultChip;
                }

                // The chip case stores its id under the card keys and relies on the Save after the
                // switch.
                PlayerPrefs.SetString("cardSelectedID", AllChipNFTs.Count > 0 ? AllChipNFTs[_currentCardSelected].id : "Default");
                PlayerPrefs.SetInt("Cardselected", number);
                break;
            case NFTTypes.App_Upper:
                _currentUpperSelected = number;
                if (AllAppUpperNFTs.Count > 0)
                {
                    var index = number % AllAppUpperNFTs.Count;
                    CurrentAppUpper = AllAppUpperNFTs[_currentUpperSelected];
                }
                else
                {
                    // With no upper apparel owned, only the index resets; CurrentAppUpper keeps
                    // its previous value. The lower apparel, footwear and accessory cases behave
                    // the same way.
                    _currentUpperSelected = 0;
                    number = 0;
                }

                PlayerPrefs.SetString("upperSelectedID", AllAppUpperNFTs.Count > 0 ? AllAppUpperNFTs[_currentUpperSelected].id : "Default");
                PlayerPrefs.SetInt("upperSelected", number);
                break;
            case NFTTypes.App_Lower:
                _currentLowerSelected = number;
                if (AllAppLowerNFTs.Count > 0)
                {
                    var index = number % AllAppLowerNFTs.Count;
                    CurrentAppLower = AllAppLowerNFTs[_currentLowerSelected];
                }
                else
                {
                    _currentLowerSelected = 0;
                    number = 0;
                }

                PlayerPrefs.SetString("lowerSelectedID", AllAppLowerNFTs.Count > 0 ? AllAppLowerNFTs[_currentLowerSelected].id : "Default");
                PlayerPrefs.SetInt("lowerSelected", number);
                break;
            case NFTTypes.Footwear:
                _currentFootwearSelected = number;
                if (AllFootwearNFTs.Count > 0)
                {
                    var index = number % AllFootwearNFTs.Count;

                    CurrentFootwear = AllFootwearNFTs[_currentFootwearSelected];
                }
                else
                {
                    _currentFootwearSelected = 0;
                    number = 0;
                }

                PlayerPrefs.SetString("footwearSelectedID", AllFootwearNFTs.Count > 0 ? AllFootwearNFTs[_currentFootwearSelected].id : "Default");
                PlayerPrefs.SetInt("footwearSelected", number);
                break;
            case NFTTypes.Accessory:
                _currentAccessorySelected = number;
                if (AllAccessoryNFTs.Count > 0)
                {
                    var index = number % AllAccessoryNFTs.Count;

                    CurrentAccessory = AllAccessoryNFTs[_currentAccessorySelected];
                }
                else
                {
                    _currentAccessorySelected = 0;
                    number = 0;
                }

                PlayerPrefs.SetString("accessorySelectedID", AllAccessoryNFTs.Count > 0 ? AllAccessoryNFTs[_currentAccessorySelected].id : "Default");
                PlayerPrefs.SetInt("accessorySelected", number);
                break;
            case NFTTypes.Avatar:
                _currentAvatarSelected = number;
                if (AllAvatarNFTs.Count > 0)
                {
                    var index = number % AllAvatarNFTs.Count;

                    CurrentAvatar = AllAvatarNFTs[_currentAvatarSelected];
                }
                else
                {
                    _currentAvatarSelected = 0;
                    number = 0;
                }
                // When the avatar list is empty, AllAvatarNFTs[0] throws. The catch then stores
                // the id "0" and index 0 in place of the item's id.
                try {
                    PlayerPrefs.SetString("avatarSelectedID", AllAvatarNFTs[number].id);
                    PlayerPrefs.SetInt("avatarSelected", number);
                }

                catch {
                    PlayerPrefs.SetString("avatarSelectedID", "0");
                    PlayerPrefs.SetInt("avatarSelected", 0);
                }
                break;      
        }
            // One save covers the cases that do not save on their own.
            PlayerPrefs.Save();
            // Listeners receive the type and the final index, which is 0 if the list was empty.
            NewNFTSelected(type, number);
        // Pushes the new selection to the account after it is stored locally.
        AccountProfile.instance.CallUpdateAccount();
    }
    #region Add NFTs to arrays

    /// <summary>
    ///  gets the player's cue nft from firebase
    /// </summary>
    public void GetCueNFT(CueDataNFT cue)
    {
        // Items are unique by id: an incoming cue whose id is already held is ignored. Otherwise a
        // new object is filled through SetNFTData and appended.
        foreach(CueDataNFT c in AllCueNFTs)
        {
            if(cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new CueDataNFT();
        newCue.SetNFTData(cue);
        AllCueNFTs.Add(newCue);
        // If the copy already has a thumbnail, it is replaced by the incoming cue's thumbnail
        // object. A copy without one gets the default cue's image.
        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    /// <summary>
    /// gets the player's club nft from firebase
    /// </summary>
    /// <param name="cue"></param>
    public void GetGolfClubNFT(GolfClubDataNFT cue)
    {
        // Same id check and copy as for cues, applied to the club list.
        foreach (GolfClubDataNFT c in AllClubNFTs)
        {
            if (cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new GolfClubDataNFT();
        newCue.SetNFTData(cue);

        AllClubNFTs.Add(newCue);

        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            // Clubs, apparel, footwear and accessories without a thumbnail all fall back on
            // DefaultCue's image.
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    /// <summary>
    /// gets the player's app upper nft from firebase
    /// </summary>
    /// <param name="cue"></param>
    public void GetAppUpperNFT(AppUpperDataNFT cue)
    {
        // Same id check and copy as for cues, applied to upper apparel.
        foreach (AppUpperDataNFT c in AllAppUpperNFTs)
        {
            if (cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new AppUpperDataNFT();
        newCue.SetNFTData(cue);
        AllAppUpperNFTs.Add(newCue);

        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    /// <summary>
    /// gets the player's app lower nft from firebase
    /// </summary>
    /// <param name="cue"></param>
    public void GetAppLowerNFT(AppLowerDataNFT cue)
    {
        // Same id check and copy as for cues, applied to lower apparel.
        foreach (AppLowerDataNFT c in AllAppLowerNFTs)
        {
            if (cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new AppLowerDataNFT();
        newCue.SetNFTData(cue);
        AllAppLowerNFTs.Add(newCue);

        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    /// <summary>
    ///  footwear
    /// </summary>
    /// <param name="cue"></param>
    public void GetFootwearNFT(FootwearDataNFT cue)
    {
        // Same id check and copy as for cues, applied to footwear.
        foreach (FootwearDataNFT c in AllFootwearNFTs)
        {
            if (cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new FootwearDataNFT();
        newCue.SetNFTData(cue);
        AllFootwearNFTs.Add(newCue);

        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    /// <summary>
    /// accessories
    /// </summary>
    /// <param name="cue"></param>
    public void GetAccessoryNFT(AccessoryDataNFT cue)
    {
        // Same id check and copy as for cues, applied to accessories.
        foreach (AccessoryDataNFT c in AllAccessoryNFTs)
        {
            if (cue.id == c.id)
            {
                return;
            }
        }
        var newCue = new AccessoryDataNFT();
        newCue.SetNFTData(cue);
        AllAccessoryNFTs.Add(newCue);

        if (newCue.thumbnail != null)
        {
            newCue.thumbnail = cue.thumbnail;
        }
        else
        {
            newCue.thumbnail = DefaultCue.thumbnail;
        }
    }

    ///avatar
    public void GetAvatarNFT(AvatarDataNFT avatar)
    {
        // Unlike the other Get...NFT methods, this has no id check, so passing the same avatar
        // twice lists it twice and shifts the meaning of later indices.
        var newAvatar = new AvatarDataNFT();
        newAvatar.SetNFTData(avatar);
        AllAvatarNFTs.Add(newAvatar);

        if (newAvatar.thumbnail != null)
        {
            newAvatar.thumbnail = avatar.thumbnail;
        }
        else
        {
            newAvatar.thumbnail = DefaultCue.thumbnail;
        }

        // Each added avatar also calls SetPlayerHasHighRollerNFT on the AvatarManager instance.
        AvatarManager.instance.SetPlayerHasHighRollerNFT();
    }

    public void GetChipNFT(XPChipNFT chip)
    {
        // Chips are deduplicated by id like the other types but copied without any thumbnail
        // handling.
        foreach (XPChipNFT c in AllChipNFTs)
        {
            if (chip.id == c.id)
            {
                return;
            }
        }
        var newChip= new XPChipNFT();
        newChip.SetNFTData(chip);
        AllChipNFTs.Add(newChip);
    }

    #endregion


    //Upgrade skills
    public void UpdateCueStats(int xp, int skills)
    {
        var len = AllCueNFTs.Count;
    }

    public void AddStats(int xp)
    {
    }

    void AddAttrib(int number)
    {

    }
}
