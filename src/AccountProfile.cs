/*
 * Holds the signed-in player's account profile as a persistent singleton and runs its load and
 * clear cycle. AuthManager's login event starts LoadDataCO, which reads settings, account, stats,
 * attributes and player data through DatabaseManager callbacks. It then connects Photon, pages NFT
 * lists from BlockchainApi into InventoryManager, and loads a profile picture before raising
 * AccountLoaded. XP, level and skill points live in PlayerStats; AddStats and the attribute button
 * events change them, and each change is saved back through DatabaseManager coroutines. NFT
 * creation passes each item through BlockchainApi.instance.fetchedNftDetails, which GetNftList
 * assigns before each Create method reads it. Logout stops every running coroutine, drops the
 * loaded account and stats, and disconnects Photon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CC;
using ExitGames.Client.Photon;
using Firebase;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Firestore;
using Firebase.Storage;
using Photon.Pun;
using Photon.Realtime;
using UltraData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Exposes itself through the static instance field and reports state changes through static
/// events, so listeners can subscribe on the type without holding an instance.
/// </summary>
public class AccountProfile : MonoBehaviour
{
    // Singleton Instance reference
    public static AccountProfile instance;
    
    // Simple Profile Data strings
    [HideInInspector] public Accountdata UserData;
    
    // active character asset bundle
    [HideInInspector] public AssetBundle activeBundle;
    
    // All the stats data stored for viewing in profile page
    [HideInInspector] public PlayerData PlayerData;
    /// <summary>
    /// Backing record for XP, level, LevelUpXP, skill points and tokens wagered. It is null between
    /// ClearData and the GetPlayerStats callback, so AddStats and the attribute handlers must not
    /// run while logged out.
    /// </summary>
    [HideInInspector] public PlayerStats PlayerStats;
    /// <summary>
    /// Attribute values raised and lowered by AddAttrib and DecreaseAttrib; GetPlayerAttrib assigns
    /// it during LoadDataCO.
    /// </summary>
    [HideInInspector] public PlayerAttributes Playeratrrib;

    [HideInInspector] public double lastPlayedTime;
    [HideInInspector] public int gameIndex;
    /// <summary>
    /// XP per level used by SetLevelUpXP. The threshold for the next level is level × 1000, so
    /// level 1 needs 1000 and level 7 needs 7000.
    /// </summary>
    private readonly int levelUpMiltiplier = 1000;
 
    // profile pics
    [Header("PROFILE PICS")] 
    public RawImage ProfilePic;
    /// <summary>
    /// Fallback picture handed to the callback when the stored profile photo cannot be downloaded
    /// from Firebase Storage.
    /// </summary>
    public Texture2D defaultProfilePicture;
    
    // Profile status
    [Header("STATUS")]
    [Space( 10 )]
    [Space( 5 )]
    public bool IsInit;

    /// <summary>
    /// Scratch texture shared by GetNftList, GetPhotos and GetAvatarPhoto. Each of them resets it
    /// to null before a download, so a failed fetch never leaves the previous item's picture in
    /// place.
    /// </summary>
    private Texture2D image;
    
    // temporary storage to show profile on UI
    public static RawImage TEXTURE;
    
    // LOCAL STATS
    private float currentSkill;
    [HideInInspector]
    public float PendingSkill;
    /// <summary>
    /// Every assignment raises SkillTokenChanged with the new value, even when it equals the old
    /// one, so listeners refresh on each write.
    /// </summary>
    [HideInInspector]
    public float CurrentSkill
    {
        get => currentSkill;
        set
        {
            currentSkill = value;
            SkillTokenChanged?.Invoke(currentSkill);
        }
    }

    

    // start and awake of Unity monobehaviour      ////////////////////////////
    #region UNITY CALLBACKS

    // Awake is called when the script instance is being loaded.
    public void Awake ()
    {
        // Keeps a single profile. A later copy destroys its whole GameObject and returns before it
        // can replace the existing instance.
        if (instance != null && instance != this)
        {
            Destroy( this.gameObject );
            return;
        }

        instance = this;
        // Keeps the profile alive across scene loads so the loaded account is kept when the scene
        // changes; Unity applies this to the root GameObject.
        DontDestroyOnLoad( this );
    }

    // Subscribe back to callbacks if enabled
    private void OnEnable()
    {
        // The login and logout events drive the whole load and clear cycle, and the attribute
        // button events route skill point spending and refunds here.
        AuthManager.LoggedIn += LoadData;
        AuthManager.LoggedOut += ClearData;
        AttributeButton.AddPlayerAttributes += AddAttrib;
        DecreaseButton.DecreasePlayerAttributes += DecreaseAttrib;
    }
    
    // Unsubscribe from callbacks
    private void OnDisable()
    {
        // Unsubscribing from these static events stops them from holding and calling a disabled or
        // destroyed instance.
        AuthManager.LoggedIn -= LoadData;
        AuthManager.LoggedOut -= ClearData;
        AttributeButton.AddPlayerAttributes -= AddAttrib;
        DecreaseButton.DecreasePlayerAttributes -= DecreaseAttrib;
    }

    private void OnDestroy()
    {
        // Stops the load and save coroutines started on this component so none of them resume
        // after it is gone.
        StopAllCoroutines();
    }
    
    #endregion
    // END OF START AND AWAKE OF UNITY MONOBEHAVIOUR      /////////////////////
    
    private void ClearData()
    {
        // Halts an in-progress LoadDataCO or NFT fetch first, so no callback writes into the
        // fields cleared below.
        StopAllCoroutines();
        UserData = null;
        PlayerStats = null;

        // IsInit false tells readers the profile is no longer loaded; it becomes true again only
        // at the end of LoadDataCO.
        IsInit = false;
        // Leaves the Photon session on logout; LoadDataCO connects again with ConnectUsingSettings
        // on the next login.
        if (PhotonNetwork.IsConnected)
        {
            Debug.Log("Disconnect From Master Server");
            PhotonNetwork.Disconnect();
        }
    }

    #region UPDATE ACCOUNT UI

    
    // Call to update Account UI listeners
    public void CallUpdateAccount()
    {
        // Lets other components ask every AccountUpdated listener to refresh after they change
        // profile data.
        AccountUpdated?.Invoke();
    }

    #endregion
  
    #region PLAYER STATS AND XP LEVELING

    /// <summary>
    /// Each of these events is raised with the null-conditional operator, so having no subscribers
    /// is harmless.
    /// </summary>
    public static event BlockchainUpdateToNFTs NftsUpdatedByBlockchain;
    public static event Action AccountLoaded;
    public static event Action AccountUpdated;
    public static event Action NFTSLoaded;
    public static event Action NFTSLoadFailed;
    public static event Action<float> SkillTokenChanged;
    public static event Action OnLevelUp;
   
    
    // Called when XP needs to be awarded 
    public void AddStats(int xp)
    {
        // A negative xp is also accepted and lowers the total; only positive amounts count toward
        // the gain-XP quest.
        PlayerStats.PlayerXP += xp;

        if(xp > 0)
            QuestManager.instance.UpdateGainXPQuestProgression(xp);

        // This is a loop rather than an if so that one large award can cross several levels.
        // Example: at level 2 with 1500 of 2000 XP, adding 3000 gives 4500; after one level-up
        // 2500 XP remains at level 3 with a threshold of 3000, so the loop stops.
        while (PlayerStats.PlayerXP >= PlayerStats.LevelUpXP)
        {
            // The wager gate is checked before each level is crossed, so a blocked level can stop
            // a multi-level award partway through.
            if (CanReceiveXpOrLevelUp())
            {
                PlayerStats.PlayerXP -= PlayerStats.LevelUpXP;
                PlayerStats.PlayerLevel += 1;
                PlayerStats.SkillPoints += 1;
                Debug.Log("AccountProfile:: AddStats() Player leveled up");
                // Recomputed after the level goes up so the next loop test uses the new threshold.
                SetLevelUpXP();
                StartCoroutine(PlayerProfileUI.instance.ShowLevelUpMessage(true));
                OnLevelUp?.Invoke();
            }
            else
            {
                Debug.Log("AccountProfile:: AddStats() Player cannot level up yet, needs to have wagered more");
                // When gated, XP is pinned at exactly the threshold and the loop ends, dropping
                // the rest of this award. GetPlayerStats keeps that value on reload because it
                // resets only XP that exceeds the threshold.
                PlayerStats.PlayerXP = PlayerStats.LevelUpXP;
                StartCoroutine(PlayerProfileUI.instance.ShowLevelUpMessage(false));
                break;
            }
        }

        // The raw award, not the XP left after levelling, is added to all three leaderboard
        // periods.
        SingletonBase<LeaderboardManager>.Instance.GlobalAllTimeLeaderboardData.AddToXPLeaderboard(xp);
        SingletonBase<LeaderboardManager>.Instance.GlobalWeeklyLeaderboardData.AddToXPLeaderboard(xp);
        SingletonBase<LeaderboardManager>.Instance.GlobalMonthlyLeaderboardData.AddToXPLeaderboard(xp);
        // Saved after every award, whether or not a level was gained.
        SavePlayerStats();
        SavePlayerAttributes();
    }

    // just setting how much XP is needed to level up that depends on the level the player is.
    public void SetLevelUpXP()
    {
        // Example: reaching level 4 sets LevelUpXP to 4 × 1000 = 4000.
        PlayerStats.LevelUpXP = PlayerStats.PlayerLevel * levelUpMiltiplier;

        Debug.Log("AccountProfile:: New LevelUpXp value: " + PlayerStats.LevelUpXP);
    }

    /// <summary>
    /// Wager gate for levelling. For each entry in BlockedLevelUp, a player standing one level
    /// below that blocked level may cross it only when USD wagered (TotalRALVOTIXWagered times the token
    /// price) reaches the matching TotalUsdWagered entry. Levels and TotalUsdWagered are read at
    /// the same index, so both arrays must be the same length and in the same order.
    /// </summary>
    public bool CanReceiveXpOrLevelUp()
    {
        // USD value of all tokens wagered, computed in decimal. For example, 250 tokens at a price
        // of 0.2 gives 50.
        var usdWagered = (decimal)PlayerStats.TotalRALVOTIXWagered * BlockchainApi.instance.ActiveTokenDataPrice;
        
        for(int i = 0; i < GameModeSettings.instance.BlockedLevelUp.Levels.Length; i++)
        {
            int blockedLevel = GameModeSettings.instance.BlockedLevelUp.Levels[i];
            decimal totalUsdNeeded = (decimal)GameModeSettings.instance.BlockedLevelUp.TotalUsdWagered[i];

            // Only an entry whose blocked level is exactly one above the current level applies.
            // With Levels {10} and TotalUsdWagered {40}, a level 9 player is checked, while level
            // 8 or level 10 players pass straight through.
            if (PlayerStats.PlayerLevel == blockedLevel - 1)
            {
                // Below the threshold the player can still earn XP toward the gate, so the method
                // returns true before the wager test.
                if (PlayerStats.PlayerXP < PlayerStats.LevelUpXP)
                {
                    Debug.Log("AccountProfile:: CanReceiveXpOrLevelUp() Player can receive XP");
                    return true;
                }
                // With enough wagered, break leaves the loop and falls through to true, so entries
                // after this one are not examined.
                if (usdWagered >= totalUsdNeeded)
                    break;
                
                Debug.Log("AccountProfile:: CanReceiveXpOrLevelUp() Player cannot level up or receive XP yet, needs to have wagered more");
                // At or over the threshold without enough wagered: AddStats treats false as a
                // blocked level-up.
                return false;
            }
        }
        
        Debug.Log("AccountProfile:: CanReceiveXpOrLevelUp() Player can level up");
        return true;
    }

    /// <summary>
    /// DatabaseManager callback that adopts the loaded stats and repairs them before saving. A
    /// level of 0 becomes 1, a zero threshold is derived from the level, and XP above the threshold
    /// resets to 0.
    /// </summary>
    private void GetPlayerStats(PlayerStats playerStats)
    {
        PlayerStats = playerStats;

        if(PlayerStats.PlayerLevel == 0){
            PlayerStats.PlayerLevel = 1;
        }
        
        // A LevelUpXP of 0 marks a record that was never given a threshold; after the level repair
        // above, a new player gets 1 × 1000.
        if(PlayerStats.LevelUpXP == 0)
        {
            SetLevelUpXP();
        }

        // The test is strictly greater, so XP pinned at the threshold by the wager gate in
        // AddStats survives a reload.
        if(PlayerStats.PlayerXP > PlayerStats.LevelUpXP)
        {
            PlayerStats.PlayerXP = 0;
        }
        
        // Writes the repaired record back at once so the stored copy matches what the game now
        // uses.
        SavePlayerStats();

    }
    public void SavePlayerStats()
    {
        // Runs the save as a coroutine on this object, so ClearData or OnDestroy stopping
        // coroutines also stops a pending save.
        StartCoroutine(DatabaseManager.instance.SavePlayerStatsCO(PlayerStats));
    }

    #endregion

    #region PlayerAttributes

    /// <summary>
    /// Starts each of the four attributes at 1 and saves them; Playeratrrib must already be
    /// assigned.
    /// </summary>
    public void SetupAttributesForNewPlayer()
    {

        Playeratrrib.Accuracy = 1;
        Playeratrrib.strength = 1;
        Playeratrrib.Control = 1;
        Playeratrrib.luck = 1;
        
        SavePlayerAttributes();
    }
    
    /// <summary>
    /// Spends one skill point on an attribute: 0 is strength, 1 Accuracy, 2 Control, 5 luck. An
    /// attribute already at 100 returns before any point is spent or anything is saved.
    /// </summary>
    private void AddAttrib(int number)
    {
        switch (number)
        {
            case 0:
                if (Playeratrrib.strength >= 100)
                    return;
                Playeratrrib.strength++;
                break;   
            case 1:
                if (Playeratrrib.Accuracy >= 100)
                    return;
                Playeratrrib.Accuracy++;
                break; 
            case 2:
                if (Playeratrrib.Control >= 100)
                    return;
                Playeratrrib.Control++;
                break;  
            case 5:
                if (Playeratrrib.luck >= 100)
                    return;
                Playeratrrib.luck++;
                break;
        }
        
        // The point is deducted only after the switch passes its cap check. Stats and attributes
        // are both saved because each has changed.
        PlayerStats.SkillPoints -= 1;
        SavePlayerAttributes();
        SavePlayerStats();
        AccountUpdated?.Invoke();
        
        // Refreshes the skill point panel after listeners have been told of the change.
        SpPanel.instance.SetSpPanel();
        
    }
    
    /// <summary>
    /// Mirror of AddAttrib that lowers the chosen attribute by one, down to a floor of 0, and
    /// refunds one skill point.
    /// </summary>
    private void DecreaseAttrib(int number)
    {
        switch (number)
        {
            case 0:
                if (Playeratrrib.strength <= 0)
                    return;
                Playeratrrib.strength--;
                break;   
            case 1:
                if (Playeratrrib.Accuracy <= 0)
                    return;
                Playeratrrib.Accuracy--;
                break; 
            case 2:
                if (Playeratrrib.Control <= 0)
                    return;
                Playeratrrib.Control--;
                break;  
            case 5:
                if (Playeratrrib.luck <= 0)
                    return;
                Playeratrrib.luck--;
                break;
        }
        
        // A refund happens only when the attribute was above 0; at 0 the case returns early and
        // the point total is unchanged.
        PlayerStats.SkillPoints += 1;
        SavePlayerAttributes();
        SavePlayerStats();
        AccountUpdated?.Invoke();
        SpPanel.instance.SetSpPanel();
    }

    /// <summary>
    /// DatabaseManager callback that LoadDataCO uses to adopt the loaded attributes.
    /// </summary>
    private void GetPlayerAttrib(PlayerAttributes playerAttributes)
    {
        Playeratrrib = playerAttributes;
    }

    public void SavePlayerAttributes()
    {
        StartCoroutine(DatabaseManager.instance.SavePlayerAttributesCO(Playeratrrib));
    }

    #endregion

    #region PlayerData
    
    /// <summary>
    /// DatabaseManager callback. LoadDataCO later reads UsingSolriLiaPFP from this record and may
    /// set it.
    /// </summary>
    private void GetPlayerData(PlayerData playerData)
    {
        PlayerData = playerData;
    }

    public void SavePlayerData()
    {
        StartCoroutine(DatabaseManager.instance.SavePlayerDataCO(PlayerData));
    }

    #endregion

    #region NFT collections

    // get the fetched nft collection list from blockchain
    public IEnumerator GetNftCollections(bool firstRun = true)
    {
        // Asks BlockchainApi for the list of collections; the task's bool result reports whether
        // the request itself worked.
        var taskResult = BlockchainApi.instance.GetNftCollections();
        
        // Checks the task each frame so the coroutine waits without blocking the main thread.
        yield return new WaitUntil(() => taskResult.IsCompleted);
        
        if (!taskResult.Result)
        {
            Debug.LogError("AccountProfile:: GetNftCollections() SERVER NFT LOAD ERROR! Please check the logs");
            NFTSLoadFailed?.Invoke();
        }

        if (BlockchainApi.instance.apiNftCollectionSuccess)
        {
            // Collections are read one after another, and each GetNftList run finishes its paging
            // before the next collection starts. The empty address selects the per-collection
            // loading text in GetNftList.
            for (int i = 0; i < BlockchainApi.instance.GetNftCollectionData.data.Count; i++)
            {
                // collection_name and collection_address are read from each collection entry;
                // GetNftList branches on the name to choose the item type.
                yield return GetNftList(BlockchainApi.instance.GetNftCollectionData.data[i]["collection_name"].ToString(), BlockchainApi.instance.GetNftCollectionData.data[i]["collection_address"].ToString(), "", firstRun);
            }

            AccountUpdated?.Invoke();
        }
        else
        {
            NFTSLoadFailed?.Invoke();
        }
        
        // Listeners are told to refresh whether or not the fetch worked, so the UI shows whatever
        // was loaded.
        AccountUpdated?.Invoke();
        yield return true;
    }

    // External Addresses NFT collections
    public IEnumerator GetExternalNftCollections(bool firstRun = true)
    {
        // Same flow as GetNftCollections, but each collection's list is requested for
        // UserData.walletAddress; LoadDataCO calls it only when that address is non-empty.
        var taskResult = BlockchainApi.instance.GetNftCollections();
        
        yield return new WaitUntil(() => taskResult.IsCompleted);
        
        if (!taskResult.Result)
        {
            Debug.LogError("AccountProfile:: GetNftCollections() SERVER NFT LOAD ERROR! Please check the logs");
            NFTSLoadFailed?.Invoke();
        }

        if (BlockchainApi.instance.apiNftCollectionSuccess)
        {
            string externalAddress = "";
            
            // UserData must already be loaded, since it is read here with no null check.
            externalAddress = UserData.walletAddress;
            
            for (int i = 0; i < BlockchainApi.instance.GetNftCollectionData.data.Count; i++)
            {
                Debug.Log(BlockchainApi.instance.GetNftCollectionData.data[i].ToString());
                yield return GetNftList(BlockchainApi.instance.GetNftCollectionData.data[i]["collection_name"].ToString(), BlockchainApi.instance.GetNftCollectionData.data[i]["collection_address"].ToString(), externalAddress, firstRun);
            }

            AccountUpdated?.Invoke();
        }
        else
        { 
            NFTSLoadFailed?.Invoke();
        }
        AccountUpdated?.Invoke();
        yield return true;
    }

    // Called to create the NFT's on the InventoryManager
    private IEnumerator GetNftList(string nftType, string nftContract, string address, bool firstRun)
    {  
        // Counts the items handled across pages for this collection; it drives both the page
        // number and the stop test against the reported total.
        int nftIndex = 0;
        bool continueRunning = true;
        if (address == "")
            LoadingPanel.instance.SetLoadingText(nftType);
        else
            LoadingPanel.instance.SetLoadingText("External Collections");
        
        while (continueRunning)
        {
            // Ten items per page: with 0 to 9 items handled page 0 is requested, with 10 page 1,
            // and with 23 page 2.
            int pageIndex = Mathf.FloorToInt(nftIndex / 10);
            
            // Each call replaces BlockchainApi.instance.fetchedNftList, which the checks below
            // read.
            var taskResult = BlockchainApi.instance.GetNftList("pool",address, nftType, nftContract, pageIndex);

            // Waits for the page request to complete before any of its results are read.
            yield return new WaitUntil(() => taskResult.IsCompleted);
            
            
            if (!taskResult.Result)
            {
                Debug.LogError("AccountProfile:: GetNftList() Error Fetching NFT List!");
                NFTSLoadFailed?.Invoke();
                continueRunning = false;

            }

            // A false apiNftListSuccess ends this collection at once.
            if (!BlockchainApi.instance.apiNftListSuccess)
            {
                Debug.LogError("AccountProfile:: GetNftList() Error Fetching NFT List!");
                NFTSLoadFailed?.Invoke();
                yield break;
                
            }
            
            // A response with no count ends the collection.
            if (BlockchainApi.instance.fetchedNftList.count == null)
            {
                yield break;
            }
            
            // Stops when the items handled equal the reported total. count is a string, so a
            // non-numeric value throws here.
            if (nftIndex == int.Parse(BlockchainApi.instance.fetchedNftList.count))
            {
                Debug.Log($"AccountProfile:: GetNftList() is done reading '{nftType}' NFT data");
                yield break;
            }
            
            // Each item that reaches the switch below advances nftIndex by one, unknown types
            // included through the default case, so paging keeps moving toward the total.
            for (int i = 0; i < BlockchainApi.instance.fetchedNftList.data.Count; i++)
            {
                JObject nftData = BlockchainApi.instance.fetchedNftList.data[i];
                bool alreadyReceivedNft = false;
                bool isAlreadyRecordedInAccount = false;
                int positionInList = -1;

                // Looks up whether this item's id is already in the matching inventory list; both
                // avatar collections share one avatar list and one check.
                if (nftType == "CUES")
                {
                    CheckInventoryNFTCueData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }
                else if (nftType == "CHIPS")
                {
                    CheckInventoryNFTChipData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }
                else if (nftType == "GOLFCLUBS")
                {
                    CheckInventoryNFTGolfClubData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }
                else if (nftType == "RALVOTIX_CLOTHING")
                {
                    CheckInventoryNFTAppUpperData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }
                else if (nftType == "RALVOTIX_AVATARS")
                {
                    CheckInventoryNFTAvatarData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }
                else if (nftType == "RALVOTIX_HIGH_ROLLERS")
                {
                    CheckInventoryNFTAvatarData(nftData, ref isAlreadyRecordedInAccount, ref positionInList);
                }

                if (isAlreadyRecordedInAccount)
                {
                    if (alreadyReceivedNft)
                    {
                        if (nftType == "CUES")
                        {
                            Debug.Log($"Removing cue at pos {positionInList} as it's listed for sale");
                            InventoryManager.Instance.AllCueNFTs.RemoveAt(positionInList);
                        }
                        else if (nftType == "CHIPS")
                        {
                            InventoryManager.Instance.AllChipNFTs.RemoveAt(positionInList);
                        }
                        else if (nftType == "GOLFCLUBS")
                        {
                            InventoryManager.Instance.AllClubNFTs.RemoveAt(positionInList);
                        }
                        else if (nftType == "RALVOTIX_CLOTHING")
                        {
                            InventoryManager.Instance.AllAppUpperNFTs.RemoveAt(positionInList);
                        }
                        else if (nftType == "RALVOTIX_AVATARS")
                        {
                            InventoryManager.Instance.AllAvatarNFTs.RemoveAt(positionInList);
                        }
                        else if (nftType == "RALVOTIX_HIGH_ROLLERS")
                        {
                            InventoryManager.Instance.AllAvatarNFTs.RemoveAt(positionInList);
                        }

                        NftsUpdatedByBlockchain?.Invoke();
                    }
                }
                else if (alreadyReceivedNft)
                {
                    // skip to next nft
                    continue;
                }
                
                // The Create methods read the item from this shared field rather than from a
                // parameter, so it must be set before the switch calls them.
                BlockchainApi.instance.fetchedNftDetails = BlockchainApi.instance.fetchedNftList.data[i];

                switch (nftType)
                {
                    case "CUES":
                    {
                        // Cleared before the download, so an item with no thumbnail, or a failed
                        // download, is created with a null picture instead of the previous item's.
                        image = null;

                        if (BlockchainApi.instance.fetchedNftDetails["thumbnail"] != null)
                        {
                            // The coroutine waits here for the thumbnail; GetTexture invokes the
                            // callback only on success.
                            yield return GetTexture(BlockchainApi.instance.fetchedNftDetails["thumbnail"].ToString(), (result) =>
                            {
                                image = result;
                            });
                        }
                        
                        CreateSetCueData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    case "CHIPS":
                    {
                        image = null;

                        if (BlockchainApi.instance.fetchedNftDetails["thumbnail"] != null)
                        {
                            yield return GetTexture(BlockchainApi.instance.fetchedNftDetails["thumbnail"].ToString(), (result) =>
                            {
                                image = result;
                            });
                        }
                        
                        CreateSetChipData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    case "GOLFCLUBS":
                    {
                        image = null;

                        if (BlockchainApi.instance.fetchedNftDetails["thumbnail"] != null)
                        {
                            yield return GetTexture(BlockchainApi.instance.fetchedNftDetails["thumbnail"].ToString(), (result) =>
                            {
                                image = result;
                            });
                        }
                        
                        CreateSetGolfClubData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    case "RALVOTIX_CLOTHING":
                    {
                        // Clothing and avatar items are created without a thumbnail texture.
                        image = null;
                        
                        CreateRALVOTIXClothingData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    case "RALVOTIX_AVATARS":
                    {
                        image = null;
                        
                        CreateSetAvatarData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    
                    case "RALVOTIX_HIGH_ROLLERS":
                    {
                        image = null;

                        CreateSetAvatarData(firstRun, image);
                        nftIndex++;
                        break;
                    }
                    // Unrecognised collection names create nothing but still count toward the
                    // total so the loop can end.
                    default:
                        nftIndex++;
                        break;
                    
                } 
            }
        }

        NFTSLoaded?.Invoke();
        yield return true;
    }

    // chosen a chip nft, it saves it locally and sets the chip texture
    private static void CreateSetChipData(bool firstRun, Texture2D image)
    {
        // Reads the item that GetNftList stored in BlockchainApi.instance.fetchedNftDetails just
        // before the call.
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        // The metadata field holds JSON text and is parsed into its own object; an item without it
        // throws here.
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 
    
        // Missing top-level fields fall back to the string "0", and isOwned is false unless the
        // field is present. Convert.ToBoolean accepts "True" or "False" in any letter case and
        // throws on other text.
        XPChipNFT newPackage = new XPChipNFT
        {
            id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
            balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
            address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
            thumbnail = image,
            title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
            description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
            metadata = nftMetaData,
            isOwned = fetchedNftDetails["isOwned"] != null
                      && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
        };
        
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.GetChipNFT(newPackage);
        }
        
        // During the first load no per-item event is raised; later refreshes raise
        // NftsUpdatedByBlockchain for each item created.
        if(!firstRun)
            NftsUpdatedByBlockchain?.Invoke();

        fetchedNftDetails = null;
        nftMetaData = null;
    }

    // chosen a Cue nft, it saves it locally and sets the cue texture
    private static void CreateSetCueData(bool firstRun, Texture2D image)
    {
        // Same field mapping as CreateSetChipData, producing a CueDataNFT for InventoryManager's
        // cue list.
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 

        CueDataNFT newPackage = new CueDataNFT
        {
            id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
            balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
            address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
            thumbnail = image,
            title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
            description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
            metadata = nftMetaData,
            isOwned = fetchedNftDetails["isOwned"] != null
                      && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
        };
        
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.GetCueNFT(newPackage);
        }
        
        if(!firstRun)
            NftsUpdatedByBlockchain?.Invoke();

        fetchedNftDetails = null; 
        nftMetaData = null; 
    }

    // chosen a Golf Club nft, it saves it locally and sets the club texture
    private static void CreateSetGolfClubData(bool firstRun, Texture2D image)
    {
        // Same field mapping again, producing a GolfClubDataNFT for the club list.
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 

        GolfClubDataNFT newPackage = new GolfClubDataNFT
        {
            id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
            balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
            address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
            thumbnail = image,
            title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
            description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
            metadata = nftMetaData,
            isOwned = fetchedNftDetails["isOwned"] != null
                      && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
        };
        
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.GetGolfClubNFT(newPackage);
        }
        
        if(!firstRun)
            NftsUpdatedByBlockchain?.Invoke();

        fetchedNftDetails = null;
        nftMetaData = null;
    }

     /// <summary>
     /// Routes a clothing item to one of four inventory lists by the clothing_type text in its
     /// metadata.
     /// </summary>
     private static void CreateRALVOTIXClothingData(bool firstRun, Texture2D image)
    {
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 
        
        // Items whose metadata has no isdefault key are dropped before any inventory change or
        // event.
        if(nftMetaData["isdefault"] == null )
            return;	

        // clothing_type must be present, because a missing key throws on ToString. A value other
        // than Upper, Lower, Footwear or Accessory adds nothing.
        var nftType = nftMetaData["clothing_type"].ToString();
        switch ( nftType )
        {
            case "Upper":
                // Only the Upper package carries the sellable flag, which is false unless present.
                AppUpperDataNFT newUpperPackage = new AppUpperDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString()),
                    sellable = fetchedNftDetails["sellable"] != null && Convert.ToBoolean(fetchedNftDetails["sellable"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppUpperNFT(newUpperPackage);
                }

                break;
            case "Lower":
                AppLowerDataNFT newLowerPackage = new AppLowerDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppLowerNFT(newLowerPackage);
                }
                break;
            case "Footwear":
                FootwearDataNFT newFootwearPackage = new FootwearDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetFootwearNFT(newFootwearPackage);
                }
                break;
            case "Accessory":
                AccessoryDataNFT newAccessoryPackage = new AccessoryDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAccessoryNFT(newAccessoryPackage);
                }
                break;
        }
        
        // On refreshes this is raised after the switch even when no case matched.
        if(!firstRun)
            NftsUpdatedByBlockchain?.Invoke();

        fetchedNftDetails = null; 
        nftMetaData = null; 
    }

    // Load the owned Ultra uniq nft's that are equipable
    public IEnumerator LoadUltraNFTs()
    {
        // Reads the UltraManager player's wallet items and matches each factory id against the
        // assetID of every apparel entry in AvatarManager's apparelTables_M.
        var nftData = UltraManager.Instance.ultraPlayer.nftData.uniqsOfWallet;

        for(int i = 0; i < nftData.data.Count; i++)
        {
            // The table index j also serves as the clothing type passed to CreateUltraNFTData, so
            // table order must be Upper, Lower, Footwear, Accessory; tables from index 4 on match
            // no case.
            for( int j = 0; j < AvatarManager.instance.apparelTables_M.Count; j++)
            {
                foreach (CC.scrObj_Apparel.Apparel at in AvatarManager.instance.apparelTables_M[j].Items)
                {
                    // An item is created once per matching apparel entry, so an assetID that
                    // appears in several entries yields several inventory items.
                    if (nftData.data[i].factory.id == at.assetID)
                    {
                        CreateUltraNFTData(j,nftData.data[i]);
                    }

                }
            }
            Debug.LogError(nftData.data[i].factory.id);
            Debug.LogError(nftData.data[i].metadata.content.name);
        }

        // Runs to the end without waiting; it is a coroutine only so LoadDataCO can yield on it.
        yield break;
    }

    /// <summary>
    /// Builds an owned inventory item from a wallet entry, with balance and address "0" and no
    /// thumbnail.
    /// </summary>
    private void CreateUltraNFTData(int clothingType, UltraData.QueryData.Data nftData)
    {
        switch (clothingType)
        {
            case 0:
                // The built metadata uses the same keys CreateRALVOTIXClothingData reads from
                // server metadata, with isdefault set to the text False.
                AppUpperDataNFT newUpperPackage = new AppUpperDataNFT
                {
                    id = nftData.factory.id == null ? "0" : nftData.factory.id,
                    balance = "0",
                    address = "0",
                    thumbnail = null,
                    title = nftData.metadata.content.name,
                    description = nftData.metadata.content.description,
                    metadata = new JObject
                    {
                        ["uid"] = nftData.factory.id,
                        ["name"] = nftData.metadata.content.name,
                        ["clothing_type"] = "Upper",
                        ["isdefault"] = "False"
                    },
                    isOwned = true,
                    sellable = false
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppUpperNFT(newUpperPackage);
                }

                break;
            case 1:
                AppLowerDataNFT newLowerPackage = new AppLowerDataNFT
                {
                    id = nftData.factory.id == null ? "0" : nftData.factory.id,
                    balance = "0",
                    address = "0",
                    thumbnail = null,
                    title = nftData.metadata.content.name,
                    description = nftData.metadata.content.description,
                    metadata = new JObject
                    {
                        ["uid"] = nftData.factory.id,
                        ["name"] = nftData.metadata.content.name,
                        ["clothing_type"] = "Lower",
                        ["isdefault"] = "False"
                    },
                    isOwned = true
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppLowerNFT(newLowerPackage);
                }
                break;
            case 2:
                FootwearDataNFT newFootwearPackage = new FootwearDataNFT
                {
                    id = nftData.factory.id == null ? "0" : nftData.factory.id,
                    balance = "0",
                    address = "0",
                    thumbnail = null,
                    title = nftData.metadata.content.name,
                    description = nftData.metadata.content.description,
                    metadata = new JObject
                    {
                        ["uid"] = nftData.factory.id,
                        ["name"] = nftData.metadata.content.name,
                        ["clothing_type"] = "Footwear",
                        ["isdefault"] = "False"
                    },
                    isOwned = true
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetFootwearNFT(newFootwearPackage);
                }
                break;
            case 3:
                AccessoryDataNFT newAccessoryPackage = new AccessoryDataNFT
                {
                    id = nftData.factory.id == null ? "0" : nftData.factory.id,
                    balance = "0",
                    address = "0",
                    thumbnail = null,
                    title = nftData.metadata.content.name,
                    description = nftData.metadata.content.description,
                    metadata = new JObject
                    {
                        ["uid"] = nftData.factory.id,
                        ["name"] = nftData.metadata.content.name,
                        ["clothing_type"] = "Accessory",
                        ["isdefault"] = "False"
                    },
                    isOwned = true
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAccessoryNFT(newAccessoryPackage);
                }
                break;

        }
    }    
    
    /// <summary>
    /// Same mapping as CreateRALVOTIXClothingData, but without the isdefault check.
    /// </summary>
    private static void CreateUltraClothingData(bool firstRun, Texture2D image)
    {
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 

        var nftType = nftMetaData["clothing_type"].ToString();
        switch ( nftType )
        {
            case "Upper":
                AppUpperDataNFT newUpperPackage = new AppUpperDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString()),
                    sellable = fetchedNftDetails["sellable"] != null && Convert.ToBoolean(fetchedNftDetails["sellable"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppUpperNFT(newUpperPackage);
                }

                break;
            case "Lower":
                AppLowerDataNFT newLowerPackage = new AppLowerDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAppLowerNFT(newLowerPackage);
                }
                break;
            case "Footwear":
                FootwearDataNFT newFootwearPackage = new FootwearDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetFootwearNFT(newFootwearPackage);
                }
                break;
            case "Accessory":
                AccessoryDataNFT newAccessoryPackage = new AccessoryDataNFT
                {
                    id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
                    balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
                    address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
                    thumbnail = image,
                    title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
                    description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
                    metadata = nftMetaData,
                    isOwned = fetchedNftDetails["isOwned"] != null && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString())
                };

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.GetAccessoryNFT(newAccessoryPackage);
                }
                break;
        }
        
        if(!firstRun)
            NftsUpdatedByBlockchain?.Invoke();

        fetchedNftDetails = null; 
        nftMetaData = null; 
    }    
    
    // chosen a Avatar nft, it saves it locally and sets the Avatar skin texture 
    private static void CreateSetAvatarData(bool firstRun, Texture2D image)
    {
        // Avatar and high-roller collections both map through here into InventoryManager's single
        // avatar list.
        JObject fetchedNftDetails = BlockchainApi.instance.fetchedNftDetails;
        
        JObject nftMetaData = JObject.Parse(fetchedNftDetails["metadata"].ToString()); 
        

        // Besides the fields shared with the other Create methods, this records isDefault from the
        // item's top-level isdefault value, which is false when absent.
        AvatarDataNFT newPackage = new AvatarDataNFT
        {
            id = fetchedNftDetails["id"] == null ? "0" : fetchedNftDetails["id"].ToString(),
            balance = fetchedNftDetails["balance"] == null ? "0" : fetchedNftDetails["balance"].ToString(),
            address = fetchedNftDetails["address"] == null ? "0" : fetchedNftDetails["address"].ToString(),
            thumbnail = image,
            title = nftMetaData["name"] == null ? "0" : nftMetaData["name"].ToString(),
            description = fetchedNftDetails["description"] == null ? "0" : fetchedNftDetails["description"].ToString(),
            metadata = nftMetaData,
            isOwned = fetchedNftDetails["isOwned"] != null
                      && Convert.ToBoolean(fetchedNftDetails["isOwned"].ToString()),
            isDefault = fetchedNftDetails["isdefault"] != null && Convert.ToBoolean(fetchedNftDetails["isdefault"].ToString())
        };
        
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.GetAvatarNFT(newPackage);
        }

        if (!firstRun)
        {
            NftsUpdatedByBlockchain?.Invoke();
        }
        
        fetchedNftDetails = null;  
        nftMetaData = null;  
    }

    /// <summary>
    /// Scans the whole cue list, comparing ids as strings. When several entries match, the last one
    /// sets positionInList through IndexOf. The refs are left untouched when nothing matches or
    /// InventoryManager is missing.
    /// </summary>
    private static void CheckInventoryNFTCueData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var cue in InventoryManager.Instance.AllCueNFTs)
            {
                // The incoming item must have an id, because an absent one throws on ToString.
                if (cue.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllCueNFTs.IndexOf(cue);
                }
            }
        }
    }
    
    /// <summary>
    /// Same scan as CheckInventoryNFTCueData, over AllChipNFTs.
    /// </summary>
    private static void CheckInventoryNFTChipData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var cue in InventoryManager.Instance.AllChipNFTs)
            {
                if (cue.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllChipNFTs.IndexOf(cue);
                }
            }
        }
    }

    /// <summary>
    /// Same scan, over AllClubNFTs.
    /// </summary>
    private static void CheckInventoryNFTGolfClubData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var club in InventoryManager.Instance.AllClubNFTs)
            {
                if (club.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllClubNFTs.IndexOf(club);
                }
            }
        }
    }
    
    /// <summary>
    /// Same scan, over AllAppUpperNFTs.
    /// </summary>
    private static void CheckInventoryNFTAppUpperData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var upper in InventoryManager.Instance.AllAppUpperNFTs)
            {
                if (upper.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllAppUpperNFTs.IndexOf(upper);
                }
            }
        }
    }
    
    private static void CheckInventoryNFTAppLowerData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var lower in InventoryManager.Instance.AllAppLowerNFTs)
            {
                if (lower.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllAppLowerNFTs.IndexOf(lower);
                }
            }
        }
    }
    
    private static void CheckInventoryNFTFootwearData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var footwear in InventoryManager.Instance.AllFootwearNFTs)
            {
                if (footwear.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllFootwearNFTs.IndexOf(footwear);
                }
            }
        }
    }
    
    private static void CheckInventoryNFTAccessoryData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {
        if (InventoryManager.Instance != null)
        {
            foreach (var accessory in InventoryManager.Instance.AllAccessoryNFTs)
            {
                if (accessory.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllAccessoryNFTs.IndexOf(accessory);
                }
            }
        }
    }
    
    /// <summary>
    /// Default avatars are never reported as recorded. If the incoming item's metadata marks it
    /// default the method returns at once, and inventory entries marked default are never matched.
    /// </summary>
    private static void CheckInventoryNFTAvatarData(JObject j, ref bool alreadyRecordedInAccount, ref int positionInList)
    {

        JObject yep = JObject.Parse(j["metadata"].ToString()); 

        // The cast requires metadata to hold an isdefault boolean; a missing key throws.
        if ((bool)yep["isdefault"])
            return; 

        if (InventoryManager.Instance != null)
        {
            foreach (var avatar in InventoryManager.Instance.AllAvatarNFTs)
            {
                // Inventory avatars also need an isdefault boolean in their metadata for this
                // cast.
                if (!(bool)avatar.metadata["isdefault"] && avatar.id == j["id"].ToString())
                {
                    alreadyRecordedInAccount = true;
                    positionInList = InventoryManager.Instance.AllAvatarNFTs.IndexOf(avatar);
                }

            }
        }

    }

    // Get Texture from url, output as texture
    private IEnumerator GetTexture(string url, Action<Texture2D> tex) {
        // Downloads an image URL as a texture and hands it to the callback.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url)) {
            yield return www.SendWebRequest();
            // On failure only the error is logged and the callback is not invoked, so the caller's
            // variable keeps whatever it held before.
            if (www.result != UnityWebRequest.Result.Success) {
                Debug.LogError(www.error);
            }
            else {
                tex?.Invoke(DownloadHandlerTexture.GetContent(www));
            }
            www.Dispose();
        }
    }
    #endregion

    #region Profile Photos

    // called when user is logging in
    private void LoadData()
    {
        // Runs the load as a coroutine on this object so that ClearData can stop it on logout.
        StartCoroutine(LoadDataCO());
    }

    // when account is logged in, this coroutine is called to fetch nfts and player account data from the server side and on the local firebase credentials
    private IEnumerator LoadDataCO()
    {
        Debug.Log("AccountProfile:: LoadDataCO() started");

        // Resets the inventory before the fetches below add any NFT to it.
        InventoryManager.Instance.Init();
        
        LoadingPanel.instance.SetLoadingText("Player Profile");
        yield return GameModeSettings.instance.LoadDBValues();
        // Each DatabaseManager read finishes before the next starts, and each hands its record to
        // the matching callback, which assigns the field.
        yield return DatabaseManager.instance.GetAccountProfileData(GetAccountData);
        yield return DatabaseManager.instance.GetPlayerStats(GetPlayerStats);
        yield return DatabaseManager.instance.GetPlayerAttributes(GetPlayerAttrib);
        yield return DatabaseManager.instance.GetPlayerData(GetPlayerData);
        
        // UserData must have been set by GetAccountData above; the Firebase user id overwrites
        // whatever id the stored record held.
        UserData.userid = AuthManager.Instance.User.UserId;
        
        // On browser login the UltraManager player's name replaces the stored name; otherwise the
        // stored name is kept.
        UserData.userName = UltraManager.Instance.BrowserLogin ? UltraManager.Instance.ultraPlayer.userName : UserData.userName;

        // Skips connecting when a Photon connection already exists.
        if (!PhotonNetwork.IsConnected)
        {
            PhotonNetwork.ConnectUsingSettings();    
        }

        // The wallet address is handed to BlockchainApi before any of the NFT requests below.
        BlockchainApi.instance.SetWalletAddress(UserData.dorveMexWalletAddress);
        
        // FETCH Ultra NFT's
        if (UltraManager.Instance.BrowserLogin)
        {
            // For browser logins, wallet items are matched against the apparel tables before the
            // collection fetches.
            yield return LoadUltraNFTs();
        }

        // FETCH RALVOTIX NFT's
        yield return GetNftCollections();

        if (UserData.walletAddress != null && UserData.walletAddress != "")
        {
            // A second pass over all collections, requested for the linked wallet address.
            yield return GetExternalNftCollections();
        }

        // Apparel assets load after every NFT list is in the inventory, and then the saved
        // selection is applied.
        yield return AddressableAvatarApparelLoader.instance.InitLoad();

        InventoryManager.Instance.GetSelectedInventory();

        // Check if nonNft Avatar is unlocked, if so create avatar
        if(!AvatarManager.instance.IsNFTAvatarEnabled && !AvatarManager.instance.PlayerHasHighRollerNFT)
        {
            // A non-NFT avatar is built only when neither an NFT avatar nor a high-roller NFT is
            // in use.
            AvatarManager.instance.CreateNonNFTAvatar();
        }

        // Chooses the picture source: the current avatar's image when UsingSolriLiaPFP is off and
        // avatars are owned, otherwise the photo stored in Firebase Storage.
        if ( !PlayerData.UsingSolriLiaPFP && InventoryManager.Instance.AllAvatarNFTs.Count > 0 )
        {
            LoadingPanel.instance.SetLoadingText("Avatar PFP");
            // Waits until the inventory has a current avatar with metadata; this wait has no
            // timeout.
            yield return new WaitUntil(() => InventoryManager.Instance.CurrentAvatar.metadata != null);

            yield return GetAvatarPhoto(InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString(), ".jpeg", GetProfileTexture);
        }
        else
        {
            LoadingPanel.instance.SetLoadingText("Versus-X PFP");

            yield return GetPhotos(UserData.userid, BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", GetProfileTexture);
            
            // Falling back to the stored photo also records that choice on PlayerData.
            PlayerData.UsingSolriLiaPFP = true;
        }
        SettingsSetter.instance.SetCurrentPFPType( PlayerData.UsingSolriLiaPFP );

        PlayerProfileUI.instance.SetPlayer();
        // IsInit and AccountLoaded come last so that listeners see every field loaded.
        IsInit = true;
        AccountLoaded?.Invoke(); // Notify any subscribers, e.g. : PlayerProfile
        GC.Collect();
    }
    
    //  AccountData class initialised with data returned from firebase credentials
    private void GetAccountData(Accountdata accountdata)
    {
        // DatabaseManager callback; later steps of LoadDataCO read UserData directly, so this must
        // run first.
        UserData = accountdata;
    }

    //  called when the coroutine to fetch the texture is finished, setting the passing texture to the UI
    public void GetProfileTexture(Texture texture)
    {
        // Shows the picture and asks the AccountUpdated listeners to refresh.
        ProfilePic.texture = texture;
        AccountUpdated?.Invoke();
        texture = null;
        Destroy(texture);
    }
    
    //  The coroutine to fetch the user pfp from firebase
    public IEnumerator GetPhotos(string PhotoName, string StoragePath, string ImageExtension, System.Action<Texture> callback)
    {
        // The reference comes from BlockchainData.UserPhotosPath, and the file is the given name
        // plus extension, the same userid plus ".jpeg" name that SavePlayerPhoto writes.
        StorageReference photosReference = FirebaseManager.Instance.FirebaseStorage.GetReferenceFromUrl(BlockchainApi.instance.BlockchainData.UserPhotosPath);
        // Downloads at most 1048576 bytes (1 MiB); a larger file fails the task and the default
        // picture is used.
        var contentTask = photosReference.Child(PhotoName + ImageExtension).GetBytesAsync(1048576);

        yield return new WaitUntil(() => contentTask.IsCompleted);

        // check if the request faulted or if task is cancelled
        if (!contentTask.IsFaulted && !contentTask.IsCanceled)
        {
            byte[] content = contentTask.Result;
            // A 1×1 placeholder that LoadImage resizes to the size of the decoded image.
            image = new Texture2D(1,1);
            
            image.LoadImage(content);
            Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f), 100);
            callback?.Invoke(image);
            
            image = null;
            Destroy(image);
        }
        else
        {
            // error or cancel condition
            Debug.Log($"Profile photo download failed. Photo Name:  {PhotoName}. Setting default photo");
            // Faulted or cancelled downloads still invoke the callback, with
            // defaultProfilePicture, so LoadDataCO always gets a picture.
            callback?.Invoke(defaultProfilePicture);
        }
    }

    public IEnumerator GetAvatarPhoto(string StoragePath, string ImageExtension, System.Action<Texture> callback)
    {
        // Downloads the avatar image; StoragePath is used directly as the request URL.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(StoragePath)) {
            yield return www.SendWebRequest();
            image = null;
            try
            {
                // GetContent throws when the request produced no texture; the catch reports null
                // to the callback, and image stays null.
                image = DownloadHandlerTexture.GetContent(www);
            }
            catch(Exception)
            {
                callback?.Invoke(null);
            }
            
            // The picture is shrunk to one eighth of each side in RGBA32 before it is handed on;
            // for example, 1024×768 becomes 128×96.
            if(image != null)
                callback?.Invoke(TextureCompressor.CompressTexture(image, TextureFormat.RGBA32, image.width/8,  image.height/8));
            Destroy(image);
            www.Dispose();
        }
    }

    // called externally to re-upload the player photo with the passgin Texture2d
    public void SavePhotoByte(Texture2D tex)
    {
        // Public entry that starts the upload without awaiting it, so callers return before the
        // upload finishes.
        SavePlayerPhoto(tex);   
    }

    private async void SavePlayerPhoto(Texture2D tex)
    {
        // Encodes the texture as JPEG bytes; the stored name ends in .jpeg to match what GetPhotos
        // reads.
        var tempBytes = tex.EncodeToJPG();

        StorageReference photosReference =
            FirebaseManager.Instance.FirebaseStorage.GetReferenceFromUrl(BlockchainApi.instance.BlockchainData.UserPhotosPath);

        // One file per Firebase user id, so each upload replaces that user's previous photo.
        StorageReference FileRef = photosReference.Child(AuthManager.Instance.User.UserId + ".jpeg");

        var NewMetadata = new MetadataChange
        {
            ContentType = "image/jpeg"
        };

        // ContinueWithOnMainThread runs the handler on Unity's main thread, which setting
        // ProfilePic below requires.
        await FileRef.PutBytesAsync(tempBytes, NewMetadata).ContinueWithOnMainThread(task => {
            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.Log(task.Exception.ToString());
            }
            else
            {
                StorageMetadata metadata = task.Result;

                MetadataChange updatedMetadata = new MetadataChange();

                string md5Hash = $"{metadata.Md5Hash}";

                // The new picture is shown only after the upload succeeds; a failure is only
                // logged.
                ProfilePic.texture = tex;
            }
        });
    }
    #endregion

    /// <summary>
    /// Parameterless delegate type of the NftsUpdatedByBlockchain event.
    /// </summary>
    public delegate void BlockchainUpdateToNFTs();
}
