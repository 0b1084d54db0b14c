// Stand-in for Unity's AudioSource, AudioClip and AudioSettings (Unity engine): playback state on the simulated clock, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; the host sets it (a blank clip lasts 0 s).</summary>
        public float length { get; set; }
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock: unscaled simulated seconds.</summary>
        public static double dspTime => Time.unscaledTime;
    }

    /// <summary>Plays on unscaled time: isPlaying holds from Play until the clip's length (at pitch) passes, Stop, Pause or the scheduled end.</summary>
    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        bool playing, paused;
        float startedAt, pausedAt, pitchValue = 1f;
        double endAt = double.MaxValue, oneShotUntil;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get => pitchValue; set { float t = time; pitchValue = value; if (playing) time = t; } }

        float Now => paused ? pausedAt : Time.unscaledTime;
        float Length => clip == null ? 0f : clip.length;
        public float time
        {
            get { if (!playing) return 0f; float t = (Now - startedAt) * pitchValue; return loop && Length > 0f ? t % Length : Mathf.Min(t, Length); }
            set => startedAt = Now - value / (pitchValue == 0f ? 1f : pitchValue);
        }
        public bool isPlaying =>
            AudioSettings.dspTime < oneShotUntil ||
            playing && !paused && AudioSettings.dspTime < endAt && (loop || (Now - startedAt) * pitchValue < Length);

        public void Play() { if (clip == null) return; playing = true; paused = false; startedAt = Time.unscaledTime; endAt = double.MaxValue; }
        public void Stop() { playing = paused = false; oneShotUntil = 0; }
        public void Pause() { if (!playing || paused) return; pausedAt = Time.unscaledTime; paused = true; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotUntil = System.Math.Max(oneShotUntil, AudioSettings.dspTime + clip.length / System.Math.Abs(pitchValue == 0f ? 1f : pitchValue));
        }
        public void SetScheduledEndTime(double time) => endAt = time;
    }
}
