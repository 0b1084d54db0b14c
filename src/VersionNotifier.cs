/*
 * Shows a notice that the client version is obsolete. SetAndOpenNotifyText stores the client
 * version, writes the message with the latest version and activates the object. The update button
 * opens the stored version's download link and the quit button closes the application. Listeners
 * are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class VersionNotifier : MonoBehaviour
{
    [SerializeField] private Text notifyText;
    [SerializeField] private Button updateButton;
    [SerializeField] private Button quitButton;

    private ClientVersion activeClientVersion;

    private void Start()
    {
        quitButton.onClick.AddListener(delegate { QuitGame(); });
        updateButton.onClick.AddListener(delegate { UpdateButton(); });
    }

    private void OnDestroy()
    {
        quitButton.onClick.RemoveAllListeners();
        updateButton.onClick.RemoveAllListeners();
    }

    private void UpdateButton()
    {
        Application.OpenURL(activeClientVersion.WindowsDownloadLink);
    }

    private void QuitGame()
    {
        Application.Quit();
    }

    public void SetAndOpenNotifyText(ClientVersion clientVersion, string latestVersion)
    {
        activeClientVersion = clientVersion;
        notifyText.text = "This version is now obsolete, please update to the latest (" + latestVersion + ") release";
        gameObject.SetActive(true);
    }
}
