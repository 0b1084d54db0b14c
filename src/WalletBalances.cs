/*
 * Two skill balances whose setters each raise OnBalanceChanged with both current values; only the
 * two floats are Firestore properties, not the event.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class WalletBalances
{
    /// <summary>
    /// Raised once per assignment: setting CurrentSkill to 5 while PendingSkill is 2 sends (5, 2),
    /// and a load that sets both fires it twice.
    /// </summary>
    public event Action<float, float> OnBalanceChanged;
    
    [FirestoreProperty]
    public float CurrentSkill
    {
        get => currentSkill;
        set
        {
            currentSkill = value;
            OnBalanceChanged?.Invoke(CurrentSkill, PendingSkill);
        }
    }
    
    [FirestoreProperty]
    public float PendingSkill
    {
        get => pendingSkill;
        set
        {
            pendingSkill = value;
            OnBalanceChanged?.Invoke(CurrentSkill, PendingSkill);
        }
    }
    
    private float currentSkill;
    private float pendingSkill;
}
