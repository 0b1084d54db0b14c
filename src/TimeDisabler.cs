/*
 * Counts time down from timer once per frame after each enable and deactivates its own GameObject
 * when it reaches zero. Disabling resets the countdown.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeDisabler : MonoBehaviour
{
    [SerializeField] private float timer;
    [SerializeField] public float time;

    private void OnEnable()
    {
        time = timer;
        StartCoroutine(ReduceSlider());
    }

    private void OnDisable()
    {
        time = timer;
    }

    private IEnumerator ReduceSlider()
    {
        yield return new WaitForSeconds(0);
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
