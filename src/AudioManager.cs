using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that owns background music and named sound effects, with volumes kept in
/// PlayerPrefs.
/// </summary>
public class AudioManager : MonoBehaviour
{
    [field: SerializeField] public AudioSource BackgroundMusic { get; private set; }
    [field: SerializeField] public AudioClip backgroundMusicMain { get; private set; }
    [field: SerializeField] public AudioClip backgroundMusicNT { get; private set; }

    [SerializeField] private AudioSource[] BackgroundMusicinGAME;
    [SerializeField] private AudioMixerGroup mixerGroup;

    public Sound[] sounds;
    public float SoundVolume { get; private set; }
    public bool IsMuted { get; private set; }

    public string currentBackgroundMusic { get; private set; }

    public static AudioManager instance;

    public static event Action SoundVolumeUpdated;
    public static event Action MusicVolumeUpdated;

    void Awake()
    {
        bool IsDestoryed = false;

        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            // A duplicate destroys itself but still finishes Awake, so it must not start the main
            // music.
            Destroy(gameObject);
            IsDestoryed = true;
        }

        DontDestroyOnLoad(gameObject);

        // IsMuted is true when the saved "MusicOn" is 1, which SoundToggle saves when muting; the
        // default is 0, so fresh installs begin unmuted here.
        IsMuted = PlayerPrefs.GetInt("MusicOn", 0) == 1;

        BackgroundMusic.volume = (IsMuted ? 0f : PlayerPrefs.GetFloat("MusicVol", 0.5f));
        SoundVolume = (IsMuted ? 0f : PlayerPrefs.GetFloat("SoundVol", 1f));

        // Sources take SoundVolume, so the volume must be set before this call.
        SetAudioSources();

        if(!IsDestoryed)
            SetNewBackgroundMusic(backgroundMusicMain, "Main");
    }

    void Start()
    {
        SetSoundVolume(SoundVolume);
    }

    void SetAudioSources()
    {
        //sets up the audioSources based on the ones in the sound class...
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();

            s.source.clip = s.clip;
            s.source.loop = s.loop;
            s.source.volume = SoundVolume;
            s.source.pitch = s.pitch;

            s.source.outputAudioMixerGroup = mixerGroup;
        }
    }

    public void Play(string sound)
    {
        if (IsMuted)
        {
            return;
        }

        // take the sounds list and find the correct audio we want for the corresponding string
        Sound s = Array.Find(sounds, item => item.name == sound);

        //as a safety net cause the audioManagers list will must likely be much longer than the other audioSourcesetc
        if (s == null)
        {
            return;
        }

        s.source.Play();

    }

    public void PlayDelay(string sound, float delay)
    {
        if (IsMuted)
        {
            return;
        }

        // take the sounds list and find the correct audio we want for the corresponding string
        Sound s = Array.Find(sounds, item => item.name == sound);
        //as a safety net cause the audioManagers list will must likely be much longer than the other audioSourcesetc
        if (s == null) return;
        StartCoroutine(PlayDelayed(s, delay));

    }
    IEnumerator PlayDelayed(Sound s, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        s.source.Play();
    }

    //Plays the named sound...only output playback once each time
    public void playOnce(string sound)
    {
        if (IsMuted)
        {
            return;
        }

        // take the sounds list and find the correct audio we want for the corresponding string
        Sound s = Array.Find(sounds, item => item.name == sound);
        //as a safety net cause the audioManagers list will must likely be much longer than the other audioSourcesetc
        if (s == null) return;

        //only output once!
        if (s.source.isPlaying) return;
        s.source.Play();
    }

    public void StopBackgroundMusic()
    {
        //i.e the main menus music...
        BackgroundMusic.Stop();
    }

    public void SetNewBackgroundMusic(AudioClip clip, string tag)
    {
        StopBackgroundMusic();
        BackgroundMusic.clip = clip;
        BackgroundMusic.Play();

        currentBackgroundMusic = tag;
    }

    /// <summary>
    /// Inactive objects are missed, so sources enabled later keep their old volume until the next
    /// scene load or volume change.
    /// </summary>
    public void FindSetSoundVolume()
    {
        float volume = SoundVolume;
        //find muted etc
        if (IsMuted)
        {
            volume = 0f;
        }

        //this does not iterate thru inactive gameobjects..
        AudioSource[] AllFoundAudioSources = FindObjectsOfType<AudioSource>();
        foreach (AudioSource s in AllFoundAudioSources)
        {
            if(s != BackgroundMusic) //exclude background music
                s.volume = volume;
        }
    }


    //This is called from the toggle and changes everything...
    public void SetSoundVolume(float vol)
    {
        // Any volume of zero or below counts as muted, which also silences Play calls.
        IsMuted = vol <= 0f;
        SoundVolume = vol;
        FindSetSoundVolume();
        SoundVolumeUpdated?.Invoke();
    }

    public void SetMusicVolume(float V)
    {
        BackgroundMusic.volume = V;
        MusicVolumeUpdated?.Invoke();
    }

    /// <summary>
    /// Only writes the two volumes; the mute flag is saved by SoundToggle.
    /// </summary>
    public void SetSaveSoundSettings(float vol, float vol2) 
    {
        PlayerPrefs.SetFloat("SoundVol", vol);
        PlayerPrefs.SetFloat("MusicVol", vol2);
        PlayerPrefs.Save();
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Reapplies sound volume on every load, and changes the music only when the scene calls for a
    /// different track than the one playing.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        FindSetSoundVolume();

        //Processes Music

        if (scene.name == "NeoTokyoRoom" && currentBackgroundMusic != "Neo Tokyo")
        {
            SetNewBackgroundMusic(backgroundMusicNT, "Neo Tokyo");
        }
        //Go Back Main
        else if (scene.name == "MetaverseHubBuilding" && currentBackgroundMusic != "Main")
        {
            SetNewBackgroundMusic(backgroundMusicMain, "Main");
        }
    }

}
