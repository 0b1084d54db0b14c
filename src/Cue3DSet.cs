/*
 * Slides a 3D cue model into its resting pose under the current player's cue holder and back out
 * again. OnEnable and OnDisable park the object far off and hide its child model. OnNewShotCue,
 * SetCue and OnNewShot each reparent or reset the pose, work out a pulled-back start pose and then
 * start ReturnCueVert. That coroutine waits, snaps to the start, shows the model, moves it to the
 * end pose over one second and then raises OnCueInPosition. OnChangeCue and Hide run the same
 * coroutine in reverse with no delay.
 */
using System;
using System.Collections;
using UnityEngine;
using BallPool;

public class Cue3DSet : MonoBehaviour {
    /// <summary>
    /// Raised at the end of every ReturnCueVert run that is not stopped, so it fires after the
    /// slide out from OnChangeCue or Hide as well as after a slide in.
    /// </summary>
    public event Action OnCueInPosition;

    /// <summary>
    /// Position and Rotation are the resting pose relative to Parent. StartPosition and
    /// StartRotation are the pulled-back pose the cue slides from, and they are recomputed before
    /// each slide in.
    /// </summary>
    public Vector3 Position, Rotation, StartRotation, StartPosition;
    public bool UseGlow;
    public Transform Parent;
    private bool StartPositionset;
    [SerializeField]
    private Transform CueObject;

    public void OnEnable() {
        // Parks the cue far from the table and hides the model until ReturnCueVert places it and
        // switches the child back on.
        transform.localPosition = new Vector3(1000, 1000, 1000);

        if (CueObject == null) {
            // Falls back to the first child when none is assigned; this needs the object to have
            // at least one child.
            CueObject = transform.GetChild(0);
        }
        if (CueObject != null) {
            CueObject.gameObject.SetActive(false);
        }
        OnNewShotCue();
    }

    public void OnDisable() {
        transform.localPosition = new Vector3(1000, 1000, 1000);
        if (CueObject == null) {
            CueObject = transform.GetChild(0);
        }
        if (CueObject != null) {
            CueObject.gameObject.SetActive(false);
        }
    }

    public void OnNewShotCue() {

        if (Parent == null) {
            // Found lazily through GameManager. Once set, it is not looked up again on later
            // calls.
            Parent = FindObjectOfType<GameManager>().shotController.CurrentPlayerController.cueHolder.transform;
        }
        if (transform.parent != Parent) {
            transform.SetParent(Parent);
        }
        if (gameObject.name.Contains("Standard3DCue")) {
            transform.localPosition = Position;
            transform.localRotation = Quaternion.identity;
        } else {
            transform.localEulerAngles = Rotation;
        }


        if (gameObject.name.Contains("Standard3DCue")) {
            StartRotation = new Vector3(Rotation.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
            // Start pose is the resting pose raised by 0.05 and pushed 0.8 back along local z,
            // with x forced to 0. For Position (0, -0.002, 1.493) this gives (0, 0.048, 2.293),
            // the same values the other branch sets directly.
            StartPosition = new Vector3(0, Position.y + 0.05f, Position.z + 0.8f);
        }
        else {
            StartPosition = new Vector3(0, 0.048f, 2.293f);
            StartRotation = new Vector3(-90, 0, 0);
            Position = new Vector3(0, -0.002f, 1.493f);
            Rotation = new Vector3(-90, 0, 0);
        }

        transform.localEulerAngles = StartRotation;
        if (!StartPositionset) {
            StartPositionset = true;
        }
        StartCoroutine(ReturnCueVert(StartRotation, Rotation, 0.5f, StartPosition, Position));
    }

    public IEnumerator SetCue() {

        // The two zero-length waits push the setup past the frame in which the coroutine was
        // started.
        yield return new WaitForSeconds(0f);
        yield return new WaitForSeconds(0f);
        if (Parent == null) {
            Parent = FindObjectOfType<GameManager>().shotController.CurrentPlayerController.cueHolder.transform;
        }
        if (transform.parent != Parent) {
            transform.SetParent(Parent);
        }
        transform.localRotation = Quaternion.identity;
        transform.localEulerAngles = Rotation;
        StartRotation = new Vector3(Rotation.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
        StartPosition = new Vector3(0, Position.y + 0.05f, Position.z + 0.8f);

        transform.localPosition = StartPosition;
        transform.localEulerAngles = StartRotation;
        if (!StartPositionset) {
            StartPositionset = true;
        }
        gameObject.SetActive(true);
        // Uses a one-second pause before the slide, where the shot paths use half a second.
        StartCoroutine(ReturnCueVert(StartRotation, Rotation, 1f, StartPosition, Position));
    }

    public void OnNewShot() {
        // Stops any slide still running so that two coroutines never write the transform in the
        // same frame.
        StopAllCoroutines();
        transform.localRotation = Quaternion.identity;
        transform.localEulerAngles = Rotation;
        StartRotation = new Vector3(Rotation.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
        StartPosition = new Vector3(0, Position.y + 0.05f, Position.z + 0.8f);
        transform.localEulerAngles = StartRotation;
        StartCoroutine(ReturnCueVert(StartRotation, Rotation, 0.5f, StartPosition, Position));
    }

    public void OnChangeCue() {
        // Reverse slide from the resting pose out to the start pose with no pause. Unlike Hide, it
        // does not stop a slide already running.
        StartCoroutine(ReturnCueVert(Rotation, StartRotation, 0f, Position, StartPosition));
    }
    public void Hide() {
        StopAllCoroutines(); StartCoroutine(ReturnCueVert(Rotation, StartRotation, 0f, Position, StartPosition));
    }
    public IEnumerator ReturnCueVert(Vector3 startRot, Vector3 EndRot, float delay, Vector3 startPos, Vector3 EndPos) {
        yield return new WaitForSeconds(delay);


        // Snaps to the start before showing the model, so its first visible frame is already at
        // startPos.
        transform.localPosition = startPos;
        if (CueObject != null) {
            CueObject.gameObject.SetActive(true);
        }
        float checkTime = 0;
        float time = 1.0f;
        // Always lasts about one second of frame time. Vector3.Slerp clamps t to 0..1, so the last
        // step lands exactly on the end pose even when checkTime overshoots. Position is slerped
        // rather than lerped, so the path curves when start and end point in different directions
        // from the parent.
        while (checkTime < time) {
            checkTime += Time.deltaTime;
            transform.localEulerAngles = Vector3.Slerp(startRot, EndRot, checkTime / time);
            transform.localPosition = Vector3.Slerp(startPos, EndPos, checkTime / time);


            yield return null;
        }

        OnCueInPosition?.Invoke();
    }




}
