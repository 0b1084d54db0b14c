/*
 * Animates a Text element each time it is enabled. After an optional delay, it eases position,
 * rotation, colour and scale from captured start values to their targets over time seconds, with
 * each channel shaped by its own AnimationCurve, and can deactivate itself at the end. Start
 * values are captured once, in Awake or on the first enable, from the transform and the text, so
 * later enables replay from the same origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpMessage : MonoBehaviour {
    [Header("Animation-Curve")]
    public AnimationCurve slideCurve;
    public AnimationCurve RotationCurve;
    public AnimationCurve ColourCurve;
    public AnimationCurve ScaleCurve;

    private Vector3 finalPosition;
    [SerializeField] private Vector3 finalPositionOffset;
    private Vector3 initialPosition;
    [SerializeField] private Vector3 finalSize;
    [SerializeField] private Vector3 initialSize;
    [SerializeField] private Vector3 finalRotation;
    private Vector3 initialRotation;
    [SerializeField] private float time = 1.5f;
    [SerializeField] private float delay;
    [SerializeField] private Color StartColor;
    [SerializeField] private Color EndColor;
    private bool initialPositionset;
    [SerializeField] private bool HideOnCompletion;
    Text MainText;
    private void Awake() {
        SetStartValues();
    }
    private void SetStartValues()
	{
        MainText = GetComponent<Text>();
        initialPosition = transform.localPosition;
        initialRotation = transform.localEulerAngles;
        finalPosition = initialPosition + finalPositionOffset;
        // The inspector StartColor is replaced by the Text's colour at capture time, so the fade
        // begins from the text's current colour.
        StartColor = MainText.color; 
        initialSize = transform.localScale;
        initialPositionset = true;
    }

    private void OnEnable() {
        Debug.Log("pop up");
        if (!initialPositionset) {
            SetStartValues();
        }
        transform.localEulerAngles = initialRotation;
        MainText.color = StartColor;
        transform.localScale = initialSize;
        transform.localPosition = initialPosition;
        transform.localEulerAngles = initialRotation;
        StartCoroutine(MoveObject());
    }

    IEnumerator MoveObject() {
        float i = 0.0f;
        // Example: with time 1.5, rate is about 0.667 per second, so i reaches 1 after roughly 1.5
        // s of frames. On the last frame i can pass 1, and the curves are evaluated there.
        float rate = 1 / time;
        yield return new WaitForSeconds(delay);
        while (i < 1) {
            i += rate * Time.deltaTime;
            transform.localPosition = Vector3.Lerp(initialPosition, finalPosition, slideCurve.Evaluate(i));   
            transform.localEulerAngles = Vector3.Lerp(initialRotation, finalRotation, RotationCurve.Evaluate(i));
            MainText.color = Color.Lerp(StartColor, EndColor, ColourCurve.Evaluate(i));
            transform.localScale = Vector3.Lerp(initialSize, finalSize, ScaleCurve.Evaluate(i));
            yield return 0;
        }
        if (HideOnCompletion) {
            gameObject.SetActive(false);

        }
    }


}
