/*
 * Lets a player start a game or go to a hub destination, either by walking into this trigger
 * collider and confirming the on-screen prompt or, when isUI is set, by clicking the Button on
 * this object. Entering makes this object launcherManager.currentLaunchTrigger, builds the prompt
 * text from gameIndex and modeIndex, and passes OnInteract to launcherUIManager as the confirm
 * callback; leaving hides the prompt. OnInteract sends negative gameIndex values to fixed
 * destinations and routes every other value through the release flag and the DownloadAssetBundle
 * check. The trigger and launcherManager share canInteractWithTrigger and currentLaunchTrigger.
 */
using dorveMex.Hub.Launcher.UI;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LauncherTrigger : MonoBehaviour
{
    [SerializeField]
    private LauncherManager launcherManager;
    [SerializeField]
    private LauncherUIManager launcherUIManager;
    [SerializeField]
    private DownloadAssetBundle dab;
    /// <summary>
    /// Values -1 to -8 pick a fixed destination in OnInteract and SetDisplayMessage; 0 and 1 are
    /// games whose prompt text depends on modeIndex.
    /// </summary>
    public int gameIndex;
    public int sceneIndex;
    public int modeIndex;
    [SerializeField]
    private bool isNotReleased = false;
    private string displayMessage;
    [SerializeField]
    private bool isUI = false;
    [SerializeField]
    private bool showAllModes;
    private Button launcherButton;

    void Awake()
    {
        SetRefs();
    }

    [ContextMenu("Get References")]
    private void SetRefs()
    {
        launcherManager = FindObjectOfType<LauncherManager>();
        dab = FindObjectOfType<DownloadAssetBundle>();
        launcherUIManager = FindObjectOfType<LauncherUIManager>();

        if (isUI)
        {
            launcherButton = GetComponent<Button>();
            launcherButton.onClick.AddListener(OnInteract);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isUI)
        {
            return;
        }

        // No prompt appears while an asset bundle download is in progress or while launcherManager
        // reports hosting a PvP game.
        if (dab.isDownloading || !canCheck  || launcherManager.isHostingPvPGame)
        {
            return;
        }

        // Whenever the hub-building scene is active, a PhotonView must sit on the
        // great-grandparent of the Player collider.
        if (other.CompareTag("Player"))
        {
            // if our hub building is active we want to allow only our player to launch the games
            if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding" && !other.transform.parent.parent.parent.GetComponent<PhotonView>().IsMine)
                return;

            // This must be set before ShowInteractDisplay, because the -8 prompt text reads the
            // ArcadeGameData under currentLaunchTrigger's parent.
            launcherManager.currentLaunchTrigger = this;
            ShowInteractDisplay();
            launcherManager.canInteractWithTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Uses the same local-player filter as entry, so a remote avatar leaving cannot hide the
        // local player's prompt.
        if (other.CompareTag("Player"))
        {
            if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding" && !other.transform.parent.parent.parent.GetComponent<PhotonView>().IsMine)
                return;

            HideInteractDisplay();
            launcherManager.canInteractWithTrigger = false;
        }
    }
    private bool canCheck = true;

    /// <summary>
    /// Runs from the prompt's confirm callback or from the Button click. It hides the prompt and
    /// activates launcherManager's UI controls before deciding what to open.
    /// </summary>
    public void OnInteract()
    {
        HideInteractDisplay();
        launcherManager.ActivateUIControls(true);

        // A button click never goes through OnTriggerEnter, so the UI path registers itself as
        // currentLaunchTrigger here, before SaveGameIndexes runs, and hides any open golf mode
        // panel.
        if (isUI)
        {
            launcherManager.currentLaunchTrigger = this;
            launcherManager.SaveGameIndexes();
            launcherManager.HideAllGolfUI();
        }

        // Golf with showAllModes opens the mode list instead of launching. A UI trigger hides that
        // list just above and then shows it again here.
        if (gameIndex == 0 && showAllModes)
        {
            // this will expand the golf mode selection
            launcherManager.ShowAllGolfUI();
            return;
        }
        else if (gameIndex == -1)
        {
            // Each negative index opens its destination and returns, so the release flag and
            // bundle checks below apply only to the remaining values.
            GameObject.Find("Hub UI").GetComponent<QuitGameManager>().ExitToMenu();
            return;
        }
        else if (gameIndex == -2)
        {
            launcherManager.LaunchWardrobe();
            return;
        }
        else if (gameIndex == -3)
        {
            launcherManager.LaunchNeoTokyoBytesBar();
            return;
        }
        else if (gameIndex == -4)
        {
            launcherManager.LaunchCasino();
            return;
        }
        else if (gameIndex == -5)
        {
            launcherManager.ShowHigherLowerUI();
            return;
        }
        else if (gameIndex == -6)
        {
            launcherManager.ShowBlackjackUI();
            return;
        }
        else if (gameIndex == -7)
        {
            launcherManager.LaunchPoolHall();
            return;
        }
        else if (gameIndex == -8)
        {
            // Requires an ArcadeMachineManager on this object's parent; the arcade game starts
            // through that component, not through the bundle path.
            transform.parent.GetComponent<ArcadeMachineManager>().InitGame();
            return;
        }

        // check if game is not released yet then show coming soon UI
        if (isNotReleased)
        {
            launcherManager.ShowComingSoonUI(gameIndex);
        }
        else
        {
            // If the bundle for this gameIndex and sceneIndex pair is missing, the download flow
            // starts instead of a launch.
            if (!dab.CheckIfBundleDownloaded(gameIndex, sceneIndex))
            {
                launcherManager.TriggerDownloadGame();
            }
            else
            {
                // The update check runs as a coroutine on this component. TriggerLaunchGame is
                // called right after the coroutine starts, without waiting for it to finish, and
                // Unity stops the coroutine if this object is disabled or destroyed.
                StartCoroutine(launcherManager.CheckForUpdate(gameIndex, sceneIndex));

                // Closes the golf mode list before launching from a UI golf button.
                if (gameIndex == 0 && isUI)
                    launcherManager.HideAllGolfUI();

                launcherManager.TriggerLaunchGame();
            }
        }
    }

    public void ShowInteractDisplay()
    {
        // The message is rebuilt on every display, so any change to gameIndex, modeIndex or the
        // arcade machine's mode shows up the next time.
        SetDisplayMessage();

        launcherUIManager.ShowInteractDisplay(displayMessage, OnInteract);
    }

    /// <summary>
    /// Fills displayMessage from gameIndex and, for games, from modeIndex or the arcade machine's
    /// mode, then prepends the key hint.
    /// </summary>
    private void SetDisplayMessage()
    {
        switch (gameIndex)
        {
            case -1:
                displayMessage = "Home";
                break;
            case -2:
                displayMessage = "to the Wardrobe";
                break;
            case -3:
                displayMessage = "to NeoTokyo Bytes Bar";
                break;
            case -4:
                displayMessage = "to the Casino";
                break;
            case -5:
                displayMessage = "and play Higher or Lower";
                break;
            case -6:
                displayMessage = "and play Blackjack";
                break;
            case -7:
                displayMessage = "to the Pool Hall";
                break;
            case -8:
                if (launcherManager.currentLaunchTrigger == null)
                    displayMessage = ": Versus-X | Arcade Machine";
                else
                {
                    // Reads the mode from the machine that belongs to the current launch trigger,
                    // searching inactive children too. An ArcadeGameData must exist somewhere
                    // under that trigger's parent.
                    ArcadeGameData arcadeGameData = launcherManager.currentLaunchTrigger.transform.parent.GetComponentInChildren<ArcadeGameData>(true);
                    switch (arcadeGameData.GameMode)
                    {
                        case ArcadeGameData.ArcadeGameModes.InvadersX:
                            displayMessage = ": Versus-X | Invaders X";
                            break;
                        case ArcadeGameData.ArcadeGameModes.BustoutX:
                            displayMessage = ": Versus-X | Bustout X";
                            break;
                    }
                }
                break;
            case 0:
                // A showAllModes golf trigger asks a question instead of naming a mode, because
                // OnInteract opens the mode list for it.
                if (showAllModes)
                {
                    displayMessage = "Golf?";
                }
                else
                {
                    switch (modeIndex)
                    {
                        case 0:
                            displayMessage = ": Versus-X | Golf Practice";
                            break;
                        case 1:
                            displayMessage = ": Versus-X | Target Golf";
                            break;
                        case 2:
                            displayMessage = ": Versus-X | Shrinking Holes";
                            break;
                        case 3:
                            displayMessage = ": Versus-X | Yard Wide";
                            break;
                        case 4:
                            displayMessage = ": Versus-X | Par 3 | 3rd at High Hill Forest";
                            break;
                        case 5:
                            displayMessage = ": Versus-X | Par 3 | 9th at High Hill Forest";
                            break;
                        case 6:
                            displayMessage = ": Versus-X | Par 3 | 13th at High Hill Forest";
                            break;
                        case 7:
                            displayMessage = ": Versus-X | Par 3 | 1st at Heretic";
                            break;
                        case 8:
                            displayMessage = ": Versus-X | Par 3 | 2nd at Heretic";
                            break;
                        case 9:
                            displayMessage = ": Versus-X | Par 3 | 3rd at Heretic";
                            break;
                    }
                }
                break;
            case 1:
                switch (modeIndex)
                {
                    case 0:
                        displayMessage = ": Versus-X | Pool Practice";
                        break;
                    case 1:
                        displayMessage = ": Versus-X | Speed Pool";
                        break;
                    case 2:
                        displayMessage = ": Versus-X | Combo Pool";
                        break;
                    case 3:
                        displayMessage = ": Versus-X | Colour Pool";
                        break;
                    case 4:
                        displayMessage = ": Versus-X | Perfect Potter";
                        break;
                    case 5:
                        displayMessage = ": Versus-X | Pool Multiplayer";
                        break;
                    case 6:
                        displayMessage = ": Versus-X | Pool Tournament";
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        string text;
        // Games and the arcade machine use "play"; other destinations use "go". For example,
        // gameIndex -2 gives Press 'E' to go to the Wardrobe, and gameIndex 1 with modeIndex 1
        // gives Press 'E' to play : Versus-X | Speed Pool.
        if (gameIndex >= 0 || gameIndex == -8)
            text = "Press 'E' to play ";
        else
            text = "Press 'E' to go ";

        displayMessage = text + displayMessage;
    }

    private void HideInteractDisplay()
    {
        launcherUIManager.HideInteractDisplay();
    }
}
