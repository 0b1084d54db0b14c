/*
 * Collects a player's bug description in a panel and sends it through Unity's User Reporting
 * service, with a copy of the debug console log attached as HTML. Start initializes Unity Services
 * and configures the reporting client. The B key or the open button calls OnOpen, which resets the
 * panel. The send button calls OnSend, which checks the description length and starts the
 * SendReport coroutine. The completion callback goes to ShowReportSuccess, which hides the panel
 * after a delay, or to ShowReportFail, which allows a retry. The sending flag and the send
 * button's interactable state together block a second send while one is running.
 */
using DebuggingEssentials;
using System;
using System.Collections;
using System.IO;
using System.Text;
using Unity.Services.Core;
using Unity.Services.UserReporting;
using Unity.Services.UserReporting.Client;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Localization.Tables;

public class SendBugReport : MonoBehaviour
{
    [Header("UI BUTTONS & PAGES")]
    [SerializeField]
    private GameObject bugReportPanel;
    [SerializeField]
    private GameObject sentSuccessful;
    [SerializeField]
    private Button openPanelButton;
    [SerializeField]
    private Button sendButton;
    [SerializeField]
    private InputField bugDescription;
    [SerializeField]
    private LocalizeStringEvent warningTextEvent;
    [SerializeField]
    private Text warningText;
    [SerializeField]
    private Text sendProgressText;

    //REPORT TOPIC STRINGS
    private string summary;
    private string description;
    private string attachmentName;
    private string attachmentPath;
    private string attachmentContent;
    private byte[] attachment;

    //HELPERS
    private bool sending;

    //CONSTS
    private const string WARNING_LESS20CHARS_TEXT = "PLEASE PROVIDE A MORE DETAILED DESCRIPTION (MINIMUM 20 CHARACTERS)";

    /// <summary>
    /// Read by Update to stop the panel reopening; OnOpen sets it and only HideBugReportPanelCO
    /// clears it.
    /// </summary>
    public bool isPanelOpen;

    /// <summary>
    /// Configure runs only once InitializeAsync has finished.
    /// </summary>
    async void Start()
    {
        //INITIALIZE UNITY SERVICES
        await UnityServices.InitializeAsync();
        UserReportingClientConfiguration reportingConfiguration = new UserReportingClientConfiguration(
            0,
            5,
            60,
            10,
            MetricsGatheringMode.Legacy
        );

        UserReportingService.Instance.Configure(reportingConfiguration, null);
    }

    /// <summary>
    /// B opens the panel only while neither the AuthManager sign-in screen nor the sign-up screen
    /// is active, and only while the panel is closed.
    /// </summary>
    void Update()
    {
        //TOGGLE the Panel when "B" is pressed
        if (Input.GetKeyDown(KeyCode.B)
            && !AuthManager.Instance.signInScreen.activeSelf
            && !AuthManager.Instance.signUpScreen.activeSelf
            && !isPanelOpen)
        {
            this.OnOpen();
        }
    }

    void OnEnable()
    {
        if (openPanelButton != null)
            openPanelButton.onClick.AddListener(OnOpen);

        if (sendButton != null)
            sendButton.onClick.AddListener(OnSend);

        // Once editing ends with more than five characters, a visible warning is cleared early;
        // otherwise HideWarningMessage removes it after five seconds.
        bugDescription.onEndEdit.AddListener(delegate (string message)
            {
                if (warningText.gameObject.activeSelf && message.Length > 5)
                {
                    warningText.text = "";
                    warningText.gameObject.SetActive(false);
                }
            });
    }

    void OnDisable()
    {
        if (sendButton != null)
            sendButton.onClick.RemoveListener(OnSend);

        if (openPanelButton != null)
            openPanelButton.onClick.RemoveListener(OnOpen);

        // Removes every onEndEdit listener on the field, not only the one added in OnEnable.
        bugDescription.onEndEdit.RemoveAllListeners();
    }

    /// <summary>
    /// Puts the panel back in a fresh state on each open. It re-enables sending, clears the
    /// warning, the success message and the input, and in the three listed scenes switches
    /// LauncherManager's UI controls off. It also resets sending to false.
    /// </summary>
    void OnOpen()
    {
        sendButton.interactable = true;

        if (bugReportPanel != null)
            bugReportPanel.SetActive(true);

        warningText.text = string.Empty;
        warningText.gameObject.SetActive(false);

        sentSuccessful.SetActive(false);
        bugDescription.text = string.Empty;
        bugDescription.placeholder.GetComponent<Text>().text = "Describe your issue here...";
        string currentScene = SceneManager.GetActiveScene().name;
        if (currentScene == "MetaverseHubBuilding" || currentScene == "Pool Hall Interior" || currentScene == "NeoTokyoRoom")
        {
            LauncherManager.instance.ActivateUIControls(false);
        }

        sending = false;

        isPanelOpen = true;
    }

    /// <summary>
    /// Checks raw text length. Under 5 characters shows a localized warning, 5 to 19 shows the
    /// fixed English warning, and 20 or more sends. For example, a 12-character description takes
    /// the second branch. Each rejected branch turns the button back on after disabling it.
    /// </summary>
    void OnSend()
    {
        if (sending)
            return;

        sendButton.interactable = false;

        if (bugDescription.text.Length < 5)
        {
            warningText.gameObject.SetActive(true);
            // The localized string event fills the warning from the string table entry rather than
            // through a direct text assignment.
            warningTextEvent.StringReference = new LocalizedString("dorveMex_String_Table", "Send Bug Warning 1");
            StartCoroutine(HideWarningMessage());
            sendButton.interactable = true;
            return;
        }
        else if (bugDescription.text.Length < 20)
        {
            warningText.gameObject.SetActive(true);
            warningText.text = WARNING_LESS20CHARS_TEXT;
            StartCoroutine(HideWarningMessage());
            sendButton.interactable = true;
            return;
        }

        // Set before the coroutine starts, so repeat clicks return at the top until ShowReportFail
        // clears the flag.
        sending = true;
        StartCoroutine(SendReport());
    }

