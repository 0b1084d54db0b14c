/*
 * Keeps one persistent instance that stores the two players of the current match: their account
 * data, stats, cue names and ball type codes. SetMatchPlayers is a coroutine that fetches both
 * accounts and then both stat records from DatabaseManager, one after another. It fills slot 0 for
 * the first user and slot 1 for the second. CheckHaveType later copies the stored ball types onto
 * the main and other players' stripes and solids flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BallPool;
using TMPro;

#pragma warning disable CS0618 // Type or member is obsolete
public class SpectatorPlayers : MonoBehaviour
{
    private static SpectatorPlayers s_instance;

    public static SpectatorPlayers Instance
    {
        get { return s_instance; }
    }

    [HideInInspector] public Accountdata[] CurrentMatchPlayers;
    [HideInInspector] public PlayerStats[] CurrentMatchPlayersStats;
    [HideInInspector] public string MatchPlayerCueName1;
    [HideInInspector] public string MatchPlayerCueName2;

    [HideInInspector] public int BallType1;
    [HideInInspector] public int BallType2;

    private void Awake()
    {
        // A second instance destroys only this component, not its GameObject, and returns before
        // the arrays are made, so Instance keeps pointing at the first one.
        if ((s_instance != null) && (s_instance != this))
        {
            Destroy(this);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(this);

        CurrentMatchPlayers = new Accountdata[2];
        CurrentMatchPlayersStats = new PlayerStats[2];
    }

    /// <summary>
    /// Run it with StartCoroutine. Each lookup is awaited before the next starts, and the cue names
    /// are set only after all four lookups finish.
    /// </summary>
    public IEnumerator SetMatchPlayers(string userid1, string userid2, string cueid, string cueid2)
    {
        Debug.Log(CurrentMatchPlayers[0]);
        yield return StartCoroutine(DatabaseManager.instance.FindOppenent(userid1,
            (Accountdata data) => { CurrentMatchPlayers[0] = data; }));

        Debug.Log(CurrentMatchPlayers[0]);

        yield return StartCoroutine(DatabaseManager.instance.FindOppenent(userid2,
            (Accountdata data) => { CurrentMatchPlayers[1] = data; }));

        yield return StartCoroutine(DatabaseManager.instance.FindOpponentStats(userid1,
            (PlayerStats stats) => { CurrentMatchPlayersStats[0] = stats; }));

        yield return StartCoroutine(DatabaseManager.instance.FindOpponentStats(userid2,
            (PlayerStats stats) => { CurrentMatchPlayersStats[1] = stats; }));
        MatchPlayerCueName1 = cueid;
        MatchPlayerCueName2 = cueid2;

        // The second cue id is also pushed to OpponentManager as the opponent's current cue.
        OpponentManager.Instance.CurrentOpponentCue = cueid2;
    }

    /// <summary>
    /// Type codes: 0 leaves a player's flags as they are, 1 sets stripes, 2 sets solids, and any
    /// other nonzero value clears both. For example, BallType1 = 2 gives mainPlayer isStripes false
    /// and isSolids true.
    /// </summary>
    public void CheckHaveType()
    {
        if (this.BallType1 != 0)
        {
            AightBallPoolPlayer.mainPlayer.isStripes = this.BallType1 == 1;
            AightBallPoolPlayer.mainPlayer.isSolids = this.BallType1 == 2;
        }

        if (this.BallType2 != 0)
        {
            AightBallPoolPlayer.otherPlayer.isStripes = this.BallType2 == 1;
            AightBallPoolPlayer.otherPlayer.isSolids = this.BallType2 == 2;
        }
    }
}
