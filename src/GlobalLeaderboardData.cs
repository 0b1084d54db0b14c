using System;
using Firebase.Firestore;
using Random = System.Random;

[Serializable]
[FirestoreData]
public class GlobalLeaderboardData
{
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float ExperiencePoints { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public object ExperiencePointsTimeStamp { get; set; }
    
    /// <summary>
    /// Method for adding to the Experience Points leaderboard value for Global Leaderboard.
    /// </summary>
    /// <param name="xpGained"></param>
    public void AddToXPLeaderboard(float xpGained)
    {
        ExperiencePoints += xpGained;
        ExperiencePointsTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
    }
}
