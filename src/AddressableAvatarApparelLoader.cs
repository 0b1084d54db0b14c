/*
 * Downloads or reuses four apparel asset bundles, one per category index 0–3 (upper, lower,
 * footwear, accessory). It keeps only the prefabs the player owns and puts their meshes into the
 * matching apparel tables. InitLoad runs the whole sequence: DatabaseManager callbacks first fill
 * apparelBundleVersions and apparelBundlePaths, then each category is loaded in turn, and the
 * tables are rewritten last. LoadAvatarApparel compares a per-category version stored in
 * PlayerPrefs with the server version to choose between the cached file and a fresh download with
 * retries. Progress and errors go to LoadingPanel, and each loaded bundle is also handed to
 * AvatarManager under its category index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CC;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.IO;
using Firebase.Firestore;

public class AddressableAvatarApparelLoader : MonoBehaviour
{
    /// <summary>
    /// Single live instance; Start destroys any later copy, so only the first one survives.
    /// </summary>
    public static AddressableAvatarApparelLoader instance;

    /// <summary>
    /// Tables whose Items get their Mesh replaced by bundle prefabs with the same name; InitLoad
    /// pairs them with categories 0–3 in this order.
    /// </summary>
    [SerializeField] private scrObj_Apparel UpperApparelTable;
    [SerializeField] private scrObj_Apparel LowerApparelTable;
    [SerializeField] private scrObj_Apparel FootwearApparelTable;
    [SerializeField] private scrObj_Apparel AccessoryApparelTable;

    /// <summary>
    /// Owned prefabs per category, replaced by LoadBundleAssets and read by UpdateApparelTable.
    /// </summary>
    [SerializeField] private List<GameObject> loadedUpperApparel;
    [SerializeField] private List<GameObject> loadedLowerApparel;
    [SerializeField] private List<GameObject> loadedFootwearApparel;
    [SerializeField] private List<GameObject> loadedAccessoryApparel;

    /// <summary>
    /// Set by the URL callback; AvatarApparelUrls is indexed by category, so it has to be filled
    /// before any download starts.
    /// </summary>
    private AssetBundleData apparelBundlePaths; 
    /// <summary>
    /// Server version per category, index i being category i; LoadAvatarApparel reads it, so it has
    /// to be set first.
    /// </summary>
    private List<int> apparelBundleVersions;

    [SerializeField] bool refreshAddressableApparelGroups;

    void Start()
    {
        if(instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        // Only this scene starts loading on its own here; elsewhere InitLoad is public and has to
        // be started from outside.
        if(SceneManager.GetActiveScene().name == "CC_Showcase_Scene 1")
        {
            StartCoroutine(SecondaryLoad());
        }
    }

    IEnumerator SecondaryLoad()
    {
        // The panel is opened first because LoadAvatarApparel writes progress and error text into
        // it.
        LoadingPanel.instance.OpenPanel();
        yield return StartCoroutine(InitLoad());
        LoadingPanel.instance.ClosePanel();
    }

    public IEnumerator InitLoad()
    {
        // The two database calls are yielded in order so that versions and URLs are in place
        // before any category is loaded.
        yield return DatabaseManager.instance.GetAssetBundleVersions(GetAssetBundleVersions);
        yield return DatabaseManager.instance.GetAssetBundleURLs(GetAssetBundleURLs);
        CreateBundleDirectory();

        // Categories load one after another, each with up to 3 attempts and a base retry delay of
        // 2 seconds; the next category starts only after the previous one has finished or given
        // up.
        yield return LoadAvatarApparel(0, 3, 2f);
        yield return LoadAvatarApparel(1, 3, 2f);
        yield return LoadAvatarApparel(2, 3, 2f);
        yield return LoadAvatarApparel(3, 3, 2f);

        // Tables are updated only after all four lists are set; a category that failed to load
        // keeps whatever list it already had.
        yield return UpdateApparelTable(UpperApparelTable, loadedUpperApparel);
        yield return UpdateApparelTable(LowerApparelTable, loadedLowerApparel);
        yield return UpdateApparelTable(FootwearApparelTable, loadedFootwearApparel);
        yield return UpdateApparelTable(AccessoryApparelTable, loadedAccessoryApparel);
    }

    private void GetAssetBundleVersions(AssetBundleVersionControl abvc)
    {
        List<int> apparelVersions = new();
        foreach (int version in abvc.ApparelAssetBundleVersions)
        {
            apparelVersions.Add(version);
        }
        apparelBundleVersions = apparelVersions;
    }
    
    private void GetAssetBundleURLs(AssetBundleData data)
    {
        apparelBundlePaths = data;
    }

    private IEnumerator UpdateApparelTable(scrObj_Apparel mainTable, List<GameObject> loadedItems)
    {
        // Iterates a clone so that writes into mainTable.Items by index do not disturb the
        // foreach; the clone is destroyed at the end.
        var tempTable = Instantiate(mainTable);
        // tableIndex follows the position inside the clone: it rises with each inner step and
        // resets to 0 after every full pass, so a match writes back to the same slot. Example:
        // with 5 items and a match at the third, the copy goes to Items[2].
        int tableIndex = 0;
        foreach (GameObject item in loadedItems)
        {
            foreach (scrObj_Apparel.Apparel apparel in tempTable.Items)
            {
                if(item.name == apparel.Name)
                {
                    // The matched entry gets the bundle prefab as its Mesh and is stored back at
                    // the same index; entries with no loaded prefab keep their current Mesh.
                    var tem = apparel;
                    tem.Mesh = item;
                    mainTable.Items[tableIndex] = tem;
                }
                tableIndex++;
                if(tableIndex >= tempTable.Items.Count)
                {
                    tableIndex = 0;
                    break;
                }
            }
        }
        Destroy(tempTable);
        yield break;
    }

    private IEnumerator LoadAvatarApparel(int category, int retryCount = 3, float retryDelay = 2f)
    {
        // PlayerPrefs key such as apparel_bundle_version_2 for footwear; a missing key reads as 0.
        string versionKey = $"apparel_bundle_version_{category}";
        int localVersion = PlayerPrefs.GetInt(versionKey, 0);
        int newVersion = apparelBundleVersions[category];

        string saveDirectory = Path.Combine(Application.persistentDataPath, "Apparel Bundles");
        string savePath = Path.Combine(saveDirectory, $"apparel_bundle_{category}.bundle");
        bool hasCache = File.Exists(savePath);

        // The cache is used only when the stored version equals the server version and the file
        // exists.
        if(localVersion == newVersion && hasCache)
        {
            AssetBundle loadedBundle = AssetBundle.LoadFromFile(savePath);
            if(loadedBundle != null) {
                Debug.Log($"Loaded cached Apparel AssetBundle v{localVersion} for category {category}");
                AvatarManager.instance.loadedBundles[category] = loadedBundle;
                yield return LoadBundleAssets(category, loadedBundle);
                yield break;
            }
            else
            {
                // A file that fails to load is deleted and hasCache is cleared, so the fallback
                // below will not try it.
                Debug.LogWarning($"Cached Apparel AssetBundle for category {category} is corrupted, deleting... and proceeding with download");
                File.Delete(savePath);

                hasCache = false;
            }
        }

        // Each attempt makes a new request; the loop ends on the first bundle that loads or after
        // retryCount attempts.
        int attempt = 1;
        while(attempt <= retryCount)
        {
            using(UnityWebRequest webRequest = UnityWebRequest.Get(apparelBundlePaths.AvatarApparelUrls[category]))
            {
                webRequest.SendWebRequest();

                // Polls every 0.25 s to show progress; category 1 at 0.42 progress shows 2/4
                // (42%).
                while(!webRequest.isDone)
                {
                    string loadingText = $"Clothing Essentials {category + 1}/4 ({Mathf.RoundToInt(webRequest.downloadProgress * 100f)}%)";
                    LoadingPanel.instance.SetLoadingText(loadingText);
                    yield return new WaitForSeconds(0.25f);
                }

                if(webRequest.result == UnityWebRequest.Result.Success)
                {
                    if(!Directory.Exists(saveDirectory))
                    {
                        Directory.CreateDirectory(saveDirectory);
                    }

                    // The bytes are written to disk before loading, so the bundle comes from the
                    // same path the cache check uses next time.
                    File.WriteAllBytes(savePath, webRequest.downloadHandler.data);
                    Debug.Log("Apparel AssetBundle saved to " + savePath);

                    AssetBundle bundle = AssetBundle.LoadFromFile(savePath);
                    if(bundle == null)
                    {
                        Debug.LogError("Failed to load Apparel AssetBundle after saving. Retrying...");
                        if(File.Exists(savePath))
                        {
                            File.Delete(savePath);
                        }
                        // A saved bundle that will not load is deleted, and the next attempt
                        // starts at once without the retry delay.
                        if(attempt >= retryCount)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // The version is stored only after the bundle loads, so a failed download
                        // never marks the cache as current.
                        PlayerPrefs.SetInt(versionKey, newVersion);
                        PlayerPrefs.Save();

                        AvatarManager.instance.loadedBundles[category] = bundle;
                        yield return LoadBundleAssets(category, bundle);
                        yield break;
                    }
                }
                else
                {
                    Debug.LogWarning($"Download failed (attempt {attempt}/{retryCount}): {webRequest.error}");

                    if(attempt < retryCount)
                    {
                        // Linear backoff: with a 2 s delay, a failure on attempt 1 waits 2 s and
                        // one on attempt 2 waits 4 s; the last attempt stops without waiting.
                        yield return new WaitForSeconds(retryDelay * attempt);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            attempt++;
        }

        // Reached only when no attempt produced a usable bundle; hasCache is still true when a
        // file of an older version existed, and that file is used only if LoadFromFile succeeds.
        if(hasCache)
        {
            Debug.LogWarning($"Failed to download updated Apparel AssetBundle for category {category}, using cached version v{localVersion}.");
            AssetBundle cachedBundle = AssetBundle.LoadFromFile(savePath);
            if(cachedBundle != null)
            {
                AvatarManager.instance.loadedBundles[category] = cachedBundle;
                yield return LoadBundleAssets(category, cachedBundle);
            }
        }
        else
        {
            // With nothing usable, the category's list is left as it was and the user is told to
            // restart.
            LoadingPanel.instance.SetInfoText("Failed to download essential assets. Please check your connection and restart.");
        }
    }

    private IEnumerator LoadBundleAssets(int category, AssetBundle bundle)
    {
        // Every asset in the bundle is loaded; only GameObjects the player owns, or one of the
        // fixed default pieces, are kept.
        var items = bundle.LoadAllAssets();
        List<GameObject> apparelList = new();
        foreach (var item in items)
        {
            try
            {
                // The cast throws for assets that are not GameObjects; the catch logs and skips
                // them.
                if (PlayerHasItem((GameObject)item)) apparelList.Add((GameObject)item); 

            }
            catch (System.Exception)
            {
                Debug.LogError("Failed adding: " + item + " as it is not a GameObject");
            }
        }

        // The category decides which list gets the result; a value outside 0–3 discards it.
        switch (category)
        {
            case 0:
                loadedUpperApparel = apparelList;
                LoadingPanel.instance.SetLoadingText("Clothing Essentials 1/4 (100%)");
                break;
            case 1:
                loadedLowerApparel = apparelList;
                LoadingPanel.instance.SetLoadingText("Clothing Essentials 2/4 (100%)");
                break;
            case 2:
                loadedFootwearApparel = apparelList;
                LoadingPanel.instance.SetLoadingText("Clothing Essentials 3/4 (100%)");
                break;
            case 3:
                loadedAccessoryApparel = apparelList;
                LoadingPanel.instance.SetLoadingText("Clothing Essentials 4/4 (100%)");
                break;
        }

        // Keeps the 100% text on screen for one second before control returns to the caller.
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Compares the prefab name with the metadata name of each NFT in the four inventory lists and
    /// returns on the first match; the three tracksuit pieces are kept even when not owned.
    /// </summary>
    private bool PlayerHasItem(GameObject obj)
    {
        bool temp = false;

        foreach (AppUpperDataNFT upperCloth in InventoryManager.Instance.AllAppUpperNFTs)
        {
            if(obj.name == upperCloth.metadata["name"].ToString())
            {
                temp = true;
                return temp;
            }
        }

        foreach (AppLowerDataNFT lowerCloth in InventoryManager.Instance.AllAppLowerNFTs) 
        {
            if(obj.name == lowerCloth.metadata["name"].ToString())
            {
                temp = true;
                return temp;
            }
        }

        foreach (FootwearDataNFT footwearCloth in InventoryManager.Instance.AllFootwearNFTs) 
        {
            if(obj.name == footwearCloth.metadata["name"].ToString())
            {
                temp = true;
                return temp;
            }
        }

        foreach (AccessoryDataNFT accessories in InventoryManager.Instance.AllAccessoryNFTs) 
        {
            if(obj.name == accessories.metadata["name"].ToString())
            {
                temp = true;
                return temp;
            }
        }

        if(obj.name == "Tracksuit - Top" || obj.name == "Tracksuit - Pants" || obj.name == "Tracksuit - Shoes")
        {
            temp = true;
        }

        return temp;
    }

    private void CreateBundleDirectory()
    {
        // The same folder as saveDirectory in LoadAvatarApparel, which also creates it on demand.
        string directory = Application.persistentDataPath + "/Apparel Bundles/";
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }
}
