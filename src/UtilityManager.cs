/*
 * Grants a notification reward tied to avatar skill boosts. GiveNotificationReward takes the boost
 * from the avatar that ReturnAvatarWithSkillBoost finds, adds it to the player's skill points and
 * saves them. It then sets the boost to 0 in that avatar's metadata and sends the metadata to the
 * game server, while the notification shows progress text.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro; 
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

public class UtilityManager : MonoBehaviour
{
    [HideInInspector] public static UtilityManager instance;

    private void Awake()
    {
        // A second instance destroys its whole GameObject, so the first one stays in instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else instance = this;
    }

    public AvatarDataNFT ReturnAvatarWithSkillBoost()
    {
        AvatarDataNFT retValue = null;

        // The loop has no break, so it keeps the last match: boosts of 0, 3 and 2 return the third
        // avatar, and with none above 0 the result is null.
        foreach(AvatarDataNFT avatar in InventoryManager.Instance.AllAvatarNFTs)
        {
            
            if((int)avatar.metadata["skill_boost"] > 0)
            {
                retValue = avatar;
            }
            
        }

        return retValue;
    }

    public async void GiveNotificationReward(int notificationReward, Notification noti)
    {
        // Only reward code 4 does anything; any other code returns without closing the
        // notification.
        if(notificationReward == 4)
        {
            //Pulled from inventory
            AvatarDataNFT avatarUsed = ReturnAvatarWithSkillBoost();

            // avatarUsed is null when no avatar has a boost left, as when an earlier popup claimed it.
            if (avatarUsed == null)
            {
                noti.ForceCloseNotification();
                return;
            }

            // Skill points are added and saved before the metadata update, so they are already
            // stored when the server calls start.
            AccountProfile.instance.PlayerStats.SkillPoints += (int)avatarUsed.metadata["skill_boost"];
            AccountProfile.instance.SavePlayerStats(); 
            AccountProfile.instance.SavePlayerAttributes();
            AccountProfile.instance.CallUpdateAccount();


            SpPanel.instance.SetSpPanel();
            
            AvatarDataNFT avatarData = avatarUsed;
            
            JObject data = avatarUsed.metadata;
            
            string nft_type = avatarData.metadata["nft_type"].ToString();
            string isDefault = avatarData.isDefault.ToString();

            string address = "";

            address = BlockchainApi.instance.GetWalletAddress();

            string collectionAddress = "";

            // The collection entry (index 5 or 3) is chosen from avatarUsed's isdefault.
            if((bool)avatarUsed.metadata["isdefault"])
            {
                collectionAddress = BlockchainApi.instance.GetNftCollectionData.data[5]["collection_address"].ToString(); // 5 is default, as WardrobeManager
            }
            else
            {
                collectionAddress = BlockchainApi.instance.GetNftCollectionData.data[3]["collection_address"].ToString();
            }

            string token_id = avatarData.id;

            // The boost is sent as 0, so the metadata update removes the boost that was just
            // granted.
            data["skill_boost"] = 0;

            noti.transform.Find("Panel/Scroll View/Viewport/PopupText").GetComponent<TextMeshProUGUI>().text = "\n\nProcessing your SP...\nYou can spend them on upgrading your stats.\nClick your profile image* to see the upgrade panel.\n*If you don't have a profile image, it is the white circle at the top right of the screen.";
            // The OK button is hidden while the server calls run, and code closes the notification
            // once the success text has shown for 2000 milliseconds.
            noti.transform.Find("OkButton").gameObject.SetActive(false);


            await GameServerIntegrate.UpdateNFTMetadata(data, nft_type, isDefault, address, collectionAddress, token_id);

            // The same metadata is sent a second time for the account's own wallet address when
            // one is set.
            if (AccountProfile.instance.UserData.walletAddress != null && AccountProfile.instance.UserData.walletAddress != "")
            {
                await GameServerIntegrate.UpdateNFTMetadata(data, nft_type, isDefault, AccountProfile.instance.UserData.walletAddress, collectionAddress, token_id);
            }
            
            
            noti.transform.Find("Panel/Scroll View/Viewport/PopupText").GetComponent<TextMeshProUGUI>().text = "\n\n\nYou successfully claimed your SP!";

            await Task.Delay(2000);
            noti.ForceCloseNotification();
             
        }
    }
}
