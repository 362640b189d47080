/// <summary>
/// A player.
/// </summary>
public class EntityPlayer : EntityAlive
{
}
