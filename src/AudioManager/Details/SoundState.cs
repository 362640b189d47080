namespace AudioManager.Details
{
    /// <summary>
    /// A sound of a view: its bundle, and whether it is still active.
    /// </summary>
    public class SoundState
    {
        protected SoundBundle m_Bundle;
        protected bool m_Active;

        public SoundState(SoundBundle soundBundle, bool active)
        {
            this.m_Bundle = soundBundle;
            this.m_Active = active;
        }

        public void Dispose()
        {
            this.m_Active = false;
            this.m_Bundle = null;
        }
    }
}
