namespace AudioManager.Details
{
    /// <summary>
    /// The mix of a level: how loud its sounds play.
    /// </summary>
    public class SoundMix
    {
        public readonly float volume;

        public SoundMix(float _volume)
        {
            this.volume = _volume;
        }
    }
}
