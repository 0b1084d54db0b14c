/*
 * Drives a settings panel whose sound toggle controls whether the sound and music volume sliders
 * accept input. Init, after the base setup, subscribes to the toggle's value-changed event, and
 * each change calls UpdateAudioUi to set both sliders' interactable flag. OpenPanel and ClosePanel
 * only defer to the base panel. OnDestroy clears the toggle's listeners.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PoolGame.UI.Home;

public class GameSettingsPanel : HomeMenuPanel
{   
    [Header("Audio")]
    [SerializeField]
    private SoundVolume SoundVolumeSlider;
    [SerializeField]
    private SoundVolume MusicVolumeSlider;
    [SerializeField]
    private SoundToggle SoundToggle;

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
    {
        // The lambda ignores the value it is passed, and UpdateAudioUi rereads isOn instead.
        SoundToggle.soundToggle.onValueChanged.AddListener((bool value) =>
        {
            UpdateAudioUi();
        });
    }

    private void UpdateAudioUi()
    {
        // A toggle that is off unlocks both sliders, and a toggle that is on locks them.
        if(!SoundToggle.soundToggle.isOn)
        {
            SoundVolumeSlider.VolumeController.interactable= true;
            MusicVolumeSlider.VolumeController.interactable= true;
        }
        else
        {
            SoundVolumeSlider.VolumeController.interactable= false;
            MusicVolumeSlider.VolumeController.interactable= false;
        }
    }

    private void OnDestroy()
    {
        // RemoveAllListeners clears every runtime listener on this event, not only the one added
        // here.
        SoundToggle.soundToggle.onValueChanged.RemoveAllListeners();
    }
}
