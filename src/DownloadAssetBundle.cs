/*
 * Downloads a game scene's asset bundle and opens the scene inside it. On start it asks the
 * database manager for per-game scene URLs and version numbers, and two callbacks store the
 * results. LoadSceneFromAssetBundles starts the download only when AccountProfile has no active
 * bundle, and always starts a coroutine that waits for that active bundle. The download coroutine
 * waits until the versions have arrived, downloads through Unity's versioned bundle cache while
 * updating the progress texts, and stores the bundle on AccountProfile. It then records the
 * version in PlayerPrefs, which is what CheckIfBundleDownloaded compares against the server value.
 */
using System.Collections;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Photon.Pun;
using TMPro;

[System.Serializable]
[FirestoreData]
public sealed class AssetBundleVersionControl
{
    [FirestoreProperty]
    public int[] TGolfAssetBundleVersions { get; set; }

    [FirestoreProperty]
    public int[] PoolAssetBundleVersions { get; set; }

    [FirestoreProperty]
    public int[] ApparelAssetBundleVersions { get; set; }

    [FirestoreProperty]
    public int[] KartingAssetBundleVersions { get; set; }
}

public class DownloadAssetBundle : MonoBehaviour
{
    /// <summary>
    /// Taken from the same GameObject in Start; it receives the bundle size and the version data
    /// and is asked to launch the game.
    /// </summary>
    private LauncherManager launcherManager;
    private DynamicTexts dynamicTexts;
    /// <summary>
    /// Path of the first scene in the last downloaded bundle, set after a successful download.
    /// </summary>
    public string currentLoadedScenePath { get; private set; }
    /// <summary>
    /// True only while the download loop is polling the request, and reset when the download fails
    /// or finishes.
    /// </summary>
    public bool isDownloading { get; private set; }

    /// <summary>
    /// Scene URLs filled in by the database callback; GetUrl reads them by game and scene index.
    /// </summary>
    private AssetBundleData _activeAssetBundleData;
    /// <summary>
    /// Null until the version callback runs, and the download coroutine waits on it.
    /// </summary>
    private AssetBundleVersionControl abvc;

    [SerializeField]
    private bool clearAllCache;

    public TextMeshProUGUI downloadPercentText;
    public GameObject downloadPercentBG;
    [SerializeField]
    private GameObject wagerPanel;

    // Start is called before the first frame update
    private void Start()
    {
        if (clearAllCache)
        {
            // The cache is cleared before any data is requested, so the download that follows
            // cannot be served from old cached bundles.
            ClearCache();
        }

        // Both requests run as coroutines, so neither result is ready when Start returns.
        GetDatasFromDatabase();
        launcherManager = GetComponent<LauncherManager>();
        dynamicTexts = GetComponent<DynamicTexts>();
    }

    /// <summary>
    /// Get AssetbundleURLs and Version numbers from database
    /// </summary>
    private void GetDatasFromDatabase()
    {
        StartCoroutine(DatabaseManager.instance.GetAssetBundleVersions(GetAssetBundleVersions));
        GetAssetBundles();
    }

