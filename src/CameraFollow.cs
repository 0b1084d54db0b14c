/*
 * Moves the gameplay camera through a shot. Awake picks the male or female player's
 * AnimationControlBallHit, and while the camera is enabled its hit event starts a 0.75 s delay
 * before FollowNow is set. Update then eases the camera behind and above the ball, or toward
 * target when insideTarget is set. When ReturnCamera is set, it eases toward CamReturnPos until X
 * and Z match to one decimal, then re-enables swiping, shows a prompt and resets. ResetOffset
 * restores the start pose and clears all three flags; ResetFlybySets ends a par-3 fly-by.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CameraFollow : MonoBehaviour 
{
    private GameController gameController;

    public Transform target;
    public Transform golfBall;
    [SerializeField] private AnimationControlBallHit AnimationBallHit;

    public Vector3 startPos;
    public Vector3 startRot;
    public Transform cameraReturnTrans;
    [HideInInspector] public bool FollowNow;
    [HideInInspector] public bool insideTarget;
    
    [HideInInspector] public bool ReturnCamera { get; set; }

    // Customisation
    public float ballFollowSpeed;

    private AvatarManager avatarManager;

    private void Awake() 
    {
        // Fixed 40-degree field of view, set before any following starts.
        GetComponent<Camera>().fieldOfView = 40f;

        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();
        try
        {
            // A gender that is neither value leaves the serialized reference in place.
            if (avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
            {
                AnimationBallHit = GameObject.Find("Player (male)").GetComponent<AnimationControlBallHit>();
            }
            else if (avatarManager.CurrentAvatarData["gender"].ToString() == "Female")
            {
                AnimationBallHit = GameObject.Find("Player (female)").GetComponent<AnimationControlBallHit>();
            }
        }
        catch (System.Exception)
        {
            AnimationBallHit = GameObject.Find("Player (male)").GetComponent<AnimationControlBallHit>();
        }
    }

    private void OnEnable()
    {
        // Depends on Awake having found AnimationBallHit, since Awake runs before OnEnable. A null
        // here throws before Start's error check can report it.
        AnimationBallHit.onAnimHitBall.AddListener(OnAnimHitBall);
    }
    
    private void OnDisable()
    {
        AnimationBallHit.onAnimHitBall.RemoveListener(OnAnimHitBall);
    }

    // Use this for initialization
    void Start () 
    {
        if(AnimationBallHit == null)
        {
            Debug.LogError("Animation Ball Hit not assigned, the component needs to be set to the player animator gameobject");
        }

        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();

        cameraReturnTrans = transform.parent.Find("CamReturnPos");
        // -1 sets every bit, so the camera renders all layers.
        GetComponent<Camera>().cullingMask = (-1);

        // Setting up all the values for the camera.
        startPos = transform.localPosition;
        // Captured in local space, so later resets go back to this pose relative to the parent.
        startRot = transform.localEulerAngles;

        // Customisation
        if (ballFollowSpeed == 0)
        {
            // A speed of zero from the inspector counts as unset and becomes 10.
            ballFollowSpeed = 10f;
        }

        ResetOffset();
    }
	
	// This is to manually reset the camera, even though we reset it manually although depending
	// on which mode we are using. To reset to start, we simply set our position to the original
	// start position and use the same for rotation.
	public void ResetOffset () 
    {
        target = golfBall;
        transform.localPosition = startPos;
        transform.localEulerAngles = startRot;
        insideTarget = false;
        FollowNow = false;
        ReturnCamera = false;
    }

    public void SetOffset()
    {
        transform.localEulerAngles = startRot;
        transform.localPosition = startPos;
    }

    void Update()
    {
        if (target && FollowNow)
        {
            if (!insideTarget)
            {
                // The goal point is 7.5 units back along the camera's forward and 1 unit up from
                // the target. Each frame covers deltaTime × speed of the remaining gap; at 60 fps
                // and speed 10 that is about a sixth.
                transform.position = Vector3.Lerp(transform.position, target.position + -transform.forward * 7.5f + new Vector3(0, 1, 0), Time.deltaTime * ballFollowSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(golfBall.position - transform.position), Time.deltaTime);
            }
            else
            {
                // Much slower approach. At 60 fps, about 0.7% of the gap is covered each frame.
                transform.position = Vector3.Lerp( transform.position, target.position, Time.deltaTime / 2.5f); // Keep Time.deltaTime at 2.5
                transform.rotation = Quaternion.Lerp( transform.rotation, target.rotation, Time.deltaTime / 1.75f);
            }
        }

        if (ReturnCamera)
        {
            transform.position = Vector3.Lerp(transform.position, cameraReturnTrans.position, Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, cameraReturnTrans.rotation, Time.deltaTime * 2f); //Keep Time.deltaTime at 2f to increase speed, changes ball return

            // Positions are compared as strings rounded to one decimal; for example, 12.26 and
            // 12.34 both give "12.3". Y is not checked.
            if (transform.position.x.ToString("F1") == cameraReturnTrans.position.x.ToString("F1"))
            {
                if (transform.position.z.ToString("F1") == cameraReturnTrans.position.z.ToString("F1"))
                {
                    Debug.LogError("Return Camera Ended! :)");
                    gameController.GetSwingManager().swipeReady = true;
                    gameController.GetPopupFailShotMessage().DisplayPopupFailShot("Take the shot!");
                    // ResetOffset clears ReturnCamera, so this block runs once per return.
                    ResetOffset();
                } 
            }
        }
    }

    public void ResetFlybySets()
    {
        // Does nothing unless a fly-by is in progress.
        if (!gameController.GetPar3Manager().flyByInProgress) return;

        gameController.GetCameraAnimator().enabled = false;

        // UIManager - Show Main gameplay UI while calling Fly-by  
        gameController.GetUIManager().mainUI.SetActive(true);
        // Input is re-enabled 0.5 s later, while the fly-by flag, the camera reset and
        // Par3Manager.Init happen at once.
        StartCoroutine(DelayedInputReset());
        gameController.GetPar3Manager().flyByInProgress = false;
        ResetOffset();
        gameController.GetPar3Manager().Init();
    }

    IEnumerator DelayedInputReset()
    {
        yield return new WaitForSeconds(.5f);
        gameController.GetSwingManager().swipeReady = true;
        gameController.GetThreeClickManager().canClick = true;
    }

    void OnAnimHitBall()
    {
        StartCoroutine(FollowDelay());
    }

    IEnumerator FollowDelay()
    {
        yield return new WaitForSeconds(0.75f);
        FollowNow = true;
        yield return true;
    }

}
