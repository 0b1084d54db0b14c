/*
 * Makes the Image on the same GameObject pulse between ColourFrom and ColourTo. A coroutine,
 * started on each enable, fades one way over BlinkTime seconds and pauses a tenth of a second. It
 * then fades back and repeats without end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageFlashing : MonoBehaviour
{

    private Image flashingImage;
    [SerializeField] private string textToBlink;
    [SerializeField] private float BlinkTime;
    [SerializeField] private Color ColourTo;
    [SerializeField] private Color ColourFrom;


    void Awake()
    {
        // A zero BlinkTime would divide by zero in the fade ratio, so it falls back to half a
        // second.
        if (BlinkTime == 0)
        {
            BlinkTime = 0.5f;
        }

        flashingImage = GetComponent<Image>();
    }

    void OnEnable()
    {
        StartCoroutine(BlinkText());
    }


    IEnumerator BlinkText()
    {
        float currentTime = 0;
        flashingImage.color = ColourFrom;

        while (true)
        {
            yield return new WaitForSeconds(0);
            while (currentTime <= BlinkTime)
            {
                currentTime += Time.deltaTime;
                // On the last frame the ratio passes 1, and Color.Lerp clamps it, so the fade ends
                // exactly on ColourTo. With BlinkTime 0.5 at 60 frames per second, each fade takes
                // about 30 frames.
                flashingImage.color = Color.Lerp(ColourFrom, ColourTo, currentTime / BlinkTime);
                yield return null;
            }

            currentTime = 0;
            yield return new WaitForSeconds(0.1f);

            while (currentTime <= BlinkTime)
            {
                currentTime += Time.deltaTime;

                flashingImage.color = Color.Lerp(ColourTo, ColourFrom, currentTime / BlinkTime);
                yield return null;
            }

            currentTime = 0;
        }
    }
}
