/*
 * Handles Escape every frame and provides the exit-to-menu action. Outside a Photon room, with no
 * launcher panel open, no download running and the hub scene not active, Escape shows the go-home
 * UI; after that, a later Escape can hide it. Inside a room with the versus panel showing, Escape
 * leaves the match and returns to the wager panel. ExitToMenu stores an ActiveGame value in
 * PlayerPrefs for the pool and customiser scenes before loading the hub, and loads Home from any
 * other scene.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitGameManager : MonoBehaviour
{

    private bool isPanelOpen = false;
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !LauncherManager.instance.IsPanelActive && !LauncherManager.instance.dab.isDownloading
            && SceneManager.GetActiveScene().name != "MetaverseHubBuilding" && !PhotonNetwork.InRoom) //NOCHANGE - Not in PVP
        {
            LauncherManager.instance.ShowGoHomeUI();
            isPanelOpen = true;
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && isPanelOpen) {
            LauncherManager.instance.HideGoHomeUI();
            isPanelOpen = false;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && LauncherManager.instance.VersusPanel.isActiveAndEnabled && PhotonNetwork.InRoom) //NOCHANGE - In PVP
        {
            LeavePVPRoom();
            LauncherManager.instance.VersusPanel.ClosePanel();
            LauncherManager.instance.ShowWagerPanel();
        }
    }
    private static void LeavePVPRoom()
    {
        ModeSelector.IsSpectating = false;
        NetworkManagement.NetworkManager.network.CancelGame();
        NetworkManagement.NetworkManager.network.WaitingForGame = false;
        NetworkManagement.NetworkManager.network.OnlineMatchStarted = false;
        NetworkManagement.NetworkManager.network.LeftRoom();
    }

    public void ExitToMenu() {

        if (SceneManager.GetActiveScene().name == "Pool Hall Interior" || SceneManager.GetActiveScene().name == "NeoTokyoRoom") //NOCHANGE - In pool room
        {
            if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room) PlayerPrefs.SetInt("ActiveGame", -3); //NOCHANGE - In NeoTokyo environment
            else if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.Pool_Room) PlayerPrefs.SetInt("ActiveGame", -7); //NOCHANGE - In Pool environment
            Return("MetaverseHubBuilding");
        }
        else if (SceneManager.GetActiveScene().name == "AvatarCustomiser") {
            PlayerPrefs.SetInt("ActiveGame", -2);
            Return("MetaverseHubBuilding");
        }
        else {
            Return("Home");
        }
    }
    private void Return(string sceneName) {
        // Any name other than "Home" resolves to the hub scene, so both non-Home callers end up
        // loading MetaverseHubBuilding.
        StartCoroutine(LoadingPanel.instance.OpenScene(sceneName == "Home" ? sceneName : "MetaverseHubBuilding"));
    }
}
