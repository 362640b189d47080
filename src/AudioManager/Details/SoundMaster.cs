namespace AudioManager.Details
{
    /// <summary>
    /// A mix level: its mix, and the level above it (null for the top level).
    /// </summary>
    public class SoundMaster
    {
        public readonly string name;
        private readonly SoundMix m_Mix;

        public SoundMaster(string _name, SoundMix _mix, SoundMaster _master)
        {
            this.name = _name;
            this.m_Mix = _mix;
            this.Master = _master;
        }

        public SoundMaster Master { get; private set; }

        public SoundMix GetSoundMix()
        {
            return this.m_Mix;
        }
    }
}
