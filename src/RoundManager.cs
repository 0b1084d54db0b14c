/*
 * Counts the shots of a golf round and decides when the round ends. Start reads the shot limit (10
 * without wagering, the selected wager option's Shots with it) and shows the counter;
 * UpdateRoundManager counts one shot and refreshes the counter; RoundOverCheck ends the round at
 * the limit or on a hole in one, hiding the main UI and stopping swipes.
 */
using UnityEngine;

public class RoundManager : MonoBehaviour
{
    public int maxShotsPerRound;
    public int shotsTaken;
    public GameObject mainUI;
    private int uiCounter; //This is for golf game type, this usually doesnt' languagize since its a UI counter for shots taken
    private GameController gameController;

    void Start() 
    {
        // Expects the GameController two levels up in the hierarchy.
        gameController = transform.parent.parent.GetComponent<GameController>();
        if (!GameModeSettings.instance.WageringEnabled) {
            maxShotsPerRound = 10;
        }
        if (GameModeSettings.instance.WageringEnabled) {
            maxShotsPerRound = GameModeSettings.instance.golfWagerOptionSelected.Shots;
        }
        UpdateShotCounterUI();
    }

    public void UpdateRoundManager() 
    {
        UpdateShotsTaken();
        UpdateShotCounterUI();
    }

    public void UpdateShotsTaken() 
    {
        shotsTaken++;
    }

    public void UpdateShotCounterUI() 
    {
        // The shown counter starts at 1 from the call in Start and stops at the limit: with a
        // limit of 10 it reads 2/10 after the first shot and 10/10 from the ninth shot on, while
        // shotsTaken keeps counting on its own.
        uiCounter = uiCounter < maxShotsPerRound ? uiCounter + 1 : uiCounter;

        if (ModeSelector.MatchType == MatchTypeSelected.Practice)
            gameController.GetUIManager().shotsTakenText.text = uiCounter.ToString() + "/∞";
        else
            gameController.GetUIManager().shotsTakenText.text = uiCounter.ToString() + "/" + maxShotsPerRound.ToString();
    }

    public void RoundOverCheck() 
    {
        // Exact equality, so this fires on the shot that reaches the limit, not on later ones.
        if (shotsTaken == maxShotsPerRound || gameController.GetPar3Manager().gotAHoleInOne)
        {
            // In arcade Par 3 a hole in one grants its reward and plays the celebration instead of
            // opening the end panel.
            if (ModeSelector.IsArcadePar3Mode() && gameController.GetPar3Manager().gotAHoleInOne)
            {
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3HoleInOne, true);
                gameController.GetPar3Manager().StartCelebrationAnimation();
            }
            else
                gameController.GetEndGamePanel().Show("");

            // Hide UI & disable swipes
            mainUI.SetActive(false);
            gameController.GetSwingManager().accuracyUI.SetActive(false);
            gameController.GetSwingManager().swipeReady = false;
        }
    }
}
