/*
 * Gives a debug panel two ways to force a shot result. TakeShot reads a power value from a text
 * field, zeroes the accuracy values of whichever input scheme is active, and starts the driver
 * swing animation, so the normal launch path runs with a straight shot. HoleInOne moves the ball
 * straight onto the current hole and resets the scene one second later.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ShotDebugManager : MonoBehaviour
{
  private GameController gameController;

  [SerializeField]
  private TMP_InputField shotPowerInputField;

  [SerializeField]
  private GameObject debugUI;

  void Start()
  {
    // The GameController must sit on this object's grandparent; every later call goes through it.
    gameController = transform.parent.parent.GetComponent<GameController>();
    
    if(ModeSelector.IsArcadePar3Mode())
    {
      debugUI.transform.Find("HoleInOneButton").gameObject.SetActive(true);
    }
  }

  void Update()
  {

  }

  public void TakeShot()
  {
    Debug.LogError("Straight shot taken!");
    float power = 0;

    // An empty field leaves power at 0. Otherwise the text must parse as a float.
    if(shotPowerInputField.text != "")
    {
      power = float.Parse(shotPowerInputField.text);
    }

    // Any other input name skips the power and accuracy setup but still plays the animation.
    switch(gameController.GetInputManager().currentInput)
    {
      case "Swipe":
        gameController.GetSwingManager().LeftRightAccUp = 0.0f;
        gameController.GetSwingManager().LeftRightAccDown = 0.0f;
        gameController.GetShotManager().ShotPowerSlider.value = power;
        break;
      case "Click":
        gameController.GetThreeClickManager().topAccuracy = 0f;
        gameController.GetThreeClickManager().downAccuracy = 0f;
        gameController.GetThreeClickManager().powerValue = power;
        break;
    }

    // ShotManager listens for the hit-ball event on this same object, so the launch happens in its
    // HitNewBall.
    gameController.GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartDriverShotAnim", true);
  }

  public void HoleInOne()
  {
    StartCoroutine(HoleInOneCO());
  }

  public IEnumerator HoleInOneCO()
  {
    Debug.LogError("Hole In One cheated!");
    gameController.GetShotManager().ballHit = true;
    gameController.GetCameraFollow().FollowNow = true;
    // The rigidbody is made non-kinematic before the ball is placed on the cup, so physics takes
    // over from that spot.
    gameController.GetMoveBall().GetComponent<Rigidbody>().isKinematic = false;
    gameController.GetMoveBall().transform.position = gameController.GetPar3Manager().currentHole.transform.position;

    yield return new WaitForSeconds(1f);

    gameController.ResetScene(false);
  }
}
