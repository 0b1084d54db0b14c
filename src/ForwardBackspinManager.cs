/*
 * Holds a forward/backspin value read from the attached Slider, plus a ball-shot flag. On Start,
 * the slider range is made symmetric around zero and widened by the player's Control attribute.
 * The stored value changes only when UpdateForwardBackspin or ResetForwardBackspin is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ForwardBackspinManager : MonoBehaviour
{
    private float forwardBackspinVal = 0;
    private bool ballShot = false;
    [SerializeField] private float baseSpinOffset = 0;
    public float GetForwardBackspinVal()
    {
        return forwardBackspinVal;
    }

    public void SetForwardBackspinVal(float val)
    {
        forwardBackspinVal = val;
    }

    public bool GetBallShot()
    {
        return ballShot;
    }

    public void SetBallShot(bool val)
    {
        ballShot = val;
    }

    void Start()
    {
        // A serialized offset of zero is treated as unset and replaced by 10.
        if(baseSpinOffset == 0)  //Set base spin offseet to 10 if it not be given
        {
            baseSpinOffset = 10;
        }
        UpdateSliderWithControlAttribute();
    }

    private void UpdateSliderWithControlAttribute()
    {
        float c = 0;

        // Without an AccountProfile instance, Control defaults to 50. For example, an offset of 10
        // with Control 50 gives a slider range of -60 to 60.
        if (AccountProfile.instance != null)
        {
            c = AccountProfile.instance.Playeratrrib.Control;
        }
        else //Is practice mode
        {
            c = 50;
        }

        GetComponent<Slider>().minValue = -(baseSpinOffset + c);
        GetComponent<Slider>().maxValue = baseSpinOffset + c;

    }

    public void UpdateForwardBackspin()
    {
        forwardBackspinVal = GetComponent<Slider>().value;
    }

    /// <summary>
    /// Resets the stored value and the slider together so the two stay in step.
    /// </summary>
    public void ResetForwardBackspin()
    {
        forwardBackspinVal = 0f;

        GetComponent<Slider>().value = 0f;
    }
}
