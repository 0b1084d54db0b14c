/*
 * Flips the UI object's active state when Left Control and C are both held at a 0.2-second poll.
 * Holding them keeps toggling it every 0.2 seconds.
 */
using System.Collections;
using UnityEngine;

public class UIOnOff : MonoBehaviour
{
    [SerializeField] private GameObject UI;

    private void Start()
    {
        StartCoroutine(CanvasControl());
    }

    IEnumerator CanvasControl()
    {
        while(true)
        {
            // Reduces load on CPU
            yield return new WaitForSeconds(0.2f);
            if(Input.GetKey(KeyCode.LeftControl))
                if (Input.GetKey(KeyCode.C))
                {
                    UI.SetActive(!UI.activeInHierarchy);
                }
        }
    }
}
