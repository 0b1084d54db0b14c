/*
 * Plays the Hover sound when the pointer enters this element, and Click on press unless the press
 * hit the raycaster named Cue Rotate Hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiButtonSounds : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
{
    public void OnPointerEnter(PointerEventData ped)
    {
        AudioManager.instance.Play("Hover");
    }

    public void OnPointerDown(PointerEventData ped)
    {
        if (ped.pointerCurrentRaycast.module.name == "Cue Rotate Hidden") return;
        AudioManager.instance.Play("Click");
    }
}
