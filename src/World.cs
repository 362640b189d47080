/// <summary>
/// The game's world.
/// </summary>
public class World
{
}
