using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raises a static decrease event for a player or cue stat; unlike adding, it has no skill point
/// check.
/// </summary>
public class DecreaseButton : MonoBehaviour
{
    [SerializeField] private Button decreaseButton;
    [SerializeField] private AttributeType AttribType;
    [SerializeField] private int AttribNumber;

    //Creating Events and Delgates for both the buttons (to add and subtract stats)
    public delegate void AttributeHandler(int AttributeNumber);
    public static event AttributeHandler DecreasePlayerAttributes;
    /// <summary>
    /// Cue stats can only be decreased here, since the add button only raises player events.
    /// </summary>
    public static event AttributeHandler DecreaseCueAttributes;

    //Since this script will be added the moment there is a button present...this function will allow for the reference to the button
    private void Reset()
    {
        if (!decreaseButton)
        {
            decreaseButton = GetComponent<Button>();
        }
    }

    //Add an invoke to this method when the button is clicked 
    private void OnEnable()
    {
        decreaseButton.onClick.AddListener(Decrease);
    }

    //Remove this invoke
    private void OnDisable()
    {
        decreaseButton.onClick.RemoveListener(Decrease);
    }

    //Subtract Events which will be carried out. Automates subtraction of stat points

    private void Decrease() //On click will subtract 1 from the relative stat
    {
        if (AttribType == AttributeType.Player)
        {
            DecreasePlayerAttributes?.Invoke(AttribNumber);
            AudioManager.instance.playOnce("attribute");
        }
        if (AttribType == AttributeType.Cue)
        {
            DecreaseCueAttributes?.Invoke(AttribNumber);
            AudioManager.instance.playOnce("attribute");
        }
    }
}
