/*
 * Player progression and match totals stored in Firestore. PlayerXP alone has custom logic: its
 * setter stores the value and, once the account profile is initialised, refreshes the profile XP
 * slider, so every assignment, including one made while converting a document, can reach the UI.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class PlayerStats
{
    [FirestoreProperty]
    public int PlayerLevel { get; set; }

    [FirestoreProperty]
    public int SkillPoints { get; set; }

    /// <summary>
    /// Backing field for PlayerXP; the value is stored and loaded only through that property.
    /// </summary>
    private int _playerExp = 0;
    [FirestoreProperty]
    public int PlayerXP
    {
        get => _playerExp;
        set
        {
            _playerExp = value;
            // Needs AccountProfile.instance to exist or the assignment throws; before IsInit the
            // slider is left untouched.
            if (AccountProfile.instance.IsInit)
                PlayerProfileUI.instance.XpSlider.SetSliderValue();
        }
    }

    [FirestoreProperty]
    public int LevelUpXP { get; set; }

    [FirestoreProperty]
    public int Wins { get; set; }

    [FirestoreProperty]
    public int gamesplayed { get; set; }

    [FirestoreProperty]
    public int lost { get; set; }

    [FirestoreProperty]
    public DateTime LastPlayed { get; set; }

    [FirestoreProperty]
    public int FramesWon { get; set; }

    [FirestoreProperty]
    public int FramesLost { get; set; }

    [FirestoreProperty]
    public int TotalWageredGames { get; set; }
    
    [FirestoreProperty]
    public float TotalRALVOTIXWagered { get; set; }
    
    [FirestoreProperty]
    public float TotalRALVOTIXWinnings { get; set; }
}
