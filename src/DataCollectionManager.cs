/*
 * Exports game results and cheating reports from Firestore into local semicolon-separated .csv
 * files in the application's data folder. When createExcelFiles is set at Awake, the component
 * subscribes to FirebaseManager.FirebaseInitialized, and once Firebase is ready it starts one
 * coroutine per result type. Each coroutine waits for a DatabaseManager fetch coroutine, which
 * hands its list back through a setter callback into a field. The coroutine then writes a header
 * row followed by one row per record. The five exports run side by side but use separate fields
 * and files, so they share no state.
 */
using Firebase.Firestore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A pool game record. FirestoreData with FirestoreProperty lets Firestore map a document's fields
/// to these properties by name. The pool CSV writes them in its own column order, not the order
/// declared here.
/// </summary>
[System.Serializable]
[FirestoreData]
public class PoolGameResult
{
    [FirestoreProperty]
    public int BallsPotted { get; set; }

    [FirestoreProperty]
    public string GameModeName { get; set; }

    [FirestoreProperty]
    public int PlayerLevel { get; set; }

    [FirestoreProperty]
    public int Time { get; set; }

    [FirestoreProperty]
    public int WagerLevel { get; set; }

    [FirestoreProperty]
    public int TotalWageredGames { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWagered { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWinnings { get; set; }
}

/// <summary>
/// A golf record with the same wager and total fields as the pool record, but with Score in place
/// of BallsPotted and Time.
/// </summary>
[System.Serializable]
[FirestoreData]
public class GolfGameResult
{
    [FirestoreProperty]
    public string GameModeName { get; set; }

    [FirestoreProperty]
    public int PlayerLevel { get; set; }

    [FirestoreProperty]
    public int Score { get; set; }

    [FirestoreProperty]
    public int WagerLevel { get; set; }

    [FirestoreProperty]
    public int TotalWageredGames { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWagered { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWinnings { get; set; }
}

/// <summary>
/// A Par3 record; ClosestShot is a float that the export rounds to two decimals.
/// </summary>
[System.Serializable]
[FirestoreData]
public class Par3GameResult
{
    [FirestoreProperty]
    public float ClosestShot { get; set; }

    [FirestoreProperty]
    public string GameModeName { get; set; }

    [FirestoreProperty]
    public int PlayerLevel { get; set; }

    [FirestoreProperty]
    public int WagerLevel { get; set; }

    [FirestoreProperty]
    public int TotalWageredGames { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWagered { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWinnings { get; set; }
}

/// <summary>
/// An arcade record has no WagerLevel, so its CSV has one column fewer than the golf and Par3
/// files.
/// </summary>
[System.Serializable]
[FirestoreData]
public class ArcadeMachineResult
{
    [FirestoreProperty]
    public string GameModeName { get; set; }

    [FirestoreProperty]
    public int PlayerLevel { get; set; }

    [FirestoreProperty]
    public int Score { get; set; }

    [FirestoreProperty]
    public int TotalWageredGames { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWagered { get; set; }

    [FirestoreProperty]
    public float TotalRALVOTIXWinnings { get; set; }
}

/// <summary>
/// ReportedAt is written with DateTime.ToString(), so the date text follows the current culture's
/// format.
/// </summary>
[System.Serializable]
[FirestoreData]
public class CheatingResult
{
    [FirestoreProperty]
    public string PlayerID { get; set; }

    [FirestoreProperty]
    public string Reason { get; set; }

    [FirestoreProperty]
    public DateTime ReportedAt { get; set; }
}

public class DataCollectionManager : MonoBehaviour
{
    /////////////////////////////////// Members //////////////////////////////////// 

    #region <Members>

    public bool createExcelFiles;

    /// <summary>
    /// Each list starts null and is assigned only by its matching Set...Results callback. The
    /// Create...File coroutine reads it after the fetch ends, so the fetch must invoke the callback
    /// before it completes.
    /// </summary>
    List<PoolGameResult> poolResults = null;
    List<GolfGameResult> golfResults = null;
    List<Par3GameResult> par3Results = null;
    List<ArcadeMachineResult> arcadeMachineResults = null;
    List<CheatingResult> cheatingResults = null;

    /// <summary>
    /// Full paths are built in Awake, and each export overwrites the file of the same name.
    /// </summary>
    private string poolFileName;
    private string golfFileName;
    private string par3FileName;
    private string arcadeMachineFileName;
    private string cheatersFileName;

    #endregion

    //////////////////////////////////// Methods /////////////////////////////////// 

    #region <Methods>

    private void Awake()
    {
        poolFileName = Application.dataPath + "/" + "Data_Pool" + ".csv";
        golfFileName = Application.dataPath + "/" + "Data_Golf" + ".csv";
        par3FileName = Application.dataPath + "/" + "Data_Par3" + ".csv";
        arcadeMachineFileName = Application.dataPath + "/" + "Data_ArcadeMachine" + ".csv";
        cheatersFileName = Application.dataPath + "/" + "Data_Cheaters" + ".csv";

        // The flag is read only here, so changing it after Awake neither starts nor stops an
        // export.
        if (createExcelFiles)
        {
            FirebaseManager.FirebaseInitialized += CreateExcelFiles;
        }
    }

    /// <summary>
    /// The method that handles creating the excel files that saves the collected data in a file
    /// The data is saved locally
    /// </summary>
    void CreateExcelFiles()
    {
        // The coroutines are started without waiting on each other, so the five fetches and writes
        // interleave on the main thread and may finish in any order.
        StartCoroutine(CreatePoolFile());
        StartCoroutine(CreateGolfFile());
        StartCoroutine(CreatePar3File());
        StartCoroutine(CreateArcadeMachineFile());
        StartCoroutine(CreateCheatersFile());
    }

    IEnumerator CreatePoolFile()
    {
        // Yielding on the nested StartCoroutine suspends this coroutine until the fetch coroutine
        // ends, and SetPoolResults must have filled poolResults by then.
        yield return StartCoroutine(DatabaseManager.instance.GetPoolGameResults(SetPoolResults));

        // With no records nothing is written, and a file from an earlier export keeps its old
        // content.
        if (poolResults.Count > 0)
        {
            // The first writer opens with append false, which truncates any earlier file, and
            // writes the header in UTF-8. It is then closed and reopened with append true so each
            // record row lands after the header.
            TextWriter tw = new StreamWriter(poolFileName, false, Encoding.UTF8);
            tw.WriteLine("Game Mode Name;Balls Potted;Time;Wager Level;Player Level;Total Wagered Games;Total RALVOTIX Wagered;Total RALVOTIX Won");
            tw.Close();

            tw = new StreamWriter(poolFileName, true);
            foreach (var item in poolResults)
            {
                // Fields are joined with semicolons in the header's order. For example, mode
                // "Classic", 7 balls, time 120, wager level 2, player level 5, 3 wagered games,
                // 1.5 wagered and 0 won give "Classic;7;120;2;5;3;1.5;0" under a culture that uses
                // a period for decimals.
                tw.WriteLine(item.GameModeName + ";" + item.BallsPotted.ToString() + ";" + item.Time.ToString() + ";" + item.WagerLevel.ToString() + ";" + item.PlayerLevel.ToString() + ";" + item.TotalWageredGames.ToString() + ";" + item.TotalRALVOTIXWagered.ToString() + ";" + item.TotalRALVOTIXWinnings.ToString());
            }
            tw.Close();
        }

        // The message is logged after the branch, whether or not rows were written.
        Debug.Log("DataCollectionManager:: " + poolFileName + " created");
    }

    IEnumerator CreateGolfFile()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetGolfGameResults(SetGolfResults));

        if (golfResults.Count > 0)
        {
            TextWriter tw = new StreamWriter(golfFileName, false, Encoding.UTF8);
            tw.WriteLine("Game Mode Name;Score;Wager Level;Player Level;Total Wagered Games;Total RALVOTIX Wagered;Total RALVOTIX Won");
            tw.Close();

            tw = new StreamWriter(golfFileName, true);
            foreach (var item in golfResults)
            {
                tw.WriteLine(item.GameModeName + ";" + item.Score.ToString() + ";" + item.WagerLevel.ToString() + ";" + item.PlayerLevel.ToString() + ";" + item.TotalWageredGames.ToString() + ";" + item.TotalRALVOTIXWagered.ToString() + ";" + item.TotalRALVOTIXWinnings.ToString());
            }
            tw.Close();
        }

        Debug.Log("DataCollectionManager:: " + golfFileName + " created");
    }

    IEnumerator CreatePar3File()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetPar3GameResults(SetPar3Results));

        if (par3Results.Count > 0)
        {
            TextWriter tw = new StreamWriter(par3FileName, false, Encoding.UTF8);
            tw.WriteLine("Game Mode Name;Closest Shot;Wager Level;Player Level;Total Wagered Games;Total RALVOTIX Wagered;Total RALVOTIX Won");
            tw.Close();

            tw = new StreamWriter(par3FileName, true);
            foreach (var item in par3Results)
            {
                // Math.Round widens the float to double before rounding, so a ClosestShot of
                // 3.14159 is written as 3.14.
                tw.WriteLine(item.GameModeName + ";" + Math.Round(item.ClosestShot, 2).ToString() + ";" + item.WagerLevel.ToString() + ";" + item.PlayerLevel.ToString() + ";" + item.TotalWageredGames.ToString() + ";" + item.TotalRALVOTIXWagered.ToString() + ";" + item.TotalRALVOTIXWinnings.ToString());
            }
            tw.Close();
        }

        Debug.Log("DataCollectionManager:: " + par3FileName + " created");
    }

    IEnumerator CreateArcadeMachineFile()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetArcadeMachineResults(SetArcadeMachineResults));

        if (arcadeMachineResults.Count > 0)
        {
            TextWriter tw = new StreamWriter(arcadeMachineFileName, false, Encoding.UTF8);
            tw.WriteLine("Game Mode Name;Score;Player Level;Total Wagered Games;Total RALVOTIX Wagered;Total RALVOTIX Won");
            tw.Close();

            tw = new StreamWriter(arcadeMachineFileName, true);
            foreach (var item in arcadeMachineResults)
            {
                // The row matches the six-column arcade header, with no wager level between score
                // and player level.
                tw.WriteLine(item.GameModeName + ";" + item.Score.ToString() + ";" + item.PlayerLevel.ToString() + ";" + item.TotalWageredGames.ToString() + ";" + item.TotalRALVOTIXWagered.ToString() + ";" + item.TotalRALVOTIXWinnings.ToString());
            }
            tw.Close();
        }

        Debug.Log("DataCollectionManager:: " + arcadeMachineFileName + " created");
    }

    IEnumerator CreateCheatersFile()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetCheatingResults(SetCheaterResults));

