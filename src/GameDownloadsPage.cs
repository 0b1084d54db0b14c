/*
 * Keeps the home menu's list of in-progress game downloads, with one instantiated GameDownloadUI
 * row per GameInstallationData, and saves the data list under the "PendingGameDownloads" key. On
 * Init it restores the saved entries as rows, then listens through EventManager for new downloads,
 * cancellations and finished installs. The row list and the data list are meant to stay in step,
 * so adds and removes touch both and then re-save the data list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameDownloadsPage : PoolGame.UI.Home.HomeMenuPanel
{
    [Header("Buttons")]
    [SerializeField] private Button BackButton;

    [SerializeField] private List<GameDownloadUI> CurrentDownloads;
    [SerializeField] private List<GameInstallationData> CurrentDownloadsData;
    [SerializeField] private Transform GameListHolder;
    [SerializeField] private GameDownloadUI DownloadUI;

    protected override void Init()
    {
        base.Init();
        SetButtons();
        // Saved entries are restored before the event subscriptions, so a download announced later
        // is checked against rows that already include them.
        AddPendingDownload();
        EventManager.NewGameDownloading += AddDownload;
        EventManager.ViewDownloads += OpenPanel;
        EventManager.CancelDownload += RemoveDownload;
        EventManager.GameInstallationComplete += RemoveDownloadOnCompletetion;
    }

    /// <summary>
    /// Removes the same four static handlers that Init added, so EventManager no longer calls into
    /// this destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.NewGameDownloading -= AddDownload;
        EventManager.ViewDownloads -= OpenPanel;
        EventManager.CancelDownload -= RemoveDownload;
        EventManager.GameInstallationComplete -= RemoveDownloadOnCompletetion;
    }

    private void SetButtons()
    {
        SetBackButton();
    }

    private void SetBackButton()
    {
        // Both listeners run in order on one click: the main menu opens first, then this panel
        // closes.
        BackButton.onClick.AddListener(()=> {
            homeMenuController.mainMenuPanel.OpenPanel();
        });

        BackButton.onClick.AddListener(()=> {
            ClosePanel();
        });
    }

    private void AddPendingDownload()
    {
        // When nothing is saved, the list keeps its serialized contents. The loaded object is cast
        // directly, so the stored value must be a List<GameInstallationData>.
        object Result = SaveLoadData.Load("PendingGameDownloads");
        if (Result != null)
        {
            CurrentDownloadsData = (List<GameInstallationData>)Result;
        }
        for (int i = 0; i < CurrentDownloadsData.Count; i++)
        {
            GameDownloadUI downloadui = Instantiate(DownloadUI, GameListHolder);
            CurrentDownloads.Add(downloadui);
            downloadui.SetGameData(CurrentDownloadsData[i]);
        }
    }

    private void AddDownload(GameInstallationData gamedata)
    {
        // Duplicates are detected by GameName alone, so a second event for the same game creates
        // no row and triggers no save.
        if (CurrentDownloads.Find(x => x.gamedata.GameName == gamedata.GameName) != null)
        {
            return;
        }

        GameDownloadUI downloadui = Instantiate(DownloadUI, GameListHolder);
        downloadui.SetGameData(gamedata);
        CurrentDownloads.Add(downloadui);
        // The row's own gamedata reference is stored, and later removals look up that reference.
        CurrentDownloadsData.Add(downloadui.gamedata);
        SaveLoadData.Save(CurrentDownloadsData, "PendingGameDownloads");
    }

    private void RemoveInstallation(GameInstallationData gamedata)
    {
        CurrentDownloadsData.Remove(gamedata);
        SaveLoadData.Save(CurrentDownloadsData, "PendingGameDownloads");
    }

    private void OnApplicationQuit()
    {
        
        if (CurrentDownloadsData.Count > 0)
        {
            SaveLoadData.Save(CurrentDownloadsData, "PendingGameDownloads");
        }
    }

    /// <summary>
    /// Called with the row being cancelled. It destroys that row and saves the data list without
    /// the row's entry.
    /// </summary>
    public void RemoveDownload(GameDownloadUI gamedata)
    {
        Debug.Log("REMOPVE");
        CurrentDownloadsData.Remove(gamedata.gamedata);
        CurrentDownloads.Remove(gamedata);
        Destroy(gamedata.gameObject);
        RemoveInstallation(gamedata.gamedata);
    }

    public void RemoveDownloadOnCompletetion(GameInstallationData gamedata)
    {
        Debug.Log("RemoveDownloadOnCompletetion");
        // Completion events carry data rather than a row, so the row is matched by GameName and
        // null entries are skipped. The saved entry is removed even when no row matches.
        GameDownloadUI row = CurrentDownloads.Find(x => x != null && x.gamedata.GameName == gamedata.GameName);
        if (row != null)
        {
            CurrentDownloads.Remove(row);
            Destroy(row.gameObject);
        }
        RemoveInstallation(gamedata);
    }
}
