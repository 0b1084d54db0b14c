/*
 * Runs one arcade cabinet: it moves the player's camera onto the cabinet, starts and ends the
 * child arcade game, and shows end-of-game messages and winnings. InitGame starts
 * ActivateGameplayControls, which wraps the camera in a holder that Update lerps toward the
 * CameraPos child. DeactivateGameplayControls unwraps it and lerps it back to the pose saved on
 * entry. Start, exit and end drive the ArcadeGameBase under gameData through EnterStateExternal,
 * and EndGameCO scores HIGH_SCORE runs through CheckWin and the house fee. Wager, win amount and
 * game id live on GameModeSettings.instance and are shared by these methods, so CheckWin must run
 * before SaveResultForDataCollectionSystem reads WinAmount.
 */
using System.Collections;
using System.Threading.Tasks;
using CyroTra;
using TMPro;
using UnityEngine;

public class ArcadeMachineManager : MonoBehaviour
{
    [SerializeField]
    private ArcadeGameData gameData;
    /// <summary>
    /// Lerp speed multiplier; it is set to 2 when moving in and 3 when moving back, so the 1.0
    /// start value only matters before the first move.
    /// </summary>
    private float transitionSpeed = 1.0f;

    public GameObject goToArcadeMachineUI;
    public GameObject arcadeMachineUI;
    public GameObject wagerUI;
    public GameObject endGameUI;

    public bool isHighScoreMode = false;

    /// <summary>
    /// isCameraMoving gates the per-frame step in Update; isMovingToTable picks the direction, true
    /// toward cameraPos and false toward cameraReturnPos.
    /// </summary>
    bool isCameraMoving = false;
    bool isMovingToTable = false;
    /// <summary>
    /// cameraPos is the target marker on the cabinet. Camera is the holder transform while at the
    /// cabinet and the real camera while returning. cameraReturnPos holds the pose recorded on
    /// entry.
    /// </summary>
    Transform cameraPos;
    Transform Camera;
    Transform cameraReturnPos;

    /// <summary>
    /// Last score pushed in through SetCurrentScore; EndGameCO displays it and CheckWin compares it
    /// with the tier thresholds.
    /// </summary>
    [SerializeField]
    float currentScore;

