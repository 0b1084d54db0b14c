/*
 * Maintains the per-shot scoreboard: each scored shot writes its points into a slot picked from
 * RoundManager.shotsTaken and colors it as a miss, plain hit or multiplied hit, while the overall
 * text shows the running total. In practice the ten slots are reused in cycles and cleared when a
 * cycle restarts; in other modes a marker moves to the next slot. Arcade Par 3 skips the board
 * entirely.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScoreboardManager : MonoBehaviour
{
    private GameController gameController;
    [SerializeField] private List<TextMeshProUGUI> scoreTexts;
    [SerializeField] private TextMeshProUGUI overallScoreText;
    [SerializeField] private List<Image> scoreImages;
    [SerializeField] private Color missColour;
    [SerializeField] private Color hitColour;
    [SerializeField] private Color multiplyColour;
    [SerializeField] private Transform shotMarker;
    [SerializeField] private List<Transform> shotMarkerTransforms;

    void Start() 
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
    }

    /// <summary>
    /// Expects RoundManager.shotsTaken to already include this shot, since the slot is shotsTaken −
    /// 1.
    /// </summary>
    public void UpdateScoreBoard(int score, bool multiplied) 
    {
        if (ModeSelector.IsArcadePar3Mode())
            return; // no scoreboard for par3
        
        int shotNumber;

        // This adds the score on the scoreboard for each individual shot
        if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            // Practice keeps only the last digit, so slots cycle 0 to 9: shotsTaken 13 gives 12
            // and then slot 2.
            string shotNumberString = (gameController.GetRoundManager().shotsTaken - 1).ToString();
            if (shotNumberString.Length >= 2)
            {
                shotNumberString = shotNumberString.Substring(shotNumberString.Length-1);
            }
            else
            {
                shotNumberString = shotNumberString.Substring(shotNumberString.Length-1, shotNumberString.Length);
            }
            shotNumber = int.Parse(shotNumberString);

            // Slot 0 starts a new cycle of ten, so the board and the ScoreManager total are wiped
            // before this shot is written.
            if (shotNumber == 0) 
            {
                ResetScoreboard();
                gameController.GetScoreManager().ResetScore();
            }
        }
        else if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            shotNumber = gameController.GetRoundManager().shotsTaken - 1;
            UpdateCurrentShotMarker(shotNumber + 1); // + 1 to account for 10 shots per game, and 10 marker points on scoreboard UI
        }
        else 
        {
            shotNumber = gameController.GetRoundManager().shotsTaken - 1;
            UpdateCurrentShotMarker(shotNumber + 1); // + 1 to account for 10 shots per game, and 10 marker points on scoreboard UI
        }

        // scoreTexts needs an entry for every slot this mode can reach.
        scoreTexts[shotNumber].text = score.ToString();

        // A zero score is shown as a miss whatever the multiplied flag says.
        if (score == 0)
        {
            scoreTexts[shotNumber].color = missColour;
        }
        else
        {
            if (multiplied == false)
            {
                scoreTexts[shotNumber].color = hitColour;
            }
            else
            {
                scoreTexts[shotNumber].color = multiplyColour;
            }
        }
    }

    public void UpdateScoreboardOverallText(int overallScore) 
    {
        overallScoreText.text = overallScore.ToString();
    }

    private void UpdateCurrentShotMarker(int currentShotNumber) 
    {
        // Marker points are indices 0 to 9; from 10 on the marker stays where it is.
        if (currentShotNumber >= 10) return;
        shotMarker.position = shotMarkerTransforms[currentShotNumber].position;
    }

    private void ResetScoreboard() 
    {
        foreach(TextMeshProUGUI scoreText in scoreTexts) 
        {
            scoreText.text = "--";
        }

        // Images return to white and the texts read -- until scored again.
        foreach(Image scoreImage in scoreImages) 
        {
            scoreImage.color = Color.white;
        }

        overallScoreText.text = "0";
        // The marker goes back to the first point, ready for slot 0.
        shotMarker.position = shotMarkerTransforms[0].position;
    }
}
