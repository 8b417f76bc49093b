// Stand-in for the Unity engine (UnityEngine.AudioClip, AudioSource): clips with a length, and a source that "plays" them in real time without sound.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Clips carry only their sizes, with no sample data, and Create ignores stream. The source
    /// counts wall-clock time multiplied by pitch, so time is read-only and keeps growing past the
    /// clip's end when looping, unlike Unity, where time is a settable position that wraps.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip(string clipName, int lengthSamples, int channels, int frequency)
        {
            name = clipName;
            samples = lengthSamples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, lengthSamples, channels, frequency);
        }

        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private long _resumedAt;
        private double _playedBefore;
        private float _volume = 1f;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public float volume
        {
            get => _volume;
            set => _volume = Math.Clamp(value, 0f, 1f);
        }

        public float time
        {
            get
            {
                double played = _playedBefore;
                if (_playing && !_paused)
                {
                    played += Stopwatch.GetElapsedTime(_resumedAt).TotalSeconds;
                }
                return (float)played * Math.Abs(pitch);
            }
        }

        // A clip of unknown length (0) keeps playing until Stop; otherwise the source ends once the clip's length has passed.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused)
                {
                    return false;
                }
                if (!loop && clip != null && clip.length > 0f && time >= clip.length)
                {
                    Stop();
                    return false;
                }
                return true;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _paused = false;
            _playedBefore = 0;
            _resumedAt = Stopwatch.GetTimestamp();
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _playedBefore = 0;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _playedBefore += Stopwatch.GetElapsedTime(_resumedAt).TotalSeconds;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_playing && _paused)
            {
                _paused = false;
                _resumedAt = Stopwatch.GetTimestamp();
            }
        }
    }
}
