/*
 * Holds one player's leaderboard record as a Firestore-mapped object. It stores best results for
 * the Combo, Speed, Color and Perfect Potter modes, plus win and loss counters for PvP,
 * single-player and AI games and frames, each group with a timestamp object. The Set…HighScores
 * methods replace a stored best only when the new value beats it, and stamp that mode's timestamp
 * when they do. Each counter property stamps its own timestamp on every assignment. Timestamps are
 * the values returned by DatabaseManager.GetCurrentTimeStampForFirebaseServer, held as plain
 * objects.
 */
using Dorvemex.Pool.Data;
using Firebase.Firestore;
using System;
using UnityEngine;

[Serializable]
[FirestoreData]
public class PoolLeaderboardData
{
    //Combo
    [FirestoreProperty]
    public int ComboPoolMaxCombo { 
        get; 
        private set; 
    }
	/// <summary>
	/// Time records start at 1000, so the first real time below that replaces the default. A lower
	/// time counts as better.
	/// </summary>
	[FirestoreProperty]
	public float ComboPoolShortestTime { 
        get; 
        private set; 
    } = 1000;
	
    //Speed
	[FirestoreProperty]
	public float SpeedPoolShortestTime { 
        get; 
        private set; 
    } = 1000;
	/// <summary>
	/// Count and max fields start at 0, and a higher value counts as better.
	/// </summary>
	[FirestoreProperty]
	public int SpeedPoolTotalPots { 
        get; 
        private set; 
    }
	
    //Color
	[FirestoreProperty]
	public int ColorPoolMax { 
        get; 
        private set; 
    }
	[FirestoreProperty]
	public float ColorPoolShortestTime { 
        get; 
        private set; 
    } = 1000;


    //Perfect potter
    [FirestoreProperty]
    public int PerfectPottermax
    {
        get; 
        private set;
    }     

    //TimeStamps

    //Combo
    [FirestoreProperty]
    public object ComboPoolTimeStamp { 
        // One timestamp is shared by both Combo records, so it reflects whichever record improved
        // last.
        get; 
        private set; 
    }
    //Color Pool
    [FirestoreProperty]
    public object ColorPoolTimeStamp { 
        get; 
        private set; 
    }
    //Speed Pool
    [FirestoreProperty]
    public object SpeedPoolTimeStamp { 
        get; 
        private set; 
    }

    //Perfect Potter
    [FirestoreProperty]
    public object PerfectPotterTimeStamp { 
        get; 
        private set; 
    }

    //PvP Games Won / Lost 
    [FirestoreProperty]
    public object PvpGamesWonTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object SpGamesWonTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object AIGamesWonTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object PvpGamesLostTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object SpGamesLostTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object AIGamesLostTimeStamp { 
        get; 
        private set; 
    }

    //PvP Frames Won / Lost
    [FirestoreProperty]
    public object PvpFramesWonTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object PvpFramesLostTimeStamp { 
        get; 
        private set; 
    }

    //AI Frames
    [FirestoreProperty]
    public object AIFramesWonTimeStamp { 
        get; 
        private set; 
    }
    [FirestoreProperty]
    public object AIFramesLostTimeStamp { 
        get; 
        private set; 
    }

    /// <summary>
    /// Checks each Combo record on its own with strict comparisons, so an equal score leaves both
    /// value and timestamp alone. For example, with a stored max of 5 and the default time of 1000,
    /// a call with 7 and 42.5 replaces both records and writes the timestamp twice in the same
    /// call.
    /// </summary>
    public void SetComboModeHighScores(int CurrentBestBallCount, float CurrentBestTime)
	{
		if (ComboPoolMaxCombo < CurrentBestBallCount)
		{
			ComboPoolMaxCombo = CurrentBestBallCount;
			ComboPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}

		if (ComboPoolShortestTime > CurrentBestTime)
		{
			ComboPoolShortestTime = CurrentBestTime;
			ComboPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}
	}

