/*
 * Shows a fail-shot popup for messageTime seconds and then hides its own object. The overload with
 * a message writes it into the child text and clears it afterwards. The overload without one
 * restarts a single tracked timer, so repeated calls extend the display instead of stacking hides.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PopupFailShotMessage : MonoBehaviour
{
    TextMeshProUGUI popupFailShotText;
    [SerializeField] float messageTime;
    private Coroutine failShotRoutine;


    void Start()
    {
        Init();
    }

    void Init()
    {
        popupFailShotText = transform.Find("Pop up Fail Shot Text").GetComponent<TextMeshProUGUI>();

        // A value of 0 left in the Inspector falls back to 1.5 seconds.
        if (messageTime == 0)
            messageTime = 1.5f;

    }

    public void DisplayPopupFailShot(string message)
    {

        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(PopupFailShot(message));
    }

    IEnumerator PopupFailShot(string message)
    {
        // Initialises lazily in case this runs before Start has found the text.
        if (popupFailShotText == null)
        {
            Init();
        }

        gameObject.SetActive(true);
        popupFailShotText.text = message;
        yield return new WaitForSeconds(messageTime);

        gameObject.SetActive(false);
        popupFailShotText.text = "";
    }

    public void DisplayPopupFailShot()
    {
        gameObject.SetActive(true);
        Init();

        // Stops the earlier timer so it cannot hide the popup before the new one runs out.
        if (failShotRoutine != null){
          StopCoroutine(failShotRoutine);
          failShotRoutine = null;
        }

        failShotRoutine = StartCoroutine(PopupFailShot());
    }

    IEnumerator PopupFailShot()
    {
        yield return new WaitForSeconds(messageTime);
        gameObject.SetActive(false);
    }
}
