/*
 * Moves the follow camera to a target's viewpoint when the ball settles into the target's trigger,
 * and back to the ball when it leaves. The ball's layer is switched to record that it is inside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class holeCollider : MonoBehaviour
{
    private GameController gameController;
    private Coroutine cameraOffsetDelay;
    
    
    void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
    }


    /// <summary>
    /// Only a ball that OnTriggerEnter moved to InTheHole counts as leaving. It returns to the Ball
    /// layer, any pending camera switch is cancelled, and the camera follows the ball again.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("InTheHole"))
        {
            Debug.Log("Ball entered target");
            other.gameObject.layer = LayerMask.NameToLayer("Ball");

            if (cameraOffsetDelay != null)
            {
                StopCoroutine(cameraOffsetDelay);
                cameraOffsetDelay = null;    
            }
            
            gameController.GetCameraFollow().target = gameController.GetMoveBall().transform;
            gameController.GetCameraFollow().insideTarget = false;
            if (ModeSelector.IsArcadePar3Mode())
            {
                gameController.transform.Find("BallDistanceCanvas").gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Moving the ball off the Ball layer stops repeated enters from running this again until
        // it exits. Outside Par 3, a one-second delayed camera switch starts unless one is already
        // pending. In Par 3, the ball distance canvas is hidden instead.
        if (other.gameObject.layer == LayerMask.NameToLayer("Ball"))
        {
            Debug.Log("Ball is inside target area");
            other.gameObject.layer = LayerMask.NameToLayer("InTheHole");
            if (cameraOffsetDelay == null && ModeSelector.IsArcadePar3Mode() == false)
            {
                cameraOffsetDelay = StartCoroutine(CameraOffsetDelay());
            }

            if (ModeSelector.IsArcadePar3Mode())
            {
                gameController.transform.Find("BallDistanceCanvas").gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// After one second, the camera targets the CameraPos sibling under this object's parent. The
    /// handle is then cleared so a later entry can start a new delay.
    /// </summary>
    IEnumerator CameraOffsetDelay()
    {
        yield return new WaitForSeconds(1);
        gameController.GetCameraFollow().target = this.transform.parent.Find("CameraPos");
        gameController.GetCameraFollow().insideTarget = true;
        cameraOffsetDelay = null;
    }
}
