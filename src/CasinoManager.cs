/*
 * Holds the shared casino wallet and moves the scene camera between the player's view and a game
 * table. A game mode calls ActivateGameplayControls, which wraps the camera in a holder object
 * under the table and sets flags that Update reads each frame to ease the holder toward the
 * table's camera point. DeactivateGameplayControls unwraps the camera, puts it back under the
 * third-person rig and eases it back to the pose stored when the table was entered. The wallet is
 * loaded from PlayerPrefs at start and saved on every wallet text update. Game modes fill in
 * prevWallet and winAmount before they ask for that update.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CasinoManager : MonoBehaviour
{
    /// <summary>
    /// Single instance that game modes reach through; Start keeps the first one and removes the
    /// component of any later copy.
    /// </summary>
    public static CasinoManager instance;
    public List<GameObject> allHigherLowerCardPrefabs = new List<GameObject>();
    public List<GameObject> allBlackjackCardPrefabs = new List<GameObject>();
    public List<CasinoGameMode> allGameModes = new List<CasinoGameMode>();
    public GameObject higherOrLowerChoiceUI;
    public TextMeshProUGUI currentWalletText;
    public TextMeshProUGUI lastTransactionText;
    /// <summary>
    /// Balance in tokens; game modes change it directly and then ask for a text update, which also
    /// saves it.
    /// </summary>
    public float currentWallet;
    /// <summary>
    /// Balance shown as "Previous" in the transaction text; written by game modes before each
    /// wallet update.
    /// </summary>
    public float prevWallet; 
    /// <summary>
    /// Result of the last play; a value below zero selects the loss wording in UpdateCurrentWallet.
    /// </summary>
    public float winAmount; 
    bool isCameraMoving;
    bool isMovingToTable;
    /// <summary>
    /// Rate fed into the per-frame lerp; StartCameraMovement sets it to 2 for the move in and
    /// DeactivateGameplayControls sets it to 3 for the move out.
    /// </summary>
    float transitionSpeed = 1f;
    Transform cameraPos;
    /// <summary>
    /// After StartCameraMovement this points to the holder object, not the scene camera itself, so
    /// each move carries the real camera along as a child.
    /// </summary>
    Transform Camera;
    /// <summary>
    /// Pose of the camera at the moment a table was entered, used as the target for the move back.
    /// </summary>
    Transform cameraReturnPos;
    CasinoGameMode gameMode;
    private void Start()
    {
        if (instance != null && instance != this)
        {
            // Destroy(this) removes only this component, leaving its GameObject in place.
            Destroy(this);
            return;
        }
        else
        {
            instance = this;
        }

        // Runs before the transaction text is hidden, so the text is filled from the loaded
        // balance but stays hidden until the first play.
        LoadWallet();
        lastTransactionText.enabled = false;
    }

    private void Update()
    {
        // isMovingToTable picks the direction; both move methods clear isCameraMoving once close
        // enough, which is what DeactivateGameplayControls waits on.
        if (isCameraMoving)
        {
            if (isMovingToTable)
            {
                MoveCameraToPosition();
            }else
            {
                MoveCameraFromPosition();
            }
        }
    }

    //MOVE CAMERA FUNCTIONS
    public void MoveCameraToPosition() 
    {
        // Lerp with Time.deltaTime times speed covers a fixed share of the remaining gap each
        // frame, so movement slows near the target: at speed 2 and 0.016 s frames each step covers
        // 3.2% of what is left. It never lands exactly, hence the distance check that snaps onto
        // the target.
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
    
    public void MoveCameraFromPosition()
    {
        // Moves only once DeactivateGameplayControls has reparented the camera under the same
        // parent as the return point; until then each frame returns without moving.
        if (Camera.parent != cameraReturnPos.parent)
        {
            return;
        }
        Vector3 newPosition = Vector3.Lerp(Camera.position, cameraReturnPos.position, Time.deltaTime * transitionSpeed);
        Quaternion newRotation = Quaternion.Slerp(Camera.rotation, cameraReturnPos.rotation, Time.deltaTime * transitionSpeed);
        Camera.SetPositionAndRotation(newPosition, newRotation);
        // Unlike the move in, this stops within 0.005 units without snapping onto the return pose.
        if (Vector3.Distance(Camera.position, cameraReturnPos.position) < 0.005f)
        {
            isCameraMoving = false;
        }
    }

    void StartCameraMovement(Transform cameraPos, CasinoGameMode gameMode, Transform Camera)
    {
        this.cameraPos = cameraPos;
        this.gameMode = gameMode;
        this.Camera = Camera;
        transitionSpeed = 2f;
        // new GameObject() places an object named "New Game Object" at the scene root and
        // Instantiate copies it under the table; DeactivateGameplayControls later destroys one
        // object with that name.
        var holder = Instantiate(new GameObject(), gameMode.transform);
        holder.name = "CameraHolder";
        holder.transform.position = this.Camera.transform.position;
        holder.transform.rotation = this.Camera.transform.rotation;
        // The camera is parented to the holder and the holder becomes the moving Transform, so the
        // camera keeps its local offset while the holder travels.
        this.Camera.parent = holder.transform;
        this.Camera = holder.transform;
        isCameraMoving = true;
    }
  
    //ACTIVATE CONTROLS FUNCTIONS
    public IEnumerator ActivateGameplayControls(CasinoGameMode gameMode)
    {
        //TURN ON GAME SELECT UI
        if (gameMode.GameMode == CasinoGameMode.GameModes.HigherOrLower)
        {
            LauncherManager.instance.HideHigherLowerUI(true);
        }
        else if (gameMode.GameMode == CasinoGameMode.GameModes.Blackjack)
        {
            LauncherManager.instance.HideBlackjackUI(true);
        }

        //TURN OFF GAMEPLAY UI
        LauncherManager.instance.ActivateUIControls(true);

        //MOVE CAMERA TO GAMEPLAY POSITION
        gameMode.transform.Find("Trigger").gameObject.SetActive(false);
        // Found by the name "Camera"; its pose is copied into the return point before any
        // movement, since Update only moves it on later frames.
        Transform tempCamera = GameObject.Find("Camera").transform;
        StartCameraMovement(gameMode.transform.Find("CameraPos"), gameMode, tempCamera);
        cameraReturnPos = LauncherManager.instance.tpc.transform.parent.Find("CameraReturnPos");
        cameraReturnPos.position = tempCamera.position;
        cameraReturnPos.rotation = tempCamera.rotation;
        isMovingToTable = true;
        // The choice buttons appear after one second whether or not the camera has finished easing
        // in.
        yield return new WaitForSeconds(1f);

        //ACTIVATE GAMEPLAY CONTROLS
        if (gameMode.GameMode == CasinoGameMode.GameModes.HigherOrLower)
        {
            gameMode.GetComponent<HigherOrLower>().higherOrLowerChoiceUI.SetActive(true);
        }
        else if (gameMode.GameMode == CasinoGameMode.GameModes.Blackjack)
        {
            gameMode.GetComponent<Blackjack>().blackjackChoiceUI.SetActive(true);
        }
    }

    //DEACTIVATE CONTROLS FUNCTIONS
    public IEnumerator DeactivateGameplayControls(CasinoGameMode gameMode)
    {
        //PARENT CAM IN SCENE BACK TO THIRD PERSON CAMERA
        Transform MoveCam = Camera;
        MoveCam.parent = null; //PARENT TEMP CAM TO NULL TO SEPARATE
        // The holder's first child is the real camera, placed there by StartCameraMovement.
        Transform temp = MoveCam.GetChild(0);
        temp.parent = null; //PARENT THIRD PERSOn CAM TO NULL TO SEPARATE
        Destroy(MoveCam.gameObject); //DELETE TEMP CAM
        Destroy(GameObject.Find("New Game Object")); // DELETE ANY EXISTING GAME OBJECTS
        // Back under the third-person rig's parent, which is also the parent of cameraReturnPos,
        // so the parent check in MoveCameraFromPosition now passes.
        temp.parent = LauncherManager.instance.tpc.transform.parent; //PARENT THIRD PERSON CAMERA BACK TO VIRTUAL CAMERA
        Camera = temp;

        //DEACTIVATE GAMEPLAY CONTROLS
        if (gameMode.GameMode == CasinoGameMode.GameModes.HigherOrLower)
        {
            gameMode.GetComponent<HigherOrLower>().higherOrLowerChoiceUI.SetActive(false);
        }
        else if (gameMode.GameMode == CasinoGameMode.GameModes.Blackjack)
        {
            gameMode.GetComponent<Blackjack>().blackjackChoiceUI.SetActive(false);
        }
        gameMode.winLossPanel.SetActive(false); 
        gameMode.confirmWagerUI.SetActive(false);

        //DEACTIVATE GAME SELECT UI
        if (gameMode.GameMode == CasinoGameMode.GameModes.HigherOrLower)
        {
            LauncherManager.instance.HideHigherLowerUI(false);
        }
        else if (gameMode.GameMode == CasinoGameMode.GameModes.Blackjack)
        {
            LauncherManager.instance.HideBlackjackUI(false);
        }

        transitionSpeed = 3f;
        isCameraMoving = true;
        isMovingToTable = false;
        gameMode.ResetGameMode();
        // Waits for Update to finish the move back before the table trigger is re-enabled and the
        // stored references are cleared, so the trigger stays off while the camera travels.
        yield return new WaitUntil(() => isCameraMoving == false);
        gameMode.transform.Find("Trigger").gameObject.SetActive(true);
        LauncherManager.instance.DeActivateUIControls(true);
        cameraPos = null;
        this.gameMode = null;
        Camera = null;
    }

    public void IncrementWinStreak(TextMeshPro text, CasinoGameMode gameMode)
    {
        gameMode.WinStreak++;
        UpdateWinStreak(text, gameMode);
    }

    public void UpdateWinStreak(TextMeshPro text, CasinoGameMode gameMode)
    {
        text.text = "STREAK: " + gameMode.WinStreak.ToString();
    }

    public void ResetWinStreak(TextMeshPro text, CasinoGameMode gameMode)
    {
        gameMode.WinStreak = 0;
        UpdateWinStreak(text, gameMode);
    }

    public void UpdateCurrentWallet(float currentValue, float prevValue, float winAmount, float playFee)
    {
        currentWalletText.text = "Wallet: " + currentValue.ToString();
        // A non-negative winAmount shows a gain; a negative one shows the play fee as the loss
        // rather than winAmount itself, so a fee of 10 shows "(-10)".
        if (winAmount >= 0)
        {
            lastTransactionText.text = "Previous: " + prevValue.ToString() + " (+" + winAmount.ToString() + ")";
            lastTransactionText.enabled = true;
        }else
        {
            lastTransactionText.text = "Previous: " + prevValue.ToString() + " (-" + playFee.ToString() + ")";
            lastTransactionText.enabled = true;
        }
        // Saves the currentWallet field, not currentValue, so callers must update the field first.
        SaveWallet();
    }

    void SaveWallet()
    {
        PlayerPrefs.SetFloat("CasinoWalletCurrentBalance", currentWallet);
    }

    void LoadWallet()
    {
        // GetFloat returns 0 when the key has never been saved, so a first run and any zero or
        // negative saved balance both start at 1000.
        currentWallet = PlayerPrefs.GetFloat("CasinoWalletCurrentBalance");
        if (currentWallet <= 0)
        {
            currentWallet = 1000;
        }
        UpdateCurrentWallet(currentWallet, prevWallet, winAmount, 0);
    }
}
