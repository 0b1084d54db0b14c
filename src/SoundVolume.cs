/*
 * Applies a slider's value to music or sound volume through AudioManager, as chosen by IsMusic. It
 * also stores the value in PlayerPrefs under MusicVol or SoundVol.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundVolume : MonoBehaviour
{
    [SerializeField]
    private bool IsMusic;

    [field: SerializeField]
    public Slider VolumeController { get; private set; }

    public void VolumeControl()
    {
        // A slider that is not interactable applies and saves nothing.
        if (!VolumeController.interactable)
            return;

        if (IsMusic)
            AudioManager.instance.SetMusicVolume(VolumeController.value);
        else
            AudioManager.instance.SetSoundVolume(VolumeController.value);

        Save();
    }

    void Save()
    {
        if (IsMusic)
            PlayerPrefs.SetFloat("MusicVol", VolumeController.value);
        else
            PlayerPrefs.SetFloat("SoundVol", VolumeController.value);

        PlayerPrefs.Save();
    }
}
