/*
 * Puts the local user into a shared Photon hub room and keeps a static roster of the players
 * there. Start publishes the user's name and avatar JSON as custom player properties, then joins
 * the lobby. The first room-list update after that either joins a random open, visible room whose
 * name contains "HubRoom" or creates a new one. Joining spawns the networked player prefab and
 * registers it. Roster entries are added and removed by user name and mirrored to WorldMapManager.
 * SetRemoteAvatar briefly swaps AvatarManager's current data and character to dress another
 * player's model, and a static flag makes such loads run one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using Firebase.Firestore;
using ExitGames.Client.Photon;
using System;

public class HubMultiplayerManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Assigned in Start, so it holds whichever instance started last.
    /// </summary>
    public static HubMultiplayerManager instance;
    public static bool playerSpawned = false;

    /// <summary>
    /// Rooms are joined only if their name contains this text. CreateNewRoom's "HubRoom_" prefix
    /// makes the rooms it creates match.
    /// </summary>
    string targetRoomNameSubstring = "HubRoom";

    public PhotonView playerPrefab;
    Transform defaultSpawnPoint;
    /// <summary>
    /// Static so that it serializes avatar loads across every running SetRemoteAvatar coroutine.
    /// </summary>
    static bool isLoadingAvatar = false;
    /// <summary>
    /// While this is false, OnRoomListUpdate ignores room lists. That keeps later updates from
    /// pulling a player who is already in a room into another one.
    /// </summary>
    bool attemptingToJoinRoom = false;

    /// <summary>
    /// The roster is keyed by userName and created in Start, so AddPlayer, RemovePlayer and
    /// FindPlayer need Start to have run first.
    /// </summary>
    static List<HubPlayerData> playersList;

    void Start()
    {
        instance = this;
        playersList = new List<HubPlayerData>();
        // The scene must contain an object named "DefaultSpawnPoint", or this line throws.
        defaultSpawnPoint = GameObject.Find("DefaultSpawnPoint").transform;

        // These keys, "Username" and "AvatarMetadata", are read back in OnJoinedRoom,
        // OnPlayerEnteredRoom and OnPlayerLeftRoom. They are set before joining so that other
        // clients can read them.
        ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable()
        {
            { "Username", AccountProfile.instance.UserData.userName},
            {"AvatarMetadata", AvatarManager.instance.CurrentAvatarData.ToString()}
        };
        PhotonNetwork.LocalPlayer.SetCustomProperties(props);

        JoinRoom();
    }

    public static void AddPlayer(string userName, Transform playerTransform, string avatarMetadata)
    {
        // A duplicate name is rejected with a warning, so the first registration for a user name
        // wins.
        if (playersList.Exists(player => player.userName == userName))
        {
            Debug.LogWarning("Attempted to add a player that already exists: " + userName);
            return;
        }

        HubPlayerData newPlayerData = new HubPlayerData(userName, playerTransform);
        playersList.Add(newPlayerData);
        WorldMapManager.instance.InitNewPlayer(newPlayerData, avatarMetadata);

        Debug.LogError("Added Player: " + userName + " with metadata " + avatarMetadata);
        Debug.LogError("Player List:");
        PrintPlayerList();
    }

    public static void RemovePlayer(string userName)
    {
        // For an unknown name nothing is removed, but the removal is still logged.
        HubPlayerData playerToRemove = playersList.Find(player => player.userName == userName);
        if (playerToRemove != null)
        {
            GameObject correspondingListTile = FindCorrespondingPlayerListTile(userName);
            Destroy(correspondingListTile);
            playersList.Remove(playerToRemove);
            WorldMapManager.instance.RemovePlayer(playerToRemove);
        }

        Debug.LogError("Removed Player: " + userName);
        Debug.LogError("Player List:");
        PrintPlayerList();
    }

    private static GameObject FindCorrespondingPlayerListTile(string userName)
    {
        GameObject wantedPlayer = null;
        // Compares each child's TextMeshProUGUI text with the user name exactly. It returns the
        // first match, or null when no child matches.
        foreach (Transform child in WorldMapManager.instance.playersListTransform)
        {
            if (userName == child.GetComponent<TextMeshProUGUI>().text)
            {
                wantedPlayer = child.gameObject;
                return wantedPlayer;
            }
        }

        return wantedPlayer;
    }

    private static void PrintPlayerList()
    {
        int index = 0;
        foreach (HubPlayerData player in playersList)
        {
            Debug.LogError("Player: " + player.userName + " (Index: " + index + ")");
            index++;
        }
    }

    /// <summary>
    /// Waits for any other load to finish, then takes the lock. It points AvatarManager at the
    /// remote JSON and the remote "Player (male)" model, loads the values onto that model, and
    /// restores the local data and character afterwards.
    /// </summary>
    public static IEnumerator SetRemoteAvatar(string remoteAvatarData, Transform remoteAvatarTrans)
    {
        //wait until avatar is done loading
        yield return new WaitUntil(() => !isLoadingAvatar);

        //lock load
        isLoadingAvatar = true;

        //temporarily save playersData
        JObject tempAvatarData = AvatarManager.instance.CurrentAvatarData;
        // The local character reference is saved here so it can be put back once the remote model
        // has been dressed.
        CC.CharacterCustomization tempCharacter = AvatarManager.instance.cc_m;

        //set current avatar to remote avatar data
        AvatarManager.instance.CurrentAvatarData = JObject.Parse(remoteAvatarData);

        //set temp avatar references
        AvatarManager.instance.cc_m = remoteAvatarTrans.Find("Player (male)").GetComponent<CC.CharacterCustomization>();

        //if avatars has nft avatar enabled we need to get the traits and add them to temp avatar data
        if (AvatarManager.instance.IsNFTAvatarEnabled || AvatarManager.instance.PlayerHasHighRollerNFT)
        {
            List<string> nftTraitList = new List<string>();

            // After this call, currentAttributes must hold at least 13 entries, because indices 9
            // through 12 are read next.
            AvatarManager.instance.GetCurrentAttributes();
            nftTraitList.Add(AvatarManager.instance.currentAttributes[9].value);
            nftTraitList.Add(AvatarManager.instance.currentAttributes[10].value);
            nftTraitList.Add(AvatarManager.instance.currentAttributes[11].value);
            nftTraitList.Add(AvatarManager.instance.currentAttributes[12].value);
            Debug.LogError(nftTraitList[0]);
            Debug.LogError(nftTraitList[1]);
            Debug.LogError(nftTraitList[2]);
            Debug.LogError(nftTraitList[3]);
            AvatarManager.instance.AddClothingToApparelTable(nftTraitList);
        }

        //set current avatar
        yield return AvatarManager.instance.LoadCharacterValues("Hub", true);
        // AvatarManager still holds the remote data during this pause, so any other code that
        // reads it in this window sees the remote avatar.
        yield return new WaitForSeconds(0.25f);

        //revert playerData
        AvatarManager.instance.CurrentAvatarData = tempAvatarData;
        AvatarManager.instance.cc_m = tempCharacter;

        //unlock load
        isLoadingAvatar = false;
    }

    /// <summary>
    /// Returns null when no player with that name is registered.
    /// </summary>
    public static HubPlayerData FindPlayer(string userName)
    {
        return playersList.Find(player => player.userName == userName);
    }
    #region Photon
    /// <summary>
    /// Only joins the lobby here. The room itself is chosen in OnRoomListUpdate once the list
    /// arrives.
    /// </summary>
    public void JoinRoom()
    {
        attemptingToJoinRoom = true;
        PhotonNetwork.JoinLobby();
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        if (!attemptingToJoinRoom) return;

        RoomInfo[] filteredRooms = roomList
            .Where(room => room.IsOpen && room.IsVisible && room.Name.Contains(targetRoomNameSubstring))
            .ToArray();

        if (filteredRooms.Length > 0)
        {
            // The upper bound of the integer Range is exclusive, so the index runs from 0 to
            // Length - 1.
            int randomRoomIndex = UnityEngine.Random.Range(0, filteredRooms.Length);

            PhotonNetwork.JoinRoom(filteredRooms[randomRoomIndex].Name);
            Debug.LogError("Joined existing room: " + filteredRooms[randomRoomIndex].Name);
        }
        else
        {
            CreateNewRoom();
        }
    }

    void CreateNewRoom()
    {
        // The integer Range gives 1000 to 9999, for example "HubRoom_4821". If the name is already
        // in use, the request ends in OnCreateRoomFailed, which only logs.
        string roomName = "HubRoom_" + UnityEngine.Random.Range(1000, 10000);
        // Caps each hub room at 20 players.
        RoomOptions roomOptions = new RoomOptions { MaxPlayers = 20 };
        PhotonNetwork.CreateRoom(roomName, roomOptions);
        Debug.LogError("HubMultiplayerManager:: CreateNewRoom(): Created new room: " + roomName);
    }

    public override void OnJoinedRoom()
    {
        attemptingToJoinRoom = false;
        // PhotonNetwork.Instantiate loads the prefab by name from a Resources folder. Renaming the
        // clone back to the prefab name removes Unity's "(Clone)" suffix.
        GameObject player = PhotonNetwork.Instantiate(playerPrefab.name, defaultSpawnPoint.position, Quaternion.identity);
        player.name = playerPrefab.name;
        // The local player is registered with the "Player (male)" child transform and its own
        // published metadata.
        AddPlayer(PhotonNetwork.LocalPlayer.CustomProperties["Username"].ToString(), player.transform.Find("Player (male)"), PhotonNetwork.LocalPlayer.CustomProperties["AvatarMetadata"].ToString());
    }

    /// <summary>
    /// Only announces the arrival. No roster entry is added here.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        Debug.LogError($"New Player Entered Room: {newPlayer.CustomProperties["Username"]} with metadata {newPlayer.CustomProperties["AvatarMetadata"]}");
        WorldMapManager.instance.DisplayPlayerEnteredText(newPlayer.CustomProperties["Username"].ToString());
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Removal relies on the leaving player's "Username" property matching the name they were
        // added under.
        RemovePlayer(otherPlayer.CustomProperties["Username"].ToString());
        Debug.LogError("Player left room: " + otherPlayer.CustomProperties["Username"]);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        Debug.LogError("Failed to create room: " + message);
    }

    /// <summary>
    /// Any join failure falls back to creating a fresh room.
    /// </summary>
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.LogError("Failed to join room: " + message);
        CreateNewRoom();
    }

    /// <summary>
    /// Rejoining the lobby brings new room-list updates, but they are acted on only while
    /// attemptingToJoinRoom is set.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby()
    {
        Debug.Log("Joined Lobby, waiting for room list updates...");
    }
    #endregion

}
