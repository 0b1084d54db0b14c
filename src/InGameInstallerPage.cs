/*
 * Prompts the player to install a game once its download finishes. The NewGameDownloaded event
 * shows the panel with the game's name and sets a flag; Yes then opens the downloads view,
 * announces the install start and hides the panel. No only hides the panel and leaves the flag
 * set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameInstallerPage : SubMenuPanel
{
    [SerializeField] private string GameName;
    [Header("Buttons")]
    [SerializeField] private Button YesButton;
    [SerializeField] private Button NoButton;

    [SerializeField] private TMP_Text MessageText;

    [SerializeField] private Fader GamePanel;
    GameInstallationData gamedata;
    bool DownloadCompelete = false;
    protected override void Init()
    {
        base.Init();
        SetButtons();
        EventManager.NewGameDownloaded += ShowInstallScreen;
    }

    private void SetButtons()
    {
        YesButton.onClick.AddListener(()=>
        {
           StartInstaller();
        });
        NoButton.onClick.AddListener(()=>
        {
            HideGamePanel();
        });
    }

    private void OnDestroy() 
    {
        EventManager.NewGameDownloaded -= ShowInstallScreen;
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();
         
    }
    
    private void ShowInstallScreen(GameInstallationData installationData)
    {
        ShowGamePanel();
        gamedata = installationData;
        // With null data the message keeps its previous text, but the flag is still set.
        if (gamedata != null)
        {
            MessageText.text = "Download complete, Install  "+ gamedata.GameName+" now?";
        }
        DownloadCompelete = true;
    }

    public void StartInstaller()
    {
        // The flag makes Yes do nothing unless a download event came first, and clearing it stops
        // a second click from starting the same install again.
        if (DownloadCompelete == true)
        {
            EventManager.OnViewDownloads();
            EventManager.OnNewGameInstallStarted(gamedata);
            HideGamePanel();
            DownloadCompelete = false;
        }
    }

    private void ShowGamePanel()
    {
        // The panel is shown by activating its GameObject directly, while hiding goes through the
        // Fader's Hide.
        GamePanel.gameObject.SetActive(true);
    }

    public void HideGamePanel()
    {
        GamePanel.Hide();
    }
}
