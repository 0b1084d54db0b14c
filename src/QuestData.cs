/*
 * FirestoreData and FirestoreProperty let the Firestore SDK map this class and its properties, and
 * field: SerializeField lets Unity serialize each auto-property's backing field. Quest.Save fills
 * in only the progress, both completion flags and the two win counts.
 */
using Firebase.Firestore;
using UnityEngine;

/// <summary>
/// This holds information that will be saved to the users firebase database.
/// </summary>
[FirestoreData]
[System.Serializable]
public class QuestData
{
    [FirestoreProperty]
    [field: SerializeField]
    public string QuestDescription { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestGame { get; set; }


    [FirestoreProperty]
    [field: SerializeField]
    public string QuestID { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestImage { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestName { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestType { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestReward { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string QuestRewardType { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public float QuestRewardXP { get; set; }

    /// <summary>
    /// Percentage from 0 to 100, from which Quest.Load rebuilds the XP tally.
    /// </summary>
    [FirestoreProperty]
    [field: SerializeField]
    public float QuestProgress { get; set; }

    /// <summary>
    /// Stored as an int, while Quest keeps its own target as a float.
    /// </summary>
    [FirestoreProperty]
    [field: SerializeField]
    public int ValNeededToComplete { get; set; }

    /// <summary>
    /// Load restores this into Quest's arcadeWins, and QuestPvPWins into pvpWins.
    /// </summary>
    [FirestoreProperty]
    [field: SerializeField]
    public int QuestArcadeWins { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public int QuestPvPWins { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public bool IsCompleted { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public bool IsClaimCompleted { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public bool QuestActive { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string NFTCollection { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string NFTType { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public string NFTName { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public int GameIndex { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public int SceneIndex { get; set; }

    [FirestoreProperty]
    [field: SerializeField]
    public int ModeIndex { get; set; }
}
