/*
 * Keeps one player's leaderboard records as floats, each with a timestamp stored beside it in
 * Firestore. The Set methods change a record only when the new value beats it and restamp its
 * timestamp only then, so a timestamp tells when its record last changed; Par3Closest keeps the
 * lowest value, Par3HolesTotal just counts, and the others keep the highest.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public  class LeaderboardData
{
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float DecreasingHolesTopScore { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float Par3Closest { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float Par3HolesTotal { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float PvpLosses { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float PvpWins { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float TargetTopScore { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float YardWideTopScore { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float ExperiencePoints { get; set; }
    
    /// <summary>
    /// Typed object to hold whatever DatabaseManager.GetCurrentTimeStampForFirebaseServer returns;
    /// null until set here or loaded.
    /// </summary>
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object DecreasingHolesTopScoreTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object Par3ClosestTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object Par3HolesTotalTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object PvpLossesTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object PvpWinsTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object TargetTopScoreTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object YardWideTopScoreTimeStamp { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object ExperiencePointsTimeStamp { get; set; }
    
    /// <summary>
    /// will set the DecreasingHolesTopScore field to the value passed as an 
    /// argument if it is larger than the existing DecreasingHolesTopScore
    /// value stored in this instance of LeaderboardData.
    /// </summary>
    /// <param name="currentScore"></param>
    public void SetDecreasingHolesTopScore(float currentScore)
    {
        // With a fresh instance at 0 only a positive score is recorded, and an equal score leaves
        // the timestamp alone.
        if (DecreasingHolesTopScore < currentScore)
        {
            DecreasingHolesTopScore = currentScore;
            DecreasingHolesTopScoreTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    public void SetPar3ClosestTopScore(float distance)
    {
        // Lower wins and 0 means no record yet, so the first distance is always taken; a stored 0
        // is also treated as empty.
        if (Par3Closest > distance || Par3Closest == 0f)
        {
            // Rounds after the test: with 1.24 stored, 1.238 passes, becomes 123.8, rounds to 124
            // and is stored as 1.24 again with a new timestamp.
            distance = Mathf.Round(distance * 100f) / 100f;
            
            Par3Closest = distance;
            Par3ClosestTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    public void SetPar3HolesTotalTopScore()
    {
        // Counts up by one on every call with no comparison.
        Par3HolesTotal++;
        Par3HolesTotalTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
    }
    /// <summary>
    /// Highest wins; an equal or lower score leaves value and timestamp unchanged.
    /// </summary>
    public void SetTargetTopScore(float currentScore)
    {
        if (TargetTopScore < currentScore)
        {
            TargetTopScore = currentScore;
            TargetTopScoreTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }
    /// <summary>
    /// Same highest-wins rule for the yard-wide record.
    /// </summary>
    public void SetYardWideTopScore(float currentScore)
    {
        if (YardWideTopScore < currentScore)
        {
            YardWideTopScore = currentScore;
            YardWideTopScoreTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }
}
