/*
 * Shows a yes/no prompt when a hub game trigger fires, then launches or downloads the game. Start
 * subscribes SetGameName and HideGamePanel to EventManager events and wires the two buttons, and
 * OnDestroy removes them all. SetGameName looks the game up, stores the result in gamedata and
 * gameInstalled, and opens the panel. The Yes button later reads those two fields in
 * EnterInteralGame, so a name must be set before Yes is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class MetaGameStarter : MonoBehaviour
{
    [SerializeField] UnityEvent OnStart;
    [SerializeField] UnityEvent OnFinish;
    [SerializeField] string GameName;
    [SerializeField] float LoadDelay;
    string m_Path;

    [Header("Buttons")]
    [SerializeField] Button YesButton;
    [SerializeField] Button NoButton;
    [SerializeField] TMP_Text MessageText;
    [SerializeField] Fader GamePanel;
    GameInstallationData gamedata;

    private bool gameInstalled = false;


    void Start()
    {
        EventManager.GameTriggered += SetGameName;
        EventManager.GameTriggeredExit += HideGamePanel;
        SetButtons();
    }
    void SetButtons()
    {
        YesButton.onClick.AddListener(() => { EnterInteralGame(); });
        NoButton.onClick.AddListener(() => { HideGamePanel(); });
    }
    void OnDestroy()
    {
        EventManager.GameTriggered -= SetGameName;
        EventManager.GameTriggeredExit -= HideGamePanel;
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();
    }
    void SetGameName(string name)
    {
        Debug.Log("SetGameName " + name);
        // Repeat triggers for the game already on screen are ignored, so the open panel is not
        // rebuilt; a different name replaces the prompt.
        if (name == null || name.Length < 1 || (GameName == name && GamePanel.gameObject.activeSelf))
        { return; }

        GameName = name;

        // A non-null listing means the game is installed locally; null switches the prompt to the
        // download offer.
        gamedata = HubManager.instance.FindGameLisitngFromName(GameName);
        if(gamedata != null)
          {
            MessageText.text = "Do you want to Play " + name;
            gameInstalled = true;
        } else
          {
            MessageText.text = name + " Game requires installation, Download now? ";
            gameInstalled = false;
          }

        ShowGamePanel();
    }
    public void EnterInteralGame()
    {
        if (gameInstalled)
        { EventManager.OnLaunchedGame(gamedata); }else
        {
            // When the game is not installed, the library listing for the same name is sent to
            // start the download, and then the downloads view is opened.
            EventManager.OnNewGameDownloading(HubManager.instance.FindGameLisitngFromLibrary(GameName));
            EventManager.OnViewDownloads();
            MessageText.text = this.name + " Download Started";

        }


        HideGamePanel();
    }
    void ShowGamePanel()
    {
        GamePanel.gameObject.SetActive(true);
    }
    public void HideGamePanel()
    {
        GamePanel.Hide();
    }
}
