/*
 * Scales the object to twice its size while it is the selected UI element, and back to unit scale
 * when it is deselected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSlider : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler
{
    private void Awake()
    {
        // Starts at unit scale so the object begins at its unselected size.
        this.gameObject.transform.localScale = Vector3.one;
    }
    public void OnSelect(BaseEventData eventData)
    {
        this.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);

    }
    public void OnDeselect(BaseEventData eventData)
    {
        this.gameObject.transform.localScale = Vector3.one;
    }

}
