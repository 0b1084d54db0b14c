/*
 * A static event hub that lets hub, download, install, launch and UI code signal each other
 * without direct references. Each On... method raises one event through the null-conditional
 * Invoke, so raising an event that has no subscribers does nothing. Because the events are static,
 * a subscriber stays referenced until it removes its handler. HubManager pairs its additions in
 * Start with removals in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class EventManager 
{
    //Loading UI
    public static event UnityAction BeginLoading;
    public static event UnityAction BeginUnLoading;
    public static event UnityAction ViewDownloads;

    //PlayerDisable
    public delegate void EventHandler();
    /// <summary>
    /// DisablePlayer and EnablePlayer use the nested parameterless EventHandler delegate rather
    /// than UnityAction, but both take methods with no parameters.
    /// </summary>
    public static event EventHandler DisablePlayer;
    public static event EventHandler EnablePlayer;

    /// <summary>
    /// As wired in HubManager, StartGameDownload leads to NewGameDownloading for the library entry.
    /// NewGameInstallStarted starts the installer, and NewGameInstalled triggers a disk check that
    /// raises GameInstallationComplete when the game's file is found.
    /// </summary>
    public static event UnityAction<GameListing> StartGameDownload;
    public static event UnityAction<GameInstallationData> NewGameDownloading;
    public static event UnityAction<GameInstallationData> NewGameDownloaded;
    public static event UnityAction<GameInstallationData> NewGameInstallStarted;
    public static event UnityAction<GameInstallationData> NewGameInstalled;
    public static event UnityAction<GameInstallationData> GameInstallationComplete;
    public static event UnityAction<List<GameInstallationData>> AddInstalledGames;
    public static event UnityAction<List<GameInstallationData>> LoadedGamesFromLibrary;
    public static event UnityAction<GameListing> SelectedGameFromLibrary;


    public static event UnityAction<GameListing> SelectGame;
    public static event UnityAction<GameInstallationData> LaunchGame;
    public static event UnityAction<GameDownloadUI> CancelDownload;

    /// <summary>
    /// GameTriggered carries a game name string, while GameTriggeredExit and MetaQuitGame carry
    /// nothing.
    /// </summary>
    public static event UnityAction<string> GameTriggered;
    public static event UnityAction GameTriggeredExit;
    public static event UnityAction MetaQuitGame;

    /// <summary>
    /// Subscribers receive the list reference passed in, not a copy, so changes they make show in
    /// the caller's list.
    /// </summary>
    public static void OnAddInstalledGames(List<GameInstallationData> InstalledGameList)
    {
        AddInstalledGames?.Invoke(InstalledGameList);
    }
    public static void OnLoadedGamesFromLibrary(List<GameInstallationData> InstalledGameList)
    {
        LoadedGamesFromLibrary?.Invoke(InstalledGameList);
    }
    public static void OnSelectedGameFromLibrary(GameListing gamedata)
    {
        SelectedGameFromLibrary?.Invoke(gamedata);
    }
    public static void OnStartGameDownload(GameListing gamedata)
    {
        StartGameDownload?.Invoke(gamedata);
    }

    public static void OnNewGameDownloading(GameInstallationData gameDownloader)
    {
        NewGameDownloading?.Invoke(gameDownloader);
    }
    public static void OnNewGameDownloaded(GameInstallationData gamedata)
    {
        NewGameDownloaded?.Invoke(gamedata);
    }
    public static void OnNewGameInstallStarted(GameInstallationData gamedata)
    {
        NewGameInstallStarted?.Invoke(gamedata);
    }
    public static void OnNewGameInstalled(GameInstallationData gamedata)
    {
        NewGameInstalled?.Invoke(gamedata);
    }
    public static void OnGameInstallationComplete(GameInstallationData gamedata)
    {
        GameInstallationComplete?.Invoke(gamedata);
    }
    /// <summary>
    /// This raises SelectGame, not an event named GameSelected; HubManager handles it in
    /// FindAndLoadGames.
    /// </summary>
    public static void OnGameSelected(GameListing gamedata)
    {
        SelectGame?.Invoke(gamedata);
    }

    /// <summary>
    /// This raises LaunchGame, which HubManager routes straight to the static
    /// StartGameProccess.LaunchGame.
    /// </summary>
    public static void OnLaunchedGame(GameInstallationData gamedata)
    {
        LaunchGame?.Invoke(gamedata);
    }

    public static void OnCancelDownload(GameDownloadUI gamedata)
    {
        CancelDownload?.Invoke(gamedata);
    }

    public static void OnGameTriggered(string gamename)
    {
        GameTriggered?.Invoke(gamename);
    }

    public static void OnGameTriggeredExit()
    {
        GameTriggeredExit?.Invoke();
    }

    public static void OnMetaQuitGame()
    {
        MetaQuitGame?.Invoke();
    }

    public static void OnBeginLoading()
    {
        BeginLoading?.Invoke();
    }
    public static void OnBeginUnLoading()
    {
        BeginUnLoading?.Invoke();
    }
    public static void OnViewDownloads()
    {
        ViewDownloads?.Invoke();
    }

    public static void OnDisablePlayer()
    {
        DisablePlayer?.Invoke();
    }
    public static void OnEnablePlayer()
    {
        EnablePlayer?.Invoke();
    }
}
