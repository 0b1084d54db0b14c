/*
 * Moves a UI transform between a captured start pose and a target pose. The position target is the
 * start plus finalPositionOffset, and the rotation and scale targets come from the inspector; each
 * is eased by its own AnimationCurve over time seconds after delay. Enabling resets the transform
 * to the start pose and plays the forward animation unless DontStartOnEnable is set. Show and Hide
 * cancel any running animation and play forward or in reverse, each starting from its own fixed
 * endpoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpUI : MonoBehaviour {
    [Header("Animation-Curve")]
    [SerializeField]
    private AnimationCurve slideCurve;
    [SerializeField]
    private AnimationCurve RotationCurve;
    [SerializeField]
    private AnimationCurve ColourCurve;
    [SerializeField]
    private AnimationCurve ScaleCurve;

    [SerializeField]
    private Vector3 finalPosition;
    [SerializeField] private Vector3 finalPositionOffset;
    [SerializeField]
    private Vector3 initialPosition;
    [SerializeField]
    private Vector3 finalSize;
    [SerializeField]
    private Vector3 initialSize;
    [SerializeField]
    private Vector3 finalRotation;
    [SerializeField]
    private Vector3 initialRotation;
    [SerializeField] private float time = 1.5f;
    [SerializeField]
    private float delay;
    [SerializeField] private Color StartColor;
    [SerializeField]
    private Color EndColor;
    private bool initialPositionset;
    [SerializeField] private bool DontStartOnEnable;
    private void Awake() {
        SetStartValues();
    }
    public void SetStartValues() {
        // Capture overwrites the inspector values of initialPosition, initialRotation, initialSize
        // and finalPosition, so only finalPositionOffset, finalRotation and finalSize act as
        // authored targets.
        initialPosition = transform.localPosition;
        initialRotation = transform.localEulerAngles;
        finalPosition = initialPosition + finalPositionOffset;
        initialSize = transform.localScale;
        initialPositionset = true;
    }
    public void SetStartPositions() {
        transform.localEulerAngles = initialRotation;
        transform.localScale = initialSize;
        transform.localPosition = initialPosition;
        transform.localEulerAngles = initialRotation;
    }

    public void OnEnable() {
        if (!initialPositionset) {
            SetStartValues();
        }

        SetStartPositions();
        if (DontStartOnEnable == false) {
            StartCoroutine(MoveObject());
        }
    }

    public void Show()
    {
        // StopAllCoroutines cancels any running show or hide, including one still in its delay, so
        // two animations never write the transform at once.
        StopAllCoroutines();
        StartCoroutine(MoveObject());
    }

    public void Hide()
    {

        StopAllCoroutines();
        StartCoroutine(HideObject());
    }



    IEnumerator HideObject() {
        float i = 0.0f;
        float rate = 1 / time;
        yield return new WaitForSeconds(delay);
        while (i < 1) {
            i += rate * Time.deltaTime;
            // The reverse uses the same curves with i rising from 0, so each curve's shape runs
            // from the target pose back toward the start.
            transform.localPosition = Vector3.Lerp(finalPosition, initialPosition, slideCurve.Evaluate(i));
            transform.localEulerAngles = Vector3.Lerp(finalRotation, initialRotation, RotationCurve.Evaluate(i));
            transform.localScale = Vector3.Lerp(finalSize, initialSize, ScaleCurve.Evaluate(i));
            yield return 0;
        }

    }




    IEnumerator MoveObject() {
        float i = 0.0f;
        float rate = 1 / time;
        yield return new WaitForSeconds(delay);
        while (i < 1) {
            i += rate * Time.deltaTime;
            transform.localPosition = Vector3.Lerp(initialPosition, finalPosition, slideCurve.Evaluate(i));
            transform.localEulerAngles = Vector3.Lerp(initialRotation, finalRotation, RotationCurve.Evaluate(i));
            transform.localScale = Vector3.Lerp(initialSize, finalSize, ScaleCurve.Evaluate(i));
            yield return 0;
        }
    }
}