        if (cheatingResults.Count > 0)
        {
            TextWriter tw = new StreamWriter(cheatersFileName, false, Encoding.UTF8);
            tw.WriteLine("UserID;Reason;Date");
            tw.Close();

            tw = new StreamWriter(cheatersFileName, true);
            foreach (var item in cheatingResults)
            {
                // Each row holds the reporting player's ID, the reason text and the report time.
                tw.WriteLine(item.PlayerID + ";" + item.Reason + ";" + item.ReportedAt.ToString());
            }
            tw.Close();
        }

        Debug.Log("DataCollectionManager:: " + cheatersFileName + " created");

    }

    /// <summary>
    /// The setters are the callbacks handed to DatabaseManager, and each stores the list reference
    /// it receives in the field its export coroutine reads.
    /// </summary>
    void SetPoolResults(List<PoolGameResult> results)
    {
        poolResults = results;
    }

    void SetGolfResults(List<GolfGameResult> results)
    {
        golfResults = results;
    }

    void SetPar3Results(List<Par3GameResult> results)
    {
        par3Results = results;
    }
    void SetArcadeMachineResults(List<ArcadeMachineResult> results)
    {
        arcadeMachineResults = results;
    }

    void SetCheaterResults(List<CheatingResult> results)
    {
        cheatingResults = results;
    }
    #endregion
}
