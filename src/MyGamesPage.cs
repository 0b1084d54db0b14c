/*
 * Lists the player's installed games. The AddInstalledGames event adds a button for every entry,
 * and NewGameInstalled adds a button for one game unless a listing with the same GameName already
 * exists. Each button is instantiated under GameListHolder, given the game's main image from
 * HubManager, and tracked in AllGamesList, which is the list the name check reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyGamesPage : PoolGame.UI.Home.HomeMenuPanel
{
    [Header("Buttons")]
    [SerializeField] private Button BackButton;
    

    [Header("GAME LIST")] 
    [SerializeField] private List<GameListing> AllGamesList;
    [SerializeField] private GameButton GameListingPrefab;
    [SerializeField] private Transform GameListHolder;
    protected override void Init()
    {
        base.Init();
        SetButtons();
        SetEventListeners();

    }

    private void SetEventListeners()
    {
        EventManager.AddInstalledGames += UpdateGameList;
        EventManager.NewGameInstalled += AddGameList;
    }

    private void OnDestroy() 
    {
        EventManager.AddInstalledGames -= UpdateGameList;
         EventManager.NewGameInstalled -= AddGameList;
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

    private void UpdateGameList(List<GameInstallationData> gamelist)
    {
        // Unlike AddGameList, this adds every entry without a name check.
        for(int i = 0;i < gamelist.Count;i++)
        {   
            CreatListing(gamelist[i]);
        }
    }

    private void AddGameList(GameInstallationData gamedata)
    {
        // The match is by GameName, so a second install event for a listed game adds nothing.
        if(AllGamesList.Find(x=> x.GameName == gamedata.GameName)!= null)
        {
            return;
        }
        
        CreatListing(gamedata);
    }

    private void CreatListing(GameInstallationData gamedata)
    {
        GameButton GameButton = Instantiate(GameListingPrefab, GameListHolder);
        GameButton.CreateListing(gamedata);
        GameButton.AddMainImage(HubManager.instance.GetGameImage(gamedata.GameName));
        // Adding to AllGamesList is what lets AddGameList recognize this game later.
        AllGamesList.Add(GameButton);
    }
}
