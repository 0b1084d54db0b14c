/*
 * Keeps one settings object alive across scenes. It adjusts physics timing on each scene load and
 * manages the quality level and a profile-picture choice. Start keeps the first instance, destroys
 * later duplicates and subscribes OnSceneLoaded, which maps the name from VersionIdentifier to a
 * timing preset. Quality is read from PlayerPrefs at startup and written back when the dropdown
 * changes it. The static isVersusXPFP flag is copied into AccountProfile's player data and saved
 * once the profile is initialized.
 */
using BallPool;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsSetter : MonoBehaviour
{
    public static SettingsSetter instance;
    /// <summary>
    /// Static, so the static SendIsVersusXPFPToFirebase coroutine reads its value when it runs, not
    /// when it was started.
    /// </summary>
    public static bool isVersusXPFP;

    private void Start()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this);
        // Unsubscribing first keeps the handler from being registered twice.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;

        InitQualitySettings();
    }

    //MONITORS WHICH SCENE IS LOADED, SO WE CAN SET APPROPRIATE GAME SETTINGS
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        string sceneName = VersionIdentifier.GetProperSceneName(scene);
        SetGameSettings(sceneName);
    }

    //SET GAME SETTINGS FUNCS
    void SetGameSettings(string sceneName)
    {
        // Scene names not listed here leave the current Time values as they are.
        switch (sceneName)
        {
            case "Hub":
                SetHubSettings();
                break;
            case "NeoTokyoRoom":
                SetHubSettings();
                break;
            case "Pool Hall Interior":
                SetHubSettings();
                break;
            case "Casino":
                SetHubSettings();
                break;
            case "Pool":
                SetPoolSettings();
                break;
            case "Golf (Driving Range)":
                SetGolfSettings();
                break;
            case "Golf (High Hill Forest)":
                SetGolfSettings();
                SetPar3Settings();
                break;
        }
    }

    void SetHubSettings()
    {
        // Physics steps every 0.02 s, which is 50 per second, and one frame may advance at most
        // 0.1 s of game time.
        Time.fixedDeltaTime = 0.02f;
        Time.maximumDeltaTime = 0.1f;
    }

    void SetPoolSettings()
    {
        // Steps every 0.002 s, which is 500 per second, with a larger 0.25 s cap per frame.
        Time.fixedDeltaTime = 0.002f;
        Time.maximumDeltaTime = 0.25f;
    }

    void SetGolfSettings()
    {
        // Changes only the step size; maximumDeltaTime keeps whatever value the previous scene
        // set.
        Time.fixedDeltaTime = 0.002f;
    }

    void SetPar3Settings()
    {

    }

    public void SetQualitySettings(TMP_Dropdown dropdown)
    {
        // Matches on the selected option's label text, so only the labels Low, Medium, High and
        // Ultra are recognized. They map to quality indices 1 to 4, and the same index is saved.
        switch (dropdown.options[dropdown.value].text)
        {
            case "Low":
                QualitySettings.SetQualityLevel(1);
                SaveQualitySetting(1);
                break;
            case "Medium":
                QualitySettings.SetQualityLevel(2);
                SaveQualitySetting(2);
                break;
            case "High":
                QualitySettings.SetQualityLevel(3);
                SaveQualitySetting(3);
                break;
            case "Ultra":
                QualitySettings.SetQualityLevel(4);
                SaveQualitySetting(4);
                break;
            default:
                Debug.LogError("Invalid quality level specified.");
                break;
        }
    }

    private void InitQualitySettings()
    {
        // Falls back to quality index 4 when nothing has been saved; the frame rate target is set
        // to 120 either way.
        int qualitySetting = 4;

        if (PlayerPrefs.HasKey("qualitySettingsValue"))
        {
            qualitySetting = PlayerPrefs.GetInt("qualitySettingsValue");
        }

        QualitySettings.SetQualityLevel(qualitySetting);
        Application.targetFrameRate = 120;
    }

    private void SaveQualitySetting(int qualitySetting)
    {
        PlayerPrefs.SetInt("qualitySettingsValue", qualitySetting);
    }

    #region METHODS FOR XP/FP TOGGLE
    public void SetCurrentPFPType(bool value)
    {
        isVersusXPFP = value;
        StartCoroutine(SendIsVersusXPFPToFirebase());
    }

    /// <summary>
    /// Acts only when the player owns at least one avatar NFT. True loads the user's profile photo
    /// from the blockchain photos path; false loads the current avatar's image_url. Both pass
    /// GetProfileTexture as the callback.
    /// </summary>
    public void HardSetPFP(bool isVersusXPFP)
    {
        if (InventoryManager.Instance.AllAvatarNFTs.Count > 0)
        {
            SettingsSetter.isVersusXPFP = isVersusXPFP;
            StartCoroutine(SendIsVersusXPFPToFirebase());

            if (isVersusXPFP)
            {
                StartCoroutine(AccountProfile.instance.GetPhotos(AccountProfile.instance.UserData.userid, BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", AccountProfile.instance.GetProfileTexture));
            }
            else
            {
                StartCoroutine(AccountProfile.instance.GetAvatarPhoto(InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString(), ".jpeg", AccountProfile.instance.GetProfileTexture));
            }
        }
    }

    public static IEnumerator SendIsVersusXPFPToFirebase()
    {
        // Waits for AccountProfile to finish initializing, then copies the flag as it stands at
        // that moment and saves.
        yield return new WaitUntil(() => AccountProfile.instance.IsInit);
        AccountProfile.instance.PlayerData.UsingSolriLiaPFP = SettingsSetter.isVersusXPFP;
        AccountProfile.instance.SavePlayerData();
    }
    #endregion

    private void OnDestroy()
    {
        // Unsubscribing here stops later scene loads from calling into this destroyed object.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
