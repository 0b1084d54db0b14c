/*
 * Settings sub-panel that holds the sound and music sliders, the sound toggle and a back button.
 * Opening and closing are left to SubMenuPanel. The second class, PlaySoundEvent, raises a static
 * event carrying its sound name each time its object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioPanel : SubMenuPanel
{
    [Header("Audio")]
    [SerializeField] private SoundVolume SoundVolumeSlider;
    [SerializeField] private SoundVolume MusicVolumeSlider;
    [SerializeField] private SoundToggle SoundToggle;
    [SerializeField] private Button backButton;

    protected override void Init()
    {
        base.Init();

        SetAudioListeners();
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
    }

    private void SetAudioListeners()
    { }

    void UpdateAudioUi()
    {
        // SoundToggle sets isOn when the saved MusicOn is 0, meaning unmuted, so the sliders are
        // usable only while sound is on.
        if (SoundToggle.soundToggle.isOn)
        {
            SoundVolumeSlider.VolumeController.interactable = true;
            MusicVolumeSlider.VolumeController.interactable = true;
        }
        else
        {
            SoundVolumeSlider.VolumeController.interactable = false;
            MusicVolumeSlider.VolumeController.interactable = false;
        }
    }

    void OnDestroy()
    {
    }
}

public class PlaySoundEvent : MonoBehaviour
{

    public string SoundToPlay;

    public static event System.Action<string> SoundVolumeUpdated;

    private void OnEnable()
    {
        SoundVolumeUpdated?.Invoke(SoundToPlay);
    }
}
