// Stand-in for the Unity engine's AudioSource: it plays on the stand-in's clock (AudioSettings.dspTime)
// and stops being isPlaying when its clip's length has passed, unless it loops. No sound is made.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool started;
        private double startTime;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!this.started || this.clip == null)
                    return false;
                return this.loop || AudioSettings.dspTime < this.startTime + this.clip.length;
            }
        }

        public void Play()
        {
            this.PlayScheduled(AudioSettings.dspTime);
        }

        /// <summary>Starts the clip at that time of the audio clock; it counts as playing from now on.</summary>
        public void PlayScheduled(double time)
        {
            this.started = true;
            this.startTime = time > AudioSettings.dspTime ? time : AudioSettings.dspTime;
        }

        public void Stop()
        {
            this.started = false;
        }
    }

    public sealed class AudioSettings
    {
        /// <summary>The audio clock, in seconds: the stand-in's game clock.</summary>
        public static double dspTime
        {
            get { return Time.time; }
        }
    }
}
