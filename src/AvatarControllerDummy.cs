/// <summary>
/// The avatar controller of an entity that is not animated (on a dedicated server).
/// </summary>
public class AvatarControllerDummy : AvatarController
{
}
