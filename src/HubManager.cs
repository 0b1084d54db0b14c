/*
 * Keeps the hub's catalogue of library and installed games and connects it to EventManager. Awake
 * starts two async scans that wait 1.5 seconds and then publish the library list and the games
 * found on disk. Start subscribes handlers that launch selected games, begin downloads, start
 * installers and confirm installs by searching the Program Files (x86) folder. Games named in
 * localGameList are launched through matching UnityEvents instead of as installed programs, and
 * the installed list can be saved through SaveLoadData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class HubManager : MonoBehaviour
{
    /// <summary>
    /// This is assigned in every Awake without a duplicate check, so the last HubManager to wake is
    /// the one referenced.
    /// </summary>
    public static HubManager instance;

    [field: SerializeField] public string DeafultLoadPath { get; private set; }
    /// <summary>
    /// AllGamesInLibraryLocal is the catalogue of games that can be installed. AllGamesInstalled
    /// and FindAvailableLocalGames both gain each game whose file is found on disk, and
    /// FindInstalledGames publishes the latter.
    /// </summary>
    [SerializeField] private List<GameInstallationData> AllGamesInLibraryLocal;
    [SerializeField] private List<AllGameData> AllGamesLibrary;
    [SerializeField] private List<GameInstallationData> FindAvailableLocalGames;
    [SerializeField] private List<GameInstallationData> AllGamesInstalled;
    [SerializeField] private List<string> localGameList;
    /// <summary>
    /// This list runs parallel to localGameList: the event at index i launches the game named at
    /// index i, so both lists need the same order and at least the same length.
    /// </summary>
    [SerializeField] private List<UnityEvent> localGameEvent;
    [SerializeField] private List<GameDownloadUI> CurrentGamesDownloading;
    public List<GameImages> AllGameImages;
    [SerializeField] private string DeafultInstallPath;
    public List<FileInfo> SearchFiles;
    private void Awake()
    {
        instance = this;
        FindInstalledGames();
        LoadAvailableGameInLibrary();
    }

    private void Start()
    {
        SubscribeToEvents();
        DirectoryInfo dInfo = new DirectoryInfo(@"C:\");
    }

    private void OnDestroy()
    {
        UnSubscribeToEvents();
    }

    void FindAndLoadGames(GameListing gameListing)
    {
        // Games named in localGameList are launched through the UnityEvent at the same index in
        // localGameEvent rather than as installed programs.
        var gametolaunch = localGameList.Find(x => x == gameListing.GameName);

        if(gametolaunch != null )
        {
            localGameEvent[localGameList.IndexOf(gametolaunch)].Invoke();
        }
        else
        {
            // A non-local game launches only if it is already in AllGamesInstalled; otherwise the
            // selection does nothing.
            var gameinfo = AllGamesInstalled.Find(x => x.GameName == gameListing.GameName);

            if(gameinfo != null)
            {
                EventManager.OnLaunchedGame(gameinfo);
            }

        }

    }
    async void LoadInstalledGames()
    {
        await Task.Delay(1500);
        EventManager.OnAddInstalledGames(AllGamesInstalled);

        var loadedData = SaveLoadData.Load("GameInstallationData");
        AllGamesInstalled = (List < GameInstallationData >)loadedData;
    }
    async void FindInstalledGames()
    {

        // The scan and the publish happen 1.5 seconds after Awake, by which time this object's
        // Start has run.
        await Task.Delay(1500);

        for (int i = 0; i < AllGamesInLibraryLocal.Count; i++)
        {
            // Games listed in localGameList are skipped, so built-in games are not marked as
            // installed here.
            var localinstallgame = localGameList.Find(x =>  x == AllGamesInLibraryLocal[i].GameName );
            if (localinstallgame == null)
            {
                AllGamesInLibraryLocal[i].InstalledToDevice = false;
                // A game counts as installed when its file is found, and the Contains check keeps
                // one already in FindAvailableLocalGames from being added twice.
                if (FindGameDirectory(AllGamesInLibraryLocal[i].InstalledFileDirectory, AllGamesInLibraryLocal[i].InstalledFileName) && !FindAvailableLocalGames.Contains(AllGamesInLibraryLocal[i]))
                {
                    AllGamesInLibraryLocal[i].InstalledToDevice = true;
                    FindAvailableLocalGames.Add(AllGamesInLibraryLocal[i]);
                    AllGamesInstalled.Add(AllGamesInLibraryLocal[i]);
                }

            }
        }
        EventManager.OnAddInstalledGames(FindAvailableLocalGames);
    }

    async void LoadAvailableGameInLibrary()
    {

        await Task.Delay(1500);
        EventManager.OnLoadedGamesFromLibrary(AllGamesInLibraryLocal);
    }
    public void SaveGameInstallationData()
    {
        SaveLoadData.Save(AllGamesInstalled, "GameInstallationData");
        // Saving null under the pending-downloads key replaces any stored pending list.
        SaveLoadData.Save(null, "PendingGameDownloads");
    }

    async void AddNewGameInstallation(GameInstallationData gamedata)
    {
        EventManager.OnBeginLoading();

        await Task.Delay(500);

        StartGameProccess s = new StartGameProccess();
        // The installer path is the temporary cache folder plus the FileExtension value, joined
        // with a backslash; for example, "C:\Temp" and "Setup.exe" give "C:\Temp\Setup.exe".
        s.StartNewInstallation(Application.temporaryCachePath + "\\" + gamedata.FileExtension, gamedata);
    }
    void CheckNewGameInstalled(GameInstallationData gamedata)
    {
        Debug.Log("check game installed");
        // The install is confirmed only when the file is found; otherwise no event is raised and
        // both lists stay unchanged.
        if (FindGameDirectory(gamedata.InstalledFileDirectory, gamedata.InstalledFileName) == true)
        {
            if (!FindAvailableLocalGames.Contains(gamedata))
                FindAvailableLocalGames.Add(gamedata);
            if (!AllGamesInstalled.Contains(gamedata))
                AllGamesInstalled.Add(gamedata);

            EventManager.OnGameInstallationComplete(gamedata);
        }
    }
    public GameInstallationData FindGameLisitngFromName(string name)
    {
        Debug.Log(name);
        var listing = AllGamesInstalled.Find(x => x.GameName == name);
        // This returns null when the name is not in AllGamesInstalled, so callers must check the
        // result.
        if (listing == null)
            Debug.Log("FindGameLisitngFromName null");
        return listing;
    }

    public GameInstallationData FindGameLisitngFromLibrary(string name)
    {
        var listing = AllGamesInLibraryLocal.Find(x => x.GameName == name);
        if (listing == null)
            Debug.Log("FindGameLisitngFromName null");
        return listing;
    }
    public bool CheckGameIOnstalled(GameInstallationData gamedata)
    {
        var game = AllGamesInstalled.Find(x => x.GameName == gamedata.GameName);
        return game != null;
    }

    public Texture GetGameImage(string name)
    {
        // The name must have an entry in AllGameImages, because Find returns null otherwise and
        // the property access then throws.
        return AllGameImages.Find(x => x.GameName == name).GameImageCover;
    }
    public List<Texture> GetGamePlayImages(string name)
    {
        // ToList copies the images into a new list, so callers can change it without touching the
        // stored entry.
        return AllGameImages.Find(x => x.GameName == name).GamePlayImages.ToList();
    }
    public void NewGameInstallation(GameListing gamedata)
    {
        var foundgame = AllGamesInLibraryLocal.Find(x => x.GameName == gamedata.GameName);
        // Listings with no library entry are ignored. A match is raised as the library's
        // GameInstallationData, not as the listing passed in.
        if (foundgame == null )
        {
            return;
        }

        EventManager.OnNewGameDownloading(foundgame);
    }

    public bool FindGameDirectory(string gameDirectory, string filename)
    {
        try
        {
            // gameDirectory is appended directly, so it must start with a separator; for example,
            // "\MyGame" searches "C:\Program Files (x86)\MyGame". Only DirectoryNotFoundException
            // is caught here.
            return UtlDataLoad.FindAFileInADirectoryRecursively(@"C:\Program Files (x86)" + gameDirectory, filename) != null;
        }
        catch (DirectoryNotFoundException e)
        {
            Debug.Log("The specified directory does not exist: " + e);
            return false;
        }
    }
    private void SubscribeToEvents()
    {
        // Each handler added here is removed in UnSubscribeToEvents. Removing the static
        // StartGameProccess.LaunchGame works because delegates for the same static method compare
        // equal.
        EventManager.SelectGame += FindAndLoadGames;
        EventManager.StartGameDownload += NewGameInstallation;
        EventManager.NewGameInstallStarted += AddNewGameInstallation;
        EventManager.NewGameInstalled += CheckNewGameInstalled;
        EventManager.LaunchGame += StartGameProccess.LaunchGame;

    }

    private void UnSubscribeToEvents()
    {
        EventManager.SelectGame -= FindAndLoadGames;
        EventManager.StartGameDownload -= NewGameInstallation;
        EventManager.NewGameInstallStarted -= AddNewGameInstallation;
        EventManager.NewGameInstalled -= CheckNewGameInstalled;
        EventManager.LaunchGame -= StartGameProccess.LaunchGame;
    }
}

/// <summary>
/// Pairs a user name with that player's Transform; Serializable lets Unity show and save it inside
/// other serialized objects.
/// </summary>
[Serializable]
public class HubPlayerData
{
    public string userName;
    public Transform playerTransform;

    public HubPlayerData(string name, Transform transform)
    {
        this.userName = name;
        this.playerTransform = transform;
    }
}
