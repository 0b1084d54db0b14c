/*
 * Lets the player pick a Photon region from a dropdown and keeps the choice across sessions in
 * PlayerPrefs. On Awake the saved region goes into the Photon server settings and a connection
 * starts. Once connected, the dropdown is moved to the region actually in use. Picking an entry
 * writes the new region into the settings and saves it; if already connected, it disconnects first
 * so OnDisconnected can reconnect with the new settings.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;

public class PUNServerSelector : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Hidden in the Inspector; SetDropdownToCloudRegion and SelectServer both dereference it, so
    /// it must be set before either runs.
    /// </summary>
    [HideInInspector]
    public TMP_Dropdown serverDropdown;

    /// <summary>
    /// Region codes in the same order as the switch in SelectServer, so a dropdown index means the
    /// same region in both directions.
    /// </summary>
    List<string> allRegions;

    public static event Action OnRegionChanged;

    /// <summary>
    /// Static, so it is shared by every instance; set only when a region change forces a
    /// disconnect, and cleared by the next OnDisconnected so that an ordinary disconnect does not
    /// trigger a reconnect.
    /// </summary>
    static bool reconnectPending;

    private void Awake()
    {
        ResetPresettings();
        SetServerList();
        // Called by name after one second as a first sync; it returns early while CloudRegion is
        // still null, and OnConnectedToMaster repeats the sync once connected.
        Invoke("SetDropdownToCloudRegion", 1f);
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Server region is: " + PhotonNetwork.CloudRegion);
        SetDropdownToCloudRegion();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        if (reconnectPending)
        {
            reconnectPending = false;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    static void ResetPresettings()
    {
        var serverName = LoadServerName();
        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = serverName;
        PhotonNetwork.PhotonServerSettings.DevRegion = serverName;
        PhotonNetwork.ConnectUsingSettings();
    }

    void SetServerList()
    {
        allRegions = new List<string>();
        allRegions.Add("asia");
        allRegions.Add("au");
        allRegions.Add("cae");
        allRegions.Add("eu");
        allRegions.Add("in");
        allRegions.Add("jp");
        allRegions.Add("za");
        allRegions.Add("sa");
        allRegions.Add("kr");
        allRegions.Add("tr");
        allRegions.Add("us");
        allRegions.Add("usw");
        allRegions.Add("ussc");
    }

    void SetDropdownToCloudRegion()
    {
        if (PhotonNetwork.CloudRegion == null)
        {
            return;
        }
        var currentName = PhotonNetwork.CloudRegion.Replace("*", "").Replace("/", "");
        if (!string.IsNullOrEmpty(currentName))
        {
            for (int i = 0; i < allRegions.Count; i++)
            {
                if (allRegions[i] == currentName)
                {
                    serverDropdown.value = i;
                }
            }
        }

        OnRegionChanged?.Invoke();
    }

    public void SelectServer()
    {
        var id = serverDropdown.value;
        // An index outside 0 to 12 matches no case, so the empty string is applied and saved.
        var newServerStr = "";

        switch (id)
        {
            case 0:
                newServerStr = "asia";
                break;
            case 1:
                newServerStr = "au";
                break;
            case 2:
                newServerStr = "cae";
                break;
            case 3:
                newServerStr = "eu";
                break;
            case 4:
                newServerStr = "in";
                break;
            case 5:
                newServerStr = "jp";
                break;
            case 6:
                newServerStr = "za";
                break;
            case 7:
                newServerStr = "sa";
                break;
            case 8:
                newServerStr = "kr";
                break;
            case 9:
                newServerStr = "tr";
                break;
            case 10:
                newServerStr = "us";
                break;
            case 11:
                newServerStr = "usw";
                break;
            case 12:
                newServerStr = "ussc";
                break;
        }

        SetPhotonServerSettings(newServerStr);
    }

    static void SetPhotonServerSettings(string server)
    {
        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = server;
        PhotonNetwork.PhotonServerSettings.DevRegion = server;
        if (PhotonNetwork.IsConnected)
        {
            reconnectPending = true;
            PhotonNetwork.Disconnect();
        }
        else
        {
            PhotonNetwork.ConnectUsingSettings();
        }

        OnRegionChanged?.Invoke();
        // Saved after the reconnect is requested; ResetPresettings reads it back on the next Awake.
        SaveServerName(server);
    }

    static string LoadServerName()
    {
        return PlayerPrefs.GetString("Server Region", "");
    }

    static void SaveServerName(string serverName)
    {
        PlayerPrefs.SetString("Server Region", serverName);
    }
}
