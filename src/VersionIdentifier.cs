/*
 * Keeps one persistent instance that labels the current scene with a display name and, where
 * known, a version number. Raw scene names are mapped to display names first. Golf and pool
 * versions are read from asset bundle version arrays by fixed index. The hub version is parsed
 * from the application version. The arrays come from a database request started at wake-up, and
 * the labels are refreshed on every scene load.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VersionIdentifier : MonoBehaviour
{
    LauncherManager launcherManager;
    AssetBundleVersionControl abvc;

    public static VersionIdentifier instance;

    float currentVersion;

    TextMeshProUGUI versionText, hubVersionText;

    private void Awake()
    {
        // A duplicate is destroyed before it subscribes to scene loads, so only the surviving
        // instance refreshes the labels.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }

        // Both labels must exist at these child paths under this object.
        versionText = transform.Find("Canvas/Version Identifier/VersionText").GetComponent<TextMeshProUGUI>();
        hubVersionText = transform.Find("Canvas/Version Identifier/HubVersionText").GetComponent<TextMeshProUGUI>();

        if (SceneManager.GetActiveScene().name != "Home")
        {
            launcherManager = GameObject.Find("Launcher Manager").GetComponent<LauncherManager>();
        }

        // The asset bundle versions arrive later through the callback, and abvc stays unset until
        // then. The golf and pool branches below depend on it having arrived.
        StartCoroutine(GetDBAssetBundleVersions());

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void UpdateVersionDisplay(Scene scene)
    {
        string sceneName = GetProperSceneName(scene);
        string newName = "";
        float asvVersion = 0f;
        // Scenes that match no branch, such as "Casino", keep the previous label text, but the
        // label is still made visible.
        versionText.enabled = true;

        if(sceneName == "Hub")
        {
            // The version string is shown after a round trip through float, so "1.50" becomes "Hub
            // v1.5". The main label is set to "---".
            asvVersion = float.Parse(Application.version);
            newName = sceneName + " v" + asvVersion.ToString();
            hubVersionText.text = newName;
            versionText.text = "---";
        }
        else if(sceneName == "Wardrobe")
        {
            newName = sceneName;
            versionText.text = newName;
        }
        else if(sceneName == "Golf (Driving Range)")
        {
            // Indexes 0, 1 and 2 of the golf array belong to the driving range, High Hill Forest
            // and Heretic in turn.
            asvVersion = abvc.TGolfAssetBundleVersions[0];
            newName = sceneName + " v" + asvVersion.ToString();
            versionText.text = newName;
        }
        else if(sceneName == "Golf (High Hill Forest)")
        {
            asvVersion = abvc.TGolfAssetBundleVersions[1];
            newName = sceneName + " v" + asvVersion.ToString();
            versionText.text = newName;
        }
        else if(sceneName == "Golf (Heretic)")
        {
            asvVersion = abvc.TGolfAssetBundleVersions[2];
            newName = sceneName + " v" + asvVersion.ToString();
            versionText.text = newName;
        }
        else if(sceneName == "Pool")
        {
            asvVersion = abvc.PoolAssetBundleVersions[0];
            newName = sceneName + " v" + asvVersion.ToString();
            versionText.text = newName;
        }
    }

    /// <summary>
    /// For example, "TargetGolfMain" becomes "Golf (Driving Range)", and both "Home" and
    /// "MetaverseHubBuilding" become "Hub". Names not listed are returned unchanged.
    /// </summary>
    public static string GetProperSceneName(Scene scene)
    {
        string sceneName = "";
        string actualSceneName = scene.name;
        if (actualSceneName == "Home" || actualSceneName == "MetaverseHubBuilding") { sceneName = "Hub"; }
        else if (actualSceneName == "TargetGolfMain") { sceneName = "Golf (Driving Range)"; }
        else if (actualSceneName == "High Hill Forest") { sceneName = "Golf (High Hill Forest)"; }
        else if (actualSceneName == "Heretic Course") { sceneName = "Golf (Heretic)"; }
        else if (actualSceneName == "AightBallPool") { sceneName = "Pool"; }
        else if (actualSceneName == "AvatarCustomiser") { sceneName = "Wardrobe"; }
        else if (actualSceneName == "NeoTokyoRoom") { sceneName = "NeoTokyoRoom"; }
        else if (actualSceneName == "CasinoRoom") { sceneName = "Casino"; }
        else { sceneName = actualSceneName; }

        return sceneName;
    }

    IEnumerator GetDBAssetBundleVersions()
    {
        yield return new WaitUntil(() => DatabaseManager.instance != null);
        yield return StartCoroutine(DatabaseManager.instance.GetAssetBundleVersions(GetAssetBundleVersions));
    }

    void GetAssetBundleVersions(AssetBundleVersionControl abvc)
    {
        this.abvc = abvc;
    }

    /// <summary>
    /// The load mode is ignored, so additive loads also relabel the display with the newly loaded
    /// scene.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        UpdateVersionDisplay(scene);
    }
}
