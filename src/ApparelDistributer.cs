/*
 * Keeps four pools cloned from the character's apparel tables and mints items from them as NFTs.
 * Awake chooses a mode by scene name. Generator mode also reads a local JSON file of mint counts
 * per name and removes already minted entries from the pools. Customiser mode only clones the
 * tables. MintApparel builds a metadata JObject and an attributes list for the chosen item,
 * uploads its picture, and sends both to GameServerIntegrate. For non-default items it then raises
 * the stored mint count and drops the item from its pool, so the random pickers return indices
 * into the entries that remain.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System.IO;
using CC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ApparelDistributer : MonoBehaviour
{
    /// <summary>
    /// Maps "&lt;apparel name&gt; MintCount" to how many times that name was minted; read from and
    /// written to ApparelMintData.txt.
    /// </summary>
    private Newtonsoft.Json.Linq.JObject mintedApparelData;
    /// <summary>
    /// Metadata of the item being minted, rebuilt by SetRequiredMetadata on every mint pass.
    /// </summary>
    private Newtonsoft.Json.Linq.JObject apparelData;

    /// <summary>
    /// In generator mode a value of 0 is raised to 1.
    /// </summary>
    [SerializeField] private int mintAmount; //how many times you want to mint the same apparel

    public List<scrObj_Apparel> apparelPools;

    /// <summary>
    /// Key names for the metadata fields, read at indices 0–14, so the list needs at least 15
    /// entries; MintApparel later reads the keys "name", "description" and "uid", so those have to
    /// be among them.
    /// </summary>
    [SerializeField] private List<string> metadataNames;

    /// <summary>
    /// Traits sent as the JSON attributes array; reset to two defaults before each mint.
    /// </summary>
    [SerializeField] List<Attribute> attributes;

    private void Awake()
    {
        if(SceneManager.GetActiveScene().name == "AvatarGeneration")
        {
          InitGenerator();
        }
        else if (SceneManager.GetActiveScene().name == "AvatarCustomiser")
        {
          InitCustomiser();
        }
    }

    private void InitializeAttributes()
    {
        // type and clothing_type are the only traits; UpdateAttribute can change their values but
        // never adds a trait.
        attributes = new List<Attribute>
        {
            new Attribute("type", "Common"),
            new Attribute("clothing_type", "Upper")
        };
    }

    /// <summary>
    /// Sets the value of the first attribute whose trait_type matches; an unknown name leaves the
    /// list unchanged.
    /// </summary>
    private void UpdateAttribute(string attributeName, string value)
    {
        int index = 0;
        foreach (var attribute in attributes)
        {
            if(attribute.trait_type == attributeName)
            {
                attributes[index].value = value;
                break;
            }
            index++;
        }
        JArray jsonArray = ConvertListToJsonArray(attributes);
        string updatedJsonString = jsonArray.ToString(Formatting.None);
    }

    /// <summary>
    /// Produces, for example, [{"trait_type":"type","value":"Common"}, …] in list order.
    /// </summary>
    public JArray ConvertListToJsonArray(List<Attribute> attributes)
    {
        JArray jsonArray = new JArray();

        foreach (Attribute attribute in attributes)
        {
            // Create a JSON object for each Attribute
            JObject jsonObject = new JObject
            {
                { "trait_type", attribute.trait_type },
                { "value", attribute.value }
            };

            // Add the JSON object to the JSON array
            jsonArray.Add(jsonObject);
        }

        return jsonArray;
    }

    private void InitGenerator()
    {
        // Clones the four tables so that removing minted entries leaves the generator's own tables
        // untouched.
        AvatarGenerator generator = GetComponent<AvatarGenerator>();

        apparelPools = new();

        apparelPools.Add(Instantiate(generator.cc.ApparelTables[0]));
        apparelPools.Add(Instantiate(generator.cc.ApparelTables[1]));
        apparelPools.Add(Instantiate(generator.cc.ApparelTables[2]));
        apparelPools.Add(Instantiate(generator.cc.ApparelTables[3]));

        if(mintAmount == 0)
        {
            mintAmount = 1;
        }

        // Counts have to be loaded before LoadApparelTable, which removes entries based on them.
        LoadMintedApparelJSON();
        LoadApparelTable();
    }

    private void InitCustomiser()
    {
        AvatarCustomiser customiser = GetComponent<AvatarCustomiser>();

        apparelPools = new();

        apparelPools.Add(Instantiate(customiser.cc.ApparelTables[0]));
        apparelPools.Add(Instantiate(customiser.cc.ApparelTables[1]));
        apparelPools.Add(Instantiate(customiser.cc.ApparelTables[2]));
        apparelPools.Add(Instantiate(customiser.cc.ApparelTables[3]));
    }

    public void LoadMintedApparelJSON()
    {
        mintedApparelData = new Newtonsoft.Json.Linq.JObject();
        // A missing folder is created with an empty file; an empty file means no mints and leaves
        // the object empty.
        string directory = Application.persistentDataPath + "/ApparelMintData/";
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(directory + "ApparelMintData.txt", "");
        }
        if(File.ReadAllText(directory + "ApparelMintData.txt") != "")
        {
            string jsonFile = File.ReadAllText(directory + "ApparelMintData.txt");
            mintedApparelData = Newtonsoft.Json.Linq.JObject.Parse(jsonFile);
        }
    }

    public void SaveMintedApparelJSON()
    {
        string directory = Application.persistentDataPath + "/ApparelMintData/";
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        // The whole object is rewritten each time, for example {"Hat MintCount": 2}.
        File.WriteAllText(directory + "ApparelMintData.txt", mintedApparelData.ToString());
    }

    private void LoadApparelTable()
    {
        //for each apparel table
        for (int i = 0; i < 4; i++)
        {
            // Removals are collected first and applied after the loop, because removing from Items
            // while enumerating it would throw.
            List<scrObj_Apparel.Apparel> toRemove = new();
            foreach(var apparel in apparelPools[i].Items)
            {
                if(mintedApparelData[apparel.Name + " MintCount"] != null)
                {
                    // A name is handled only once even when the pool lists it several times, since
                    // its entries are already in toRemove after the first.
                    if(!isAlreadyLoadedName(apparel.Name, toRemove))
                    {
                        int mintCount = (int)mintedApparelData[apparel.Name + " MintCount"];
                        // Example: three "Hat" entries with a count of 2 give the first two
                        // distinct Hat entries to remove, leaving one available; a count of 1 or
                        // less removes only the entry met first.
                        if(mintCount > 1)
                        {
                            foreach (var item in ReturnMintedApparel(i, apparel.Name, mintCount))
                            {
                                toRemove.Add(item);
                            }
                        }
                        else
                        {
                            toRemove.Add(apparel);
                        }
                    }
                }
            }
            foreach (var item in toRemove)
            {
                // Remove drops the first element equal to item, one per collected entry.
                apparelPools[i].Items.Remove(item);
            }
        }
    }

    /// <summary>
    /// True when any entry in toRemove has the same hash code; the whole list is scanned without
    /// stopping early.
    /// </summary>
    private bool isAlreadyLoadedHash(int apparelHash, List<scrObj_Apparel.Apparel> toRemove)
    {
        bool temp = false;
        foreach (var item in toRemove)
        {
            if(item.GetHashCode() == apparelHash)
            {
                temp = true;
            }
        }
        return temp;
    }

    private bool isAlreadyLoadedName(string apparelName, List<scrObj_Apparel.Apparel> toRemove)
    {
        bool temp = false;
        foreach (var item in toRemove)
        {
            if(item.Name == apparelName)
            {
                temp = true;
            }
        }
        return temp;
    }

    /// <summary>
    /// Collects up to mintCount entries named apparelName; each pass takes the first one whose hash
    /// code is not yet collected, and passes beyond the available entries add nothing.
    /// </summary>
    private List<scrObj_Apparel.Apparel> ReturnMintedApparel(int apparelTable, string apparelName, int mintCount)
    {
        List<scrObj_Apparel.Apparel> items = new List<scrObj_Apparel.Apparel>();
        for (int i = 0; i < mintCount; i++)
        {
            foreach (var item in apparelPools[apparelTable].Items)
            {
                if(!isAlreadyLoadedHash(item.GetHashCode(), items))
                {
                    if(item.Name == apparelName)
                    {
                        items.Add(item);
                        break;
                    }
                }
            }
        }
        return items;
    }

    public int GetRandomUpperClothing()
    {
        // The upper bound is exclusive, so with 10 items this returns 2–9 and never indices 0 or
        // 1.
        return UnityEngine.Random.Range(2,apparelPools[0].Items.Count); //first two items will always be top and shirt
    }

    public int GetRandomLowerClothing()
    {
        return UnityEngine.Random.Range(2,apparelPools[1].Items.Count); //first two items will always be pants and shorts
    }

    public int GetRandomFootwearClothing()
    {
        return UnityEngine.Random.Range(2,apparelPools[2].Items.Count); //first two items will always be shoes and slides
    }

    public int GetRandomAccessoryClothing()
    {
        // Accessories have no reserved slots, so any index from 0 to Count-1 can come back.
        return UnityEngine.Random.Range(0,apparelPools[3].Items.Count);
    }

    private string GenerateUID()
    {
        return Guid.NewGuid().ToString();
    }

    private void SetRequiredMetadata(scrObj_Apparel.Apparel apparel, bool isDefault, int apparelType) 
    {
        // Attributes are reset first so that values from the previous mint do not carry over.
        InitializeAttributes();

        string apparelName = apparel.Name;
        string apparelTypeString = "";

        // apparelType follows the pool order 0–3; the clothing_type trait uses Top and Bottoms for
        // the first two, while the metadata field keeps Upper and Lower.
        switch (apparelType)
        {
            case 0:
                apparelTypeString = "Upper";
                UpdateAttribute("clothing_type", "Top");
                break;
            case 1:
                apparelTypeString = "Lower";
                UpdateAttribute("clothing_type", "Bottoms");
                break;
            case 2:
                apparelTypeString = "Footwear";
                UpdateAttribute("clothing_type", apparelTypeString);
                break;
            case 3:
                apparelTypeString = "Accessory";
                UpdateAttribute("clothing_type", apparelTypeString);
                break;
        }

        string description = "";

        if(isDefault)
        {
            description = $"Versus-X Default Avatar Apparel Item.";
        }
        else
        {
            description = $"Versus-X Avatar Apparel Item.";
        }
        string rarity = "Common";
        UpdateAttribute("type", rarity);

        string apparelVXMBonus = "0";
        string lifespan = "0";
        string momentum = "0";
        string handling = "0";
        string hands = "Right";

        // Each call gets a new GUID, so every minted copy has its own uid.
        string uid = GenerateUID();
        string stateduid = "0";
        string scriptUnlocked = "0";
        string boosterPackUrl = "0";
        string premiumOffer = "0";


        // Fields are added by position in metadataNames, and Add throws if two names are equal;
        // attributes starts empty and is filled in MintApparel.
        apparelData = new Newtonsoft.Json.Linq.JObject();
        apparelData.Add(metadataNames[0], apparelName);
        apparelData.Add(metadataNames[1], description);
        apparelData.Add(metadataNames[2], rarity);
        apparelData.Add(metadataNames[3], apparelVXMBonus);
        apparelData.Add(metadataNames[4], lifespan);
        apparelData.Add(metadataNames[5], momentum);
        apparelData.Add(metadataNames[6], handling);
        apparelData.Add(metadataNames[7], hands);
        apparelData.Add(metadataNames[8], uid);
        apparelData.Add(metadataNames[9], isDefault.ToString());
        apparelData.Add(metadataNames[10], stateduid);
        apparelData.Add(metadataNames[11], scriptUnlocked);
        apparelData.Add(metadataNames[12], boosterPackUrl);
        apparelData.Add(metadataNames[13], apparelTypeString);
        apparelData.Add(metadataNames[14], premiumOffer);
        apparelData.Add("attributes", new Newtonsoft.Json.Linq.JArray());
    }

    private async Task<string> UploadToIPFS(Texture2D image)
    {
        return await GameServerIntegrate.UploadToIPFS(image);
    }

    public async Task<string> MintApparel(string apparelName, int apparelTable, bool isDefault)
    {
        // An item without a mesh is not minted, and "0" is returned instead of a uid.
        scrObj_Apparel.Apparel apparel = FindCorrespondingApparel(apparelTable,apparelName);
        if(apparel.Mesh == null) return "0";
        // Each pass builds new metadata and a new uid, so mintAmount copies are created; the uid
        // returned is the one from the last pass.
        for (int i = 0; i < mintAmount; i++)
        {
            SetRequiredMetadata(apparel, isDefault, apparelTable);

            string image_uid = await UploadToIPFS(apparel.PFP);
            // The upload result goes into image_url, and the current attributes replace the empty
            // array.
            apparelData["image_url"] = image_uid;
            apparelData["attributes"] = ConvertListToJsonArray(attributes);

            string name = apparelData["name"].ToString();
            string description = apparelData["description"].ToString();
            string address = BlockchainApi.instance.GetWalletAddress();

            if(address == "")
            {
                address = "0x1234567890abcdef1234567890abcdef12345678";
            }
            
            // Awaited so that each copy is created before its count is saved and before the next
            // pass.
            await GameServerIntegrate.CreateApparelNFT(name, description, apparelData, isDefault.ToString(), address);

            // Only non-default items are counted: a new name starts at 1 and an existing count
            // rises by one, saved after each copy, so two passes on a new name leave a count of 2.
            if(!isDefault)
            {
                int mintCount = 1;
                if(mintedApparelData[apparel.Name + " MintCount"] == null)
                {
                    mintedApparelData.Add(apparel.Name + " MintCount", mintCount);
                }
                else if(mintedApparelData[apparel.Name + " MintCount"] != null)
                {
                    mintCount = (int)mintedApparelData[apparel.Name + " MintCount"];
                    mintCount++;
                    mintedApparelData[apparel.Name + " MintCount"] = mintCount;
                }

                SaveMintedApparelJSON();
            }
        }

        // After removal the item can no longer be chosen from this pool.
        if(!isDefault)
        {
            apparelPools[apparelTable].Items.Remove(apparel);
        }

        return apparelData["uid"].ToString();
    }

    private scrObj_Apparel.Apparel FindCorrespondingApparel(int apparelType, string clothingName)
    {
        int count = 0;
        // An empty or "0" name returns the first entry of the pool.
        if(clothingName == "" || clothingName == "0")
        {
            return apparelPools[apparelType].Items[count];
        }
        // count tracks the position of the current entry; entries without a mesh are never matched
        // but are still counted, so the index stays aligned. Example: [no mesh, A, B] searched for
        // B gives index 2.
        foreach(var apparel in apparelPools[apparelType].Items)
        {
            if(apparel.Mesh == null)
            {
                count++;
            }
            else
            {
                if(clothingName == apparel.Name)
                {
                    break;
                }
                count++;
            }
        }
        // If nothing matches, count ends at Items.Count, past the end of the list, so callers have
        // to pass a name that is present with a mesh.
        return apparelPools[apparelType].Items[count];
    }

    /// <summary>
    /// One trait pair, written out by ConvertListToJsonArray under the keys trait_type and value.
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
}