	/// <summary>
	/// Follows the same pattern as Combo, but checks the time first. Either improvement stamps
	/// SpeedPoolTimeStamp.
	/// </summary>
	public void SetSpeedModeHighScores(int CurrentBestBallCount, float CurrentBestTime)
	{
		if (SpeedPoolShortestTime > CurrentBestTime)
		{
			SpeedPoolShortestTime = CurrentBestTime;
			SpeedPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}

		if (SpeedPoolTotalPots < CurrentBestBallCount)
		{
			SpeedPoolTotalPots = CurrentBestBallCount;
			SpeedPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}
	}

	/// <summary>
	/// In Color mode a higher ball count or a lower time wins, and both share ColorPoolTimeStamp.
	/// </summary>
	public void SetColorModeHighScores(int CurrentBestBallCount, float CurrentBestTime)
	{
		if (ColorPoolMax < CurrentBestBallCount)
		{
			ColorPoolMax = CurrentBestBallCount;
			ColorPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}

		if (ColorPoolShortestTime > CurrentBestTime)
		{
			ColorPoolShortestTime = CurrentBestTime;
			ColorPoolTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
		}
	}

	/// <summary>
	/// Only a strictly higher potted count is stored and stamped.
	/// </summary>
	public void SetPerfectPotterBestScore(int pottedBallCount)
	{
		if (PerfectPottermax < pottedBallCount)
		{
			PerfectPottermax = pottedBallCount;
            PerfectPotterTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
	}

	/// <summary>
	/// The counters use backing fields so their setters can stamp the matching timestamp. Every
	/// assignment stamps it, even one that leaves the value unchanged. An increment such as
	/// AIFramesLost += 1 reads, then writes, and so refreshes AIFramesLostTimeStamp.
	/// </summary>
	private int aiFramesLost;
    [FirestoreProperty]
    public int AIFramesLost
    {
        get { return aiFramesLost; }
        set
        {
            aiFramesLost = value;
            AIFramesLostTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    private int aiFramesWon;
    [FirestoreProperty]
    public int AIFramesWon
    {
        get { return aiFramesWon; }
        set
        {
            aiFramesWon = value;
            AIFramesWonTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    /// <summary>
    /// The PvP frame counters stamp their own won and lost timestamps, separate from the AI frame
    /// ones.
    /// </summary>
    private int pvpFramesLost;
    [FirestoreProperty]
    public int PvPFramesLost
    {
        get { return pvpFramesLost; }
        set
        {
            pvpFramesLost = value;
            PvpFramesLostTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    private int pvpFramesWon;
    [FirestoreProperty]
    public int PvPFramesWon
    {
        get { return pvpFramesWon; }
        set
        {
            pvpFramesWon = value;
            PvpFramesWonTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    /// <summary>
    /// The PvP game totals refresh their own timestamps, independent of the frame counters.
    /// </summary>
    private int pvpGamesLost;
    [FirestoreProperty]
    public int PvPGamesLost
    {
        get { return pvpGamesLost; }
        set
        {
            pvpGamesLost = value;
            PvpGamesLostTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    private int pvpGamesWon;
    [FirestoreProperty]
    public int PvPGamesWon
    {
        get { return pvpGamesWon; }
        set
        {
            pvpGamesWon = value;
            PvpGamesWonTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    private int aiGamesLost;
    [FirestoreProperty]
    public int AIGamesLost
    {
        get { return aiGamesLost; }
        set
        {
            aiGamesLost = value;
            AIGamesLostTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

	/// <summary>
	/// The single-player counters follow the same rule, with SpGamesLostTimeStamp and
	/// SpGamesWonTimeStamp.
	/// </summary>
	private int spGamesLost;
    [FirestoreProperty]
    public int SPGamesLost
    {
        get { return spGamesLost; }
        set
        {
            spGamesLost = value;
            SpGamesLostTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

	private int spGamesWon;
    [FirestoreProperty]
    public int SPGamesWon
    {
        get { return spGamesWon; }
        set
        {
            spGamesWon = value;
            SpGamesWonTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }

    /// <summary>
    /// AI game wins stamp AIGamesWonTimeStamp on every set, matching AIGamesLost.
    /// </summary>
    private int aiGamesWon;
    [FirestoreProperty]
    public int AIGamesWon
    {
        get { return aiGamesWon; }
        set
        {
            aiGamesWon = value;
            AIGamesWonTimeStamp = DatabaseManager.GetCurrentTimeStampForFirebaseServer();
        }
    }
}
