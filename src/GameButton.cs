/*
 * Game entry with two buttons that each pass this listing to EventManager: Start raises
 * OnGameSelected and More Info raises OnSelectedGameFromLibrary. Listeners are added in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : GameListing
{
    [Header("Buttons")]
    [SerializeField]
    private Button StartButton;
    [SerializeField]
    private Button MoreInfoButton;

    private void Start()
    {
        SetButtons();
    }

    private void SetButtons()
    {

        StartButton.onClick.AddListener(() => LaunchGame());
        MoreInfoButton.onClick.AddListener(() => ViewGameInfo());
    }

    void OnDestroy()
    {
        StartButton.onClick.RemoveAllListeners();
        MoreInfoButton.onClick.RemoveAllListeners();
    }

    void ViewGameInfo()
    {
        EventManager.OnSelectedGameFromLibrary(this);
    }

    void LaunchGame()
    {
        EventManager.OnGameSelected(this);
    }
}
