/*
 * Forwards UI selection changes to inspector-wired events: gaining selection raises OnClickEvent
 * and losing it raises OnExitEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonEventsListener : MonoBehaviour, IDeselectHandler, ISelectHandler
{
    Button button;

    /// <summary>
    /// Both events are serialized, so their listeners are assigned on the component in the editor.
    /// </summary>
    [SerializeField]
    public UnityEvent OnClickEvent, OnExitEvent;

    public void OnDeselect(BaseEventData eventData)
    {
        OnExitEvent.Invoke();
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnClickEvent?.Invoke();
    }


    private void Awake()
    {
        button = GetComponent<Button>();
    }
}