    /// <summary>
    /// Prices written onto the two play buttons by SetReferences and compared with the wallet
    /// balance in PlaceWager.
    /// </summary>
    float wagerAmountHighScore = 1.0f;
    float wagerAmountScoreAttack = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        SetReferences();
    }

    // Update is called once per frame
    void Update()
    {
        // Each Move method clears isCameraMoving once its target is reached, which ends this
        // per-frame polling.
        if(isCameraMoving)
        {
            if(isMovingToTable)
            {
                MoveCameraToPosition();
            }
            else
            {
                MoveCameraFromPosition();
            }
        }
    }

    void SetReferences()
    {
        // Find paths must match the child hierarchy of arcadeMachineUI exactly; a wrong path makes
        // Find return null and the GetComponent call throw.
        arcadeMachineUI.transform.Find("Play High Score Button/PriceTextHighScore").GetComponent<TextMeshProUGUI>().text = wagerAmountHighScore.ToString() + " $RALVOTIX";
        arcadeMachineUI.transform.Find("Play Score Attack Button/PriceTextScoreAttack").GetComponent<TextMeshProUGUI>().text = wagerAmountScoreAttack.ToString() + " $RALVOTIX";
    }

    /// <summary>
    /// The camera move runs as a coroutine over later frames, while the game object is enabled
    /// immediately.
    /// </summary>
    public void InitGame()
    {
        StartCoroutine(ActivateGameplayControls());
        EnableActiveGameMode();
    }

    /// <summary>
    /// The play mode must be set before StartGameCO because EndGameCO and PlaceWager later branch
    /// on it.
    /// </summary>
    public void StartHighScoreGame()
    {
        gameData.GetComponentInChildren<ArcadeGameBase>().SetGamePlayMode(ArcadeGameBase.GAME_PLAY_MODE.HIGH_SCORE);
        StartGameCO();
    }

    public void StartScoreAttackGame()
    {
        gameData.GetComponentInChildren<ArcadeGameBase>().SetGamePlayMode(ArcadeGameBase.GAME_PLAY_MODE.SCORE_ATTACK);
        StartGameCO();
    }

    /// <summary>
    /// Nothing is awaited, so this completes synchronously. WagerAmount is written as zero, which
    /// makes SaveResultForDataCollectionSystem skip the wager stats and CheckWin skip the
    /// blockchain result call. The returned id is whatever CurrentGameId already holds.
    /// </summary>
    public async Task<string> StartGameCO()
    {
        Debug.Log("Arcade Game Starting");

        float wagerAmount = 0.0f;


        arcadeMachineUI.SetActive(false);

        GameModeSettings.instance.WagerAmount = wagerAmount;

        ArcadeGameBase game = gameData.GetComponentInChildren<ArcadeGameBase>();

        if (null != game)
        {
            game.EnterStateExternal(ArcadeGameBase.BASE_GAME_STATE.MAIN_GAME);
        }

        EnableActiveGameMode();

        return GameModeSettings.instance.CurrentGameId;
    }

    /// <summary>
    /// The discard drops the task, so an exception inside ExitGameCO is not observed by the caller.
    /// </summary>
    public void ExitGame()
    {
        _ = ExitGameCO();
    }

    async Task ExitGameCO()
    {
        arcadeMachineUI.SetActive(false);
        endGameUI.SetActive(true);

        endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "Bye For Now!";

        ArcadeGameBase game = gameData.GetComponentInChildren<ArcadeGameBase>();

        if (null != game)
        {
            game.EnterStateExternal(ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN);
        }

        // The goodbye message stays up for 2 seconds before the camera starts back and the panel
        // hides.
        await Task.Delay(2000);

        StartCoroutine(DeactivateGameplayControls());
        endGameUI.SetActive(false);


        Debug.Log("Arcade Game Exited");
    }

    public void EndGame()
    {
        _ = EndGameCO();
    }

    /// <summary>
    /// Returns whether CheckWin reported a win; outside HIGH_SCORE mode it is always false and only
    /// the score is shown.
    /// </summary>
    async Task<bool> EndGameCO()
    {

        bool succeeded = false;

        if(gameData.GetComponentInChildren<ArcadeGameBase>().GetGamePlayMode() == ArcadeGameBase.GAME_PLAY_MODE.HIGH_SCORE)
        {
            endGameUI.SetActive(true);
            endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "Calculating Your Winnings\n(This may take a while)";

            // CheckWin sets GameModeSettings.instance.WinAmount, which both the stats save and the
            // win message below read, so it has to come first.
            succeeded = await CheckWin();

            SaveResultForDataCollectionSystem();

            await BlockchainApi.instance.GetTokenBalances();

            // The fee is a fraction of the wager: with a wager of 1 and a fee rate of 0.04,
            // houseFee is 0.04, and a WinAmount of 1.1 is shown as 1.06.
            float houseFee = GameModeSettings.instance.WagerAmount * GetHouseFee();

            if(succeeded)
            {
                endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You Won " + (GameModeSettings.instance.WinAmount - houseFee).ToString() + " $RALVOTIX!";
            }
            else
            {
                endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You Lost\nDon't Give Up!";
            }

        }
        else
        {
            endGameUI.SetActive(true);
            endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You Scored " + currentScore.ToString() + "!";
        }

        // The result message stays visible for 3 seconds before the cabinet resets to its title
        // screen and the camera returns.
        await Task.Delay(3000);

        ArcadeGameBase game = gameData.GetComponentInChildren<ArcadeGameBase>();

        if (null != game)
        {
            game.EnterStateExternal(ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN);
        }

        StartCoroutine(DeactivateGameplayControls());
        endGameUI.SetActive(false);


        Debug.Log("Arcade Game Ended");

        return succeeded;
    }

    /// <summary>
    /// Save the game result through the DatabaseManager (for analytics)
    /// </summary>
    void SaveResultForDataCollectionSystem()
    {
        // Stats only accumulate for games with a positive wager; with a zero wager only the result
        // record below is sent.
        if (GameModeSettings.instance.WagerAmount > 0.0f)
        {
            AccountProfile.instance.PlayerStats.TotalWageredGames++;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered += GameModeSettings.instance.WagerAmount;
            AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings += GameModeSettings.instance.WinAmount;
        }

        // The mode name comes from the ArcadeGameData found under this object, and the score is
        // truncated to an int, e.g. 152.7 becomes 152.
        ArcadeMachineResult result = new ArcadeMachineResult { GameModeName = GetComponentInChildren<ArcadeGameData>().GameMode.ToString(), Score = (int)currentScore, PlayerLevel = AccountProfile.instance.PlayerStats.PlayerLevel, TotalWageredGames = AccountProfile.instance.PlayerStats.TotalWageredGames, TotalRALVOTIXWagered = AccountProfile.instance.PlayerStats.TotalRALVOTIXWagered, TotalRALVOTIXWinnings = AccountProfile.instance.PlayerStats.TotalRALVOTIXWinnings };

        // Runs as a coroutine on this component, so the save stops if this GameObject is
        // deactivated or destroyed before it finishes.
        StartCoroutine(DatabaseManager.instance.SaveResult("ArcadeMachine", null, null, null, result, null));
    }

    public void EnableActiveGameMode()
    {
        gameData.gameObject.SetActive(true);
    }

    public void DisableAllGameModes()
    {
        gameData.gameObject.SetActive(false);
    }

    public void ShowArcadeMachineUI()
    {
        goToArcadeMachineUI.SetActive(true);
        LauncherManager.instance.ActivateUIControls(true);
    }

    /// <summary>
    /// Passing false hides only the prompt and leaves UI controls active, as both camera
    /// transitions do.
    /// </summary>
    public void HideArcadeMachineUI(bool deactivateControls = true)
    {
        goToArcadeMachineUI.SetActive(false);
        if (deactivateControls) LauncherManager.instance.DeActivateUIControls(true);
    }

    /// <summary>
    /// The streak count lives on the given ArcadeGameData; these helpers change it and then rewrite
    /// the label as STREAK followed by the count.
    /// </summary>
    public void IncrementWinStreak(TextMeshPro text, ArcadeGameData gameMode)
    {
        gameMode.IncremementWinStreak();
        UpdateWinStreak(text, gameMode);
    }

    public void UpdateWinStreak(TextMeshPro text, ArcadeGameData gameMode)
    {
        text.text = "STREAK: " + gameMode.winStreak;
    }

    public void ResetWinStreak(TextMeshPro text, ArcadeGameData gameMode)
    {
        gameMode.ResetWinStreak();
        UpdateWinStreak(text, gameMode);
    }

    public void SetCurrentScore(float currentScore)
    {
        this.currentScore = currentScore;
    }

    public void ResetCurrentScore()
    {
        currentScore = 0.0f;
    }

    /// <summary>
    /// Returns the id from CreateSPGame, or the string failed on any error. Every failure path
    /// shows a message on endGameUI and waits 2 seconds before returning.
    /// </summary>
    async Task<string> PlaceWager(float wagerAmount)
    {

        string gameId = "failed";

        // Balances are read from entry index 2, so the list needs at least three entries, not just
        // a non-empty one.
        if (BlockchainApi.instance.MetakeepWalletTokenDatas.Count == 0)
        {
            endGameUI.SetActive(true);
            endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "UNEXPECTED ERROR OCCURED\nCOME BACK SOON!";

            Debug.LogError("Arcade Machine wager failed (unexpected error)...");

            await Task.Delay(2000);

            return gameId;
        }


        // Both balance checks run before any UI change, so a rejected wager leaves arcadeMachineUI
        // showing.
        if (gameData.GetComponentInChildren<ArcadeGameBase>().GetGamePlayMode() == ArcadeGameBase.GAME_PLAY_MODE.HIGH_SCORE)
        {
            if (BlockchainApi.instance.MetakeepWalletTokenDatas[2].tokenBalance < wagerAmountScoreAttack)
            {
                endGameUI.SetActive(true);
                endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU DON'T HAVE ENOUGH $RALVOTIX\nCOME BACK SOON!";

                Debug.LogError("Arcade Machine wager failed (Not enough RALVOTIX)...");

                await Task.Delay(2000);
                return gameId;
            }
        }
        else if (BlockchainApi.instance.MetakeepWalletTokenDatas[2].tokenBalance < wagerAmountHighScore)
        {
            endGameUI.SetActive(true);
            endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU DON'T HAVE ENOUGH $RALVOTIX\nCOME BACK SOON!";

            Debug.LogError("Arcade Machine payment failed (Not enough RALVOTIX)...");

            await Task.Delay(2000);
            return gameId;
        }

        arcadeMachineUI.SetActive(false);
        wagerUI.SetActive(true);

        // CreateSPGame reports failure with the same failed sentinel, which the check below turns
        // into an error message.
        gameId = await BlockchainApi.instance.CreateSPGame(wagerAmount, BlockchainApi.instance.MetakeepWalletTokenDatas[2].contractAddress);

        if (gameId == "failed")
        {
            endGameUI.SetActive(true);
            endGameUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = $"UNEXPECTED ERROR ENCOUNTERED\nCOME BACK SOON!";
            Debug.LogError("Arcade Machine wager failed (Unexpected error)...");
            await Task.Delay(2000);
            return gameId;
        }

        return gameId;
    }

    /// <summary>
    /// Maps the cabinet's mode to a settings slot: InvadersX reads entry 0 and BustoutX entry 1.
    /// Any other mode returns an empty array.
    /// </summary>
    public int[] GetGamemodeScores()
    {
        int[] scores = new int[0];

        if (GetComponentInChildren<ArcadeGameData>().GameMode == ArcadeGameData.ArcadeGameModes.InvadersX)
        {
            scores = GameModeSettings.instance.ArcadeMachineModeSettings[0].ArcadeData.ScoreCount;
        }
        else if (GetComponentInChildren<ArcadeGameData>().GameMode == ArcadeGameData.ArcadeGameModes.BustoutX)
        {
            scores = GameModeSettings.instance.ArcadeMachineModeSettings[1].ArcadeData.ScoreCount;
        }

        return scores;
    }

    /// <summary>
    /// Uses the same slot mapping as GetGamemodeScores and returns the per-tier win percentages.
    /// </summary>
    public int[] GetGamemodeWinPercentages()
    {
        int[] winPercentages = new int[0];

        if (GetComponentInChildren<ArcadeGameData>().GameMode == ArcadeGameData.ArcadeGameModes.InvadersX)
        {
            winPercentages = GameModeSettings.instance.ArcadeMachineModeSettings[0].ArcadeData.WinPercentage;
        }
        else if (GetComponentInChildren<ArcadeGameData>().GameMode == ArcadeGameData.ArcadeGameModes.BustoutX)
        {
            winPercentages = GameModeSettings.instance.ArcadeMachineModeSettings[1].ArcadeData.WinPercentage;
        }

        return winPercentages;
    }

    /// <summary>
    /// Checks if the player has won according to play score.
    /// </summary>
    /// <returns></returns>
    public async Task<bool> CheckWin()
    {
        // Expects at least four ascending thresholds and four percentages. Tier i covers scores
        // from winScores[i] up to but not including winScores[i+1], and the last tier has no upper
        // bound.
        int[] winScores = GetGamemodeScores();
        int[] winPercentages = GetGamemodeWinPercentages();

        bool gameResult = false;

        // Below the first threshold the player loses and WinAmount is zeroed.
        if (currentScore < winScores[0])
        {
            GameModeSettings.instance.WinAmount = 0.0f;

            return false;
        }
        else if (currentScore >= winScores[0] && currentScore < winScores[1])
        {
            // A win returns the wager plus its percentage: with a wager of 2 and winPercentages[0]
            // of 25, WinAmount is 2 + 2*25/100 = 2.5.
            GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount + GameModeSettings.instance.WagerAmount * winPercentages[0] / 100.0f;

            // With a zero wager the blockchain result call is skipped, but quest progress still
            // counts the win.
            if (GameModeSettings.instance.WagerAmount != 0.0f)
            {
                gameResult = await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, winPercentages[0]);
            }

            QuestManager.instance.UpdateArcadeWinsQuestProgression();

            return true;
        }
        else if (currentScore >= winScores[1] && currentScore < winScores[2])
        {
            GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount + GameModeSettings.instance.WagerAmount * winPercentages[1] / 100.0f;

            if (GameModeSettings.instance.WagerAmount != 0.0f)
            {
                gameResult = await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, winPercentages[1]);
            }

            QuestManager.instance.UpdateArcadeWinsQuestProgression();

            return true;
        }
        else if (currentScore >= winScores[2] && currentScore < winScores[3])
        {
            GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount + GameModeSettings.instance.WagerAmount * winPercentages[2] / 100.0f;

            if (GameModeSettings.instance.WagerAmount != 0.0f)
            {
                gameResult = await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, winPercentages[2]);
            }

            QuestManager.instance.UpdateArcadeWinsQuestProgression();

            return true;
        }
        else if (currentScore >= winScores[3])
        {
            GameModeSettings.instance.WinAmount = GameModeSettings.instance.WagerAmount + GameModeSettings.instance.WagerAmount * winPercentages[3] / 100.0f;

            if (GameModeSettings.instance.WagerAmount != 0.0f)
            {
                gameResult = await BlockchainApi.instance.SetSPGameResult(GameModeSettings.instance.CurrentGameId, winPercentages[3]);
            }

            QuestManager.instance.UpdateArcadeWinsQuestProgression();

            return true;
        }

        Debug.LogError("Game Result: " + gameResult.ToString());


        return false;
    }

    /// <summary>
    /// Each frame covers a fraction deltaTime*transitionSpeed of the remaining distance, which
    /// gives an ease-out curve; at 60 fps with speed 2 that is about 3.3% per frame. Within 0.005
    /// units it snaps exactly onto the marker and stops.
    /// </summary>
    public void MoveCameraToPosition()
    {
        Vector3 newPosition = Vector3.Lerp(Camera.position, cameraPos.position, Time.deltaTime * transitionSpeed);
        Quaternion newRotation = Quaternion.Slerp(Camera.rotation, cameraPos.rotation, Time.deltaTime * transitionSpeed);

        Camera.SetPositionAndRotation(newPosition, newRotation);

        if (Vector3.Distance(Camera.position, cameraPos.position) < 0.005f)
        {
            Camera.position = cameraPos.position;
            Camera.rotation = cameraPos.rotation;

            isCameraMoving = false;
        }
    }

    /// <summary>
    /// The guard lets this run only after DeactivateGameplayControls has put the camera under the
    /// same parent as cameraReturnPos. On arrival it stops within 0.005 units without snapping.
    /// </summary>
    public void MoveCameraFromPosition()
    {
        if (Camera.parent != cameraReturnPos.parent)
            return;

        Vector3 newPosition = Vector3.Lerp(Camera.position, cameraReturnPos.position, Time.deltaTime * transitionSpeed);
        Quaternion newRotation = Quaternion.Slerp(Camera.rotation, cameraReturnPos.rotation, Time.deltaTime * transitionSpeed);

        Camera.SetPositionAndRotation(newPosition, newRotation);

        if (Vector3.Distance(Camera.position, cameraReturnPos.position) < 0.005f)
        {
            isCameraMoving = false;
        }
    }



    /// <summary>
    /// Wraps the camera in a holder placed at its current pose and stores the holder in the Camera
    /// field, so the lerp moves the holder while the camera keeps its local offset. Instantiate of
    /// a freshly constructed GameObject leaves that template in the scene under Unity's default
    /// name, which DeactivateGameplayControls later finds and destroys.
    /// </summary>
    void StartCameraMovement(Transform cameraPos, ArcadeGameData gameMode, Transform Camera)
    {
        this.cameraPos = cameraPos;
        this.Camera = Camera;

        transitionSpeed = 2.0f;

        GameObject camHolder = Instantiate(new GameObject(), transform);
        camHolder.name = "CameraHolder";
        camHolder.transform.position = Camera.transform.position;
        camHolder.transform.rotation = Camera.transform.rotation;

        Camera.parent = camHolder.transform;
        this.Camera = camHolder.transform;

        isCameraMoving = true;
    }

    /// <summary>
    /// Control activation of lock UI and disable player controls
    /// </summary>

    public IEnumerator ActivateGameplayControls()
    {
        HideArcadeMachineUI(false);

        // The Trigger child is switched off here and back on only at the end of
        // DeactivateGameplayControls.
        transform.Find("Trigger").gameObject.SetActive(false);
        LauncherManager.instance.tpc.transform.parent.Find("Camera").GetComponent<Opsive.UltimateCharacterController.Camera.CameraController>().TryZoom(false);

        Transform Camera = GameObject.Find("Camera").transform;
        StartCameraMovement(transform.Find("CameraPos"), gameData, Camera);

        // StartCameraMovement has not moved anything yet, so this still captures the camera's pose
        // before the move, and the way back ends where the player was looking.
        cameraReturnPos = LauncherManager.instance.tpc.transform.parent.Find("CameraReturnPos");
        cameraReturnPos.position = Camera.position;
        cameraReturnPos.rotation = Camera.rotation;

        isMovingToTable = true;

        // The arcade menu appears after a fixed 1 second, whether or not the camera has arrived.
        yield return new WaitForSeconds(1.0f);

        arcadeMachineUI.gameObject.SetActive(true);
    }

    public IEnumerator DeactivateGameplayControls()
    {
        // Reverses StartCameraMovement: the holder's first child is taken as the camera, so the
        // camera must still be child 0 of the holder.
        Transform CameraParent = Camera;

        CameraParent.parent = null;
        Transform camera = CameraParent.GetChild(0);
        camera.parent = null;

        Destroy(CameraParent.gameObject);

        // Removes the template object left in the scene by Instantiate in StartCameraMovement,
        // located by its default name.
        GameObject flyItem = GameObject.Find("New Game Object");
        Destroy(flyItem);

        // Putting the camera under the player's parent is what lets the parent check in
        // MoveCameraFromPosition pass.
        camera.parent = LauncherManager.instance.tpc.transform.parent;

        this.Camera = camera;

        HideArcadeMachineUI(false);

        arcadeMachineUI.gameObject.SetActive(false);


        transitionSpeed = 3.0f;

        isCameraMoving = true;
        isMovingToTable = false;

        // Waits for the return move to finish before dropping UI controls, disabling the game and
        // re-enabling the trigger.
        yield return new WaitUntil(() => !isCameraMoving);

        LauncherManager.instance.DeActivateUIControls(true);

        DisableAllGameModes();

        transform.Find("Trigger").gameObject.SetActive(true);

        cameraPos = null;
        Camera = null;
    }

    /// <summary>
    /// The base fee is 5%, reduced by the avatar's rake_discount percentage: a discount of 20 gives
    /// 0.05 - 0.05*0.2 = 0.04. Without metadata, or with a discount that is not positive, the full
    /// 0.05 is returned.
    /// </summary>
    float GetHouseFee()
    {
        AvatarDataNFT currentAvatar = InventoryManager.Instance.CurrentAvatar;

        float rakeDiscount = 0.0f;

        if (currentAvatar.metadata != null && (float)currentAvatar.metadata["rake_discount"] > 0.0f)
        {
            rakeDiscount = (int)currentAvatar.metadata["rake_discount"];
        }

        float houseFee = 0.05f;

        if (rakeDiscount > 0.0f)
        {
            houseFee -= houseFee * (rakeDiscount / 100.0f);
        }

        return houseFee;
    }
}
