/*
 * Waits delay seconds after Start, then loads the Home scene by name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    public float delay;

    void Start()
    {
        StartCoroutine(DelayDisplay());
    }

    IEnumerator DelayDisplay()
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene("Home");
    }
}
