/*
 * Builds random avatars in a Unity scene and mints them. GenerateSingleAvatar creates a fresh
 * JObject of metadata and applies each random choice to the character through cc. MintAvatar then
 * mints the clothing items, captures and uploads a profile image, mints the avatar and saves its
 * JSON to disk. Two instances, one per gender, point at each other through oppositeGenderGenerator
 * and keep camera index, toggle lock and minted counts in step, and SwapGender hands control
 * between them. Counts and the next avatar number come from the saved JSON files, so they carry
 * over between runs.
 */
using CC;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class AvatarGenerator : MonoBehaviour
{
    [SerializeField] private int generationLimit;
    /// <summary>
    /// Written into the metadata as the gender value by SetGender, so each of the two instances
    /// carries its own gender string.
    /// </summary>
    [SerializeField] private string currentGender;

    /// <summary>
    /// Source that CapturePFP reads pixels from; its size sets the read rectangle, so it must fit
    /// inside the 4096 by 4096 target texture.
    /// </summary>
    [SerializeField] private RenderTexture pfpRT;

    /// <summary>
    /// Key names for avatarData, addressed by fixed index. The code uses indices 0 through 59, so
    /// the list needs at least 60 entries. Some keys are also read by literal name ("name",
    /// "gender", "facial_hair_style", "upper_clothing" and others), so those entries must match
    /// those spellings.
    /// </summary>
    [SerializeField] private List<string> metadataNames;
    /// <summary>
    /// Key names of the utilities RandomizeUtilities may pick from; list position selects the value
    /// range in its switch.
    /// </summary>
    [SerializeField] private List<string> usedUtilities;

    /// <summary>
    /// Renderer whose material RandomizeBackground swaps for a random entry of backgrounds; that
    /// entry's name is stored in the metadata.
    /// </summary>
    [SerializeField] private MeshRenderer backgroundRenderer;
    [SerializeField] private List<Material> backgrounds;

    /// <summary>
    /// Rebuilt from the saved files by GetAvatarsGenerated and incremented by
    /// UpdateAvatarsGenerated after each save.
    /// </summary>
    [SerializeField] private int avatarsGenerated;
    [SerializeField] private int malesGenerated;
    [SerializeField] private int femalesGenerated;

    [SerializeField] private TextMeshProUGUI avatarsGeneratedText;
    [SerializeField] private TextMeshProUGUI malesGeneratedText;
    [SerializeField] private TextMeshProUGUI femalesGeneratedText;

    [SerializeField] private GameObject UI_Object;
    [SerializeField] private GameObject loadingText;
    /// <summary>
    /// Gate for the T key. Init sets it once startup finishes, and ToggleUI clears it for half a
    /// second on both instances.
    /// </summary>
    public bool canToggleUI;

    [SerializeField] private GameObject buttons;

    [SerializeField] private GameObject buttons_opposite;

    /// <summary>
    /// The other gender's generator. Methods reach its AvatarGenerator component to copy the camera
    /// index and toggle lock and to refresh its counts.
    /// </summary>
    [SerializeField] private GameObject oppositeGenderGenerator;
    [SerializeField] private GameObject oppositeGenderAvatar;
    [SerializeField] private GameObject avatar;

    /// <summary>
    /// Index into camPositions; ToggleCameras cycles it and copies it to the other generator.
    /// </summary>
    [SerializeField] private int currentCamPos;

    [SerializeField] private Transform cameraController;
    /// <summary>
    /// Ordered camera anchors. Index 0 is the view used when capturing the profile image during
    /// minting.
    /// </summary>
    [SerializeField] private List<Transform> camPositions;

    [SerializeField] private List<Transform> camPositions_Opposite;

    /// <summary>
    /// Metadata for the avatar on screen. It stays null until the first generation, which
    /// MintAvatarCO checks, and each generation replaces it with a new object.
    /// </summary>
    public JObject avatarData { get; private set; }

    /// <summary>
    /// Number used in the next avatar's name, set to the saved-file count plus one. For example, 4
    /// files gives 5.
    /// </summary>
    [SerializeField] public int currentAvatarIndex;
    [SerializeField] private TextMeshProUGUI currentAvatarIndexText;

    [SerializeField] private TextMeshProUGUI mintingText;

    /// <summary>
    /// Shown together with the capture camera by ActivatePFPCam and hidden again by
    /// DeactivatePFPCam.
    /// </summary>
    [SerializeField] private GameObject pfpTexture;

    /// <summary>
    /// Character whose textures, blendshapes, hair and apparel every Randomize method writes to.
    /// </summary>
    public CharacterCustomization cc;

    /// <summary>
    /// Labels stored for skin choices, indexed the same way as the skin texture option lists, so it
    /// must be at least as long as them.
    /// </summary>
    [SerializeField] private List<string> ethnicities;

    #region Avatar OWN References
   
    /// <summary>
    /// Each object below carries Option_Slider, Option_Picker or Option_Color_Picker components
    /// whose Property and option lists the randomizers read and write before passing them to cc.
    /// </summary>
    [Header("Avatar References ---")]
    
    //Skin Texture
    [SerializeField] private GameObject skinTextureOptions;

    //Fatness
    [SerializeField] private GameObject fatnessOptions;

    //Muscle
    [SerializeField] private GameObject muscleOptions;

    //Wrinkles
    [SerializeField] private GameObject wrinkleOptions;

    //Head Tattoo
    [SerializeField] private GameObject headTattooOptions;

    //Body Tattoo
    [SerializeField] private GameObject bodyTattooOptions;

    //Jaw Height
    [SerializeField] private GameObject jawHeightOptions;

    //Jaw Width
    [SerializeField] private GameObject jawWidthOptions;

    //Underbite
    [SerializeField] private GameObject underbiteOptions;

    //Chin Size
    [SerializeField] private GameObject chinSizeOptions;

    //Chin Width
    [SerializeField] private GameObject chinWidthOptions;

    //Chin Height
    [SerializeField] private GameObject chinHeightOptions;

    //Eye Colour
    [SerializeField] private GameObject eyeColourOptions;

    //Eye Size
    [SerializeField] private GameObject eyeSizeOptions;

    //Eye Height
    [SerializeField] private GameObject eyeHeightOptions;

    //Eye Depth
    [SerializeField] private GameObject eyeDepthOptions;

    //Eye Narrow
    [SerializeField] private GameObject eyeNarrowOptions;

    //Mouth Size
    [SerializeField] private GameObject mouthSizeOptions;

    //Mouth Height
    [SerializeField] private GameObject mouthHeightOptions;

    //Mouth Depth
    [SerializeField] private GameObject mouthDepthOptions;

    //Nose Size
    [SerializeField] private GameObject noseSizeOptions;
    
    //Nose Curve
    [SerializeField] private GameObject noseCurveOptions;
    
    //Nose Depth
    [SerializeField] private GameObject noseDepthOptions;
    
    //Nose Tip
    [SerializeField] private GameObject noseTipOptions;

    //Eyebrow Style
    [SerializeField] private GameObject eyebrowStyleOptions; 
    
    //Eyebrow Height
    [SerializeField] private GameObject eyebrowHeightOptions; 
   
    //Hair Style
    [SerializeField] private GameObject hairStyleOptions; 
    
    //Facial Hair
    [SerializeField] private GameObject facialHairOptions; 
    
    //Hair Colour
    [SerializeField] private GameObject hairColourOptions;
    /// <summary>
    /// Unity does not serialize Dictionary fields, so this table exists only after SetHairColours
    /// fills it. Keys are the stored colour names, and values are hex strings parsed with a leading
    /// '#'.
    /// </summary>
    [SerializeField] private Dictionary<string, string> hairColourDict;

    //Upper Clothing
    [SerializeField] private GameObject upperClothingOptions;

    //Lower Clothing
    [SerializeField] private GameObject lowerClothingOptions;

    //Footwear
    [SerializeField] private GameObject footwearOptions;

    //Accessory
    [SerializeField] private GameObject accessoryOptions;

    #endregion

    /// <summary>
    /// Runs startup as a coroutine, so the loading wait does not block the frame.
    /// </summary>
    void Start()
    {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Directory setup and file counting wait until the remote data load finishes. The counts are
    /// also refreshed on the other generator, since both read the same folder.
    /// </summary>
    private IEnumerator Init()
    {
        yield return StartCoroutine(LoadBlockchainData());

        CreateDirectories();
        GetAvatarsGenerated();
        
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().GetAvatarsGenerated();
        canToggleUI = true;
    }

    /// <summary>
    /// Hides the buttons and shows the loading text for the whole load, so nothing can be generated
    /// or minted before the data arrives.
    /// </summary>
    private IEnumerator LoadBlockchainData()
    {
        loadingText.SetActive(true);
        buttons.SetActive(false);

        yield return FirebaseManager.Instance.IsFirebaseInit;

        // BlockchainApi.instance.SetBlockchainData is passed as the callback that receives the
        // fetched data.
        yield return DatabaseManager.instance.GetBlockchainData(BlockchainApi.instance.SetBlockchainData);

        // Keeps the loading text up for a fixed three seconds after the fetch before the buttons
        // return.
        yield return new WaitForSeconds(3f);

        loadingText.SetActive(false);
        buttons.SetActive(true);
    }

    /// <summary>
    /// GetKeyDown fires only on the press frame; the canToggleUI check adds the half-second lockout
    /// that ToggleUI manages.
    /// </summary>
    private void Update()
    {
        //Toggle UI
        if (Input.GetKeyDown(KeyCode.T))
        {
            if (canToggleUI)
            {
                StartCoroutine(ToggleUI());
            }
        }

    }

    /// <summary>
    /// Rebuilt on every generation and must run before RandomizeHairColour, which picks from this
    /// table.
    /// </summary>
    private void SetHairColours()
    {
        hairColourDict = new Dictionary<string, string>()
        {
            { "Black", "000000FF" }, 
            { "Brown", "342500FF" },
            { "Blonde", "D0A168FF" },
            { "Ginger", "964B00FF" },
            { "Grey", "787675FF" },
            { "Blue", "1C1D49FF" },
            { "Purple", "622869FF" },
            { "Turquoise", "416E7AFF" }
        };
    }

    //Setups
    private void CreateDirectories()
    {
        // Setup PFP Directory
        string dir = Application.persistentDataPath + "/Avatar PFPs/";
        // The same two folders are also checked in CapturePFP, SaveAvatarData and
        // GetAvatarsGenerated, so a folder removed at runtime is recreated before use.
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        //Setup Avatar Data Directory
        dir = Application.persistentDataPath + "/Avatar Datas/";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }
    }

    /// <summary>
    /// Fresh random GUID for each mint, stored as the avatar's unique id.
    /// </summary>
    private string GenerateUID()
    {
        return System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Locks toggling on both generators so the UI cannot flip again for 0.5 seconds, whichever
    /// generator receives the key.
    /// </summary>
    private IEnumerator ToggleUI()
    {
        //Disable Ability to Toggle
        canToggleUI = false;
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().canToggleUI = false;

        //Toggle the UI
        if (UI_Object.activeSelf)
        {
            UI_Object.SetActive(false);
        }
        else
        {
            UI_Object.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        //Enable Ability to Toggle
        canToggleUI = true;
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().canToggleUI = true;
    }

    //Camera Toggles
    public void ToggleCameras()
    {
        // Wraps past the last anchor. With three positions the index goes 0, 1, 2, then back to 0.
        if (currentCamPos < camPositions.Count - 1)
        {
            currentCamPos++;
        }
        else
        {
            currentCamPos = 0;
        }

        //Sync Cameras
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().currentCamPos = currentCamPos;

        // For the anchor named "Camera Turn Anim", the controller goes under its first child, so
        // motion of that child carries the camera with it.
        if (camPositions[currentCamPos].name == "Camera Turn Anim")
        {
            cameraController.SetParent(camPositions[currentCamPos].GetChild(0));
        }
        else
        {
            cameraController.SetParent(camPositions[currentCamPos]);
        }
        // Zeroing local position and rotation snaps the controller exactly onto the new parent's
        // transform.
        cameraController.localPosition = Vector3.zero;
        cameraController.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Same placement as ToggleCameras, but it jumps to a given index and does not copy it to the
    /// other generator. The index must be within camPositions.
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
        cameraController.localPosition = Vector3.zero;
        cameraController.localEulerAngles = Vector3.zero;
    }

    private void ActivatePFPCam()
    {
        // The capture camera is the first grandchild of cameraController, so this relies on that
        // hierarchy.
        cameraController.GetChild(0).GetChild(0).gameObject.SetActive(true);
        pfpTexture.SetActive(true);
    }
    private void DeactivatePFPCam()
    {
        cameraController.GetChild(0).GetChild(0).gameObject.SetActive(false);
        pfpTexture.SetActive(false);
    }

    //Swapping Generator Features
    public void SwapGender()
    {
        //Deactivate Current Generator
        gameObject.SetActive(false);
        // Hides this generator's avatar and buttons, then shows the other one's, so only one set
        // is live at a time.
        avatar.gameObject.SetActive(false);
        buttons.SetActive(false);

        //Activate Opposite Generator
        oppositeGenderGenerator.gameObject.SetActive(true);
        oppositeGenderAvatar.gameObject.SetActive(true);
        buttons_opposite.SetActive(true);

        // Reapplies the current index from this instance, then both sets of counts are refreshed
        // from disk.
        SetCamera(currentCamPos);
        GetAvatarsGenerated();
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().GetAvatarsGenerated();
    }

    /// <summary>
    /// A fresh JObject is made first, so each Add below works on an empty object. JObject.Add
    /// throws on a duplicate key, so each metadataNames index may be added only once per
    /// generation.
    /// </summary>
    public void GenerateSingleAvatar()
    {
        avatarData = new JObject();
        // Refreshes both generators' counts, which also sets currentAvatarIndex for the name used
        // at mint time.
        GetAvatarsGenerated();
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().GetAvatarsGenerated();

        //Set Utilities
        SetUtilities();
        // SetUtilities must come first: it adds every utility key at 0, and RandomizeUtilities
        // then overwrites one of them.
        RandomizeUtilities();

        //Set Gender
        SetGender();

        //Set Hair Colours
        RandomizeEyebrowStyle();
        // Order matters for later steps. Gender must exist before RandomizeWrinkles reads it, the
        // colour table before RandomizeHairColour, and facial hair before RandomizeTattoo reads
        // it.
        RandomizeEyebrowHeight();
        SetHairColours();
        RandomizeHairColour();
        RandomizeHairStyle();
        RandomizeFacialHair();

        //Set Clothing
        RandomizeUpperClothing();
        RandomizeLowerClothing();
        RandomizeFootwear();
        RandomizeAccessory();

        //Set Avatar Features
        RandomizeEthnicity();           //Random Skin Texture
        // Each step below applies its value to cc and records it under its own metadataNames
        // index.
        RandomizeFatness();             //Random Fatness
        RandomizeMuscle();              //Random Muscle
        RandomizeWrinkles();            //Random Wrinkles
        RandomizeTattoo();              //Random Tattoo
        RandomizeJawHeight();           //Random Jaw Height
        RandomizeJawWidth();            //Random Jaw Width
        RandomizeUnderbite();           //Random Underbite
        RandomizeChinSize();            //Random Chin Size
        RandomizeChinWidth();           //Random Chin Width
        RandomizeChinHeight();          //Random Chin Height
        RandomizeEyeColour();           //Random Eye Colour
        RandomizeEyeSize();             //Random Eye Size
        RandomizeEyeHeight();           //Random Eye Height
        RandomizeEyeDepth();            //Random Eye Depth
        RandomizeEyeNarrow();           //Random Eye Narrow
        RandomizeMouthSize();           //Random Mouth Size
        RandomizeMouthHeight();         //Random Mouth Height
        RandomizeNoseSize();            //Random Nose Size
        RandomizeNoseCurve();           //Random Nose Curve
        RandomizeNoseDepth();           //Random Nose Depth
        RandomizeNoseTip();             //Random Nose Tip

        RandomizeBackground();

        // Minting is enabled only after a generation and is disabled again after a successful
        // mint.
        buttons.transform.Find("MintButton").GetComponent<Button>().interactable = true;
    }

    public void MintAvatar()
    {
        MintAvatarCO();
    }

    /// <summary>
    /// async void, so nothing awaits it. The try/catch logs any failure and restores the buttons so
    /// the UI is not left hidden.
    /// </summary>
    private async void MintAvatarCO()
    {
        // Guards against minting before any avatar has been generated.
        if (avatarData == null)
        {
            return;
        }

        // Buttons stay hidden for the whole sequence so a second mint cannot start partway
        // through.
        buttons.SetActive(false);

        try
        {
        ///////////////////// Set Apparel //////////////
        SetRequiredMetadata(currentAvatarIndex);

        //Mint Clothing Upper
        mintingText.transform.parent.gameObject.SetActive(true);
        mintingText.text = "MINTING: " + avatarData["upper_clothing"];
        // Apparel slot numbers 0 to 3 match the apparelPools indices used when the clothing was
        // chosen. Each stored item name is replaced by whatever MintApparel returns.
        avatarData["upper_clothing"] = await GetComponent<ApparelDistributer>().MintApparel((string)avatarData["upper_clothing"], 0, false);

        //Mint Clothing Lower
        mintingText.text = "MINTING: " + avatarData["lower_clothing"];
        avatarData["lower_clothing"] = await GetComponent<ApparelDistributer>().MintApparel((string)avatarData["lower_clothing"], 1, false);

        //Mint Clothing Footwear
        mintingText.text = "MINTING: " + avatarData["footwear"];
        avatarData["footwear"] = await GetComponent<ApparelDistributer>().MintApparel((string)avatarData["footwear"], 2, false);

        //Mint Clothing Accessory
        if (!(avatarData["accessory"].ToString() == "" || avatarData["accessory"].ToString() == "0"))
        {
            // Skipped when RandomizeAccessory chose nothing, which it records as "0".
            // FindCorrespondingApparel returns "" for that case, which is also skipped.
            mintingText.text = "MINTING: " + avatarData["accessory"];
            avatarData["accessory"] = await GetComponent<ApparelDistributer>().MintApparel((string)avatarData["accessory"], 3, false);
        }

        ///////////////////// Upload PFP //////////////

        mintingText.text = "CAPTURING " + avatarData["name"] + " PFP...";

        // Moves to camera anchor 0 and waits a second so the new view has rendered before the
        // capture reads it.
        SetCamera(0);
        await Task.Delay(1000);

        // Writes the returned upload result into image_url, replacing the empty value
        // SetRequiredMetadata added.
        string imageResult = await CapturePFP();
        avatarData["image_url"] = imageResult;

        mintingText.text = "MINTING: " + avatarData["name"];

        ///////////////////// Mint Avatar //////////////

        string name = (string)avatarData["name"] + " (TEST)";
        string description = (string)avatarData["description"];
        string attributes = avatarData.ToString();
        string isDefault = (string)avatarData["isdefault"];
        string toAddress = "0x0123456789abcdef0123456789abcdef01234567";

        // The whole avatarData object is sent, including the minted apparel results and image_url
        // set above.
        string result = await GameServerIntegrate.CreateAvatarNFT(name, description, avatarData, isDefault, toAddress);
        Debug.LogError("Avatar Mint Result: " + result);
        
        // Counts are reread before the save, so they reflect disk without this avatar;
        // SaveAvatarData then adds one in memory. For example, 4 files gives 4, the save makes 5,
        // and the next generation reads 5 files and sets the index to 6.
        GetAvatarsGenerated();
        oppositeGenderGenerator.GetComponent<AvatarGenerator>().GetAvatarsGenerated();

        mintingText.text = (string)avatarData["name"] + " SUCCESSFULLY MINTED!";
        SaveAvatarData();

        await Task.Delay(2000);

        buttons.SetActive(true);
        mintingText.transform.parent.gameObject.SetActive(false);
        // Success path only: the generated avatar cannot be minted again until a new one is
        // generated.
        buttons.transform.Find("MintButton").GetComponent<Button>().interactable = false;

        Debug.LogError(avatarData.ToString());
        }
        catch (System.Exception e)
        {
            // Restores the buttons but leaves the mint button's state unchanged, so the same
            // avatarData can be retried.
            Debug.LogException(e);
            buttons.SetActive(true);
            mintingText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts every file in the data folder, so a second instance reading the same folder sees both
    /// genders. Each file must hold valid JSON, because JObject.Parse throws otherwise.
    /// </summary>
    public int GetAvatarsGenerated()
    {
        avatarsGenerated = 0;
        malesGenerated = 0;
        femalesGenerated = 0;

        // GetFiles is called after CreateDirectories, so the folder exists when it is enumerated.
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Avatar Datas/");

        //Ensure Directory Exists
        CreateDirectories();

        FileInfo[] info = dir.GetFiles();
        foreach (FileInfo f in info)
        {
            FileStream fileStream = f.OpenRead();
            StreamReader reader = new StreamReader(fileStream);
            string text = reader.ReadToEnd();
            JObject obj = JObject.Parse(text);
            fileStream.Close();
            reader.Close();
            UpdateAvatarsGenerated((string)obj["gender"]);
        }

        // The next avatar number is one past the file count. With no files it is 1.
        currentAvatarIndex = avatarsGenerated + 1;
        currentAvatarIndexText.text = "CURRENT INDEX: " + currentAvatarIndex;

        return avatarsGenerated;
    }

    /// <summary>
    /// Genders other than "Male" or "Female" still add to the total but to neither gender count.
    /// </summary>
    private void UpdateAvatarsGenerated(string gender)
    {
        avatarsGenerated++;
        if (gender == "Male")
        {
            malesGenerated++;
        }else if (gender == "Female")
        {
            femalesGenerated++;
        }

        avatarsGeneratedText.text = "TOTAL MINTED: " + avatarsGenerated;
        malesGeneratedText.text = "MALES MINTED: " + malesGenerated;
        femalesGeneratedText.text = "FEMALES MINTED: " + femalesGenerated;
    }

    /// <summary>
    /// Shows the capture camera, waits 250 ms for it to render into pfpRT, then copies that render
    /// into a texture. It saves a local PNG named after the avatar, hides the camera again and
    /// returns the upload result.
    /// </summary>
    public async Task<string> CapturePFP()
    {
        ActivatePFPCam();

        //Wait for Camera Details to update
        await Task.Delay(250);

        //Capture the Texture
        Texture2D pfp = new Texture2D(4096, 4096, TextureFormat.RGB48, false);

        // ReadPixels reads from whichever RenderTexture is active, so pfpRT must be made active
        // first.
        RenderTexture.active = pfpRT;
        pfp.ReadPixels(new Rect(0, 0, pfpRT.width, pfpRT.height), 0, 0);
        pfp.Apply();

        var bytes = pfp.EncodeToPNG();
        string dir = Application.persistentDataPath + "/Avatar PFPs/";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        // The file name comes from the avatar name, so a later avatar with the same name
        // overwrites the earlier PNG.
        System.IO.File.WriteAllBytes(dir + avatarData["name"]?.ToString() + ".png", bytes);

        DeactivatePFPCam();

        // finally destroys the texture even if the upload throws, so the 4096 by 4096 texture is
        // freed either way.
        try
        {
            return await UploadToIPFS(pfp);
        }
        finally
        {
            Destroy(pfp);
        }
    }

    /// <summary>
    /// Passes the texture straight through to GameServerIntegrate and returns its string result.
    /// </summary>
    private async Task<string> UploadToIPFS(Texture2D image)
    {
        return await GameServerIntegrate.UploadToIPFS(image);
    }

    /// <summary>
    /// One file per avatar name in the data folder; GetAvatarsGenerated later counts these files.
    /// </summary>
    public void SaveAvatarData()
    {
        string dir = Application.persistentDataPath + "/Avatar Datas/";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        // Same-name saves overwrite, so the file count grows only when the name is new.
        System.IO.File.WriteAllText(dir + avatarData["name"]?.ToString() + ".txt", avatarData.ToString());

        // Updates the in-memory counts and labels now, without rereading the folder.
        UpdateAvatarsGenerated((string)avatarData["gender"]);
    }

    //Avatar Setter Methods
    private void SetGender()
    {
        // Stored under metadataNames[4]; RandomizeWrinkles reads it back as "gender".
        avatarData.Add(metadataNames[4], currentGender);
    }

    /// <summary>
    /// Adds name, description, rarity, empty image URL, a new GUID, a false flag and the token
    /// type. It is called at mint time, after generation, so these keys are not present before
    /// then. For example, avatarNumber 5 gives the name "High Roller 5".
    /// </summary>
    private void SetRequiredMetadata(int avatarNumber)
    {
        string name = "High Roller " + avatarNumber;
        string description = "Reap the rewards using this Versus-X High Roller Avatar";
        string rarity = "Legendary";
        string imageURL = "";
        string UID = GenerateUID();
        bool isnotWhitelisted = false;
        string type = "ERC721";

        avatarData.Add(metadataNames[0], name);
        avatarData.Add(metadataNames[1], description);
        avatarData.Add(metadataNames[2], rarity);
        avatarData.Add(metadataNames[3], imageURL);
        // Indices 55 to 57 follow the utility block (36 to 54), so these keys land after the
        // utilities in the JSON.
        avatarData.Add(metadataNames[55], UID);
        avatarData.Add(metadataNames[56], isnotWhitelisted);
        avatarData.Add(metadataNames[57], type);
    }

    /// <summary>
    /// Adds all 19 utility keys (indices 36 to 54) at 0, so every avatar lists each utility even
    /// when it is not chosen.
    /// </summary>
    private void SetUtilities()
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
        avatarData.Add(metadataNames[48], 0);
        avatarData.Add(metadataNames[49], 0);
        avatarData.Add(metadataNames[50], 0);
        avatarData.Add(metadataNames[51], 0);
        avatarData.Add(metadataNames[52], 0);
        avatarData.Add(metadataNames[53], 0);
        avatarData.Add(metadataNames[54], 0);
    }

    private void RandomizeUtilities()
    {
        // Picks one entry of usedUtilities with equal chance.
        int randomIndex = Random.Range(0, usedUtilities.Count);
        int randomMod = 0;
        // Random.Range with ints excludes the upper bound. Case 0 gives 3 to 6, cases 1 to 3 give
        // 1 to 5, and case 4 gives 5 to 20. Any index past 4 keeps 0.
        switch (randomIndex)
        {
            case 0:
                randomMod = Random.Range(3, 7);
                break;
            case 1:
                randomMod = Random.Range(1, 6);
                break;
            case 2:
                randomMod = Random.Range(1, 6);
                break;
            case 3:
                randomMod = Random.Range(1, 6);
                break;
            case 4:
                randomMod = Random.Range(5, 21);
                break;

        }
        // The indexer adds the key or overwrites it, so this works whether or not SetUtilities
        // already added it.
        avatarData[usedUtilities[randomIndex]] = randomMod;
    }

    private void RandomizeBackground()
    {
        // Uniform pick over backgrounds, which must not be empty.
        int randomNumber = Random.Range(0, backgrounds.Count);

        backgroundRenderer.material = backgrounds[randomNumber];

        avatarData.Add(metadataNames[59], backgrounds[randomNumber].name);
    }

    /// <summary>
    /// One random index drives every picker on the skin object. Texture pickers take that texture,
    /// and blendshape pickers zero every listed shape, then set the chosen one to 1 so only one is
    /// active.
    /// </summary>
    private void RandomizeEthnicity()
    {
        Option_Picker[] ts = skinTextureOptions.GetComponents<Option_Picker>();
        
        // The range comes from the first picker's list, so every picker's list and ethnicities
        // must be at least that long.
        int ethnicity = Random.Range(0, ts[0].Objects.Count);
        foreach (Option_Picker option_Picker in ts)
        {
            if (option_Picker.CustomizationType == Option_Picker.Type.Texture)
            {
                option_Picker.Property.stringValue = option_Picker.Objects[ethnicity];
                cc.setTextureProperty(option_Picker.Property);
            }
            else if (option_Picker.CustomizationType == Option_Picker.Type.Blendshape)
            {
                foreach (string i in option_Picker.Objects)
                {
                    cc.setBlendshapeByName(i, 0);
                }
                cc.setBlendshapeByName(option_Picker.Objects[ethnicity], 1);
            }
        }
        // The stored value is the label at the same index, not the texture or blendshape name.
        avatarData.Add(metadataNames[5], ethnicities[ethnicity]);
    }

    private void RandomizeFatness()
    {
        Option_Slider ts = fatnessOptions.GetComponent<Option_Slider>();
        float fatness = Random.Range(0, 0);
        fatness /= 100;

        // The value is applied only for a blendshape slider, but it is stored either way.
        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, fatness);
        }

        avatarData.Add(metadataNames[6], fatness);
    }

    private void RandomizeMuscle()
    {
        Option_Slider[] ts = muscleOptions.GetComponents<Option_Slider>();
        float muscle = 0;
        muscle /= 100;
        // Applies the same value to every slider on the object, as a blendshape or a float
        // property depending on each slider's type.
        foreach (Option_Slider arrayObject in ts)
        {
            if (arrayObject.CustomizationType == Option_Slider.Type.Blendshape)
            {
                cc.setBlendshapeByName(arrayObject.Property.propertyName, muscle);
            }else if(arrayObject.CustomizationType == Option_Slider.Type.Scalar)
            {
                arrayObject.Property.floatValue = muscle;
                cc.setFloatProperty(arrayObject.Property);
            }
        }

        avatarData.Add(metadataNames[7], muscle);
    }

    private void RandomizeWrinkles()
    {
        Option_Slider ts = wrinkleOptions.GetComponent<Option_Slider>();
        float wrinkles = 0;
        // Needs the gender key from SetGender. For males, 0 to 29 divided by 100 gives 0.00 to
        // 0.29.
        if ((string)avatarData["gender"] == "Male")
        {
            wrinkles = Random.Range(0, 30);
        }else
        {
            wrinkles = Random.Range(0, 0);
        }
        
        wrinkles /= 100;

        // Applied only when the slider is a scalar property.
        if (ts.CustomizationType == Option_Slider.Type.Scalar)
        {
            ts.Property.floatValue = wrinkles;
            cc.setFloatProperty(ts.Property);
        }

        avatarData.Add(metadataNames[8], wrinkles);
    }

    private void RandomizeTattoo()
    {
        int randomNumber = 0;
        // Int range 0 to 1, so head or body with equal chance.
        randomNumber = Random.Range(0, 2);

        Option_Picker ts = null;
        switch (randomNumber)
        {
            case 0:
                ts = headTattooOptions.GetComponent<Option_Picker>();
                // The area not chosen is reset to its first option, so only one area can show a
                // tattoo.
                bodyTattooOptions.GetComponent<Option_Picker>().Property.stringValue = bodyTattooOptions.GetComponent<Option_Picker>().Objects[0];
                cc.setTextureProperty(bodyTattooOptions.GetComponent<Option_Picker>().Property);
                break;

            case 1:
                ts = bodyTattooOptions.GetComponent<Option_Picker>();
                headTattooOptions.GetComponent<Option_Picker>().Property.stringValue = headTattooOptions.GetComponent<Option_Picker>().Objects[0];
                cc.setTextureProperty(headTattooOptions.GetComponent<Option_Picker>().Property);
                break;
        }

        int randomTatt = Random.Range(0, ts.Objects.Count);
        // A non-zero facial hair style forces tattoo option 0. The stored value must be an
        // integer, which RandomizeFacialHair supplies.
        if (avatarData["facial_hair_style"] != null && (int)avatarData["facial_hair_style"] != 0)
        {
            randomTatt = 0;
        }

        if (ts.CustomizationType == Option_Picker.Type.Texture)
        {
            ts.Property.stringValue = ts.Objects[randomTatt];
            cc.setTextureProperty(ts.Property);
        }

        // Records the chosen area's index and 0 for the other, matching the reset applied above.
        switch (randomNumber)
        {
            case 0: 
                avatarData.Add(metadataNames[9], randomTatt);
                avatarData.Add(metadataNames[58], 0);
                break;
            case 1:
                avatarData.Add(metadataNames[9], 0);
                avatarData.Add(metadataNames[58], randomTatt);
                break;
        }
    }

    private void RandomizeJawHeight()
    {
        Option_Slider ts = jawHeightOptions.GetComponent<Option_Slider>();
        // Int range -30 to 29, divided by 100, gives -0.30 to 0.29. For example, -30 gives -0.3.
        // The same scaling is used by every face slider below.
        float jawHeight = Random.Range(-30, 30);
        jawHeight /= 100;

        // Applied only for a blendshape slider; the value is recorded either way.
        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, jawHeight);
        }

        avatarData.Add(metadataNames[10], jawHeight);
    }

    private void RandomizeJawWidth()
    {
        Option_Slider ts = jawWidthOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as jaw height.
        float jawWidth = Random.Range(-30, 30);
        jawWidth /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, jawWidth);
        }

        avatarData.Add(metadataNames[11], jawWidth);
    }

    private void RandomizeUnderbite()
    {
        Option_Slider ts = underbiteOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as jaw height.
        float underbite = Random.Range(-30, 30);
        underbite /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, underbite);
        }

        avatarData.Add(metadataNames[12], underbite);
    }

    private void RandomizeChinSize()
    {
        Option_Slider ts = chinSizeOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as jaw height.
        float chinSize = Random.Range(-30, 30);
        chinSize /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, chinSize);
        }

        avatarData.Add(metadataNames[13], chinSize);
    }

    private void RandomizeChinHeight()
    {
        Option_Slider ts = chinHeightOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as jaw height.
        float chinHeight = Random.Range(-30, 30);
        chinHeight /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, chinHeight);
        }

        avatarData.Add(metadataNames[14], chinHeight);
    }

    private void RandomizeChinWidth()
    {
        Option_Slider ts = chinWidthOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as jaw height.
        float chinWidth = Random.Range(-30, 30);
        chinWidth /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, chinWidth);
        }

        avatarData.Add(metadataNames[15], chinWidth);
    }

    private void RandomizeEyeColour()
    {
        Option_Color_Picker ts = eyeColourOptions.GetComponent<Option_Color_Picker>();
        Color randColour = Random.ColorHSV();
        // Darkens each channel to three quarters, and alpha resets to 1. For example, (1, 0.4,
        // 0.2) becomes (0.75, 0.3, 0.15).
        randColour = new Color(randColour.r * 0.75f, randColour.g * 0.75f, randColour.b * 0.75f);

        ts.Property.stringValue = randColour.ToString();
        cc.setColorProperty(ts.Property, randColour);

        // Stored as a six-digit RGB hex string with no alpha.
        avatarData.Add(metadataNames[16], ColorUtility.ToHtmlStringRGB(randColour));
    }

    private void RandomizeEyeSize()
    {
        Option_Slider ts = eyeSizeOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float eyeSize = Random.Range(-30, 30);
        eyeSize /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, eyeSize);
        }

        avatarData.Add(metadataNames[17], eyeSize);
    }

    private void RandomizeEyeHeight()
    {
        Option_Slider ts = eyeHeightOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float eyeHeight = Random.Range(-30, 30);
        eyeHeight /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, eyeHeight);
        }

        avatarData.Add(metadataNames[18], eyeHeight);
    }

    private void RandomizeEyeDepth()
    {
        Option_Slider ts = eyeDepthOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float eyeDepth = Random.Range(-30, 30);
        eyeDepth /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, eyeDepth);
        }

        avatarData.Add(metadataNames[19], eyeDepth);
    }

    private void RandomizeEyeNarrow()
    {
        Option_Slider ts = eyeNarrowOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float eyeNarrow = Random.Range(-30, 30);
        eyeNarrow /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, eyeNarrow);
        }

        avatarData.Add(metadataNames[20], eyeNarrow);
    }

    private void RandomizeMouthSize()
    {
        Option_Slider ts = mouthSizeOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float mouthSize = Random.Range(-30, 30);
        mouthSize /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, mouthSize);
        }

        avatarData.Add(metadataNames[21], mouthSize);
    }

    private void RandomizeMouthHeight()
    {
        Option_Slider ts = mouthHeightOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float mouthHeight = Random.Range(-30, 30);
        mouthHeight /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, mouthHeight);
        }

        avatarData.Add(metadataNames[22], mouthHeight);
    }

    private void RandomizeNoseSize()
    {
        Option_Slider ts = noseSizeOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float noseSize = Random.Range(-30, 30);
        noseSize /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, noseSize);
        }

        avatarData.Add(metadataNames[23], noseSize);
    }

    private void RandomizeNoseCurve()
    {
        Option_Slider ts = noseCurveOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float noseCurve = Random.Range(-30, 30);
        noseCurve /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, noseCurve);
        }

        avatarData.Add(metadataNames[24], noseCurve);
    }

    private void RandomizeNoseDepth()
    {
        Option_Slider ts = noseDepthOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float noseDepth = Random.Range(-30, 30);
        noseDepth /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, noseDepth);
        }

        avatarData.Add(metadataNames[25], noseDepth);
    }

    private void RandomizeNoseTip()
    {
        Option_Slider ts = noseTipOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the other face sliders.
        float noseTip = Random.Range(-30, 30);
        noseTip /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, noseTip);
        }

        avatarData.Add(metadataNames[26], noseTip);
    }
    private void RandomizeEyebrowStyle()
    {
        // The lower bound is 1, so entry 0 of hair table 1 is never chosen. With 5 styles the
        // result is 1 to 4.
        int eyebrowStyle = Random.Range(1, cc.HairTables[1].Hairstyles.Count);

        cc.setHair(eyebrowStyle, 1);

        avatarData.Add(metadataNames[27], eyebrowStyle);
    }

    private void RandomizeEyebrowHeight()
    {
        Option_Slider ts = eyebrowHeightOptions.GetComponent<Option_Slider>();
        // Same -0.30 to 0.29 range as the face sliders.
        float eyebrowHeight = Random.Range(-30, 30);
        eyebrowHeight /= 100;

        if (ts.CustomizationType == Option_Slider.Type.Blendshape)
        {
            cc.setBlendshapeByName(ts.Property.propertyName, eyebrowHeight);
        }

        avatarData.Add(metadataNames[28], eyebrowHeight);
    }

    private void RandomizeHairStyle()
    {
        // Any entry of hair table 0, including index 0.
        int hairStyle = Random.Range(0, cc.HairTables[0].Hairstyles.Count);

        cc.setHair(hairStyle, 0);

        avatarData.Add(metadataNames[29], hairStyle);
    }

    private void RandomizeFacialHair()
    {
        int facialHair = 0;

        // Hair table 2 holds the facial hair; the stored value is what RandomizeTattoo checks.
        cc.setHair(facialHair, 2);

        avatarData.Add(metadataNames[30], facialHair);
    }

    private void RandomizeHairColour()
    {
        Option_Color_Picker ts = hairColourOptions.GetComponent<Option_Color_Picker>();
        // Uniform pick over the table entries, so the table must already be filled by
        // SetHairColours.
        int randIndex = Random.Range(0, hairColourDict.Count);

        string hairColour = hairColourDict.ElementAt(randIndex).Key;

        string hairColourValue = hairColourDict.ElementAt(randIndex).Value;

        Color _color;

        // The hex value has "#" added in front, as TryParseHtmlString expects.
        ColorUtility.TryParseHtmlString("#" + hairColourValue, out _color);

        ts.Property.stringValue = hairColourValue;
        // The same colour is applied to hair tables 0, 1 and 2, so hair, eyebrows and facial hair
        // always match.
        cc.setHairColor(ts.Property, _color, 0);
        cc.setHairColor(ts.Property, _color, 1);
        cc.setHairColor(ts.Property, _color, 2);

        // The colour name is stored, not its hex value.
        avatarData.Add(metadataNames[31], hairColour);

        Debug.LogError("Hair Colour: " + hairColour);
    }

    private void RandomizeUpperClothing()
    {
        // ApparelDistributer chooses the index, and its pool 0 is passed so cc and the metadata
        // resolve the same item.
        int upperClothing = GetComponent<ApparelDistributer>().GetRandomUpperClothing();

        cc.setApparel(upperClothing, 0, GetComponent<ApparelDistributer>().apparelPools[0]);

        // The item name stored here is the value MintAvatarCO later sends to MintApparel as
        // "upper_clothing".
        avatarData.Add(metadataNames[32], FindCorrespondingApparel(0, upperClothing));
    }

    private void RandomizeLowerClothing()
    {
        // Pool 1 is used for both applying and naming, as in the upper clothing step.
        int lowerClothing = GetComponent<ApparelDistributer>().GetRandomLowerClothing();

        cc.setApparel(lowerClothing, 1, GetComponent<ApparelDistributer>().apparelPools[1]);

        avatarData.Add(metadataNames[33], FindCorrespondingApparel(1, lowerClothing));
    }

    private void RandomizeFootwear()
    {
        // Pool 2 is used for both applying and naming, as in the upper clothing step.
        int footwear = GetComponent<ApparelDistributer>().GetRandomFootwearClothing();

        cc.setApparel(footwear, 2, GetComponent<ApparelDistributer>().apparelPools[2]);

        avatarData.Add(metadataNames[34], FindCorrespondingApparel(2, footwear));
    }

    private void RandomizeAccessory()
    {
        // Int range 0 to 1, so an accessory is added half the time.
        bool addAccessory = Random.Range(0, 2) != 0;

        if (addAccessory)
        {
            int accessory = GetComponent<ApparelDistributer>().GetRandomAccessoryClothing();

            cc.setApparel(accessory, 3, GetComponent<ApparelDistributer>().apparelPools[3]);

            avatarData.Add(metadataNames[35], FindCorrespondingApparel(3, accessory));
        }
        else
        {
            // Without an accessory, slot 3 is set to option 0 and "0" is stored, which
            // MintAvatarCO treats as nothing to mint.
            cc.setApparel(0 , 3, GetComponent<ApparelDistributer>().apparelPools[3]);

            avatarData.Add(metadataNames[35], "0");
        }
    }

    /// <summary>
    /// Looks up the item name for a slot and index in the matching ApparelDistributer pool.
    /// </summary>
    private string FindCorrespondingApparel(int apparelType, int selection)
    {
        // Accessory option 0 means none and gives an empty name, which MintAvatarCO skips.
        if (apparelType == 3 && selection == 0)
        {
            return "";
        }

        // selection must be a valid index into that pool's Items.
        return GetComponent<ApparelDistributer>().apparelPools[apparelType].Items[selection].Name;
    }
}
