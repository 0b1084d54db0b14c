using System;
using Firebase.Firestore;

/// <summary>
/// One golf arcade mode's settings: GameModeSettings names it after its GolfArcadeModes value and
/// DatabaseManager fills its data and wager options.
/// </summary>
[Serializable]
public class GolfArcadedModechecker
{
    public string ArcadeTypeName;
    public GolfArcadeData ArcadeData;
    public GolfWagerOption[] WagerOptions;
}

[Serializable]
public class PoolArcadedModechecker
{
    public string ArcadeTypeName;
    public PoolArcadeData ArcadeData;
    public PoolWagerOption[] WagerOptions;
}

[Serializable]
public class ArcadeMachineModechecker
{
    public string ArcadeTypeName;
    public ArcadeMachineData ArcadeData;
}

[Serializable]
[FirestoreData]
public class GolfArcadeData
{
    [FirestoreProperty]
    public string Title { get; set; }
    [FirestoreProperty]
    public string Rules { get; set; }
    [FirestoreProperty]
    public int WagerOptionsAmount { get; set; }
    [FirestoreProperty]
    public int Score { get; set; }
}

[Serializable]
[FirestoreData]
public class PoolArcadeData
{
    [FirestoreProperty]
    public string Title { get; set; }
    [FirestoreProperty]
    public string Rules { get; set; }
    [FirestoreProperty]
    public int WagerOptionsAmount { get; set; }
    [FirestoreProperty]
    public int BallsToPot { get; set; }
    [FirestoreProperty]
    public float Timer { get; set; }
}

/// <summary>
/// Per arcade machine: the score bands and the win percentage paid for each.
/// </summary>
[Serializable]
[FirestoreData]
public class ArcadeMachineData
{
    [FirestoreProperty]
    public int[] ScoreCount { get; set; }
    [FirestoreProperty]
    public int[] WinPercentage { get; set; }
}
