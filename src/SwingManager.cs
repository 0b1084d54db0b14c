using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;

public class SwingManager : MonoBehaviour
{
    public Animator playerAnimator;
    public Slider powerMeterSlider;
    public TextMeshProUGUI shotPowerText;
    public Vector3 mouseStart = Vector3.zero, mouseEnd = Vector3.zero, mouseLast = Vector3.zero, mouseSwipeUp = Vector3.zero;
    public float OptimalSwipeTime = 0.02f;
    public float TimeThisSwipe;

    public GameObject ResultCanvas, accuracyUI;

    public float LeftRightAccUp = 0, LeftRightAccDown = 0, maxSwipeDeviation;
    public bool hasSwipedDown, hasSwipedUp;

    public UILineRenderer accuracyLineRenderer;
    public RectTransform guideLine;

    float prevY;
    public bool swipeUpPosSet, swipeReady, startedSwipeOutOfArea;
    public Coroutine powerAndUIRoutine;
    public bool isCharging;
    public bool powerOverloaded { get; set; }

    private GameController gameController;
    private CursorBehaviour cursorBehaviour;
    Vector2 screenResolution;
    [HideInInspector]
    public float powerChargeSpeed;
    public Image chargeSliderFill;
    float swipeDownDistance, finalSwipeDownDistance;
    bool justClicked;
    Coroutine justClickedRoutine;
    Coroutine cursorLineDisableRoutine;
    float originalCursorMarkerSize;
    [Header("Anti-Cheat Settings")]
    [SerializeField] private float maxHumanMouseSpeed = 100000f;
    //pixels per second unimaginable speed for a human
    [SerializeField] private float minHumanVariation = 0.0005f;
    //humans aren't 100% consistent
    [SerializeField] private int maxPerfectShots = 5; //too many perfect shots looks scripted
    [SerializeField] private float suspiciousAccuracyThreshold = 0.95f;
    List<Vector2> mouseTrajectory = new List<Vector2>();
    List<float> frameTimings = new List<float>();
    int consecutivePerfectShots = 0;
    bool shotRecordedSinceCheck = false;
    float lastFrameTime = 0;
    List<float> recentAccuracies = new List<float>();
    List<float> recentPowers = new List<float>();
    bool isActivelySwiping = false;
    float swipeStartTime = 0;

    void Start()
    {
        gameController = transform.parent.parent.GetComponent<GameController>();
        cursorBehaviour = GameObject.Find("CursorSwipeBehaviour").GetComponent<CursorBehaviour>();
        chargeSliderFill = powerMeterSlider.transform.Find("Fill Area").Find("Fill").GetComponent<Image>();
        screenResolution = GetResolution();
        originalCursorMarkerSize = cursorBehaviour.transform.Find("Cursor Marker").localScale.x;

        if (!ModeSelector.IsArcadePar3Mode())
        {
            swipeReady = true;
        }

        FailShot();

        gameController.GetPopupFailShotMessage().DisplayPopupFailShot("Swipe down to power your shot!");
    }

    void Update()
    {
        //When releasing mouse button
        if (GameModeSettings.instance.HubSettings.IsSwingCheatSystemEnabled && Input.GetMouseButtonUp(0))
        {
            // Each swipe is analysed on its own, so samples from the last swipe are dropped on
            // release.
            isActivelySwiping = false;
            //Reset trajectory for next swipe
            mouseTrajectory.Clear();
        }

        if (swipeReady)
        {
            // Move the swipe controls above everything if the mouse is over a UI element in that area
            // Often we'll want to linger a little while to make sure the timming of the hover is intentional
            if (gameController.GetUIManager().IsHoveringUI)
            {
                // -- Checks after it lingers for a bit
                if (cursorLineDisableRoutine == null)
                    cursorLineDisableRoutine = StartCoroutine(DelayedCursorLineDisable());
                // While the pointer is over UI, all swipe and anti-cheat input handling is skipped
                // for this frame.
                return;
            }

            //Run cheat detection during active swiping
            if (GameModeSettings.instance.HubSettings.IsSwingCheatSystemEnabled && Input.GetMouseButton(0))
            {
                Debug.Log("Recording input data for anti-cheat");
                RecordInputData();

                if (DetectSuspiciousInput())
                {
                    //Cheat detected - abort the current swing
                    return;
                }
            }



            // ---- Code under here only runs when the controls are fully visible/interactable
            HandleSwipeInput();
        }
    }

