// Stand-in for the Unity engine's audio: blank clips with a length, and sources that "play" for
// that long in game time (worked out from Time.time, so no frame has to tick them).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;
        private float _oneShotEnd = float.NegativeInfinity;

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }

        private bool ClipPlaying
        {
            get { return _playing && clip != null && (loop || Time.time - _startTime < clip.length); }
        }

        public bool isPlaying { get { return ClipPlaying || Time.time < _oneShotEnd; } }

        // The playback position of the clip: held while paused, 0 once stopped or ended.
        public float time
        {
            get
            {
                if (_paused)
                {
                    return _pausedAt;
                }
                if (!ClipPlaying)
                {
                    return 0f;
                }
                float t = Time.time - _startTime;
                return loop && clip.length > 0f ? t % clip.length : t;
            }
        }

        public void Play()
        {
            _startTime = _paused ? Time.time - _pausedAt : Time.time;
            _paused = false;
            _playing = true;
        }

        public void Pause()
        {
            if (ClipPlaying)
            {
                _pausedAt = time;
                _paused = true;
            }
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && Time.time + clip.length > _oneShotEnd)
            {
                _oneShotEnd = Time.time + clip.length;
            }
        }
    }
}
