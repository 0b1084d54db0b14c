/*
 * Keeps one persistent manager that decides which avatar metadata is active and applies it to the
 * player model's CharacterCustomization component. On each scene change it fills CurrentAvatarData
 * from one of three sources: the inventory's current avatar, a High Roller avatar, or a default
 * built locally. A coroutine then finds the player model, waits for it to initialise, and runs a
 * chain of setters; each setter reads one metadata key and writes it to the model as a hair slot,
 * apparel index, texture, colour or blendshape. Apparel values are uids or names that are turned
 * into indices in the model's four apparel tables. Meshes for those tables come from
 * loadedBundles, and logout clears the shared state.
 */
using CC;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using TMPro;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Extensions;
using Application = UnityEngine.Application;

public class AvatarManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Start; any later copy destroys its own GameObject.
    /// </summary>
    public static AvatarManager instance;

    // Public attributes
    [SerializeField]
    private List<string> metadataNames;

    /// <summary>
    /// Metadata of the avatar now being applied; every setter below reads its keys, so it must be
    /// set before LoadMaleValues runs.
    /// </summary>
    public JObject CurrentAvatarData { get; set; }

    // Private attributes
    private JObject nonNFTAvatarMetadata;
    /// <summary>
    /// Inventory entry wrapping nonNFTAvatarMetadata, created by CreateNonNFTAvatar and cleared on
    /// logout.
    /// </summary>
    private AvatarDataNFT nonNFTAvatar;
    public bool IsNFTAvatarEnabled { get; private set; }
    public bool PlayerHasHighRollerNFT { get; private set; }
    /// <summary>
    /// Model being customised; looked up lazily in LoadCharacterValues and kept until logout or
    /// until Unity destroys it with its scene.
    /// </summary>
    public CharacterCustomization cc_m;
    /// <summary>
    /// Clothing and stat attributes rebuilt by GetCurrentAttributes; the remote clothing setters
    /// read their values from here.
    /// </summary>
    public List<Attribute> currentAttributes;

    /// <summary>
    /// Hair and apparel tables this manager edits; the apparel list is indexed 0 to 3 in step with
    /// loadedBundles (upper, lower, footwear, accessory), as in CreateNonNFTAvatar.
    /// </summary>
    public List<scrObj_Hair> hairTables_M;
    public List<scrObj_Apparel> apparelTables_M;

    // Simplified variables
    [SerializeField]
    private List<string> ethnicities;
    /// <summary>
    /// Skin-type names; a name's position here selects the texture at the same position in the four
    /// lists that follow, so all five lists must line up.
    /// </summary>
    [SerializeField]
    private List<string> ethnicityBodyObjects_M;
    [SerializeField]
    private List<string> ethnicityBodyObjects_F;
    [SerializeField]
    private List<string> ethnicityHeadObjects_M;
    [SerializeField]
    private List<string> ethnicityHeadObjects_F;
    /// <summary>
    /// Head overlay textures, indexed directly by the metadata value "tattoo".
    /// </summary>
    [SerializeField]
    private List<string> tattooObjects;
    /// <summary>
    /// Body overlay textures, indexed directly by the metadata value "bodytattoo".
    /// </summary>
    [SerializeField]
    private List<string> tattooBodyObjects;

    /// <summary>
    /// Maps a hair colour name from metadata to an RGBA hex string with no leading '#'.
    /// </summary>
    public Dictionary<string, string> hairColourDict;
    /// <summary>
    /// One asset bundle per apparel table, in the same 0 to 3 order as apparelTables_M.
    /// </summary>
    public AssetBundle[] loadedBundles = new AssetBundle[4];

    private void OnEnable()
    {
        // Both handlers are unsubscribed in OnDisable, so a disabled or destroyed manager no
        // longer receives scene or logout events.
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        AuthManager.LoggedOut += ResetAvatarData;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        AuthManager.LoggedOut -= ResetAvatarData;
    }

    private void Start()
    {
        // Keeps the first instance; a duplicate created when a scene loads again destroys itself
        // before it can overwrite the singleton.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        // Passing the component makes Unity keep its whole root GameObject across scene loads.
        DontDestroyOnLoad(this);

        SetHairColours();
    }

    private void SetHairColours()
    {
        // Hex values are parsed in SetHairColour after a '#' is added, so they must stay valid
        // RGBA hex; any name missing here makes that lookup throw.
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

    #region Avatar

    // This is going to be used to reset the player data when they logout
    private void ResetAvatarData()
    {
        // Clears everything tied to the logged-out player so the next login rebuilds avatar data
        // from scratch.
        CurrentAvatarData = null;
        cc_m = null;
        PlayerHasHighRollerNFT = false;
        nonNFTAvatar = null;

        // Unload(true) also unloads assets already loaded from the bundle, so meshes placed into
        // apparel tables from these bundles go with it; null slots are skipped.
        foreach (AssetBundle bundle in loadedBundles)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
    }

    /// <summary>
    /// Builds a placeholder avatar, makes it the inventory's current avatar, and makes its metadata
    /// current. Each call adds another entry to AllAvatarNFTs.
    /// </summary>
    public void CreateNonNFTAvatar()
    {
        // Creates a SolriLia default avatar if no valid NFT-Avatars are provided
        nonNFTAvatarMetadata = new JObject();

        // Every metadata key starts as the string "0", which the apparel lookups treat as nothing
        // equipped. The positional writes below need metadataNames to hold at least 57 entries.
        foreach (string name in metadataNames)
        {
            nonNFTAvatarMetadata.Add(name, "0");
        }

        nonNFTAvatarMetadata[metadataNames[0]] = "non-NFT Avatar"; // Would be named
        nonNFTAvatarMetadata[metadataNames[1]] = "SolriLia non-NFT Avatar"; // Would be Description
        nonNFTAvatarMetadata[metadataNames[2]] = "Common"; // Would be Tier
        nonNFTAvatarMetadata[metadataNames[3]] = "0"; // Would be Type
        nonNFTAvatarMetadata[metadataNames[4]] = "Male"; // Would be Gender
        // Unlike the other entries, this one is stored as a JSON boolean rather than a string.
        nonNFTAvatarMetadata[metadataNames[56]] = true; //Would be IsOwned
        nonNFTAvatarMetadata["eyebrow_style"] = "1";
        nonNFTAvatarMetadata["type"] = "Common"; // Mainly a temporary field
        nonNFTAvatarMetadata["background"] = "Blue";
        nonNFTAvatarMetadata["hair_colour"] = "Black";
        nonNFTAvatarMetadata["eye_colour"] = "805740FF";
        // Default clothing uses item 1 of the upper, lower and footwear tables; these values are
        // item names rather than uids.
        nonNFTAvatarMetadata["upper_clothing"] = apparelTables_M[0].Items[1].Name;
        nonNFTAvatarMetadata["lower_clothing"] = apparelTables_M[1].Items[1].Name;
        nonNFTAvatarMetadata["footwear"] = apparelTables_M[2].Items[1].Name;

        // Create dataNFT that will be saved to the current data dictionary and is then set as the CharacterValues
        // This is just in case
        nonNFTAvatar = new AvatarDataNFT
        {
            id = "0",
            balance = "0",
            address = "0",
            thumbnail = null,
            title = "0",
            description = "SolriLia non-NFT Avatar",
            metadata = nonNFTAvatarMetadata,
            isOwned = true,
            isDefault = true
        };

        // Registering the placeholder lets the inventory-based lookups in this class find it like
        // any other avatar.
        InventoryManager.Instance.CurrentAvatar = nonNFTAvatar;
        InventoryManager.Instance.AllAvatarNFTs.Add(nonNFTAvatar);
        CurrentAvatarData = nonNFTAvatarMetadata;
        Debug.Log($"AvatarManager:: Non-NFT Avatar has been created");
    }

    /// <summary>
    /// Scans every avatar whose "isdefault" metadata is true; if several match, the last one in the
    /// list wins. An avatar without that key makes the cast throw.
    /// </summary>
    public void GetDefaultAvatarData()
    {
        foreach (AvatarDataNFT avatar in InventoryManager.Instance.AllAvatarNFTs)
        {
            if ((bool)avatar.metadata["isdefault"])
            {
                CurrentAvatarData = avatar.metadata;
            }
        }
    }
    /// <summary>
    /// Does not stop at the first match; the result is true once any avatar has "isdefault" true.
    /// </summary>
    public bool DefaultAvatarExists()
    {
        bool exists = false;
        foreach (AvatarDataNFT avatar in InventoryManager.Instance.AllAvatarNFTs)
        {
            if ((bool)avatar.metadata["isdefault"])
            {
                exists = true;
            }
        }
        return exists;
    }
    /// <summary>
    /// Sets the flag when any avatar title contains "High Roller"; it never sets it back to false,
    /// which only ResetAvatarData does.
    /// </summary>
    public void SetPlayerHasHighRollerNFT()
    {
        Debug.Log($"AvatarManager:: SetPlayerHasHighRollerNFT()");
        foreach (AvatarDataNFT nft in InventoryManager.Instance.AllAvatarNFTs)
        {
            if (nft.title.Contains("High Roller"))
            {
                PlayerHasHighRollerNFT = true;
            }
        }
    }

    /// <summary>
    /// The "this == null" test relies on Unity's overloaded equality, which is true for a destroyed
    /// manager. The "Home" scene is skipped, so avatar data is neither refreshed nor applied there.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene destroyedScene, Scene loadedScene)
    {
        // To prevent an exception when quitting the game
        if (this == null || loadedScene.name == "Home")
            return;

        Debug.Log($"AvatarManager:: SceneManager_activeSceneChanged");

        // CurrentAvatarData is refreshed before the coroutine starts, so the loader reads the
        // avatar chosen for this scene.
        GetCurrentAvatarData();

        // Do while setting character appearence
        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
        {
            StartCoroutine(LoadCharacterValues("Hub"));
        }
        else if (VersionIdentifier.GetProperSceneName(SceneManager.GetActiveScene()).Contains("Golf"))
        {
            StartCoroutine(LoadCharacterValues("Golf"));
        }
        else if (SceneManager.GetActiveScene().name == "AvatarCustomiser")
        {
            StartCoroutine(LoadCharacterValues("Customiser"));
        }
        else if (SceneManager.GetActiveScene().name == "NeoTokyoRoom")
        {
            StartCoroutine(LoadCharacterValues("NeoTokyoRoom"));
        }
        else if (SceneManager.GetActiveScene().name == "Pool Hall Interior")
        {
            StartCoroutine(LoadCharacterValues("Pool Hall Interior"));
        }
        else if (SceneManager.GetActiveScene().name == "CasinoRoom")
        {
            StartCoroutine(LoadCharacterValues("CasinoRoom"));
        }
    }
    /// <summary>
    /// Chooses the active metadata in priority order: the inventory's current avatar if NFT avatars
    /// are enabled, then the first avatar titled "High Roller", then the locally built placeholder.
    /// The placeholder is null if CreateNonNFTAvatar has not run.
    /// </summary>
    public void GetCurrentAvatarData()
    {
        if (IsNFTAvatarEnabled)
        {
            CurrentAvatarData = InventoryManager.Instance.CurrentAvatar.metadata;
            return;
        }

        if (PlayerHasHighRollerNFT)
        {
            foreach (AvatarDataNFT nft in InventoryManager.Instance.AllAvatarNFTs)
            {
                if (nft.title.Contains("High Roller"))
                {
                    // The High Roller avatar also replaces the inventory's current avatar, so
                    // later reads of CurrentAvatar see it too.
                    InventoryManager.Instance.CurrentAvatar = nft; // Not too sure about doing this because it overrides the current avatar on login...
                    CurrentAvatarData = nft.metadata;
                    return;
                }
            }
        }

        CurrentAvatarData = nonNFTAvatarMetadata;

        Debug.Log($"AvatarManager:: CurrentAvatarData was set: {CurrentAvatarData}");
    }
    /// <summary>
    /// Applies CurrentAvatarData to the player model over several frames. The game string picks how
    /// the model is found the first time; isRemote makes clothing come from currentAttributes names
    /// instead of inventory uids.
    /// </summary>
    public IEnumerator LoadCharacterValues(string game = "", bool isRemote = false)
    {
        Debug.Log($"AvatarManager:: LoadCharacterValues() started");

        // Unity's equality makes a component destroyed with the previous scene compare equal to
        // null, so each new scene gets a fresh lookup here. When cc_m is null, game must be one of
        // these names, or the wait below throws.
        if (cc_m == null)
        {
            // Wait for the characters to spawn in
            if (game == "Hub")
            {
                // In the hub the player is spawned over the network, so the search waits until
                // HubMultiplayerManager reports the spawn; the other scenes search immediately.
                yield return new WaitUntil(() => HubMultiplayerManager.playerSpawned);
                cc_m = GameObject.Find("Player Holder (male)/Player (male)").GetComponent<CharacterCustomization>();
            }
            else if (game == "Golf")
            {
                cc_m = GameObject.Find("Player (male)").GetComponent<CharacterCustomization>();
            }
            else if (game == "Customiser")
            {
                cc_m = GameObject.Find("CustomizableCharacters").transform.Find("M_Avaturn").GetComponent<CharacterCustomization>();
            }
            else if (game == "NeoTokyoRoom")
            {
                cc_m = GameObject.Find("Player Holder (male)/Player (male)").GetComponent<CharacterCustomization>();
            }
            else if (game == "Pool Hall Interior")
            {
                cc_m = GameObject.Find("Player Holder (male)/Player (male)").GetComponent<CharacterCustomization>();
            }
            else if (game == "CasinoRoom")
            {
                cc_m = GameObject.Find("Player Holder (male)/Player (male)").GetComponent<CharacterCustomization>();
            }
        }

        // Weird workaround for the runtime customisation error
        // It will freeze the game for a moment while setting to default values, which if you set characters in and instantly change it, shouldn't be noticeable
        yield return new WaitUntil(() => cc_m.initComplete == true);

        if (AvatarCustomiser.instance != null)
        {
            // When a customiser exists, its default values must be in place first, or they could
            // overwrite the values applied below.
            yield return new WaitUntil(() => AvatarCustomiser.instance.defaultValuesAreSet == true);
        }

        // Just in case
        if ((game == "Customiser" && CurrentAvatarData == null) || (!IsNFTAvatarEnabled && !PlayerHasHighRollerNFT))
        {
            SetDefaultAppearence();
        }

        if (IsNFTAvatarEnabled || PlayerHasHighRollerNFT)
        {
            LoadMaleValues(game, isRemote);
        }

        Debug.Log($"AvatarManager:: LoadCharacterValues() finished");
    }

    /// <summary>
    /// Slot numbers match the setters below: hair slot 0 is head hair, 1 eyebrows and 2 facial
    /// hair; apparel slot 0 is upper, 1 lower, 2 footwear and 3 accessory. Item 1 is put in the
    /// first three apparel slots and item 0 in the accessory slot.
    /// </summary>
    private void SetDefaultAppearence()
    {
        Debug.Log($"AvatarManager:: SetDefaultAppearence()");

        // Was in the previous updateUI script
        cc_m.setHair(2, 0); //Hair on Head index isnt 0? prob cause head slot had default value?
        cc_m.setHair(1, 1);
        cc_m.setHair(0, 2);

        cc_m.setApparel(1, 0);
        cc_m.setApparel(1, 1);
        cc_m.setApparel(1, 2);
        cc_m.setApparel(0, 3);

        // Any exception here is ignored, for example when no "Avatar Creator (Male)" object exists
        // outside the customiser. CurrentAvatarData then keeps its earlier value.
        try
        {
            GameObject.Find("Avatar Creator (Male)").GetComponent<AvatarUIUpdater>().UpdateUI();
            CurrentAvatarData = AvatarCustomiser.instance.avatarData;
            Debug.LogError($"Avatar Data: {CurrentAvatarData}");
        }
        catch (Exception) {}
    }

    /// <summary>
    /// Pushes every supported metadata key into the model. Each setter casts its key directly, so a
    /// missing or non-numeric value throws and stops the setters after it.
    /// </summary>
    private void LoadMaleValues(string game, bool isRemote = false)
    {
        Debug.Log($"AvatarManager:: LoadMaleValues()");

        // Captures cc_m once so every setter works on the same component.
        CharacterCustomization cc = cc_m;

        if (CurrentAvatarData == null) return;

        // Remote clothing setters look up currentAttributes, so it must be rebuilt from the
        // current data before they run.
        if (isRemote)
        {
            // This is so when clothes are changed, the upper, lower and footwear attributes are correct
            GetCurrentAttributes();
        }

        // All the individual set functions
        SetEyebrowStyle(cc);
        SetEyebrowHeight(cc);

        SetHairColour(cc);
        SetHairStyle(cc);
        SetFacialHairStyle(cc);

        if (!isRemote)
        {
            SetUpperClothing(cc);
            SetLowerClothing(cc);
            SetFootwear(cc);
            SetAccessory(cc);
        }
        else
        {
            SetUpperClothing(cc, true);
            SetLowerClothing(cc, true);
            SetFootwear(cc, true);
            SetAccessory(cc, true);
        }

        SetEthnicity(cc);
        SetFatness(cc);
        SetMuscle(cc);
        SetWrinkles(cc);
        SetTattoo(cc);

        SetJawHeight(cc);
        SetJawWidth(cc);
        SetUnderbite(cc);
        SetChinSize(cc);
        SetChinWidth(cc);
        SetChinHeight(cc);

        SetEyeColour(cc);
        SetEyeSize(cc);
        SetEyeHeight(cc);
        SetEyeDepth(cc);
        SetEyeNarrow(cc);

        SetMouthSize(cc);
        SetMouthHeight(cc);

        SetNoseSize(cc);
        SetNoseCurve(cc);
        SetNoseDepth(cc);
        SetNoseTip(cc);
    }

    /// <summary>
    /// Flattens CurrentAvatarData into name/value pairs. Some output names differ from their source
    /// keys ("xp_bonus" reads "yield_bonus", "token_bonus" reads "grind_bonus"), and bonus values
    /// get a "%" suffix, so 5 becomes "5%".
    /// </summary>
    public void GetCurrentAttributes()
    {
        currentAttributes = new List<Attribute>
        {
            new Attribute("gender", CurrentAvatarData["gender"].ToString()),
            new Attribute("background", CurrentAvatarData["background"].ToString()),
            new Attribute("skin_type", CurrentAvatarData["skin_type"].ToString()),
            new Attribute("hair_colour", CurrentAvatarData["hair_colour"].ToString()),
            new Attribute("xp_bonus", CurrentAvatarData["yield_bonus"].ToString() + "%"),
            new Attribute("rake_discount", CurrentAvatarData["rake_discount"].ToString() + "%"),
            new Attribute("token_bonus", CurrentAvatarData["grind_bonus"].ToString() + "%"),
            new Attribute("skill_boost", CurrentAvatarData["skill_boost"].ToString() + "%"),
            new Attribute("marketplace_discount", CurrentAvatarData["marketplace_discount"].ToString() + "%")
        };

        // Only trait types top, bottoms, footwear and accessory are kept, matched
        // case-insensitively. Repeated traits are all added, and the remote setters' Find returns
        // the first one.
        foreach (var attribute in CurrentAvatarData["attributes"])
        {
            string traitType = attribute["trait_type"].ToString();

            switch (traitType.ToLower())
            {
                case "top":
                    currentAttributes.Add(new Attribute("top", attribute["value"].ToString()));
                    break;
                case "bottoms":
                    currentAttributes.Add(new Attribute("bottoms", attribute["value"].ToString()));
                    break;
                case "footwear":
                    currentAttributes.Add(new Attribute("footwear", attribute["value"].ToString()));
                    break;
                case "accessory":
                    currentAttributes.Add(new Attribute("accessory", attribute["value"].ToString()));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Plain trait/value pair whose field names follow the "trait_type"/"value" keys read from the
    /// metadata's attributes array.
    /// </summary>
    public class Attribute
    {
        public string trait_type;
        public string value;

        public Attribute(string traitType, string value)
        {
            trait_type = traitType;
            this.value = value;
        }
    }

    /// <summary>
    /// Hair slot 1 holds the eyebrow mesh; the metadata value is used directly as the item index.
    /// </summary>
    private void SetEyebrowStyle(CharacterCustomization cc)
    {
        int index = (int)CurrentAvatarData["eyebrow_style"];
        cc.setHair(index, 1);
    }

    private void SetEyebrowHeight(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["eyebrow_height"];
        // Each blendshape setter passes the raw metadata float straight to the named shape; no
        // range check or scaling is done here.
        cc.setBlendshapeByName("mod_brow_height", amount, false);
    }

    private void SetHairStyle(CharacterCustomization cc)
    {
        int index = (int)CurrentAvatarData["hair_style"];
        cc.setHair(index, 0);
    }

    private void SetFacialHairStyle(CharacterCustomization cc)
    {
        int index = (int)CurrentAvatarData["facial_hair_style"];
        cc.setHair(index, 2);
    }

    private void SetHairColour(CharacterCustomization cc)
    {
        // For example, "Brown" maps to "342500FF", parsed as "#342500FF". An unknown colour name
        // throws here; a failed parse leaves the colour at its default value.
        ColorUtility.TryParseHtmlString($"#{hairColourDict[CurrentAvatarData["hair_colour"].ToString()]}", out var colour);
        CC_Property prop = new CC_Property();

        prop.propertyName = "_Hair_Color";
        prop.stringValue = colour.ToString();
        // The same colour goes to hair slots 0, 1 and 2, so head hair, eyebrows and facial hair
        // always share one colour.
        cc.setHairColor(prop, colour, 0, true);

        prop.stringValue = colour.ToString();
        cc.setHairColor(prop, colour, 1, true);

        prop.stringValue = colour.ToString();
        cc.setHairColor(prop, colour, 2, true);
    }

    /// <summary>
    /// Each clothing setter takes a uid from the metadata locally, or an item name from
    /// currentAttributes remotely. It turns that into a table index and equips it in a fixed
    /// apparel slot. Remotely, a missing attribute makes Find return null and the value read throw.
    /// </summary>
    private void SetUpperClothing(CharacterCustomization cc, bool isRemote = false)
    {
        string uid = "";

        if (!isRemote)
        {
            uid = CurrentAvatarData["upper_clothing"].ToString();
        }
        else
        {
            uid = currentAttributes.Find(attr => attr.trait_type.ToLower() == "top").value;
        }

        int index = FindCorrespondingUpperApparel(uid, cc, isRemote);
        cc.setApparel(index, 0);
    }

    private void SetLowerClothing(CharacterCustomization cc, bool isRemote = false)
    {
        string uid = "";

        if (!isRemote)
        {
            uid = CurrentAvatarData["lower_clothing"].ToString();
        }
        else
        {
            uid = currentAttributes.Find(attr => attr.trait_type.ToLower() == "bottoms").value;
        }

        int index = FindCorrespondingLowerApparel(uid, cc, isRemote);
        cc.setApparel(index, 1);
    }

    private void SetFootwear(CharacterCustomization cc, bool isRemote = false)
    {
        string uid = "";

        if (!isRemote)
        {
            uid = CurrentAvatarData["footwear"].ToString();
        }
        else
        {
            uid = currentAttributes.Find(attr => attr.trait_type.ToLower() == "footwear").value;
        }

        int index = FindCorrespondingFootwearApparel(uid, cc, isRemote);
        cc.setApparel(index, 2);
    }

    private void SetAccessory(CharacterCustomization cc, bool isRemote = false)
    {
        // A missing or JSON-null "accessory" key clears slot 3 with index 0 before any uid lookup.
        if (CurrentAvatarData["accessory"] == null)
        {
            cc.setApparel(0, 3);
            return;
        }

        string uid = "";

        if (!isRemote)
        {
            uid = CurrentAvatarData["accessory"].ToString();
        }
        else
        {
            uid = currentAttributes.Find(attr => attr.trait_type.ToLower() == "accessory").value;
        }

        int index = FindCorrespondingAccessoryApparel(uid, cc, isRemote);
        cc.setApparel(index, 3);
    }

    /// <summary>
    /// Local uids are matched against owned upper-clothing items and replaced by the last match's
    /// "name". The index counts every entry, but entries with no Mesh can never match. Example:
    /// items [no mesh, "ShirtA", "ShirtB"] and name "ShirtB" give 2; an unmatched name runs off the
    /// end, giving 3, which becomes 1.
    /// </summary>
    public int FindCorrespondingUpperApparel(string clothingUID, CharacterCustomization cc, bool isRemote = false)
    {
        // "" or "0" means nothing equipped and maps to index 0, the same value the metadata
        // defaults use.
        if (clothingUID == "" || clothingUID == "0")
        {
            return 0;
        }

        string name = "";

        // Remote data already carries the item name, so no inventory lookup is needed.
        if (isRemote)
        {
            name = clothingUID;
        }
        else
        {
            foreach (AppUpperDataNFT nft in InventoryManager.Instance.AllAppUpperNFTs)
            {
                if (clothingUID == nft.metadata["uid"].ToString())
                {
                    name = nft.metadata["name"].ToString();
                }
            }
        }

        int index = 0;

        foreach (scrObj_Apparel.Apparel appearence in cc.ApparelTables[0].Items)
        {
            if (appearence.Mesh == null)
            {
                index += 1;
            }
            else
            {
                if (name == appearence.Name)
                    break;

                index += 1;
            }
        }

        if (index >= cc.ApparelTables[0].Items.Count) // Needed in case the clothes name doesnt match the name to find
            index = 1; // Sets to default upper clothing

        return index;
    }

    /// <summary>
    /// Same search as the upper version, using owned lower-clothing items and table 1.
    /// </summary>
    public int FindCorrespondingLowerApparel(string clothingUID, CharacterCustomization cc, bool isRemote = false)
    {
        if (clothingUID == "" || clothingUID == "0")
        {
            return 0;
        }

        string name = "";

        if (isRemote)
        {
            name = clothingUID;
        }
        else
        {
            foreach (AppLowerDataNFT nft in InventoryManager.Instance.AllAppLowerNFTs)
            {
                if (clothingUID == nft.metadata["uid"].ToString())
                {
                    name = nft.metadata["name"].ToString();
                }
            }
        }

        int index = 0;

        foreach (scrObj_Apparel.Apparel appearence in cc.ApparelTables[1].Items)
        {
            if (appearence.Mesh == null)
            {
                index += 1;
            }
            else
            {
                if (name == appearence.Name)
                    break;

                index += 1;
            }
        }

        if (index >= cc.ApparelTables[1].Items.Count) // Needed in case the clothes name doesnt match the name to find
            index = 1; // Sets to default lower clothing


        return index;
    }

    /// <summary>
    /// Same search as the upper version, using owned footwear and table 2.
    /// </summary>
    public int FindCorrespondingFootwearApparel(string clothingUID, CharacterCustomization cc, bool isRemote = false)
    {
        if (clothingUID == "" || clothingUID == "0")
        {
            return 0;
        }

        string name = "";

        if (isRemote)
        {
            name = clothingUID;
        }
        else
        {
            foreach (FootwearDataNFT nft in InventoryManager.Instance.AllFootwearNFTs)
            {
                if (clothingUID == nft.metadata["uid"].ToString())
                {
                    name = nft.metadata["name"].ToString();
                }
            }
        }

        int index = 0;

        foreach (scrObj_Apparel.Apparel appearence in cc.ApparelTables[2].Items)
        {
            if (appearence.Mesh == null)
            {
                index += 1;
            }
            else
            {
                if (name == appearence.Name)
                    break;

                index += 1;
            }
        }

        if (index >= cc.ApparelTables[2].Items.Count) // Needed in case the clothes name doesnt match the name to find
            index = 1; // Sets to default footwear


        return index;
    }

    /// <summary>
    /// Same search as the upper version, using owned accessories and table 3. One difference: with
    /// no owned accessories, a local uid maps to 0 (none) instead of falling through to the default
    /// index 1.
    /// </summary>
    public int FindCorrespondingAccessoryApparel(string clothingUID, CharacterCustomization cc, bool isRemote = false)
    {
        if (clothingUID == "" || clothingUID == "0")
        {
            return 0;
        }

        if (!isRemote && InventoryManager.Instance.AllAccessoryNFTs.Count <= 0)
        {
            return 0;
        }

        string name = "";

        if (isRemote)
        {
            name = clothingUID;
        }
        else
        {
            foreach (AccessoryDataNFT nft in InventoryManager.Instance.AllAccessoryNFTs)
            {
                if (clothingUID == nft.metadata["uid"].ToString())
                {
                    name = nft.metadata["name"].ToString();
                }
            }
        }

        int index = 0;

        foreach (scrObj_Apparel.Apparel appearence in cc.ApparelTables[3].Items)
        {
            if (appearence.Mesh == null)
            {
                index += 1;
            }
            else
            {
                if (name == appearence.Name)
                    break;

                index += 1;
            }
        }

        if (index >= cc.ApparelTables[3].Items.Count) // Needed in case the clothes name doesnt match the name to find
            index = 1; // Sets to default accessory


        return index;
    }

    /// <summary>
    /// Finds the skin type's position in ethnicities; the last match wins, and no match leaves 0.
    /// Gender must be "Male" or "Female", since otherwise the texture lists stay null and the
    /// lookups below throw.
    /// </summary>
    private void SetEthnicity(CharacterCustomization cc)
    {
        string skinType = CurrentAvatarData["skin_type"].ToString();

        List<string> bodyObjects = null;
        List<string> headObjects = null;

        if (CurrentAvatarData["gender"].ToString() == "Male")
        {
            bodyObjects = ethnicityBodyObjects_M;
            headObjects = ethnicityHeadObjects_M;
        }
        else if (CurrentAvatarData["gender"].ToString() == "Female")
        {
            bodyObjects = ethnicityBodyObjects_F;
            headObjects = ethnicityHeadObjects_F;
        }

        int skinIndex = 0;
        for (int i = 0; i < ethnicities.Count; i++)
        {
            if (skinType == ethnicities[i])
            {
                skinIndex = i;
            }
        }

        // Body and head get textures from the same index, so each gender's body and head lists
        // must follow the ethnicities order.
        CC_Property prop = new CC_Property();
        prop.propertyName = "_Skin_Texture";
        prop.stringValue = bodyObjects[skinIndex];
        prop.meshTag = "AvatarBody";
        cc.setTextureProperty(prop, false);

        prop = new CC_Property();
        prop.propertyName = "_Skin_Texture";
        prop.stringValue = headObjects[skinIndex];
        prop.meshTag = "AvatarHead";
        cc.setTextureProperty(prop, false);

        // No longer need to expose bodyshapes
        cc.setBlendshapeByName(ethnicities[skinIndex], 1f, true);
    }

    private void SetFatness(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["fat"];
        cc.setBlendshapeByName("shp_body_fat", amount, false);
    }
    /// <summary>
    /// The value goes both to a float property of the same name and to the blendshape.
    /// </summary>
    private void SetMuscle(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["muscle"];

        // Other attributes failed to update, so this is what had to be done
        CC_Property prop = new CC_Property();
        prop.propertyName = "shp_body_muscular";
        prop.floatValue = amount;

        cc.setFloatProperty(prop);
        cc.setBlendshapeByName("shp_body_muscular", amount, false);
    }

    /// <summary>
    /// Only the float property is set; wrinkles get no blendshape.
    /// </summary>
    private void SetWrinkles(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["wrinkles"];

        // Other attributes failed to update, so this is what had to be done
        CC_Property prop = new CC_Property();
        prop.propertyName = "_Wrinkles";
        prop.floatValue = amount;

        // Applies same edit to the AvatarBody mesh
        cc.setFloatProperty(prop);
    }

    /// <summary>
    /// The tattoo values are used as list indices, so each must be within tattooObjects or
    /// tattooBodyObjects.
    /// </summary>
    private void SetTattoo(CharacterCustomization cc)
    {
        // Head Tattoo
        int index = (int)CurrentAvatarData["tattoo"];

        CC_Property prop = new CC_Property();
        prop.stringValue = tattooObjects[index];
        prop.propertyName = "_Overlay";
        prop.meshTag = "AvatarHead";
        cc.setTextureProperty(prop, false);

        // Body Tattoo
        index = (int)CurrentAvatarData["bodytattoo"];

        prop = new CC_Property();
        prop.stringValue = tattooBodyObjects[index];
        prop.propertyName = "_Overlay";
        prop.meshTag = "AvatarBody";
        cc.setTextureProperty(prop, false);
    }

    private void SetJawHeight(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["jaw_height"];
        cc.setBlendshapeByName("mod_jaw_height", amount, false);
    }
    private void SetJawWidth(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["jaw_width"];
        cc.setBlendshapeByName("mod_jaw_width", amount, false);
    }

    private void SetUnderbite(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["underbite"];
        cc.setBlendshapeByName("mod_underbite", amount, false);
    }

    private void SetChinSize(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["chin_size"];
        cc.setBlendshapeByName("mod_chin_size", amount, false);
    }
    private void SetChinWidth(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["chin_width"];
        cc.setBlendshapeByName("mod_chin_width", amount, false);
    }

    private void SetChinHeight(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["chin_height"];
        cc.setBlendshapeByName("mod_chin_height", amount, false);
    }

    private void SetEyeColour(CharacterCustomization cc)
    {
        // A missing or JSON-null key skips eye colour, leaving the model's current colour; stored
        // values look like "805740FF" and get a '#' added before parsing.
        if (CurrentAvatarData["eye_colour"] == null) return;

        ColorUtility.TryParseHtmlString($"#{CurrentAvatarData["eye_colour"]}", out var colour);
        CC_Property prop = new CC_Property();

        prop.stringValue = colour.ToString();
        prop.propertyName = "_Eye_Color";

        // The hair colour routine is reused for eyes with the "_Eye_Color" property, passing false
        // where the hair calls pass true.
        cc.setHairColor(prop, colour, 0, false);
    }

    private void SetEyeSize(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["eye_size"];
        cc.setBlendshapeByName("mod_eyes_size", amount, false);
    }

    private void SetEyeHeight(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["eye_height"];
        cc.setBlendshapeByName("mod_eyes_height", amount, false);
    }

    private void SetEyeDepth(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["eye_depth"];
        cc.setBlendshapeByName("mod_eyes_deptht", amount, false);
    }

    private void SetEyeNarrow(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["eye_narrow"];
        cc.setBlendshapeByName("mod_eyes_narrow", amount, false);
    }

    private void SetMouthSize(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["mouth_size"];
        cc.setBlendshapeByName("mod_mouth_size", amount, false);
    }

    private void SetMouthHeight(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["mouth_height"];
        cc.setBlendshapeByName("mod_mouth_height", amount, false);
    }

    private void SetNoseSize(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["nose_size"];
        cc.setBlendshapeByName("mod_nose_size", amount, false);
    }

    private void SetNoseCurve(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["nose_curve"];
        cc.setBlendshapeByName("mod_nose_curve", amount, false);
    }
    private void SetNoseDepth(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["nose_depth"];
        cc.setBlendshapeByName("mod_nose_tip", amount, false);
    }
    private void SetNoseTip(CharacterCustomization cc)
    {
        float amount = (float)CurrentAvatarData["nose_upturned"];
        cc.setBlendshapeByName("mod_nose_tip_angle", amount, false);
    }

    // This function is to add the clothes to the table
    public void AddClothingToApparelTable(List<string> clothingNames) // Send the name of clothes that are invalid
    {
        Debug.Log($"AvatarManager:: AddClothingToApparelTable()");

        for (int bundleIndex = 0; bundleIndex < 4; bundleIndex++)
        {
            List<GameObject> loadedItems = new List<GameObject>(0);

            AssetBundle bundle = loadedBundles[bundleIndex];

            // Unity returns asset paths in lowercase, so the name is lowercased and matched as a
            // substring; the first path containing it is used.
            string[] names = bundle.GetAllAssetNames();

            string fileName = "";
            foreach (string name in names)
            {
                if (name.Contains(clothingNames[bundleIndex].ToLowerInvariant()))
                {
                    fileName = name;
                    break;
                }
            }

            GameObject loadedItem = bundle.LoadAsset<GameObject>(fileName);

            loadedItems.Add(loadedItem);

            // The table is only updated when it already holds an entry whose name exactly matches.
            foreach (scrObj_Apparel.Apparel apparel in apparelTables_M[bundleIndex].Items)
            {
                if (apparel.Name == clothingNames[bundleIndex])
                {
                    StartCoroutine(UpdateAddApparelTable(apparelTables_M[bundleIndex], loadedItems));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies the table so its items can be walked while entries are written back into
    /// mainTable.Items. Nothing runs before the final yield, so the whole update finishes within
    /// the StartCoroutine call.
    /// </summary>
    private IEnumerator UpdateAddApparelTable(scrObj_Apparel mainTable, List<GameObject> loadedItems)
    {
        scrObj_Apparel newApparelTable = Instantiate(mainTable);

        int index = 0;
        foreach (GameObject loadedItem in loadedItems)
        {
            foreach (scrObj_Apparel.Apparel apparel in newApparelTable.Items)
            {
                // Matching uses the loaded GameObject's own name, so the bundle asset must be
                // named exactly like the apparel entry.
                if (loadedItem.name == apparel.Name)
                {
                    scrObj_Apparel.Apparel newItem = apparel;
                    newItem.Mesh = loadedItem;
                    mainTable.Items[index] = newItem;

                    break;
                }

                // The position is tracked by hand so a match can be written to the same index in
                // mainTable. Reaching the end resets it to 0 for the next item.
                index += 1;
                if (index >= newApparelTable.Items.Count)
                {
                    index = 0;
                    break;
                }
            }
        }

        Destroy(newApparelTable);

        yield break;
    }

    /// <summary>
    /// Mirror of the add routine: a matched entry gets its Mesh cleared, which makes the
    /// FindCorresponding* methods skip it. Every name in the list is tried against this one table.
    /// </summary>
    private IEnumerator UpdateRemoveApparelTable(scrObj_Apparel mainTable, List<string> clothingNames)
    {
        scrObj_Apparel newApparelTable = Instantiate(mainTable);

        int index = 0;
        foreach (string clothingname in clothingNames)
        {
            foreach (scrObj_Apparel.Apparel apparel in newApparelTable.Items)
            {
                if (clothingname == apparel.Name)
                {
                    scrObj_Apparel.Apparel newItem = apparel;
                    newItem.Mesh = null;
                    mainTable.Items[index] = newItem;

                    break;
                }

                index += 1;
                if (index >= newApparelTable.Items.Count)
                {
                    index = 0;
                    break;
                }
            }
        }

        Destroy(newApparelTable);

        yield break;
    }

    /// <summary>
    /// An empty list returns at once. Otherwise clothingNames needs entries 0 to 3, one per table.
    /// A name the player still owns leaves that table unchanged.
    /// </summary>
    public void RemoveClothingFromApparelTable(List<string> clothingNames)
    {
        for (int bundleIndex = 0; bundleIndex < 4; bundleIndex++)
        {
            if (clothingNames.Count == 0)
            {
                return;
            }

            foreach (scrObj_Apparel.Apparel apparel in apparelTables_M[bundleIndex].Items)
            {
                if (apparel.Name == clothingNames[bundleIndex])
                {
                    if (PlayerHasItem(clothingNames[bundleIndex]))
                    {
                        break;
                    }
                    StartCoroutine(UpdateRemoveApparelTable(apparelTables_M[bundleIndex], clothingNames));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True if any owned upper, lower, footwear or accessory item has a "name" exactly equal to
    /// clothingName; it stops at the first match.
    /// </summary>
    private bool PlayerHasItem(string clothingName)
    {
        bool has = false;

        foreach (AppUpperDataNFT nft in InventoryManager.Instance.AllAppUpperNFTs)
        {
            if (nft.metadata["name"].ToString() == clothingName)
            {
                has = true;
                return has;
            }
        }

        foreach (AppLowerDataNFT nft in InventoryManager.Instance.AllAppLowerNFTs)
        {
            if (nft.metadata["name"].ToString() == clothingName)
            {
                has = true;
                return has;
            }
        }

        foreach (FootwearDataNFT nft in InventoryManager.Instance.AllFootwearNFTs)
        {
            if (nft.metadata["name"].ToString() == clothingName)
            {
                has = true;
                return has;
            }
        }

        foreach (AccessoryDataNFT nft in InventoryManager.Instance.AllAccessoryNFTs)
        {
            if (nft.metadata["name"].ToString() == clothingName)
            {
                has = true;
                return has;
            }
        }

        return has;
    }
    #endregion
}
