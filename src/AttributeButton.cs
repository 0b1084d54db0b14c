/*
 * Clicking raises a static event with this button's attribute number, but only while the player
 * has skill points left. The listener is added on enable and removed on disable, so it never
 * stacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeButton : MonoBehaviour
{
    [SerializeField] private Button AddButton;
    [SerializeField] private AttributeType AttribType;
    [SerializeField] private int AttribNumber;

    //Creating Events and Delgates for both the buttons (to add and subtract stats)
    public delegate void AttributeHandler(int AttributeNumber);
    public static event AttributeHandler AddPlayerAttributes;

    private void Reset()
    {
        if (!AddButton)
        {
            AddButton = GetComponent<Button>();
        }
    }
    private void OnEnable()
    {
        AddButton.onClick.AddListener(AddNew);
    }
    private void OnDisable()
    {
        AddButton.onClick.RemoveListener(AddNew);
    }
    private void AddNew() //On click will add +1 to the relative stat
    {
        // With no points left, only the error sound plays. This class never spends the point
        // itself.
        if (AccountProfile.instance.PlayerStats.SkillPoints > 0)
        {
            // Other attribute types pass the point check but do nothing.
            if (AttribType == AttributeType.Player)
            {
                AddPlayerAttributes?.Invoke(AttribNumber);
                AudioManager.instance.playOnce("attribute");
            }
        }
        else
        { AudioManager.instance.playOnce("Error"); }
    }
}