    private void OnDisable()
    {
        cursorLineDisableRoutine = null;
    }

    private void HandleSwipeInput()
    {
        if (Input.GetMouseButtonUp(0))
        {
            mouseEnd = Input.mousePosition;

            if (hasSwipedDown)
            {
                var ratio = powerMeterSlider.value;
                var neededRatio = (powerMeterSlider.maxValue / 2);
            }

            // Releasing after charging more than 10% of the meter without striking means the
            // upswing never happened, so the player gets a reminder before the reset.
            if (swipeDownDistance > powerMeterSlider.maxValue * 0.1f)
            {
                gameController.GetPopupFailShotMessage().DisplayPopupFailShot("Remember to swipe up!");
            }

            // Any release that reaches here resets power, anchors and the accuracy line; a
            // successful strike has already cleared swipeReady, so it never gets this far.
            FailShot();
            cursorBehaviour.GetComponent<TrailRenderer>().enabled = true;
            cursorBehaviour.gameObject.SetActive(true);
            HideCursorMarker();

            hasSwipedDown = false;
            hasSwipedUp = false;
        }

        if (Input.GetMouseButtonDown(0))
        {
            //Mark start of active swiping for velocity tracking
            isActivelySwiping = true;
            swipeStartTime = Time.time;
            mouseStart = Input.mousePosition;
            cursorBehaviour.gameObject.SetActive(true);
            startedSwipeOutOfArea = false;
            StartCoroutine(DeactivateCursorMarker());
            TimeThisSwipe = 0;
            justClicked = true;
        }
        else if (Input.GetMouseButton(0) && !startedSwipeOutOfArea)
        {
            mouseLast = Input.mousePosition;

            if (GetCurrentDirection() == "DOWN" || GetCurrentDirection() == "DOWNLEFT" || GetCurrentDirection() == "DOWNRIGHT")
            {
                swipeDownDistance = mouseStart.y - mouseLast.y;

                // A 50-pixel dead zone keeps small wobbles after a click from starting the address
                // animation and charge.
                if (swipeDownDistance > 50)
                {
                    playerAnimator.SetBool("StartDriverShotAnim", true); // Set the bool for adress start

                    hasSwipedDown = true;

                    isCharging = true;
                    // The backswing anchor follows the lowest point reached while the cursor is
                    // still moving down, or is taken on the first charge when its y is still 0.
                    if ((!swipeUpPosSet) && Input.mousePosition.y < mouseSwipeUp.y || mouseSwipeUp.y == 0)
                    {
                        //This change prevents simply doing a straight up swipe as the "backswing"
                        //So essentially the only way to gain power and accuracy is by swiping down slightly previous to swiping up
                        mouseSwipeUp = Input.mousePosition;
                        SetSwipeAccuracy(true);
                    }
                }
            }

            if (hasSwipedDown && powerMeterSlider.value > 0)
            {
                if (GetCurrentDirection() == "UP" || GetCurrentDirection() == "UPLEFT" || GetCurrentDirection() == "UPRIGHT" || GetCurrentDirection() == "LEFT" || GetCurrentDirection() == "RIGHT")
                {
                    // An upswing that took longer than OptimalSwipeTime seconds is rejected before
                    // any accuracy is computed.
                    if (TimeThisSwipe > OptimalSwipeTime)
                    {
                        gameController.GetPopupFailShotMessage().DisplayPopupFailShot("You need to swipe up faster!");
                        FailShot();
                        return;
                    }

                    // The strike needs at least a quarter of the meter; below that the whole swing
                    // is reset.
                    if (powerMeterSlider.value < powerMeterSlider.maxValue * 0.25f)
                    {
                        gameController.GetPopupFailShotMessage().DisplayPopupFailShot("Swipe down further for more power.");
                        FailShot();
                        return;
                    }

                    // Shot statistics are taken before SetSwipeAccuracy runs, so they use whatever
                    // LeftRightAccUp held from the previous calculation.
                    if (GameModeSettings.instance.HubSettings.IsSwingCheatSystemEnabled)
                    {
                        RecordShotCompletion();
                    }

                    SetSwipeAccuracy();
                    UpdateAccuracyUI();
                    CheckFullDeviationAgainstGuideLine();
                    playerAnimator.speed = 1.0f;
                    isCharging = false;
                    ResultCanvas.SetActive(false);
                    swipeDownDistance = 0;
                    finalSwipeDownDistance = 0;
                    // Clearing swipeReady stops Update from reading further input until something
                    // outside this method sets it again.
                    swipeReady = false;
                    hasSwipedDown = false;
                    hasSwipedUp = true;
                    justClicked = false;
                    justClickedRoutine = null;
                }

                // Tracks frame-to-frame vertical direction: set on the first upward frame, cleared
                // on any downward one, so the anchor above stops following once the upswing
                // begins.
                if (Input.mousePosition.y > prevY && !swipeUpPosSet)
                {
                    swipeUpPosSet = true;
                }
                else if (Input.mousePosition.y < prevY)
                {
                    swipeUpPosSet = false;
                }
                prevY = Input.mousePosition.y;
            }
        }

        if (isCharging)
        {
            AlterCursorMarkerSize();
            // Once the meter is ahead of the current swipe distance the player is moving back up:
            // the meter is pinned to the deepest distance reached and the upswing time runs.
            // Before that the meter fills at 1.4 times powerChargeSpeed per second and keeps
            // copying the distance.
            if (powerMeterSlider.value > swipeDownDistance)
            {
                // TimeThisSwipe only grows while the meter exceeds the swipe distance, so it
                // measures the upswing alone and is what OptimalSwipeTime is compared against.
                TimeThisSwipe += Time.deltaTime;
                powerMeterSlider.value = finalSwipeDownDistance;
            }
            else
            {
                finalSwipeDownDistance = swipeDownDistance;
                powerMeterSlider.value += Time.deltaTime * powerChargeSpeed * 1.4f;
                var val = powerMeterSlider.value / powerMeterSlider.maxValue;
                // The meter may run past maxValue, so only the displayed percentage is capped at
                // 100%.
                if (val > 1)
                {
                    val = 1;
                }

                shotPowerText.text = (val * 100).ToString("F0") + "%";
            }
        }
    }

