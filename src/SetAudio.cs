/*
 * Applies the AudioManager's sound volume, or 0 when muted, to every active AudioSource in the
 * scene except the background music, each time this object is enabled. Nothing is changed when no
 * AudioManager exists.
 */
using UnityEngine;
public class SetAudio : MonoBehaviour
{
    private void OnEnable()
    {
        SetSoundVolume();
    }

    public void SetSoundVolume()
    {
        if (AudioManager.instance == null) // for preview scene.
        {
            return;
        }
        float serTargetMultiplierVolume;
        serTargetMultiplierVolume = AudioManager.instance.SoundVolume;
        if (AudioManager.instance.IsMuted)
        {
            serTargetMultiplierVolume = 0;
        }
        // Finds only sources active at this moment, so ones enabled or created later keep their
        // own volume.
        AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
        foreach (AudioSource audioSource in audioSources)
        {
            if (audioSource != AudioManager.instance.BackgroundMusic)
            {
                audioSource.volume = serTargetMultiplierVolume;
            }
        }
    } 
}
