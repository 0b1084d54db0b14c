/*
 * Holds the hub settings record fetched through DatabaseManager's coroutine, whose callback stores
 * it in HubSettings. A fetch starts in Awake and runs again each time DatabaseManager raises its
 * init event while this component is enabled.
 */
using Firebase.Firestore;
using Photon.Pun;
using UnityEngine;

public class SettingsManager : SingletonBase<SettingsManager> //Singleton that makes sure only one of them exists
{
    private HubSettingsData hubSettings;

    /// <summary>
    /// Accessors for our lap time bonus and boost settings
    /// <summary> 
    public HubSettingsData HubSettings { get { return hubSettings; } set { hubSettings = value; } }


    /// <summary>
    /// Get Hub Settings at the start 
    /// <summary>
    void Awake() 
    {
        GetSettings();
    }
    void OnEnable() //when system it is enabled subscribe to this function
    {
        DatabaseManager.OnDatabaseManagerInit += GetSettings;
    }

    void OnDisable() //Unsubscribes so that we don't get a null reference 
    {
        DatabaseManager.OnDatabaseManagerInit -= GetSettings;
    }


    void GetSettings()
    {
        StartCoroutine(DatabaseManager.instance.GetHubSettings(GetHubSettings)); // requests the hub settings from the DatabaseManager

    }
    /// <summary>
    /// Callback target; it replaces any earlier settings, so the last fetch to complete wins.
    /// </summary>
    void GetHubSettings(HubSettingsData hubSettingsData)
    {
        HubSettings = hubSettingsData;
    }



}