    // Disable the visual line that draws when swinging the cursor
    private IEnumerator DelayedCursorLineDisable()
    {
        yield return new WaitForSeconds(2);
        cursorLineDisableRoutine = null;
        if (!gameController.GetUIManager().IsHoveringUI)
            yield break;
        startedSwipeOutOfArea = true;
        cursorBehaviour.GetComponent<TrailRenderer>().Clear();
        cursorBehaviour.GetComponent<TrailRenderer>().enabled = false;
    }

    void AlterCursorMarkerSize()
    {
        //Need to alter cursor marker here depending on how far the mouse is swiped down
        //Handles the varying size of the track now that the cursor's logo tracker is fixed to the edge of the parent for the swipe sizing
        var newSize = (originalCursorMarkerSize * powerMeterSlider.value) / 50;
        if (newSize < originalCursorMarkerSize)
            newSize = originalCursorMarkerSize;
        var marker = cursorBehaviour.transform.parent.Find("Cursor Marker");
        if (marker != null)
        {
            marker.localScale = new Vector3(newSize, newSize, newSize);
        }
    }

    public void ActivateCursorMarker()
    {
        var marker = cursorBehaviour.transform.parent.Find("Cursor Marker");
        if (marker != null)
        {
            marker.parent = cursorBehaviour.transform;
            marker.transform.localPosition = Vector3.zero;
            marker.localScale = new Vector3(originalCursorMarkerSize, originalCursorMarkerSize, originalCursorMarkerSize);
            HideCursorMarker();
        }
    }

