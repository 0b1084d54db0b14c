/*
 * Handles animation events from one player model's swing. SwingStart moves the held club to its
 * swing pose after one second. BallHit fails the shot if no upward swipe was registered; otherwise
 * it raises onAnimHitBall for subscribers such as AnimationEventMarshaller and CameraFollow.
 * SwingFinished clears both shot animation flags and returns the club and the model to their idle
 * poses. The club transform is always read through GameController's ClubManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AnimationControlBallHit : MonoBehaviour 
{

    /// <summary>
    /// Raised only from BallHit, and only when the swipe manager reports a swipe up.
    /// </summary>
    public UnityEngine.Events.UnityEvent onAnimHitBall = new UnityEngine.Events.UnityEvent();

    [SerializeField] private GameController gameController;
    [SerializeField] private Animator myAnimator;

    // Default Settings
    private Vector3 startPosition = new Vector3(-0.92f, -0.0275f, 0);
    /// <summary>
    /// Local pose that COResetTransform restores on this model, together with startPosition.
    /// </summary>
    private Vector3 startRotation = new Vector3(0, 90, 0);

    [SerializeField] private Vector3 idleClubPos;
    [SerializeField] private Vector3 idleClubRot;
    [SerializeField] private Vector3 swingClubPos;
    [SerializeField] private Vector3 swingClubRot;

    private Transform clubPos;

    /// <summary>
    /// Runs in the editor whenever the component changes, so the Animator on this GameObject is
    /// always assigned.
    /// </summary>
    void OnValidate () 
    {
        myAnimator = GetComponent<Animator> ();
    }

    void Start ()
    {
        // The methods below read ActiveClubInHandTransform again on every call, so a hand chosen
        // after Start is still used.
        clubPos = gameController.GetClubManager().ActiveClubInHandTransform;
        
        // Puts the club and the model into their idle pose 0.1 s after start.
        Invoke("SwingFinished", 0.1f);
    }

    public void SwingStart()
    {
        StartCoroutine(COSwingStart());
    }

    IEnumerator COSwingStart()
    {
        yield return new WaitForSeconds(1f);
        gameController.GetClubManager().ActiveClubInHandTransform.localPosition = swingClubPos;
        gameController.GetClubManager().ActiveClubInHandTransform.localEulerAngles = swingClubRot;

    }

    public void BallHit()
    {
        // If the animation reaches contact before a swipe up, the shot counts as failed, the swing
        // ends at once and no hit event is raised.
        if(!gameController.GetSwingManager().hasSwipedUp)
        {
            gameController.GetSwingManager().FailShot();
            SwingFinished();
        }
        else
        {
            onAnimHitBall?.Invoke();
        }
    }

    IEnumerator BallHitCO()
    {
        SwingFinished();

        yield return new WaitForSeconds(1f);

        gameController.GetSwingManager().FailShot();
    }

    public void SwingFinished()
    {
        Debug.Log("AnimationControlBallHit:: Swing Animation Finished");

        myAnimator.SetBool("StartDriverShotAnim", false);
        myAnimator.SetBool("StartIronShotAnim", false);
        ResetTransform();
    }

    public void ResetTransform()
    {
        gameController.GetClubManager().ActiveClubInHandTransform.localPosition = idleClubPos;
        gameController.GetClubManager().ActiveClubInHandTransform.localEulerAngles = idleClubRot;
        StartCoroutine(COResetTransform());
    }

    IEnumerator COResetTransform()
    {
        // The animator is off for one frame while the start position and rotation are written, so
        // the reset pose is set while the animator is not driving the transform.
        myAnimator.enabled = false;
        yield return null;
        this.transform.localPosition = startPosition;
        this.transform.localEulerAngles = startRotation;
        myAnimator.enabled = true;
    }
}
