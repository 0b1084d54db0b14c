/*
 * Moves a trail-drawing cursor object to the point under the mouse while the left button is held.
 * This happens only when the swing manager reports a swipe is ready and the three-click manager's
 * click number is zero. When either condition fails, a one-second coroutine clears and hides the
 * trail. The invoking flag stops that coroutine from being restarted every frame, and a fresh
 * press cancels it.
 */
using System.Collections;
using UnityEngine;

public class CursorBehaviour : MonoBehaviour
{
    private GameController gameController;
    void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();

        // The trail starts hidden and is enabled only while the button is held in the ready state.
        gameObject.GetComponent<TrailRenderer>().enabled = false;
    }

    /// <summary>
    /// True while DisableTrailInvoke is pending; it is cleared by the coroutine itself or by a new
    /// press.
    /// </summary>
    bool invoking = false;
    void Update()
    {
        if (!gameController.GetSwingManager().swipeReady || gameController.GetThreeClickManager().clickNumber != 0)
        {
            if (invoking == true)
            {
                return;
            }

            StartCoroutine(DisableTrailInvoke());
            invoking = true;
        }
        else
        {
            if (Input.GetMouseButton(0))
            {
                gameObject.GetComponent<TrailRenderer>().enabled = true;
                // The plane faces back toward the camera and passes through the cursor's current
                // position, so the cursor moves sideways and up or down without changing its
                // depth.
                Plane objPlane = new Plane(Camera.main.transform.forward * -1, new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z));
                Ray mRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.y));

                float rayDistance;
                // Raycast returns false when the ray is parallel to the plane or points away from
                // it; the cursor then stays where it is.
                if (objPlane.Raycast(mRay, out rayDistance))
                    this.transform.position = mRay.GetPoint(rayDistance);
            }

            if (Input.GetMouseButtonDown(0))
            {
                // Clearing on the press keeps a new stroke from joining the trail left by the
                // previous one.
                gameObject.GetComponent<TrailRenderer>().Clear();
                if (invoking == true)
                {
                    // Cancels the pending hide so a swipe started within the second is not hidden
                    // partway through.
                    StopAllCoroutines();
                    invoking = false;
                }
            }
        }
    }

    IEnumerator DisableTrailInvoke()
    {
        yield return new WaitForSeconds(1f);
        gameObject.GetComponent<TrailRenderer>().Clear();
        gameObject.GetComponent<TrailRenderer>().enabled = false;
        invoking = false;
    }
}
