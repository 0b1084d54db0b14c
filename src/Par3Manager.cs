/*
 * Runs one par 3 closest-to-the-pin round. On start it reads the selected hole index from
 * PlayerPrefs, sets the club, binds that hole's distance and elevation panel, and moves the Game
 * Controller to the hole's starting transform. It then plays a camera fly-by that a left click can
 * skip. Init later empties the shot list and refreshes the hole objects. Each shot's distance goes
 * through AddToShotDistances, which keeps the smallest value in bestDistance, posts it to the
 * leaderboards and grants a distance reward. CheckWin then reads bestDistance and gotAHoleInOne to
 * decide the result, on either the wagering or the non-wagering path.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.EventSystems;

public class Par3Manager : MonoBehaviour
{
    /// <summary>
    /// Found by object name in Start. Every camera, UI, swing, ball and unit lookup goes through
    /// it, so no other method works before Start has run.
    /// </summary>
    private GameController gameController;
    /// <summary>
    /// Ball position read right after the rig is moved to the starting transform. The distance and
    /// elevation panel measures from this point, not from where the ball is now.
    /// </summary>
    private Vector3 ballStartPos;

    [SerializeField] GameObject golfBall;
    /// <summary>
    /// Set from holes[index] by InitPar3Holes. Its name is matched by substring ("3rd", "9th",
    /// "4th" and so on) to pick animator triggers, and its position is the target of every
    /// distance.
    /// </summary>
    public GameObject currentHole;
    [SerializeField] List<GameObject> holes;
    /// <summary>
    /// Indexed by the same selected-hole value as holes, so the two lists must line up entry for
    /// entry. An index past either list throws.
    /// </summary>
    [SerializeField] List<Transform> startingPositions;
    /// <summary>
    /// Replaced with an empty list by Init; AddToShotDistances appends one entry per shot.
    /// </summary>
    [SerializeField] List<float> shotDistances;


    public GameObject CurrentDistanceElevationUI { get; private set; }

    /// <summary>
    /// When set, shots are recorded as 0, the closest-shot leaderboard and the distance rewards are
    /// skipped, and CheckWin counts the round as won.
    /// </summary>
    public bool gotAHoleInOne = false;
    /// <summary>
    /// Read and cleared by UpdatePrevDistanceFlag: the next call after a water shot resets it and
    /// leaves the flag where it is.
    /// </summary>
    public bool ballIsInWater;
    public float prevDistance = 0;
    /// <summary>
    /// 0 doubles as "no shot yet". AddToShotDistances replaces it when it is 0 or a smaller
    /// distance arrives: shots of 4.2, 2.7 and 5.0 leave 2.7.
    /// </summary>
    public float bestDistance = 0;

    public DynamicTexts dynamicTexts;

    /// <summary>
    /// While true, a left click in Update calls SkipFlyBy.
    /// </summary>
    [HideInInspector] public bool flyByInProgress;
    [HideInInspector] public ClubManager clubManager;
    [HideInInspector] public Transform prevDistanceFlag;


    private void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        clubManager = gameController.GetClubManager();
        // The coroutine has no yield before its final yield break, so the club is already set when
        // StartCoroutine returns.
        StartCoroutine(SetClubForThisHole(PlayerPrefs.GetInt("Par3HoleSelected")));

        // The flag is looked up by name under the parent of the first hole.
        prevDistanceFlag = holes[0].transform.parent.Find("PreviousDistanceFlag");

        // Must run before InitPar3StartingPosition and StartFlyBy: the panel update reads
        // currentHole's position, and the fly-by reads its name.
        InitPar3Holes(PlayerPrefs.GetInt("Par3HoleSelected"));
        InitPar3StartingPosition(PlayerPrefs.GetInt("Par3HoleSelected"));

        StartFlyBy();
    }

    public void Init()
    {
        clubManager.aimLine.GetComponent<AimLine>().SetPar3AimLine();

        // Capacity 0, so the list starts empty.
        shotDistances = new List<float>(0);
        StartCoroutine(RefreshHoles());
        CurrentDistanceElevationUI.SetActive(true);
    }

    private void Update()
    {

        // GetMouseButtonDown is true only on the frame the button goes down, so holding the button
        // skips once.
        if (Input.GetMouseButtonDown(0) && flyByInProgress)
        {
            SkipFlyBy();
        }

    }

    private void StartFlyBy()
    {
        gameController.GetCameraAnimator().enabled = true;
        gameController.GetUIManager().mainUI.SetActive(false);
        gameController.GetSwingManager().swipeReady = false;
        gameController.GetThreeClickManager().canClick = false;

        flyByInProgress = true;

        // In this scene, hole names containing 3rd, 9th and 13th map to the triggers hole1, hole2
        // and hole3. Any other name sets the scene bools but fires no trigger.
        if (SceneManager.GetActiveScene().name == "High Hill Forest")
        {
            gameController.GetCameraAnimator().SetBool("isHighHills", true);
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);

            if (currentHole.name.Contains("3rd"))
                gameController.GetCameraAnimator().SetTrigger("hole1");


            else if (currentHole.name.Contains("9th"))
                gameController.GetCameraAnimator().SetTrigger("hole2");


            else if (currentHole.name.Contains("13th"))
                gameController.GetCameraAnimator().SetTrigger("hole3");

        }

        // With a Par3ManagerData on this object, both scene bools are cleared and its own bool is
        // set. The trigger then comes from the hole name, so a name with "7th" fires "hole7". If
        // the scene is also High Hill Forest, this block runs second and its bools are the ones
        // that stay.
        if (null != this.GetComponent<Par3ManagerData>())
        {
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);
            gameController.GetCameraAnimator().SetBool("isHighHills", false);
            gameController.GetCameraAnimator().SetBool(this.GetComponent<Par3ManagerData>().cameraAnimBoolLabel, true);
            gameController.GetCameraAnimator().SetTrigger(Par3ManagerData.holeFlyByTriggerID(currentHole.name));
        }
    }

    private void SkipFlyBy()
    {
        if (SceneManager.GetActiveScene().name == "High Hill Forest")
        {
            gameController.GetCameraAnimator().SetBool("isHighHills", true);
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);
            // Rebind returns the animator to its default state, and Update(0f) applies that in the
            // same frame, which cuts the fly-by off at once.
            gameController.GetCameraAnimator().Rebind();
            gameController.GetCameraAnimator().Update(0f);
        }

        if (null != this.GetComponent<Par3ManagerData>())
        {
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);
            gameController.GetCameraAnimator().SetBool("isHighHills", false);
            gameController.GetCameraAnimator().SetBool(this.GetComponent<Par3ManagerData>().cameraAnimBoolLabel, true);
            gameController.GetCameraAnimator().Rebind();
            gameController.GetCameraAnimator().Update(0f);
        }

        gameController.GetCameraFollow().ResetFlybySets();
    }

    /// <summary>
    /// Hides the main UI, aim line and active club and blocks swipe and click input before picking
    /// a celebration trigger by scene and hole name.
    /// </summary>
    public void StartCelebrationAnimation()
    {
        gameController.GetCameraAnimator().enabled = true;
        gameController.GetUIManager().mainUI.SetActive(false);
        gameController.GetClubManager().aimLine.SetActive(false);
        gameController.GetSwingManager().swipeReady = false;
        gameController.GetThreeClickManager().canClick = false;
        gameController.GetClubManager().clubs[gameController.GetClubManager().ActiveClubNo].SetActive(false);


        if (SceneManager.GetActiveScene().name == "High Hill Forest")
        {

            gameController.GetCameraAnimator().SetBool("isHighHills", true);
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);

            if (currentHole.name.Contains("3rd"))
                gameController.GetCameraAnimator().SetTrigger("hole1Celebration");


            else if (currentHole.name.Contains("9th"))
                gameController.GetCameraAnimator().SetTrigger("hole2Celebration");


            else if (currentHole.name.Contains("13th"))
                gameController.GetCameraAnimator().SetTrigger("hole3Celebration");

        }

        if (null != this.GetComponent<Par3ManagerData>())
        {
            gameController.GetCameraAnimator().SetBool("isMeadowFields", false);
            gameController.GetCameraAnimator().SetBool("isHighHills", false);
            gameController.GetCameraAnimator().SetBool(this.GetComponent<Par3ManagerData>().cameraAnimBoolLabel, true);

            // Here only names containing 4th, 7th or 17th get a trigger; other holes keep the
            // bools but do not play a celebration.
            if (currentHole.name.Contains("4th"))
                gameController.GetCameraAnimator().SetTrigger("hole4Celebration");

            else if (currentHole.name.Contains("7th"))
                gameController.GetCameraAnimator().SetTrigger("hole7Celebration");

            else if (currentHole.name.Contains("17th"))
                gameController.GetCameraAnimator().SetTrigger("hole17Celebration");
        }
    }

    /// <summary>
    /// Turning each hole off and back on after 0.1 s makes Unity run their disable and enable
    /// callbacks again.
    /// </summary>
    private IEnumerator RefreshHoles()
    {
        foreach (GameObject hole in holes)
            hole.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        foreach (GameObject hole in holes)
            hole.SetActive(true);
    }

    private void InitPar3StartingPosition(int hole)
    {
        string sceneName = SceneManager.GetActiveScene().name;
        Transform startingPos = null;


        {
            // Uses the same index as InitPar3Holes; an index outside startingPositions throws.
            startingPos = startingPositions[hole];
        }

        gameController.transform.position = startingPos.position;
        gameController.transform.localEulerAngles = startingPos.localEulerAngles;

        // Read after the rig is moved, so it is the position at the new starting spot.
        ballStartPos = gameController.GetMoveBall().transform.position;

        // Needs ballStartPos and currentHole both set, which the two lines above and InitPar3Holes
        // provide.
        UpdateDistanceElevationUI();
    }

    private void InitPar3Holes(int hole)
    {
        currentHole = holes[hole];
        // Each hole needs a DistanceElevationUI child holding "Backgroung", "DistanceText" and
        // "ElevationText". A missing child makes Find return null and the next access throw.
        CurrentDistanceElevationUI = currentHole.transform.Find("DistanceElevationUI").gameObject;
        // With raycastTarget off, taps on the panel's background and text pass through to what
        // lies beneath.
        CurrentDistanceElevationUI.transform.Find("Backgroung").GetComponent<Image>().raycastTarget = false;
        CurrentDistanceElevationUI.transform.Find("DistanceText").GetComponent<TextMeshProUGUI>().raycastTarget = false;
        CurrentDistanceElevationUI.transform.Find("ElevationText").GetComponent<TextMeshProUGUI>().raycastTarget = false;

        // Puts the hole's MaskHole object on the "Mask" layer.
        currentHole.transform.Find("Hole").Find("MaskHole").gameObject.layer = LayerMask.NameToLayer("Mask");
    }

    /// <summary>
    /// Picks the club number by scene and hole index. Indices other than 0 to 2 leave the club
    /// unchanged. The Par3ManagerData block runs last and overrides the scene choice: Meadow Fields
    /// hole 1 gives club 6, or 12 when that component is present.
    /// </summary>
    private IEnumerator SetClubForThisHole(int hole)
    {
        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Meadow Fields")
        {
            switch (hole)
            {
                case 0:
                    clubManager.HardSetCurrentClub(2);
                    break;
                case 1:
                    clubManager.HardSetCurrentClub(6);
                    break;
                case 2:
                    clubManager.HardSetCurrentClub(10);
                    break;
            }
        }
        else if (sceneName == "High Hill Forest")
        {
            switch (hole)
            {
                case 0:
                    clubManager.HardSetCurrentClub(10);
                    break;
                case 1:
                    clubManager.HardSetCurrentClub(12);
                    break;
                case 2:
                    clubManager.HardSetCurrentClub(12);
                    break;
            }
        }

        if (null != this.GetComponent<Par3ManagerData>())
        {
            switch (hole)
            {
                case 0:
                    clubManager.HardSetCurrentClub(10);
                    break;
                case 1:
                    clubManager.HardSetCurrentClub(12);
                    break;
                case 2:
                    clubManager.HardSetCurrentClub(12);
                    break;
            }
        }

        yield break;
    }

    public float GetDistanceToHole()
    {
        return Vector3.Distance(golfBall.transform.position, currentHole.transform.position);
    }

    public void AddToShotDistances(float distance)
    {

        if (gotAHoleInOne)
            distance = 0;

        shotDistances.Add(distance);

        // A hole-in-one records 0 and so sets bestDistance to 0. Because 0 also means unset, a
        // later shot would overwrite it.
        if (distance < bestDistance || bestDistance == 0)
        {
            bestDistance = distance;
        }

        UpdatePar3Leaderboard(distance);

        if (!gotAHoleInOne)
        {
            GivePar3DistReward(distance);
        }
    }

    /// <summary>
    /// The first matching upper bound wins: 2.4 m falls in the 3 m tier, and 13 m or more earns
    /// nothing. Each grant first checks that a RewardManager instance exists.
    /// </summary>
    private void GivePar3DistReward(float dist)
    {
        if (dist < 0.5f)
        {
            if (RewardManager.instance)
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3DistToHole05m, true);
        }
        else if (dist < 1f)
        {
            if (RewardManager.instance)
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3DistToHole1m, true);
        }
        else if (dist < 3f)
        {
            if (RewardManager.instance)
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3DistToHole3m, true);
        }
        else if (dist < 6f)
        {
            if (RewardManager.instance)
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3DistToHole6m, true);
        }
        else if (dist < 13f)
        {
            if (RewardManager.instance)
                RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.Par3DistToHole13m, true);
        }
    }

    public async Task<bool> CheckWin()
    {
        // Both values at 0 is read as "no shot taken", so it returns false before any result is
        // saved. A hole-in-one also leaves bestDistance at 0, so it is let through here.
        if (prevDistance == 0 && bestDistance == 0 && !gotAHoleInOne)
            return false;
        
        bool playerWon = false;

        // Exactly one of these two blocks runs for a given setting. Only the wagering path saves
        // the result for data collection.
        if (!GameModeSettings.instance.WageringEnabled)
        {
            Debug.Log("Par3Manager:: Checking win for Par 3 wagering disabled");
            playerWon = CheckWinWageringDisabled();
        }

        if (GameModeSettings.instance.WageringEnabled)
        {
            Debug.Log("Par3Manager:: Checking win for Par 3 wagering enabled");

            playerWon = await CheckWinWageringEnabled();
            SaveResultForDataCollectionSystem();
        }

        if (playerWon)
        {
            RewardManager.instance.GetGolfRewardsbyname(GolfGameRewardNames.WinMatch, true);
        }

        Debug.Log("Par3Manager:: Did player win par3 match? " + playerWon);

        return playerWon;

    }

    /// <summary>
    /// Clears any win amount. A hole-in-one wins and updates the leaderboards and quests; otherwise
    /// any best shot within 3 wins (3.0 wins, 3.01 loses).
    /// </summary>
    private bool CheckWinWageringDisabled()
    {
        GameModeSettings.instance.WinAmount = 0;

        if (gotAHoleInOne)
        {
            UpdateLeaderboardAndQuest();
            return true;
        }

        else
        {
            if (bestDistance <= 3)
            {

                return true;
            }
            return false;

        }
    }

    private async Task<bool> CheckWinWageringEnabled()
    {
        GameModeSettings.instance.WinAmount = 0;

        // Difficulty level 5 can be won only with a hole-in-one.
        if (GameModeSettings.instance.golfWagerOptionSelected.DifficultyLevel == 5 && !gotAHoleInOne)
            return false;

        // Otherwise the best shot must be no farther than the selected option's distance. A
        // hole-in-one passes regardless.
        if (gotAHoleInOne || bestDistance <= GameModeSettings.instance.golfWagerOptionSelected.Distance)
        {
            if (GameModeSettings.instance.WagerAmount > 0)
            {
                float odds = GameModeSettings.instance.golfWagerOptionSelected.Odds;
                // Converting to decimal before subtracting keeps odds such as 1.15 at 15 rather
                // than truncating float 14.99… to 14. Odds of 2.5 give 150.
                int oddsRaw = (int)(((decimal)odds - 1) * 100);
                // Payout is stake times odds, e.g. 10 × 2.5 = 25.
                GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount * odds;
                // Awaited before the leaderboard update, so an exception here leaves CheckWin
                // without updating the leaderboards.
                await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, oddsRaw);
            }
            UpdateLeaderboardAndQuest();

            Debug.Log("Par3Manager:: Par3 Win Amount: " + GameModeSettings.instance.WinAmount);
            return true;
        }
        return false;
    }

    private void SaveResultForDataCollectionSystem()
    {
        // Lifetime wager counters change only for games with a stake. WinAmount is already set by
        // the win check, and is 0 on a loss.
        if (GameModeSettings.instance.WagerAmount > 0)
        {
            AccountProfile.instance.PlayerStats.TotalWageredGames++;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered += GameModeSettings.instance.WagerAmount;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings += GameModeSettings.instance.WinAmount;
        }

        var result = new Par3GameResult
        {
            GameModeName = ModeSelector.Par3GameMode.ToString(),
            ClosestShot = bestDistance,
            PlayerLevel = AccountProfile.instance.PlayerStats.PlayerLevel,
            WagerLevel = GameModeSettings.instance.golfWagerOptionSelected.DifficultyLevel,
            TotalWageredGames = AccountProfile.instance.PlayerStats.TotalWageredGames,
            TotalRALVOTIXWagered = AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered,
            TotalRALVOTIXWinnings = AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings
        };
        // Started as a coroutine, so the save finishes after CheckWin returns.
        StartCoroutine(DatabaseManager.instance.SaveResult("Par3", null, null, result, null, null));
    }

    private void UpdateLeaderboardAndQuest()
    {
        // The same update goes to the all-time, weekly and monthly boards, followed by a single
        // save.
        LeaderboardManager.Instance.GolfAllTimeLeaderboardData.SetPar3HolesTotalTopScore();
        LeaderboardManager.Instance.GolfWeeklyLeaderboardData.SetPar3HolesTotalTopScore();
        LeaderboardManager.Instance.GolfMonthlyLeaderboardData.SetPar3HolesTotalTopScore();
        LeaderboardManager.Instance.SaveGolfLeaderboardDatas();

        QuestManager.instance.UpdateHoleInOneQuestProgression();
        QuestManager.instance.UpdateArcadeWinsQuestProgression();
    }

    private void UpdatePar3Leaderboard(float distance)
    {
        // A hole-in-one is recorded by UpdateLeaderboardAndQuest instead of as a closest shot.
        if (gotAHoleInOne)
        {
            return;
        }
        else
        {
            LeaderboardManager.Instance.GolfAllTimeLeaderboardData.SetPar3ClosestTopScore(distance);
            LeaderboardManager.Instance.GolfWeeklyLeaderboardData.SetPar3ClosestTopScore(distance);
            LeaderboardManager.Instance.GolfMonthlyLeaderboardData.SetPar3ClosestTopScore(distance);
            LeaderboardManager.Instance.SaveGolfLeaderboardDatas();
        }
    }

    public void UpdateDistanceElevationUI()
    {
        float distance = Vector3.Distance(ballStartPos, currentHole.transform.position);
        // Positive when the hole sits higher than the start.
        float elevation = currentHole.transform.position.y - ballStartPos.y;
        if (gameController.GetUnitMeasurementManager().GetCurrentUnit(0) == "yds")
        {
            // Both values are converted together; after conversion or not, they are rounded to
            // whole numbers, so 137.6 shows as 138.
            distance = gameController.GetUnitMeasurementManager().ConvertMetersToYards(distance);
            elevation = gameController.GetUnitMeasurementManager().ConvertMetersToYards(elevation);
        }

        dynamicTexts.distanceToPin.Value = Mathf.Round(distance);
        dynamicTexts.pinElevation.Value = Mathf.Round(elevation);
        dynamicTexts.unit.Value = gameController.GetUnitMeasurementManager().GetCurrentUnit(0);

    }

    public void UpdatePrevDistanceFlag(float distance)
    {
        // A water shot only consumes the flag. The next dry shot is evaluated normally.
        if (ballIsInWater)
        {
            ballIsInWater = false;
            return;
        }

        // Shots beyond 13, shots farther than the current best once a best exists, and a
        // hole-in-one leave the flag where it is. With a best of 2.7, 3.1 is skipped and 2.1 moves
        // the flag.
        if (distance > 13)
        {
            return;
        }

        if (distance > bestDistance && bestDistance != 0)
        {
            return;
        }

        if (gotAHoleInOne)
        {
            return;
        }

        // Hides the ball's own distance readout and places the flag where the ball came to rest.
        gameController.transform.Find("BallDistanceCanvas").gameObject.SetActive(false);
        prevDistanceFlag.transform.position = gameController.GetMoveBall().transform.position;

        //flag on 9th and 13th hole
        if (PlayerPrefs.GetInt("Par3HoleSelected") == 1 || PlayerPrefs.GetInt("Par3HoleSelected") == 2)
        {
            // Hole indices 1 and 2 turn the flag to face the other way.
            prevDistanceFlag.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
        prevDistanceFlag.gameObject.SetActive(true);

        UpdatePrevDistanceFlagText(distance);
    }

    public void UpdatePrevDistanceFlagText(float distance)
    {
        float convertedDistance;
        // Conversion applies only when the current unit reads "yds"; otherwise the metre value is
        // shown as is.
        if (gameController.GetUnitMeasurementManager().GetCurrentUnit(0) == "yds")
        {
            convertedDistance = gameController.GetUnitMeasurementManager().ConvertMetersToYards(distance);
        }
        else
        {
            convertedDistance = distance;
        }

        // The value is formatted to two decimals in the chosen unit, and the unit label is looked
        // up with the distance in metres, so it reads "ft" where ConvertMetersToYards gives feet.
        prevDistanceFlag.transform.Find("PrevDistanceFlagUI").Find("PrevDistanceText").GetComponent<TextMeshProUGUI>().text = convertedDistance.ToString("F2") + gameController.GetUnitMeasurementManager().GetCurrentUnit(distance);
    }

}
