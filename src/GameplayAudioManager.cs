/*
 * Keeps one gameplay audio player that survives scene loads and plays one-shot clips scaled by the
 * shared sound volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayAudioManager : MonoBehaviour
{
    public static GameplayAudioManager instance;
    
    private AudioManager audioManager;

    public AudioSource applauseAudioSource;
    public AudioSource golfBallAudioSource;
    public AudioSource clubAudioSource;
    public AudioSource clubSelectAudioSource;
    
    public List<AudioClip> drivingRangeApplauses;
    public List<AudioClip> par3Applauses;
    public List<AudioClip> waterSplashes;
    public List<AudioClip> clubSelectsnaps;
    public List<AudioClip> targetHitSounds;

    
    /// <summary>
    /// A second copy destroys its GameObject and returns before looking up audioManager. The first
    /// copy persists across scene loads.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        
        audioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();

    }
    
    public void PlaySound(AudioSource source, AudioClip clip = null, float volumeMultiplier = 0.5f)
    {
        // Volume is AudioManager.SoundVolume times the multiplier, for example 0.8 × the default
        // 0.5 = 0.4, and it stays set on the source afterward.
        source.volume = audioManager.SoundVolume * volumeMultiplier;
        source.PlayOneShot(clip);
    }


    public void PlayRandomSound(AudioSource source, List<AudioClip> clips, float volumeMultiplier = 0.5f)
    {
        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to Count
        // - 1. An empty list yields 0, and the indexing then throws.
        int randomIndex = Random.Range(0, clips.Count);
        source.volume = audioManager.SoundVolume * volumeMultiplier;
        // The pitch stays set on the source, so a later PlaySound on the same source plays at that
        // pitch.
        source.pitch = Random.Range(0.9f, 1.1f); // make sure the clips all sound a bit diff for realism and fun :)
        source.PlayOneShot(clips[randomIndex]);
    }
}
