/*
 * Declares the data shapes for pool practice drills: Firestore-mapped ball records (start
 * position, finish position, target pocket and potted flag) grouped into a drill, plus
 * Inspector-serialized drill layouts. PracticeDrills keeps one persistent instance and in Awake
 * stores the weekday as an index 0 to 6 with Sunday as 0, which SetDrill uses to pick an entry of
 * Drills.
 */
using System;
using UnityEngine;
using BallPool;
using Firebase.Firestore;
using Firebase;

/// <summary>
/// FirestoreData with FirestoreProperty lets the Firestore SDK map these public properties to
/// document fields by name, so renaming a property changes the stored field name.
/// </summary>
[System.Serializable,FirestoreData]
public class Balldata
{
    // Add the BallNumber property
    [FirestoreProperty]
    public int BallNumber { get; set; }

    // Define properties using FirestoreProperty attribute
    [FirestoreProperty]
    public float X { get; set; }

    [FirestoreProperty]
    public float Y { get; set; }

    [FirestoreProperty]
    public float Z { get; set; }

    [FirestoreProperty]
    public float finishX { get; set; }

    [FirestoreProperty]
    public float finishY { get; set; }

    [FirestoreProperty]
    public float finishZ { get; set; }

    [FirestoreProperty]
    public int PocketNumber { get; set; }

    [FirestoreProperty]
    public bool isPotted { get; set; }
}

[System.Serializable,FirestoreData]
public class Drilldata
{
    // Define a collection of BallPositions using FirestoreProperty attribute
    [FirestoreProperty]
    public Balldata[] BallPositions { get; set; }
}



[System.Serializable]
public class PracticeDrillsAll
{
    public string StartMessage;
    public Vector3 BallPosition;
    
    public int BallIndex;
    public int PocketIndex;
    private bool isToPot;
    public Vector3 BallPositionFinish;
    public float BallPositionFinishRadius;
}
[System.Serializable]
public class DailyDrill
{
    public PracticeDrillsAll[] BallsToUse;
}


public class PracticeDrills : MonoBehaviour
{
    public static PracticeDrills instance;
    public PracticeDrillsAll[] DailyDrills;
    /// <summary>
    /// Indexed by the day-of-week number, so it needs seven entries for SetDrill to stay in range.
    /// </summary>
    public DailyDrill[] Drills;
    public Balldata CurrentDrill;
    public int DrillNumber;
    private int day;
    private void Awake()
    {
        if (instance)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this);
        day = (int)System.DateTime.Now.DayOfWeek;
    }

    // Start is called before the first frame update
    void Start()
    {
        var dayOfWeek = System.DateTime.Now.DayOfWeek;
    }
    public void SaveDrill()
    {
        
    }
    public void SortBallsNineBall()
    {
    }
    public void SetDrill()
    {

        for (int i = 0; i < Drills[day].BallsToUse.Length; i++)
        {
        }
    }
}
