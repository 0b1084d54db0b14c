using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Mute switch that saves "MusicOn" and pushes the matching volumes to AudioManager.
/// </summary>
public class SoundToggle : MonoBehaviour
{

    //Turns Audio to on/off etc Accessed Throughout The Game...

    [field: SerializeField] public Toggle soundToggle { get; private set; }

    [SerializeField] private Image muteImage;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;

    Animator switchAnimator;
    bool isOn;

    void OnEnable()
    {
        int MusicOn = PlayerPrefs.GetInt("MusicOn", 0);

        //Is it the intro cutscene or the main menu
        if (SceneManager.GetActiveScene().name != "Home" 
            && SceneManager.GetActiveScene().name != "MetaverseHubBuilding")
        {
            //somehow the audio manger is destroyed...so lets search for the options page
            musicSlider = transform.parent.Find("Music Volume").Find("Slider Music").GetComponent<Slider>();
            sfxSlider = transform.parent.Find("Sound FX Volume").Find("Slider sound").GetComponent<Slider>();
        }
        else
        {
            switchAnimator = GetComponent<Animator>();
            switchAnimator.Play(MusicOn == 1 ? "Switch On" : "Switch Off");
            isOn = MusicOn == 1;
        }

        if (soundToggle)
            soundToggle.isOn = (MusicOn==0); 

        if (MusicOn == 0)
        {
            SetSound(false);
        }
        else
        {
            SetSound(true);
        }
    }

    /// <summary>
    /// Passing false restores the saved volumes and enables the sliders; true zeroes both volumes
    /// and locks the sliders.
    /// </summary>
    public void SetSound(bool isOn)
    {
        float newMusicV, newSoundV;

        if (!isOn)
        {
            if (muteImage != null)
                muteImage.enabled = false;

            musicSlider.interactable = true;
            sfxSlider.interactable = true;

            newMusicV = PlayerPrefs.GetFloat("MusicVol", 0.35f);

            newSoundV = PlayerPrefs.GetFloat("SoundVol", 1f);
        }
        else
        {
            if (muteImage != null)
                muteImage.enabled = true;

            musicSlider.interactable = false;
            sfxSlider.interactable = false;

            newMusicV = 0f;

            newSoundV = 0f;
        }

        //we want to save this here so we can update it all, cause end result is to change settings...so inform the other parts
        //saves which sound mode it is...onn or off so next time player enters game no need to keep changing...
        PlayerPrefs.SetInt("MusicOn", isOn ? 1 : 0);
        PlayerPrefs.Save();

        //update sound etc...
        UpdateAudioManager(newMusicV, newSoundV);
    }

    /// <summary>
    /// Waits a single second when the manager doesn't exist yet; if it is still missing after that,
    /// the change is dropped.
    /// </summary>
    async void UpdateAudioManager(float Mvol, float Svol)
    {
        //if its the first run...we have to wait
        //press intro button
        if (!AudioManager.instance)
        {
            await Task.Delay(1000);
        }

        //Set Volume if it calls too early
        if (AudioManager.instance)
        {
            AudioManager.instance.SetMusicVolume(Mvol);
            AudioManager.instance.SetSoundVolume(Svol);

            musicSlider.value = Mvol;
            sfxSlider.value = Svol;
        }
    }

    /// <summary>
    /// Flips the switch animation and state, then applies it at once; switchAnimator is only set in
    /// the home and hub scenes.
    /// </summary>
    public void AnimateSwitch()
    {
        if (isOn == true)
        {
            switchAnimator.Play("Switch Off");
            isOn = false;
            SetSound(isOn);
        }
        else
        {
            switchAnimator.Play("Switch On");
            isOn = true; 
            SetSound(isOn);
        }
    }

    
}
