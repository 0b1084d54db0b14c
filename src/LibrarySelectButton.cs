/*
 * Library entry whose Start button raises EventManager.OnSelectedGameFromLibrary with this
 * listing; the listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LibrarySelectButton : GameListing
{
    [Header("Buttons")]
    [SerializeField]
    private Button StartButton;
    public bool IsAlreadyDownloaded { get; private set; }

    private void Start()
    {
        SetButtons();
    }

    private void SetButtons()
    {
        StartButton.onClick.AddListener(() => SelectGame());
    }

    void OnDestroy()
    {
        StartButton.onClick.RemoveAllListeners();
    }

    public void SetIsAlreadyDownloaded(bool Downloaded) => IsAlreadyDownloaded = Downloaded;

    void SelectGame()
    {
        EventManager.OnSelectedGameFromLibrary(this);
    }
}