    /// <summary>
    /// Waits one frame, then builds the summary and description. Without both a profile and a
    /// signed-in user, the report is labelled Fresh Start and holds only the typed text. Otherwise
    /// the username, email and user ID come before the text.
    /// </summary>
    IEnumerator SendReport()
    {
        yield return null;
        if (AccountProfile.instance.UserData == null || AuthManager.Instance.User == null)
        {
            summary = "Bug Report - Fresh Start";
            description = bugDescription.text;
        }
        else
        {
            summary = "Bug Report - User: " + AccountProfile.instance.UserData.userName;
            description = "Username: " + AccountProfile.instance.UserData.userName + "; Email Address: " + AuthManager.Instance.User.Email + "; User ID: " + AuthManager.Instance.User.UserId + "; Description: " + bugDescription.text;
        }

        // The name follows the pattern yyyy-MM-dd_HH-mm-ss, because the space becomes an
        // underscore and colons become hyphens. The product name and version come next, and the
        // name ends in .html.
        attachmentName = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(' ', '_').Replace(':', '-') + " - " + Application.productName + "-" + Application.version + ".html";
        attachmentPath = Application.persistentDataPath + "/" + attachmentName;

        // Copies the console log into persistent data, overwriting any file of the same name. It
        // then reads the copy back and encodes it as UTF-8 bytes for the attachment.
        File.Copy(Helper.GetConsoleLogPath(), attachmentPath, true);
        attachmentContent = File.ReadAllText(attachmentPath);
        attachment = Encoding.UTF8.GetBytes(attachmentContent);

        UserReportingService.Instance.AddAttachmentToReport("Console Log", attachmentName, attachment, "text/html");
        UserReportingService.Instance.CreateNewUserReport();
        UserReportingService.Instance.SetReportDescription(description);
        UserReportingService.Instance.SetReportSummary(summary);

        UserReportingService.Instance.SendUserReport(
            (uploadProgress) =>
            {
                //EVENT 1: PROGRESS CALLBACK
                sendProgressText.gameObject.SetActive(true);
                // The P format scales by 100, so an upload progress of 0.5 shows as about 50.00 %,
                // with the exact form depending on culture.
                sendProgressText.text = string.Format("Sending: {0:P}", uploadProgress);
            },
            (success, errorMessage) =>
            {
                //EVENT 2: COMPLETED CALLBACK
                if (!success)
                {
                    Debug.LogError($"SENDING BUG REPORT FAILED: {errorMessage}");
                    ShowReportFail(errorMessage);
                    return;
                }

                Debug.LogError($"SENDING BUG REPORT SUCCESSFUL: {errorMessage}");
                ShowReportSuccess();
            }
        );
    }

    // UI HELPER FUNCS
    void ShowReportSuccess()
    {
        // Shows the sent message and a new placeholder, then passes false so the panel waits two
        // seconds before it fades.
        sendProgressText.gameObject.SetActive(false);
        sentSuccessful.SetActive(true);

        bugDescription.text = string.Empty;
        bugDescription.placeholder.GetComponent<Text>().text = "Swoosh...";

        HideBugReportPanel(false);
    }

    /// <summary>
    /// Shows a localized failure warning with the service's error added after a blank line.
    /// Re-enabling the button and clearing sending allow the player to try again.
    /// </summary>
    void ShowReportFail(string errorMessage)
    {
        sendProgressText.gameObject.SetActive(false);
        warningText.gameObject.SetActive(true);
        warningTextEvent.StringReference = new LocalizedString("dorveMex_String_Table", "Send Bug Warning 3");
        warningText.text += "\n\n" + errorMessage;
        StartCoroutine(HideWarningMessage());

        sendButton.interactable = true;
        sending = false;
    }

    /// <summary>
    /// Pass true to hide at once; false waits two seconds first.
    /// </summary>
    public void HideBugReportPanel(bool triggeredFromUI = false)
    {
        StartCoroutine(HideBugReportPanelCO(triggeredFromUI));
    }

    IEnumerator HideBugReportPanelCO(bool triggeredFromUI = false)
    {
        if (!triggeredFromUI)
            yield return new WaitForSeconds(2.0f);

        // Hiding goes through the panel's SCENEfade component; this method does not deactivate the
        // panel object itself.
        if (bugReportPanel != null && bugReportPanel.TryGetComponent<SCENEfade>(out SCENEfade fadeComponent))
            fadeComponent.Hide();

        string currentScene = SceneManager.GetActiveScene().name;
        if (currentScene == "MetaverseHubBuilding" || currentScene == "Pool Hall Interior" || currentScene == "NeoTokyoRoom")
        {
            // In the same three scenes, UI controls are given back only when LauncherManager
            // reports no panel active.
            if (!LauncherManager.instance.IsPanelActive)
            {
                LauncherManager.instance.DeActivateUIControls(true);
            }
        }

        // Cleared last, so B can reopen the panel only after the hide steps have run.
        isPanelOpen = false;
    }

    /// <summary>
    /// Each call runs its own five-second timer before clearing the warning.
    /// </summary>
    IEnumerator HideWarningMessage()
    {
        yield return new WaitForSeconds(5.0f);

        warningText.text = string.Empty;
        warningText.gameObject.SetActive(false);
    }

}
