/*
 * Game entry that offers Play when the game is already downloaded and Download otherwise. Both
 * buttons call PlayOrDownloadGame. It either shows the downloading panel and raises
 * OnStartGameDownload, or raises OnGameSelected with this listing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameDownloadButton : GameListing
{
    [Header("Buttons")]
    [SerializeField]
    private Button PlayButton;
    [SerializeField]
    private Button DownloadButton;
    [SerializeField]
    private GameObject IsAlreadyDownloadedImage;
    [SerializeField]
    private GameObject DownloadedingPanel;
    public bool IsAlreadyDownloaded { get; private set; }

    private void Start()
    {
        SetButtons();
    }

    /// <summary>
    /// Only stores the flag; the buttons reflect it at the next OnEnable.
    /// </summary>
    public void SetIsAlreadyDownloaded(bool Downloaded) => IsAlreadyDownloaded = Downloaded;

    private void OnEnable()
    {
        // The image is checked for null before it is used, so a missing image is skipped.
        if (IsAlreadyDownloadedImage != null) IsAlreadyDownloadedImage.SetActive(IsAlreadyDownloaded);
        // Exactly one of Play and Download is visible, chosen by IsAlreadyDownloaded.
        PlayButton.gameObject.SetActive(IsAlreadyDownloaded);
        DownloadButton.gameObject.SetActive(!IsAlreadyDownloaded);
        // The downloading panel starts hidden on each enable and appears only once a download is
        // requested.
        DownloadedingPanel.SetActive(false);
    }

    private void SetButtons()
    {

        PlayButton.onClick.AddListener(() => PlayOrDownloadGame());
        DownloadButton.onClick.AddListener(() => PlayOrDownloadGame());
    }

    void OnDestroy()
    {
        PlayButton.onClick.RemoveAllListeners();
    }


    private void PlayOrDownloadGame()
    {
        if (!IsAlreadyDownloaded)
        {
            Debug.Log("DownloadGame");
            DownloadedingPanel.SetActive(true);
            EventManager.OnStartGameDownload(this);
        }
        else
        {
            EventManager.OnGameSelected(this);
        }
    }
}
