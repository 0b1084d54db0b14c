/*
 * Counts shots in free play and rewrites the label with the running total on each
 * IncrementShotsTaken call.
 */
using UnityEngine;
using TMPro;

public class FreePlayManager : MonoBehaviour
{
    private int shotsTaken = 0;
    [SerializeField] private TextMeshProUGUI shotsTakenText;
    public void IncrementShotsTaken()
    {
        shotsTaken++;

        shotsTakenText.text = "Shots taken: " + shotsTaken.ToString();
    }
}