    IEnumerator DeactivateCursorMarker()
    {
        Transform cursorMarker = cursorBehaviour.transform.Find("Cursor Marker");

        if (cursorMarker != null)
        {
            cursorMarker.GetComponent<SpriteRenderer>().enabled = true;
            cursorMarker.localPosition = Vector3.zero;
            cursorMarker.localScale = new Vector3(originalCursorMarkerSize, originalCursorMarkerSize, originalCursorMarkerSize);
            // The marker is reset while still a child of the cursor, then after a short wait
            // reparented so it stays at the press point while the cursor moves on.
            yield return new WaitForSeconds(.001f);
            cursorMarker.parent = cursorBehaviour.transform.parent;
        }
    }

    void HideCursorMarker()
    {
        cursorBehaviour.transform.Find("Cursor Marker").GetComponent<SpriteRenderer>().enabled = false;
    }
    void ShowCursorMarker()
    {
        cursorBehaviour.transform.parent.Find("Cursor Marker").GetComponent<SpriteRenderer>().enabled = true;
        cursorBehaviour.transform.parent.Find("Cursor Marker").localScale = new Vector3(originalCursorMarkerSize, originalCursorMarkerSize, originalCursorMarkerSize);
    }

    IEnumerator JustClickedDelay()
    {
        yield return new WaitForSeconds(1);
        justClicked = false;
    }

    void HitShot()
    {
        isCharging = false;
        ResultCanvas.SetActive(false);

        gameController.GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartDriverShotAnim", true);
    }

    public void FailShot()
    {
        TimeThisSwipe = 0;
        gameController.GetShotManager().ShotPowerSlider.value = 0;
        shotPowerText.text = "0%";

        mouseStart = Vector2.zero;
        mouseSwipeUp = Vector2.zero;
        mouseLast = Vector2.zero;
        mouseEnd = Vector2.zero;
        swipeUpPosSet = false;
        isCharging = false;

        justClicked = false;
        justClickedRoutine = null;
        swipeDownDistance = 0;
        finalSwipeDownDistance = 0;
        hasSwipedUp = false;

        accuracyLineRenderer.Points[0].x = 0;
        accuracyLineRenderer.Points[1].x = 0;
        accuracyLineRenderer.SetAllDirty();
        ActivateCursorMarker();

        var color = new Color(1f, .5f, 0);
    }

    void CheckFullDeviationAgainstGuideLine()
    {
        bool perfect = false;
        // Only the part of the upswing line that lies outside the guide's half-width adds to the
        // error; inside it counts as perfect and the deviation is left unchanged.
        if (accuracyLineRenderer.Points[1].x >= guideLine.sizeDelta.x / 2 || accuracyLineRenderer.Points[1].x <= -guideLine.sizeDelta.x / 2)
        {
            // Half the guide width is taken off toward the centre on either side, so only the
            // excess beyond the guide counts.
            var originalSwipe_X = accuracyLineRenderer.Points[1].x - Mathf.Sign(accuracyLineRenderer.Points[1].x) * guideLine.sizeDelta.x / 2;
            LeftRightAccUp += (originalSwipe_X / 1000f);

            //Adds extra inaccuracy depending on your accuracy attribute: 0 is the most accurate (+0 swipe dev)
            float attribAccuracy = 0;
            if (AccountProfile.instance != null)
            {
                // Lower accuracy attribute means more added error; attribute 80 gives 20, which
                // adds 20/200 = 0.1 away from zero.
                attribAccuracy = 100 - AccountProfile.instance.Playeratrrib.Accuracy;
            }
            else
            {
                // With no profile the midpoint 50 is used, adding 0.25.
                attribAccuracy = 50;
            }

            // The attribute penalty is applied with the sign of the error, pushing it further out
            // rather than toward centre.
            if (LeftRightAccUp < 0)
            {
                LeftRightAccUp -= (attribAccuracy / 200);
            }
            else
            {
                LeftRightAccUp += (attribAccuracy / 200);
            }
            perfect = false;
        }
        else
        {
            perfect = true;
        }

        if (accuracyLineRenderer.Points[0].x >= guideLine.sizeDelta.x / 2 || accuracyLineRenderer.Points[0].x <= -guideLine.sizeDelta.x / 2)
        {
            LeftRightAccDown = 0;
        }
        else
        {
            if (perfect)
            {
                LeftRightAccDown = 0;
            }
        }
    }

