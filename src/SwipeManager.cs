/*
 * Turns a held mouse drag into a golf swing. Pressing sets a start point, and dragging down past a
 * distance based on screen height starts the power meter charging and records the backswing's
 * sideways drift. Moving back above the start point fires the shot. Update drives all of this each
 * frame, gated by swipeReady, which a fired shot clears; after a downswing, the shot fails if the
 * meter is under half full at release or at the upswing. Before firing, drift is scaled into
 * LeftRightAccDown and LeftRightAccUp, drawn on the accuracy line, then pushed further out by
 * guide line overshoot and player accuracy.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SwipeManager : MonoBehaviour
{
    private GameController gameController;

    public Slider powerMeterSlider;
    public TextMeshProUGUI shotPowerText;
    /// <summary>
    /// Found in Awake under the slider's "Fill Area/Fill" child; turns red once power passes 100%
    /// and is left orange by FailShot.
    /// </summary>
    public Image chargeSliderFill { get; private set; }
    /// <summary>
    /// Set true once displayed power exceeds 100%; nothing in this class sets it back to false.
    /// </summary>
    public bool powerOverloaded { get; set; } = false;
    /// <summary>
    /// Seconds summed only on downward frames that pass the distance check; reset on each press and
    /// by FailShot.
    /// </summary>
    public float TimeThisSwipe = 0f;
    public GameObject ResultCanvas;

    public GameObject accuracyUI;
    public float LeftRightAccUp = 0f;
    public float LeftRightAccDown = 0f;
    /// <summary>
    /// Pixel limit for sideways drift; must be positive, since SetSwipeAccuracy divides by it.
    /// </summary>
    public float maxSwipeDeviation;
    /// <summary>
    /// Becomes true once the downswing passes the distance threshold; both the release check and
    /// the upswing check act only while it is set.
    /// </summary>
    bool hasSwipedDown;
    public UILineRenderer accuracyLineRenderer;
    public RectTransform guideLine;
    public TextMeshProUGUI downSwipeAccuracyText;
    public TextMeshProUGUI upSwipeAccuracyText;

    float prevY = 0f;
    /// <summary>
    /// mouseStart is taken at press, mouseLast on each held frame, mouseEnd at release, and
    /// mouseSwipeUp holds the backswing's lowest point, where a y of 0 means none is recorded yet.
    /// </summary>
    public Vector3 mouseStart = Vector3.zero, mouseEnd = Vector3.zero, mouseLast = Vector3.zero, mouseSwipeUp = Vector3.zero;
    /// <summary>
    /// True while the pointer last moved up; it lets downward frames skip the distance check and
    /// stops mouseSwipeUp from being replaced.
    /// </summary>
    public bool swipeUpPosSet = false;
    public float OptimalSwipeTime = 0.02f;
    [HideInInspector]
    public float powerChargeSpeed;

    /// <summary>
    /// Gates all swipe input in Update; Awake sets it except in arcade par 3 mode, and a fired shot
    /// clears it.
    /// </summary>
    public bool swipeReady;

    /// <summary>
    /// True when the press began over UI; held frames are then ignored until the next press.
    /// </summary>
    public bool startedSwipeOutOfArea;


    public Coroutine powerAndUIRoutine;

    private bool isCharging = false;
    CursorBehaviour cursorBehaviour;

    Vector2 screenResolution;

    void Awake()
    {
        // Relies on the hierarchy: GameController two levels up, a scene object named
        // "CursorSwipeBehaviour" and the slider's "Fill Area/Fill" child; if any is missing, Awake
        // throws.
        gameController = transform.parent.parent.GetComponent<GameController>();
        cursorBehaviour = GameObject.Find("CursorSwipeBehaviour").GetComponent<CursorBehaviour>();
        chargeSliderFill = powerMeterSlider.transform.Find("Fill Area").Find("Fill").GetComponent<Image>();
        // Cached here, but GetMinSwipeDistance reads the resolution afresh on each call.
        screenResolution = GetResolution();

        if (!ModeSelector.IsArcadePar3Mode())
            swipeReady = true;
    }

    private void Update()
    {
        if (swipeReady)
        {
            if (Input.GetMouseButtonUp(0))
            {
                mouseEnd = Input.mousePosition;
                if (hasSwipedDown)
                {
                    // Releasing after a downswing with the slider under half its max counts as a
                    // failed swing.
                    if (powerMeterSlider.value < powerMeterSlider.maxValue / 2)
                    {
                        FailShot();
                        gameController.GetPopupFailShotMessage().DisplayPopupFailShot();
                    }
                    else if (isCharging) //released the MB before swiping up!
                    {
                        // Released while still charging, so the upswing never happened: the shot
                        // fires anyway with no upswing drift and the downswing forced to 1.
                        // UpdateAccuracyUI places that at x = 100, outside any guide line up to
                        // 200 wide, so the full check always scores it as a miss; e.g. a 60-wide
                        // guide turns it into 0.7.
                        LeftRightAccUp = 0f;
                        LeftRightAccDown = 1f;
                        UpdateAccuracyUI();
                        CheckFullDeviationAgainstGuideLine();
                        gameController.GetPopupFailShotMessage().DisplayPopupFailShot("While holding the mouse button, Swipe Up after you Swipe Down...");
                        HitShot();
                        swipeReady = false;
                    }
                }
                // Every release restores and clears the cursor trail, so the next drag draws a
                // fresh one, and ends the downswing.
                cursorBehaviour.GetComponent<TrailRenderer>().enabled = true;
                cursorBehaviour.GetComponent<TrailRenderer>().Clear();
                cursorBehaviour.gameObject.SetActive(true);
                hasSwipedDown = false;
            }
            if (Input.GetMouseButtonDown(0))
            {
                // A press over UI hides the cursor and marks the drag as out of area; the return
                // also skips this frame's charging step.
                if (gameController.GetUIManager().IsHoveringUI)
                {
                    startedSwipeOutOfArea = true;
                    cursorBehaviour.GetComponent<TrailRenderer>().Clear();
                    cursorBehaviour.GetComponent<TrailRenderer>().enabled = false;
                    cursorBehaviour.gameObject.SetActive(false);
                    return;
                }
                else
                {
                    mouseStart = Input.mousePosition;
                    cursorBehaviour.gameObject.SetActive(true);

                    startedSwipeOutOfArea = false;
                    TimeThisSwipe = 0f;
                }
            }
            else if (Input.GetMouseButton(0) && !startedSwipeOutOfArea)
            {
                // Direction is the angle from mouseStart to here; with no movement Atan2 gives 0,
                // read as DOWNRIGHT, so the distance check below filters that case.
                mouseLast = Input.mousePosition;
                // These three labels cover every angle from -180 to 0 degrees, that is, any point
                // at or below the start height.
                if (GetCurrentDirection().Equals("DOWN") || GetCurrentDirection().Equals("DOWNLEFT") || GetCurrentDirection().Equals("DOWNRIGHT"))
                {
                    // Until the pointer is at least GetMinSwipeDistance below the start (108 px on
                    // a 1080-high screen), the frame is ignored. The return leaves Update, which
                    // also skips this frame's charging. The check is skipped while swipeUpPosSet
                    // is true.
                    if (mouseLast.y >= mouseStart.y - GetMinSwipeDistance() && !swipeUpPosSet)
                        return;
                    TimeThisSwipe += Time.deltaTime;

                    hasSwipedDown = true;
                    isCharging = true;

                    // Tracks the lowest backswing point: the first qualifying frame, or any new
                    // low while not moving up, replaces mouseSwipeUp and rescores LeftRightAccDown
                    // from mouseLast.
                    if ((!swipeUpPosSet && Input.mousePosition.y < mouseSwipeUp.y) ||
                            mouseSwipeUp.y == 0)
                    {
                        mouseSwipeUp = Input.mousePosition;
                        SetSwipeAccuracy(true);
                    }
                }

                if (hasSwipedDown)
                {
                    // These five labels cover every angle above 0 up to 180, so the swing fires as
                    // soon as the pointer rises above the start height, or sits level with it on
                    // the left.
                    if (GetCurrentDirection().Equals("UP") || GetCurrentDirection().Equals("UPLEFT") || GetCurrentDirection().Equals("UPRIGHT")
                        || GetCurrentDirection().Equals("LEFT") || GetCurrentDirection().Equals("RIGHT"))
                    {
                        // The same half-meter rule as on release.
                        if (powerMeterSlider.value < powerMeterSlider.maxValue / 2)
                        {
                            gameController.GetPopupFailShotMessage().DisplayPopupFailShot();
                            FailShot();
                            return;
                        }
                        // Order matters: SetSwipeAccuracy scores the upswing, UpdateAccuracyUI
                        // writes both values into the line's points, and only then can
                        // CheckFullDeviationAgainstGuideLine compare those points with the guide
                        // line.
                        SetSwipeAccuracy();
                        UpdateAccuracyUI();
                        CheckFullDeviationAgainstGuideLine();
                        HitShot();
                        swipeReady = false;
                        hasSwipedDown = false;
                    }

                    // prevY records vertical motion between frames; frames at equal height leave
                    // swipeUpPosSet unchanged.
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
        }

        // Charging runs outside the swipeReady gate and continues until HitShot or FailShot clears
        // isCharging.
        if (isCharging)
        {
            // The meter fills at 25 × powerChargeSpeed units per second; a speed of 2 adds 50 per
            // second.
            powerMeterSlider.value += Time.deltaTime * powerChargeSpeed * 25f;
            // Displayed power is the fill fraction plus 10%, capped at 110%: half full shows 60%,
            // and above 90% full the display exceeds 100%, which turns the fill red and sets
            // powerOverloaded.
            float power = (powerMeterSlider.value / powerMeterSlider.maxValue) + .1f;
            if (power > 1.10f)
                power = 1.10f;
            shotPowerText.text = (power * 100).ToString("F0") + "%";
            if (power > 1f)
            {
                chargeSliderFill.GetComponent<Image>().color = Color.red;
                powerOverloaded = true;
            }
        }
    }

    /// <summary>
    /// The threshold is one tenth of the height bracket the screen falls in: 720 or less gives 72,
    /// 900 gives 108 and 1440 gives 144. Above 4320 it returns 0, so any downward move counts.
    /// </summary>
    float GetMinSwipeDistance()
    {
        float minDistChoosen = 0f;
        if (GetResolution().y <= 720f)
            minDistChoosen = 72f;
        else if (GetResolution().y <= 1080f)
            minDistChoosen = 108f;
        else if (GetResolution().y <= 1440f)
            minDistChoosen = 144f;
        else if (GetResolution().y <= 2160f)
            minDistChoosen = 216f;
        else if (GetResolution().y <= 4320f)
            minDistChoosen = 432f;
        return minDistChoosen;
    }

    /// <summary>
    /// Reads Screen.currentResolution, the display's mode rather than the game window's size.
    /// </summary>
    Vector2 GetResolution()
    {
        Vector2 res = Vector2.zero;

        res.x = Screen.currentResolution.width;
        res.y = Screen.currentResolution.height;

        return res;
    }

    void SetSwipeAccuracy(bool backSwing=false)
    {
        // Up No Purple Edition
        if (!backSwing)
        {
            // Maps sideways drift into the range -0.5 to 0.5: the x offset from mouseStart
            // (positive to the right) is clamped to ±maxSwipeDeviation, divided by it (the ×100
            // and /100 cancel), then halved. With a max of 200, a drift of 50 gives 0.125 and -300
            // gives -0.5.
            LeftRightAccUp = mouseLast.x - mouseStart.x;
            if (LeftRightAccUp < -maxSwipeDeviation)
                LeftRightAccUp = -maxSwipeDeviation;
            else if (LeftRightAccUp > maxSwipeDeviation)
                LeftRightAccUp = maxSwipeDeviation;

            LeftRightAccUp = ((LeftRightAccUp * 100) / maxSwipeDeviation) / 100f;
            LeftRightAccUp /= 2f;
        }

        // Back Edition down
        if (backSwing)
        {
            // Same mapping for the backswing, taken at the lowest point, since mouseLast was set
            // on that frame.
            LeftRightAccDown = mouseLast.x - mouseStart.x;
            if (LeftRightAccDown < -maxSwipeDeviation)
                LeftRightAccDown = -maxSwipeDeviation;
            else if (LeftRightAccDown > maxSwipeDeviation)
                LeftRightAccDown = maxSwipeDeviation;

            LeftRightAccDown = ((LeftRightAccDown * 100) / maxSwipeDeviation) / 100f;
            LeftRightAccDown /= 2f;
        }
    }

    /// <summary>
    /// Check if the swing line exceeds the guidelines, 
    /// and turn red if true, else green for now...
    /// </summary>
    void CheckDeviationAgainstGuideLine(bool backSwing = false)
    {
        // Only colours change here; unlike CheckFullDeviationAgainstGuideLine, neither accuracy
        // field is adjusted.
        bool onTarget = false;
        float offset;
        Vector2 upPos;
        if (accuracyLineRenderer.Points[1].x >= guideLine.sizeDelta.x / 2 ||
                accuracyLineRenderer.Points[1].x <= -guideLine.sizeDelta.x / 2 && !backSwing)
        {
            upPos = accuracyLineRenderer.Points[1];
            offset = guideLine.sizeDelta.x / 2;
            onTarget = false;
            SetGuideLineColour(Color.red);
        }
        else if (!backSwing)
        {
            onTarget = true;
            SetGuideLineColour(Color.green);
        }

        if (accuracyLineRenderer.Points[0].x >= guideLine.sizeDelta.x / 2 ||
                accuracyLineRenderer.Points[0].x <= -guideLine.sizeDelta.x / 2 & backSwing)
        {
            Vector2 downPos = accuracyLineRenderer.Points[0];
            offset = guideLine.sizeDelta.x / 2;
            SetGuideLineColour(Color.red);
        }
        else if (onTarget && backSwing)
            SetGuideLineColour(Color.green);

        return;
    }

    void CheckFullDeviationAgainstGuideLine()
    {
        // Compares the points UpdateAccuracyUI set with the guide line's half-width and turns
        // overshoot into extra drift; both fields may change, but the line and texts keep their
        // earlier values.
        bool onTarget = false;
        float offset;
        Vector2 upPos;
        if (accuracyLineRenderer.Points[1].x >= guideLine.sizeDelta.x / 2 ||
                accuracyLineRenderer.Points[1].x <= -guideLine.sizeDelta.x / 2)
        {
            float distBehind;
            upPos = accuracyLineRenderer.Points[1];
            offset = guideLine.sizeDelta.x / 2;
            // Distance is measured from the edge the point passed, so left and right misses
            // grow alike.
            distBehind = upPos.x > 0 ? upPos.x - offset : upPos.x + offset;
            // With a half-width of 30 and the point at 40, distBehind is 10, which adds 0.1.
            LeftRightAccUp += distBehind / 100;
            float accPoints = 0;
          
            // A further push away from the centre of (100 - Accuracy) / 200, or 0.25 with no
            // profile: an Accuracy of 80 adds 0.1 in the drift's own direction.
            if (AccountProfile.instance != null)
                accPoints = 100 - AccountProfile.instance.Playeratrrib.Accuracy;
            else
                accPoints = 50;

            if (LeftRightAccUp < 0f)
                LeftRightAccUp -= accPoints / 200f;
            else
                LeftRightAccUp += accPoints / 200f;

            onTarget = false;
            SetGuideLineColour(Color.red);
        }
        else
        {
            onTarget = true;
            SetGuideLineColour(Color.green);
        }

        if (accuracyLineRenderer.Points[0].x >= guideLine.sizeDelta.x / 2 ||
                accuracyLineRenderer.Points[0].x <= -guideLine.sizeDelta.x / 2)
        {
            // The downswing value is replaced, not added to, by its overshoot divided by 100, then
            // clamped: below -1 becomes -1 and 0.85 or more becomes 1. A point at 100 with a
            // half-width of 30 gives 0.7.
            LeftRightAccDown = accuracyLineRenderer.Points[0].x > 0 ? (accuracyLineRenderer.Points[0].x - (guideLine.sizeDelta.x / 2)) : (accuracyLineRenderer.Points[0].x + (guideLine.sizeDelta.x / 2));
            LeftRightAccDown /= 100f;
            if (LeftRightAccDown < -1f)
                LeftRightAccDown = -1f;
            else if (LeftRightAccDown >= 0.85f)
                LeftRightAccDown = 1f;

            SetGuideLineColour(Color.red);
        }
        else if (onTarget)
        {
            // Green, with zero downswing drift, only when both points are inside; a missed upswing
            // with an inside downswing keeps LeftRightAccDown as scored and the line red.
            LeftRightAccDown = 0;
            SetGuideLineColour(Color.green);
        }
    }

    public void SetGuideLineColour(Color color)
    {
        // Colours the accuracy line renderer, not the guideLine rectangle.
        accuracyLineRenderer.color = color;
    }

    public void SetGuideLineWidth()
    {
        // The guide is (1 - slider / avgDistMax) × 200 wide, since the ×100 and /100 cancel: a
        // slider of 150 with avgDistMax 300 gives 100, narrowing to 0 as the slider reaches
        // avgDistMax.
        float realisticShotPower = (gameController.GetShotManager().ShotPowerSlider.value * 100) / gameController.GetClubManager().currentClub.avgDistMax / 100;
        float realisticInverse = 1f - realisticShotPower;
        guideLine.sizeDelta = new Vector2(realisticInverse * 200f, guideLine.sizeDelta.y);
    }

    public void UpdateAccuracyUI()
    {
        // Values are scaled by 100 into line x positions, so the swipe range of ±0.5 spans ±50 and
        // the forced downswing of 1 sits at 100. The texts show absolute values, e.g. -0.12 shows
        // 12%.
        accuracyLineRenderer.Points[1].x = LeftRightAccUp * 100;
        accuracyLineRenderer.Points[0].x = LeftRightAccDown * 100;

        float textFloat = Mathf.Abs(LeftRightAccUp * 100);
        upSwipeAccuracyText.text = "Upswing: " + textFloat.ToString("F0") + "% deviation from line's center";
        textFloat = Mathf.Abs(LeftRightAccDown * 100);
        downSwipeAccuracyText.text = "Downswing: " + textFloat.ToString("F0") + "% deviation from line's center";
        accuracyLineRenderer.enabled = true;
    }

    public void FailShot()
    {
        // Returns to a pre-swipe state without clearing swipeReady, so the player can swipe again;
        // zeroing mouseSwipeUp lets the next backswing record a new low. The charge fill is left
        // orange.
        TimeThisSwipe = 0f;
        gameController.GetShotManager().ShotPowerSlider.value = 0f;
        shotPowerText.text = "0%";
        mouseStart = Vector2.zero; mouseSwipeUp = Vector2.zero; mouseLast = Vector2.zero; mouseEnd = Vector2.zero;
        chargeSliderFill.GetComponent<Image>().color = Color.cyan;
        swipeUpPosSet = false;
        isCharging = false;
        accuracyLineRenderer.Points[0].x = 0;
        accuracyLineRenderer.Points[1].x = 0;
        accuracyLineRenderer.enabled = false;
        Color orange = new Color(1f, 0.5f, 0f);
        chargeSliderFill.GetComponent<Image>().color = orange;
    }

    void HitShot()
    {
        // Stops charging, hides ResultCanvas and sets the StartDriverShotAnim trigger on the
        // avatar reached through the shot manager.
        isCharging = false;
        ResultCanvas.SetActive(false);
        gameController.GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartDriverShotAnim", true);
    }

    float GetCurrentAngle()
    {
        // Degrees from mouseStart to mouseLast, from -180 to 180: 0 is right, 90 up and -90 down.
        Vector3 height_width = mouseLast - mouseStart;
        float angle = Mathf.Atan2(height_width.y, height_width.x) * 180 / Mathf.PI;
        return angle;
    }

    float GetAngle()
    {
        // Same angle for the finished swipe, ending at mouseEnd.
        Vector3 height_width = mouseEnd - mouseStart;
        float angle = Mathf.Atan2(height_width.y, height_width.x) * 180 / Mathf.PI;
        return angle;
    }

    float GetLength()
    {
        Vector3 height_width = mouseEnd - mouseStart;
        // Length of the finished swipe in pixels, divided by 10.
        float length = height_width.magnitude / 10;
        return length;
    }

    string GetCurrentDirection()
    {
        bool dUp = false;
        bool dDown = false;
        bool dRight = false;
        bool dLeft = false;

        // The sectors overlap and their words join in the order UP, DOWN, RIGHT, LEFT: 45–80°
        // gives UPRIGHT, 80–100 UP, 100–135 UPLEFT, 135–180 LEFT, 0–45 RIGHT, -80–0 DOWNRIGHT,
        // -100 to -80 DOWN and below -100 DOWNLEFT.
        float angle = GetCurrentAngle();

        if (angle >= 45 && angle <= 135)
            dUp = true;
        if ((angle >= 0 && angle <= 80) || (angle >= -80 && angle <= 0))
            dRight = true;
        if ((angle >= 100 && angle <= 180) || (angle >= -180 && angle <= -100))
            dLeft = true;
        if (angle >= -180 && angle <= 0)
            dDown = true;

        string result = "";

        if (dUp)
            result += "UP";
        if (dDown)
            result += "DOWN";
        if (dRight)
            result += "RIGHT";
        if (dLeft)
            result += "LEFT";

        return result;
    }

    string GetDirection()
    {
        bool dUp = false;
        bool dDown = false;
        bool dRight = false;
        bool dLeft = false;

        float angle = GetAngle();

        if (angle >= 45 && angle <= 135)
            dUp = true;
        if ((angle >= 0 && angle <= 80) || (angle >= -80 && angle <= 0))
            dRight = true;
        if ((angle >= 100 && angle <= 180) || (angle >= -180 && angle <= -100))
            dLeft = true;
        if (angle >= -180 && angle <= 0)
            dDown = true;

        // Same sectors as GetCurrentDirection, but each word is followed by a space, e.g. "DOWN
        // LEFT ".
        string result = "";

        if (dUp)
            result += "UP ";
        if (dDown)
            result += "DOWN ";
        if (dRight)
            result += "RIGHT ";
        if (dLeft)
            result += "LEFT ";

        return result;
    }
}
