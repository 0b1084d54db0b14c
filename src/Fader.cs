/*
 * Fades a CanvasGroup in each time its GameObject is enabled and can fade it out again,
 * crossfading an optional scene AudioSource with it. OnEnable calls Open, which picks an instant
 * show, a fade-out only, or a fade-in through Appear. Appear chains into Disappear when AutoHide
 * is set. Disappear, also started by Hide, ends by making the group non-interactive and, unless
 * ToStayactivate is set, deactivating the object so the next enable fades in again.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
[RequireComponent(typeof(CanvasGroup))]
public class Fader : MonoBehaviour

{


    /// <summary>
    /// this script needs to be attached to the parent gameobject of the UI. so when a canvas group gameobject is toggled OFF and than ON, it fades in
    /// </summary>
    ///
    [SerializeField]
    private float fadeSpeed;
    [SerializeField]
    private float fadeSpeedHide;
    [SerializeField]
    private float delay;
    [SerializeField]
    private float Hidedelay;
    [SerializeField]
    private bool AutoHide;
    [SerializeField]
    private bool hideOnly;
    [SerializeField]
    private bool DontFadeIn;
    [SerializeField]
    private bool ToStayactivate;
    [SerializeField]
    private CanvasGroup canvas;
    [SerializeField]
    private AudioSource SceneMusic;
    [SerializeField]
    private float volume;
    [SerializeField]
    private string SoundOnFadeOut;
    [SerializeField]
    private string SoundOnFadeIn;
    [SerializeField]
    private UnityEvent onStart;
    [SerializeField]
    private UnityEvent onFinish;

    /// <summary>
    /// Negative values are ignored and leave the current speed in place.
    /// </summary>
    public float FadeSpeed { get { return fadeSpeed; } set { if (value >= 0) { fadeSpeed = value; } } }



    private void OnEnable()
    {
        Open();
    }

    public void Open()
    {
        if (canvas == null)
        { canvas = GetComponent<CanvasGroup>(); }
        if (DontFadeIn == true)
        {
            StopAllCoroutines();
            if (canvas)
            {

                canvas.alpha = 1;
            }
        }
        else
        {
            if (!hideOnly)
            {
                if (canvas)
                {
                    canvas.alpha = 0;
                }
                if (SceneMusic)
                {
                    // Remembers the music's current volume as the fade-in target before muting it.
                    // For example, 0.8 is saved, the volume drops to 0, and Appear raises it back
                    // to 0.8.
                    volume = SceneMusic.volume;
                    SceneMusic.volume = 0;
                    if (!SceneMusic.isPlaying)
                    {
                        SceneMusic.Play();

                    }
                }
                // Stops any running fade so two coroutines do not write alpha at once.
                StopAllCoroutines();
                StartCoroutine(Appear());
            }
            else
            {
                // In hide-only mode the group is shown fully and faded out straight away.
                canvas.alpha = 1;
                StartCoroutine(Disappear());
            }
        }

    }




    private IEnumerator Appear()
    {
        onStart.Invoke();
        yield return new WaitForSeconds(delay);
        bool playedsound = false;
        float currentTime = 0;
        float alhpa = canvas.alpha;
        float v = 0;
        if (SceneMusic)
        {
            v = SceneMusic.volume;
        }

        // fadeSpeed is the fade duration in seconds. With 0.5 and alpha starting at 0, after 0.25
        // s the ratio is 0.5 and alpha is 0.5. With 0, the first step divides by zero and Lerp
        // clamps the result, so the fade finishes in one frame.
        while (currentTime <= fadeSpeed)
        {
            if (SoundOnFadeIn != "")
            {
                if (currentTime <= fadeSpeed / 2 && playedsound == false)

                {
                    playedsound = true;

                }
            }
            currentTime += Time.deltaTime;
            canvas.alpha = Mathf.Lerp(alhpa, 1, currentTime / fadeSpeed);
            if (SceneMusic)
            {
                SceneMusic.volume = Mathf.Lerp(v, volume, currentTime / fadeSpeed);
            }

            yield return null;

        }
        canvas.alpha = 1;
        // The group accepts input only once the fade-in has finished.
        canvas.interactable = true;
        canvas.blocksRaycasts = true;
        if (AutoHide)
        {

            StartCoroutine(Disappear());
        }
    }


    public void Hide()
    {
        // Stops Appear or an earlier fade-out first. Since Disappear starts from the current
        // alpha, a fade that was cut short continues down from wherever it was.
        StopAllCoroutines();
        StartCoroutine(Disappear());
    }

    public IEnumerator Disappear()
    {
        // Waits Hidedelay seconds before the alpha starts to fall.
        yield return new WaitForSeconds(Hidedelay);
        float currentTime = 0;
        float alhpa = canvas.alpha;
        float v = 0;
        bool playedsound = false;
        if (SceneMusic)
        {
            v = SceneMusic.volume;
        }

        while (currentTime <= fadeSpeed)
        {
            if (SoundOnFadeOut != "")
            {
                if (currentTime <= fadeSpeed / 2 && playedsound == false)

                {
                    playedsound = true;

                }
            }
            currentTime += Time.deltaTime;
            canvas.alpha = Mathf.Lerp(alhpa, 0, currentTime / fadeSpeed);
            if (SceneMusic)
            {
                SceneMusic.volume = Mathf.Lerp(v, 0, currentTime / fadeSpeed);
            }

            yield return null;

        }
        canvas.alpha = 0;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        if (SceneMusic)
        {

            // Stops the music and puts back the volume saved in Open, so the next fade-in has its
            // target again.
            SceneMusic.Stop();
            SceneMusic.volume = volume;
        }
        if (ToStayactivate == false)
            this.gameObject.SetActive(false);
        onFinish.Invoke();

    }


}
