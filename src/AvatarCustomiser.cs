/*
 * Drives a character-creator scene. The avatar's metadata lives in a JObject, avatarData, and a
 * matching list of NFT traits lives in attributes. UI option callbacks update both, the camera
 * moves between anchor transforms, and the mint flow runs from here. Start makes the first
 * instance the shared instance, waits for the CharacterCustomization component to finish
 * initialising, then either seeds default metadata or loads the avatar flagged as default. Most
 * setters write a UI control's value into avatarData under a key taken by position from
 * metadataNames, so the order of that inspector list is part of the contract. MintAvatar mints
 * each apparel item in turn, captures and uploads a profile picture, saves the metadata locally,
 * asks the game server to create the avatar NFT, then refreshes inventory and restores the UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine.UI;
using System.Threading.Tasks;
using CC;

/// <summary>
/// Keeps one component per gender generator; SwapGender toggles between this object and the one in
/// oppositeGenderGenerator.
/// </summary>
public class AvatarCustomiser : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance whose Start runs; later instances destroy their own component and
    /// stop.
    /// </summary>
    public static AvatarCustomiser instance;

    /// <summary>
    /// Written verbatim into avatarData and the "gender" trait by SetGender.
    /// </summary>
    [SerializeField] private string currentGender;
   
    /// <summary>
    /// Source image for CapturePFP; it is made the active RenderTexture before its pixels are read.
    /// </summary>
    [SerializeField] private RenderTexture pfpRT;

    /// <summary>
    /// Metadata keys addressed by position throughout (for example 4 for gender, 31 for hair
    /// colour, 59 for background), so entries must not be reordered and the list needs at least 60
    /// entries; SetDefaultValues also adds every entry as a key set to "0".
    /// </summary>
    [SerializeField] private List<string> metadataNames;

    /// <summary>
    /// Trait list serialised into avatarData["attributes"] at mint time; UpdateAttribute builds it
    /// on first use if it is still null.
    /// </summary>
    [HideInInspector] public List<Attribute> attributes;

    /// <summary>
    /// Metadata keys chosen from by RandomizeUtilities; positions 0 to 4 are tied to that method's
    /// switch cases.
    /// </summary>
    [SerializeField] private List<string> usedUtilities;

    public MeshRenderer backgroundRenderer;
    /// <summary>
    /// Searched by material name in SetBackground and cycled by index in
    /// Increment/DecrementBackground; each material's name is also the value stored as the
    /// background.
    /// </summary>
    public List<Material> backgrounds;

    /// <summary>
    /// The other gender's generator, which must carry its own AvatarCustomiser; ToggleCameras and
    /// SwapGender reach into it.
    /// </summary>
    [SerializeField] private GameObject oppositeGenderGenerator;
    [SerializeField] private GameObject oppositeGenderAvatar;
    [SerializeField] private GameObject avatar;

    /// <summary>
    /// Index into camPositions; SetCamera and ToggleCameras both reparent cameraController to the
    /// matching anchor.
    /// </summary>
    public int currentCamPos;
    [SerializeField] private Transform cameraController;
    /// <summary>
    /// Anchor transforms for the camera; an entry named "Camera Turn Anim" is used through its
    /// first child rather than directly.
    /// </summary>
    [SerializeField] private List<Transform> camPositions;
    [SerializeField] private List<Transform> camPositions_Opposite;

    [SerializeField] TextMeshProUGUI mintingText;

    public CharacterCustomization cc;

    [SerializeField] Tab_Manager tabManager;

    /// <summary>
    /// Each tab is expected to have a child named "Button" with a Button component; the enable and
    /// disable helpers look it up by that name.
    /// </summary>
    public List<Transform> categoryTabs;

    // Mint Avatar/Save Changes
    public GameObject mintButton;
    public GameObject saveButton;

    /// <summary>
    /// Shown while minting to block input; it stays shown when a mint step fails, alongside the
    /// failure message.
    /// </summary>
    public GameObject uiHider;

    /// <summary>
    /// When true, every setter also raises the wardrobe's "apparel changed" notice; SetEditButton
    /// turns it on and BackButtonPress turns it off.
    /// </summary>
    public bool isEditingDefault;
    public bool currentlyEditing;

    /// <summary>
    /// Cleared by SetDefaultValues and set again at the end of Start once defaults or the stored
    /// default avatar have been applied.
    /// </summary>
    public bool defaultValuesAreSet;
    /// <summary>
    /// Becomes true one second after Start finishes; hair colour changes are ignored until then.
    /// </summary>
    private bool sceneLoaded;

    /// <summary>
    /// Position in backgrounds of the material currently on backgroundRenderer.
    /// </summary>
    public int backgroundIndex;
    /// <summary>
    /// Position in AvatarManager's hairColourDict of the current hair colour, wrapped at both ends.
    /// </summary>
    public int hairColourIndex;

    public GameObject skinTextureOptions;
    public GameObject fatnessOptions;
    public GameObject muscleOptions;
    public GameObject wrinkleOptions;
    public GameObject tattooOptions;
    public GameObject jawHeightOptions;
    public GameObject jawWidthOptions;
    public GameObject underbiteOptions;
    public GameObject chinSizeOptions;
    public GameObject chinWidthOptions;
    public GameObject chinHeightOptions;
    public GameObject eyeColourOptions;
    public GameObject eyeSizeOptions;
    public GameObject eyeHeightOptions;
    public GameObject eyeDepthOptions;
    public GameObject eyeNarrowOptions;
    public GameObject mouthSizeOptions;
    public GameObject mouthHeightOptions;
    public GameObject noseSizeOptions;
    public GameObject noseCurveOptions;
    public GameObject noseDepthOptions;
    public GameObject noseTipOptions;
    public GameObject eyebrowStyleOptions;
    public GameObject eyebrowHeightOptions;
    public GameObject hairStyleOptions;
    public GameObject facialHairOptions;
    public GameObject hairColourOptions;
    public GameObject upperClothingOptions;
    public GameObject lowerClothingOptions;
    public GameObject footwearOptions;
    public GameObject accessoryOptions;
    public GameObject backgroundUI;

    /// <summary>
    /// Indexed by the skin texture picker's navIndex in SetEthnicity, so its order must match the
    /// picker's options.
    /// </summary>
    public List<string> ethnicities;

    /// <summary>
    /// One NFT trait; the field names match the "trait_type" and "value" keys written by
    /// ConvertListToJsonArray.
    /// </summary>
    public class Attribute
    {
        public string trait_type;
        public string value;

        public Attribute(string traitType, string value)
        {
            this.trait_type = traitType;
            this.value = value;
        }
    }

    /// <summary>
    /// Working metadata for the avatar being edited or minted; apparel entries hold item names
    /// until minting replaces each one with what MintApparel returns.
    /// </summary>
    public JObject avatarData { get; set; }

    /// <summary>
    /// Fixed starting traits with zero utilities; GetDefaultAvatarData and SetDefaultValues both
    /// reset attributes to this list.
    /// </summary>
    void InitializeDefaultAttributes()
    {
        attributes = new List<Attribute>()
        {
            new Attribute("gender", "Male"),
            new Attribute("background", "Blue"),
            new Attribute("skin_type", "Skin Type 1"),
            new Attribute("hair_colour", "Black"),
            new Attribute("top", "Tracksuit - Top"),
            new Attribute("bottoms", "Tracksuit - Pants"),
            new Attribute("footwear", "Tracksuit - Shoes"),
            new Attribute("accessory", ""),
            new Attribute("xp_bonus", "0%"),
            new Attribute("rake_discount", "0%"),
            new Attribute("token_bonus", "0%"),
            new Attribute("skill_boost", "0%"),
            new Attribute("marketplace_discount", "0%")
        };
    }

    /// <summary>
    /// Rebuilds attributes from the inventory's current avatar. Each stored apparel value is turned
    /// into a table index by AvatarManager, then into a display name from ApparelDistributer's
    /// pools; a missing accessory is passed on as an empty string.
    /// </summary>
    public void InitializeAttributes()
    {
        avatarData = InventoryManager.Instance.CurrentAvatar.metadata;

        // Assigns CorrespondingApparelName

        string upperApparelName = FindCorrespondingApparel(0, AvatarManager.instance.FindCorrespondingUpperApparel(avatarData["upper_clothing"].ToString(), cc, false));
        string lowerApparelName = FindCorrespondingApparel(1, AvatarManager.instance.FindCorrespondingLowerApparel(avatarData["lower_clothing"].ToString(), cc, false));
        string footwearApparelName = FindCorrespondingApparel(2, AvatarManager.instance.FindCorrespondingFootwearApparel(avatarData["footwear"].ToString(), cc, false));
        // Accessory uses type 3, where a selection of 0 makes FindCorrespondingApparel return an
        // empty name.
        string accessoryName = FindCorrespondingApparel(3, AvatarManager.instance.FindCorrespondingAccessoryApparel(avatarData["accessory"]?.ToString() ?? "", cc, false));

        // Utility traits append a percent sign, so a yield_bonus of 3 becomes "3%"; xp_bonus is
        // read from yield_bonus and token_bonus from grind_bonus.
        attributes = new List<Attribute>()
        {
            new Attribute("gender", avatarData["gender"].ToString()),
            new Attribute("background", avatarData["background"].ToString()),
            new Attribute("skin_type", avatarData["skin_type"].ToString()),
            new Attribute("hair_colour", avatarData["hair_colour"].ToString()),
            new Attribute("top", upperApparelName),
            new Attribute("bottoms", lowerApparelName),
            new Attribute("footwear", footwearApparelName),
            new Attribute("accessory", accessoryName),
            new Attribute("xp_bonus", avatarData["yield_bonus"].ToString() + "%"),
            new Attribute("rake_discount", avatarData["rake_discount"].ToString() + "%"),
            new Attribute("token_bonus", avatarData["grind_bonus"].ToString() + "%"),
            new Attribute("skill_boost", avatarData["skill_boost"].ToString() + "%"),
            new Attribute("marketplace_discount", avatarData["marketplace_discount"].ToString() + "%")
        };
    }

    public void UpdateAttribute(string attributeName, string value)
    {
        // Lazy start: the first update before any explicit initialisation loads the current
        // avatar's metadata.
        if (attributes == null)
        {
            InitializeAttributes();
        }

        int index = 0;

        foreach (Attribute attrib in attributes)
        {
            if (attrib.trait_type == attributeName)
            {
                // Only the first trait with a matching name is changed; a name not in the list
                // leaves attributes untouched.
                attributes[index].value = value;

                break;
            }

            index++;
        }
    }

    void GetApparelName(int type, string uid)
    {

    }

    /// <summary>
    /// Builds the array stored as avatarData["attributes"]; the default list yields entries like
    /// {"trait_type":"gender","value":"Male"} in list order.
    /// </summary>
    public JArray ConvertListToJsonArray(List<Attribute> attributes)
    {
        JArray jsonArray = new JArray();

        foreach (Attribute attrib in attributes)
        {
            JObject jsonObject = new JObject
            {
                { "trait_type", attrib.trait_type },
                { "value", attrib.value }
            };

            jsonArray.Add(jsonObject);
        }

        return jsonArray;
    }

    /// <summary>
    /// Runs as a coroutine so it can wait for the CharacterCustomization component before touching
    /// any avatar state.
    /// </summary>
    IEnumerator Start()
    {
        // A second instance removes only this component and ends, leaving the first as instance.
        if (instance != null && instance != this)
        {
            Destroy(this);

            yield break;
        }
        else
        {
            instance = this;
        }

        // Local folders must exist before any profile picture or metadata file is written.
        CreateDirectories();

        // Apparel tables and hair setters on cc are used by the defaults, so they must be ready
        // first.
        yield return new WaitUntil(() => cc.initComplete);

        // With no default avatar on record, a fresh default is built and the editor opened;
        // otherwise the stored default's metadata is loaded.
        if (!AvatarManager.instance.DefaultAvatarExists())
        {
            SetDefaultValues();
        }
        else
        {
            GetDefaultAvatarData();
        }

        defaultValuesAreSet = true;

        // Hair colour buttons stay inert until this delayed call sets sceneLoaded.
        Invoke("SceneLoaded", 1f);
    }

    void SceneLoaded()
    {
        sceneLoaded = true;
    }

    /// <summary>
    /// Opens the editor tab with the mint camera and locks the category tabs. The mint button is
    /// hidden as soon as any owned avatar NFT has isdefault set to true, so only one default avatar
    /// can be minted from here.
    /// </summary>
    public void SetEditButton()
    {
        isEditingDefault = true;

        tabManager.switchTab(1);
        SetCamera(0);
        DisableTabs();

        mintButton.SetActive(true);
        saveButton.SetActive(false);

        foreach (AvatarDataNFT nft in InventoryManager.Instance.AllAvatarNFTs)
        {
            if ((bool)nft.metadata["isdefault"] == true)
            {
                mintButton.SetActive(false);

                break;
            }
        }
    }

    /// <summary>
    /// Makes sure both default folders exist under the persistent data path; CapturePFP and
    /// SaveAvatarData also create their own folders when needed.
    /// </summary>
    void CreateDirectories()
    {
        string pfpPath = Application.persistentDataPath + "/Default Avatar PFP/";

        if (!System.IO.Directory.Exists(pfpPath))
        {
            System.IO.Directory.CreateDirectory(pfpPath);
        }

        pfpPath = Application.persistentDataPath + "/Default Avatar Data/";

        if (!System.IO.Directory.Exists(pfpPath))
        {
            System.IO.Directory.CreateDirectory(pfpPath);
        }
    }

    /// <summary>
    /// Every avatar whose isdefault is true overwrites avatarData and refreshes the UI, so the last
    /// match in inventory order wins.
    /// </summary>
    public void GetDefaultAvatarData()
    {
        foreach (AvatarDataNFT nft in InventoryManager.Instance.AllAvatarNFTs)
        {
            if ((bool)nft.metadata["isdefault"] == true)
            {
                avatarData = nft.metadata;

                GetComponent<AvatarUIUpdater>().UpdateUI();
            }
        }

        // Traits are reset to the fixed defaults rather than rebuilt from the loaded metadata.
        InitializeDefaultAttributes();
    }

    /// <summary>
    /// Entry point for the UI button; starts the async mint without awaiting it.
    /// </summary>
    public void MintAvatar()
    {
        MintAvatarCO();
    }

    /// <summary>
    /// Runs the whole mint as one sequence. Each step updates mintingText, and a failure in any
    /// guarded step logs, shows a failure message and returns, so later steps never run on a
    /// partial result. The accessory is minted only when it is neither "" nor "0".
    /// </summary>
    private async void MintAvatarCO()
    {
        // Nothing happens when there is no metadata to mint.
        if (avatarData != null)
        {
            uiHider.SetActive(true);
            mintingText.transform.parent.gameObject.SetActive(true);
            GetComponent<WardrobeManager>().SetEditorButtonsActive(false);

            tabManager.switchTab(0);

            // Check if the apparels are already minted

            List<string> apparelNames = new List<string>();

            // The original item names are kept before minting overwrites these keys, so a later
            // re-mint can use the names rather than the returned values.
            apparelNames.Add(avatarData["upper_clothing"].ToString());
            apparelNames.Add(avatarData["lower_clothing"].ToString());
            apparelNames.Add(avatarData["footwear"].ToString());
            apparelNames.Add(avatarData["accessory"].ToString());

            mintingText.text = "MINTING: " + avatarData["upper_clothing"].ToString();

            try
            {
                // The value returned by MintApparel replaces the item name in avatarData; type 0
                // is upper, 1 lower, 2 footwear and 3 accessory, matching the apparel table
                // indices.
                avatarData["upper_clothing"] = await GetComponent<ApparelDistributer>().MintApparel(avatarData["upper_clothing"].ToString(), 0, true);
            }
            catch(Exception ex)
            {
                Debug.LogError($"Minting Error: {ex}");

                mintingText.text = "FAILED TO MINT APPAREL. PLEASE RESTART.";

                uiHider.SetActive(true);

                return; // Stop Minting
            }

            // A two-second pause separates each mint call from the next.
            await Task.Delay(2000);

            mintingText.text = "MINTING: " + avatarData["lower_clothing"].ToString();

            try
            {
                avatarData["lower_clothing"] = await GetComponent<ApparelDistributer>().MintApparel(avatarData["lower_clothing"].ToString(), 1, true);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Minting Error: {ex}");

                mintingText.text = "FAILED TO MINT APPAREL. PLEASE RESTART.";

                uiHider.SetActive(true);

                return; // Stop Minting
            }

            await Task.Delay(2000);

            mintingText.text = "MINTING: " + avatarData["footwear"].ToString();

            try
            {
                avatarData["footwear"] = await GetComponent<ApparelDistributer>().MintApparel(avatarData["footwear"].ToString(), 2, true);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Minting Error: {ex}");

                mintingText.text = "FAILED TO MINT APPAREL. PLEASE RESTART.";

                uiHider.SetActive(true);

                return; // Stop Minting
            }

            await Task.Delay(2000);

            // An accessory of "" or "0" means none is worn, so there is nothing to mint and no
            // pause.
            if (avatarData["accessory"].ToString() != "" && avatarData["accessory"].ToString() != "0")
            {
                mintingText.text = "MINTING: " + avatarData["accessory"].ToString();

                try
                {
                    avatarData["accessory"] = await GetComponent<ApparelDistributer>().MintApparel(avatarData["accessory"].ToString(), 3, true);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Minting Error: {ex}");

                    mintingText.text = "FAILED TO MINT APPAREL. PLEASE RESTART.";

                    uiHider.SetActive(true);

                    return; // Stop Minting
                }

                await Task.Delay(2000);
            }

            // Capture & Upload Avatar PFP to IPFS then Save data.

            mintingText.text = "CAPTURING " + avatarData["name"].ToString() + " PFP (This may take a while)";

            string pfpPath;

            // The result of CapturePFP is the string returned by the IPFS upload, stored below as
            // image_url.
            try
            {
                pfpPath = await CapturePFP();
            }
            catch (Exception ex)
            {
                Debug.LogError($"Minting Error: {ex}");

                mintingText.text = "FAILED TO CAPTURE & UPLOAD AVATAR PFP. PLEASE RESTART.";

                uiHider.SetActive(true);

                return; // Stop Minting
            }

            avatarData["image_url"] = pfpPath;

            // Writes the metadata, now including image_url, to a local text file before the server
            // call.
            SaveAvatarData(pfpPath);

            await Task.Delay(2000);

            // Mint Avatar

            mintingText.text = "MINTING: " + avatarData["name"].ToString() + " (This may take a while)";

            // Traits are serialised last so they reflect any changes made while editing.
            avatarData["attributes"] = ConvertListToJsonArray(attributes);

            Debug.LogError(avatarData.ToString(Newtonsoft.Json.Formatting.None));

            // The name sent to the server carries a " (TEST)" suffix; avatarData keeps the plain
            // name.
            string avatarName = avatarData["name"].ToString() + " (TEST)";
            string description = avatarData["description"].ToString();
            string pixelLayerJsonString = avatarData.ToString(Newtonsoft.Json.Formatting.None);
            string isDefault = avatarData["isdefault"].ToString();

            string walletAddress = null;

            // A wallet address is fetched and passed only when BlockchainApi's account-handling
            // flag is off; otherwise null is sent.
            if (!BlockchainApi.instance.handleThirdWebAccounts)
            {
                walletAddress = BlockchainApi.instance.GetWalletAddress();
            }

            try
            {
                // The whole avatarData object is sent as metadata, along with the name,
                // description and isdefault string read above.
                await GameServerIntegrate.CreateAvatarNFT(avatarName, description, avatarData, isDefault, walletAddress);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Minting Error: {ex}");

                mintingText.text = "FAILED TO MINT AVATAR NFT. PLEASE RESTART.";

                uiHider.SetActive(true);

                return; // Stop Minting
            }

            mintingText.text = "REFRESHING NFTS (This may take a while)";

            // Inventory is reloaded so the new avatar appears; the default apparel check then runs
            // against the refreshed lists and may re-mint items and refresh again.
            await AccountProfile.instance.GetNftCollections();

            // Stops multiple mint turn off
            await CheckIfDefaultApparelMinted(apparelNames);

            await Task.Delay(2000);

            mintingText.text = "SUCCESSFULLY MINTED: " + avatarData["name"].ToString();

            GetComponent<WardrobeManager>().SetCategory(4);
            // The last avatar in the refreshed list is selected in both the inventory and the
            // wardrobe.
            InventoryManager.Instance.SelectItem(NFTTypes.Avatar, InventoryManager.Instance.AllAvatarNFTs.Count - 1);
            GetComponent<WardrobeManager>().SelectedItem(NFTTypes.Avatar, InventoryManager.Instance.AllAvatarNFTs.Count - 1, false);

            await Task.Delay(3000);

            EnableTabs();
            SetCamera(1);

            // The UI is restored only after the final three-second pause, once the avatar has been
            // selected.
            uiHider.SetActive(false);
            mintingText.transform.parent.gameObject.SetActive(false); 
            GetComponent<WardrobeManager>().backButton.SetActive(true);
            GetComponent<WardrobeManager>().HighlightSelected();
            GetComponent<WardrobeManager>().HideApparelChangedNoti();

            SettingsSetter.instance.HardSetPFP(false);
        }
    }

    /// <summary>
    /// Checks that the refreshed inventory holds a default upper, lower and footwear item. Any kind
    /// with none flagged is minted again from the saved original names, then inventory is refreshed
    /// once more. Returns true when nothing needed re-minting; the accessory is not checked.
    /// </summary>
    async Task<bool> CheckIfDefaultApparelMinted(List<string> apparelNames)
    {
        bool upperActive = false;
        bool lowerActive = false;
        bool footwearActive = false;

        // A single flagged item of a kind is enough to count that kind as present.
        foreach(AppUpperDataNFT nft in InventoryManager.Instance.AllAppUpperNFTs)
        {
            if ((bool)nft.metadata["isdefault"] == true)
            {
                upperActive = true;
            }
        }

        foreach (AppLowerDataNFT nft in InventoryManager.Instance.AllAppLowerNFTs)
        {
            if ((bool)nft.metadata["isdefault"] == true)
            {
                lowerActive = true;
            }
        }

        foreach (FootwearDataNFT nft in InventoryManager.Instance.AllFootwearNFTs)
        {
            if ((bool)nft.metadata["isdefault"] == true)
            {
                footwearActive = true;
            }
        }

        // apparelNames is indexed 0 upper, 1 lower, 2 footwear, the order MintAvatarCO added them
        // in.
        if (!upperActive)
        {
            mintingText.text = "RE-MINTING: " + apparelNames[0].ToString() + " (This may take a while)";

            avatarData["upper_clothing"] = await GetComponent<ApparelDistributer>().MintApparel(apparelNames[0].ToString(), 0, true);

            await Task.Delay(2000);
        }

        if (!lowerActive)
        {
            mintingText.text = "RE-MINTING: " + apparelNames[1].ToString() + " (This may take a while)";

            avatarData["lower_clothing"] = await GetComponent<ApparelDistributer>().MintApparel(apparelNames[1].ToString(), 1, true);

            await Task.Delay(2000);
        }

        if (!footwearActive)
        {
            mintingText.text = "RE-MINTING: " + apparelNames[2].ToString() + " (This may take a while)";

            avatarData["footwear"] = await GetComponent<ApparelDistributer>().MintApparel(apparelNames[2].ToString(), 2, true);

            await Task.Delay(2000);
        }

        // One refresh covers however many kinds were re-minted.
        if (!upperActive || !lowerActive || !footwearActive)
        {
            mintingText.text = "REFRESHING NFTS... (This may take a while)";

            await AccountProfile.instance.GetNftCollections();

            mintingText.text = "SUCCESSFULLY RE-MINTED NFTs";

            await Task.Delay(2000);

            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Renders the PFP camera into pfpRT, saves the frame as a local PNG named after the avatar,
    /// then uploads the same texture and returns the upload's result.
    /// </summary>
    public async Task<string> CapturePFP()
    {
        // The PFP camera is the first grandchild of cameraController, switched on only for this
        // capture.
        ActivatePFPCam();

        // Waits a quarter second after switching the camera on so it can render into pfpRT before
        // the pixels are read.
        await Task.Delay(250);

        // The destination texture is always 4096 by 4096 with no alpha and no mipmaps; only the
        // area the size of pfpRT is filled by ReadPixels.
        Texture2D dynamicTextureAsTexture2D = new Texture2D(4096, 4096, TextureFormat.RGB24, false);

        // ReadPixels copies from whichever RenderTexture is active, so pfpRT must be made active
        // first.
        RenderTexture.active = pfpRT;

        dynamicTextureAsTexture2D.ReadPixels(new Rect(0, 0, pfpRT.width, pfpRT.height), 0, 0);
        dynamicTextureAsTexture2D.Apply();
        byte[] bytes = dynamicTextureAsTexture2D.EncodeToPNG();

        string path;

        // Names containing "Default" go to the default PFP folder; all others go to "Avatar PFPs".
        if (avatarData["name"].ToString().Contains("Default"))
        {
            path = Application.persistentDataPath + "/Default Avatar PFP/";
        }
        else
        {
            path = Application.persistentDataPath + "/Avatar PFPs/";
        }

        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        // The file name is the avatar name plus ".png", so an avatar with the same name overwrites
        // the earlier image.
        System.IO.File.WriteAllBytes(path + avatarData["name"] + ".png", bytes);

        DeactivatePFPCam();

        // The texture in memory is uploaded, not the file just written.
        return await UploadToIPFS(dynamicTextureAsTexture2D);
    }

    async Task<string> UploadToIPFS(Texture2D image)
    {
        return await GameServerIntegrate.UploadToIPFS(image);
    }

    /// <summary>
    /// Writes avatarData as indented JSON to "&lt;name&gt;.txt" in the default data folder,
    /// whatever the avatar's name.
    /// </summary>
    public void SaveAvatarData(string url)
    {
        // Save Avatar Data as txt file on local save

        string path = Application.persistentDataPath + "/Default Avatar Data/";

        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        System.IO.File.WriteAllText(path + avatarData["name"] + ".txt", avatarData.ToString()); 
    }

    /// <summary>
    /// A random GUID string in the default hyphenated 36-character form, used as the avatar's
    /// unique id.
    /// </summary>
    string GenerateUID()
    {
        return Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Inside the avatar editor, backing out returns to the main tab when a default avatar exists,
    /// or leaves for the Home scene when there is none to fall back to. Outside the editor it exits
    /// via the scene object named "QuitGameManager".
    /// </summary>
    public void BackButtonPress()
    {
        // The editor is recognised by the active state of the child "AvatarEditorMenu" under the
        // tab parent.
        if(tabManager.TabParent.transform.Find("AvatarEditorMenu").gameObject.activeSelf == true)
        {
            if (AvatarManager.instance.DefaultAvatarExists())
            {
                tabManager.switchTab(0);
                SetCamera(1);
                EnableTabs();

                GetComponent<WardrobeManager>().HideApparelChangedNoti();

                isEditingDefault = false;
            }
            else
            {
                StartCoroutine(LoadingPanel.instance.OpenScene("Home"));
            }
        }
        else
        {
            GameObject.Find("QuitGameManager").GetComponent<QuitGameManager>().ExitToMenu();
        }
    }

    /// <summary>
    /// Loads the hub scene through the loading panel's coroutine.
    /// </summary>
    void LoadHub()
    {
        StartCoroutine(LoadingPanel.instance.OpenScene("MetaverseHubBuilding"));
    }

    /// <summary>
    /// Cycles to the next camera anchor and wraps around; with three anchors the index goes 0, 1,
    /// 2, 0.
    /// </summary>
    public void ToggleCameras()
    {
        if (currentCamPos < camPositions.Count - 1)
        {
            currentCamPos += 1;
        }
        else
        {
            currentCamPos = 0;
        }

        // Copies the index to the other gender's component so a gender swap keeps the same view.
        oppositeGenderGenerator.GetComponent<AvatarCustomiser>().currentCamPos = currentCamPos;

        // For the animated anchor the camera is parented to its first child so it follows the
        // animation.
        if (camPositions[currentCamPos].name == "Camera Turn Anim")
        {
            cameraController.SetParent(camPositions[currentCamPos].GetChild(0));
        }
        else
        {
            cameraController.SetParent(camPositions[currentCamPos]);
        }

        // Zeroing the local pose after reparenting puts the camera exactly on the anchor.
        cameraController.localPosition = Vector3.zero;
        cameraController.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Jumps straight to an anchor with no wrapping, so the index must be within camPositions; 0 is
    /// used while editing or minting and 1 afterwards.
    /// </summary>
    public void SetCamera(int camera)
    {
        currentCamPos = camera;

        if (camPositions[currentCamPos].name == "Camera Turn Anim")
        {
            cameraController.SetParent(camPositions[currentCamPos].GetChild(0));
        }
        else
        {
            cameraController.SetParent(camPositions[currentCamPos]);
        }

        // Both branches currently reset to the anchor's origin.
        if (camera == 0)
        {
            // Mint/Edit Camera

            cameraController.localPosition = Vector3.zero;
            cameraController.localEulerAngles = Vector3.zero;
        }
        else
        {
            // Usable Camera

            cameraController.localPosition = Vector3.zero;
            cameraController.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Assumes cameraController's first child has its own first child, which holds the PFP camera.
    /// </summary>
    void ActivatePFPCam()
    {
        cameraController.GetChild(0).GetChild(0).gameObject.SetActive(true);
    }

    void DeactivatePFPCam()
    {
        cameraController.GetChild(0).GetChild(0).gameObject.SetActive(false);
    }

    // Gender

    public void SwapGender()
    {
        // Hides this generator and its avatar, shows the other gender's pair, then has the other
        // generator open its editor tab.
        gameObject.SetActive(false);
        avatar.gameObject.SetActive(false);

        oppositeGenderGenerator.gameObject.SetActive(true);
        oppositeGenderAvatar.gameObject.SetActive(true);

        SetCamera(currentCamPos);

        // The switch goes through the other component's own tab manager.
        oppositeGenderGenerator.GetComponent<AvatarCustomiser>().tabManager.switchTab(1);
    }

    /// <summary>
    /// Builds a fresh default avatar; does nothing when metadata already exists, so it never
    /// overwrites loaded or edited data.
    /// </summary>
    public void SetDefaultValues()
    {
        if(avatarData != null)
        {
            return;
        }

        defaultValuesAreSet = false;

        // Every metadata key starts as "0", which the clothing and colour defaults below treat as
        // "not set".
        avatarData = new JObject();

        foreach (string name in metadataNames)
        {
            avatarData.Add(name, "0");
        }

        InitializeDefaultAttributes();

        avatarData["eyebrow_style"] = "1"; // EyeBrow does not set anything so here to fix

        avatarData["type"] = "Common";
        avatarData["background"] = "Blue";

        // Required fields, gender and ethnicity are written before clothing and colours; the
        // setters for gender and ethnicity also update attributes.
        SetRequiredMetadata();
        SetGender();
        SetEthnicity();

        SetDefaultClothing();
        SetDefaultColours();

        // The editor opens on tab 1 with the mint camera and all category tabs locked.
        tabManager.switchTab(1);
        SetCamera(0);
        DisableTabs();

        GetComponent<AvatarUIUpdater>().UpdateUI();
    }

    /// <summary>
    /// Makes every category tab button non-interactive; EnableTabs reverses it.
    /// </summary>
    public void DisableTabs()
    {
        foreach(Transform tab in categoryTabs)
        {
            tab.Find("Button").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Locks only the tab at tabIndex; an out-of-range index changes nothing.
    /// </summary>
    public void DisableSpecificTab(int tabIndex)
    {
        int index = 0;

        foreach (Transform tab in categoryTabs)
        {
            if(index == tabIndex)
            {
                tab.Find("Button").GetComponent<Button>().interactable = false;
            }

            index++;
        }
    }

    public void EnableTabs()
    {
        foreach (Transform tab in categoryTabs)
        {
            tab.Find("Button").GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// An unset ("0") slot gets item 1 of its apparel table, the same lower bound the clothing
    /// randomisers use when they skip index 0.
    /// </summary>
    void SetDefaultClothing()
    {
        if (avatarData["upper_clothing"].ToString() == "0")
        {
            avatarData["upper_clothing"] = cc.ApparelTables[0].Items[1].Name;
        }

        if (avatarData["lower_clothing"].ToString() == "0")
        {
            avatarData["lower_clothing"] = cc.ApparelTables[1].Items[1].Name;
        }

        if (avatarData["footwear"].ToString() == "0")
        {
            avatarData["footwear"] = cc.ApparelTables[2].Items[1].Name;
        }
    }

    /// <summary>
    /// Only values still at "0" are replaced, so colours already set are kept.
    /// </summary>
    void SetDefaultColours()
    {
        if (avatarData["hair_colour"].ToString() == "0")
        {
            avatarData["hair_colour"] = "Black";
        }

        if (avatarData["eye_colour"].ToString() == "0")
        {
            avatarData["eye_colour"] = "805740FF";
        }
    }

    /// <summary>
    /// Fills the identity fields by list position: 0 to 3 name, description, type and price, 55 a
    /// new GUID and 56 the isdefault flag as a boolean.
    /// </summary>
    void SetRequiredMetadata()
    {
        string name = "Default Avatar";
        string description = "Versus-X Default Avatar";
        string avatarType = "Common"; 
        string avatarPrice = "0";

        string uid = GenerateUID();
        bool isDefault = true;

        avatarData[metadataNames[0]] = name;
        avatarData[metadataNames[1]] = description;
        avatarData[metadataNames[2]] = avatarType;
        avatarData[metadataNames[3]] = avatarPrice;

        // isdefault is stored as a real boolean, which the (bool) casts over NFT metadata
        // elsewhere read back.
        avatarData[metadataNames[55]] = uid;
        avatarData[metadataNames[56]] = isDefault;
    }

    /// <summary>
    /// JObject.Add throws when a key already exists, so this can only run on metadata that lacks
    /// keys 36 to 47.
    /// </summary>
    void SetUtilities()
    {
        avatarData.Add(metadataNames[36], 0);
        avatarData.Add(metadataNames[37], 0);
        avatarData.Add(metadataNames[38], 0);
        avatarData.Add(metadataNames[39], 0);
        avatarData.Add(metadataNames[40], 0);
        avatarData.Add(metadataNames[41], 0);
        avatarData.Add(metadataNames[42], 0);
        avatarData.Add(metadataNames[43], 0);
        avatarData.Add(metadataNames[44], 0);
        avatarData.Add(metadataNames[45], 0);
        avatarData.Add(metadataNames[46], 0);
        avatarData.Add(metadataNames[47], 0);
    }

    /// <summary>
    /// Gives one randomly chosen utility a random value.
    /// </summary>
    void RandomizeUtilities()
    {
        int index = UnityEngine.Random.Range(0, usedUtilities.Count);

        int utilityValue = 0;

        // Random.Range with integers excludes the upper bound, so case 0 gives 3 to 6, cases 1 to
        // 3 give 1 to 5 and case 4 gives 5 to 20; any index above 4 keeps 0.
        switch (index)
        {
            case 0:
                // Rake Discount

                utilityValue = UnityEngine.Random.Range(3, 0 + 7);

                break;
            case 1:
                // Grind Bonus

                utilityValue = UnityEngine.Random.Range(1, 0 + 6);

                break;
            case 2:
                // Yield Boost

                utilityValue = UnityEngine.Random.Range(1, 0 + 6);

                break;
            case 3:
                // Skill Boost

                utilityValue = UnityEngine.Random.Range(1, 0 + 6);

                break;
            case 4:
                // Marketplace Discount

                utilityValue = UnityEngine.Random.Range(5, 0 + 21);

                break;
        }

        // The key written is the chosen usedUtilities entry, so that list's order decides which
        // key each range applies to.
        avatarData[usedUtilities[index]] = utilityValue;
    }

    /// <summary>
    /// Finds a material by name and shows it; with materials named Blue and Red, "Red" gives index
    /// 1.
    /// </summary>
    public void SetBackground(string background)
    {
        int index = 0;

        foreach (Material backgroundM in backgrounds)
        {
            if (backgroundM.name == background)
            {
                break;
            }

            index++;
        }

        // If no material name matches, the index ends up equal to backgrounds.Count.
        backgroundIndex = index;

        backgroundRenderer.material = backgrounds[backgroundIndex];
    }

    /// <summary>
    /// Steps to the next background with wraparound, then updates the renderer, the on-screen
    /// label, the metadata and the matching trait.
    /// </summary>
    public void IncrementBackground()
    {
        backgroundIndex++;

        if (backgroundIndex > backgrounds.Count - 1)
        {
            backgroundIndex = 0;
        }

        backgroundRenderer.material = backgrounds[backgroundIndex];

        backgroundUI.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = backgrounds[backgroundIndex].name;

        // Key 59 is used for both metadata and attributes, so that metadataNames entry must equal
        // the "background" trait name for UpdateAttribute to change anything.
        avatarData[metadataNames[59]] = backgrounds[backgroundIndex].name;

        UpdateAttribute(metadataNames[59], backgrounds[backgroundIndex].name);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// Mirror of IncrementBackground; stepping below 0 wraps to the last material.
    /// </summary>
    public void DecrementBackground()
    {
        backgroundIndex--;

        if (backgroundIndex < 0)
        {
            backgroundIndex = backgrounds.Count - 1;
        }

        backgroundRenderer.material = backgrounds[backgroundIndex];

        backgroundUI.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = backgrounds[backgroundIndex].name;

        avatarData[metadataNames[59]] = backgrounds[backgroundIndex].name;

        UpdateAttribute(metadataNames[59], backgrounds[backgroundIndex].name);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// Writes the inspector-set gender to metadata key 4 and to the trait of the same name.
    /// </summary>
    void SetGender()
    {
        avatarData[metadataNames[4]] = currentGender;

        UpdateAttribute(metadataNames[4], currentGender);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// The skin texture picker's current navIndex selects the ethnicity string stored under key 5.
    /// </summary>
    public void SetEthnicity()
    {
        Option_Picker ethnicityOption = skinTextureOptions.GetComponent<Option_Picker>();

        avatarData[metadataNames[5]] = ethnicities[ethnicityOption.navIndex];

        UpdateAttribute(metadataNames[5], ethnicities[ethnicityOption.navIndex]);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// Slider setters share one pattern: raise the change notice when editing the default, then
    /// store the slider's float under a fixed metadataNames position, here 8.
    /// </summary>
    public void SetWrinkles()
    {
        Option_Slider option = wrinkleOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        // Stored as a number, replacing the "0" string seeded by SetDefaultValues.
        avatarData[metadataNames[8]] = option.Property.floatValue;
    }

    public void SetMuscle()
    {
        Option_Slider option = muscleOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[7]] = option.Property.floatValue;
    }

    public void SetJawHeight()
    {
        Option_Slider option = jawHeightOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[10]] = option.Property.floatValue;
    }

    public void SetJawWidth()
    {
        Option_Slider option = jawWidthOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[11]] = option.Property.floatValue;
    }
    public void SetUnderbite()
    {
        Option_Slider option = underbiteOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[12]] = option.Property.floatValue;
    }     

    public void SetChinSize()
    {
        Option_Slider option = chinSizeOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[13]] = option.Property.floatValue;
    }

    public void SetChinHeight()
    {
        Option_Slider option = chinHeightOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[14]] = option.Property.floatValue;
    }

    public void SetChinWidth()
    {
        Option_Slider option = chinWidthOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[15]] = option.Property.floatValue;
    }

    /// <summary>
    /// Eye colour is stored as the colour picker's string value rather than a float.
    /// </summary>
    public void SetEyeColour()
    {
        Option_Color_Picker option = eyeColourOptions.GetComponent<Option_Color_Picker>();

        if (isEditingDefault)
        {
            if (isEditingDefault)
            {
                GetComponent<WardrobeManager>().ShowApparelChangedNoti();
            }
        }

        avatarData[metadataNames[16]] = option.Property.stringValue;
    }

    public void SetEyeSize()
    {
        Option_Slider option = eyeSizeOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            if (isEditingDefault)
            {
                GetComponent<WardrobeManager>().ShowApparelChangedNoti();
            }
        }

        avatarData[metadataNames[17]] = option.Property.floatValue;
    }

    public void SetEyeHeight()
    {
        Option_Slider option = eyeHeightOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[18]] = option.Property.floatValue;
    }

    public void SetEyeDepth()
    {
        Option_Slider option = eyeDepthOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[19]] = option.Property.floatValue;
    }

    public void SetEyeNarrow()
    {
        Option_Slider option = eyeNarrowOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[20]] = option.Property.floatValue;
    }

    public void SetMouthSize()
    {
        Option_Slider option = mouthSizeOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[21]] = option.Property.floatValue;
    }

    public void SetMouthHeight()
    {
        Option_Slider option = mouthHeightOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[22]] = option.Property.floatValue;
    }

    public void SetNoseSize()
    {
        Option_Slider option = noseSizeOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[23]] = option.Property.floatValue;
    }

    public void SetNoseCurve()
    {
        Option_Slider option = noseCurveOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[24]] = option.Property.floatValue;
    }

    public void SetNoseDepth()
    {
        Option_Slider option = noseDepthOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[25]] = option.Property.floatValue;
    }

    public void SetNoseTip()
    {
        Option_Slider option = noseTipOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[26]] = option.Property.floatValue;
    }

    /// <summary>
    /// Picker setters store the picker's navIndex as an integer; eyebrow style uses key 27.
    /// </summary>
    public void SetEyebrowStyle()
    {
        Option_Picker option = eyebrowStyleOptions.GetComponent<Option_Picker>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[27]] = option.navIndex;
    }

    public void SetEyebrowHeight()
    {
        Option_Slider option = eyebrowHeightOptions.GetComponent<Option_Slider>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[28]] = option.Property.floatValue;
    }

    /// <summary>
    /// Hair style index goes under key 29.
    /// </summary>
    public void SetHairStyle()
    {
        Option_Picker option = hairStyleOptions.GetComponent<Option_Picker>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[29]] = option.navIndex;
    }

    /// <summary>
    /// Facial hair index goes under key 30.
    /// </summary>
    public void SetFacialHair()
    {
        Option_Picker option = facialHairOptions.GetComponent<Option_Picker>();

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }

        avatarData[metadataNames[30]] = option.navIndex;
    }      

    /// <summary>
    /// Moves to the next hair colour in AvatarManager's dictionary, applies it to the character and
    /// records it; calls before sceneLoaded is set are ignored.
    /// </summary>
    public void IncrementHairColour()
    {
        if (sceneLoaded == false)
        {
            return;
        }

        hairColourIndex++;

        // Wraps to the first entry after the last one.
        if (hairColourIndex > AvatarManager.instance.hairColourDict.Count - 1)
        {
            hairColourIndex = 0;
        }

        Option_Color_Picker option = hairColourOptions.GetComponent<Option_Color_Picker>();

        // The dictionary key is the colour name shown and stored; the value is a hex string
        // without "#".
        string hairColourTextIndex = AvatarManager.instance.hairColourDict.ElementAt(hairColourIndex).Key;
        string hexString = AvatarManager.instance.hairColourDict.ElementAt(hairColourIndex).Value;

        // A "#" is added because ColorUtility expects HTML-style colour strings.
        ColorUtility.TryParseHtmlString("#" + hexString, out Color color);

        hairColourOptions.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = hairColourTextIndex;

        // The hex goes into the picker's property, which is then passed to each setHairColor call.
        option.Property.stringValue = hexString;

        // The same colour is applied to slots 0, 1 and 2.
        cc.setHairColor(option.Property, color, 0, true);
        cc.setHairColor(option.Property, color, 1, true);
        cc.setHairColor(option.Property, color, 2, true);

        // Metadata and the trait get the colour name, not its hex value.
        avatarData[metadataNames[31]] = hairColourTextIndex;

        UpdateAttribute(metadataNames[31], hairColourTextIndex);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// Mirror of IncrementHairColour; stepping below 0 wraps to the last dictionary entry.
    /// </summary>
    public void DeccrementHairColour()
    {
        if (sceneLoaded == false)
        {
            return;
        }

        hairColourIndex--;

        if(hairColourIndex < 0)
        {
            hairColourIndex = AvatarManager.instance.hairColourDict.Count - 1;
        }

        Option_Color_Picker option = hairColourOptions.GetComponent<Option_Color_Picker>();

        string hairColourTextIndex = AvatarManager.instance.hairColourDict.ElementAt(hairColourIndex).Key;
        string hexString = AvatarManager.instance.hairColourDict.ElementAt(hairColourIndex).Value;

        ColorUtility.TryParseHtmlString("#" + hexString, out Color color);

        hairColourOptions.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = hairColourTextIndex;

        option.Property.stringValue = hexString;

        cc.setHairColor(option.Property, color, 0, true);
        cc.setHairColor(option.Property, color, 1, true);
        cc.setHairColor(option.Property, color, 2, true);

        avatarData[metadataNames[31]] = hairColourTextIndex;

        UpdateAttribute(metadataNames[31], hairColourTextIndex);

        if (isEditingDefault)
        {
            GetComponent<WardrobeManager>().ShowApparelChangedNoti();
        }
    }

    /// <summary>
    /// Picks a random upper clothing item from index 1 up to the table's last item and applies it;
    /// Add requires that key 32 is not already present.
    /// </summary>
    void RandomizeUpperClothing()
    {
        int value = UnityEngine.Random.Range(1, cc.ApparelTables[0].Items.Count);

        cc.setApparel(value, 0);

        avatarData.Add(metadataNames[32], value);
    }    

    void RandomizeLowerClothing()
    {
        int value = UnityEngine.Random.Range(1, cc.ApparelTables[1].Items.Count);

        cc.setApparel(value, 1);

        avatarData.Add(metadataNames[33], value);
    }

    void RandomizeFootwear()
    {
        int value = UnityEngine.Random.Range(1, cc.ApparelTables[2].Items.Count);

        cc.setApparel(value, 2);

        avatarData.Add(metadataNames[34], value);
    }

    /// <summary>
    /// Accessories start at 0, so a random pick can give no accessory.
    /// </summary>
    void RandomizeAccessory()
    {
        int value = UnityEngine.Random.Range(0, cc.ApparelTables[3].Items.Count);

        cc.setApparel(value, 3);

        avatarData.Add(metadataNames[35], value);
    }

    /// <summary>
    /// Maps an apparel type and table index to the display name in ApparelDistributer's pools.
    /// </summary>
    public string FindCorrespondingApparel(int apparelType, int selection)
    {
        // Accessory index 0 stands for none and yields an empty name instead of a pool lookup.
        if(apparelType == 3 && selection == 0)
        {
            return "";
        }

        // apparelType picks the pool and selection the item within it, so both must be in range.
        return GetComponent<ApparelDistributer>().apparelPools[apparelType].Items[selection].Name;
    }
}
