/*
 * Holds an arcade machine's selected game mode and a win-streak counter that only its own methods
 * can change.
 */
using UnityEngine;

public class ArcadeGameData : MonoBehaviour
{
    public int winStreak { get; private set; }
    public ArcadeGameModes GameMode;
    public bool isGameRunning { get; private set; }

    public void IncremementWinStreak()
    {
        winStreak++;
    }

    public void ResetWinStreak()
    {
        winStreak = 0;
    }

    public enum ArcadeGameModes
    {
        InvadersX, BustoutX
    }
}
