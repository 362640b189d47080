namespace AudioManager
{
    /// <summary>
    /// The sound view of this client's own player, made when the game starts.
    /// </summary>
    public class AudioManagerClientViewLocal : AudioManagerClientView
    {
        public AudioManagerClientViewLocal(Entity client, World world)
            : base(client, world)
        {
        }
    }
}
