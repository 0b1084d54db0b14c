using System;
using System.Collections;
using BallPool.Mechanics;
using Cinemachine;
using NetworkManagement;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The pool table's screen: pop-up messages, the 2D and 3D cameras, the shot button, replays,
/// the next frame and the way home. It also feeds the mouse to InputOutput every frame.
/// </summary>
public class GameUIController : MonoBehaviour
{
    public static GameUIController Instance { get; private set; }
    public static GameUIController instance
    {
        get { return Instance; }
    }

    public GameManager gameManager;
    public DynamicTexts dynamicTexts;
    /// <summary>
    /// Shoot when the cue is released rather than with the shot button.
    /// </summary>
    public bool shotOnUp = true;
    public bool is3D;
    public GameObject NextNineBall;
    public GameObject nineballPlayers;
    public GameObject VSPlayersUi;
    public GameObject PracticeOver;
    public GameObject GameOverScreen;
    public GameObject PlayerQuitScreen;
    public GameObject popUp;
    public LocalizeStringEvent popUpEvent;
    public float popUpSeconds = 3f;
    public Text replayNumberText;
    public Camera CurrentCamera;
    public CinemachineVirtualCamera CurrentCam;
    public CinemachineVirtualCamera CurrentTOP_DOWNCam;
    public int replayNumberValue { get; private set; }

    public event Action OnForceGoHome;
    public event Action<bool> OnShot;

    /// <summary>
    /// The player's camera setting (PlayerPrefs "is3DCamera") is 2D.
    /// </summary>
    public bool Cam2DSelected
    {
        get { return PlayerPrefs.GetInt("is3DCamera") == 0; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        InputOutput.UpdateMouse(CurrentCamera);
    }

    /// <summary>
    /// Shows the pop-up with the string of this entry of the game's string table for a few seconds.
    /// </summary>
    public void DisplayPopUp(string localizationEntryReference)
    {
        if (string.IsNullOrEmpty(localizationEntryReference))
        {
            return;
        }
        StopCoroutine("HidePopUp");
        popUpEvent.StringReference = new LocalizedString("dorveMex_String_Table", localizationEntryReference);
        popUp.SetActive(true);
        StartCoroutine("HidePopUp");
    }

    private IEnumerator HidePopUp()
    {
        yield return new WaitForSeconds(popUpSeconds);
        popUp.SetActive(false);
    }

    /// <summary>
    /// Shows the reward's message.
    /// </summary>
    public void AddReward(Reward reward)
    {
        DisplayPopUp(reward.Message);
    }

    /// <summary>
    /// Switches to the cue camera when is3D is set, else to the top-down camera.
    /// </summary>
    public void CameraToggle()
    {
        CurrentCam.enabled = is3D;
        CurrentTOP_DOWNCam.enabled = !is3D;
    }

    public void OnCameraToggle()
    {
        is3D = !is3D;
        CameraToggle();
    }

    public void Force2DCameraMode()
    {
        is3D = false;
        CameraToggle();
    }

    public void SetCameraToPrefs()
    {
        is3D = !Cam2DSelected;
        CameraToggle();
    }

    /// <summary>
    /// The shot button; follow shoots at once, without it the cue's pull decides.
    /// </summary>
    public void Shot(bool follow)
    {
        OnShot?.Invoke(follow);
    }

    /// <summary>
    /// The replay to show; the number is hidden when there is only one.
    /// </summary>
    public void SetReplayNumber(int replayNumber, bool single)
    {
        replayNumberValue = replayNumber;
        replayNumberText.text = single ? "" : (replayNumber + 1).ToString();
    }

    /// <summary>
    /// The next frame: online the players agree on the breaker and the room reloads the table,
    /// otherwise the table scene reloads.
    /// </summary>
    public void Play()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.online)
        {
            NetworkManager.network.NextFrame();
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Leaves the match at once (the listeners settle the result) and goes home.
    /// </summary>
    public void ForceGoToHome()
    {
        OnForceGoHome?.Invoke();
        GoHome();
    }

    /// <summary>
    /// The spectated match is over; the spectator goes home.
    /// </summary>
    public void ForceGoSpectate()
    {
        GoHome();
    }

    /// <summary>
    /// Back to the pool room the match was started from.
    /// </summary>
    public void GoHome()
    {
        Time.timeScale = 1f;
        if (ModeSelector.MatchType == MatchTypeSelected.online)
        {
            NetworkManager.network.LeftRoom();
        }
        bool neoTokyo = GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room;
        StartCoroutine(LoadingPanel.instance.OpenScene(neoTokyo ? "NeoTokyoRoom" : "Pool Hall Interior"));
    }
}
