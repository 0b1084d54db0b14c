/*
 * Holds one quest's reward settings, filled in by QuestManager.InitializeQuest. GiveReward acts on
 * `rewardType`: "Item" asks the game server to mint the item for the player's wallet, and "XP"
 * adds stats to the account profile. Both paths show popups through QuestManager, with sprites
 * looked up by position in its `questImages` list.
 */
using System.Threading.Tasks; // unnecessary usings here due to unity's wonky dependency integration
using Firebase;
using JimmysUnityUtilities;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// scoped using to be backwards compatible with the current build
using FirebaseTask = System.Threading.Tasks.Task;
using Object = System.Object;
using System.Runtime.CompilerServices;

public class QuestReward : MonoBehaviour
{
    public Quest linkedQuest;

    [Tooltip("CHIPS | CUES | GOLFCLUBS")]
    public string nftCollection;
    [Tooltip("COMMON > UNCOMMON > RARE > EPIC > LEGENDARY")]
    public string nftType;
    [Tooltip("ie: 2.5% XP Chip | The Tyrant")]
    public string nftName;

    public string rewardType; // Item | XP

    public string description;
    public float xpValue;

    /// <summary>
    /// Any `rewardType` other than "Item" or "XP" gives nothing.
    /// </summary>
    public void GiveReward()
    {
        string walletAddress;

        switch (rewardType)
        {
            case "Item":
                walletAddress = BlockchainApi.instance.GetWalletAddress();
                CreateNFT(walletAddress, nftCollection, nftType, nftName);
                break;
            case "XP":
                GiveXPReward(xpValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The popup is shown first, and the stats are added one second later. The float is truncated,
    /// e.g. 2500.9 becomes 2500. This is async void, so callers cannot await it or catch its
    /// errors.
    /// </summary>
    private async void GiveXPReward(float xp)
    {
        StartCoroutine(QuestManager.instance.DisplayQuestRewardNotification(linkedQuest.questData.QuestImage, GetRewardImage(nftCollection, nftType, nftName), "XP Successfully Claimed!"));
        await Task.Delay(1000);
        AccountProfile.instance.AddStats((int)xp);
    }

    // call the game server to create the reward NFT's
    private async void CreateNFT(string walletAddress, string collection, string type, string name)
    {
        StartCoroutine(QuestManager.instance.DisplayClaimingQuestRewardNotification(linkedQuest.questData.NFTName, GetRewardImage(collection, type, name)));

        string result = await GameServerIntegrate.CreateNFT(walletAddress, collection, type, name);

        // Only the exact string "success" counts as a mint; any other result goes to the else
        // branch.
        if (result == "success") // status comes from create_NFT function
        {
            Debug.LogError("Minted NFT: " + linkedQuest.questData.NFTName + " (" + result + ")");
            StartCoroutine(QuestManager.instance.DisplayQuestRewardNotification(linkedQuest.questData.NFTName, GetRewardImage(collection, type, name), "NFT Successfully Minted!"));

            // Refreshes the player's collections so the new item shows without a restart.
            await AccountProfile.instance.GetNftCollections(false);
            
            Debug.LogError("Updated Collections with new NFT: " + linkedQuest.questData.NFTName);
        }
        else
        {
            // A failed mint leaves the reward to be claimed again.
            linkedQuest.isClaimCompleted = false;
            linkedQuest.Save();
        }
    }

    /// <summary>
    /// For "Item", only the CHIPS collection has images, picked by rarity. For "XP", the collection
    /// is ignored and the rarity picks index 3, 4 or 5. Any other combination returns null, e.g.
    /// CHIPS with COMMON, so the popup shows no sprite.
    /// </summary>
    private Sprite GetRewardImage(string collection, string type, string name)
    {
        Sprite image = null;

        if (rewardType == "Item")
        {
            switch (collection)
            {
                case "CHIPS":
                    switch (type)
                    {
                        case "RARE": // If type is pulled directly from quest data, it includes all rarities
                            image = QuestManager.instance.questImages[0];
                            break;
                        case "EPIC":
                            image = QuestManager.instance.questImages[1];
                            break;
                        case "LEGENDARY":
                            image = QuestManager.instance.questImages[2];
                            break;
                    }
                    break;
                default:
                    break;
            }
        } 
        else if (rewardType == "XP")
        {
            switch (type)
            {
                case "RARE":
                    image = QuestManager.instance.questImages[3];
                    break;
                case "EPIC":
                    image = QuestManager.instance.questImages[4];
                    break;
                case "LEGENDARY":
                    image = QuestManager.instance.questImages[5];
                    break;
            }
        }

        return image;
    }
}