    /// <summary>
    /// Download bundle from server, if not already on client
    /// </summary>
    /// <param name="gameIndex"></param>
    /// <param name="gameScene"></param>
    /// <returns></returns>
    public IEnumerator DownloadAssetBundleFromServer(int gameIndex, int gameScene)
    {
        var url = GetUrl(gameIndex, gameScene);
        var version = GetVersion(gameIndex, gameScene);
        AccountProfile.instance.gameIndex = gameIndex;
        yield return new WaitUntil(() =>
        {
            return (abvc != null);
        });

        // Passing the server version makes Unity reuse a cached copy only when it was stored under
        // the same URL and version, and a CRC of 0 turns off the checksum check.
        using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(url, version, 0))
        {
            bool justStartedDownload = true;
            UnityWebRequestAsyncOperation uwr = www.SendWebRequest();

            // The HEAD request runs alongside the download and supplies the total size shown in
            // the progress texts.
            StartCoroutine(GetBundleSize(url));

            while (!uwr.isDone)
            {
                if (!isDownloading)
                {
                    isDownloading = true;
                }

                // The percentage text is turned on only from the second pass of the loop, because
                // the first pass clears justStartedDownload.
                if (!downloadPercentText.enabled && !justStartedDownload)
                {
                    downloadPercentText.enabled = true;
                }

                UpdatePercentUI(www);

                justStartedDownload = false;

                // The progress UI is refreshed about every 0.15 seconds plus one frame, not on
                // every frame.
                yield return new WaitForSeconds(0.15f);
                yield return null;
            }

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("Error on the get request at: " + url + " " + www.error);
                isDownloading = false;
                // Ends LoadSceneFromAssetBundlesCO's wait for this bundle, so a later try does not
                // open the scene twice.
                StopAllCoroutines();
            }
            else
            {
                AssetBundle bundle = null;

                if (AccountProfile.instance.activeBundle == null)
                {
                    bundle = DownloadHandlerAssetBundle.GetContent(www);
                    AccountProfile.instance.activeBundle = bundle;

                    // If the stored version already matches the server, the coroutine stops here,
                    // and PlayerPrefs is not written again.
                    if (CheckIfBundleDownloaded(gameIndex, gameScene))
                    {
                        yield break;
                    }
                }

                // The bundle is still null when AccountProfile already had an active bundle, so
                // nothing here is saved or launched.
                if (bundle == null)
                {
                    www.Dispose();
                    yield break;
                }

                var bundlePaths = bundle.GetAllScenePaths();
                bundle.Unload(false);

                if (bundlePaths.Length > 0)
                {
                    currentLoadedScenePath = bundlePaths[0];
                }

                // Save version to playerprefs
                PlayerPrefs.SetInt("Game" + gameIndex + "Scene" + gameScene + "Version", (int)version);
                // A second key set to 1 marks this game and scene as downloaded.
                PlayerPrefs.SetInt("Game" + gameIndex + "Scene" + gameScene, 1);
                PlayerPrefs.Save();

                dynamicTexts.enabled = false;
                downloadPercentText.enabled = false;
                downloadPercentBG.SetActive(false);

                isDownloading = false;

                // The version was just saved, so this matches the server value for games 0 and 1
                // and the game launches.
                if (CheckIfBundleDownloaded(gameIndex, gameScene))
                {
                    launcherManager.TriggerLaunchGame();
                }

                yield return new WaitForEndOfFrame();
            }
            www.Dispose();
        }
    }

    void UpdatePercentUI(UnityWebRequest www)
    {
        // Bytes are integer-divided to whole megabytes, then divided by the size in MB, scaled by
        // 10000, rounded and divided by 100, which gives a percent with two decimals: 25 MB of 100
        // MB gives 0.25 * 10000 = 2500, then 25.
        dynamicTexts.downloadPercentage.Value = ((Mathf.Round((float)(www.downloadedBytes / 1000000) / launcherManager.bundleDownloadSize * 10000)) / 100);
        dynamicTexts.downloadedBytes.Value = (www.downloadedBytes / 1000000);
        dynamicTexts.totalDownloadSize.Value = launcherManager.bundleDownloadSize;
    }

    public IEnumerator GetBundleSize(string url)
    {
        UnityWebRequest req = UnityWebRequest.Head(url);
        yield return req.SendWebRequest();

        // Content-Length is in bytes and is integer-divided to whole megabytes, so 2,500,000 bytes
        // is stored as 2.
        launcherManager.bundleDownloadSize = int.Parse(req.GetResponseHeader("Content-Length")) / 1000000;

        req.Dispose();
    }

    /// <summary>
    /// Either download bundle then load the scene, or just load the scene
    /// </summary>
    public void LoadSceneFromAssetBundles()
    {
        isDownloading = false;
        CheckIfBundleDownloaded(launcherManager.gameIndex, launcherManager.sceneIndex);

        // Start downloading game scene
        if (AccountProfile.instance.activeBundle == null)
        {
            // A download starts only when no bundle is active, and its coroutine sets the active
            // bundle when it finishes.
            StartCoroutine(DownloadAssetBundleFromServer(launcherManager.gameIndex, launcherManager.sceneIndex));
        }

        // This coroutine always starts, and it opens the scene once AccountProfile holds a bundle,
        // whether that bundle was just downloaded or already loaded.
        StartCoroutine(LoadSceneFromAssetBundlesCO());
    }

    /// <summary>
    /// Waiting for active bundle to exist on account profile
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadSceneFromAssetBundlesCO()
    {
        yield return new WaitUntil(() =>
        {
            return AccountProfile.instance.activeBundle != null;
        });

        // For online matches the Photon message queue is paused, so incoming RPCs are held rather
        // than dispatched while the new scene loads.
        if (ModeSelector.MatchType == MatchTypeSelected.online && PhotonNetwork.IsMessageQueueRunning == true)
        {
            Debug.Log("PAUSE INCOMING RPC CALLS");
            PhotonNetwork.IsMessageQueueRunning = false;
            Debug.Log("CURRENT PAUSE STATUS : " + PhotonNetwork.IsMessageQueueRunning);
        }

        string[] allScenePaths = AccountProfile.instance.activeBundle.GetAllScenePaths();

        launcherManager.ActivateUIControls(true);
        // Only the first scene path in the bundle is opened.
        StartCoroutine(LoadingPanel.instance.OpenScene(allScenePaths[0]));
    }

    private GameObject LoadPrefabFromAssetBundles()
    {
        AssetBundle bundle = AccountProfile.instance.activeBundle;
        // The asset is looked up by the bundle's own name.
        GameObject assetObject = bundle.LoadAsset<GameObject>(bundle.name);

        return assetObject;
    }

    /// <summary>
    /// Only games 0 (golf) and 1 (pool) have URLs; any other game index returns an empty string.
    /// </summary>
    public string GetUrl(int gameIndex, int sceneIndex)
    {
        string url = "";

        switch (gameIndex)
        {
            case 0:
                url = _activeAssetBundleData.GolfSceneUrls[sceneIndex];
                break;
            case 1:
                url = _activeAssetBundleData.PoolSceneUrls[sceneIndex];
                break;
        }

        return url;
    }

    /// <summary>
    /// Same two games as GetUrl; other indexes return 0.
    /// </summary>
    uint GetVersion(int gameIndex, int sceneIndex)
    {
        uint version = 0;

        switch (gameIndex)
        {
            case 0:
                version = (uint)abvc.TGolfAssetBundleVersions[sceneIndex];
                break;
            case 1:
                version = (uint)abvc.PoolAssetBundleVersions[sceneIndex];
                break;
        }

        return version;
    }

    /// <summary>
    /// The version saved in PlayerPrefs is compared with the server's version. With no saved key
    /// the local version is 0, so a server version of 3 gives false until 3 is saved. Game indexes
    /// other than 0 and 1 leave the server value at 0, and then a missing key counts as downloaded.
    /// </summary>
    public bool CheckIfBundleDownloaded(int gameIndex, int gameScene)
    {
        int versionOnServer = 0;
        int versionLocal = 0;
        bool isDownloaded = false;

        switch (gameIndex)
        {
            case 0:
                versionOnServer = abvc.TGolfAssetBundleVersions[gameScene];
                break;
            case 1:
                versionOnServer = abvc.PoolAssetBundleVersions[gameScene];
                break;
        }

        if (PlayerPrefs.HasKey("Game" + gameIndex + "Scene" + gameScene + "Version"))
        {
            versionLocal = PlayerPrefs.GetInt("Game" + gameIndex + "Scene" + gameScene + "Version");
        }

        if (versionLocal == versionOnServer)
        {
            isDownloaded = true;
        }

        return isDownloaded;
    }

    /// <summary>
    /// Get asset bundle URLs from Firestore
    /// </summary>
    private void GetAssetBundles()
    {
        StartCoroutine(DatabaseManager.instance.GetAssetBundleURLs(GetAssetBundleData));
    }

    private void GetAssetBundleData(AssetBundleData data)
    {
        _activeAssetBundleData = data;
    }

    /// <summary>
    /// Callback for getting version numbers from database manager
    /// </summary>
    /// <param name="abvc"></param>
    private void GetAssetBundleVersions(AssetBundleVersionControl abvc)
    {
        // The same version data is shared with LauncherManager.
        this.abvc = abvc;
        launcherManager.abvc = abvc;
    }

    private void ClearCache()
    {
        ClearActiveBundleCache();

        // Start calls this only when the flag is set, so from there the full clear always runs.
        if (!clearAllCache)
        {
            return;
        }

        // Clearing the bundle cache and every PlayerPrefs key resets the saved versions to 0, so
        // later checks treat bundles as not downloaded unless the server version is 0.
        Caching.ClearCache();
        PlayerPrefs.DeleteAll();
        Debug.Log("DownloadAssetBundle:: ClearCache() cleared all cache");
    }

    private void ClearActiveBundleCache()
    {
        if (AccountProfile.instance != null && AccountProfile.instance.activeBundle != null)
        {
            // Unload(true) also destroys any objects loaded from the bundle, and the reference is
            // cleared so a fresh download is allowed.
            AccountProfile.instance.activeBundle.Unload(true);
            AccountProfile.instance.activeBundle = null;
        }
    }
}
