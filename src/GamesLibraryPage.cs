/*
 * Builds the library screen when the game list is loaded. It instantiates one LibrarySelectButton
 * per entry, marks the button downloaded only if HubManager reports the game installed and the
 * entry's InstalledToDevice flag is set, and attaches the game's main image. The back button
 * returns to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamesLibraryPage : PoolGame.UI.Home.HomeMenuPanel
{
    [Header("Buttons")]
    [SerializeField] private Button BackButton;
    [SerializeField] private Button InfoBackButton;

    [SerializeField] LibrarySelectButton LibraryGameButton;
    [SerializeField] private List<GameListing> AllGamesList;
    [SerializeField] private Transform GameListHolder;

    [SerializeField] string LastGameSelected;

    protected override void Init()
    {
        base.Init();
        SetButtons();
        SetEventListeners();

    }

    private void SetEventListeners()
    {
        EventManager.LoadedGamesFromLibrary += GetGameList;
    }

    private void OnDestroy()
    {
        EventManager.LoadedGamesFromLibrary -= GetGameList;
    }

    private void SetButtons()
    {
        SetBackButton();
    }

    private void SetBackButton()
    {
        BackButton.onClick.AddListener(()=> {
            homeMenuController.mainMenuPanel.OpenPanel();
        });

        BackButton.onClick.AddListener(()=> {
            ClosePanel();
        });
    }

    private void GetGameList(List<GameInstallationData> gamelist)
    {
        // Each event appends new buttons, and buttons already in the holder and in AllGamesList
        // are kept.
        for(int i = 0;i < gamelist.Count;i++)
        {
            LibrarySelectButton GameButton = Instantiate(LibraryGameButton, GameListHolder);
            GameButton.CreateListing(gamelist[i]);
            // Both checks must pass. For example, an entry flagged InstalledToDevice that
            // HubManager does not report as installed shows as not downloaded.
            GameButton.SetIsAlreadyDownloaded(HubManager.instance.CheckGameIOnstalled(gamelist[i]) && gamelist[i].InstalledToDevice);
            AllGamesList.Add(GameButton);
            GameButton.AddMainImage(HubManager.instance.GetGameImage(gamelist[i].GameName));
        }
    }
}
