/*
 * Maps a hole's name to animator trigger names. The name is matched against the ordinal labels 1st
 * to 18th, and the index found picks the fly-by or celebration trigger. Par3Manager uses this when
 * the component sits on its object, setting cameraAnimBoolLabel as the animator bool.
 */
using UnityEngine;

public class Par3ManagerData : MonoBehaviour
{
    /// <summary>
    /// Animator bool Par3Manager turns on in place of its two scene bools.
    /// </summary>
    public string cameraAnimBoolLabel = "isHeretic";

    private static int holeNameToIndex(string holeName)
    {
        string[] holes = { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "9th", "10th", "11th", "12th", "13th", "14th", "15th", "16th", "17th", "18th" };
        // Scanning from 18th down means a name holding several labels resolves to the highest one;
        // -1 means none matched.
        for (int i = holes.Length - 1; i >= 0; i--)
        {
            if (holeName.Contains(holes[i]))
                return i;
        }
        return -1;
    }

    public static string holeFlyByTriggerID(string holeName)
    { 
        string[] outputs = new string[]
        {
                "hole1", "hole2", "hole3", "hole4", "hole5", "hole6", "hole7", "hole8", "hole9", "hole10",
                "hole11", "hole12", "hole13", "hole14", "hole15", "hole16", "hole17", "hole18"
        };

        int idx = holeNameToIndex(holeName);
        // A name with "7th" gives index 6 and "hole7"; a name with no label gives null.
        return (-1 == idx) ? null : outputs[idx];
    }

    public static string holeCelebrationTriggerID(string holeName)
    {
        string[] outputs = new string[]
        {
                "hole1Celebration", "hole2Celebration", "hole3Celebration", "hole4Celebration", "hole5Celebration", "hole6Celebration", "hole7Celebration",
                "hole8Celebration", "hole9Celebration", "hole10Celebration", "hole11Celebration", "hole12Celebration", "hole13Celebration", "hole14Celebration",
                "hole15Celebration", "hole16Celebration", "hole17Celebration", "hole18Celebration"
        };

        int idx = holeNameToIndex(holeName);
        return (-1 == idx) ? null : outputs[idx];
    }
}
