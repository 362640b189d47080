using UnityEngine;

namespace AudioManager.Details
{
    /// <summary>
    /// A sound by name: its clips (the numbered variants of one sound), its id, and the mix level
    /// it plays at.
    /// </summary>
    public class SoundBundle
    {
        public readonly string name;
        public readonly AudioClip[] clips;

        public SoundBundle(string friendlyName, AudioClip[] clips, int id)
        {
            this.name = friendlyName;
            this.clips = clips;
            this.ID = id;
        }

        public int ID { get; private set; }

        public SoundMaster Master { get; set; }

        public SoundMix Mix { get; set; }

        /// <summary>
        /// One of the clips at random; null when the bundle holds none.
        /// </summary>
        public AudioClip GetRandomAudioClip()
        {
            if (this.clips == null || this.clips.Length == 0)
            {
                return null;
            }
            return this.clips[UnityEngine.Random.Range(0, this.clips.Length)];
        }
    }
}
