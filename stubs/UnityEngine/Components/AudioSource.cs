// Stand-in for Unity's AudioSource, AudioClip and AudioRolloffMode (UnityEngine): silent, but keeps play state and settings.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    // A placeholder clip: every clip lasts one second.
    public class AudioClip : Object
    {
        public float length => 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        [System.NonSerialized] bool playing;
        [System.NonSerialized] float startTime; // unscaled time at which the clip starts (after any delay)

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) { playing = true; startTime = Time.unscaledTime + delay; }
        public void Stop() => playing = false;

        // True from Play until clip.length / pitch seconds of unscaled time have passed (during a
        // PlayDelayed delay too), always while looping. No clip, or a disabled/inactive source, stops it.
        public bool isPlaying
        {
            get
            {
                if (playing && (clip == null || !enabled || !gameObject.activeInHierarchy)) playing = false;
                if (playing && !loop && (Time.unscaledTime - startTime) * Mathf.Abs(pitch) >= clip.length) playing = false;
                return playing;
            }
        }
    }
}
