/*
 * Raises or lowers the cue's vertical angle depending on whether its trigger collider touches a
 * ball, the table or the cloth. The trigger callbacks set IsTouchingBall. FixedUpdate then steps
 * cameraRotationZ on the shot controller and applies it to the current player's cueVertical
 * transform. All of this runs only offline or while this client has control online.
 */
using BallPool;
using UnityEngine;

public class cueCheck : MonoBehaviour {
    [SerializeField]
    private ShotController CurrentCueController;
    [SerializeField]
    public bool IsTouchingBall, iSradius, inShot;
    [SerializeField]
    private Collider Col;
    [SerializeField]
    private float MaxVerticalRotation = 50;

    void Start() {
        
        // Takes the shot controller from the game UI.
        CurrentCueController = GameUIController.instance.gameManager.shotController;
    }


    private void OnDisable() {
        // Turning the collider off and clearing the flag keeps a contact from before disabling
        // from lifting the cue once it is enabled again.
        Col.enabled = false;
        IsTouchingBall = false;
    }
    private void OnEnable() {
        Col.enabled = true;
    }
    public void resetCheck() {
    }

    public void Hidecue() {
    }


    private void FixedUpdate() {
        if(ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork || ModeSelector.MatchType != MatchTypeSelected.online) {
            if(CurrentCueController != null) {
                if(IsTouchingBall) {
                    if(CurrentCueController.IsResetingCue) {
                        CurrentCueController.IsResetingCue = false;
                    }
                    // Step size is the rotate speed clamped to 15..60, times the physics step,
                    // halved. At a speed of 30 and a fixedDeltaTime of 0.02, that is 0.3 degrees
                    // per step.
                    CurrentCueController.moveCueSpeed = Mathf.Clamp(Mathf.Abs(CurrentCueController.CurrentRotateSpeed), 15, 60) * Time.fixedDeltaTime / 2.0f;
                    CurrentCueController.cameraRotationZ += CurrentCueController.moveCueSpeed;
                    // Elevation is held between minVertical and 60.
                    CurrentCueController.cameraRotationZ = Mathf.Clamp(CurrentCueController.cameraRotationZ, CurrentCueController.minVertical, 60);
                    CurrentCueController.CurrentPlayerController.cueVertical.localRotation = Quaternion.Euler(CurrentCueController.cameraRotationZ, 0, 0);

                    if(CurrentCueController.CurrentPlayerController.cueVertical.localRotation.x > MaxVerticalRotation) {
                        IsTouchingBall = false;
                    }
                }
                else if(!IsTouchingBall && CurrentCueController.cameraRotationZ > 5 && !CurrentCueController.TakingShot) {
                    CurrentCueController.moveCueSpeed = Mathf.Clamp(Mathf.Abs(CurrentCueController.CurrentRotateSpeed), 15, 60) * Time.fixedDeltaTime / 2.0f;
                    CurrentCueController.cameraRotationZ -= CurrentCueController.moveCueSpeed;
                    CurrentCueController.cameraRotationZ = Mathf.Clamp(CurrentCueController.cameraRotationZ, CurrentCueController.minVertical, 60);
                    CurrentCueController.CurrentPlayerController.cueVertical.localRotation = Quaternion.Euler(CurrentCueController.cameraRotationZ, 0, 0);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        // Only these three tags end contact.
        if(ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork || ModeSelector.MatchType != MatchTypeSelected.online) {
            if(other.CompareTag("Ball") || other.CompareTag("table") || other.CompareTag("cloth")) {
                IsTouchingBall = false;
            }
        }
    }
    private void OnTriggerStay(Collider other) {
        if(ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork || ModeSelector.MatchType != MatchTypeSelected.online) {
            if(other.CompareTag("Ball") || other.CompareTag("table") || other.CompareTag("cloth") && !IsTouchingBall) {
                IsTouchingBall = true;

            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        if(ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork || ModeSelector.MatchType != MatchTypeSelected.online) {
            if(other.CompareTag("Ball") || other.CompareTag("table") || other.CompareTag("cloth")) {
                IsTouchingBall = true;
            }
        }
    }
}
