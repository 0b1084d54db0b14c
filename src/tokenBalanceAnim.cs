/*
 * Animates a displayed number from its current value to a new target, then waits animDelay before
 * the next animation may start. The text is written with the "00.00" format, so 5.5 shows as
 * "05.50".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class tokenBalanceAnim : MonoBehaviour
{
    [SerializeField] private TMP_Text numberText;
    [SerializeField] private float animationTime;
    [SerializeField] private float animDelay;
    private float delayTimer;
    private float desiredNumber;
    private float initialNumber;
    private float currentNumber;
    private bool UpdateBalance;

    /// <summary>
    /// The step size is based on the distance from the shown value at the moment of the call. A
    /// target set mid-animation therefore restarts from wherever the display has reached.
    /// </summary>
    public void SetNumberWithAnim(float value)
    {
        initialNumber = currentNumber;
        desiredNumber = value;
        UpdateBalance = true;
    }
    public void SetNumberNoAnim(float value)
    {
        numberText.text = ((float)value).ToString("00.00");
        currentNumber = value;
        initialNumber = value;
        desiredNumber = value;
    }

    public void Update()
    {
        if (UpdateBalance)
        {
            if (delayTimer > 0)
            {
                delayTimer -= Time.deltaTime;
                return;
            }
            DisplayIt();
        }
    }

    /// <summary>
    /// Each step moves by the frame time multiplied by the full start-to-target gap, clamped at the
    /// target. Steps run only on odd frame counts. For example, going from 10 to 30 at 60 fps adds
    /// about 0.33 per step, reaching 30 in about 2 seconds.
    /// </summary>
    private void DisplayIt()
    {
        if (Time.frameCount % 2 == 0)
        {
            return;
        }
        if (currentNumber != desiredNumber)
        {
            // if going up
            if (initialNumber < desiredNumber)
            {
                currentNumber += Time.deltaTime * (desiredNumber-initialNumber) ;
                if (currentNumber >= desiredNumber)
                {
                    currentNumber = desiredNumber;
                }
            }
            // else going down
            else
            {
                currentNumber -= Time.deltaTime* (initialNumber - desiredNumber);
                if (currentNumber <= desiredNumber)
                {
                    currentNumber = desiredNumber;
                }
            }
            numberText.text = ((float)currentNumber).ToString("00.00");
            
            return;
        }

        if (currentNumber == desiredNumber)
        {
            // Arms the delay that Update waits out before the next animation's steps begin.
            delayTimer = animDelay;
            UpdateBalance = false;
        }
    }
}
