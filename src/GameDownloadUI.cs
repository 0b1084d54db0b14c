/*
 * Drives one game's download row. SetGameData stores the data and fills the listing, and
 * StartDownload wires a new UDownLoader and the buttons. Then Download is pressed automatically
 * after one second, so the download starts on its own. Files go to the temporary cache path plus
 * the game's FileExtension. Completion raises OnNewGameDownloaded and reveals Install, which
 * raises OnNewGameInstallStarted.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class GameDownloadUI : GameListing
{
    private ThisisGame.UDownLoader downLoader;

    [SerializeField]
    private Text DownloadProgresText;
    [SerializeField]
    private Text DownloadMessageText;
    [SerializeField]
    private Slider DownloadProgresSlider;
    [SerializeField]
    private Button PauseButton;
    [SerializeField]
    private Button DownloadButton;
    [SerializeField]
    private Button CancelButton;
    [SerializeField]
    private Button InstallButton;
    public GameInstallationData gamedata { get; private set; }

    public async void SetGameData(GameInstallationData gamedatas)
    {
        gamedata = gamedatas;
        CreateListing(gamedatas);
        // StartDownload has to run before the delayed click, because it adds the Download listener
        // that the click relies on.
        StartDownload();
        await Task.Delay(1000);
        DownloadButton.onClick.Invoke();
    }

    private void Awake()
    {
        // Initial state: Download and Cancel are visible, while Pause and Install stay hidden
        // until a download runs or finishes.
        PauseButton.gameObject.SetActive(false);
        DownloadButton.gameObject.SetActive(true);
        CancelButton.gameObject.SetActive(true);
        InstallButton.gameObject.SetActive(false);
    }

    private void StartDownload()
    {
        DownloadProgresSlider.value = 0;
        downLoader = new ThisisGame.UDownLoader();

        DownloadButton.onClick.AddListener(() =>
        {
            // try remove current cached file to ensure complete
            try
            {
                // Path.Combine of a single string returns it unchanged, and any exception from the
                // delete is swallowed.
                File.Delete(System.IO.Path.Combine(new string[] { Application.temporaryCachePath + "/" + gamedata.FileExtension }));
            }
            catch
            {
            }
            DownloadProgresSlider.value = 0;

            Debug.Log(Application.temporaryCachePath + "/" + gamedata.FileExtension);

            DownloadProgresText.text = Application.temporaryCachePath + "/" + gamedata.FileExtension;

            PauseButton.gameObject.SetActive(true);
            DownloadButton.gameObject.SetActive(false);
            CancelButton.gameObject.SetActive(true);
            InstallButton.gameObject.SetActive(false);


            // Resuming after Pause also comes through here, so the cached file is deleted and the
            // download is requested from the start again.
            downLoader.DownLoadFileAsync(gamedata.GamePath, Application.temporaryCachePath + "/" + gamedata.FileExtension);
        });

        downLoader.OnDownLoadProgress = (string url, long receivedBytes, long totalBytes) =>
        {
            // For example, 512 of 2048 bytes gives 0.25 on the slider and "25%" in the text. With
            // totalBytes of 0, the float division yields NaN or Infinity instead of throwing.
            float p = (float)receivedBytes / totalBytes;
            DownloadProgresText.text = (((float)receivedBytes / totalBytes) * 100).ToString() + "%";
            DownloadProgresSlider.value = p;
        };

        downLoader.OnDownLoadFailed = (string url, System.Exception exception) =>
        {
            DownloadProgresText.text = $" Failed,Exception={exception}";
            Debug.LogError($"Request {url} Failed,Exception={exception}");
        };

        downLoader.OnDownLoadCompleted = (string url, string result) =>
        {
            EventManager.OnNewGameDownloaded(gamedata);

            Debug.Log($"Request {url} Completed,result={result}");
            // Install and the message are only changed when they are not already in place.
            if (!InstallButton.gameObject.activeSelf)
            {
                InstallButton.gameObject.SetActive(true);
            }
            if (DownloadMessageText != null)
            {
                if (DownloadMessageText.text != "Downloaded, pending installation")
                {
                    DownloadMessageText.text = "Downloaded, pending installation";
                }
            }

            DownloadProgresSlider.value = 1;
            DownloadProgresText.text = result;

        };
        InstallButton.onClick.AddListener(() =>
        {
            DownloadComplete();
        });

        CancelButton.onClick.AddListener(() =>
        {
            // Releases the downloader before raising OnCancelDownload with this row.
            downLoader.Release();
            CancelDownloadGame();
        });

        PauseButton.onClick.AddListener(() =>
        {
            PauseButton.gameObject.SetActive(false);
            DownloadButton.gameObject.SetActive(true);
            CancelButton.gameObject.SetActive(true);

            // Only the buttons change here; the progress bar keeps its value until Download is
            // pressed again and resets it.
            downLoader.PauseDownload();
        });

    }

    private void DownloadComplete()
    {

        if (gamedata != null)
        {
            EventManager.OnNewGameInstallStarted(gamedata);
        }
    }

    void Update()
    {
        // Pumps the downloader every frame once StartDownload has created it.
        if (downLoader != null)
            downLoader.Update();
    }

    void OnDestroy()
    {
        DownloadButton.onClick.RemoveAllListeners();
        if (downLoader != null)
            downLoader.Release();
    }



    void CancelDownloadGame()
    {
        EventManager.OnCancelDownload(this);
    }
}
