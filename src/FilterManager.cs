/*
 * Holds the multiplayer room filters and an optional bet range that other code reads when choosing
 * rooms.
 */
using System;
using UnityEngine;

[Serializable]
public class GameFilter
{
    public int Value;
    public bool IsUsing;
}

public class FilterManager : MonoBehaviour
{
    [field: SerializeField, Header("MULTIPLAYER SETTINGS")] public GameFilter[] MpFilters { get; set; }
    [field: SerializeField] public float MinBetFilter { get; set; }
    [field: SerializeField] public float MaxBetFilter { get; set; }
    [field: SerializeField] public bool UsingMinMaxBet { get; set; }
    
    
    public void ClearRoomfilter()
    {
        // Only IsUsing is cleared; each filter keeps its last Value.
        for (int i = 0; i < MpFilters.Length; i++)
        {
            MpFilters[i].IsUsing = false;
        }
        UsingMinMaxBet = false;
        MinBetFilter = 0.0f;
        MaxBetFilter = 0.0f;
    }
    public void SetRoomfilter(int n, int value)
    {
        // n must be a valid index into MpFilters.
        MpFilters[n].IsUsing = true;
        MpFilters[n].Value = value;
    }
    public void SetMinBet(float minBet)
    {
        // Setting either bound turns the range on, while the other bound keeps its previous value,
        // which is 0 after a clear.
        UsingMinMaxBet = true;
        MinBetFilter = minBet;
    }
    public void SetMaxBet(float maxBet)
    {
        UsingMinMaxBet = true;
        MaxBetFilter = maxBet;
    }
}