    public void UpdateAccuracyUI()
    {
        //The * 100 and / 100 is so that the values work with line renderer
        accuracyLineRenderer.Points[1].x = LeftRightAccUp * 100;
        accuracyLineRenderer.Points[0].x = LeftRightAccDown * 100;

        var maxLineRender = Mathf.Abs(LeftRightAccUp * 100f);
        var maxLineRenderDown = Mathf.Abs(LeftRightAccDown * 100f);

        accuracyLineRenderer.enabled = true;
        accuracyLineRenderer.SetAllDirty();
    }

    void SetSwipeAccuracy(bool backSwing = false)
    {
        if (!backSwing)
        {
            // Drift is the horizontal offset between press and the latest held position, measured
            // when the upswing is accepted, not at release.
            LeftRightAccUp = mouseLast.x - mouseStart.x;
            if ((LeftRightAccUp) < -maxSwipeDeviation)
            {
                LeftRightAccUp = -maxSwipeDeviation;
            }
            else if (LeftRightAccUp > maxSwipeDeviation)
            {
                LeftRightAccUp = maxSwipeDeviation;
            }

            // Normalises the clamped drift to half of its share of maxSwipeDeviation, so
            // LeftRightAccUp always ends in -0.5..0.5. With maxSwipeDeviation 200 and a drift of
            // 100 pixels, 100*100/200 = 50, then 0.5, then 0.25.
            LeftRightAccUp = LeftRightAccUp * 100 / maxSwipeDeviation;
            LeftRightAccUp = LeftRightAccUp / 100;
            LeftRightAccUp = LeftRightAccUp / 2;
        }

        if (backSwing)
        {
            LeftRightAccDown = 0; // Set it to 0 so the line renderer doesnt draw anything when you aren't swiping up yet
        }
    }

    float GetCurrentAngle()
    {
        var dif = (mouseLast - mouseStart);
        return Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
    }

    float GetAngle()
    {
        var dif = (mouseEnd - mouseStart);
        return Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
    }

    string GetCurrentDirection()
    {
        bool up = false, down = false, left = false, right = false;
        var ang = GetCurrentAngle();

        if (ang >= 45 && ang <= 135) { up = true; }
        // Angle is measured from press to current position with 0 pointing screen-right, so these
        // two bands add the text "RIGHT"; 45..80 gives "UPRIGHT", 80..100 gives "UP", and 0 itself
        // gives "DOWNRIGHT".
        if (ang >= 0 && ang <= 80 || ang >= -80 && ang <= 0) { left = true; }
        // Bands around 180 degrees add the text "LEFT"; the flag names here do not match the text
        // they add.
        if (ang >= 100 && ang <= 180 || ang >= -180 && ang <= -100) { right = true; }
        // Every non-positive angle counts as down, including exactly 0 and -180, so a flat
        // sideways drag can still read as a downswing.
        if (ang >= -180 && ang <= 0) { down = true; }

        var direction = "";
        if (up) { direction += "UP"; }
        if (down) { direction += "DOWN"; }
        if (left) { direction += "RIGHT"; }
        if (right) { direction += "LEFT"; }

        return direction;
    }

    Vector2 GetResolution()
    {
        Vector2 res = Vector2.zero;
        // Screen.currentResolution is the display mode, not the game window size.
        res.x = Screen.currentResolution.width;
        res.y = Screen.currentResolution.height;

        return res;
    }

    float GetMinSwipeDistance()
    {
        float minDis = 0;

        // Minimum distance is 10% of the monitor height in each band, for example 108 for 1080;
        // heights above 4320 return 0.
        if (GetResolution().y <= 720)
        {
            minDis = 72;
        }
        else if (GetResolution().y <= 1080)
        {
            minDis = 108;
        }
        else if (GetResolution().y <= 1440)
        {
            minDis = 144;
        }
        else if (GetResolution().y <= 2160)
        {
            minDis = 216;
        }
        else if (GetResolution().y <= 4320)
        {
            minDis = 432;
        }

        return minDis;
    }

    #region Security

