// Stand-in for Unity's AudioClip and AudioSource: nothing is heard, but a source plays for its clip's
// length in game time (Time.time, scaled by pitch), or on and on while looping. A source set to play on
// awake starts when it comes alive; it is a MonoBehaviour here (a Behaviour in Unity) so that the
// stand-in engine sends it OnEnable.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        bool playing, paused, looping;
        float startedAt, pausedAfter, vol = 1;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public bool playOnAwake { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }

        public bool loop
        {
            get { return looping; }
            set
            {
                // a clip that stops looping finishes the lap it is in
                if (looping && !value && playing && !paused) startedAt = Time.time - (Time.time - startedAt) % Duration;
                looping = value;
            }
        }

        float Duration { get { return clip.length / Math.Abs(pitch); } }

        public bool isPlaying { get { return playing && !paused && clip != null && (looping || Time.time - startedAt < Duration); } }

        void OnEnable() { if (playOnAwake) Play(); }

        public void Play()
        {
            playing = clip != null && enabled && gameObject.activeInHierarchy;
            paused = false;
            startedAt = Time.time;
        }

        public void Stop() { playing = paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            pausedAfter = Time.time - startedAt;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Time.time - pausedAfter;
        }
    }
}
