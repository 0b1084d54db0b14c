/*
 * Drives the profile screen. Enabling it refreshes the skill points, the three attribute bars, the
 * profile picture and the user id from AccountProfile.instance, and the stats are read again
 * whenever AccountProfile raises AccountUpdated. It also copies the user id to the clipboard with
 * a two-second notice, forwards log-out and privacy-policy requests, and runs account deletion
 * through AuthManager, showing a timed message and hiding its panels on success.
 */
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileManager : MonoBehaviour {
    #region Variables

    public static PlayerProfileManager instance;
    // Main Profile Panel
    [Header("Main Panel")]
    public GameObject mainPanel;
    public TextMeshProUGUI skillPointsValue;
    public TextMeshProUGUI userIDText;
    public GameObject copiedToClipboard;

    public RawImage ProfilePic;
    public AttributeUi strength;
    public AttributeUi Accuracy;
    public AttributeUi Control;

    // Confirm Delete Panel
    [Header("Confirm Deletion Panel")]
    public GameObject deleteAccountPanel;
    public GameObject confirmDeletionPanel;
    public TMP_InputField passwordInputField;
    public Button confirmDeletionButton;
    public TextMeshProUGUI message;

    #endregion

    private void Awake() {
        // Subscribing in Awake rather than OnEnable keeps the handler live while the object is
        // inactive. The matching removal in OnDestroy stops the static event from calling into a
        // destroyed object.
        AccountProfile.AccountUpdated += UpdateValues;
    }
    private void OnDestroy() {
        AccountProfile.AccountUpdated -= UpdateValues;
    }
    private void OnEnable() {
        UpdateValues();
        UpdatePFPAndUserID();
        mainPanel.SetActive(true);
    }
    #region ON ENABLE


    public void UpdateValues() {
        // Returns before PlayerStats or Playeratrrib are read until the account profile reports it
        // is initialised.
        if(!AccountProfile.instance.IsInit) { return; }
        skillPointsValue.text = AccountProfile.instance.PlayerStats.SkillPoints.ToString();

        strength.CurrentValue = AccountProfile.instance.Playeratrrib.strength;
        strength.UpdateStat();
        Accuracy.CurrentValue = AccountProfile.instance.Playeratrrib.Accuracy;
        Accuracy.UpdateStat();
        Control.CurrentValue = AccountProfile.instance.Playeratrrib.Control;
        Control.UpdateStat();
    }
    private void UpdatePFPAndUserID() {
        // When the account has no texture, the current picture is kept.
        if (AccountProfile.instance.ProfilePic.mainTexture != null) {
            ProfilePic.texture = AccountProfile.instance.ProfilePic.mainTexture;
        }
        userIDText.SetText(AccountProfile.instance.UserData.userid); // set Userid
    }
    public void CopyUserID() {
        GUIUtility.systemCopyBuffer = AccountProfile.instance.UserData.userid;
        StartCoroutine(ShowCopiedText());
    }
    IEnumerator ShowCopiedText() {
        copiedToClipboard.SetActive(true);
        // The notice stays visible for two seconds of scaled game time.
        yield return new WaitForSeconds(2);
        copiedToClipboard.SetActive(false);
    }
    #endregion

    public void LogOut() => AuthManager.Instance.LogOut();
    public void OpenPrivacyPolicy() => LinkManager.Instance.OpenPrivacyPolicy();


    /// <summary>
    /// Task.Delay waits in real time, independent of Unity's time scale, and callers cannot await
    /// this async void method.
    /// </summary>
    public async void DeleteAccount() {
        if (string.IsNullOrEmpty(passwordInputField.text)) {
            message.text = "Please enter your password.";
            await Task.Delay(3000);
            message.text = string.Empty;
            return;
        }

        // The button stays disabled through the request and the message delay, so repeated presses
        // cannot start a second deletion. Both outcomes reach the re-enable at the end.
        confirmDeletionButton.interactable = false;
        var result = await AuthManager.Instance.DeleteAccount(passwordInputField.text);
        // Any reply other than the exact string "success" is shown to the user after an "Error: "
        // prefix.
        if (result == "success") {
            message.text = "Account deleted successfully.";
            await Task.Delay(3000);
            message.text = string.Empty;

            // delete if success
            deleteAccountPanel.SetActive(false);
            confirmDeletionPanel.SetActive(false);
            mainPanel.SetActive(false);

            gameObject.SetActive(false);

        }
        else {
            message.text = "Error: " + result;
            await Task.Delay(3000);
            message.text = string.Empty;

        }

        confirmDeletionButton.interactable = true;
    }

}
