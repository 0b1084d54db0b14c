using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0618 // Type or member is obsolete
/// <summary>
/// Needs a TextMeshProUGUI or a Text component on the same object; with neither, Awake throws.
/// </summary>
public class TextFlashing : MonoBehaviour
{
    bool isTMP;
    //text stuff
    TextMeshProUGUI flashingTextTMP;
    Text flashingText;
    [SerializeField]
    string textToBlink;
    //how frequesnt you want the text to blink
    [SerializeField]
    float BlinkTime;
    //colours that you want the text to blink between
    [SerializeField]
    Color ColourTo, ColourFrom;



    /// <summary>
    /// Awake this object.
    /// </summary>
    void Awake()
    {
        isTMP = false;
        if(GetComponent<TextMeshProUGUI>() != null)
        {
            isTMP = true;
        }
        else
        {
            isTMP = false;
        }

        if (isTMP)
        {
            //find the text in the UI
            flashingTextTMP = GetComponent<TextMeshProUGUI>();
            textToBlink = flashingTextTMP.text;
        }
        else
        {
            //find the text in the UI
            flashingText = GetComponent<Text>();
            textToBlink = flashingText.text;
        }


        // Zero would make currentTime / BlinkTime divide by zero, so 0.5 seconds is used.
        if(BlinkTime == 0)
        {
            BlinkTime = 0.5f;
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        //start the coroutine
        StartCoroutine(BlinkText());
    }

    /// <summary>
    /// Blinks the text.
    /// </summary>
    /// <returns>The text.</returns>
    IEnumerator BlinkText()
    {
        // One cycle fades ColourFrom to ColourTo over BlinkTime, pauses 0.1 seconds, then fades
        // back. With 0.5 a cycle takes about 1.1 seconds plus frame overshoot.
        float currentTime = 0;

        if (isTMP)
        {
            flashingTextTMP.color = ColourFrom;
        }
        else
        {
            flashingText.color = ColourFrom;
        }

        while (true)
        {
            // Waits at least one frame before each forward fade.
            yield return new WaitForSeconds(0f);

            // The last step can push currentTime past BlinkTime; Color.Lerp clamps t to 1, so the
            // colour never overshoots.
            while (currentTime <= BlinkTime)
            {
                //incrememnt the time

                currentTime += Time.deltaTime;
                if (isTMP)
                {
                    //fade the colour from the the ColourFrom to the ColourTo 
                    flashingTextTMP.color = Color.Lerp(ColourFrom, ColourTo, currentTime / BlinkTime);
                }
                else
                {
                    //fade the colour from the the ColourFrom to the ColourTo 
                    flashingText.color = Color.Lerp(ColourFrom, ColourTo, currentTime / BlinkTime);
                }

                yield return null;
            }

            //reset the time back to default
            currentTime = 0;
            yield return new WaitForSeconds(.1f);
            while (currentTime <= BlinkTime)
            {
                //incrememnt the time
                currentTime += Time.deltaTime;

                if (isTMP)
                {
                    //fade the colour from the ColourTo back to the ColourFrom
                    flashingTextTMP.color = Color.Lerp(ColourTo, ColourFrom, currentTime / BlinkTime);
                }
                else
                {
                    //fade the colour from the ColourTo back to the ColourFrom
                    flashingText.color = Color.Lerp(ColourTo, ColourFrom, currentTime / BlinkTime);
                }
                yield return null;
            }

            //reset the time back to default
            currentTime = 0;
        }
    }
}
