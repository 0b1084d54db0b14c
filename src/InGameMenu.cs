/*
 * In-game sub-menu whose Downloads button raises the view-downloads event and then closes this
 * menu; the listener is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenu : SubMenuPanel
{
    [SerializeField] private Button DownloadsButton;
    protected override void Init()
    {
        base.Init();
        SetButtons();
    }

    private void SetButtons()
    {
        DownloadsButton.onClick.AddListener(()=> {
            DisplayDownloadsPannel();
        });
    }

    private void DisplayDownloadsPannel()
    {
        EventManager.OnViewDownloads();
        ClosePanel();
    }

    private void OnDestroy()
    {
        DownloadsButton.onClick.RemoveAllListeners();
    }
}
