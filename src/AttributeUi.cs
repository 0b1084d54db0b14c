using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one stat as a slider and a number label, found by child name.
/// </summary>
public class AttributeUi : MonoBehaviour
{

    //For Each button (for IE:strength or Goal acc) An Instance is created

    public Slider AttributeSlider; //ref to slider
    public int CurrentValue;

    private void OnEnable()
    {
        UpdateStat();
    }

    public void UpdateStat() //Function To update stats box to current relative stats
    {
        // Falls back to a child named "Slider" when none is assigned.
        if (AttributeSlider == null)
            AttributeSlider = transform.Find("Slider").GetComponent<Slider>();
        
        AttributeSlider.value = CurrentValue;
        AttributeSlider.transform.Find("CurrentValueText").GetComponent<TMPro.TextMeshProUGUI>().text = CurrentValue.ToString();

        // Values of 100 or more show "MAX" instead of the number.
        if (CurrentValue >= 100)
        {
            AttributeSlider.transform.Find("CurrentValueText").GetComponent<TMPro.TextMeshProUGUI>().text = "MAX";
        }

    }
}
