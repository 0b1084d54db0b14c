// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine audio): only what src/ calls.
namespace UnityEngine.Audio
{
    /// <summary>A mixer group an AudioSource plays through; nothing is mixed here.</summary>
    public class AudioMixerGroup : Object { }
}
