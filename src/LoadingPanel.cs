/*
 * Runs one full-screen loading overlay, along with a first-launch prompt that asks the player to
 * accept asset downloads. The overlay opens on login and in OpenScene, which sets the background
 * and the Loading label for the target scene before loading it asynchronously. It closes when the
 * account loads or, after a scene change, once the account is initialised, and in the hub building
 * it first waits for the local player to spawn. IsOpen stays true after ClosePanel fades the
 * overlay out; only ResetValues clears it, so OpenPanel does nothing until ResetValues has run.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    public static LoadingPanel instance;
    [Header("Main Panel")]
    [SerializeField]
    private Fader holderFader;
    [Header("Background")]
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image logoImage;
    [SerializeField]
    private Sprite defaultBackground;
    [SerializeField]
    private Sprite drivingRange;
    [SerializeField]
    private Sprite highHilForest;
    [SerializeField]
    private Sprite heretic;
    [SerializeField]
    private Sprite pool;
    [SerializeField]
    private Sprite poolHall;
    [SerializeField]
    private Sprite hub;
    [SerializeField]
    private Sprite wardrobe;
    [SerializeField]
    private Sprite neoTokyoHub;
    [SerializeField]
    private Sprite neoTokyoPool;
    [Header("Texts")]
    [SerializeField]
    private TextMeshProUGUI infoText;
    [SerializeField]
    private TextMeshProUGUI loadingText;
    [Header("Download Assets Panel")]
    [SerializeField]
    private GameObject downloadAssetsPanel;
    [SerializeField]
    private TextMeshProUGUI downloadAssetsText;
    [SerializeField]
    private Button downloadAssetsButton;

    public bool IsOpen { get; private set; }
    public bool PlayerAcceptedToDownloadAssets { get; private set; }

    private StringBuilder finalLoadingText = new StringBuilder();

    private GameObject homeMainMenuUI;

    private void Awake()
    {
        // A duplicate destroys itself before subscribing to anything, so only the kept instance
        // receives login, account and scene events.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        AuthManager.LoggedIn += OpenPanel;
        AccountProfile.AccountLoaded += ClosePanel;

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        downloadAssetsButton.onClick.AddListener(CloseDownloadAssetsPanel);

        // Treats the second child of the first child of the object named UI as the main menu and
        // hides it until ClosePanel restores it. An object named UI must exist when this runs.
        homeMainMenuUI = GameObject.Find("UI").transform.GetChild(0).GetChild(1).gameObject;
        homeMainMenuUI.SetActive(false);

        IsFirstLaunch();
    }
    /// <summary>
    /// If the FirstLaunchThisDevice key is missing, the download prompt is shown and
    /// PlayerAcceptedToDownloadAssets stays false until its button is pressed. Otherwise the
    /// overlay opens and acceptance is assumed.
    /// </summary>
    public void IsFirstLaunch()
    {
        if (!PlayerPrefs.HasKey("FirstLaunchThisDevice"))
        {
            OpenDownloadAssetsPanel();
        }
        else
        {
            OpenPanel();
            PlayerAcceptedToDownloadAssets = true;
        }
    }

    private void SceneManager_activeSceneChanged(Scene destroyedScene, Scene loadedScene)
    {
        // Scene changes are ignored while no AccountProfile instance exists.
        if (!AccountProfile.instance)
            return;

        if (loadedScene.name == "Home")
        {
            // Loading Home creates a new menu object, so the reference is fetched again from the
            // newly loaded scene.
            homeMainMenuUI = GameObject.Find("UI").transform.GetChild(0).GetChild(1).gameObject;
        }

        // Closes the overlay only if it is still showing and only once the account is initialised.
        if (holderFader.gameObject.activeSelf && AccountProfile.instance.IsInit)
        {
            if (loadedScene.name == "MetaverseHubBuilding")
            {
                // In the hub building the overlay stays up until
                // HubMultiplayerManager.playerSpawned becomes true.
                StartCoroutine(ClosePanelCO());
            }
            else
                ClosePanel();
        }
    }

    /// <summary>
    /// Coroutine that sets up the overlay for the target scene, waits one second, then loads the
    /// scene and yields each frame until loading is done. A caller that yields on it therefore
    /// resumes only after the load finishes.
    /// </summary>
    public IEnumerator OpenScene(string sceneToBeLoaded)
    {
        infoText.text = string.Empty;

        switch (sceneToBeLoaded)
        {
            case "MetaverseHubBuilding":
                {
                    backgroundImage.sprite = hub;
                    SetLoadingText("Versus-X Hub");
                }
                break;
            // A scene name and its full asset path map to the same art and label.
            case "TargetGolfMain":
            case "Assets/Scenes/TargetGolfMain.unity":
                {
                    backgroundImage.sprite = drivingRange;
                    SetLoadingText("Golf (Driving Range)");
                }
                break;
            case "High Hill Forest":
            case "Assets/Scenes/Par 3 HoleInOne Challenge Scenes/High Hill Forest.unity":
                {
                    backgroundImage.sprite = highHilForest;
                    SetLoadingText("Golf (High Hill Forest)");
                }
                break;
            case "Heretic Course":
            case "Assets/Scenes/Par 3 HoleInOne Challenge Scenes/Heretic Course.unity":
                {
                    backgroundImage.sprite = heretic;
                    SetLoadingText("Golf (Heretic)");
                }
                break;
            case "AightBallPool":
            case "Assets/BallPoolGame/AightBallPool.unity":
                {
                    // The same pool scene gets two looks, chosen by GameEnvironmentManager's
                    // current pool environment.
                    if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room)
                    {
                        backgroundImage.sprite = neoTokyoPool;
                        SetLoadingText("NeoTokyo Pool");
                    }
                    else
                    {
                        backgroundImage.sprite = pool;
                        SetLoadingText("Pool");
                    }
                }
                break;
            case "NeoTokyoRoom":
                {
                    backgroundImage.sprite = neoTokyoHub;
                    SetLoadingText("NeoTokyo Bytes Bar");
                }
                break;
            case "Pool Hall Interior":
                {
                    backgroundImage.sprite = poolHall;
                    SetLoadingText("Pool Hall");
                }
                break;
            case "AvatarCustomiser":
                {
                    backgroundImage.sprite = wardrobe;
                    SetLoadingText("Wardrobe");
                }
                break;
            case "CasinoRoom":
                {
                    backgroundImage.sprite = defaultBackground;
                    SetLoadingText("Casino");
                }
                break;
            case "Home":
                {
                    backgroundImage.sprite = defaultBackground;
                    SetLoadingText("Main Menu");
                }
                break;
            default:
                // An unknown scene gets the default art and its raw name; for example, passing
                // Lobby shows Loading Lobby.
                backgroundImage.sprite = defaultBackground;
                SetLoadingText(sceneToBeLoaded);
                break;
        }

        // In online matches the overlay is not opened here, although the label and background
        // above are still set.
        if (ModeSelector.MatchType != MatchTypeSelected.online)
            OpenPanel();

        yield return new WaitForSeconds(1f);

        Debug.Log("LoadingPanel:: Opening next scene: " + sceneToBeLoaded);
        var asyncLoad = SceneManager.LoadSceneAsync(sceneToBeLoaded);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sets the fade speed before activating the holder; any call while IsOpen is true returns at
    /// once.
    /// </summary>
    public void OpenPanel()
    {
        if (IsOpen)
            return;

        holderFader.FadeSpeed = 0.2f;
        holderFader.gameObject.SetActive(true);
        IsOpen = true;
    }

    public void ClosePanel()
    {
        if (IsOpen)
        {
            // Restores the main menu hidden in Awake, but only in the Home scene and only once the
            // account is initialised.
            if (SceneManager.GetActiveScene().name == "Home" && !homeMainMenuUI.activeSelf && AccountProfile.instance.IsInit)
            {
                homeMainMenuUI.SetActive(true);
            }

            holderFader.FadeSpeed = 0.4f;
            holderFader.Hide();
        }
    }


    /// <summary>
    /// Checks the static playerSpawned flag each frame, then closes the overlay.
    /// </summary>
    private IEnumerator ClosePanelCO()
    {
        yield return new WaitUntil(() => HubMultiplayerManager.playerSpawned);
        ClosePanel();
    }

    /// <summary>
    /// Reuses one StringBuilder and clears it by setting Length to 0; for example, CUES becomes
    /// Loading Pool Cue NFTs.
    /// </summary>
    public void SetLoadingText(string text)
    {
        text = ModifyText(text);        

        finalLoadingText.Length = 0;
        finalLoadingText.Append("Loading ");
        finalLoadingText.Append(text);
        loadingText.text = finalLoadingText.ToString();
    }

    /// <summary>
    /// Maps the listed asset keys to readable names; any other text, such as a scene label, is
    /// returned unchanged.
    /// </summary>
    private string ModifyText(string textToModify)
    {
        switch (textToModify)
        {
            case "CHIPS":
                textToModify = "XP Chip NFTs";
                break;
            case "CUES":
                textToModify = "Pool Cue NFTs";
                break;
            case "GOLFCLUBS":
                textToModify = "Golf Club NFTs";
                break;
            case "RALVOTIX_AVATARS":
                textToModify = "Default Avatar NFTs";
                break;
            case "RALVOTIX_CLOTHING":
                textToModify = "Wearable NFTs";
                break;
            case "RALVOTIX_HIGH_ROLLERS":
                textToModify = "High Roller NFTs";
                break;
            case "RALVOTIX_AVATAR_BUNDLE":
                textToModify = "Avatar Bundle NFTs";
                break;
        }

        return textToModify;
    } 

    public void SetInfoText(string text)
    {
        infoText.text = text;
    }

    /// <summary>
    /// This is the only place IsOpen becomes false again, which lets OpenPanel work once more; the
    /// label goes back to plain Loading.
    /// </summary>
    public void ResetValues()
    {
        IsOpen = false;
        infoText.text = string.Empty;
        loadingText.text = "Loading";
    }

    #region Download Assets
    public void OpenDownloadAssetsPanel()
    {
        downloadAssetsPanel.SetActive(true);
    }    
    
    /// <summary>
    /// Writing the key means IsFirstLaunch takes the open-overlay branch on later launches on this
    /// device.
    /// </summary>
    public void CloseDownloadAssetsPanel()
    {
        PlayerAcceptedToDownloadAssets = true;
        downloadAssetsPanel.SetActive(false);
        PlayerPrefs.SetInt("FirstLaunchThisDevice", 1);
    }
    #endregion

    /// <summary>
    /// Also runs on duplicates destroyed in Awake; removing handlers they never added has no
    /// effect.
    /// </summary>
    private void OnDestroy()
    {
        AuthManager.LoggedIn -= OpenPanel;
        AccountProfile.AccountLoaded -= ClosePanel;

        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;

        downloadAssetsButton.onClick.RemoveListener(CloseDownloadAssetsPanel);
    }
}
