/*
 * Runs one golf shot from start to finish and owns the wind. When the swing animation reports a
 * hit, HitNewBall turns the active input's power and accuracy into a velocity and spin in
 * BallData, and LaunchBall applies them as an impulse and a torque. Every frame, Update keeps the
 * furthest distance and greatest height the ball has reached from ballStartPos. When MoveBall
 * raises its shot-end event, a delayed coroutine resets the scene, unless outOfBounds is set. Wind
 * is randomized once at Start, can be worn down toward zero and can be restored from the saved
 * value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.Collections.Generic;

public class ShotManager : MonoBehaviour
{
    [Header("Need Assigning on new scene")]
    public AnimationEventMarshaller AnimationHolderEventListener;

    private GameController gameController;
    public GameObject golfBall;
    public Transform ballStartPos;
    public Transform aimPoint;
    public Slider ShotPowerSlider;
    public float distance;
    public float lastDistance;
    public float elevation;
    public float lastElevation;
    public GameObject mainUI;
    /// <summary>
    /// Filled in Awake because Start and OnDestroy register and remove MoveBall listeners through
    /// it.
    /// </summary>
    [HideInInspector]public MoveBall theBallMover;
    private CursorBehaviour cursorBehaviour;
    [SerializeField]
    private float ShotEndDelay = 4f;

    public bool ballHit = false;
    /// <summary>
    /// While true, ShotEnd does nothing. HitNewBall clears it for each new shot.
    /// </summary>
    public bool outOfBounds = false;
    [HideInInspector]
    public bool shotEnded = false;

    [SerializeField]
    private GameObject windDirectionImage;
    [SerializeField]
    private TextMeshProUGUI windSpeedText;
    /// <summary>
    /// currentWind is the live wind that ReduceCurrentWind shrinks; savedWindSpeed keeps the rolled
    /// value so ResetWind can restore it.
    /// </summary>
    private Vector3 currentWind = new Vector3();
    /// <summary>
    /// Grows by 0.0001 on each ReduceCurrentWind call that leaves some wind, and is zeroed whenever
    /// wind is rolled or restored.
    /// </summary>
    private float windDepleteSpeed;
    private Vector3 savedWindSpeed;
    private bool isWindRight;

    /// <summary>
    /// Set to 1 at Start; callers count it down with DecreaseBallStandstillTime.
    /// </summary>
    private float ballStandstillTime;

    void Awake()
    {
        theBallMover = golfBall.GetComponent<MoveBall>();
        gameController = transform.parent.parent.GetComponent<GameController>();
        // Needs a scene object with exactly this name that carries a CursorBehaviour.
        cursorBehaviour = GameObject.Find("CursorSwipeBehaviour").GetComponent<CursorBehaviour>();
    }

    void Start()
    {
        theBallMover.onShotEnd.AddListener(ShotEnd);
        theBallMover.onBallBounce.AddListener(BallBounce);

        RandomizeAndSetWind();
        ResetBallStandstillTime(1f);
    }

    void Update()
    {
        // Called every frame so the running maxima are kept without callers having to poll.
        GetBallDistance();
        GetBallElevation();
    }

    public GameObject GetCurrentBall()
    {
        return golfBall;
    }

    void OnDestroy()
    {
        theBallMover.onShotEnd.RemoveListener(ShotEnd);
        theBallMover.onBallBounce.RemoveListener(BallBounce);
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled manager ignores swing
        // hits.
        AnimationHolderEventListener.onAnimHitBall.AddListener(OnAnimHitBall);
    }

    void OnDisable()
    {
        AnimationHolderEventListener.onAnimHitBall.RemoveListener(OnAnimHitBall);
    }

    private void OnAnimHitBall()
    {
        HitNewBall();
    }

    public void HitNewBall()
    {
        // The ball must be free and non-kinematic, or the impulses in LaunchBall have no effect.
        golfBall.GetComponent<Rigidbody>().freezeRotation = false;
        golfBall.GetComponent<Rigidbody>().isKinematic = false;

        // Pitches the ball back by the club loft, e.g. 30 gives an x angle of -30.
        golfBall.transform.localEulerAngles = new Vector3(-gameController.GetClubManager().currentClub.loft,
                                                          golfBall.transform.localEulerAngles.y,
                                                          golfBall.transform.localEulerAngles.z);

        BallData ballDat = golfBall.GetComponent<BallData>();
        float downAccuracy = 0;
        if (gameController.GetInputManager().currentInput == "Swipe")
        {
            downAccuracy = gameController.GetSwingManager().LeftRightAccDown;
            if (downAccuracy < 0)
            {
                downAccuracy = Mathf.Abs(downAccuracy);
            }
            // The deviation's size is taken from 1. For example, -0.2 becomes 0.2, which gives an
            // accuracy of 0.8.
            downAccuracy = 1f - downAccuracy;

            if (AccountProfile.instance != null)
            {

                int strength = AccountProfile.instance.Playeratrrib.strength;
                // Strength is capped at 75. With slider 100, accuracy 0.8 and strength 90, the
                // velocity is 100 × 0.8 × 1.75 = 140.
                if (strength > 75)
                    strength = 75;
                ballDat.BallVelocity = ShotPowerSlider.value * downAccuracy * (1f + (strength / 100f));
            }
            else
            {
                ballDat.BallVelocity = ShotPowerSlider.value * downAccuracy * 1f;
            }

            ballDat.SliceDrawVector.x = gameController.GetSwingManager().LeftRightAccUp; ;
        }
        else if (gameController.GetInputManager().currentInput == "Click")
        {
            downAccuracy = gameController.GetThreeClickManager().GetDownAccuracy();
            if (downAccuracy < 0)
            {
                downAccuracy = Mathf.Abs(downAccuracy);
            }
            downAccuracy = 1f - downAccuracy;

            if (AccountProfile.instance != null)
            {
                // Strength is used without a cap here. Strength 90 gives a factor of 1.9.
                ballDat.BallVelocity = gameController.GetThreeClickManager().powerValue * downAccuracy * (1f + (AccountProfile.instance.Playeratrrib.strength / 100f));
            }
            else
            {
                ballDat.BallVelocity = gameController.GetThreeClickManager().powerValue * downAccuracy * 1f;
            }

            float topAccuracy = gameController.GetThreeClickManager().GetTopAccuracy();
            ballDat.SliceDrawVector.x = topAccuracy;
        }

        // Hardset minimum BallVelocity at 30
        if (ballDat.BallVelocity < 30)
        {
            ballDat.BallVelocity = 30;
        }

        // SliceDrawVector.x holds side spin from the input; the y component comes from the
        // forward/backspin control.
        ballDat.SliceDrawVector.y = gameController.GetUIManager().forwardBackspinManager.GetForwardBackspinVal();

        gameController.GetUIManager().scoreboard.SetActive(false);
        ballDat.BackSpin = gameController.GetClubManager().currentClub.backSpin;
        ballDat.ApplySpin = true;
        outOfBounds = false;

        LaunchBall();

        gameController.GetUIManager().forwardBackspinManager.SetBallShot(true);

        GameplayAudioManager audioManager = gameController.GetGameplayAudioManager();
        if(gameController.GetClubManager().currentClub.clubHitSound)
        {
            audioManager.PlaySound(audioManager.clubAudioSource, gameController.GetClubManager().currentClub.clubHitSound, 0.5f);
        }

        if (!ModeSelector.IsArcadePar3Mode())
            gameController.GetUIManager().statsBallDistanceText.enabled = true;
        // The marker is hidden first, then moved under the cursor object. Both lookups search the
        // cursor's parent, so it must still be there at that point.
        cursorBehaviour.transform.parent.Find("Cursor Marker").GetComponent<SpriteRenderer>().enabled = false;
        cursorBehaviour.transform.parent.Find("Cursor Marker").parent = cursorBehaviour.transform;

        gameController.GetClubManager().aimLine.SetActive(false);

        if(ModeSelector.IsArcadePar3Mode())
        {
            gameController.GetPar3Manager().CurrentDistanceElevationUI.SetActive(false);
        }

        gameController.GetRoundManager().UpdateShotsTaken();
    }

    private void LaunchBall()
    {
        // record some stuff
        golfBall.GetComponent<MoveBall>().BallHasBeenHit = true;
        // Frame number of the hit, kept on MoveBall alongside the hit flag.
        golfBall.GetComponent<MoveBall>().hitFrame = Time.frameCount;
        golfBall.GetComponent<MoveBall>().onShotStart?.Invoke();
        // The velocity along the aim direction plus an upward term equal to the club loft, applied
        // as a single impulse.
        golfBall.GetComponent<MoveBall>().MyRigidBody.AddForce((aimPoint.forward * golfBall.GetComponent<BallData>().BallVelocity + new Vector3(0f, gameController.GetClubManager().currentClub.loft, 0f)), ForceMode.Impulse);

        // Force our ball to turn while it's moving
        Vector3 ballTorque = new Vector3(0, golfBall.GetComponent<BallData>().SliceDrawVector.x * 5000f, 0);
        // Yaw torque is the side-spin value × 5000, e.g. 0.1 gives 500 about the ball's local y
        // axis.
        golfBall.GetComponent<MoveBall>().MyRigidBody.AddRelativeTorque(ballTorque, ForceMode.Impulse);
        // indicate it's been hit
        ballHit = true;
    }

    public float GetBallDistance()
    {
        // Straight-line distance from the start; the field keeps only the largest value since the
        // last reset.
        float distTo = Vector3.Distance(ballStartPos.position, golfBall.transform.position);
        distance = Math.Max(distance, distTo);
        return distance;
    }

    public float GetBallElevation()
    {
        // Height above the start position. Because the field starts at 0 and only grows, it is
        // never negative.
        float elevationVal = golfBall.transform.position.y - ballStartPos.position.y;
        elevation = Math.Max(elevation, elevationVal);
        return elevation;
    }

    public void ResetDistanceAndElevation()
    {
        // Stores the finished shot's maxima in the last* fields before zeroing them for the next
        // shot.
        lastDistance = distance;
        distance = 0;
        lastElevation = elevation;
        elevation = 0;
    }

    private void ShotEnd()
    {
        // An out-of-bounds shot neither sets shotEnded nor schedules the reset.
        if (!outOfBounds)
        {
            Debug.Log("Shotmanager::ShotEnd() called");
            shotEnded = true;
            StartCoroutine(DelayAfterShotEnd());
        }
    }

    private void BallBounce()
    {
        Debug.Log("Ball bounced");
    }

    private IEnumerator DelayAfterShotEnd()
    {
        // if ball falls into cup, delay will be allow for a meter to reach max
        if(gameController.GetPar3Manager().gotAHoleInOne)
        {
            // The field is private and nothing here restores it, so later shots on this component
            // also wait 2 seconds in total.
            ShotEndDelay = 2f;
        }

        // With the default 4 seconds, this waits 2 seconds, records the par-3 distance, then waits
        // 2 more before resetting.
        yield return new WaitForSeconds(ShotEndDelay / 2);

        if(ModeSelector.IsArcadePar3Mode())
        {
            gameController.GetPar3Manager().prevDistance = gameController.GetPar3Manager().GetDistanceToHole();
            gameController.GetPar3Manager().UpdatePrevDistanceFlag(gameController.GetPar3Manager().prevDistance);
        }

        yield return new WaitForSeconds(ShotEndDelay / 2);
        Debug.Log("Shotmanager::DelayAfterShotEnd() called with " + ShotEndDelay + " second delay");
        gameController.ResetScene(false);
    }

    public Vector3 GetCurrentWind()
    {
        return currentWind;
    }

    public float GetWindDepleteSpeed()
    {
        return windDepleteSpeed;
    }

    public void IncreaseWindDepleteSpeed(float speed)
    {
        windDepleteSpeed += speed;
    }
    
    public void ResetWindDepleteSpeed()
    {
        windDepleteSpeed = 0.0f;
    }

    public void RandomizeAndSetWind()
    {
        // Each component is drawn from -9 to 9.
        float x = UnityEngine.Random.Range(-9f, 9f);
        float z = UnityEngine.Random.Range(-9f, 9f);

        // Redraws until both components are at least 1 in magnitude, so the wind is never
        // near-calm on an axis. Its speed therefore lies between about 1.4 and 12.7.
        if ((x > -1 && x < 1) || (z > -1 && z < 1))
        {
            RandomizeAndSetWind();
            return;
        }

        currentWind = new Vector3(x, 0, z);
        savedWindSpeed = currentWind;
        // Exactly 0 counts as right, but the redraw above rules that out.
        if(currentWind.x < 0)
        {
            isWindRight = false;
        }
        else
        {
            isWindRight = true;
        }
        SetWindUI();
        ResetWindDepleteSpeed();
    }

    public void ResetWind()
    {
        // Restores the rolled wind and clears the depletion counter. The UI is not updated here.
        currentWind = new Vector3(savedWindSpeed.x, 0f, savedWindSpeed.z);
        ResetWindDepleteSpeed();
    }

    public void ReduceCurrentWind(Vector3 windReduction)
    {
        // Moves each component toward zero without letting it cross. For example, x = 2.5 with
        // reduction 1 becomes 1.5, while x = -0.5 with reduction 1 stops at 0. The reduction
        // values are expected to be positive.
        if(currentWind.x > 0)
        {
            currentWind.x -= windReduction.x;
            if(currentWind.x < 0)
            {
                currentWind.x = 0;
            }
        }
        else if (currentWind.x < 0)
        {
            currentWind.x += windReduction.x;
            if (currentWind.x > 0)
            {
                currentWind.x = 0;
            }
        }

        if (currentWind.z > 0)
        {
            currentWind.z -= windReduction.z;
            if (currentWind.z < 0)
            {
                currentWind.z = 0;
            }
        }
        else if (currentWind.z < 0)
        {
            currentWind.z += windReduction.z;
            if (currentWind.z > 0)
            {
                currentWind.z = 0;
            }
        }

        // Once both axes reach zero, the method returns early and the depletion counter stops
        // growing.
        if (currentWind.x == 0 && currentWind.z == 0)
        {
            currentWind = Vector3.zero;
            return;
        }

        IncreaseWindDepleteSpeed(0.0001f);
    }

    private void SetWindUI()
    {
        // Angle measured from +z toward +x. For example, (3, 0, 3) gives 45°, and the arrow is
        // rotated by -45° about z.
        float angle = Mathf.Atan2(currentWind.x, currentWind.z) * Mathf.Rad2Deg;

        windDirectionImage.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, -angle);
        // Speed is the vector length rounded to a whole number, e.g. (3, 0, 4) shows "5 MPH".
        windSpeedText.text = currentWind.magnitude.ToString("F0") + " MPH";

        Debug.Log("Wind Angle: " + angle);
    }

    private string GetCompassDirection()
    {
        // Negative angles are wrapped to 0–360, e.g. (-3, 0, 3) gives -45, which becomes 315 and
        // maps to NW.
        float angle = Mathf.Atan2(currentWind.x, currentWind.z) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }

        string windDir = "";
        // Eight 45° sectors centred on each direction; north takes the range that wraps around 0°.
        if (angle >= 337.5f || angle < 22.5)
        {
            windDir = "N";
        }
        else if (angle >= 22.5 && angle < 67.5)
        {
            windDir = "NE";
        }
        else if (angle >= 67.5 && angle < 112.5)
        {
            windDir = "E";
        }
        else if (angle >= 112.5 && angle < 157.5)
        {
            windDir = "SE";
        }
        else if (angle >= 157.5 && angle < 202.5)
        {
            windDir = "S";
        }
        else if (angle >= 202.5 && angle < 247.5)
        {
            windDir = "SW";
        }
        else if (angle >= 247.5 && angle < 292.5)
        {
            windDir = "W";
        }
        else if (angle >= 292.5 && angle < 337.5)
        {
            windDir = "NW";
        }

        return windDir;
    }

    public float GetBallStandstillTime()
    {
        return ballStandstillTime;
    }

    public void DecreaseBallStandstillTime(float val)
    {
        // No lower bound; the value can go below zero.
        ballStandstillTime -= val;
    }

    public void ResetBallStandstillTime(float time)
    {
        ballStandstillTime = time;
    }
}
