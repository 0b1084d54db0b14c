/*
 * Shows one wager row for either a golf or a pool option and saves that option as the selection
 * when clicked. Each SetUp overload fills its own labels, hides the labels that don't apply,
 * stores its option and clears the other one. After a click, GameModeSettings therefore holds this
 * row's option and null for the other game.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WagerButton : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI timeText;
    [SerializeField]
    private TextMeshProUGUI shotsText;
    [SerializeField]
    private TextMeshProUGUI ballsPottedText;
    [SerializeField]
    private TextMeshProUGUI distanceText;
    [SerializeField]
    private TextMeshProUGUI scoreText;
    [SerializeField]
    private TextMeshProUGUI oddsText;

    private GolfWagerOption golfWagerOption;
    private PoolWagerOption poolWagerOption;

    private void Start()
    {
        button.onClick.AddListener(SaveWagerOptionSelected);
    }

    public void SetUp(GolfWagerOption wagerOption)
    {
        levelText.text = wagerOption.DifficultyLevel.ToString();
        shotsText.text = wagerOption.Shots.ToString();
        // A distance of 0 is shown as "Hole-in-one" instead of the number.
        distanceText.text = wagerOption.Distance == 0 ? "Hole-in-one" : wagerOption.Distance.ToString();
        scoreText.text = wagerOption.Score.ToString();
        oddsText.text = wagerOption.Odds.ToString();
        // Distance is shown only in arcade par 3 mode, and score is shown in every other mode.
        distanceText.gameObject.SetActive(ModeSelector.IsArcadePar3Mode());
        scoreText.gameObject.SetActive(!ModeSelector.IsArcadePar3Mode());
        timeText.gameObject.SetActive(false);
        ballsPottedText.gameObject.SetActive(false);
        golfWagerOption = wagerOption;
        poolWagerOption = null;
    }

    /// <summary>
    /// Hides the golf-only labels. The time and balls-potted labels are filled here but are not
    /// re-enabled.
    /// </summary>
    public void SetUp(PoolWagerOption wagerOption)
    {
        levelText.text = wagerOption.DifficultyLevel.ToString();
        timeText.text = wagerOption.Time.ToString();
        ballsPottedText.text = wagerOption.BallsToPot.ToString();
        oddsText.text = wagerOption.Odds.ToString();
        shotsText.gameObject.SetActive(false);
        distanceText.gameObject.SetActive(false);
        scoreText.gameObject.SetActive(false);
        poolWagerOption = wagerOption;
        golfWagerOption = null;
    }

    /// <summary>
    /// Copies both fields, so the selection for the other game is overwritten with null. The wager
    /// panel's buttons are then activated.
    /// </summary>
    private void SaveWagerOptionSelected()
    {
        GameModeSettings.instance.golfWagerOptionSelected = golfWagerOption;
        GameModeSettings.instance.poolWagerOptionSelected = poolWagerOption;
        PoolGame.UI.Home.WagerPanel.instance.ActivateButtons();
    }
}
