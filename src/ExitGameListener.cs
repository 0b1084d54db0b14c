/*
 * Toggles an exit-confirmation panel with the Escape key and quits the application when Yes is
 * pressed. Showing activates the panel's GameObject, whose Fader fades it in from OnEnable. Hiding
 * calls Fader.Hide to fade it out. exitGamePanelOpen tracks which of the two Escape does next.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameListener : MonoBehaviour
{
    private static ExitGameListener instance;
    private bool exitGamePanelOpen;
    [Header("Buttons")]
    [SerializeField]
    private Button YesButton;
    [SerializeField]
    private Button NoButton;
    [Header("Panel")]
    [SerializeField]
    private Fader ExitPanel;

    private void Awake()
    {
        // A duplicate is destroyed before SetButtons runs, so the buttons get their listeners only
        // once.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else {
            instance = this;
            SetButtons(); }
    }
    private void SetButtons()
    {

        YesButton.onClick.AddListener(() => ExitGame());
        NoButton.onClick.AddListener(() => HideExitGamePanel());
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!exitGamePanelOpen)
            {
                ShowExitGamePanel();
                
            }
            else 
            {
                HideExitGamePanel();
            }

        }
    }

    public void ExitGame() 
    {
        Application.Quit();
    }

    void ShowExitGamePanel()
    {
        ExitPanel.gameObject.SetActive(true);
        exitGamePanelOpen = true;
    }

    public void HideExitGamePanel()
    {
        ExitPanel.Hide();
        // The flag is cleared at once, while the fade-out is still running.
        exitGamePanelOpen = false;
    }
}