    void RecordInputData()
    {
        // Record mouse/touch position data
        Vector2 position = Input.mousePosition;

        // Timestamp of this sample
        float timestamp = Time.unscaledTime;

        // Store data for analysis
        mouseTrajectory.Add(position);
        // Keeps the last 100 positions; every check reads this rolling window.
        if (mouseTrajectory.Count > 100)
            mouseTrajectory.RemoveAt(0); // Keep history manageable


        // Record frame timing
        if (lastFrameTime > 0)
        {
            float frameDelta = timestamp - lastFrameTime;
            frameTimings.Add(frameDelta);
            if (frameTimings.Count > 50)
                frameTimings.RemoveAt(0);
        }
        lastFrameTime = timestamp;
    }

    bool DetectSuspiciousInput()
    {
        // Check for impossible mouse speeds
        if (CheckImpossibleMouseSpeed())
        {
            FlagSuspiciousActivity("Impossible mouse movement speed detected");
            return true;
        }

        // Check for too perfect trajectories
        if (CheckInhumanPrecision())
        {
            FlagSuspiciousActivity("Inhuman precision patterns detected (likely automated)");
            return true;
        }

        // Check for statistical anomalies over multiple shots
        if (CheckStatisticalAnomalies())
        {
            FlagSuspiciousActivity("Statistical anomaly in performance");
            return true;
        }

        return false;
    }

    // Ignore the speed check for the first 0.1 seconds of the swing
    bool CheckImpossibleMouseSpeed()
    {
        // Only check when actively swiping (mouse button is down)
        if (!isActivelySwiping)
            return false;

        // Skip check for the first 0.1 seconds of each swing
        if (Time.time - swipeStartTime < 0.1f)
            return false;

        // The first 0.1 seconds of a swipe and windows under 5 samples are ignored to avoid false
        // hits from the initial press.
        if (mouseTrajectory.Count < 5)
            return false; // Need sufficient data

        // Calculate velocity between last two frames
        Vector2 prevPos = mouseTrajectory[mouseTrajectory.Count - 2];
        Vector2 currentPos = mouseTrajectory[mouseTrajectory.Count - 1];
        // Pixels per second from the last two samples, using unscaled time so time scale changes
        // do not inflate speed.
        float speed = Vector2.Distance(prevPos, currentPos) / Time.unscaledDeltaTime;

        // Compare to threshold - set high enough to not affect normal users
        return speed > maxHumanMouseSpeed;
    }

    bool CheckInhumanPrecision()
    {
        if (mouseTrajectory.Count < 15)
            return false; // Need sufficient data

        // Check for perfect straight lines or curves (hallmarks of automation)
        List<float> directionChanges = new List<float>();
        for (int i = 1; i < mouseTrajectory.Count; i++)
        {
            float dist = Vector2.Distance(mouseTrajectory[i - 1], mouseTrajectory[i]);
            // Sub-pixel steps are ignored so a resting pointer does not count as uniform motion.
            if (dist > 1)
                directionChanges.Add(dist);
        }

        // If all moves are too consistent, it's likely automated (humans have natural variation)
        if (directionChanges.Count > 5)
        {
            float avgDistance = directionChanges.Average();
            // Flags movement where every step is within 0.1 pixel of an average step above 5
            // pixels.
            if (directionChanges.Max(d => Mathf.Abs(d - avgDistance)) < 0.1f &&
                avgDistance > 5) // Ignore tiny movements
            {
                return true;
            }
        }

        // 2. Check for impossible direction changes
        if (CheckImpossibleDirectionChanges())
            return true;
        // 3. Check for mid-air teleporting (impossible for real mouse movement)
        if (CheckForTeleporting())
            return true;

        return false;
    }

    // Check for impossible direction changes within a single frame
    // Humans can't instantly change movement direction
    bool CheckImpossibleDirectionChanges()
    {
        if (mouseTrajectory.Count < 8)
            return false;

        int suspiciousDirectionChanges = 0;

        for (int i = 2; i < mouseTrajectory.Count - 2; i++)
        {
            // Calculate vector angle between consecutive frames
            Vector2 dir1 = (mouseTrajectory[i] - mouseTrajectory[i - 1]).normalized;
            Vector2 dir2 = (mouseTrajectory[i + 1] - mouseTrajectory[i]).normalized;

            // Calculate angle between directions (in degrees)
            float angle = Vector2.Angle(dir1, dir2);

            // Check if angle is too sharp for the movement speed
            float distance = Vector2.Distance(mouseTrajectory[i - 1], mouseTrajectory[i + 1]);
            // Covers two frames but uses only the current frame delta, so it assumes equal frame
            // times.
            float speed = distance / (Time.unscaledDeltaTime * 2);

            // Higher speed movements can't make sharp turns in human control
            if (angle > 90 && speed > 1000)
            {
                suspiciousDirectionChanges++;
            }
        }

        // If multiple impossible direction changes were detected
        return suspiciousDirectionChanges > 2;
    }

