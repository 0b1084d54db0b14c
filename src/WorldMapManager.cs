/*
 * Shows players as rotating pins on a UI map that works either as a minimap centred on the local
 * player or as a full map, toggled with Escape. Two scene objects mark the world's top-left and
 * bottom-right corners on the XZ plane, and positions are mapped linearly from that rectangle into
 * the map rect. InitNewPlayer adds a list tile and a pin for each player, marks the local player
 * by username and loads the profile picture. Each frame, Update moves and rotates every pin and
 * recentres the minimap.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class WorldMapManager : MonoBehaviour {
    /// <summary>
    /// This is set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static WorldMapManager instance;
    // Mapped corners in our world space, i.e created using two world map object in forest0 and map size from worldmap ui object
    public RectTransform worldMapRectTransform;  // Map UI (full map)
    public RectTransform minimapMaskRectTransform;
    public RectTransform worldMapHolderRectTransform;
    public RectTransform mapBackground;
    public RectTransform miniMapBackground;
    public Transform mapTopLeftObject;
    public Transform mapBottomRightObject;
    /// <summary>
    /// Corner positions are stored as (x, z) in the Vector2's x and y.
    /// </summary>
    Vector2 mapTopLeftWorldPos;
    Vector2 mapBottomRightWorldPos;

    #region PLAYERS LIST
    public Transform playersListTransform;  // List on left with username
    [SerializeField] GameObject playersListTilePrefab;
    #endregion

    #region PLAYER ICONS ON MAP
    [SerializeField] Transform playerIconsParentTransform;
    [SerializeField] GameObject playerMapPrefab;   // Map pin prefab with rotation Image on map
    /// <summary>
    /// Update walks this every frame, and RemovePlayer destroys a pin and drops its entry.
    /// </summary>
    Dictionary<HubPlayerData, RectTransform> playerIcons = new Dictionary<HubPlayerData, RectTransform>();

    /// <summary>
    /// This is the Camera sibling of the local player's transform and gives that player's pin its
    /// heading. It stays null until the local player is initialised.
    /// </summary>
    Transform playerCamera;
    HubPlayerData mainPlayerData;
    bool isMinimapEnabled = true;

    [SerializeField] List<Image> minimapHideImages;
    [SerializeField] TextMeshProUGUI playerEnteredText;
    [SerializeField] private TextMeshProUGUI openMapText;
    #endregion

    void Start() {
        instance = this; // Avoid using this.
        mapTopLeftWorldPos = new Vector2(mapTopLeftObject.position.x, mapTopLeftObject.position.z);
        mapBottomRightWorldPos = new Vector2(mapBottomRightObject.position.x, mapBottomRightObject.position.z);
        EnableMinimap(true);
    }

    void Update() {
        // DisableMinimap may refuse the toggle, in which case the minimap stays on.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (!isMinimapEnabled) {
                EnableMinimap();
            } else {
                DisableMinimap();
            }
        }

        // Updating the player icons on map only
        foreach (var player in playerIcons) {
            UpdatePlayerPosition(player.Key, player.Value);
        }

        if (isMinimapEnabled && mainPlayerData != null) {
            CenterMinimapOnMainPlayer();
        }
    }

    public void InitNewPlayer(HubPlayerData pd, string avatarMetadata) {
        // Creating tile in Player List
        TextMeshProUGUI listTile = GameObject.Instantiate(playersListTilePrefab, playersListTransform).GetComponent<TextMeshProUGUI>();
        listTile.text = pd.userName;

        // Instantiating Player Map Prefab
        GameObject tile = Instantiate(playerMapPrefab, playerIconsParentTransform);
        RectTransform tileRt = tile.GetComponent<RectTransform>();
        // The local player is recognised by matching username with the account profile, and its
        // pin hides the name label.
        if (pd.userName == AccountProfile.instance.UserData.userName) {
            // Setting camera transform
            playerCamera = pd.playerTransform.parent.Find("Camera");
            mainPlayerData = pd;
            tile.transform.Find("Player Icon/Profile Picture Mask/Player Name Text").gameObject.SetActive(false);
        }

        // Add throws if the same player data is initialised twice, and by then the tile and pin
        // have already been instantiated.
        playerIcons.Add(pd, tileRt);
        // Setting player username
        tile.transform.Find("Player Icon/Profile Picture Mask/Player Name Text/Text").GetComponent<TextMeshProUGUI>().text = pd.userName;

        // avatarMetadata must be JSON with an image_url field, and the picture then loads
        // asynchronously through AccountProfile.
        JObject playerAvatar = JObject.Parse(avatarMetadata);
        RawImage profileImage = tile.transform.Find("Player Icon/Profile Picture Mask/Image").GetComponent<RawImage>();

        StartCoroutine(SetPlayerProfilePicture(playerAvatar["image_url"].ToString(), profileImage));
    }

    IEnumerator SetPlayerProfilePicture(string imageUrl, RawImage profileImage) {
        yield return AccountProfile.instance.GetAvatarPhoto(imageUrl, ".jpeg", texture => GetPlayerTexture(texture, profileImage));
    }

    void GetPlayerTexture(Texture texture, RawImage profileImage) {
        // The pin may already have been destroyed by RemovePlayer when the download ends, and a
        // null texture leaves the image unchanged.
        if (profileImage != null && texture != null) {
            profileImage.texture = texture;
        }
    }

    public void RemovePlayer(HubPlayerData pd) {
        if (playerIcons.TryGetValue(pd, out RectTransform playerRT)) {
            Destroy(playerRT.gameObject);
            playerIcons.Remove(pd);
        }
    }

    void UpdatePlayerPosition(HubPlayerData playerData, RectTransform playerIconRectTransform) {
        Transform playerTransform = playerData.playerTransform;
        Vector2 playerPos = new Vector2(playerTransform.position.x, playerTransform.position.z); // Creating 2D posotion of Player as we are creating map only
        float worldWidth = mapBottomRightWorldPos.x - mapTopLeftWorldPos.x;
        float worldHeight = mapTopLeftWorldPos.y - mapBottomRightWorldPos.y;
        float mapWidth = worldMapRectTransform.rect.width;
        float mapHeight = worldMapRectTransform.rect.height;

        if (worldWidth == 0 || worldHeight == 0) {
            return; // Avoid division by zero
        }

        // Calculating the world to map scale 
        float mapX = ((playerPos.x - mapTopLeftWorldPos.x) / worldWidth) * mapWidth;
        float mapY = ((playerPos.y - mapBottomRightWorldPos.y) / worldHeight) * mapHeight;

        // Adjusting for pivot
        Vector2 pivotOffset = new Vector2(worldMapRectTransform.pivot.x * mapWidth, worldMapRectTransform.pivot.y * mapHeight);
        Vector2 anchoredPosition = new Vector2(mapX, mapY) - pivotOffset;

        // Set position
        playerIconRectTransform.anchoredPosition = anchoredPosition;

        // Lock direction rotation
        float yRotation;
        // The local player's pin follows the camera's yaw rather than the body's.
        if (playerData.userName == AccountProfile.instance.UserData.userName) {
            yRotation = playerCamera.eulerAngles.y;
        } else {
            yRotation = playerData.playerTransform.eulerAngles.y;
        }
        // The pin is turned by 180 minus the yaw about Z, and the picture mask is counter-rotated
        // by the same amount so the portrait stays upright. Yaw 90 gives the pin 90 and the mask
        // -90.
        playerIconRectTransform.localRotation = Quaternion.Euler(0f, 0f, -yRotation + 180);
        playerIconRectTransform.Find("Player Icon/Profile Picture Mask").localRotation = Quaternion.Euler(0f, 0f, yRotation - 180);
    }

    /// <summary>
    /// Start passes true, which skips DeActivateUIControls. SetParent keeps the local values, and
    /// the minimap recentres once the local player is known.
    /// </summary>
    public void EnableMinimap(bool isStart = false) {
        isMinimapEnabled = true;
        if (!isStart) {
            LauncherManager.instance.DeActivateUIControls(true);
        }
        worldMapHolderRectTransform.SetParent(minimapMaskRectTransform, false);
        miniMapBackground.gameObject.SetActive(true);
        mapBackground.gameObject.SetActive(false);
        foreach (Image image in minimapHideImages) {
            image.enabled = false;
        }
        if (mainPlayerData != null) {
            CenterMinimapOnMainPlayer();
        }
    }

    public void DisableMinimap() {
        // While a launcher panel is open or a download runs, nothing changes.
        if (LauncherManager.instance.IsPanelActive || LauncherManager.instance.dab.isDownloading) {
            return;
        }
        isMinimapEnabled = false;
        worldMapHolderRectTransform.SetParent(worldMapRectTransform, false);
        // Zeroing undoes the offset left by minimap centring.
        worldMapHolderRectTransform.anchoredPosition = Vector2.zero;
        miniMapBackground.gameObject.SetActive(false);
        mapBackground.gameObject.SetActive(true);
        foreach (Image image in minimapHideImages) {
            image.enabled = true;
        }
        LauncherManager.instance.ActivateUIControls(true);
    }

    /// <summary>
    /// Uses the same linear mapping as UpdatePlayerPosition but with no pivot offset, and shifts
    /// the holder by half the map size minus the player's map point. A player at map point (100,
    /// 50) on a 400x200 map gives (100, 50).
    /// </summary>
    void CenterMinimapOnMainPlayer() {
        // Calculate the normalized position of the main player on the world map
        Vector2 mainPlayerPos = new Vector2(mainPlayerData.playerTransform.position.x, mainPlayerData.playerTransform.position.z);
        float worldWidth = mapBottomRightWorldPos.x - mapTopLeftWorldPos.x;
        float worldHeight = mapTopLeftWorldPos.y - mapBottomRightWorldPos.y;
        if (worldWidth == 0 || worldHeight == 0) {
            return;
        }

        float mapWidth = worldMapRectTransform.rect.width;
        float mapHeight = worldMapRectTransform.rect.height;

        float normalizedPlayerX = mainPlayerPos.x - mapTopLeftWorldPos.x;
        float normalizedPlayerZ = mainPlayerPos.y - mapBottomRightWorldPos.y;

        // Calculate the scale factors (world units to minimap pixels)
        float scaleX = mapWidth / worldWidth;
        float scaleY = mapHeight / worldHeight;

        // Convert the normalized player position to minimap coordinates
        float mapPlayerX = normalizedPlayerX * scaleX;
        float mapPlayerY = normalizedPlayerZ * scaleY;

        // Calculate the offset from the top-left corner of the minimap (0,0)
        Vector2 mapOffset = new Vector2(mapWidth / 2f, mapHeight / 2f);

        // Position the world map so that the player's position is at the center
        Vector2 newAnchoredPosition = mapOffset - new Vector2(mapPlayerX, mapPlayerY);

        // Apply the offset to the world map, ensuring the player position is centered in the minimap
        worldMapHolderRectTransform.anchoredPosition = newAnchoredPosition;
    }

    public void DisplayPlayerEnteredText(string username) {
        playerEnteredText.text = username + " ENTERED THE GAME";
        playerEnteredText.gameObject.SetActive(true);
        // A second call within 3 seconds starts another timer, and the first timer hides the newer
        // text early.
        StartCoroutine(HidePlayerEnteredText(3));
    }

    IEnumerator HidePlayerEnteredText(float time) {
        yield return new WaitForSeconds(time);
        playerEnteredText.gameObject.SetActive(false);
    }
}
