/*
 * Fades a CanvasGroup, and optionally a music source, in when the object is enabled and out on
 * request. OnEnable picks the mode: DontFadeIn shows it at once, hideOnly starts visible and fades
 * out, and otherwise Appear runs after its delay, followed by DisAppear when AutoHide is set.
 * DisAppear ends by stopping the music, restoring its volume and, unless ToStayactivate is set,
 * deactivating the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SCENEfade : MonoBehaviour
{
    public float fadeSpeed;
    public float fadeSpeedHide;
    public float delay;
    public float Hidedelay;
    public bool AutoHide;
    public bool hideOnly;
    public bool DontFadeIn;
    public CanvasGroup canvas;
    /// <summary>
    /// Target music volume; OnEnable copies it from SceneMusic before muting, and DisAppear puts it
    /// back after stopping.
    /// </summary>
    public float volume;
    public string SoundOnFadeOut;
    public string SoundOnFadeIn;
    public AudioSource SceneMusic;
    public UnityEvent onStart;
    public bool ToStayactivate = false;
    private void OnEnable()
    {
        canvas = GetComponent<CanvasGroup>();
        if (DontFadeIn)
        {
            StopAllCoroutines();
            if (canvas)
                canvas.alpha = 1;
            return;
        }
        if (!hideOnly)
        {
            if (canvas)
                canvas.alpha = 0;
            if (SceneMusic)
            {
                volume = SceneMusic.volume;
                // Muted so Appear can raise it from 0 to the stored volume alongside the alpha.
                SceneMusic.volume = 0;
                if (!SceneMusic.isPlaying)
                {
                    SceneMusic.Play();
                }
            }
            StopAllCoroutines();
            StartCoroutine(Appear());
        }
        else
        {
            canvas.alpha = 1;
            StartCoroutine(DisAppear());
        }
    }

    IEnumerator Appear()
    {
        onStart.Invoke();
        yield return new WaitForSeconds(delay);
        bool playedsound = false;
        float currentTime = 0;
        float alhpa = canvas.alpha;
        float v = 0;
        if (SceneMusic)
            v = SceneMusic.volume;
        while (currentTime <= fadeSpeed)
        {
            // currentTime is still 0 on the first pass, so the sound plays at the very start of
            // the fade.
            if (SoundOnFadeIn != "" && currentTime <= fadeSpeed / 2 && !playedsound)
            {
                playedsound = true;
                AudioManager.instance.Play(SoundOnFadeIn);
            }
            currentTime += Time.deltaTime;
            // Lerp clamps its factor to 1, so overshooting fadeSpeed on the last frame still ends
            // at full alpha.
            canvas.alpha = Mathf.Lerp(alhpa, 1, currentTime / fadeSpeed);
            if (SceneMusic)
                SceneMusic.volume = Mathf.Lerp(v, volume, currentTime / fadeSpeed);
            yield return null;
        }
        canvas.alpha = 1;
        if (AutoHide)
        {
            StartCoroutine(DisAppear());
        }
    }
    public void Hide()
    {
        // Stops a running Appear so it cannot finish and start another DisAppear through AutoHide;
        // coroutines cannot start on an inactive object, hence the check.
        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
            StartCoroutine(DisAppear());
    }
    public IEnumerator DisAppear()
    {
        yield return new WaitForSeconds(Hidedelay);
        float currentTime = 0;
        // Starts from the current alpha, so a hide that interrupts a fade-in continues from
        // partial visibility.
        float alhpa = canvas.alpha;
        float v = 0;
        bool playedsound = false;
        if (SceneMusic)
            v = SceneMusic.volume;
        while (currentTime <= fadeSpeed)
        {
            if (SoundOnFadeOut != "" && currentTime <= fadeSpeed / 2 && !playedsound)
            {
                playedsound = true;
                AudioManager.instance.Play(SoundOnFadeOut);
            }
            currentTime += Time.deltaTime;
            canvas.alpha = Mathf.Lerp(alhpa, 0, currentTime / fadeSpeed);
            if (SceneMusic)
                SceneMusic.volume = Mathf.Lerp(v, 0, currentTime / fadeSpeed);
            yield return null;
        }
        canvas.alpha = 0;
        if (SceneMusic)
        {
            SceneMusic.Stop();
            SceneMusic.volume = volume;
        }
        if (!ToStayactivate)
            gameObject.SetActive(false);
    }

}
