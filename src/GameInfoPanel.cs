/*
 * Shows details for a game picked from the library. On a SelectedGameFromLibrary event it looks
 * the game up by name through HubManager, fills the listing and the first gameplay image, records
 * whether the game is installed, and then opens the panel. Each time the panel becomes active,
 * OnEnable shows the downloaded badge from that flag and hides the downloading overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameInfoPanel : PoolGame.UI.Home.HomeMenuPanel
{
    [Header("Buttons")]
    [SerializeField] private Button BackButton;

    [SerializeField] private GameObject IsAlreadyDownloadedImage;
    [SerializeField] private GameObject DownloadingPanel;
    public bool IsAlreadyDownloaded { get; private set ; } = false;
    GameInstallationData installationData;

    [SerializeField] RawImage GameImages;
    List<Texture> t;
    [SerializeField] GameListing gameListing;

    protected override void Init()
    {
        base.Init();
        SetButtons();
        SetEventListeners();
    }

    public void SetIsAlreadyDownloaded(bool Downloaded)
    {
        IsAlreadyDownloaded = Downloaded;
    }

    private void OnEnable() 
    {

        if (IsAlreadyDownloadedImage != null) IsAlreadyDownloadedImage.SetActive(IsAlreadyDownloaded);

        DownloadingPanel.SetActive(false);
    }

    private void SetEventListeners()
    {
        EventManager.SelectedGameFromLibrary += UpdateGameInfo;
    }

    private void OnDestroy()
    {
        EventManager.SelectedGameFromLibrary -= UpdateGameInfo;
        BackButton.onClick.RemoveAllListeners();
    }

    private void SetButtons()
    {
        BackButton.onClick.AddListener(()=> {
            ClosePanel();
        });
    }

    private void UpdateGameInfo(GameListing gamedata)
    {

        // The info is filled in before OpenPanel, so anything the panel shows on opening already
        // reflects this game.
        SetGameInfo(gamedata);
        OpenPanel();
    }

    public void SetGameInfo(GameListing gamedata)
    {
        installationData = HubManager.instance.FindGameLisitngFromLibrary(gamedata.GameName);
        // When the name is not found, nothing is updated and the panel keeps the previous game's
        // listing, image and flag.
        if (installationData != null)
        {
            SetIsAlreadyDownloaded(installationData.InstalledToDevice);

            gameListing.CreateListing(installationData);
            t = HubManager.instance.GetGamePlayImages(installationData.GameName);
            // Only the first image is shown, and an empty list leaves the previous texture in
            // place.
            if (t.Count > 0)
            {
                GameImages.texture = t[0];
            }
        }
    }

    private void PlayOrDownloadGame()
    {
        // If the game is not downloaded, this shows the downloading overlay and requests a
        // download of the current listing. Otherwise the listing is passed on as the selected
        // game.
        if (IsAlreadyDownloaded == false)
        {
            Debug.Log("DownloadGame");
            DownloadingPanel.SetActive(true);
            EventManager.OnStartGameDownload(gameListing);
        }
        else
        {
            EventManager.OnGameSelected(gameListing);
        }
    }
}
