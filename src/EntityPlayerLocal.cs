/// <summary>
/// The player of this client.
/// </summary>
public class EntityPlayerLocal : EntityPlayer
{
}