    // Check for teleporting (mid-air position jumps)
    // This would be impossible for real mouse input
    bool CheckForTeleporting()
    {
        if (mouseTrajectory.Count < 5)
            return false;

        // Look for impossible position jumps (teleporting)
        for (int i = 1; i < mouseTrajectory.Count; i++)
        {
            float distance = Vector2.Distance(mouseTrajectory[i - 1], mouseTrajectory[i]);

            // If mouse/finger jumps too far between frames (using jumps of more than 1/4 of screen width)
            if (distance > Screen.width / 4f)
            {
                return true;
            }
        }

        return false;
    }

    bool CheckStatisticalAnomalies()
    {
        // If player has maintained perfect accuracy for multiple shots
        bool newShot = shotRecordedSinceCheck;
        shotRecordedSinceCheck = false;
        if (recentAccuracies.Count >= 5)
        {
            // Check for perfect shots
            if (recentAccuracies.Average() > suspiciousAccuracyThreshold)
            {
                // This runs every frame the button is held, but the counter rises once per
                // recorded shot while the average of the last 5 to 10 shots stays above the
                // threshold.
                if (newShot)
                    consecutivePerfectShots++;
                if (consecutivePerfectShots >= maxPerfectShots)
                {
                    return true;
                }
            }
            else
            {
                consecutivePerfectShots = 0;
            }
        }

        return false;
    }

    // Handle the case where we've detected cheating
    void FlagSuspiciousActivity(string reason)
    {
        // Log the suspicious activity (for debugging and record keeping)
        Debug.LogWarning("Anti-cheat triggered: " + reason);

        // Report to server (if connected)
        SendSuspiciousActivityReport(reason);

        // Replace the original shot with a "fake" one for the cheater
        StartCoroutine(HandleSuspiciousActivity());
    }

    // Triggers report to database so we may determine the time&place of suspicious/cheat activity (doesn't ban anyone from this alone)
    void SendSuspiciousActivityReport(string reason)
    {
        // Reads the profile directly; no report is sent when AccountProfile.instance is not set.
        if (AccountProfile.instance == null)
            return;
        CheatingResult result = new CheatingResult
        {
            PlayerID = AccountProfile.instance.UserData.userid,
            Reason = reason,
            ReportedAt = DateTime.UtcNow
        };

        StartCoroutine(DatabaseManager.instance.SaveResult("Cheating", null, null, null, null, result));
    }

    IEnumerator HandleSuspiciousActivity()
    {
        // Stops swing input at once so the remaining two-second message cannot be followed by
        // another shot.
        swipeReady = false;

        gameController.GetPopupFailShotMessage().DisplayPopupFailShot("Cheating detected. You lost the game.");

        yield return new WaitForSeconds(2);

        gameController.GetEndGamePanel().PlayerCheated = true;
        gameController.GetEndGamePanel().Show("");
    }

    void RecordShotCompletion()
    {
        // Record this shot's data for future statistical analysis
        float accuracy = 1.0f - Mathf.Abs(LeftRightAccUp); // Convert deviation to accuracy
        recentAccuracies.Add(accuracy);
        shotRecordedSinceCheck = true;
        if (recentAccuracies.Count > 10)
            recentAccuracies.RemoveAt(0);

        recentPowers.Add(powerMeterSlider.value);
        if (recentPowers.Count > 10)
            recentPowers.RemoveAt(0);

        Debug.Log($"Shot recorded - Accuracy: {accuracy:F2}, Power: {powerMeterSlider.value:F1}");
    }

    #endregion 
}
