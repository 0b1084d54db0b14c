/*
 * Initializes Unity Services on start, logging any exception rather than letting it escape.
 */
using UnityEngine;
using System;
using Unity.Services.Core;

public class AnalyticsManager : MonoBehaviour
{
    async void Start()
    {
        try
        {
            await UnityServices.InitializeAsync();
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
}
