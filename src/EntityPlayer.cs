/// <summary>
/// A player: its profile and what it wears.
/// </summary>
public class EntityPlayer : EntityAlive
{
    public PlayerProfile playerProfile;
    public Equipment equipment = new Equipment();
}
