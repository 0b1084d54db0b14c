/*
 * Drives a settings page whose options are loaded from PlayerPrefs each time the object is
 * enabled, shown through localized or plain labels, and written back when a toggle or stepper
 * method changes them. The golf unit and input method are strings that get a default and are saved
 * on first load. The pool camera, aim bar and fullscreen options are stored as 1 or 0. Display and
 * resolution are indexes into Display.displays and Screen.resolutions that wrap at both ends. A
 * display change runs as a coroutine that resizes to the monitor's native size and moves the
 * foreground window with Win32 calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Localization.Components;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using TMPro;

public class SettingsPage : MonoBehaviour
{
    /// <summary>
    /// Win32 SetWindowPos flags. MoveWindowToDisplay combines them so the call only moves the
    /// window: the size arguments are ignored, the z-order is kept and the window is not activated.
    /// </summary>
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOZORDER = 0x0004;
    private const uint SWP_NOACTIVATE = 0x0010;

    [Header("Localize Event Texts")]
    [SerializeField] private LocalizeStringEvent measuringOptionText;
    [SerializeField] private LocalizeStringEvent inputOptionText;
    [SerializeField] private LocalizeStringEvent aimBarOptionText;
    [SerializeField] private TextMeshProUGUI PFPOptionText;
    [SerializeField] private TextMeshProUGUI walletSelectText;
    [SerializeField] private LocalizeStringEvent cameraOptionText;
    [SerializeField] private LocalizeStringEvent displayModeOptionText;
    [SerializeField] private TMP_Text resolutionOptionText;
    [SerializeField] private TMP_Dropdown qualitySettingsDropdown;
    [SerializeField] private TMP_Dropdown serverSelectDropdown;
    [SerializeField] private TextMeshProUGUI activeDisplayText;

    /// <summary>
    /// Filled from Screen.resolutions in SetVideoOptions. currentPosition indexes it and is
    /// persisted as positionInResolutionList.
    /// </summary>
    private Resolution[] res;
    private bool isAimBarEnabled = false;
    private bool is3DCamera = false;
    private bool isFullScreen = false;
    private int currentAimBar;
    private int currentCamera;
    private int currentDisplayMode;
    private int currentPosition;
    private string currentUnit;
    private string currentInput;
    /// <summary>
    /// Index into Display.displays, persisted as currentDisplaySetting. The label shows this index
    /// plus one.
    /// </summary>
    private int currentDisplayIndex;

    /// <summary>
    /// Runs on every enable, so reopening the page reloads the stored values and reapplies display
    /// and resolution. SetActiveDisplays starts ChangeDisplay, which waits for the end of the
    /// frame, so its full-screen-window resize lands after the resolution that SetVideoOptions
    /// applies here.
    /// </summary>
    private void OnEnable()
    {
        SetGolfGameplayOptions();
        SetPoolGameplayOptions();
        SetPFPOptions();
        SetServerSelectRefs();
        SetActiveDisplays();
        SetVideoOptions();
        InitQualitySettings();
    }

    /// <summary>
    /// Acts only in the Home scene, where it points the scene's selector at this page's dropdown.
    /// Runtime listeners are cleared before one is added, so repeated enables don't stack several
    /// SelectServer calls on each change.
    /// </summary>
    private void SetServerSelectRefs()
    {
        if (SceneManager.GetActiveScene().name == "Home")
        {
            PUNServerSelector serverSelector = GameObject.Find("ServerSelector").GetComponent<PUNServerSelector>();
            serverSelector.serverDropdown = serverSelectDropdown;
            serverSelector.serverDropdown.onValueChanged.RemoveAllListeners();
            serverSelector.serverDropdown.onValueChanged.AddListener(delegate { serverSelector.SelectServer(); });
        }        
    }

    /// <summary>
    /// Marks the wallet option on the player data, updates the label and starts the balance
    /// request. The coroutine ends only after that task completes, so a caller yielding on it waits
    /// for the balances.
    /// </summary>
    public IEnumerator SetExternalWallet()
    {
        AccountProfile.instance.PlayerData.UsingSolriLiaWallet = true;
        walletSelectText.text = "SolriLia";
        var task = BlockchainApi.instance.GetTokenBalances();

        yield return new WaitUntil(() => task.IsCompleted);
    }

    public void ToggleExternalWallet()
    {
        StartCoroutine(ToggleExternalWalletCO());
    }

    public IEnumerator ToggleExternalWalletCO()
    {
        AccountProfile.instance.PlayerData.UsingSolriLiaWallet = true;

        yield break;
    }

    #region ToggleEvents

    private void SetGolfGameplayOptions()
    {
        // A missing key, or any value other than "m" or "yds", falls to the last branch, which
        // shows metric and writes "m" back so later loads take the first branch.
        currentUnit = PlayerPrefs.GetString("measurementUnit");
        if (currentUnit == "m")
        {
            measuringOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Metric Option");
        }
        else if (currentUnit == "yds")
        {
            measuringOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Imperial Option");
        }
        else
        {
            measuringOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Metric Option");
            currentUnit = "m";
            PlayerPrefs.SetString("measurementUnit", "m");
        }

        // Same normalization for input: anything other than Swipe or Click becomes Swipe and is
        // saved.
        currentInput = PlayerPrefs.GetString("inputMethod");
        if (currentInput == "Swipe")
        {
            inputOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Swipe Option");
        }
        else if (currentInput == "Click")
        {
            inputOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Click Option");
        }
        else
        {
            inputOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Swipe Option");
            currentInput = "Swipe";
            PlayerPrefs.SetString("inputMethod", "Swipe");
        }
    }

    /// <summary>
    /// Relies on currentUnit having been set by SetGolfGameplayOptions. Any value but "m" switches
    /// to metric, and the result is saved after every toggle.
    /// </summary>
    public void ToggleMeasuringSystem()
    {
        if (currentUnit == "m") // Set to imperial.
        {
            currentUnit = "yds";
            measuringOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Imperial Option");
        }
        else // Set to metric.
        {
            currentUnit = "m";
            measuringOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Metric Option");
        }

        PlayerPrefs.SetString("measurementUnit", currentUnit);
    }

    public void ToggleInputMethod()
    {
        if (currentInput == "Swipe")
        {
            currentInput = "Click";
            inputOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Click Option");
        }

        else
        {
            currentInput = "Swipe";
            inputOptionText.StringReference = new LocalizedString("dorveMex_String_Table", "SettingsPage Swipe Option");
        }

        PlayerPrefs.SetString("inputMethod", currentInput);
    }

    /// <summary>
    /// GetInt returns 0 when the key is absent, so a fresh install shows the 2D camera and the aim
    /// bar off.
    /// </summary>
    private void SetPoolGameplayOptions()
    {
        currentCamera = PlayerPrefs.GetInt("is3DCamera");
        // Any stored value other than 1 counts as the 2D camera.
        is3DCamera = currentCamera == 1;

        cameraOptionText.StringReference = new LocalizedString("dorveMex_String_Table", is3DCamera ? "SettingsPage 3D Camera" : "SettingsPage 2D Camera");

        currentAimBar = PlayerPrefs.GetInt("isAimBarEnabled");
        isAimBarEnabled = currentAimBar == 1;
        aimBarOptionText.StringReference = new LocalizedString("dorveMex_String_Table", isAimBarEnabled ? "SettingsPage On State" : "SettingsPage Off State");
    }

    /// <summary>
    /// Flips the value loaded when the page opened, so the first toggle turns a stored "on" off.
    /// </summary>
    public void ToggleAimBar()
    {
        isAimBarEnabled = !isAimBarEnabled;

        aimBarOptionText.StringReference = new LocalizedString("dorveMex_String_Table", isAimBarEnabled ? "SettingsPage On State" : "SettingsPage Off State");
        PlayerPrefs.SetInt("isAimBarEnabled", isAimBarEnabled ? 1 : 0);
    }

    public void ToggleCamera()
    {
        // Flips the value loaded on enable and stores it as 1 for 3D or 0 for 2D.
        is3DCamera = !is3DCamera;

        cameraOptionText.StringReference = new LocalizedString("dorveMex_String_Table", is3DCamera ? "SettingsPage 3D Camera" : "SettingsPage 2D Camera");
        PlayerPrefs.SetInt("is3DCamera", is3DCamera ? 1 : 0);
    }

    #endregion

    #region VideoSettings

    public void SetActiveDisplays()
    {
        // Falls back to the first display when the stored index is out of range. For example,
        // index 2 may have been saved while three monitors were attached, but only two are
        // attached now.
        currentDisplayIndex = PlayerPrefs.GetInt("currentDisplaySetting", 0);
        if (currentDisplayIndex < 0 || currentDisplayIndex >= Display.displays.Length) currentDisplayIndex = 0;
        Display.displays[currentDisplayIndex].Activate();
        UpdateDisplay();
    }

    /// <summary>
    /// Steps backward with wraparound, so with three displays index 0 goes to 2. The new index is
    /// saved before the display change starts.
    /// </summary>
    public void OnPreviousDisplay()
    {
        currentDisplayIndex--;
        if (currentDisplayIndex < 0) currentDisplayIndex = Display.displays.Length - 1;
        PlayerPrefs.SetInt("currentDisplaySetting", currentDisplayIndex);
        UpdateDisplay();
    }

    /// <summary>
    /// Steps forward with wraparound, so with three displays index 2 goes to 0.
    /// </summary>
    public void OnNextDisplay()
    {
        currentDisplayIndex++;
        if (currentDisplayIndex >= Display.displays.Length) currentDisplayIndex = 0;
        PlayerPrefs.SetInt("currentDisplaySetting", currentDisplayIndex);
        UpdateDisplay();
    }

    /// <summary>
    /// The label is one-based, so index 0 shows "1".
    /// </summary>
    private void UpdateDisplay()
    {
        activeDisplayText.text = (currentDisplayIndex + 1).ToString();
        StartCoroutine(ChangeDisplay(currentDisplayIndex));
    }

    /// <summary>
    /// Only the upper bound of displayIndex is checked. After the end of the frame, this switches
    /// to full-screen-window mode at the target display's native systemWidth and systemHeight, then
    /// moves the window onto that display.
    /// </summary>
    public IEnumerator ChangeDisplay(int displayIndex)
    {
        if (displayIndex >= Display.displays.Length)
        {
            Debug.LogError("Invalid display index");
            yield break;
        }

        yield return new WaitForEndOfFrame();

        int width = Display.displays[displayIndex].systemWidth;
        int height = Display.displays[displayIndex].systemHeight;

        // Make sure the display is active before setting resolution
        if (!Display.displays[displayIndex].active)
        {
            Display.displays[displayIndex].Activate();
        }

        Screen.SetResolution(width, height, FullScreenMode.FullScreenWindow);

        // Move the game window to the target display
        MoveWindowToDisplay(displayIndex);
    }

    /// <summary>
    /// The x offset is the sum of the widths of all displays before the target, which treats the
    /// displays as laid side by side in index order with their tops at y 0. For widths 1920 and
    /// 2560, index 2 gives x 4480 and index 0 gives 0.
    /// </summary>
    private void MoveWindowToDisplay(int displayIndex)
    {
        int totalWidth = 0;
        for (int i = 0; i < displayIndex; i++)
        {
            totalWidth += Display.displays[i].systemWidth;
        }

        IntPtr hWnd = GetForegroundWindow();
        SetWindowPos(hWnd, IntPtr.Zero, totalWidth, 0, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
    }

    /// <summary>
    /// The stored flag is 1 for fullscreen; a missing key reads as 0, which means windowed. The
    /// resolution index defaults to 0, the first entry of Screen.resolutions, and the chosen size
    /// is applied together with the fullscreen flag.
    /// </summary>
    private void SetVideoOptions()
    {
        currentDisplayMode = PlayerPrefs.GetInt("isFullScreen");
        isFullScreen = currentDisplayMode == 1;

        displayModeOptionText.StringReference = new LocalizedString("dorveMex_String_Table", isFullScreen ? "SettingsPage Fullscreen Mode" : "SettingsPage Window Mode");
        Screen.fullScreen = isFullScreen;

        res = Screen.resolutions;
        currentPosition = PlayerPrefs.GetInt("positionInResolutionList", 0);

        resolutionOptionText.text = $"{res[currentPosition].width} x {res[currentPosition].height}";

        Screen.SetResolution(res[currentPosition].width, res[currentPosition].height, isFullScreen);
    }

    /// <summary>
    /// Changes only the fullscreen flag; the resolution stays as it was set.
    /// </summary>
    public void ToggleDisplayMode()
    {
        isFullScreen = !isFullScreen;

        displayModeOptionText.StringReference = new LocalizedString("dorveMex_String_Table", isFullScreen ? "SettingsPage Fullscreen Mode" : "SettingsPage Window Mode");
        Screen.fullScreen = isFullScreen;

        PlayerPrefs.SetInt("isFullScreen", isFullScreen ? 1 : 0);
    }

    /// <summary>
    /// Adds the step pos to the index and wraps past either end. With five resolutions, index 4
    /// plus 1 becomes 0 and index 0 minus 1 becomes 4. The label, the screen and the stored index
    /// are then updated together.
    /// </summary>
    public void SetResolution(int pos)
    {
        currentPosition += pos;

        if (currentPosition < 0)
        {
            currentPosition = res.Length - 1;
        }
        else if (currentPosition > res.Length - 1)
        {
            currentPosition = 0;
        }

        resolutionOptionText.text = $"{res[currentPosition].width} x {res[currentPosition].height}";
        Screen.SetResolution(res[currentPosition].width, res[currentPosition].height, isFullScreen);
        PlayerPrefs.SetInt("positionInResolutionList", currentPosition);
    }

    public void SetQualitySettings(TMP_Dropdown dropdown)
    {
        SettingsSetter.instance.SetQualitySettings(dropdown);
    }

    /// <summary>
    /// The stored value is one more than the dropdown index, so a saved 3 selects option 2. With
    /// nothing stored, option 4 is selected.
    /// </summary>
    private void InitQualitySettings()
    {
        if (PlayerPrefs.HasKey("qualitySettingsValue"))
        {
            int value = PlayerPrefs.GetInt("qualitySettingsValue");
            qualitySettingsDropdown.value = (value - 1);

            return;
        }

        qualitySettingsDropdown.value = 4;
    }

    #endregion

    /// <summary>
    /// The label follows the static SettingsSetter.isVersusXPFP flag, so reopening the page picks
    /// up the flag's current value.
    /// </summary>
    public void SetPFPOptions()
    {
        if(SettingsSetter.isVersusXPFP)
        {
            PFPOptionText.text = "SolriLia";
        }
        else
        {
            PFPOptionText.text = "Avatar";
        }
    }

    /// <summary>
    /// Does nothing while AllAvatarNFTs is empty. Otherwise it flips the static flag, starts
    /// sending it and loads the matching picture. When the flag is set, the picture is the user's
    /// photo from the stored photos path; when it is cleared, it is the current avatar's image_url.
    /// Both loads hand the texture to GetProfileTexture.
    /// </summary>
    public void ToggleProfilePicture()
    {
        if(InventoryManager.Instance.AllAvatarNFTs.Count <= 0)
        {
            return;
        }
        SettingsSetter.isVersusXPFP = !SettingsSetter.isVersusXPFP;
        StartCoroutine(SettingsSetter.SendIsVersusXPFPToFirebase());
        if (SettingsSetter.isVersusXPFP)
        {
            PFPOptionText.text = "SolriLia";
            StartCoroutine(AccountProfile.instance.GetPhotos(AccountProfile.instance.UserData.userid, BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", AccountProfile.instance.GetProfileTexture));
        }
        else
        {
            PFPOptionText.text = "Avatar";
            StartCoroutine(AccountProfile.instance.GetAvatarPhoto(InventoryManager.Instance.CurrentAvatar.metadata["image_url"].ToString(), ".jpeg", AccountProfile.instance.GetProfileTexture));
        }
    }

    /// <summary>
    /// These bind to the Windows user32 library, so the window calls work only in a Windows player.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();
}
