/*
 * Turns this object every frame. With a golf ball assigned, it faces along the camera-to-ball
 * direction and sits half a unit above the ball; otherwise it faces directly away from the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaceCamera : MonoBehaviour
{

    public GameObject Camera;
    public GameObject golfBall;

    void Update()
    {

        if (golfBall != null)
        {
            transform.rotation = Quaternion.LookRotation(golfBall.transform.position - Camera.transform.position);
            transform.position = golfBall.transform.position + new Vector3(0.0f, 0.5f, 0.0f);
        }
        else
            transform.rotation = Quaternion.LookRotation(transform.position - Camera.transform.position);
    }
}
