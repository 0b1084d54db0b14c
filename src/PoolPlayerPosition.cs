/*
 * Drives the player's cue and body pose around one shot at a pool table. LiftCue reparents the
 * body and left hand under the cue holder, records target poses and sets takenShot. Update then
 * starts the HideCue coroutine once per shot. That coroutine swings the cue back, slides it while
 * CueOverTable is true, lifts it and then deactivates it. NewShotCue clears the shot flags,
 * reactivates the cue and, 0.5 s later, ResetPosition restores the start pose. Pose changes happen
 * only when the match is not online, or when BallPool.BallPoolGameLogic.controlInNetwork is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolPlayerPosition : MonoBehaviour
{
    /// <summary>
    /// Set by LiftCue. Together with startHide it makes Update start HideCue once per shot, and
    /// NewShotCue clears both.
    /// </summary>
    public bool takenShot;
    public bool TouchingTable;
    public bool CueOverTable;
    /// <summary>
    /// Latched true by Update when the hide starts, so the coroutine is not restarted on later
    /// frames.
    /// </summary>
    public bool startHide;
    public bool CanTakeShot = true;

    public Vector3 StartLocalPosition;



    public Transform LeftCueHandPosition;
    public Transform RightCueHandPosition;
    public Transform LeftCueHandPositionMax;
    public Transform RightCueHandPositionmAX;

    public Transform LeftCueHand;
    public Transform RightCueHand;

    public Transform LeftFoot;
    public Transform RightFoot;
    public Transform LeftFootPosition;
    public Transform RightFootPosition;
    public Transform LeftFootPositionMax;
    public Transform RightFootPositionmAX;

    public Transform BodyPosition;
    public Vector3 BodyPositionDefault;
    public Transform BodyPositionMax;
    public Transform BodyPositionMin;

    public bool withinTableRadius;

    public Transform CueSlideParent;
    public Transform CueStopSlideParent;


    public Transform CueHolder;
    public Transform CueVertical;
    public Collider CueHolderCollider;

    public Transform RayPos;
    public Transform cuePivot;

    [SerializeField] private Vector3 CueAfterShotPosition;
    [SerializeField] private Vector3 CueAfterShotpLAYERPositioN;
    [SerializeField] private Vector3 CueAfterShotRot;
    [SerializeField] private float CueliftTime;
    [SerializeField] private float checkTimer;
    [SerializeField] private Vector3 cueHolderR;
    [SerializeField] private Vector3 cueHolderP;

    [SerializeField] private Vector3 cueHolderR2;
    [SerializeField] private Vector3 cueHolderP2;
    [SerializeField] private Vector3 PlayerLiftPos;

    private void Awake()
    {
        CanTakeShot = true;
        // Takes the collider on this same GameObject, replacing any value set in the Inspector.
        // LiftCue and ResetPosition toggle it.
        CueHolderCollider = GetComponent<Collider>();
    }
    private void OnEnable()
    {
        CanTakeShot = true;

        // The pose is reset only when the match is offline, or online with controlInNetwork true.
        if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPool.BallPoolGameLogic.controlInNetwork)
            || (ModeSelector.MatchType != MatchTypeSelected.online))
        {
            // BodyPosition is parented first, because its default local position is relative to
            // LeftCueHand.
            BodyPosition.parent = LeftCueHand;
            BodyPosition.localPosition = BodyPositionDefault;
            LeftCueHand.localEulerAngles = Vector3.zero;

            transform.localPosition = StartLocalPosition;
            LeftCueHand.transform.localPosition = LeftCueHandPosition.localPosition;
        }


    }

    /// <summary>
    /// A separate reference from CueHolder. HideCue moves this transform but deactivates CueHolder.
    /// </summary>
    public Transform cueHolder;
    private Vector3 cueHolderStartP;
    private Vector3 PlayerLiftPosStart;

    [SerializeField] private float cueLiftRotSpeed;
    [SerializeField] private float cueLiftMoveSpeed;

    private void Update()
    {

        if (takenShot && !startHide)
        {
            startHide = true;
            if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPool.BallPoolGameLogic.controlInNetwork)
          || (ModeSelector.MatchType != MatchTypeSelected.online))
                HideCueAndPlayer();
        }

        // Once a new shot may be taken, physics that was switched to script-driven stepping goes
        // back to automatic FixedUpdate stepping.
        if (CanTakeShot && !takenShot && Physics.simulationMode == SimulationMode.Script)
            Physics.simulationMode = SimulationMode.FixedUpdate;
    }

    public void LiftCue()
    {
        if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPool.BallPoolGameLogic.controlInNetwork)
            || (ModeSelector.MatchType != MatchTypeSelected.online))
        {
            // Parenting the body and left hand under CueHolder makes them follow the cue during
            // the hide animation.
            BodyPosition.parent = CueHolder;
            CueHolderCollider.enabled = false;
        LeftCueHand.parent = CueHolder;
        // The first target rotation zeroes the X tilt and keeps Y and Z. The first target position
        // drops Y to 0 and moves Z back by CueAfterShotPosition.z.
        cueHolderR = new Vector3(0f, cueHolder.localEulerAngles.y, cueHolder.localEulerAngles.z);
        cueHolderP = new Vector3(cueHolder.localPosition.x, 0f, cueHolder.localPosition.z + CueAfterShotPosition.z);

        // This target tilts the cue 50 degrees on X. HideCue reads cueHolderR2 but recomputes
        // cueHolderP2 before its last phase.
        cueHolderR2 = new Vector3(50f, cueHolder.localEulerAngles.y, cueHolder.localEulerAngles.z);
        cueHolderP2 = new Vector3(cueHolder.localPosition.x, 1f, cueHolder.localPosition.z + CueAfterShotPosition.z);

        PlayerLiftPos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + CueAfterShotpLAYERPositioN.z);
        PlayerLiftPos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + CueAfterShotpLAYERPositioN.z);
        // Update reads this flag on its next frame to start the hide.
        takenShot = true;
        }
    }

    void HideCueAndPlayer()
    {
        StartCoroutine(HideCue());
    }
    IEnumerator HideCue()
    {
        // The cue pose is sampled only after this short delay.
        yield return new WaitForSeconds(0.05f);
        float checkTime = 0;
        float time = 0.75f;
        var curp = cueHolder.localPosition;
        var curr = cueHolder.localEulerAngles;
        var NextV = new Vector3(5, 0, 0);
        var currV = CueVertical.localEulerAngles;
        yield return new WaitForSeconds(0.01f);
        CueVertical.localEulerAngles = Vector3.zero;
        // Phase one lasts 0.75 s. Vector3.Lerp clamps t to 0..1, so a last frame that overshoots,
        // such as t = 0.76/0.75, lands exactly on the target.
        while (checkTime < time)
        {
            checkTime += Time.deltaTime;
            cueHolder.localPosition = Vector3.Lerp(curp, cueHolderP, checkTime / time);
            cueHolder.localEulerAngles = Vector3.Lerp(curr, cueHolderR, checkTime / time);
            CueVertical.localEulerAngles = Vector3.Lerp(currV, NextV, checkTime / time);
            yield return null;

        }

        checkTime = 0;
        time = 1.5f;
        // The loop runs as long as CueOverTable is true and then exits. Because Vector3.back is
        // (0,0,-1), negating it moves the cue along its own local +Z at 2 units per second.
        while (CueOverTable)
        {
            cueHolder.transform.Translate(-2f * Time.deltaTime * Vector3.back);
            yield return null;

        }
        yield return new WaitForSeconds(0.01f);
        checkTime = 0;
        time = 0.5f;
        // The lift target is taken from where the slide ended: Y is set to 0.1 and Z is pulled
        // back 0.25.
        cueHolderP2 = new Vector3(cueHolder.localPosition.x, 0.1f, cueHolder.localPosition.z - 0.25f);
        curp = cueHolder.localPosition;
        curr = cueHolder.localEulerAngles;
        currV = CueVertical.localEulerAngles;
        while (checkTime < time)
        {
            checkTime += Time.deltaTime;
            cueHolder.localPosition = Vector3.Lerp(curp, cueHolderP2, checkTime / time);
            cueHolder.localEulerAngles = Vector3.Lerp(curr, cueHolderR2, checkTime / time);
            CueVertical.localEulerAngles = Vector3.Lerp(currV, NextV, checkTime / time);
            yield return null;

        }

        // Deactivating CueHolder also hides the body and left hand, which LiftCue parented under
        // it.
        CueHolder.gameObject.SetActive(false);
        Debug.Log("PoolPlayerPosition:: Cue has been disabled");

    }

    public void NewShotCue()
    {
        // All shot flags are reset so Update can detect the next shot.
        CueOverTable = true;
        startHide = false;
        CanTakeShot = true;
        takenShot = false;

        CueHolder.transform.localPosition = new Vector3(0, 0, -0.05f);
        CueHolder.transform.localEulerAngles = new Vector3(0, 180, 0);

        if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPool.BallPoolGameLogic.controlInNetwork)
            || (ModeSelector.MatchType != MatchTypeSelected.online))
        {
            // Stopping coroutines cancels any hide still running, so it cannot disable the cue
            // after it is reenabled.
            StopAllCoroutines();
            Debug.Log("PoolPlayerPosition:: Reseting cue position");
            // The method is called by its name string, so renaming ResetPosition breaks this call
            // without a compile error.
            Invoke("ResetPosition", 0.5f);
        }
        CueHolder.gameObject.SetActive(true);
        Debug.Log("PoolPlayerPosition:: Cue has been reenabled");
    }
    void ResetPosition()
    {

        CueHolderCollider.enabled = true;
        // Reparenting comes before setting local values, because local position and rotation are
        // relative to the new parent. This undoes the parenting done in LiftCue.
        CueHolder.parent = CueStopSlideParent;

        CueHolder.transform.localPosition = new Vector3(0, 0, -0.05f);
        CueHolder.transform.localEulerAngles = new Vector3(0, 180, 0);
        LeftCueHand.parent = CueSlideParent;
        LeftCueHand.localEulerAngles = Vector3.zero;
        LeftCueHand.transform.localPosition = LeftCueHandPosition.localPosition;

        transform.localPosition = StartLocalPosition;

        BodyPosition.parent = LeftCueHand;
        BodyPosition.localPosition = BodyPositionDefault;


        CueHolderCollider.enabled = true;
        CueHolder.transform.localPosition = new Vector3(0, 0, -0.05f);

    }

    /// <summary>
    /// When the player touches the table, this steps the player back and moves the hands and feet
    /// toward their Max targets. Otherwise, when the player is also outside the table radius, it
    /// eases them back to their rest positions.
    /// </summary>
    void MoveAroundTable()
    {
        if (TouchingTable)
        {
            //player position
            transform.Translate(-Vector3.forward * 2f * Time.deltaTime);
            // MoveTowards never overshoots. At 60 fps each limb moves at most about 0.033 units
            // per frame.
            var speed = 2f * Time.deltaTime;

            //lefthand position
            LeftCueHand.transform.localPosition = Vector3.MoveTowards(LeftCueHand.transform.localPosition, LeftCueHandPositionMax.localPosition, speed);
            RightCueHand.transform.localPosition = Vector3.MoveTowards(RightCueHand.transform.localPosition, RightCueHandPositionmAX.localPosition, speed);

            //Foot position
            RightFoot.transform.localPosition = Vector3.MoveTowards(RightFoot.transform.localPosition, RightFootPositionmAX.localPosition, speed);
            LeftFoot.transform.localPosition = Vector3.MoveTowards(LeftFoot.transform.localPosition, LeftFootPositionMax.localPosition, speed);


        }
        else
        {
            if (!TouchingTable && !withinTableRadius)
            {
                var speed = 2f * Time.deltaTime;
                // Each move is skipped once the limb already equals its rest position. The feet
                // are moved without this check, which has no effect once they are there.
                if (transform.localPosition != StartLocalPosition)
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, StartLocalPosition, speed);
                }

                //lefthand position
                if (LeftCueHand.transform.localPosition != LeftCueHandPosition.localPosition)
                {
                    LeftCueHand.transform.localPosition = Vector3.MoveTowards(LeftCueHand.transform.localPosition, LeftCueHandPosition.localPosition, speed);
                }

                if (RightCueHand.transform.localPosition != RightCueHandPosition.localPosition)
                {
                    RightCueHand.transform.localPosition = Vector3.MoveTowards(RightCueHand.transform.localPosition, RightCueHandPosition.localPosition, speed);
                }

                //Foot position

                RightFoot.transform.localPosition = Vector3.MoveTowards(RightFoot.transform.localPosition, RightFootPosition.localPosition, speed);
                LeftFoot.transform.localPosition = Vector3.MoveTowards(LeftFoot.transform.localPosition, LeftFootPosition.localPosition, speed);

            }
        }



    }

}
