/*
 * Sets up each networked player object in the hub scene. The owner's own copy hands its character
 * locomotion to LauncherManager and SpawnManager and then raises
 * HubMultiplayerManager.playerSpawned, which NotificationManager.ShowCursor waits for. Copies
 * owned by others lose their camera, locomotion and colliders, show a name canvas built from the
 * owner's custom properties, and are registered with HubMultiplayerManager. When the owner's copy
 * is destroyed in the hub, the flag is cleared and the client leaves the room and the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Opsive.UltimateCharacterController.Character;
using UnityEngine.SceneManagement;
using TMPro;

public class Pun2HubPlayerManager : MonoBehaviourPunCallbacks {

    void Start() {
        // The rename happens in every scene, before the scene check.
        this.gameObject.name = "Player Holder (male)";

        // Outside the hub scene the object is only renamed and nothing else is set up.
        if (SceneManager.GetActiveScene().name != "MetaverseHubBuilding")
            return;

        if (photonView.IsMine)
            InitLocalPlayer();

        else
            StartCoroutine(InitRemotePlayer());
    }

    void InitLocalPlayer() {
        StartCoroutine(SetRefs());
    }
    
    IEnumerator InitRemotePlayer() {
        StripRemoteComponents();

        // wait for manager refs to be set
        yield return new WaitForSeconds(0.1f);

        // init canvas
        var playerHolder = this.transform.Find("Player (male)");
        playerHolder.gameObject.tag = "Untagged";
        var canvas = playerHolder.Find("Canvas");
        canvas.gameObject.SetActive(true);
        // Both "Username" and "AvatarMetadata" must be set in the owner's custom properties,
        // because ToString is called on them with no null check.
        var displayName = photonView.Owner.CustomProperties["Username"].ToString();
        canvas.Find("PlayerNameText").GetComponent<TextMeshProUGUI>().text = displayName;
        var avatarMetadata = photonView.Owner.CustomProperties["AvatarMetadata"].ToString();
        StartCoroutine(HubMultiplayerManager.SetRemoteAvatar(avatarMetadata, this.transform));

        // add to players dict in hub manager
        HubMultiplayerManager.AddPlayer(displayName, this.transform.Find("Player (male)"), avatarMetadata);
    }

    void StripRemoteComponents() {
        // removes extra camera
        Destroy(transform.Find("Camera").gameObject);

        var localPlayer = transform.Find("Player (male)");
        // removes  UserInterfaceState not assigned error
        localPlayer.GetComponent<UltimateCharacterLocomotion>().enabled = false;
        // removes error from PlayerHolderPun2.cs
        localPlayer.Find("Colliders").gameObject.SetActive(false);
    }

    private IEnumerator SetRefs() {
        Transform player = this.transform.Find("Player (male)");
        LauncherManager.instance.tpc = player.GetComponent<UltimateCharacterLocomotion>();

        yield return new WaitUntil(() => SpawnManager.instance != null);
        SpawnManager.instance.tpc = LauncherManager.instance.tpc;

        // The flag is set last, so anything waiting on it sees both tpc references already
        // assigned.
        HubMultiplayerManager.playerSpawned = true;
    }

    // sets playerSpawned to false and leaves the room when the local hub player is destroyed
    private void OnDestroy() {
        if (photonView.IsMine) {

            // Only the owner's copy in the hub scene changes the flag and the network state;
            // destroying a remote copy does neither.
            if (SceneManager.GetActiveScene().name != "MetaverseHubBuilding")
                return;

            HubMultiplayerManager.playerSpawned = false;
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.LeaveLobby();
        }
    }
}
